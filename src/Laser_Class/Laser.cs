/*
 * Drives a laser power supply over a serial port using hex-text frames. Each command is a hex
 * string, and a read or write method appends a CreateCheck sum. Send then turns the text into
 * bytes, writes them, waits a fixed time and returns the reply as spaced uppercase hex. Open must
 * succeed first: it opens the port at 115200 8N1 and sets Connected only when the ABCD handshake
 * returns the exact expected text. Parsers split each reply into the static grp array, require the
 * bytes 5A A5 at the start and read values from fixed byte positions.
 */
using ＱCＷApp.ClassLaser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace ＱCＷApp.Laser_Class
{
    /// <summary>
    /// Each instance owns one SerialPort, and every exchange goes through Send under one lock. grp
    /// and m_EquiomentStateUpdate are static, so all instances share them.
    /// </summary>
    public class Laser
    {

        #region  指令定义

        //串口绑定ABCD 固定指令
        /// <summary>
        /// 写入ABCD指令
        /// </summary>
        public string Write_Send_ABCD = "5aa5000100010006ABCD";
        /// <summary>
        /// 读取ABCD指令
        /// </summary>
        public string Read_Send_ABCD = "5A A5 00 07 00 00 00 06 5A B2 ";

        //读取状态指令
        /// <summary>
        /// 读取报警指令
        /// </summary>
        public string Read_Send_Call = "5aa5000200108000";
        /// <summary>
        /// 读取报警指令
        /// </summary>
        public string Read_two_Call = "5aa5000200108000";
        /// <summary>
        /// 读取波形指令
        /// </summary>
        public string Read_Waveform = "5aa500020016";
        /// <summary>
        /// 写入波形指令
        /// </summary>
        public string Write_Waveform = "5aa50003";
        /// <summary>
        /// 读取参参数指令
        /// </summary>
        public string Read_Parameter = "5aa50002000B0037";
        /// <summary>
        /// 查询模式选择指令
        /// </summary>
        public string Read_Mode_Sel = "5aa5000200018003";
        /// <summary>
        /// 写入模式选择指令
        /// </summary>
        public string Write_Mode_Sel = "5aa5000100010041";
        /// <summary>
        /// 锁定功率指令
        /// </summary>
        public string Write_Setting_Power = "5aa500010001004000";
        /// <summary>
        /// 读取参考参数指令
        /// </summary>
        public string Read_Reference_Param = "5aa50002000B0037";
        /// <summary>
        /// 状态刷新
        /// </summary>
        public string Read_State_Refresh = "5aa5000200108000";
        /// <summary>
        /// 波形传分电板指令
        /// </summary>
        public string Write_Waveform_Handover = "5AA5000100010024";
        /// <summary>
        /// 红光开关
        /// </summary>
        public string Write_Open_light = "5aa500010001801C";
        /// <summary>
        /// 消除报警
        /// </summary>
        public string Write_Eliminate_Call = "5aa5000100018016";
        /// <summary>
        /// 电路开机和关机
        /// </summary>
        public string[] Write_OpenClose = { "0000", "0001" };
        /// <summary>
        /// 红光开关指令切换
        /// </summary>
        public string Write_OpenClose_RedLight = "5aa5000100018013";
        /// <summary>
        /// 激光开关指令切换
        /// </summary>
        public string Write_OpenClose_Laser = "5aa5000100018012";
        /// <summary>
        /// 读取类型序列号指令
        /// </summary>
        public string Write_Serial_Number = "5aa5000100080029";
        //读取调制序号
        public string Write_Serial_Modulation = "5aa5000100030034";
        /// <summary>
        /// 读取MCU值
        /// </summary>
        public string Read_MCU_Value = "5aa5000200010000";
        /// <summary>
        /// 读取激光电源温度值
        /// </summary>
        public string Read_Pd_Laser = "5aa5000200018014";
        /// <summary>
        /// 写入电力配置
        /// </summary>
        public string Write_Electricity_allocation = "5aa5000100080037";
        /// <summary>
        /// ADC读取温度
        /// </summary>
        public string Read_ADC_Temperature = "5aa5000200090011";
        /// <summary>
        /// 波形组数指令
        /// </summary>
        public string Read_WaveSetNum_Laser = "5aa5000200010024";
        public string Read_laser_SNData = "5aa5000200080029";

        #endregion 指令定义

        /// <summary>
        /// Each parse method replaces this with the tokens of the latest reply. Send ends every
        /// byte with a space, so the last token is always an empty string, and an empty reply
        /// splits into one empty token.
        /// </summary>
        public static string[] grp;

        //串口程序
        public System.IO.Ports.SerialPort sp = new System.IO.Ports.SerialPort();
        //连接是否成功
        int missTimes = 0;
        /// <summary>
        /// Becomes true only in Open after the handshake matches. Every failing return in Send,
        /// ComClose, and a wrong header in Read_Call, Read_tw_Call or Read_MCU_Call set it back to
        /// false. Send does not check it.
        /// </summary>
        public bool Connected = false;
        /// <summary>
        /// Keeps each clear-write-wait-read exchange in Send whole, so two threads using one
        /// instance cannot read each other's replies.
        /// </summary>
        private object sendLock = new object();
        public Laser()
        {



        }

        /// <summary>
        /// 存储是使用指令    读取指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public int Read_Call(string obj)
        {
            string result;
            string head = "";
            string dataEquiomentGroup;
            // Read appends a second CreateCheck sum, taken over obj plus this one, so the frame
            // sent carries both sums.
            string sendData = obj + CreateCheck(obj);
            // 110 is what comes back when the exchange fails or the reply does not start with 5A
            // A5.
            int resultData = 110;
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                // Guards only grp[1]; an empty reply leaves head empty, so the header test fails.
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    dataEquiomentGroup = grp[8] + grp[9];
                    // Bytes 8 and 9 form a big-endian 16-bit value. Convert.ToInt16 with base 16
                    // reads it as signed, so 00 64 gives 100 and FF FF gives -1. A reply shorter
                    // than ten bytes throws from the indexing.
                    resultData = Convert.ToInt16(dataEquiomentGroup, 16);
                }
                else
                {
                    // A wrong or empty reply clears Connected here; a failed exchange has already
                    // cleared it inside Send.
                    this.Connected = false;
                }
            }
            return resultData;
        }
        /// <summary>
        /// 读取双泵功率和报警 指令
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Read_tw_Call(string obj)
        {
            string result;
            string head = "";
            string dataEquiomentGroup;
            int resultData = 110;

            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Same as Read_Call, but the value comes from bytes 12 and 13, so the reply
                    // needs at least 14 bytes.
                    dataEquiomentGroup = grp[12] + grp[13];
                    resultData = Convert.ToInt16(dataEquiomentGroup, 16);
                }
                else
                {
                    this.Connected = false;
                }
            }
            return resultData;
        }

        /// <summary>
        /// 读取MCU
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Read_MCU_Call(string obj)
        {
            string result;
            string head = "";
            string dataEquiomentGroup;
            int resultData = 110;
            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Same parsing as Read_Call: a signed 16-bit value from bytes 8 and 9, or 110
                    // on failure.
                    dataEquiomentGroup = grp[8] + grp[9];
                    resultData = Convert.ToInt16(dataEquiomentGroup, 16);
                }
                else
                {
                    this.Connected = false;
                }
            }
            return resultData;
        }



        /// <summary>
        /// 读取参数   读取指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public double[] Read_Parameter_Data(string obj)
        {
            string result;
            string head = "";
            string dataEquiomentGroup;

            string sendData = obj + CreateCheck(obj);
            List<double> resultData = new List<double>();
            // Stays null after a failed exchange, after a wrong header, or when byte 8 or byte 9
            // is FF.
            double[] va = null;
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Both bytes must differ from FF, so one FF byte is enough to reject the
                    // reply.
                    if (grp[8] != "FF" && grp[9] != "FF")
                    {
                        dataEquiomentGroup = grp[8] + grp[9];
                        // Bytes 8 and 9 divided by 100 give the scale for the next four values;
                        // for example, 01 F4 (500) gives 5.0.
                        double power = Convert.ToInt32(dataEquiomentGroup, 16) / 100.0000;         //概念差模拟百分比最大值
                        resultData.Add(power);
                        dataEquiomentGroup = grp[10] + grp[11];
                        // Each scaled entry is raw * power / 255. With power 5.0, a raw 0x00FF
                        // gives 5.0 and 0x0080 (128) gives about 2.51.
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16) * power / 255);    //模拟百分比值
                        dataEquiomentGroup = grp[12] + grp[13];
                        resultData.Add((Convert.ToInt32(dataEquiomentGroup, 16) * power / 255));  //数字百分比值
                        dataEquiomentGroup = grp[14];
                        // Bytes 14 and 15 are single-byte values, scaled the same way.
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16) * power / 255);    //模拟最小值
                        dataEquiomentGroup = grp[15];
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16) * power / 255);    //数字最小值
                        dataEquiomentGroup = grp[16] + grp[17];
                        // The last four entries are raw unscaled 16-bit values. Bytes 22 to 25 are
                        // skipped, so the reply needs at least 28 bytes, and a non-null result
                        // always has nine entries.
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16));//最大值
                        dataEquiomentGroup = grp[18] + grp[19];
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16)); //晶体温度第一位

                        dataEquiomentGroup = grp[20] + grp[21];
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16)); //抬2的流明电流第一位
                        dataEquiomentGroup = grp[26] + grp[27];
                        resultData.Add(Convert.ToInt32(dataEquiomentGroup, 16)); //抬2的流明电流第2位

                        va = resultData.ToArray();
                    }
                }
            }
            return va;
        }


        /// <summary>
        /// 读取波形数据  读取指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public string[] Read_Waveform_Method(string obj)
        {
            string result;
            string head = "";
            string sendData = obj + CreateCheck(obj);
            string[] va = null;
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    if (grp[8] != "FF" && grp[9] != "FF")
                    {
                        // Returns the whole token array, including the header bytes and the
                        // trailing empty token. It is the array grp points to now; a later parse
                        // gives grp a new array and leaves this one as it is.
                        va = grp;

                    }
                }
            }
            return va;
        }


        /// <summary>
        /// 读取模式功能     读取指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public string Read_Mode_selStr(string obj)
        {
            string result;
            string head = "";
            string dataEquiomentGroup = null;
            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Bytes 8 and 9 as four uppercase hex characters, so 00 01 gives "0001", or
                    // null on failure. Unlike Read_Call, a wrong header here does not touch
                    // Connected.
                    dataEquiomentGroup = grp[8] + grp[9];
                }
            }
            return dataEquiomentGroup;
        }

        /// <summary>
        /// 读取参考参数 读取指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public string[] Read_Param(string obj)
        {
            string result;
            string head = "";
            List<string> dataEquiomentGroup = new List<string>();
            string[] va = null;
            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    #region 用来使用微调按键调整参数值
                    // Same byte positions as Read_Parameter_Data, but kept as hex text with no
                    // scaling.
                    dataEquiomentGroup.Add(grp[8] + grp[9]);
                    dataEquiomentGroup.Add(grp[10] + grp[11]);//待定 抬1温度
                    dataEquiomentGroup.Add(grp[12] + grp[13]);//待定 抬2温度
                    dataEquiomentGroup.Add(grp[14]);
                    dataEquiomentGroup.Add(grp[15]);
                    dataEquiomentGroup.Add(grp[16] + grp[17]);
                    dataEquiomentGroup.Add(grp[18] + grp[19]);
                    dataEquiomentGroup.Add(grp[20] + grp[21]);
                    dataEquiomentGroup.Add(grp[26] + grp[27]);

                    // Nine hex strings, or null on failure. There is no FF check here, unlike in
                    // Read_Parameter_Data.
                    va = dataEquiomentGroup.ToArray();
                    #endregion
                }
            }
            return va;
        }

        /// <summary>
        /// 读取刷新指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public string[] Read_Refresh(string obj)
        {
            string result;
            string head = "";
            string[] dataEquiomentGroup = null;
            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Hands back every token of the reply, including the header and the trailing
                    // empty token.
                    dataEquiomentGroup = grp;
                }
            }
            return dataEquiomentGroup;
        }


        /// <summary>
        /// 写入指令
        /// </summary>
        /// <param name="obj">设置数值</param>
        /// <returns></returns>
        public bool Write_Command(string obj)
        {
            string result;
            string head = "";
            bool dataEquiomentGroup = false;
            string sendData = obj + CreateCheck(obj);
            // Lowercasing leaves the sum that Write adds unchanged, because the base-16 parse in
            // CreateCheck ignores case, and Send parses either case.
            sendData = sendData.ToLower();
            if (Write(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Any reply that starts 5A A5 counts as success; the rest of it is not
                    // checked.
                    dataEquiomentGroup = true;
                }
            }
            return dataEquiomentGroup;
        }
        /// <summary>
        /// 读取MCU空值 读取指令
        /// </summary>
        /// <param name="obj">读取的字符串</param>
        /// <returns></returns>
        public string MCUvalueData(string obj)
        {
            string result;
            string head = "";

            string dataEquiomentGroup = null;
            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Same result as Read_Mode_selStr: bytes 8 and 9 as hex text, or null.
                    dataEquiomentGroup = grp[8] + grp[9];
                }
            }
            return dataEquiomentGroup;

        }
        /// <summary>
        /// 读取激光和电源温度指令
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string Read_Laser_Temperature(string obj)
        {
            string result;
            string head = "";
            string dataEquiomentGroup = null;
            string sendData = obj + CreateCheck(obj);
            if (Read(sendData, out result))
            {
                grp = result.Split(' ');
                if (grp.Length > 1) head = grp[0] + grp[1];
                if (head == "5AA5")
                {
                    // Every byte pair from 8 to 25 is parsed, so the reply needs at least 26
                    // bytes, and a non-hex token anywhere in that range throws.
                    int ensure1 = Convert.ToInt32(grp[8] + grp[9], 16);

                    int M800 = Convert.ToInt32(grp[10] + grp[11], 16);//800
                    int M1064 = Convert.ToInt32(grp[12] + grp[13], 16);

                    int A800 = Convert.ToInt32(grp[14] + grp[15], 16);
                    int A1064 = Convert.ToInt32(grp[16] + grp[17], 16);

                    int AC = Convert.ToInt32(grp[18] + grp[19], 16);
                    int DC_800 = Convert.ToInt32(grp[20] + grp[21], 16);
                    int DC_1064 = Convert.ToInt32(grp[22] + grp[23], 16);

                    int TE_800 = Convert.ToInt32(grp[24] + grp[25], 16);
                    // Only bytes 24 and 25 reach the result, as decimal text; for example, 01 2C
                    // gives "300".
                    dataEquiomentGroup = Convert.ToString(TE_800);
                }
            }
            return dataEquiomentGroup;
        }
        /// <summary>
        /// 打开串口
        /// </summary>
        /// <returns></returns>
        public bool Open(string portName)
        {
            // An instance that is already connected will not reopen, and its port stays open.
            if (Connected)
            {
                MessageBox.Show("请重启软件", "温馨提示！！！");
                return false;
            }
            // Set next, so that every later early return leaves the failure text in place.
            m_EquiomentStateUpdate.LaserState = "设备连接失败";
            bool va = false;

            // A name that does not start with COM, in any letter case, fails at once, and the
            // failure text set above stays.
            if (portName.ToUpper().StartsWith("COM"))
            {
                try
                {
                    // Closes the previous port before a new SerialPort object replaces it; an
                    // error from Close returns false with Connected cleared.
                    sp.Close();
                }
                catch
                {
                    this.Connected = false;
                    return false;
                }

                try
                {
                    // A fresh SerialPort is created rather than reusing sp, fixed at 115200 baud,
                    // 8 data bits, no parity and one stop bit.
                    sp = new System.IO.Ports.SerialPort();
                    sp.PortName = portName;
                    sp.BaudRate = 115200;
                    sp.DataBits = 8;
                    sp.Parity = System.IO.Ports.Parity.None;
                    sp.StopBits = System.IO.Ports.StopBits.One;
                    sp.Open();
                    // Empties both buffers so the handshake starts from a clean line.
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();
                    // A failed handshake still leaves the port open, with Connected false. An
                    // exception from opening or from the handshake returns false.
                    if (COM_abcd_data(Write_Send_ABCD))
                    {
                        this.Connected = true;
                        va = true;
                        m_EquiomentStateUpdate.LaserState = "设备连接成功";

                    }

                    return va;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 关闭并清空串口
        /// </summary>
        public void ComClose()
        {
            // DiscardInBuffer throws InvalidOperationException on a closed port, so calling this a
            // second time shows the error box and leaves Connected unchanged.
            try
            {
                sp.DiscardInBuffer();//清空发送缓冲区
                sp.DiscardOutBuffer();
                sp.Close();
                Connected = false;
            }
            catch (Exception error)
            {
                MessageBox.Show("" + error);
            }
        }


        /// <summary>
        /// 读取方法
        /// </summary>
        /// <param name="msg">读取字符串</param>
        /// <param name="result">接收字符串</param>
        /// <returns></returns>
        public bool Read(String msg, out string result)
        {
            // Appends the CreateCheck sum of msg; for example, "5aa50001" becomes "5aa500015AA6".
            string readMsg = msg + CreateCheck(msg);
            Boolean? state = Send(false, readMsg, out result);
            if (state == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 写
        /// </summary>
        /// <param name="msg">写字符串</param>
        /// <param name="result">接收字符串</param>
        /// <returns></returns>
        public bool Write(string msg, out string result)
        {
            string sendMsg = msg + CreateCheck(msg);//需加校验返回
            // write = true makes Send pause 120 ms instead of 60 ms at each wait.
            Boolean? state = Send(true, sendMsg, out result);
            if (state == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 对比发送字符串
        /// </summary>
        /// <param name="write">true=写;false=读;</param>
        /// <param name="sendData">发送字符串</param>
        /// <param name="result"></param>
        /// <returns></returns>
        private Boolean? Send(Boolean write, string sendData, out string result)
        {
            // Everything from clearing the buffers to reading the reply runs under sendLock.
            lock (sendLock)
            {
                result = "";
                // Applies after each chunk and once more before reading: 60 ms for reads, 120 ms
                // for writes.
                int sleeptime = 60;//收发时间
                if (write) sleeptime = 120;
                // Reopens a port that was closed. This is outside the try blocks, so an error from
                // Open reaches the caller instead of returning false.
                if (!sp.IsOpen)
                {
                    sp.Open();
                }
                byte[] msg = null;
                try
                {
                    sp.DiscardOutBuffer(); //清空发送缓冲区
                    sp.DiscardInBuffer();//清空接收缓冲区
                    // Spaces and line breaks are removed, so "5A A5" and "5aa5" become the same
                    // byte pairs.
                    sendData = sendData.Replace(" ", "");
                    sendData = sendData.Replace("\r", "");
                    sendData = sendData.Replace("\n", "");
                    // A single hex digit is padded to one byte; any other odd length loses its
                    // last digit, so "5aa50" sends 5A A5.
                    if (sendData.Length == 1)
                    {
                        sendData = "0" + sendData;
                    }
                    else
                    {
                        if (sendData.Length % 2 != 0)
                        {
                            sendData = sendData.Remove(sendData.Length - 1, 1);
                        }
                    }
                    List<string> temp = new List<string>();
                    for (int i = 0; i < sendData.Length; i = i + 2)
                    {
                        temp.Add(sendData.Substring(i, 2));
                    }
                    msg = new byte[temp.Count];
                    for (int i = 0; i < temp.Count; i++)
                    {
                        // A non-hex pair throws here, which clears Connected and returns false
                        // before anything is written.
                        msg[i] = (byte)Convert.ToInt32(temp[i], 16);
                    }
                }
                catch(Exception)
                {
                    Connected = false;
                    return false;
                }
                try
                {
                    // Writes in 1000-byte chunks with a pause after each; for example, 2500 bytes
                    // go out as 1000, 1000 and 500.
                    int times = msg.Length / 1000;

                    for (int i = 0; i < times; i++)
                    {
                        sp.Write(msg, i * 1000, 1000);
                        System.Threading.Thread.Sleep(sleeptime); //必须要延时30ms以上才行  60ms基本可以了.
                    }
                    if (msg.Length % 1000 != 0)
                    {
                        sp.Write(msg, times * 1000, msg.Length % 1000);
                        System.Threading.Thread.Sleep(sleeptime);
                    }
                }
                catch
                {
                    Show_Message("如果无法发送，产生异常");
                    Connected = false;
                    return false;
                }
                try
                {
                    // The reply is whatever BytesToRead reports after this pause. If nothing has
                    // arrived, the result is an empty string and Send still returns true.
                    System.Threading.Thread.Sleep(sleeptime);
                    int bytesLen = sp.BytesToRead;//获取缓冲区数据长度；如果收到字符串之后再执行二次延时，有可能出现错误。
                    byte[] readBuffer = new byte[bytesLen];
                    sp.Read(readBuffer, 0, bytesLen);//把缓冲区的数赋值给字节数组，并且缓冲区清零
                    string buf = null;
                    //定义字符串用来拼接转换（输出更清晰一点）
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0; i < readBuffer.Length; i++)
                    {
                        //对读出的数据进行转换并拼接为字符串
                        sb.AppendFormat("{0:X2}" + " ", readBuffer[i]);
                    }

                    // Each byte becomes two uppercase hex digits and a space, so 0x5A 0x0F gives
                    // "5A 0F ". Callers split on that space or compare this exact text.
                    buf = sb.ToString();
                    result = buf; //读出转换后的数据赋值给result
                }
                catch
                {
                    Connected = false;
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Opens a modal box. Send calls this inside its lock when a write fails, so the lock stays
        /// held until the box is closed.
        /// </summary>
        public void Show_Message(string str_obj)
        {
            MessageBox.Show(str_obj);
        }

        /// <summary>
        /// 写入ABCD
        /// </summary>
        /// <param name="Send_ABCD"></param>
        /// <returns></returns>
        public bool COM_abcd_data(string Send_ABCD)
        {
            string result;
            bool va = false;
            if (Write(Send_ABCD, out result))
            {
                // The reply must equal Read_Send_ABCD character for character, so only exactly
                // those ten bytes, with nothing extra, pass the handshake.
                if (result == Read_Send_ABCD)
                {
                    va = true;
                }

            }
            return va;
        }


        /// <summary>
        /// 生成校验码
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public string CreateCheck(string Data)
        {
            // Adds the string as 4-digit hex groups; when the length is not a multiple of 4, only
            // the first leftover digit is added, as one hex digit. For example, "ABCDE" gives
            // 0xABCD + 0xE = 0xABDB.
            int N = Data.Length / 4;
            int RD = 0;
            for (int i = 0; i < N; i++)
                RD += Convert.ToInt32("0x" + Data.Substring(i * 4, 4), 16);
            if (N * 4 < Data.Length)
                RD += Convert.ToInt32("0x" + Data.Substring(N * 4, 1), 16);
            // The sum is written in uppercase hex and padded to at least four digits but never
            // cut; 5aa5000100010006ABCD sums to 0x1067A, which is five digits.
            string RDString = RD.ToString("x").ToUpper();
            while (RDString.Length < 4)
                RDString = "0" + RDString;
            return RDString;
        }

        //激光电源更新状态
        public static EquiomentStateUpdate m_EquiomentStateUpdate = new EquiomentStateUpdate();
        /// <summary>
        /// One static instance is shared by every Laser; Open writes its connection text into
        /// LaserState for listeners.
        /// </summary>
        public class EquiomentStateUpdate : INotifyPropertyChanged
        {
            private string _LaserState;
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Passes the given sender through; LaserState passes the instance itself.
            /// </summary>
            private void onPropertyChanged(object sender, string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(sender, new PropertyChangedEventArgs(propertyName));
                }
            }

            public string LaserState
            {
                get { return _LaserState; }
                set
                {
                    // Setting the same text again raises no event, so a retry of Open that sets
                    // the failure text a second time notifies nobody.
                    if (_LaserState != value)
                    {
                        _LaserState = value; ;
                        onPropertyChanged(this, "LaserState");
                    }
                }
            }
            /// <summary>
            /// Returns LaserState, which is null until its first set.
            /// </summary>
            public override string ToString()
            {
                return LaserState;
            }
        }
    }
}
