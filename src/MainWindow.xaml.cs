using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using ＱCＷApp.Laser_Class;

namespace ＱCＷApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 主控参数，各面板共用
        /// </summary>
        Laser laser = new Laser();

        public MainWindow()
        {
            InitializeComponent();
            foreach (string port in SerialPort.GetPortNames())
            {
                combo_Port.Items.Add(port);
            }
            combo_Port.SelectedIndex = 0;
        }

        /// <summary>
        /// 连接设备，成功后读出各面板参数并开始轮询
        /// </summary>
        private void button_Open_Click(object sender, RoutedEventArgs e)
        {
            // Open sets the status text itself, for success and failure alike.
            if (!laser.Open(combo_Port.Text)) return;

            // These touch controls directly, so they run here on the UI thread. A reply that
            // can't be parsed throws and ends these reads; polling still starts below.
            try
            {
                mySetting.Init_Setting(laser);
                myWaveform.Init(laser);
                myTabItem.Init_tabitem(laser);
            }
            catch
            {
            }

            // The polled panels marshal to the UI themselves, and Laser's lock keeps one exchange
            // on the port at a time.
            new Thread(() =>
            {
                while (laser.Connected)
                {
                    // A reply that can't be parsed throws; that poll is dropped and the next one
                    // reads again.
                    try
                    {
                        myCallThePolice.Init(laser);
                        mySetting.Init_Settings(laser);
                        myWaveform.Inits(laser);
                    }
                    catch
                    {
                    }
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (laser.Connected)
            {
                laser.ComClose();
            }
        }
    }
}
