/*
 * A WPF settings panel that reads a laser controller's parameters through a Laser object and sends
 * configuration commands back to it. Init_Setting stores the Laser and runs the readers, which
 * decode hex text responses into combo boxes, numeric boxes and text fields. Each click handler
 * checks Connected, builds a command string from a Laser prefix plus hex fields (DoubleTo4String,
 * DoubleTo2String), calls Write_Command and reports through
 * Laser.m_EquiomentStateUpdate.LaserState or a message box. The laser field and the status word
 * CPLD_STATE are shared by all members, so Init_Setting must run before any handler or
 * Init_Settings. All control updates go through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ＱCＷApp.Laser_Class;
using System.Threading;
using System.Windows.Controls;
using ＱCＷApp.UserApp;
using System.Windows.Media;

namespace ＱCＷApp.AppCtrl
{
    /// <summary>
    /// MySetting.xaml 的交互逻辑
    /// </summary>
    public partial class MySetting : UserControl
    {
        /// <summary>
        /// Assigned only in Init_Setting; every reader and handler dereferences it, and only
        /// Read_power_up checks it for null.
        /// </summary>
        Laser laser;
        /// <summary>
        /// Last status word from the state refresh response. Bit 0x200 drives the laser on/off
        /// label, 0x4000 the red light label, and 0x2000 blocks power setting. It changes only when
        /// Read_Data_State or Read_butt_Up runs, so checks use the last read value rather than a
        /// live one.
        /// </summary>
        int CPLD_STATE = 0;
        public MySetting()
        {
            // The combo lists must be filled here, before any Laser exists, because later readers
            // and handlers set or compare the combo Text against these items.
            InitializeComponent();
            Box_WaveSetNum();
            Mode_Sel();
            myNumer_Opne_data.Value=12;

        }

        /// <summary>
        /// 根据设备读出的下位机参数更新到上位机
        /// </summary>
        /// <param name="mylaser"></param>
        public void Init_Setting(Laser mylaser)//初始化设备窗口中的控件数值
        {
            // Read_DataParam and Read_power_up both write myNumer_Pulse_one. Read_power_up runs
            // later, so its param[8] value wins unless its read returns null or throws.
            // Read_Data_State and Read_butt_Up both refresh CPLD_STATE, and only the second
            // redraws the toggle labels.
            laser = mylaser;
            Read_Mode_sel();//模式选择
            Read_DataParam();//读出内控功率
            Read_Data_State();
            Read_MCU_text();
            Read_WaveSetNum();
            Read_power_up();
            Read_butt_Up();
            Read_CurSN();
        }

        public void Init_Settings(Laser mylaser)//初始化设备窗口中的控件数值
        {
            // The argument is ignored; Read_Data uses the laser field, so Init_Setting must have
            // stored it first.
            Read_Data();
        }

        /// <summary>
        /// 读出工作模式
        /// </summary>
        private void Read_Mode_sel()
        {
            string obj_value;
            // Read_Mode_selStr returns the mode as a four-digit code. UpCombox turns it into a
            // label, and any code outside its eight cases leaves the combo unchanged.
            obj_value = laser.Read_Mode_selStr(laser.Read_Mode_Sel);

            if ((obj_value != null))
            {
                UpCombox(obj_value);
            }
        }

        /// <summary>
        /// 读出内控功率参数值和更新界面内控功率参数值
        /// </summary>

        private void Read_DataParam()
        {
            string[] obj = null;

            // UpDataValue reads element 8 of this response as a hex byte and clamps it to 100.
            obj = laser.Read_Param(laser.Read_Reference_Param);

            if ((obj != null))
            {
                UpDataValue(myNumer_Pulse_one, obj);
            }

        }

        /// <summary>
        /// 读出设备状态
        /// </summary>

        
        private void Read_Data_State()
        {
            string[] obj = null;

            obj = laser.Read_Refresh(laser.Read_State_Refresh);
            if ((obj != null))
            {
                string lab;
                // Two consecutive response elements are joined as hex text into one 16-bit value.
                // For example, "20" and "00" give "2000", which is 0x2000.
                lab = obj[8] + obj[9];
                CPLD_STATE = Convert.ToInt16(lab, 16);
            }
        }

        /// <summary>
        /// 读出当前设备参数状态并更新设备界面
        /// </summary>

        private void Read_Data()
        {
            // Any exception (short response, bad hex, null param) is swallowed, so the fields keep
            // their previous values.
            try
            {
                string[] obj = null;

                obj = laser.Read_Refresh(laser.Read_State_Refresh);
                if ((obj != null))
                {
                    string lab;
                    string rat1, rat2, rat3, rat4, rat5, rat6, rat7, rat8, rat9;
                    // The raw status word is shown as hex text in CPLDValue, unparsed.
                    lab = obj[8] + obj[9];
                    rat1 = obj[10] + obj[11];//系统状态
                    rat2 = obj[12] + obj[13];//频率
                    rat3 = obj[14] + obj[15];
                    rat4 = obj[16] + obj[17];
                    rat5 = obj[18] + obj[19];
                    rat6 = obj[20] + obj[21];
                    rat7 = obj[22] + obj[23];
                    rat8 = obj[24] + obj[25];
                    rat9 = obj[26] + obj[27];
                    // The version is four response elements joined as one text, with no
                    // conversion.
                    string CPLDVersions = obj[28] + obj[29] + obj[30] + obj[31];//CPLD版本

                    UpTextBox(CPLDValue, lab);
                 
                    UpTextBox(CPLDVersion, CPLDVersions);


                    // Elements 5, 6 and 7 of the parameter data are shown together. For example,
                    // 100, 50 and 2 give "100W/50W/2J".
                    double[] param = laser.Read_Parameter_Data(laser.Read_Parameter);
                    double LaserPower = param[5];
                    double OneWave = param[6];
                    double SystemEnergy = param[7];
                    string EqyType =Convert.ToString(LaserPower)+ "W/" + Convert.ToString(OneWave) + "W/" + Convert.ToString(SystemEnergy) + "J";

                    UpTextBox(EquipmentType, EqyType);

                    // Each pair is parsed as unsigned 16-bit hex, so values range from 0 to 65535.
                    int CPLD_REFRESH_FREQ = Convert.ToUInt16(rat2, 16);//刷新频率
                    int CPLD_REFRESH_PERIOD = Convert.ToUInt16(rat4, 16);
                    int CPLD_REFRESH_PWR_AD = Convert.ToUInt16(rat5, 16);
                    int CPLD_REFRESH_ONTIME = Convert.ToUInt16(rat6, 16);
                    int CPLD_REFRESH_OFFTIME = Convert.ToUInt16(rat7, 16);
                    int CPLD_REFRESH_DUTY = Convert.ToUInt16(rat8, 16);
                    int CPLD_REFRESH_TEMP = Convert.ToUInt16(rat9, 16);

                    // Integer (PERIOD+1)*16 is divided into 1,000,000. For example, PERIOD 199
                    // gives 1e6/3200 = 312.5, and PERIOD 0 gives 62500, which the check below caps
                    // at 5000.
                    double ANA_FREQ_VAL = (1000000.0 / ((CPLD_REFRESH_PERIOD + 1) * 16));
                    // For example, param[5]=100 with AD=255 gives 100*255*256/255e6 = 0.0256.
                    double ENERGY_VAL = ((param[5] * CPLD_REFRESH_PWR_AD * 256) / 255000000.0);
                    // Multiplies in integers, then divides by 1000.0. For example, ONTIME 625
                    // gives 10000/1000 = 10.0.
                    double ANA_PULSE_VAL = CPLD_REFRESH_ONTIME * 16 / 1000.0;//脉宽
                    double ANA_PULSE_ALL_VAL = CPLD_REFRESH_OFFTIME * 16 / 1000.0;//脉冲宽度
                    double ANA_MAX_FREQ_VAL = (1000000.0 / ((CPLD_REFRESH_DUTY + 1) * 16));//最大频率
                    // For example, a raw value of 255 gives 10.0.
                    double ANA_VAL_C = (CPLD_REFRESH_TEMP / 25.5);

                    // Both frequencies are capped at 5000, so small period or duty counts never
                    // show more than that.
                    if (ANA_FREQ_VAL > 5000)
                    {
                        ANA_FREQ_VAL = 5000;
                    }
                    if (ANA_MAX_FREQ_VAL > 5000)
                    {
                        ANA_MAX_FREQ_VAL = 5000;
                    }

                    // Updouble rounds each value to two decimals before it is shown.
                    Updouble(myNumer_ANA_FREQ_VAL, ANA_FREQ_VAL);
                    Updouble(myNumer_ANA_ENERGY_VAL, ENERGY_VAL);
                    Updouble(myNumer_ANA_PULSE_VAL, ANA_PULSE_VAL);
                    Updouble(myNumer_ANA_PULSE_ALL_VAL, ANA_PULSE_ALL_VAL);
                    Updouble(myNumer_ANA_MAX_FREQ_VAL, ANA_MAX_FREQ_VAL);
                    Updouble(myNumer_ANA_VAL_C, ANA_VAL_C);

                }
            }
            catch
            {}

        }
        /// <summary>
        /// 读出下位机的数据然后更新上位机
        /// </summary>
        private void Read_MCU_text()
        {
            try
            {
                string obj = "";
                // The text returned by MCUvalueData is shown unchanged; any exception leaves
                // MCUValue as it was.
                obj = laser.MCUvalueData(laser.Read_MCU_Value);
                UpTextBox(MCUValue, obj);
            }
            catch
            { }


        }
        /// <summary>
        /// 工作模式切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModeSet_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!laser.Connected)
                {
                    System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                    return;
                }
                // Every item added in Mode_Sel has a case below, so a selected item always maps to
                // a code. These codes are the same ones UpCombox maps back when reading.
                int SetMode = 0;

                if (combo_Mode_Sel.Text == "内控脉冲") { SetMode = 0x0021; };
                if (combo_Mode_Sel.Text == "内控连续") { SetMode = 0x0022; };
                if (combo_Mode_Sel.Text == "外控触发脉冲") { SetMode = 0x0011; };
                if (combo_Mode_Sel.Text == "外控触发连续") { SetMode = 0x0012; };
                if (combo_Mode_Sel.Text == "外控模拟量脉冲") { SetMode = 0x0001; };
                if (combo_Mode_Sel.Text == "外控模拟量连续") { SetMode = 0x0002; };
                if (combo_Mode_Sel.Text == "外控Gate模式") { SetMode = 0x0031; };
                if (combo_Mode_Sel.Text == "内控Gate模式") { SetMode = 0x0032; };

                // The mode goes out as four hex digits. For example, 0x0021 becomes "0021".
                if (laser.Write_Command(laser.Write_Mode_Sel + DoubleTo4String(SetMode)))
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "模式切换成功";
                }

            }
            catch
            {
                // A false return from Write_Command sets no status text; only an exception
                // reports failure.
                Laser.m_EquiomentStateUpdate.LaserState = "模式切换失败";
            }
        }

        private void SettingPowerButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string Setpower;

                // Only 0 to 100 is accepted. An out-of-range entry is replaced by the nearest
                // bound and nothing is sent.
                if (myNumer_Pulse_one.Value > 100)
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "当前输入值超出范围，请输入有效值1-100？？？";
                    Uptext(myNumer_Pulse_one, 100);
                    return;
                }
                if (myNumer_Pulse_one.Value < 0)
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "当前输入值超出范围，请输入有效值1-100？？？";
                    Uptext(myNumer_Pulse_one, 0);
                    return;
                }

                if (!laser.Connected)
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "当前串口已关闭，请重新连接设备";
                    return;
                }
                //判断激光状态  关光才能切换内控功率

                if ((CPLD_STATE & 0x2000) == 0x2000)
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "先关激光，再设置内控功率";
                    return;
                }

                // The power goes out as two hex digits. For example, 75 becomes "4B".
                Setpower = laser.Write_Setting_Power + DoubleTo2String((double)myNumer_Pulse_one.Value);
                if (laser.Write_Command(Setpower))
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "功率设置成功";
                }

            }
            catch
            {
                Laser.m_EquiomentStateUpdate.LaserState = "功率设置失败";
            }
        }

        private void WaveSet_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!laser.Connected)
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "当前串口已关闭，请重新连接设备";
                    return;
                }
                string lab;
                // Int32.Parse throws on non-numeric text, and the catch then reports a failed
                // switch.
                int waveNum = Int32.Parse(comboBox_WaveSetNum.Text);
                // The list shows 1..16 but the device uses 0..15. For example, 16 is sent as
                // "000F". Read_WaveSetNum adds the 1 back when reading.
                lab = laser.Write_Waveform_Handover + DoubleTo4String(waveNum-1);
                if (laser.Write_Command(lab))
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "波形切换成功";
                }
            }
            catch
            {
                Laser.m_EquiomentStateUpdate.LaserState = "波形切换失败";
            }
        }


        /// <summary>
        /// 功能参数测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LaserOn_Test_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // The button is disabled for the write and re-enabled on each path below, including
            // the catch.
            LaserOn_Test.IsEnabled = false;
            try
            {
                if (laser.Connected)
                {
                    string lab = "";
                    // The open time goes out as four hex digits. For example, the default 12
                    // becomes "000C".
                    lab = laser.Write_Open_light + DoubleTo4String((double)myNumer_Opne_data.Value);
                    if (laser.Write_Command(lab))
                    {
                        Laser.m_EquiomentStateUpdate.LaserState = "开光时间测试写入成功";
                    }

                    // Blocks the calling (UI) thread for 30 ms before the button is enabled again.
                    Thread.Sleep(30);
                    LaserOn_Test.IsEnabled = true;
                }
                else
                {
                    LaserOn_Test.IsEnabled = true;
                    Laser.m_EquiomentStateUpdate.LaserState = "当前串口已关闭，请重新连接设备？？？";
                    return;
                }
            }
            catch
            {
                LaserOn_Test.IsEnabled = true;
                Laser.m_EquiomentStateUpdate.LaserState = "开光时间测试写入失败？？？";
            }


        }

        private void Clean_Err_Click(object sender, System.Windows.RoutedEventArgs e)
        {
   
               try
                {
                    if (laser.Connected)
                    {
                        Clean_Err.IsEnabled = false;
                        // The clear-alarm prefix is sent first with Write_OpenClose[1], then with
                        // Write_OpenClose[0]. The second write and the label refresh happen only
                        // if the previous write returned true.
                        string lab = laser.Write_Eliminate_Call + laser.Write_OpenClose[1];
                        if (laser.Write_Command(lab))
                        {
                            lab = laser.Write_Eliminate_Call + laser.Write_OpenClose[0];
                            if (laser.Write_Command(lab))
                            {
                                // Each Read_Data_State call issues a fresh status read, so the red
                                // light label below reflects a second read.
                                Read_Data_State();
                                if ((CPLD_STATE & 0x200) == 0x200)
                                {
                                    UpBlock(Debug_Laser_On_Text, "当前激光为开", true);
                                }
                                else
                                {
                                    UpBlock(Debug_Laser_On_Text, "当前激光为关", false);
                                }

                                Read_Data_State();
                                if ((CPLD_STATE & 0x4000) == 0x4000)
                                {
                                    UpBlock(RedLightText, "当前红光为开", true);
                                }
                                else
                                {
                                    UpBlock(RedLightText, "当前红光为关", false);
                                }

                                Laser.m_EquiomentStateUpdate.LaserState = "清除报警正常";
                        }

                        }
                        // Enabled again whether or not the device took the two writes.
                        Clean_Err.IsEnabled = true;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                        return;
                    }

                }
                catch
                {
                    Clean_Err.IsEnabled = true;
                    System.Windows.MessageBox.Show("清除报警无效", "温馨提示！！！");
                }
            }

        private void RedLight_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                if (laser.Connected)
                {
                    string lab;
                    // Toggles based on the label text, so this text must stay identical to the
                    // strings written by UpBlock and Read_butt_Up.
                    if (RedLightText.Text == "当前红光为关")
                    { 
                        // Element 1 is sent when the label shows off, element 0 otherwise. The
                        // write result is ignored, and the label is redrawn from a fresh status
                        // read instead.
                        lab = laser.Write_OpenClose_RedLight + laser.Write_OpenClose[1];
                        laser.Write_Command(lab);
                    }
                    else
                    {
                        lab = laser.Write_OpenClose_RedLight + laser.Write_OpenClose[0];
                        laser.Write_Command(lab);
                    }

                    // Bit 0x4000 of this fresh read, not the command sent, decides the label and
                    // the status text.
                    Read_Data_State();

                    if ((CPLD_STATE & 0x4000) == 0x4000)
                    {
                        UpBlock(RedLightText, "当前红光为开",true);
                        Laser.m_EquiomentStateUpdate.LaserState = "当前红光为开";
                    }
                    else
                    {
                        UpBlock(RedLightText, "当前红光为关", false);
                        Laser.m_EquiomentStateUpdate.LaserState = "当前红光为关";
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                    Laser.m_EquiomentStateUpdate.LaserState = "串口已关闭，请重新连接设备";
                    return;
                }

            }
            catch
            {
                // Every exception here, whatever its cause, is reported as a closed port.
                System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                Laser.m_EquiomentStateUpdate.LaserState = "串口已关闭，请重新连接设备";
            }
        }

        private void Debug_Laser_On_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!laser.Connected)
                {
                    System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                    return;
                }
                string lab;
                // Same toggle pattern as RedLight_Click, driven by bit 0x200 and the laser label
                // text, which must match the strings set by UpBlock and Read_butt_Up.
                if (Debug_Laser_On_Text.Text == "当前激光为关")
                {
                    lab = laser.Write_OpenClose_Laser + laser.Write_OpenClose[1];
                    laser.Write_Command(lab);
                }
                else
                {
                    lab = laser.Write_OpenClose_Laser + laser.Write_OpenClose[0];
                    laser.Write_Command(lab);
                }
          
                Read_Data_State();
                if ((CPLD_STATE & 0x200) == 0x200)
                    {
                    UpBlock(Debug_Laser_On_Text, "当前激光为开", true);
                    Laser.m_EquiomentStateUpdate.LaserState = "当前激光为开";
                    }
                    else
                    {
                    UpBlock(Debug_Laser_On_Text, "当前激光为关", false);
                     Laser.m_EquiomentStateUpdate.LaserState = "当前激光为关";
                }
            }
            catch
            {
                System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                Laser.m_EquiomentStateUpdate.LaserState = "串口已关闭，请重新连接设备";
            }
        }



        private void CurSNbutton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!laser.Connected)
                {
                    System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                    return;
                }
                string SetSN;

                string sn=CurSN.Text;
                string Snserises = "";
                // Only 8 to 14 characters are accepted, since the frame below holds 14 bytes of
                // text.
                if (sn.Length < 8 || sn.Length > 14)
                {
                    Laser.m_EquiomentStateUpdate.LaserState = "SN输入格式有误";
                    return;
                }
                byte[] snArray = null;
                // Encoding.ASCII turns characters outside ASCII into '?'. Each byte becomes
                // uppercase hex, and printable ASCII always gives two digits.
                snArray = System.Text.Encoding.ASCII.GetBytes(sn.ToCharArray());
                foreach (byte dat in snArray)
                {
                    Snserises = Snserises + System.Convert.ToString(dat, 16).ToUpper() + " ";

                }
                Snserises = Snserises.Replace(" ","");
                // The hex text is padded with '0' to 28 digits, which is 14 bytes. For example,
                // "AB12345678" gives 20 digits plus 8 zeros.
                Snserises = Snserises.PadRight(28, '0');
                string SN_LENGTH;
               // The length is appended as "000" plus hex. For example, 10 gives "000A" and 14
               // gives "000E". Read_CurSN reads this back from element 23.
               SN_LENGTH =  "000" + string.Format("{0:X}", sn.Length);
                Snserises += SN_LENGTH;

                SetSN = laser.Write_Serial_Number + Snserises;
                if(laser.Write_Command(SetSN))
                {
                    // The SN box is reloaded from the device, so it shows what was stored rather
                    // than what was typed.
                    Read_CurSN();
                    Laser.m_EquiomentStateUpdate.LaserState = "SN写入成功";
                }

            }
            catch
            {
                Laser.m_EquiomentStateUpdate.LaserState = "SN写入失败";
            }


        }

        //委托更新模式确认区域
        private  void UpCombox(string obj_mode)
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread, so the readers can
            // call it from any thread.
            this.Dispatcher.Invoke(new Action(() =>
            {

                if (obj_mode == "0001")
                {
                    combo_Mode_Sel.Text = "外控模拟量脉冲";
                }
                else if (obj_mode == "0002")
                {
                    combo_Mode_Sel.Text = "外控模拟量连续";
                }
                else if (obj_mode == "0011")
                {
                    combo_Mode_Sel.Text = "外控触发脉冲";
                }
                else if (obj_mode == "0012")
                {
                    combo_Mode_Sel.Text = "外控触发连续";
                }
                else if (obj_mode == "0021")
                {
                    combo_Mode_Sel.Text = "内控脉冲";
                }
                else if (obj_mode == "0022")
                {
                    combo_Mode_Sel.Text = "内控连续";
                }
                else if (obj_mode == "0031")
                {
                    combo_Mode_Sel.Text = "外控Gate模式";
                }
                else if (obj_mode == "0032")
                {
                    combo_Mode_Sel.Text = "内控Gate模式";
                }
            }));

        }
        /// <summary>
        /// Truncates toward zero and left-pads to at least four hex digits, without cutting longer
        /// results. For example, 15 gives "000F" and 70000 gives "11170".
        /// </summary>
        private  string DoubleTo4String(double value)
        {
            string tag = string.Format("{0:X}", (long)value);//转换格式化为16进制
            tag = tag.PadLeft(4, '0');//保证字符是4位左边加0
            return tag;
        }

        private  string DoubleTo2String(double value)
        {
            // Unlike DoubleTo4String, this keeps only the last two hex digits. For example, 300
            // (0x12C) gives "2C".
            string tag = string.Format("{0:X}", (int)value);//转换格式化为16进制
            tag = tag.PadLeft(2, '0');//保证字符是2位左边加0
            if (tag.Length > 2)
                tag = tag.Substring(tag.Length - 2);
            return tag;
        }

        //更新新的功率
        private  void UpDataValue(MyNumericUpDown tet, string[] obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Only element 8 is used, read as hex. For example, "64" gives 100 and "C8" gives
                // 200, which is clamped to 100.
                string tag = obj[8];

                double temp = Convert.ToInt32(tag, 16);

                if (temp > 100)
                {
                    tet.Value = 100;
                }
                else
                {
                    tet.Value = temp;
                }
            }));

        }

        //委托更新到报警
        private  void UpBlock(TextBlock tet, string obj, bool bol)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Red text marks the on state, black the off state; both branches set the same
                // text.
                if (bol == true)
                {
                    tet.Text = obj;
                    tet.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                }
                else
                {
                    tet.Text = obj;
                    tet.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }

            }));
        }

        //委托更新文本框
        private  void UpTextBox(TextBox tet, string obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {

                tet.Text = obj;


            }));
        }

        //委托
        private  void Updouble(MyNumericUpDown tet, double obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {

                // Rounds through "0.00" text in the current culture and parses it back in the same
                // culture. For example, 312.5 becomes "312.50" and then 312.5.
                tet.Value = double.Parse(obj.ToString("0.00"));


            }));
        }

        //委托
        private  void Uptext(MyNumericUpDown tet, int obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {

                tet.Value = obj;


            }));
        }


        public void Box_WaveSetNum()//波形数组
        {
            this.comboBox_WaveSetNum.Items.Clear();
            // Adds the integers 1 to 16. WaveSet_Click subtracts 1 before sending, so the device
            // sees 0 to 15.
            for (int i = 1; i < 17; i++)
            {
                this.comboBox_WaveSetNum.Items.Add(i);
            }
            this.comboBox_WaveSetNum.SelectedIndex = 0;
        }

        public void Mode_Sel()//模式列表
        {
            
            // Every label here must match a case in ModeSet_Click and in UpCombox; both compare
            // the text exactly.
            combo_Mode_Sel.Items.Clear();
            combo_Mode_Sel.Items.Add("内控脉冲");
            combo_Mode_Sel.Items.Add("内控连续");
            
            combo_Mode_Sel.Items.Add("外控触发脉冲");
            combo_Mode_Sel.Items.Add("外控触发连续");
            combo_Mode_Sel.Items.Add("外控模拟量脉冲");
            combo_Mode_Sel.Items.Add("外控模拟量连续");
            combo_Mode_Sel.Items.Add("内控Gate模式");
            combo_Mode_Sel.Items.Add("外控Gate模式");
            combo_Mode_Sel.SelectedIndex = 0;
        }

        public void Read_WaveSetNum()
        {
            string[] obj = null;
            int  waveNum;

            obj = laser.Read_Refresh(laser.Read_WaveSetNum_Laser);
            if ((obj != null))
            {
 
                // Adds back the 1 that WaveSet_Click removes. For example, "00" and "0F" give 16.
                waveNum = Convert.ToInt32(obj[8] + obj[9], 16)+1;
                UpCombox(comboBox_WaveSetNum,waveNum.ToString());
            }
        }


        private void UpCombox(ComboBox tet, string obj)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Sets Text rather than SelectedIndex, so the string must match an item's text to
                // select it.
                tet.Text = obj;
            }));
        }

        private void Read_power_up()
        {
            try
            { 
                // The only reader that checks laser for null; any exception is swallowed.
                if (laser != null)
                {
                    double[] obj = null;

                    obj = laser.Read_Parameter_Data(laser.Read_Parameter);
                    if (obj != null)
                    {
                        // Element 8 of the parameter data fills the same box that Read_DataParam
                        // filled earlier.
                        Updouble(myNumer_Pulse_one, obj[8]);
                    }
                }
            }

            catch
            {

            }
        }

        private void Read_butt_Up()

        {
            string[] obj = null;

            // Duplicates Read_Data_State, so CPLD_STATE is refreshed before the labels are drawn.
            // If the read returns null, the previous value is used.
            obj = laser.Read_Refresh(laser.Read_State_Refresh);
            if ((obj != null))
            {
                string lab;
                lab = obj[8] + obj[9];
                CPLD_STATE = Convert.ToInt16(lab, 16);
            }



            this.Dispatcher.Invoke(new Action(() =>
            {

                // Colours the buttons Debug_Laser_On and RedLight, while UpBlock colours the text
                // blocks. Both set the label text that the toggle handlers compare.
                if ((CPLD_STATE & 0x200) == 0x200)
                {
                    Debug_Laser_On_Text.Text = "当前激光为开";
                    Debug_Laser_On.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                }
                else
                {
                    Debug_Laser_On_Text.Text = "当前激光为关";
                    Debug_Laser_On.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }

                if ((CPLD_STATE & 0x4000) == 0x4000)
                {
                    RedLightText.Text = "当前红光为开";
                    RedLight.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                }
                else
                {
                    RedLightText.Text = "当前红光为关";
                    RedLight.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }

            }));
        }
        /// <summary>
        /// 读出当前序列号数据
        /// </summary>
        private void Read_CurSN()
        {
            string[] obj = null;
            obj = laser.Read_Refresh(laser.Read_laser_SNData);
            if (obj != null)
            {
                string Snserises = "";
                // Element 23 is the low byte of the length word written by CurSNbutton_Click,
                // capped at 14. The text bytes start at element 8.
                int SNlength = Convert.ToInt16(obj[23], 16);
                if (SNlength > 14) SNlength = 14;
                for (int i = 8; i < 8+ SNlength; i++)
                {
                    // Joined with spaces so HexToString can split them back into bytes.
                    Snserises += obj[i];
                    Snserises += " ";
                }
                UpTextBox(CurSN, HexToString(Snserises));
            }
        }
        
        private string HexToString(string text)
        {
            string result = "";
          
            text = text.Trim();
            List<byte> bulist = new List<byte>();

            // Empty entries are dropped, so empty input yields an empty string. A non-hex entry
            // throws from Convert.ToByte.
            string[] hexList = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in hexList)
            {
                bulist.Add(Convert.ToByte(s, 16));
            }

            // Decoded as ASCII, matching the encoding used when the SN was written.
            result= Encoding.ASCII.GetString(bulist.ToArray());
            return result;
        }

        private void UpTextBlock(TextBlock text,string str)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                text.Text = str;
            }));
        }




        private void pwm_write_click(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                string str = "";

                if (!laser.Connected)
                {
                    System.Windows.MessageBox.Show("当前串口已关闭，请重新连接设备", "温馨提示！！！");
                    return;
                }

                double[] param = laser.Read_Parameter_Data(laser.Read_Parameter);
                double LaserPower = param[5];//激光输出功率额
                // Average power is pulse times rated power, divided by the period 1e6/freq. For
                // example, pulse 10, rated power 100 and freq 1000 give 1000/1000 = 1.
                double powerAve = ((double)pwm_pulse.Value * LaserPower) / (1000000.00 / (double)pwm_freq.Value);
                // Scaled by the peak setting as a percentage. For example, 1 with pwm_pwr 50 gives
                // 0.5, which is shown rounded to three decimals.
                double  current = powerAve * ((double)pwm_pwr.Value)/100;
                string r= Math.Round(current,3).ToString();
                UpTextBlock(pwm_average_pwr, r);

                // Refused when the scaled average reaches the rated power. UpTextBlock is
                // synchronous, so pwm_average_pwr.Text already holds the new value for the
                // message.
                if (current >= LaserPower)
                {
                    System.Windows.MessageBox.Show("当前平均功率是"+ pwm_average_pwr.Text+",平均功率超标，请降低频率或者脉宽或者峰值");
                    Laser.m_EquiomentStateUpdate.LaserState = "调制参数写入失败";
                    return;
                }

                // For example, freq 1000 gives 999, which is sent as "03E7".
                double period = (1000000.00 / (double)pwm_freq.Value) - 1;


                // The frame is the prefix followed by three four-digit hex fields: period, pulse
                // and peak setting, in that order.
                str = laser.Write_Serial_Modulation; //out title
                str += DoubleTo4String(period);//输出频率
                str += DoubleTo4String((double)pwm_pulse.Value);//输出脉宽
                str += DoubleTo4String((double)pwm_pwr.Value);//输出峰值电流

                if (laser.Write_Command(str))
                    Laser.m_EquiomentStateUpdate.LaserState = "调制参数写入成功！ \r\n 当前平均功率输出" + r + "W";
                else
                    Laser.m_EquiomentStateUpdate.LaserState = "调制参数写入失败";
            }
            catch
            {
                Laser.m_EquiomentStateUpdate.LaserState = "调制参数写入失败";
            }
        }
    }
}
