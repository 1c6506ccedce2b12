/*
 * A WPF user control that shows and edits a laser's current allocation, power limits and
 * feedback-mode flags behind a password panel. Init_tabitem stores the Laser object and loads the
 * controls through UpData, and every later read and write uses that stored object, so it must be
 * called first. Pressing Return with the matching password swaps the password grid for the admin
 * grid. Modify_Click scales the entered values to device units and packs them into one hex command
 * appended to Write_Electricity_allocation. It sends the command with Write_Command and, on
 * success, reads everything back through UpData.
 */
using System;
namespace ＱCＷApp.AppCtrl
{
	public class MyTabItem : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
	{
		internal System.Windows.Controls.Grid grid_Admin;

		internal System.Windows.Controls.Button Modify;

		internal System.Windows.Controls.CheckBox spd_check_en;

		internal System.Windows.Controls.CheckBox pd_check_en;

		internal System.Windows.Controls.CheckBox ana_check_en;

		internal System.Windows.Controls.CheckBox temp_check_en;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_Max_Electricity;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_Fulfil_Electricity;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_Continuous_Electricity;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_Pumping_Electricity;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_Threshold_Electricity;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_Max_Power;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_MaxMean_Power;

		internal ＱCＷApp.UserApp.MyNumericUpDown myNumer_MaxPulse_Energy;

		internal System.Windows.Controls.CheckBox spd_check_QBH;

		internal System.Windows.Controls.Grid grid_Password;

		internal System.Windows.Controls.PasswordBox passwordBox;

		internal System.Windows.Controls.Label tip;

		private bool _contentLoaded;
		/// <summary>
		/// Set by Init_tabitem. Until then it is null, so Modify_Click ends in its catch and
		/// reports the failure status.
		/// </summary>
		private ＱCＷApp.Laser_Class.Laser laser;

		private bool VisibilityBool = true;

		/// <summary>
		/// Compared exactly with the PasswordBox text when Return is pressed in
		/// passwordBox_KeyDown.
		/// </summary>
		private string password_Admin = "ADMIN_PASSWORD_PLACEHOLDER";

