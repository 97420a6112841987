using System;

namespace DoasCore.Device
{
	/// <summary>This class implements the interfaces for devices that are manufactured by ControlDevelopment
	/// Inc. It supports 2 motors and a couple of additional functions such as reading ADC
	/// channels or a temperature</summary>
	public class HMTUSBPDZ : HMTUSB, IMotor, IADC, IPort, ITemperature
	{
		/// <summary>
		/// The index into this array is the 0-based motor ID that callers pass. Each motor method
		/// adds 1 before calling the control, so "Motor 1" is ID 0 here and 1 on the device.
		/// </summary>
		private string[] arrayMotorNames = {"Motor 1","Motor 2"};
		private string[] arrayPortNames = { "UndervoltageDetection"};
		/// <summary>
		/// The order must match the ADCChannels enum and arrayADCUnits. GetADCChannel picks its
		/// scaling by enum value, so entry n is named, scaled and labelled by the same index.
		/// </summary>
		private string[] arrayADCNames  = {"Akku","Control Signal", "Temp. Cold",
											"Temp. Warm", "Temp. Set",
											"Peltier Current", "Peltier Voltage", "Channel 7"};
		
		    public enum Flags
		    {
			    UndervoltageDetection = 0
		    }

		    public enum ADCChannels
		    {
		        BatterY,
		        ControlSignal,
		        TempCold,
		        TempWarm,
		        TempSet,
		        PeltierCurrent,
		        PeltierVoltage,
		        Channel7
		    }

		    /// <summary>
		    /// Unit n belongs to ADC channel n and already reflects the scaling in GetADCChannel,
		    /// e.g. Akku is divided by 100 and reported in V.
		    /// </summary>
		    private string[] arrayADCUnits = {"V", "mV", "°C",
		                                               "°C", "°C",
		                                               "A", "mV", ""};

		    public enum Ports
		    {
		        UndervoltageDetection = 0
		    }

		    /// <summary>Constructor</summary>
			public HMTUSBPDZ() : base("HMTUSB.PDZControl")
			{

			}

		//--- Implementation Motor Device
	
		/// <summary>Gets the number of motors</summary>
        [System.ComponentModel.Browsable(false)]
        public int NumMotors
		{
			get { return arrayMotorNames.Length; }
		}

		/// <summary>Gets the names of supported motors</summary>
        [System.ComponentModel.Browsable(false)]
        public string[] MotorNames
		{
			get { return arrayMotorNames; }
		}

		/// <summary>Sets the speed of a motor</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="iStart">The start speed in Hz</param>
		/// <param name="iMax">The max speed in Hz</param>
		public bool SetMotorSpeed(int iMotorID, int iStart, int iMax)
		{
			// Shifts the 0-based ID to the 1-based numbering the control uses. The same shift
			// appears in every motor call below.
			iMotorID++;
			// iStart is never passed on; only iMax is sent as the motor frequency.
			return Convert.ToBoolean(typeActiveX.InvokeMember("SetMotorFreq",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[2] {iMotorID, iMax}));
		}

		/// <summary>Gets the speed of a motor</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="iStart">The start speed in Hz</param>
		/// <param name="iMax">The max speed in Hz</param>
        public bool GetMotorSpeed(int iMotorID, out int iStart, out int iMax)
		{
			iMotorID++;
			// both speed needs to be returned the same for PZD components
			iMax = iStart = Convert.ToInt32(typeActiveX.InvokeMember("GetMotorFreq",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[1] {iMotorID}));
			// Always reports success; a failed read shows up only as an exception from the call.
			return true;
		}

		/// <summary>Queries the position of a motor</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <returns>The current position of the desired motor</returns>
		public int GetMotorPosition(int iMotorID)
		{
			iMotorID++;
			return Convert.ToInt32(typeActiveX.InvokeMember("GetMotorPosition",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[1] {iMotorID}));
		}

		/// <summary>Moves a motor by certain steps</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="iSteps">The number of steps to be moved</param>
		/// <returns>True if operation was successfull</returns>
		public bool MoveMotor(int iMotorID, int iSteps, bool bAsync)
		{
			iMotorID++;
			return Convert.ToBoolean(typeActiveX.InvokeMember("MoveMotor",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[3] {iMotorID, iSteps, bAsync}));
		}

