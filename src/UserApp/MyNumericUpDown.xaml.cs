/*
 * Builds a numeric up/down input from a text box and two image buttons, holding a nullable double
 * shown with DecimalPlaces decimals, or as N/A when null. The arrow images add or subtract
 * Increment through the Value setter. Enter or leaving the text box parses the text into Value the
 * same way, so every change meets one range check. Values outside Minimum to Maximum are refused
 * by keeping the old value. Enable switches editing, background and the arrow reactions together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ＱCＷApp.ClassLaser;
using ＱCＷApp.Properties;
using System.ComponentModel;


namespace ＱCＷApp.UserApp
{
    /// <summary>
    /// MyNumericUpDown.xaml 的交互逻辑
    /// </summary>
    public partial class MyNumericUpDown : UserControl
    {
        /// <summary>
        /// Backgrounds that the Enable setter switches between.
        /// </summary>
        SolidColorBrush brush_Enable = new SolidColorBrush(Colors.White);
        SolidColorBrush brush_Disabled = new SolidColorBrush(Color.FromRgb(0xB5, 0xB5, 0xB5));
        /// <summary>
        /// Hover and normal images for both arrows are built once per control from the resources.
        /// </summary>
        ImageSource img_Up_Enter = Algorithm.BitmapToImageSource(ＱCＷApp.Properties.Resources.Up_Enter);
        ImageSource img_Up_Normal = Algorithm.BitmapToImageSource(ＱCＷApp.Properties.Resources.Up_Normal);
        ImageSource img_Down_Enter = Algorithm.BitmapToImageSource(ＱCＷApp.Properties.Resources.Down_Enter);
        ImageSource img_Down_Normal = Algorithm.BitmapToImageSource(ＱCＷApp.Properties.Resources.Down_Normal);
        double textFontSize = 14;
        double increment = 1;
        /// <summary>
        /// These fields hold the real starting values: Maximum starts at 100000 and DecimalPlaces
        /// at 2.
        /// </summary>
        double maximum = 100000;
        double minimum = 0;
        Nullable<double> valueBuf = null;
        decimal decimalPlaces = 2;
        bool enable = true;
        public MyNumericUpDown()
        {
            this.InitializeComponent();
            image_Up.Source = img_Up_Normal;
            image_Down.Source = img_Down_Normal;
            // Sets the tooltip to the starting range, "0 - 100000".
            ShowToolTip();
        }
        #region 类属性

        [Description("字体大小"), DefaultValue(typeof(double), "14")]
        public double TextFontSize
        {
            get { return textFontSize; }
            set
            {
                textFontSize = value;
                textBox1.FontSize = textFontSize;
            }
        }

        [Description("每单击一下按钮时增加或减少的数量"), DefaultValue(typeof(double), "1")]
        public double Increment
        {
            get { return increment; }
            set
            {
                increment = value;
            }
        }

        [Description("最大值"), DefaultValue(typeof(double), "100")]
        public double Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                // Changing the range only updates the tooltip; a Value already outside the new
                // range is kept.
                ShowToolTip();
            }
        }

        [Description("最小值"), DefaultValue(typeof(double), "0")]
        public double Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                ShowToolTip();
            }
        }

        [Description("当前值"), DefaultValue(typeof(Nullable<double>), "null")]
        public Nullable<double> Value
        {
            get { return valueBuf; }
            set
            {
                // A null value is stored as it is. With Maximum 100 and Value 99.5, a step of 1
                // gives 100.5, which is refused, so 99.5 stays; if the stored value was null, an
                // out-of-range value turns into null.
                if (value != null)
                {
                    // A value outside [minimum, maximum] is dropped without notice: the stored
                    // value stays, and the text below shows it again.
                    if (value > maximum || value < minimum) value = valueBuf;
                }

                // The text is rewritten on every set, with DecimalPlaces decimals.
                valueBuf = value;
                if (valueBuf == null)
                {
                    textBox1.Text = "N/A";
                }
                else
                {
                    // Uses the "F" format with DecimalPlaces digits, so F2 shows 3.14159 as 3.14;
                    // the stored double keeps full precision.
                    textBox1.Text = valueBuf.Value.ToString("F" + decimalPlaces);
                }
            }
        }

        [Description("要显示的小数位数"), DefaultValue(typeof(decimal), "0")]
        public decimal DecimalPlaces
        {
            get { return decimalPlaces; }
            set
            {
                decimalPlaces = value;
                if (this.Value != null)
                {
                    // Assigning Value to itself only reruns the setter so the text is reformatted.
                    this.Value = Value;
                }
            }
        }
        
        [Description("是否可编辑"), DefaultValue(typeof(bool), "true")]
        public bool Enable
        {
            get { return enable; }
            set
            {
                enable = value;
                // Read-only and hit-test are set together, which stops both typing and mouse
                // clicks into the text.
                textBox1.IsReadOnly = !enable;
                textBox1.IsHitTestVisible = enable;
                if (enable)
                {
                    this.Background = brush_Enable;
                    textBox1.Focus();
                }
                else
                {
                    this.Background = brush_Disabled;
                    btn_buf.Focus();
                }
            }
        }

        private void ShowToolTip()
        {
            this.ToolTip = minimum + " - " + maximum;
        }

        #endregion 类属性

        #region 类方法
        public void SelectAll()
        {
            textBox1.SelectAll();
        }

        public void Select(int start, int length)
        {
            textBox1.Select(start, length);
        }
        #endregion 类方法
        #region 事件响应
        private void image_Up_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each arrow handler tests the enable field, so a disabled control ignores both hover
            // and clicks.
            if (enable)
            {
                image_Up.Source = img_Up_Enter;
            }
        }
        private void image_Up_MouseLeave(object sender, MouseEventArgs e)
        {
            if (enable)
            {
                image_Up.Source = img_Up_Normal;
            }
        }
        private void image_Up_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (enable)
            {
                // A null Value stays null, since null plus a number is null; the result still goes
                // through the setter's range check.
                Value = Value + increment;
            }
        }
        private void image_Down_MouseEnter(object sender, MouseEventArgs e)
        {
            if (enable)
            {
                image_Down.Source = img_Down_Enter;
            }
        }
        private void image_Down_MouseLeave(object sender, MouseEventArgs e)
        {
            if (enable)
            {
                image_Down.Source = img_Down_Normal;
            }
        }
        private void image_Down_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (enable)
            {
                Value = Value - increment;
            }
        }
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter commits the text at once; leaving the box later commits it again with the
                // same parse.
                UpdateValue();
            }
        }
        private void textBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateValue();
        }

        /// <summary>
        /// Text that does not parse, including empty text, shows the warning and leaves Value
        /// unchanged; the parse follows the current culture. The "N/A" of a null Value is left
        /// as it is.
        /// </summary>
        private void UpdateValue()
        {
            try
            {
                if (Value == null && textBox1.Text == "N/A") return;
                double val = Convert.ToDouble(textBox1.Text);
                // Typed numbers meet the same range check as arrow clicks.
                Value = val;
            }
            catch (Exception)
            {
                MessageBox.Show("属性值无效。\n" + textBox1.Text + " 不是 Decimal 的有效值。", "属性窗口", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        #endregion 事件相应
    }
}