		public MyTabItem()
		{
			InitializeComponent();
		}
		public void Init_tabitem(ＱCＷApp.Laser_Class.Laser mylaser)
		{
			laser = mylaser;
			// UpData runs before Visibility_show, so the values are loaded even while the admin
			// grid is hidden.
			UpData();
			Visibility_show();
		}
		/// <summary>
		/// Reads the reference parameters and the feedback-mode word from the device and pushes
		/// them into the controls. A null reply skips only its own group. An exception, such as bad
		/// hex or too few fields, stops the update at that point and leaves the remaining controls
		/// unchanged.
		/// </summary>
		private void UpData()
		{
			try
			{
				string[] param = laser.Read_Param(laser.Read_Reference_Param);
				int fbMode;
				string data;
				if (param != null)
				{
					// Field 0 is the max current in hundredths, written as hex. For example,
					// "01F4" = 500 becomes 5.00. The other current fields are scaled against this
					// value.
					double maxCurrent = Convert.ToInt32(param[0], 16) / 100.0;
					UpDataValue(this.myNumer_Max_Electricity, maxCurrent);
					// Fields 1–4 are 0–255 fractions of the max current. With max 5.00, "80" (128)
					// gives 128 × 5 / 255 ≈ 2.51.
					double continuousCurrent = Convert.ToInt32(param[1], 16) * maxCurrent / 255.0;
					UpDataValue(this.myNumer_Continuous_Electricity, continuousCurrent);
					double fulfilCurrent = Convert.ToInt32(param[2], 16) * maxCurrent / 255.0;
					UpDataValue(this.myNumer_Fulfil_Electricity, fulfilCurrent);
					double pumpCurrent = Convert.ToInt32(param[3], 16) * maxCurrent / 255.0;
					UpDataValue(this.myNumer_Pumping_Electricity, pumpCurrent);
					double thresholdCurrent = Convert.ToInt32(param[4], 16) * maxCurrent / 255.0;
					UpDataValue(this.myNumer_Threshold_Electricity, thresholdCurrent);
					// Fields 5–7 are shown unscaled, as the plain integer value of their hex text.
					double maxPower = Convert.ToInt32(param[5], 16);
					UpDataValue(this.myNumer_Max_Power, maxPower);
					double maxMeanPower = Convert.ToInt32(param[6], 16);
					UpDataValue(this.myNumer_MaxMean_Power, maxMeanPower);
					double maxPulseEnergy = Convert.ToInt32(param[7], 16);
					UpDataValue(this.myNumer_MaxPulse_Energy, maxPulseEnergy);
				}
				// The feedback-mode word comes from a separate read, so it still updates when the
				// parameter read returned null.
				data = laser.MCUvalueData(laser.Read_Pd_Laser);
				if (data != null)
				{
					// Each bit drives one checkbox: 1 spd, 2 pd, 4 temp, 8 ana, 16 QBH. For
					// example, "0005" checks spd and temp and clears the other three.
					fbMode = Convert.ToInt32(data, 16);
					if((fbMode & 1) == 1)
					{
						Up_IsChecked(spd_check_en, true);
					}
					else
					{
						Up_IsChecked(spd_check_en, false);
					}
					if((fbMode & 2) == 2)
					{
						Up_IsChecked(pd_check_en, true);
					}
					else
					{
						Up_IsChecked(pd_check_en, false);
					}
					if ((fbMode & 4) == 4)
					{
						Up_IsChecked(temp_check_en, true);
					}
					else
					{
						Up_IsChecked(temp_check_en, false);
					}
					if ((fbMode & 8) == 8)
					{
						Up_IsChecked(ana_check_en, true);
					}
					else
					{
						Up_IsChecked(ana_check_en, false);
					}
					if ((fbMode & 16) == 16)
					{
						spd_check_QBH.IsChecked = true;
					}
					else
					{
						spd_check_QBH.IsChecked = false;
					}
				}
			}
			catch
			{

			}
		}
		/// <summary>
		/// Converts the editor values back into the layout UpData decodes and writes them in a
		/// single command. The outcome goes to the shared LaserState status.
		/// </summary>
		private void Modify_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			string readStr;
			double pumpLedCurrent;
			double ledCurrent;
			bool isCheckedSpd;
			bool isCheckedPd;
			bool isCheckedTemp;
			bool isCheckedAna;
			bool isCheckedQBH;
			int fbMode;
			double continuousCurrent;
			double fulfilCurrent;
			try
			{
				if (laser.Connected)
				{
					readStr = laser.Write_Electricity_allocation;
					// Continuous and fulfil become 0–255 fractions of max. A value above max
					// becomes max/max × 255 = 255. For example, with max 5 and continuous 2.5 the
					// result is 127.5, and the +0.5 added below rounds it to 128 = "0080".
					continuousCurrent = myNumer_Continuous_Electricity.Value.Value > myNumer_Max_Electricity.Value.Value ? myNumer_Max_Electricity.Value.Value/myNumer_Max_Electricity.Value.Value*255: myNumer_Continuous_Electricity.Value.Value / myNumer_Max_Electricity.Value.Value * 255;
					fulfilCurrent = myNumer_Fulfil_Electricity.Value > myNumer_Max_Electricity.Value ? myNumer_Max_Electricity.Value.Value / myNumer_Max_Electricity.Value.Value * 255 : myNumer_Fulfil_Electricity.Value.Value / myNumer_Max_Electricity.Value.Value * 255;
					// Pump and threshold currents are clamped to 255 in the same way, as DoubleTo2String
					// keeps only the low byte.
					pumpLedCurrent = myNumer_Pumping_Electricity.Value > myNumer_Max_Electricity.Value ? 255 : myNumer_Pumping_Electricity.Value.Value / myNumer_Max_Electricity.Value.Value * 255;
					ledCurrent = myNumer_Threshold_Electricity.Value > myNumer_Max_Electricity.Value ? 255 : myNumer_Threshold_Electricity.Value.Value / myNumer_Max_Electricity.Value.Value * 255;
					isCheckedSpd = spd_check_en.IsChecked.Value;
					isCheckedPd = pd_check_en.IsChecked.Value;
					isCheckedTemp = temp_check_en.IsChecked.Value;
					isCheckedAna = ana_check_en.IsChecked.Value;
					isCheckedQBH = spd_check_QBH.IsChecked.Value;
					// Built with the same bit layout UpData decodes, so spd plus ana gives 9,
					// written as "0009".
					fbMode = 0;
					if (isCheckedSpd)
					{
						fbMode |= 1;
					}
					if (isCheckedPd)
					{
						fbMode |= 2;
					}
					if (isCheckedTemp)
					{
						fbMode |= 4;
					}
					if (isCheckedAna)
					{
						fbMode |= 8;
					}
					if (isCheckedQBH)
					{
						fbMode |= 16;
					}
					// The field order and widths must match what Write_Command and the device
					// expect: max (4 hex), continuous (4), fulfil (4), pump (2), threshold (2),
					// max power (4), max mean power (4), max pulse energy (4), feedback mode (4).
					// Max is written in hundredths, rounded, so 5.00 becomes "01F4".
					readStr += DoubleTo4String(myNumer_Max_Electricity.Value.Value * 100.0 + 0.5);
					readStr += DoubleTo4String(continuousCurrent+0.5);
					readStr += DoubleTo4String(fulfilCurrent + 0.5);
					readStr += DoubleTo2String(pumpLedCurrent + 0.5);
					readStr += DoubleTo2String(ledCurrent + 0.5);
					// The power and energy fields get no +0.5, so the cast in DoubleTo4String
					// truncates them: 12.7 is sent as "000C".
					readStr += DoubleTo4String(myNumer_Max_Power.Value.Value);
					readStr += DoubleTo4String(myNumer_MaxMean_Power.Value.Value);
					readStr += DoubleTo4String(myNumer_MaxPulse_Energy.Value.Value);
					readStr += DoubleTo4String (fbMode);
					// On success the controls are refreshed from the device, so they show the
					// values after the round trip through byte scaling.
					if (laser.Write_Command(readStr))
					{
						UpData();
						ＱCＷApp.Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "电流写入成功";
					}
					else
					{
						ＱCＷApp.Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "电流配置失败";
					}
				}
				else
				{
					// A disconnected laser gets the same failure status as a rejected write or an
					// exception.
					ＱCＷApp.Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "电流配置失败";
				}
			}
			catch
			{
				ＱCＷApp.Laser_Class.Laser.m_EquiomentStateUpdate.LaserState = "电流配置失败";
			}
		}

