/*
 * Drives Laser's hex frames over a pseudo-terminal into LaserDevice's register file: each test
 * presets registers and checks what Laser parses, or sends a write and checks which registers it
 * set. Read replies come back split into two-digit byte strings, so indices 0 to 7 hold the
 * header, command, count and address words, and the data words start at index 8, two entries each.
 */
using System;
using Stubs;
using Xunit;
using ＱCＷApp.Laser_Class;

namespace QCWApp.Tests
{
    /// <summary>
    /// Each exchange goes through Laser over a pseudo-terminal to the device stand-in; the frames
    /// are built as the panels build them.
    /// </summary>
    public class LaserTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own device, register file
        /// and port.
        /// </summary>
        readonly LaserDevice device = new LaserDevice();
        readonly Laser laser = new Laser();

        public LaserTests()
        {
            laser.sp.PortName = device.PortName;
        }

        public void Dispose()
        {
            // The port is closed before the device, which stops its thread and then closes both
            // terminal ends.
            laser.sp.Close();
            device.Dispose();
        }

        [Fact]
        public void CreateCheck_SumsFourDigitWords()
        {
            // 5AA5 + 0001 = 5AA6.
            Assert.Equal("5AA6", laser.CreateCheck("5aa50001"));
            // A shorter tail adds its first digit only.
            Assert.Equal("5AA8", laser.CreateCheck("5aa50001" + "2F"));
            // Padded to four digits; a sum above FFFF keeps all its digits.
            Assert.Equal("0012", laser.CreateCheck("0012"));
            // FFFF + 0002 = 10001, five digits.
            Assert.Equal("10001", laser.CreateCheck("FFFF0002"));
        }

        [Fact]
        public void Connect_HandshakeMatchesOnlyWhenTheDeviceAnswers()
        {
            Assert.True(laser.COM_abcd_data(laser.Write_Send_ABCD));
            // The handshake writes ABCD to register 6.
            Assert.Equal(0xABCD, device.Registers[0x0006]);

            device.Silent = true;
            // With no reply the handshake reports false.
            Assert.False(laser.COM_abcd_data(laser.Write_Send_ABCD));
        }

        [Fact]
        public void AlarmReads_TakeTheirStatusWords()
        {
            device.Registers[0x8000] = 0x4210;
            Assert.Equal(0x4210, laser.Read_Call(laser.Read_Send_Call));
            device.Registers[0x8000] = 0xFFFE;
            // 0xFFFE comes back as -2, so the status word is read as a signed 16-bit value.
            Assert.Equal(-2, laser.Read_Call(laser.Read_Send_Call));
            device.Registers[0x8002] = 0x0009;
            Assert.Equal(9, laser.Read_tw_Call(laser.Read_two_Call));
            device.Registers[0x0000] = 0x0004;
            Assert.Equal(4, laser.Read_MCU_Call(laser.Read_MCU_Value));

            // No answer reads as 110 and drops the connection.
            device.Silent = true;
            // Set first, so the assert below shows that the failed read cleared it.
            laser.Connected = true;
            Assert.Equal(110, laser.Read_Call(laser.Read_Send_Call));
            Assert.False(laser.Connected);
        }

        [Fact]
        public void SettingsReads_ShowModeStatusMcuAndTemperature()
        {
            device.Registers[0x8003] = 0x0021;
            Assert.Equal("0021", laser.Read_Mode_selStr(laser.Read_Mode_Sel));

            device.Registers[0x8000] = 0x4200;
            device.Registers[0x800A] = 0x0102;
            device.Registers[0x800B] = 0x0304;
            string[] state = laser.Read_Refresh(laser.Read_State_Refresh);
            // Index 8 is the first data word, register 0x8000.
            Assert.Equal("4200", state[8] + state[9]);
            // Indices 8 + 2 × 10 = 28 through 31 are data words 10 and 11, registers 0x800A and
            // 0x800B.
            Assert.Equal("01020304", state[28] + state[29] + state[30] + state[31]);

            device.Registers[0x0000] = 0x1234;
            Assert.Equal("1234", laser.MCUvalueData(laser.Read_MCU_Value));

            // The ninth word of the ADC block, as a decimal string.
            device.Registers[0x0019] = 0x00FA;
            // 0xFA = 250, from register 0x19, eight words past 0x11.
            Assert.Equal("250", laser.Read_Laser_Temperature(laser.Read_ADC_Temperature));
        }

