/*
 * A WPF user control for a laser pulse shape of ten points, each a time and a power, plus a
 * repetition rate, stored in one of 16 device slots. Reading sends a command built from the slot
 * number and parses the hex reply into the SettingPulse/SettingPower fields. It then reads the
 * device limits into objAC and the MAX_* fields, pushes the fields into the numeric controls and
 * checks them. Writing goes the other way: Up_data copies the controls into the fields, the limits
 * are read again, Waveform_detection checks the shape, and Join_Waveform builds the write command
 * from the controls. UI access from other threads goes through Dispatcher.Invoke helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ＱCＷApp.Laser_Class;
using ＱCＷApp.UserApp;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Controls.DataVisualization.Charting;
namespace ＱCＷApp.AppCtrl
{
    public partial class MyWaveform : UserControl
    {
        /// <summary>
        /// Fill_WaveNum must run first so the slot box holds 1 to 16 with the first item selected.
        /// The chart then gets a placeholder shape until a device is read.
        /// </summary>
        public MyWaveform()
        {
            InitializeComponent();          
            Fill_WaveNum();
            Init_Waveform_Chart();//频率脉冲图初始化

        }
       
       /// <summary>
       /// Init or Inits replaces this default instance with the caller's connected laser.
       /// </summary>
       Laser_Class.Laser laser = new Laser_Class.Laser();
       /// <summary>
       /// The read address of a slot is (slot - 1) * MCU_WAVE_LEN + WAVE_BASE_ADDR. For slot 3 that
       /// is 2 * 21 + 66 = 108, sent as "006C".
       /// </summary>
       private int WAVE_BASE_ADDR = 0x42;
       private int MCU_WAVE_LEN = 21;
       /// <summary>
       /// Duty value in percent, set by Waveform_detection from the last used time point and the
       /// rate.
       /// </summary>
       private double PWM_VAL = 0;
       private double Cal_Average_Power = 0;
       private double wave_energy = 0;
       /// <summary>
       /// FreqMax is the highest rate the average-power limit allows for the current energy.
       /// CycleMin is 1000000 / FreqMax in integer division, so a FreqMax of 2500 gives 400.
       /// </summary>
       private int FreqMax = 0, CycleMin = 0;
       /// <summary>
       /// Point times hold one decimal place: reading divides the device word by 10, and writing
       /// multiplies by 10. A time of zero marks the point as unused in the duty and energy sums.
       /// </summary>
       public double SettingPulse_1;
       public double SettingPulse_2;
       public double SettingPulse_3;
       public double SettingPulse_4;
       public double SettingPulse_5;
       public double SettingPulse_6;
       public double SettingPulse_7;
       public double SettingPulse_8;
       public double SettingPulse_9;
       public double SettingPulse_10;

       /// <summary>
       /// Point powers are taken as raw device words with no scaling. The energy sum multiplies
       /// them by MAX_PEAK_POWER and divides by 100000.
       /// </summary>
       public double SettingPower_1;
       public double SettingPower_2;
       public double SettingPower_3;
       public double SettingPower_4;
       public double SettingPower_5;
       public double SettingPower_6;
       public double SettingPower_7;
       public double SettingPower_8;
       public double SettingPower_9;
       public double SettingPower_10;
       public double Settingfreq; //重复频率
       public double MAX_PEAK_POWER;  //峰值功率
       public double MAX_AVERAGE_POWER;   //平均功率
       public double MAX_PULSE_ENERGY;    //脉冲能量
       /// <summary>
       /// Limits array read from the device; only entries 5, 6 and 7 are used here. When it is null
       /// the write path refuses to send, while the read path keeps the previous MAX_* values.
       /// </summary>
       public double[] objAC = null;

        /// <summary>
        /// Initializes the specified mylaser.
        /// </summary>
        /// <param name="mylaser">The mylaser.</param>
        public void Init(Laser_Class.Laser mylaser)
        {
            //读取设备参数
            laser = mylaser;
            // The shape is read before the temperature, and both reads go through the same laser
            // instance.
            Read_Waveform();
            Read_Temperature();
        }
        /// <summary>
        /// Same as Init but refreshes only the temperature, leaving the fields and controls as they
        /// are.
        /// </summary>
        public void Inits(Laser_Class.Laser mylaser)
        {
            //读取设备参数
            laser = mylaser;         
            Read_Temperature();
        }

        #region 读取波形程序
        /// <summary>
        /// 读取波形
        /// </summary>
        private void Read_Waveform()
        {
            // Any failure here is swallowed: a slot text that is not a number, or a reply shorter
            // than 50 elements. Because the fields are assigned one by one, a failure midway
            // leaves the earlier fields updated and the rest unchanged.
            try
            {
                // The read command is the laser's prefix plus the four hex digit slot address from
                // DoubleTo4String.
                string temp = laser.Read_Waveform + DoubleTo4String((Read_WaveNum() - 1) * MCU_WAVE_LEN + WAVE_BASE_ADDR);

                // The reply comes back as an array of strings. Each value used below is two
                // adjacent elements joined and parsed as one hex number.
                string[] wave = laser.Read_Waveform_Method(temp);//读取波形

                // A null reply leaves every field, control and limit untouched, with no message.
                if (wave != null)
                {
                    // Elements 8 and 9 hold the rate times ten. For example "01" and "F4" join to
                    // 0x01F4 = 500, giving 50.0.
                    Settingfreq = Convert.ToInt32(wave[8] + wave[9], 16) / 10.0;
                    // From element 10 on, each point takes two words: its time times ten, then its
                    // raw power. Point n starts at element 10 + 4 * (n - 1), so point 10 ends at
                    // element 49.
                    SettingPulse_1 = Convert.ToInt32(wave[10] + wave[11], 16) / 10.0;
                    SettingPower_1 = Convert.ToInt32(wave[12] + wave[13], 16);
                    SettingPulse_2 = Convert.ToInt32(wave[14] + wave[15], 16) / 10.0;
                    SettingPower_2 = Convert.ToInt32(wave[16] + wave[17], 16);
                    SettingPulse_3 = Convert.ToInt32(wave[18] + wave[19], 16) / 10.0;
                    SettingPower_3 = Convert.ToInt32(wave[20] + wave[21], 16);
                    SettingPulse_4 = Convert.ToInt32(wave[22] + wave[23], 16) / 10.0;
                    SettingPower_4 = Convert.ToInt32(wave[24] + wave[25], 16);
                    SettingPulse_5 = Convert.ToInt32(wave[26] + wave[27], 16) / 10.0;
                    SettingPower_5 = Convert.ToInt32(wave[28] + wave[29], 16);
                    SettingPulse_6 = Convert.ToInt32(wave[30] + wave[31], 16) / 10.0;
                    SettingPower_6 = Convert.ToInt32(wave[32] + wave[33], 16);
                    SettingPulse_7 = Convert.ToInt32(wave[34] + wave[35], 16) / 10.0;
                    SettingPower_7 = Convert.ToInt32(wave[36] + wave[37], 16);
                    SettingPulse_8 = Convert.ToInt32(wave[38] + wave[39], 16) / 10.0;
                    SettingPower_8 = Convert.ToInt32(wave[40] + wave[41], 16);
                    SettingPulse_9 = Convert.ToInt32(wave[42] + wave[43], 16) / 10.0;
                    SettingPower_9 = Convert.ToInt32(wave[44] + wave[45], 16);
                    SettingPulse_10 = Convert.ToInt32(wave[46] + wave[47], 16) / 10.0;
                    SettingPower_10 = Convert.ToInt32(wave[48] + wave[49], 16);
                    
                    // The limits must be in place before Read_Waveform_data, because the detection
                    // it runs compares energy and power against the MAX_* fields.
                    Read_MAX_PEAK_POWER();//读取峰值功率的程序
                    Read_Waveform_data();//读取波形后显示数据


                }
            }
            catch //读取波形失败的情况
            {
            }
        }

        /// <summary>
        /// 读取峰值功率的程序
        /// </summary>
        private void Read_MAX_PEAK_POWER()
        {
            //获取设备参数
            objAC = laser.Read_Parameter_Data(laser.Read_Parameter);
            // On a failed read the MAX_* fields keep their last values, which are zero before any
            // successful read.
            if (objAC != null)
            {
                // Entry 5 scales every power in the energy sum, entry 6 caps the average power and
                // gives FreqMax, and entry 7 caps the pulse energy.
                MAX_PEAK_POWER = objAC[5];//最大脉冲功率
                MAX_AVERAGE_POWER = objAC[6];//最大平均功率
                MAX_PULSE_ENERGY = objAC[7];//最大脉冲能量
            }
        }

        /// <summary>
        /// 读取波形后显示数据
        /// </summary>
        private void Read_Waveform_data()
        {
            // Each control is set on the UI thread through UpDeta, so this path also works when
            // called from a worker thread.
            UpDeta(myNumer_Pulse_one, SettingPulse_1);
            UpDeta(myNumer_Power_one, SettingPower_1);
            UpDeta(myNumer_Pulse_two, SettingPulse_2);
            UpDeta(myNumer_Power_two, SettingPower_2);
            UpDeta(myNumer_Pulse_three, SettingPulse_3);
            UpDeta(myNumer_Power_three, SettingPower_3);
            UpDeta(myNumer_Pulse_four, SettingPulse_4);
            UpDeta(myNumer_Power_four, SettingPower_4);
            UpDeta(myNumer_Pulse_five, SettingPulse_5);
            UpDeta(myNumer_Power_five, SettingPower_5);
            UpDeta(myNumer_Pulse_six, SettingPulse_6);
            UpDeta(myNumer_Power_six, SettingPower_6);
            UpDeta(myNumer_Pulse_seven, SettingPulse_7);
            UpDeta(myNumer_Power_seven, SettingPower_7);
            UpDeta(myNumer_Pulse_eight, SettingPulse_8);
            UpDeta(myNumer_Power_eight, SettingPower_8);
            UpDeta(myNumer_Pulse_nine, SettingPulse_9);
            UpDeta(myNumer_Power_nine, SettingPower_9);
            UpDeta(myNumer_Pulse_ten, SettingPulse_10);
            UpDeta(myNumer_Power_ten, SettingPower_10);
            UpDeta(myNumer_Frequency, Settingfreq);
            // Detection checks the controls, so it runs once they hold the preset just read.
            Waveform_detection();//波形探测
            // The chart is drawn from the fields whether or not detection passed, because its
            // result is not checked here.
            Show_Waveform_Chart();//频率脉冲图

        }

        /// <summary>
        /// 读取慢轴温度
        /// </summary>
        private void Read_Temperature()
        {
            // The reading is shown as returned by the laser with the unit "度" appended.
            string cotext = laser.Read_Laser_Temperature(laser.Read_ADC_Temperature) + "度";
            UpText(CurTemp, cotext);     
        }

        /// <summary>
        /// Handles the write button. Its only message box of its own is in the catch; every other
        /// outcome only sets the shared laser status text.
        /// </summary>
        private void WaveSetClick_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // Without a connection nothing is read from the controls and the status is set to
                // failure.
                if (laser.Connected)
                {

                    // Up_data copies the controls into the fields, and the limits are read again
                    // because the energy, duty and rate checks all use them. Detection then checks
                    // the shape and clears the power of unused points in the controls, so the
                    // write string is built from the controls only after it passes.
                    Up_data();//绑定数据
                    Read_MAX_PEAK_POWER();//读取峰值功率的程序
                    // A shape that fails detection, or whose limits could not be read, is never
                    // written. Detection shows its own message box for the reason before the
                    // status is set here.
                    if (objAC != null && Waveform_detection())//波形探测
                    {
                        // The command is the laser's write prefix followed by 22 four-digit hex
                        // words: the slot, the rate, and the ten time and power pairs.
                        string All = Join_Waveform(laser.Write_Waveform);//拼接
                        if (laser.Write_Command(All))
                        {
                            // The chart is redrawn only after the device accepts the command. It
                            // uses the fields that detection truncated to one decimal place.
                            Show_Waveform_Chart();//频率脉冲图
                            Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形下载成功";
                        }
                        else
                        {
                            Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形下载失败";
                        }
                    }
                    else
                    {
                        Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形下载失败";

                    }
                }
                else
                {
                    Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形下载失败";

                }

            }
            catch
            {
                // Reached when a control has no value, since Up_data then throws, or when a laser
                // call throws.
                MessageBox.Show("波形下载失败", "温馨提示！！！");
                Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形下载失败";
            }

        }

        /// <summary>
        /// Handles the read button. Read_Waveform catches its own failures, so while connected the
        /// status always reports success, even if no data came back.
        /// </summary>
        private void UploadingCommand_Click(object sender, RoutedEventArgs e)
        {



            if (laser.Connected)//选中设备
            {
                Read_Waveform();//读取波形
                Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形上传成功";
               

            }
            else
            {
                Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "波形上传失败";
                
            }


        }
        #endregion

        #region 跨线程更新控件内容
        /// <summary>
        /// 跨线程更新控件内容
        /// </summary>
        /// <param name="myNumeriupdeta"></param>
        /// <param name="obj"></param>
        private void UpDeta(MyNumericUpDown myNumeriupdeta, double obj)
        {

            // Invoke is synchronous, so the control holds the value before UpDeta returns. When
            // the caller is already on the UI thread, it runs in place.
            this.Dispatcher.Invoke(
                        new Action(delegate
                        {
                            myNumeriupdeta.Value = obj;

                        }));

        }
        /// <summary>
        /// 跨线程更新控件内容
        /// </summary>
        /// <returns></returns>
        private int Read_WaveNum() 
        {
            // The slot box items are the numbers 1 to 16, so the text parses to the slot number.
            // Empty or non-numeric text throws, which Read_Waveform catches.
            int waveNum = 0;
            this.Dispatcher.Invoke(
                        new Action(delegate
                        {
                            waveNum = int.Parse(WaveNum.Text);
                        }));
            return waveNum;
        }

        /// <summary>
        /// 跨线程更新控件内容
        /// </summary>
        /// <param name="tet"></param>
        /// <param name="obj"></param>
        private void UpText(TextBlock tet, string obj)
        {
            // Same synchronous pattern as UpDeta, for text labels.
            this.Dispatcher.Invoke(
                        new Action(delegate
                        {
                            tet.Text = obj;

                        }));

        }
        #endregion
        #region 参数计算
        /// <summary>
        /// 数据计算
        /// </summary>
        private string DoubleTo4String(double value)
        {
            // The value is truncated toward zero, written in uppercase hex and left-padded to four
            // digits; 500.0 becomes "01F4". PadLeft never shortens, so values above 0xFFFF give
            // more than four digits.
            string str = string.Format("{0:X}", (long)value);
            str = str.PadLeft(4, '0');
            return str;
        }
        /// <summary>
        /// 波形探测
        /// </summary>
        /// <returns></returns>
        private bool Waveform_detection()
        {
            try
            {
                // Clearing the power of unused points changes only the controls. In the write path
                // Join_Waveform reads the controls afterwards, so unused points go out with zero
                // power.
                if (myNumer_Pulse_one.Value == 0) myNumer_Power_one.Value = 0;//无脉宽则功率为零
                if (myNumer_Pulse_two.Value == 0) myNumer_Power_two.Value = 0;
                if (myNumer_Pulse_three.Value == 0) myNumer_Power_three.Value = 0;
                if (myNumer_Pulse_four.Value == 0) myNumer_Power_four.Value = 0;
                if (myNumer_Pulse_five.Value == 0) myNumer_Power_five.Value = 0;
                if (myNumer_Pulse_six.Value == 0) myNumer_Power_six.Value = 0;
                if (myNumer_Pulse_seven.Value == 0) myNumer_Power_seven.Value = 0;
                if (myNumer_Pulse_eight.Value == 0) myNumer_Power_eight.Value = 0;
                if (myNumer_Pulse_nine.Value == 0) myNumer_Power_nine.Value = 0;
                if (myNumer_Pulse_ten.Value == 0) myNumer_Power_ten.Value = 0;

                // Truncates each time to one decimal place. For example 12.37 becomes 123.7, then
                // the integer 123, then 12.3.
                SettingPulse_1 = (int)(SettingPulse_1 * 10) / 10.0;//波形数据取整
                SettingPulse_2 = (int)(SettingPulse_2 * 10) / 10.0;
                SettingPulse_3 = (int)(SettingPulse_3 * 10) / 10.0;
                SettingPulse_4 = (int)(SettingPulse_4 * 10) / 10.0;
                SettingPulse_5 = (int)(SettingPulse_5 * 10) / 10.0;
                SettingPulse_6 = (int)(SettingPulse_6 * 10) / 10.0;
                SettingPulse_7 = (int)(SettingPulse_7 * 10) / 10.0;
                SettingPulse_8 = (int)(SettingPulse_8 * 10) / 10.0;
                SettingPulse_9 = (int)(SettingPulse_9 * 10) / 10.0;
                SettingPulse_10 = (int)(SettingPulse_10 * 10) / 10.0;


                // Each time point after the first must come after the one before it, unless it is
                // zero; an out-of-order shape shows the message and fails detection.
                if (myNumer_Pulse_two.Value != 0 && myNumer_Pulse_two.Value <= myNumer_Pulse_one.Value)
                {
                    MessageBox.Show("ERROR:第2点时间要大于第1点");
                    return false;
                }
                if (myNumer_Pulse_three.Value != 0 && myNumer_Pulse_three.Value <= myNumer_Pulse_two.Value)
                {
                    MessageBox.Show("ERROR:第3点时间要大于第2点");
                    return false;
                }
                if (myNumer_Pulse_four.Value!=0 && myNumer_Pulse_four.Value <= myNumer_Pulse_three.Value)
                {
                    MessageBox.Show("ERROR:第4点时间要大于第3点");
                    return false;
                }
                if (myNumer_Pulse_five.Value != 0 && myNumer_Pulse_five.Value <= myNumer_Pulse_four.Value)
                {
                    MessageBox.Show("ERROR:第5点时间要大于第4点");
                    return false;
                }
                if (myNumer_Pulse_six.Value != 0 && myNumer_Pulse_six.Value <= myNumer_Pulse_five.Value)
                {
                    MessageBox.Show("ERROR:第6点时间要大于第5点");
                    return false;
                }
                if (myNumer_Pulse_seven.Value != 0 && myNumer_Pulse_seven.Value <= myNumer_Pulse_six.Value)
                {
                    MessageBox.Show("ERROR:第7点时间要大于第6点");
                    return false;
                }
                if (myNumer_Pulse_eight.Value != 0 && myNumer_Pulse_eight.Value <= myNumer_Pulse_seven.Value)
                {
                    MessageBox.Show("ERROR:第8点时间要大于第7点");
                    return false;
                }
                if (myNumer_Pulse_nine.Value != 0 && myNumer_Pulse_nine.Value <= myNumer_Pulse_eight.Value)
                {
                    MessageBox.Show("ERROR:第9点时间要大于第8点");
                    return false;
                }
                if (myNumer_Pulse_ten.Value != 0 && myNumer_Pulse_ten.Value <= myNumer_Pulse_nine.Value)
                {
                    MessageBox.Show("ERROR:第10点时间要大于第9点");
                    return false;
                }
                // value_max is the time of the last used point, the one just before the first zero
                // field. With times 2.0, 5.0, 0 it is 5.0.
                double value_max;
                if(SettingPulse_2==0)
                    value_max = SettingPulse_1;
                else if(SettingPulse_3 == 0)
                     value_max = SettingPulse_2;
                else if(SettingPulse_4 == 0)
                     value_max = SettingPulse_3;
                else if(SettingPulse_5 == 0)
                     value_max = SettingPulse_4;
                else if(SettingPulse_6 == 0)
                     value_max = SettingPulse_5;
                else if(SettingPulse_7 == 0)
                     value_max = SettingPulse_6;
                else if(SettingPulse_8 == 0)
                     value_max = SettingPulse_7;
                else if(SettingPulse_9 == 0)
                     value_max = SettingPulse_8;
                else if(SettingPulse_10 == 0)
                     value_max =SettingPulse_9;
                else
                     value_max =SettingPulse_10;

                // Example: with value_max 5.0 and a rate of 50.0 this gives 5 / 1000 * 50 * 100 =
                // 25, which passes. A rate of 120.0 gives 60 and is refused.
                PWM_VAL = value_max / 1000.0 * Settingfreq*100.0;
                if (PWM_VAL > 50.0)//高于50%
                {
                    MessageBox.Show("ERROR:占空比已大于50%");
                    return false;
                }
                // These labels, like the energy and power ones below, change only when the earlier
                // checks pass.
                UpText(Curfrequency, String.Format("{0:N1}", Settingfreq) + "(hz)");
                // A shape with no used points shows "0%" instead of a formatted number.
                if (value_max != 0)
                    UpText(CurPwm, String.Format("{0:N1}", PWM_VAL) + " %");
                else if (value_max == 0)
                {
                    UpText(CurPwm, "0%");
                }
                double num, num2, num3, num4, num5, num6, Num7, num8, num9, num10;
                double wave_energy1;
                double wave_energy2;
                double wave_energy3;
                double wave_energy4;
                double wave_energy5;
                double wave_energy6;
                double wave_energy7;
                double wave_energy8;
                double wave_energy9;
                double wave_energy10;

                // The segment lengths are the gaps between consecutive times, with the first
                // measured from zero. Times 2.0, 5.0, 0 give 2, 3 and 0; a segment whose end point
                // is unused counts as zero.
                num = SettingPulse_1;
                num2 =  SettingPulse_2==0 ? 0:SettingPulse_2-SettingPulse_1;
                num3 = SettingPulse_3==0 ? 0 : SettingPulse_3 - SettingPulse_2;
                num4 = SettingPulse_4==0 ? 0 : SettingPulse_4 - SettingPulse_3;
                num5 = SettingPulse_5==0 ? 0 : SettingPulse_5 - SettingPulse_4;
                num6 = SettingPulse_6==0 ? 0 : SettingPulse_6 - SettingPulse_5;
                Num7 = SettingPulse_7==0 ? 0 : SettingPulse_7 - SettingPulse_6;
                num8 = SettingPulse_8==0 ? 0 : SettingPulse_8 - SettingPulse_7;
                num9 = SettingPulse_9==0 ? 0 : SettingPulse_9 - SettingPulse_8;
                num10 = SettingPulse_10==0 ? 0 : SettingPulse_10 - SettingPulse_9;
                wave_energy1 =0;
                wave_energy2 = 0;
                wave_energy3 = 0;
                wave_energy4 = 0;
                wave_energy5 = 0;
                wave_energy6 = 0;
                wave_energy7 = 0;
                wave_energy8 = 0;
                wave_energy9 = 0;
                wave_energy10 = 0;
                // The first segment rises from zero power, so its energy is half the rectangle.
                // Example: length 2, power 100 and peak 1000 give 2 * 100 * 1000 / 100000 / 2 =
                // 1.0.
                if (num != 0)
                    wave_energy1 = num * SettingPower_1 * MAX_PEAK_POWER / 100000.0/2;
                else
                    wave_energy1 = 0;
                // When the two end powers differ, their average is used. Length 3 with powers 100
                // and 50 and peak 1000 gives 3 * 150 * 1000 / 100000 / 2 = 2.25. With equal powers
                // both branches give the same number.
                if (num2 != 0 && SettingPower_2 == SettingPower_1)
                    wave_energy2 = num2 * SettingPower_2 * MAX_PEAK_POWER / 100000.0;
                else if (num2 != 0 && SettingPower_2 != SettingPower_1)
                    wave_energy2 = num2 * (SettingPower_2 + SettingPower_1) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if(num2==0)
                    wave_energy2 = 0;

                // Segments 3 to 10 follow the same rule as segment 2, each using its own point and
                // the one before.
                if (num3 != 0 && SettingPower_3 == SettingPower_2)
                    wave_energy3 = num3 * SettingPower_3 * MAX_PEAK_POWER / 100000.0;
                else if (num3 != 0 && SettingPower_3 != SettingPower_2)
                    wave_energy3 = num3 * (SettingPower_3 + SettingPower_2) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num3 == 0)
                    wave_energy3 = 0;
                if (num4 != 0 && SettingPower_4 == SettingPower_3)
                    wave_energy4 = num4 * SettingPower_4 * MAX_PEAK_POWER / 100000.0;
                else if (num4 != 0 && SettingPower_4 != SettingPower_3)
                    wave_energy4 = num4 * (SettingPower_4 + SettingPower_3) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num4 == 0)
                    wave_energy4 = 0;
                if (num5 != 0 && SettingPower_5 == SettingPower_4)
                    wave_energy5 = num5 * SettingPower_5 * MAX_PEAK_POWER / 100000.0;
                else if (num5 != 0 && SettingPower_5 != SettingPower_4)
                    wave_energy5 = num5 * (SettingPower_5 + SettingPower_4) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num5 == 0)
                    wave_energy5 = 0;
                if (num6 != 0 && SettingPower_6 == SettingPower_5)
                    wave_energy6 = num6 * SettingPower_6 * MAX_PEAK_POWER / 100000.0;
                else if (num6 != 0 && SettingPower_6 != SettingPower_5)
                    wave_energy6 = num6 * (SettingPower_6 + SettingPower_5) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num6 == 0)
                    wave_energy6 = 0;
                if (Num7 != 0 && SettingPower_7 == SettingPower_6)
                    wave_energy7 = Num7 * SettingPower_7 * MAX_PEAK_POWER / 100000.0;
                else if (Num7 != 0 && SettingPower_7 != SettingPower_6)
                    wave_energy7 = Num7 * (SettingPower_7 + SettingPower_6) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (Num7 == 0)
                    wave_energy7 = 0;

                if (num8 != 0 && SettingPower_8 == SettingPower_7)
                    wave_energy8 = num8 * SettingPower_8 * MAX_PEAK_POWER / 100000.0;
                else if (num8 != 0 && SettingPower_8 != SettingPower_7)
                    wave_energy8 = num8 * (SettingPower_8 + SettingPower_7) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num8 == 0)
                    wave_energy8 = 0;
                if (num9 != 0 && SettingPower_9 == SettingPower_8)
                    wave_energy9 = num9 * SettingPower_9 * MAX_PEAK_POWER / 100000.0;
                else if (num9 != 0 && SettingPower_9 != SettingPower_8)
                    wave_energy9 = num9 * (SettingPower_9 + SettingPower_8) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num9 == 0)
                    wave_energy9 = 0;
                if (num10 != 0 && SettingPower_10 == SettingPower_9)
                    wave_energy10 = num10 * SettingPower_10 * MAX_PEAK_POWER / 100000.0;
                else if (num10 != 0 && SettingPower_10 != SettingPower_9)
                    wave_energy10 = num10 * (SettingPower_10 + SettingPower_9) * MAX_PEAK_POWER / 100000.0 / 2.0;
                else if (num10 == 0)
                    wave_energy10 = 0;
                // With the two example segments the total is 1.0 + 2.25 = 3.25, shown as "3.25 焦".
                wave_energy= wave_energy1 + wave_energy2 + wave_energy3 + wave_energy4 + wave_energy5 + wave_energy6 + wave_energy7 + wave_energy8 + wave_energy9 + wave_energy10;
                UpText(CurEnergy, String.Format("{0:N2}", wave_energy) + " 焦");
                // Average power is energy times rate: 3.25 * 50 = 162.5.
                Cal_Average_Power = wave_energy * Settingfreq;
                UpText(CurPower, String.Format("{0:N1}", Cal_Average_Power) + " 瓦");
                // Convert.ToInt32 rounds to the nearest integer, so a limit of 500 with 3.25 gives
                // 153.8, which becomes 154. Zero energy sets the highest rate to the 5000 ceiling.
                if (wave_energy != 0)
                    FreqMax = Convert.ToInt32(MAX_AVERAGE_POWER / wave_energy);
                else
                    FreqMax = 5000;
                // Rates above 5000 are shown as 5000 with a minimum cycle of 200, which is 1000000
                // / 5000.
                if (FreqMax <= 5000)
                {
                    UpText(MaxfreqLabel, System.Convert.ToString(FreqMax) + "(hz)");//显示最大频率
                    // A highest rate of zero has no period; the checks below then refuse the shape.
                    if (FreqMax != 0) CycleMin = 1000000 / FreqMax;//计算最小周期
                }
                else
                {
                    UpText(MaxfreqLabel, "5000(hz)");//显示最大频率
                    CycleMin = 200;//计算最小周期
                }
                // The energy check runs before the average-power check, so a shape over both
                // limits reports only the energy error.
                if (wave_energy > MAX_PULSE_ENERGY)
                {
                    MessageBox.Show("ERROR:脉冲能量设置过大");
                    return false;
                }
                if (Cal_Average_Power > MAX_AVERAGE_POWER)
                {
                    // The message gives FreqMax as computed, before the 5000 cap applied to the
                    // label.
                    MessageBox.Show("ERROR:请降低频率，当前波形的最大频率是" + System.Convert.ToString(FreqMax) + "hz");//显示最大频率
                    return false;
                }
                // The slot text is copied unchanged into both name labels; the format item does
                // not alter a string argument.
                string WaveNames = string.Format("{0:D}", WaveNum.Text);
                UpText(WaveName, WaveNames);
                UpText(WaveNameCopy,  WaveNames);
                return true;
            }
            catch
            {
                // Any exception fails detection without a message. Examples are a control with no
                // value, or an energy so small that MAX_AVERAGE_POWER / energy overflows
                // Convert.ToInt32.
                return false;
            }

        }

        #region 脉冲数据拼接
        /// <summary>
        /// 脉冲数据拼接
        /// </summary>
        /// <param name="str"></param>
        public string Join_Waveform(string str)
        {
            // Stays null if any step throws, for example a control with no value; the caller then
            // receives null.
            string ai = null;
            // The slot is written as the zero-based SelectedIndex, so slot 3 gives "0002". Reading
            // instead converts the slot text into an address.
            try
            {
                //拼接
                str = str + DoubleTo4String(WaveNum.SelectedIndex);
                // The rate and the times are multiplied by 10 to undo the division on reading,
                // while powers go out raw. A rate of 50.0 becomes 500, sent as "01F4".
                str = str + DoubleTo4String(myNumer_Frequency.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Pulse_one.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_one.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_two.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_two.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_three.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_three.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_four.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_four.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_five.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_five.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_six.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_six.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_seven.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_seven.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_eight.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_eight.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_nine.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_nine.Value.Value);
                str = str + DoubleTo4String(myNumer_Pulse_ten.Value.Value * 10.0);
                str = str + DoubleTo4String(myNumer_Power_ten.Value.Value);
                ai = str;
            }
            catch
            {
                return ai;
            }
            return ai;
        }
        
        #endregion


        /// <summary>
        /// Throws InvalidOperationException if any control has no value. The write handler's catch
        /// handles that before anything is sent.
        /// </summary>
        public void Up_data()
        {
            SettingPulse_1 = myNumer_Pulse_one.Value.Value;
            SettingPower_1 = myNumer_Power_one.Value.Value;
            SettingPulse_2 = myNumer_Pulse_two.Value.Value;
            SettingPower_2 = myNumer_Power_two.Value.Value;
            SettingPulse_3 = myNumer_Pulse_three.Value.Value;
            SettingPower_3 = myNumer_Power_three.Value.Value;
            SettingPulse_4 = myNumer_Pulse_four.Value.Value;
            SettingPower_4 = myNumer_Power_four.Value.Value;
            SettingPulse_5 = myNumer_Pulse_five.Value.Value;
            SettingPower_5 = myNumer_Power_five.Value.Value;
            SettingPulse_6 = myNumer_Pulse_six.Value.Value;
            SettingPower_6 = myNumer_Power_six.Value.Value;
            SettingPulse_7 = myNumer_Pulse_seven.Value.Value;
            SettingPower_7 = myNumer_Power_seven.Value.Value;
            SettingPulse_8 = myNumer_Pulse_eight.Value.Value;
            SettingPower_8 = myNumer_Power_eight.Value.Value;
            SettingPulse_9 = myNumer_Pulse_nine.Value.Value;
            SettingPower_9 = myNumer_Power_nine.Value.Value;
            SettingPulse_10 = myNumer_Pulse_ten.Value.Value;
            SettingPower_10 = myNumer_Power_ten.Value.Value;
            Settingfreq = myNumer_Frequency.Value.Value;
        }

        #endregion

        #region 排序
        /// <summary>
        /// 波形序号排序
        /// </summary>
        private void Fill_WaveNum()
        {
            // Clearing first keeps repeated calls from adding duplicate slots. Selecting the first
            // item makes Read_WaveNum return 1 until the user picks another slot.
            WaveNum.Items.Clear();
            for (int i = 1; i < 17; i++)
            {
                WaveNum.Items.Add(i);

            }
            WaveNum.SelectedIndex = 0;
        }
        #endregion

        #region 波形频率脉冲图
        /// <summary>
        /// 波形频率脉冲图
        /// </summary>
        /// <returns></returns>
        public bool Show_Waveform_Chart()
        {
            // All ten points are plotted from the fields in order. Unused points appear at time 0
            // with whatever power their field holds.
            this.Dispatcher.Invoke(new Action(delegate
            {
                        Series1.ItemsSource = new KeyValuePair<double, double>[] {
    new KeyValuePair<double, double>(SettingPulse_1, SettingPower_1),
    new KeyValuePair<double, double>(SettingPulse_2, SettingPower_2),
    new KeyValuePair<double, double>(SettingPulse_3, SettingPower_3),
    new KeyValuePair<double, double>(SettingPulse_4, SettingPower_4),
    new KeyValuePair<double, double>(SettingPulse_5, SettingPower_5),
                    new KeyValuePair<double, double>(SettingPulse_6, SettingPower_6),
                    new KeyValuePair<double, double>(SettingPulse_7, SettingPower_7),
                    new KeyValuePair<double, double>(SettingPulse_8, SettingPower_8),
                    new KeyValuePair<double, double>(SettingPulse_9, SettingPower_9),
                    new KeyValuePair<double, double>(SettingPulse_10, SettingPower_10),
    };
            }));

            // Returns false in every case; the callers here ignore the result.
            return false;
        }
        public bool Init_Waveform_Chart()
        {
            // A fixed placeholder shape set in the constructor, which already runs on the UI
            // thread, so no Dispatcher call is needed.
            Series1.ItemsSource= new KeyValuePair<double, double>[] {
                new KeyValuePair<double, double>(0.0, 0.0),
                new KeyValuePair<double, double>(2, 100),
                new KeyValuePair<double, double>(3, 50),
                new KeyValuePair<double, double>(4, 50),
                new KeyValuePair<double, double>(5, 0)
                };
            return false;
        }
        #endregion
    }
}
