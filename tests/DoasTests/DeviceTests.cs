using System;
using System.Windows.Forms;
using DoasCore.Device;
using DoasCore.Utils;
using DoasUI.Docking;
using Xunit;

namespace DoasTests
{
	public class DeviceTests
	{
		[Fact]
		public void J33_ChooseTheSpectrograph()
		{
			IConfiguration user = ConfigurationFactory.CreateConfiguration(typeof(Spectrograph).Assembly);
			user.Section = "Device";
			user.SetString("Spectrograph", "Triax");
			// With no argument, CreateSpectrograph takes the name stored under "Spectrograph",
			// which was just set to "Triax".
			Assert.IsType<Triax>(Spectrograph.CreateSpectrograph());
			// A name passed in wins over the configured one.
			ISpectrograph acton = Spectrograph.CreateSpectrograph("Acton");
			Assert.IsType<Acton>(acton);
			((Acton)acton).PortCALBERIA = SerialPort.COM1;
			Assert.True(acton.Initialize());

			SpectrographControl panel = new SpectrographControl();
			ComboBox list = UiTests.Field<ComboBox>(panel, "comboBoxDevice");
			// The panel lists every spectrograph type, not only the configured one, and preselects
			// the configured "Triax".
			Assert.Contains("Ocean Optics HR4000", list.Items.Cast());
			Assert.Equal("Triax", list.SelectedItem);
			panel.Dispose();

			// Initialize runs on a thread of its own; its message is shown on the panel's thread
			user.SetString("Spectrograph", "Acton");
			panel = new SpectrographControl();
			// Showing the panel inside a form gives it a window handle, which Windows Forms needs
			// before work can be passed to the panel's thread.
			Form host = new Form();
			host.Controls.Add(panel);
			host.Show();
			Acton device = UiTests.Field<Acton>(panel, "specDevice");
			// The panel's own Acton has no CALBERIA port yet and reports "PDA / Spectrograph OK".
			// Once a port is set, the same call reports "Spectrograph OK".
			Assert.Equal(new string[] { "PDA / Spectrograph OK" }, Initialize(panel));
			device.PortCALBERIA = SerialPort.COM1;
			Assert.Equal(new string[] { "Spectrograph OK" }, Initialize(panel));
			host.Close();
		}

		/// <summary>
		/// Starts Initialize, then pumps messages until a dialog text has been seen and the panel's
		/// bActionRunning flag is clear, or 20 seconds pass. It returns every dialog text caught in
		/// that time. The DoEvents call lets the message reach the panel's thread; without it the
		/// dialog could not appear while this thread waits.
		/// </summary>
		private static string[] Initialize(SpectrographControl panel)
		{
			using (WorkflowTests.DialogCloser dialogs = new WorkflowTests.DialogCloser())
			{
				Assert.True(panel.Initialize());
				DateTime deadline = DateTime.Now.AddSeconds(20);
				while ((dialogs.Texts.Count == 0 || UiTests.Field<bool>(panel, "bActionRunning")) && DateTime.Now < deadline)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				return dialogs.Texts.ToArray();
			}
		}

		[Fact]
		public void J34_DummyReadoutAndSignalLevel()
		{
			Triax triax = new Triax();
			Assert.True(triax.DummyReadout());
			Assert.True(triax.ScanSignalLevel(10.0) < triax.ScanSignalLevel(100.0));

			// a spectrograph that is not configured leaves the panel without a device; Scan still ends
			IConfiguration user = ConfigurationFactory.CreateConfiguration(typeof(Spectrograph).Assembly);
			user.Section = "Device";
			user.SetString("Spectrograph", "None");
			SpectrographControl panel = new SpectrographControl();
			// With "None" configured the panel holds no device, yet Scan still returns true and
			// the action flag must clear.
			Assert.True(panel.Scan());
			// Polls for at most 100 × 20 ms, about two seconds.
			for (int i = 0; i < 100 && UiTests.Field<bool>(panel, "bActionRunning"); i++)
				System.Threading.Thread.Sleep(20);
			Assert.False(UiTests.Field<bool>(panel, "bActionRunning"));
			user.SetString("Spectrograph", "Acton");
			panel.Dispose();
		}

