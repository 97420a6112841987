/*
 * Drives a two-motor stepper controller through the COM component that the HMTUSB base creates
 * from a fixed ProgID, forwarding each IMotor call by late-bound InvokeMember on typeActiveX and
 * objActiveX. Callers number motors from zero, and each method that calls the component adds one
 * to the ID first. The two-argument move overloads call their three-argument forms with bAsync set
 * to false. The motor count and names come from a private two-element array, not from the device.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace DoasCore.Device {

	public class HMTUSBMicroStepper : HMTUSB, IMotor
	{
		#region Private Data Members

		/// <summary>
		/// A list of names for the motors.
		/// </summary>
		private string[] arrayMotorNames = {"Motor 1", "Motor 2"};
		#endregion

		#region Constructors and Properties

        /// <summary>
        /// Constructor initializes the device ActiceX component if possible.
        /// </summary>
        public HMTUSBMicroStepper() : base("HMTUSB.MicroStepperControl")
        {
		}

		/// <summary>
		/// The number of motors.
		/// </summary>
		[Browsable(false)]
		public int NumMotors {
			// Fixed at 2 by the name array, so caller IDs 0 and 1 line up with "Motor 1" and
			// "Motor 2".
			get {return arrayMotorNames.Length;}
		}

		/// <summary>
		/// An array of names for the motors.
		/// </summary>
		[Browsable(false)]
		public string[] MotorNames {
			get {return arrayMotorNames;}
		}
		#endregion

        #region IMotor Members

        /// <summary>
        /// iStart is ignored; only iMax is sent to SetMotorFreq as the frequency.
        /// </summary>
        public bool SetMotorSpeed(int iMotorID, int iStart, int iMax) {
			// Example: caller ID 0 reaches the component as ID 1, and caller ID 1 as ID 2.
			++iMotorID;	// enumerate natively
			return Convert.ToBoolean (typeActiveX.InvokeMember (
				"SetMotorFreq",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID, iMax}));
		}

        public bool GetMotorSpeed(int iMotorID, out int iStart, out int iMax) {
			++iMotorID;	// enumerate natively
			// GetMotorFreq yields a single frequency, so iStart and iMax both receive that same
			// value.
			iMax = iStart = Convert.ToInt32 (typeActiveX.InvokeMember (
				"GetMotorFreq",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID}));
			// Returns true here; a failure shows up only as an exception from InvokeMember or
			// Convert.
			return true;
		}

		public int GetMotorPosition(int iMotorID) {
			++iMotorID;	// enumerate natively
			return Convert.ToInt32 (typeActiveX.InvokeMember (
				"GetMotorPosition",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID}));
		}

		public bool MoveMotor(int iMotorID, int iSteps, bool bAsync) {
			++iMotorID;	// enumerate natively
			return Convert.ToBoolean (typeActiveX.InvokeMember (
				"MoveMotor",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID, iSteps, bAsync}));
		}

		public bool MoveMotor(int iMotorID, int iSteps) {
			// Passes bAsync as false.
			return MoveMotor (iMotorID, iSteps, false);
		}

		public bool MoveMotorHome(int iMotorID, bool bAsync) {
			++iMotorID;	// enumerate natively
			return Convert.ToBoolean (typeActiveX.InvokeMember (
				"MoveHome",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID, bAsync}));
		}

		public bool MoveMotorHome(int iMotorID) {
			return MoveMotorHome (iMotorID, false);
		}

		public bool MoveMotorToPos(int iMotorID, int iNewPos, bool bAsync) {
			++iMotorID;	// enumerate natively
			return Convert.ToBoolean (typeActiveX.InvokeMember (
				"MoveToPos",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID, iNewPos, bAsync}));
		}

		public bool MoveMotorToPos(int iMotorID, int iNewPos) {
			return MoveMotorToPos (iMotorID, iNewPos, false);
		}

		public bool StopMotor(int iMotorID) {
			++iMotorID;	// enumerate natively
			return Convert.ToBoolean (typeActiveX.InvokeMember (
				"Stop",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID}));
		}

		public bool SetMotorMode(int iMotorID, MotorMode motorMode) {
			++iMotorID;	// enumerate natively
			// The MotorMode value is passed as its underlying integer.
			return Convert.ToBoolean (typeActiveX.InvokeMember (
				"SetMotorMode",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID, (int)motorMode}));
		}

		public MotorMode GetMotorMode(int iMotorID) {
			++iMotorID;	// enumerate natively
			// The integer from GetMotorMode is cast straight to MotorMode, so both numberings must
			// agree.
			return (MotorMode)Convert.ToInt32 (typeActiveX.InvokeMember (
				"GetMotorMode",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID}));
		}

		public MotorStatus GetMotorStatus(int iMotorID) {
			++iMotorID;	// enumerate natively
			// Same direct cast as GetMotorMode, here into MotorStatus.
			return (MotorStatus)Convert.ToInt32 (typeActiveX.InvokeMember (
				"GetMotorStatus",
				BindingFlags.InvokeMethod,
				null,
				objActiveX,
				new object[] {iMotorID}));
		}

		#endregion
	}
}