        [Fact]
        public void ParameterDate_ScalesAgainstTheFirstWord()
        {
            device.Registers[0x37] = 10000;
            device.Registers[0x38] = 128;
            device.Registers[0x39] = 255;
            device.Registers[0x3A] = 0x80FF;
            device.Registers[0x3B] = 500;
            device.Registers[0x40] = 60;
            double[] param = laser.Read_Parameter_Data(laser.Read_Parameter);
            // 10000 / 100 = 100.0.
            Assert.Equal(100.0, param[0]);
            // 128 × 100 / 255 ≈ 50.196, checked to six places.
            Assert.Equal(128 * 100.0 / 255, param[1], 6);
            Assert.Equal(100.0, param[2], 6);
            // 0x3A packs two values: high byte 0x80 gives param[3] and low byte 0xFF gives
            // param[4], each scaled by 100 / 255.
            Assert.Equal(0x80 * 100.0 / 255, param[3], 6);
            Assert.Equal(100.0, param[4], 6);
            Assert.Equal(500.0, param[5]);
            Assert.Equal(60.0, param[8]);

            device.Registers[0x37] = 0xFF00;
            // A first word of 0xFF00 turns the whole read into null.
            Assert.Null(laser.Read_Parameter_Data(laser.Read_Parameter));
        }

        [Fact]
        public void Writes_ReadBackWhereThePanelsReadThem()
        {
            // Work mode 内控脉冲.
            Assert.True(laser.Write_Command(laser.Write_Mode_Sel + "0021"));
            Assert.Equal(0x0021, device.Registers[0x41]);

            // Internal power 100, one byte.
            Assert.True(laser.Write_Command(laser.Write_Setting_Power + "64"));
            // The one-byte write reads back as the four-digit first data word.
            Assert.Equal("0064", laser.Read_Param(laser.Read_Reference_Param)[8]);

            // SN "AB123456": 14 bytes padded with zeros, then the length word.
            Assert.True(laser.Write_Command(laser.Write_Serial_Number + "4142313233343536".PadRight(28, '0') + "0008"));
            string[] sn = laser.Read_Refresh(laser.Read_laser_SNData);
            // Seven data words, indices 8 to 21, hold the 14 name bytes; only the first eight are
            // checked.
            Assert.Equal("4142313233343536", string.Concat(sn[8..16]));
            // The length word follows at indices 22 and 23, so index 23 is its low byte.
            Assert.Equal("08", sn[23]);

            // Admin currents: max 5.00, continuous and fulfil 0x80, pump 0x10, threshold 0x20,
            // the power and energy limits, then the feedback mode.
            Assert.True(laser.Write_Command(laser.Write_Electricity_allocation + "01F4" + "0080" + "0080" + "10" + "20" + "01F4" + "012C" + "0064" + "0003"));
            // The single bytes 10 and 20 stay two digits. The ninth entry is the internal power
            // 0064 written above, not the feedback mode, which is checked at register 0x3E
            // instead.
            Assert.Equal(new[] { "01F4", "0080", "0080", "10", "20", "01F4", "012C", "0064", "0064" }, laser.Read_Param(laser.Read_Reference_Param));
            Assert.Equal(0x0003, device.Registers[0x3E]);
        }

        [Fact]
        public void Waveform_DownloadThenUploadTheSamePreset()
        {
            // Preset 3 (index 2): rate 100.0, then ten time/power pairs.
            string shape = "03E8" + "0014" + "0064" + "001E" + "0032" + "0028" + "0032" + "0032" + "0000";
            // 21 words × 4 digits = 84.
            shape = shape.PadRight(21 * 4, '0');
            // Index 2 is stored at 0x42 + 2 × 21 = 0x6C.
            Assert.True(laser.Write_Command(laser.Write_Waveform + "0002" + shape));

            // MyWaveform reads preset 3 at (3 - 1) * 21 + 0x42 = 0x6C.
            string[] wave = laser.Read_Waveform_Method(laser.Read_Waveform + "006C");
            // Entries 8 to 49 are 42 bytes, the 21 data words.
            Assert.Equal(shape, string.Concat(wave[8..50]));
        }

        [Fact]
        public void Send_NotHexFailsAndDropsTheConnection()
        {
            laser.Connected = true;
            // The g is not a hex digit, so the send fails before any reply is read.
            Assert.False(laser.Write("5aa500010g", out _));
            Assert.False(laser.Connected);
        }
    }
}
