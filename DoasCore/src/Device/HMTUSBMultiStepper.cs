/*
 * Controls a set of stepper motors and two shutters through late-bound calls on a control object.
 * Each motor and port method forwards its arguments through typeActiveX.InvokeMember on
 * objActiveX, which are inherited from HMTUSB, and converts the reply with Convert. Callers number
 * motors from zero and the control numbers them from one, so every motor method adds one to the ID
 * before the call. Ports use their own zero-based numbering and are translated to the control's
 * shutter codes 1 and 2.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace DoasCore.Device
{

	public class HMTUSBMultiStepper : HMTUSB, IMotor, IPort
	{
		/// <summary>
		/// Zero-based port indices accepted by SetPort and GetPort; each value is also the index of
		/// its name in arrayPortNames.
		/// </summary>
		public enum Ports
		{
			Shutter1 = 0,
			Shutter2,
		}

		/// <summary>
		/// One display name per motor; NumMotors reports the length of this array, 32, so adding or
		/// removing entries changes the motor count that callers see.
		/// </summary>
		private string[]					arrayMotorNames		=	new string[]	{	"Motor 1", 
																					"Motor 2",
																					"Motor 3",
																					"Motor 4",
																					"Motor 5",
																					"Motor 6",
																					"Motor 7",
																					"Motor 8",
																					"Motor 9",
																					"Motor 10",
																					"Motor 11",
																					"Motor 12",
																					"Motor 13",
																					"Motor 14",
																					"Motor 15",
																					"Motor 16",
																					"Motor 17",
																					"Motor 18",
																					"Motor 19",
																					"Motor 20",
																					"Motor 21",
																					"Motor 22",
																					"Motor 23",
																					"Motor 24",
																					"Motor 25",
																					"Motor 26",
																					"Motor 27",
																					"Motor 28",
																					"Motor 29",
																					"Motor 30",
																					"Motor 31",
																					"Motor 32"
																				};


		/// <summary>
		/// Shutter names in Ports order; NumPorts reports the length of this array.
		/// </summary>
		private string[]					arrayPortNames		=	new string[]	{	"Shutter 1", 
																					"Shutter 2",
																				};

		/// <summary>
		/// Passes a fixed name to the HMTUSB base, which supplies the typeActiveX and objActiveX
		/// used by every call below.
		/// </summary>
		public HMTUSBMultiStepper():base("HMTUSB.MultiStepperControl")
		{
		}

		#region IMotor Members

		[Browsable(false)]
		public int NumMotors
		{
			get
			{
				return arrayMotorNames.Length;
			}
		}
		
		[Browsable(false)]
		public string[] MotorNames
		{
			get
			{
				// Returns the internal array itself, so a caller that writes into it changes the
				// names for this instance.
				return this.arrayMotorNames;
			}
		}

		/// <summary>
		/// Sends only iMax to SetMotorFreq, together with the one-based ID, and returns the
		/// control's reply as a bool; for example, motor 0 with iMax 500 becomes SetMotorFreq(1,
		/// 500).
		/// </summary>
		public bool SetMotorSpeed(int iMotorID, int iStart, int iMax)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToBoolean(typeActiveX.InvokeMember("SetMotorFreq",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID, iMax}));
		}

		public bool GetMotorSpeed(int iMotorID, out int iStart, out int iMax)
		{
			// move to the fixed scale
			iMotorID++;

			// One frequency is read and written to both outputs, so iStart always equals iMax; the
			// method returns true whatever the control reports.
			iMax = iStart = Convert.ToInt32(typeActiveX.InvokeMember("GetMotorFreq",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID}));

			return true;
		}
        
		public int GetMotorPosition(int iMotorID)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToInt32(typeActiveX.InvokeMember("GetMotorPosition",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID}));
		}
        
		/// <summary>
		/// bAsync is passed straight to the control; the two-argument overload below fixes it to
		/// false.
		/// </summary>
		public bool MoveMotor(int iMotorID, int iSteps, bool bAsync)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToBoolean(typeActiveX.InvokeMember("MoveMotor",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID, iSteps, bAsync}));
		}

		public bool MoveMotor(int iMotorID, int iSteps)
		{
			return this.MoveMotor(iMotorID, iSteps, false);
		}

		public bool MoveMotorHome(int iMotorID, bool bAsync)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToBoolean(typeActiveX.InvokeMember("MoveHome",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID, bAsync}));
		}

		public bool MoveMotorHome(int iMotorID)
		{
			return this.MoveMotorHome(iMotorID, false);
		}

		/// <summary>
		/// Takes a target position, unlike MoveMotor which takes iSteps; both shift the ID in the
		/// same way.
		/// </summary>
		public bool MoveMotorToPos(int iMotorID, int iNewPos, bool bAsync)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToBoolean(typeActiveX.InvokeMember("MoveToPos",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID, iNewPos, bAsync}));
		}

		public bool MoveMotorToPos(int iMotorID, int iNewPos)
		{
			return this.MoveMotorToPos(iMotorID, iNewPos, false);
		}

		public bool StopMotor(int iMotorID)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToBoolean(typeActiveX.InvokeMember("Stop",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID}));
		}

		/// <summary>
		/// The mode is sent as its integer value. GetMotorMode casts the returned integer back
		/// without a range check, so a number outside MotorMode still comes back typed as
		/// MotorMode.
		/// </summary>
		public bool SetMotorMode(int iMotorID, MotorMode motorMode)
		{
			// move to the fixed scale
			iMotorID++;

			return Convert.ToBoolean(typeActiveX.InvokeMember("SetMotorMode",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID, (int)motorMode}));
		}

		public MotorMode GetMotorMode(int iMotorID)
		{
			// move to the fixed scale
			iMotorID++;

			return (MotorMode)Convert.ToInt32(typeActiveX.InvokeMember("GetMotorMode",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID}));
		}

		/// <summary>
		/// Same cast as GetMotorMode, so an unlisted status number passes through unchanged.
		/// </summary>
		public MotorStatus GetMotorStatus(int iMotorID)
		{
			// move to the fixed scale
			iMotorID++;

			return (MotorStatus)Convert.ToInt32(typeActiveX.InvokeMember("GetMotorStatus",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[]{iMotorID}));
		}
		#endregion

		#region IPort Members
		[Browsable(false)]
		public int NumPorts
		{
			get
			{
				return this.arrayPortNames.Length;
			}
		}
		
		[Browsable(false)]
		public string[] PortNames
		{
			get
			{
				return this.arrayPortNames;
			}
		}
        
		/// <summary>
		/// Maps port 0 to shutter code 1 and port 1 to shutter code 2; any other ID makes no call
		/// and returns false. The control's reply is not read, so true only means the call did not
		/// throw.
		/// </summary>
		public bool SetPort(int iPortID, bool bChecked)
		{
			switch (iPortID)
			{
				case (int)Ports.Shutter1:
					typeActiveX.InvokeMember("SetShutterState",
						BindingFlags.InvokeMethod,
						null,
						objActiveX,
						new object[]{1 /* this is the Hardware controle code for shutter 1*/, bChecked});
					return true;

				case (int)Ports.Shutter2: 
					typeActiveX.InvokeMember("SetShutterState",
						BindingFlags.InvokeMethod,
						null,
						objActiveX,
						new object[]{2 /* this is the Hardware controle code for shutter 2 */, bChecked});
					return true;

				default:
					return false;
			}
		}

		public bool SetPort(Ports portID, bool bChecked)
		{
			return this.SetPort((int)portID, bChecked);
		}

		/// <summary>
		/// An unknown ID returns false, the same value as a shutter that reports off, so the result
		/// alone cannot tell the two cases apart.
		/// </summary>
		public bool GetPort(int iPortID)
		{
			
			switch (iPortID)
			{
				case (int)Ports.Shutter1:
					return Convert.ToBoolean(typeActiveX.InvokeMember("GetShutterState",
						BindingFlags.InvokeMethod,
						null,
						objActiveX,
						new object[]{1 /* this is the Hardware controle code for shutter 1*/}));

				case (int)Ports.Shutter2:
					return Convert.ToBoolean(typeActiveX.InvokeMember("GetShutterState",
						BindingFlags.InvokeMethod,
						null,
						objActiveX,
						new object[]{2 /* this is the Hardware controle code for shutter 2*/}));

				default:
					return false;
			}
		}

		public bool GetPort(Ports portID)
		{
			return this.GetPort((int)portID);
		}

		/// <summary>
		/// The setter discards the result of SetPort, so an assignment gives no sign of failure.
		/// </summary>
		public bool Shutter1
		{
			get
			{
				return this.GetPort(Ports.Shutter1);
			}
			set
			{
				this.SetPort(Ports.Shutter1, value);
			}
		}

		public bool Shutter2
		{
			get
			{
				return this.GetPort(Ports.Shutter2);
			}
			set
			{
				this.SetPort(Ports.Shutter2, value);
			}
		}
		#endregion
	}
}
