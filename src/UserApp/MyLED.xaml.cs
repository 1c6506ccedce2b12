/*
 * Shows an indicator lamp with a caption: MyState stores the state and repaints the ellipse, and
 * Text reads and writes the text block directly.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace ＱCＷApp.UserApp
{
    /// <summary>
    /// MyLED.xaml 的交互逻辑
    /// </summary>
    public partial class MyLED : UserControl
    {
        /// <summary>
        /// Red 报警，Green 正常
        /// </summary>
        public enum State { Red, Green }

        /// <summary>
        /// Made once per control and swapped into Fill, so repainting allocates no new brushes.
        /// </summary>
        SolidColorBrush brush_Red = new SolidColorBrush(Colors.Red);
        SolidColorBrush brush_Green = new SolidColorBrush(Colors.LimeGreen);
        SolidColorBrush brush_None = new SolidColorBrush(Colors.LightGray);
        /// <summary>
        /// A plain field, so the polling thread can read MyState outside the Dispatcher.
        /// </summary>
        Nullable<State> myState = null;

        public MyLED()
        {
            InitializeComponent();
        }
        #region 类属性

        /// <summary>
        /// DefaultValue only tells designers the default; it sets nothing itself.
        /// </summary>
        [Description("指示灯状态"), DefaultValue(typeof(Nullable<State>), "null")]
        public Nullable<State> MyState
        {
            get { return myState; }
            // Painting touches ellipse_LED, so this setter has to run on the UI thread, unlike the
            // getter.
            set
            {
                myState = value;
                // A null state compares unequal to both Red and Green, so it falls through to the
                // gray brush.
                if (myState == State.Red)
                {
                    ellipse_LED.Fill = brush_Red;
                }
                else if (myState == State.Green)
                {
                    ellipse_LED.Fill = brush_Green;
                }
                else
                {
                    ellipse_LED.Fill = brush_None;
                }
            }
        }

        [Description("指示灯文字"), DefaultValue(typeof(string), "")]
        public string Text
        {
            get { return textBlock_Text.Text; }
            set { textBlock_Text.Text = value; }
        }

        #endregion 类属性
    }
}