		/// <summary>Synchronously moves a motor by certain steps</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="iSteps">The number of steps to be moved</param>
		/// <returns>True if operation was successfull</returns>
		public bool MoveMotor(int iMotorID, int iSteps)
		{
			return MoveMotor(iMotorID, iSteps, false);
		}

		/// <summary>Moves a motor back to its zero position</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <returns>True if operation was successfull</returns>
		public bool MoveMotorHome(int iMotorID, bool bAsync)
		{
			iMotorID++;
			return Convert.ToBoolean(typeActiveX.InvokeMember("MoveHome",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[2] {iMotorID, bAsync}));
		}

		/// <summary>Moves a motor synchronously back to its zero position</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <returns>True if operation was successfull</returns>
		public bool MoveMotorHome(int iMotorID)
		{
			return MoveMotorHome(iMotorID, false);
		}

		/// <summary>Moves a motor to a desired position</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="iNewPos">The desired position</param>
		/// <returns>True if operation was successfull</returns>
		public bool MoveMotorToPos(int iMotorID, int iNewPos, bool bAsync)
		{
			iMotorID++;
			return Convert.ToBoolean(typeActiveX.InvokeMember("MoveToPos",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[3] {iMotorID, iNewPos, bAsync}));
		}

		/// <summary>Moves a motor synchronously to a desired position</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="iNewPos">The desired position</param>
		/// <returns>True if operation was successfull</returns>
		public bool MoveMotorToPos(int iMotorID, int iNewPos)
		{
			return MoveMotorToPos(iMotorID, iNewPos, false);
		}

		/// <summary>Stops the motor operation</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <returns>True if operation was successfull</returns>
		public bool StopMotor(int iMotorID)
		{
			iMotorID++;
			return Convert.ToBoolean(typeActiveX.InvokeMember("Stop",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[1] {iMotorID}));
		}

		/// <summary>Sets a motors current mode</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <param name="motorMode">The desired mode</param>
		/// <returns>True if operation was successfull</returns>
		public bool SetMotorMode(int iMotorID, MotorMode motorMode)
		{
			iMotorID++;
			return Convert.ToBoolean(typeActiveX.InvokeMember("SetMotorMode",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[2] {iMotorID, (int)motorMode}));
		}

		/// <summary>Gets a motors current mode</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <returns>The current mode of the motor</returns>
		public MotorMode GetMotorMode(int iMotorID)
		{
			iMotorID++;
			return (MotorMode)Convert.ToInt32(typeActiveX.InvokeMember("GetMotorMode",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[1] {iMotorID}));
		}

		/// <summary>Gets a motors current status</summary>
		/// <param name="iMotorID">The motor identifier</param>
		/// <returns>The status of the motor</returns>
		public MotorStatus GetMotorStatus(int iMotorID)
		{
			iMotorID++;
			return (MotorStatus)Convert.ToInt32(typeActiveX.InvokeMember("GetMotorStatus",
				System.Reflection.BindingFlags.InvokeMethod, null, objActiveX,
				new object[1] {iMotorID}));
		}

		//---IADC Device

		/// <summary>Gets the number of ADC channels that are supported</summary>
        [System.ComponentModel.Browsable(false)]
        public int NumADCChannels
		{
			get { return arrayADCNames.Length; }
		}

		/// <summary>Gets the names of supported ADC channels</summary>
        [System.ComponentModel.Browsable(false)]
        public string[] ADCChannelNames
		{
			get { return arrayADCNames; }
		}

        /// <summary>
        /// Gets the units of the supported ADC channels
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string[] ADCChannelUnits
        {
            get { return arrayADCUnits; }
        }



