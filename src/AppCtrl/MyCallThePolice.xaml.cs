/*
 * Shows the device's alarm and connection status as coloured lamps. Init stores the Laser object
 * and reads three status words through it, one per method. Each method maps chosen bits of its
 * word to lamps: red for alarm and green otherwise, except two bits in the first word that work
 * the other way round. The raw words stay in the public fields until the next poll. Every lamp
 * change goes through Dispatcher.Invoke, so the polls can run off the UI thread. Init must run
 * before the public read methods, since they all use the stored laser.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using ＱCＷApp.UserApp;
using ＱCＷApp.Laser_Class;

namespace ＱCＷApp.AppCtrl
{
    /// <summary>
    /// MyCallThePolice.xaml 的交互逻辑
    /// </summary>
    public partial class MyCallThePolice : UserControl
    {
        /// <summary>
        /// 主控参数
        /// </summary>
        Laser laser;

        /// <summary>
        /// Raw word from the latest Call read; it holds the previous value until Call runs again.
        /// The two fields below do the same for Call_two and Call_MCU.
        /// </summary>
        public int CPLD_STATE;

        public int ANA_WAVE_ERR;

        public int MCU_STATE;

        public MyCallThePolice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Polls the three status registers once, in order, then shows the connection on the COM
        /// lamp; laser must be set before any of them runs.
        /// </summary>
        public void Init(Laser mylaser)
        {
            laser = mylaser;
            Call();
            Call_two();
            Call_MCU();
            Update_COM();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the information box to a static state object on Laser at load time, so this
            // binding does not depend on Init having run.
            Box_Information.DataContext = Laser.m_EquiomentStateUpdate;
        }

        /// <summary>
        /// 更新报警状态
        /// </summary>
        private void Update_COM()
        {
            MyLED.State state;
            string info;
            if (laser.Connected)
            {
                state = MyLED.State.Green;
                info = "连接成功";
            }
            else
            {
                state = MyLED.State.Red;
                info = "连接中断";
            }

            // The lamp is touched only on first use, when it has no state yet, or when the
            // connection state flips. Repeated polls with an unchanged state therefore do no UI
            // work, whereas Uptem invokes on every call.
            if (!myLED_COM.MyState.HasValue || myLED_COM.MyState.Value != state)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    myLED_COM.MyState = state;
                    myLED_COM.Text = info;
                }));
            }
        }

        public void Call() 
        {
                // The tests below are independent, so one word can light several lamps red. For
                // example, 0x30 turns myLED_Electrify_PD and myLED_Bright_Dipping red. It also
                // turns myLED_QBHCall and myLED_Laser_Enable red, because their bits are clear,
                // and leaves the rest green.
                CPLD_STATE = laser.Read_Call(laser.Read_Send_Call);
            if ((CPLD_STATE & 0X10) == 0X10)
            {
                Uptem(myLED_Electrify_PD, true);
            }
            else
            {
                Uptem(myLED_Electrify_PD, false);
            }
            if ((CPLD_STATE & 0X20) == 0X20)
            {
                Uptem(myLED_Bright_Dipping, true);
            }
            else
            {
                Uptem(myLED_Bright_Dipping, false);
            }
            if ((CPLD_STATE & 0X80) == 0X80)
            {
                Uptem(myLED_Temperature, true);
            }
            else
            {
                Uptem(myLED_Temperature, false);
            }
            if ((CPLD_STATE & 0X100) == 0X100)
            {
                Uptem(myLED_Extrocontrol_Jerk, true);
            }
            else
            {
                Uptem(myLED_Extrocontrol_Jerk, false);
            }
            if ((CPLD_STATE & 0X4000) == 0X4000)
            {
                Uptem(myLED_Glow, true);
            }
            else
            {
                Uptem(myLED_Glow, false);
            }
            if ((CPLD_STATE & 0X200) == 0X200)
            {
                Uptem(myLED_Laser, true);
            }
            else
            {
                Uptem(myLED_Laser, false);
            }
            // Inverted sense: bit 0x8000 set gives green and clear gives red, so a word of 0 shows
            // this lamp as an alarm.
            if ((CPLD_STATE & 0X8000) == 0X8000)
            {
                Uptem(myLED_QBHCall, false);
            }
            else
            {
                Uptem(myLED_QBHCall, true);
            }
            // Also inverted: bit 0x04 set gives green and clear gives red.
            if ((CPLD_STATE & 0X04) == 0X04)
            {
                Uptem(myLED_Laser_Enable, false);
            }
            else
            {
                Uptem(myLED_Laser_Enable, true);
            }

        }

        /// <summary>
        /// 频率等报警
        /// </summary>
        public void Call_two()
        {
            ANA_WAVE_ERR = laser.Read_tw_Call(laser.Read_two_Call);
            if ((ANA_WAVE_ERR & 0X1) == 0X1)
            {
                Uptem(myLED_Frequency, true);
            }
            else
            {
                Uptem(myLED_Frequency, false);
            }
            if ((ANA_WAVE_ERR & 0X8) == 0X8)
            {
                Uptem(myLED_PWM, true);
            }
            else
            {
                Uptem(myLED_PWM, false);
            }
            if ((ANA_WAVE_ERR & 0X10) == 0X10)
            {
                Uptem(myLED_Pulse_Width, true);
            }
            else
            {
                Uptem(myLED_Pulse_Width, false);
            }
            if ((ANA_WAVE_ERR & 0X20) == 0X20)
            {
                Uptem(myLED_Energy, true);
            }
            else
            {
                Uptem(myLED_Energy, false);
            }
            // Summary lamp: any of the low eight bits turns it red, including bits that have no
            // lamp of their own. For example, 0x2 leaves the four lamps above green but this one
            // red. Bits above 0xFF are ignored here.
            if ((ANA_WAVE_ERR & 0XFF) != 0X0)
            {
                Uptem(myLED_AnalogQuantity, true);
            }
            else
            {
                Uptem(myLED_AnalogQuantity, false);
            }

        }

        /// <summary>
        /// 参数报警
        /// </summary>
        public void Call_MCU()
        {
            MCU_STATE = laser.Read_MCU_Call(laser.Read_MCU_Value);
            // Only bit 0x4 of this word is shown; all other bits are ignored.
            if ((MCU_STATE & 0X4) == 0X4)
            {
                Uptem(myLED_Laser_config, true);
            }
            else
            {
                Uptem(myLED_Laser_config, false);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the UI thread has applied the colour; when
        /// called on the UI thread itself, it runs the action directly.
        /// </summary>
        public void Uptem(MyLED myLED, bool alarm)
        {
            if (alarm)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    myLED.MyState = MyLED.State.Red;
                }));
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    myLED.MyState = MyLED.State.Green;
                }));
            }
        }
    }
}