		[Fact]
		public void J35_DeviceSpecifics()
		{
			// Acton: a calibration polynomial per grating, kept in the settings
			Acton acton = new Acton();
			acton.Grating = 1;
			acton.CalibrationPolynomial = new MonitoredArrayDouble(new double[] { 350.0, 0.2 });
			// Choosing grating 0 and setting its polynomial must not overwrite the one stored for
			// grating 1.
			acton.Grating = 0;
			acton.CalibrationPolynomial = new MonitoredArrayDouble(new double[] { 300.0, 0.1 });
			acton.Grating = 1;
			Assert.Equal(350.0, acton.CalibrationPolynomial[0]);
			IConfiguration settings = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
			settings.Section = "Calibration";
			// The settings key is "Acton" followed by the grating number, and each coefficient is
			// stored as text, so 350.0 reads back as "350".
			Assert.Equal("350", settings.GetStringArray("Acton1", null)[0]);

			// CALBERIA serial controller: the communication test needs a port
			CALBERIAFixedGrating fixedGrating = new CALBERIAFixedGrating();
			fixedGrating.PortCALBERIA = SerialPort.None;
			fixedGrating.TestCALBERIA = SerialDeviceTest.TestCommunication;
			// Without a port the communication test cannot pass, so the status is Error.
			Assert.Equal(SerialDeviceStatus.Error, fixedGrating.StatusCALBERIA);
			fixedGrating.PortCALBERIA = SerialPort.COM2;
			fixedGrating.BaudCALBERIA = 19200;
			Assert.True(fixedGrating.Initialize());
			Assert.Equal(SerialDeviceStatus.OK, fixedGrating.StatusCALBERIA);

			// Jobin Yvon: slit positions per slit
			JobinYvon jy = new JobinYvon();
			// Each slit keeps its own position: setting slit 2 to 0.5 leaves slit 1 at 0.25.
			jy.Slit = 1;
			jy.SlitPos = 0.25;
			jy.Slit = 2;
			jy.SlitPos = 0.5;
			jy.Slit = 1;
			Assert.Equal(0.25, jy.SlitPos);

			// Ocean Optics: strobe, serial and the ADC1000's channels
			OceanOpticsADC1000 adc1000 = new OceanOpticsADC1000();
			adc1000.StrobeEnable = true;
			adc1000.USBSerial = "OOI-42";
			adc1000.EnableSlaveChannel = true;
			Assert.True(adc1000.StrobeEnable);
			Assert.Equal("OOI-42", adc1000.USBSerial);
			Assert.True(adc1000.EnableSlaveChannel);
			// The ADC1000 class reports its own device type, with nothing set by the test.
			Assert.Equal(OOIDeviceType.ADC1000USB, adc1000.DeviceType);
		}

		[Fact]
		public void J36_HmtUsbDevices()
		{
			IConfiguration user = ConfigurationFactory.CreateConfiguration(typeof(Device).Assembly);
			user.Section = "Device";
			user.SetString("Device", "PDZ");
			// Device.Create with no argument uses the configured "PDZ".
			Device device = Device.Create();
			Assert.IsType<HMTUSBPDZ>(device);
			IMotor motor = (IMotor)device;
			Assert.True(motor.MoveMotorToPos(0, 100));
			Assert.True(motor.MoveMotor(0, -30));
			Assert.Equal(70, motor.GetMotorPosition(0));
			Assert.True(motor.MoveMotorHome(0));
			Assert.Equal(0, motor.GetMotorPosition(0));
			IADC adc = (IADC)device;
			// There is one name for each ADC channel.
			Assert.Equal(adc.NumADCChannels, adc.ADCChannelNames.Length);
			ITemperature temperature = (ITemperature)device;
			temperature.Temperature = 12.5;
			Assert.Equal(12.5, temperature.Temperature);

			ADCControl panel = new ADCControl();
			// A refresh click with no device set yet must not throw.
			UiTests.Field<Button>(panel, "buttonRefresh").PerformClick();
			panel.Device = adc;
			// The list shows one row per ADC channel once the device is given.
			Assert.Equal(adc.NumADCChannels, UiTests.Field<ListView>(panel, "listView1").Items.Count);
			panel.Dispose();

			HMTUSBMultiStepper stepper = (HMTUSBMultiStepper)Device.Create("MultiStepper");
			Assert.True(stepper.MoveMotor(1, 25));
			Assert.Equal(25, stepper.GetMotorPosition(1));
			// Clears the key so later tests find no configured device.
			user.SetString("Device", "");
		}

		[Fact]
		public void J38_CalibrationPolynomialsKeptInSettings()
		{
			SlottedDiscMachine disc = new SlottedDiscMachine();
			disc.CalibrationPolynomial = new MonitoredArrayDouble(new double[] { 420.0, 0.3 });
			IConfiguration settings = ConfigurationFactory.CreateConfiguration(typeof(Acton).Assembly, true);
			settings.Section = "Calibration";
			// The slotted disc stores its polynomial under the single key "SlottedDisc", one
			// string per coefficient.
			Assert.Equal(new string[] { "420", "0.3" }, settings.GetStringArray("SlottedDisc", null));
		}
	}

	/// <summary>
	/// ComboBox.ObjectCollection only implements the non-generic IEnumerable. This wrapper yields
	/// it as IEnumerable&lt;object&gt; so Assert.Contains can search it.
	/// </summary>
	internal static class ItemsExtension
	{
		public static System.Collections.Generic.IEnumerable<object> Cast(this ComboBox.ObjectCollection items)
		{
			foreach (object item in items)
				yield return item;
		}
	}
}