		/// <summary>
		/// Rounds to two decimals through the "N2" text form and sets the value on the control's
		/// dispatcher. For example, 2.5098 becomes 2.51.
		/// </summary>
		private void UpDataValue(ＱCＷApp.UserApp.MyNumericUpDown tet, double obj)
		{
			this.Dispatcher.Invoke(new Action(() =>
			{
				tet.Value = double.Parse(obj.ToString("N2"));
			}));
		}

		/// <summary>
		/// Sets the checkbox state through the dispatcher, the same way UpDataValue does for the
		/// numeric controls.
		/// </summary>
		private void Up_IsChecked(System.Windows.Controls.CheckBox box, bool bol)
		{
			this.Dispatcher.Invoke(new Action(() =>
			{
				if (bol)
				{
					box.IsChecked = true;
				}
				else
				{
					box.IsChecked = false;
				}
			}));
		}
		/// <summary>
		/// Truncates toward zero and writes uppercase hex, padded to at least four digits: 500
		/// gives "01F4". Longer results are not cut, so 65536 gives five digits.
		/// </summary>
		private string DoubleTo4String(double value)
		{
			string str = string.Format("{0:X}", (long)value);
			str = str.PadLeft(4, '0');
			return str;
		}

		/// <summary>
		/// Unlike DoubleTo4String, this always keeps exactly two digits: 10 gives "0A", and 300
		/// ("12C") gives "2C".
		/// </summary>
		private string DoubleTo2String(double value)
		{
			string str = string.Format("{0:X}", (int)value);
			str = str.PadLeft(2, '0');
			if (str.Length > 2)
				str = str.Substring(str.Length - 2);
			return str;
		}