		/// <summary>Retrieves the value of an ADC channel</summary>
		/// <param name="iADCChannelID">The channel identifier</param>
		/// <returns>The current value of the desired channel</returns>
		public double GetADCChannel(int iADCChannelID)
		{
			// The channel ID is passed unshifted, unlike the motor IDs, and is read as an indexed
			// property.
			double fADCValue = Convert.ToDouble(typeActiveX.InvokeMember("ADC",
						System.Reflection.BindingFlags.GetProperty, null, objActiveX,
						new object[1] {iADCChannelID}));

			switch (iADCChannelID)
			{
			  // Raw value in hundredths of a volt, e.g. 1250 -> 12.5 V.
			  case (int)ADCChannels.BatterY :
			    fADCValue = fADCValue/100.0;
			    break;
			  // Raw value is offset by 2048 and scaled by 1/50, e.g. 3048 -> 20.0 °C. Raw values
			  // below 2048 give negative temperatures.
			  case (int)ADCChannels.TempCold :
			    fADCValue = (fADCValue - 2048.0) /50.0;
			    break;
			  // No offset here, unlike TempCold, e.g. 1000 -> 20.0 °C.
			  case (int)ADCChannels.TempWarm :
			    fADCValue = fADCValue/50.0;
			    break;
			  // Same conversion as TempCold, then rounded to one decimal, e.g. 3074 -> 20.52 ->
			  // 20.5 °C.
			  case (int)ADCChannels.TempSet :
			    fADCValue = System.Math.Round((fADCValue - 2048.0) / 50.0, 1);
			    break;
			  // Raw value in mA, e.g. 1500 -> 1.5 A.
			  case (int)ADCChannels.PeltierCurrent :
			    fADCValue= fADCValue/1000.0;
			    break;
			  // Raw value is doubled and stays in mV, e.g. 600 -> 1200 mV.
			  case (int)ADCChannels.PeltierVoltage :
			    fADCValue= fADCValue*2;
			    break;
			  // Channel7, ControlSignal (which has no case) and any ID outside the enum are
			  // returned unscaled.
			  case (int)ADCChannels.Channel7 :
			    break;
			}
			return fADCValue;
		}

		public double GetADCChannel(ADCChannels channel)
		{
			return GetADCChannel((int)channel);
		}

		//---IPort Device

		/// <summary>Gets the number of ports</summary>
        [System.ComponentModel.Browsable(false)]
        public int NumPorts
		{
			get { return arrayPortNames.Length; }
		}

        [System.ComponentModel.Browsable(false)]
        public string[] PortNames
		{
			get { return arrayPortNames; }
		}

		public bool SetPort(int iPortID, bool bChecked)
		{
			// Only UndervoltageDetection (0) is known. Any other ID returns false without touching
			// the device.
			switch (iPortID)
			{
				case (int)Ports.UndervoltageDetection :
					typeActiveX.InvokeMember("UndervoltageDetection",
						System.Reflection.BindingFlags.SetProperty, null, objActiveX,
					new object[1] {bChecked});
					return true;
			}
			return false;
			
		}

		public bool SetPort(Ports portID, bool bChecked)
		{
			return SetPort((int) portID, bChecked);
		}


		/// <summary>
		/// An unknown ID returns false, which cannot be told apart from a cleared flag.
		/// </summary>
		public bool GetPort(int iPortID)
		{
            switch (iPortID)
			{
				case (int)Ports.UndervoltageDetection :
					return Convert.ToBoolean(typeActiveX.InvokeMember("UndervoltageDetection",
						System.Reflection.BindingFlags.GetProperty, null, objActiveX, null));
			}
			return false;
		
		}

		public bool GetPort(Ports portID)
		{
			return GetPort((int)portID);
		}

		/// <summary>Gets the current temperature</summary>
		[System.ComponentModel.Browsable(false)]
		public double Temperature
		{
			get
			{
				return Convert.ToDouble(typeActiveX.InvokeMember("Temperature",
					System.Reflection.BindingFlags.GetProperty, null, objActiveX, null));
			}
			set
			{
				typeActiveX.InvokeMember("Temperature",
					System.Reflection.BindingFlags.SetProperty, null, objActiveX, new object[1] {value});
			}
		}

		/// <summary>Gets or sets the undervoltag detection flag</summary>
		public bool UndervoltageDetection
		{
			get
			{
				return GetPort(Ports.UndervoltageDetection);
			}
			set
			{
				// SetPort's result is discarded. This ID is always known, so it returns true.
				SetPort(Ports.UndervoltageDetection, value);
			}
		}


	}
}