		/// <summary>
		/// When VisibilityBool is set, shows only the password panel; otherwise both panels keep
		/// their current visibility.
		/// </summary>
		public void Visibility_show()
		{
			if (VisibilityBool)
			{
				this.grid_Admin.Visibility = System.Windows.Visibility.Collapsed;
				this.grid_Password.Visibility = System.Windows.Visibility.Visible;
			}
		}

		/// <summary>
		/// The tip label is visible only while the box is empty, serving as placeholder text.
		/// </summary>
		private void passwordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			if (passwordBox.Password.Length==0)
			{
				tip.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				tip.Visibility = System.Windows.Visibility.Collapsed;
			}
		}
		
		/// <summary>
		/// Only Return is handled. An empty box shows a prompt, a match with password_Admin reveals
		/// the admin grid, and any other text shows an error.
		/// </summary>
		private void passwordBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if(e.Key == System.Windows.Input.Key.Return)
			{
				this.Dispatcher.Invoke(new Action(() =>
				{
				if (passwordBox.Password.Length == 0)
				{
					System.Windows.MessageBox.Show("请输入密码！");
				}
				else if (passwordBox.Password == password_Admin)
				{
					grid_Password.Visibility = System.Windows.Visibility.Collapsed;
					grid_Admin.Visibility = System.Windows.Visibility.Visible;
				}
				else
				{
					System.Windows.MessageBox.Show("密码错误!");
				}
				}));
			}
		}

		/// <summary>
		/// The _contentLoaded flag turns repeat calls into no-ops, so the XAML is loaded only once.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			Uri resourceLocator = new Uri("/ＱCＷApp;component/appctrl/mytabitem.xaml", UriKind.Relative);
			System.Windows.Application.LoadComponent(this, resourceLocator);
		}

		[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal System.Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return System.Delegate.CreateDelegate(delegateType, this, handler);
		}

		/// <summary>
		/// Called during LoadComponent with ids numbered in XAML order. It stores each named
		/// element and attaches the Modify click handler and both password handlers.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.grid_Admin = (System.Windows.Controls.Grid)target;
				return;
			case 2:
				this.Modify = (System.Windows.Controls.Button)target;
				this.Modify.Click += new System.Windows.RoutedEventHandler(this.Modify_Click);
				return;
			case 3:
				this.spd_check_en = (System.Windows.Controls.CheckBox)target;
				return;
			case 4:
				this.pd_check_en = (System.Windows.Controls.CheckBox)target;
				return;
			case 5:
				this.ana_check_en = (System.Windows.Controls.CheckBox)target;
				return;
			case 6:
				this.temp_check_en = (System.Windows.Controls.CheckBox)target;
				return;
			case 7:
				this.myNumer_Max_Electricity = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 8:
				this.myNumer_Fulfil_Electricity = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 9:
				this.myNumer_Continuous_Electricity = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 10:
				this.myNumer_Pumping_Electricity = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 11:
				this.myNumer_Threshold_Electricity = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 12:
				this.myNumer_Max_Power = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 13:
				this.myNumer_MaxMean_Power = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 14:
				this.myNumer_MaxPulse_Energy = (ＱCＷApp.UserApp.MyNumericUpDown)target;
				return;
			case 15:
				this.spd_check_QBH = (System.Windows.Controls.CheckBox)target;
				return;
			case 16:
				this.grid_Password = (System.Windows.Controls.Grid)target;
				return;
			case 17:
				this.passwordBox = (System.Windows.Controls.PasswordBox)target;
				this.passwordBox.PasswordChanged += new System.Windows.RoutedEventHandler(this.passwordBox_PasswordChanged);
				this.passwordBox.KeyDown += new System.Windows.Input.KeyEventHandler(this.passwordBox_KeyDown);
				return;
			case 18:
				this.tip = (System.Windows.Controls.Label)target;
				return;
			default:
				this._contentLoaded = true;
				return;
			}
		}
	}
}
