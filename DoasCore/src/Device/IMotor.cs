namespace DoasCore.Device
{
	/// <summary>
	/// <p>
	/// Interface for optical device motors, driven in full- or half-step mode
	/// </p>
	/// <p>
	/// Note: Ensure that number of motors and motor names 
	/// stay the same for the lifetime of a motor device!
	/// Otherwise anything might happend, including crashing your program 
	/// with illegal address access exceptions!
	/// </p>
	/// </summary>
	public interface IMotor
	{
		#region -------------- IMotor Properties -------------- 
		/// <summary>
		/// Gets the number of motors.
		/// </summary>
		int NumMotors { get; }

		/// <summary>
		/// Gets an list of motor names.
		/// </summary>
		string[] MotorNames { get; }
		#endregion//-- IMotor Properties -------------- 

		#region ----------- IMotor Methods -------------- 
		/// <summary>
		/// Sets start and maximum speed values of the specified motor.
		/// </summary>
		/// <param name="iMotorID">Motor ID to set speed for</param>
		/// <param name="iStart">Start speed in steps per second</param>
		/// <param name="iMax">Maximum speed in steps per second</param>
		/// <returns></returns>
		bool SetMotorSpeed(int iMotorID, int iStart, int iMax);

		/// <summary>
		/// Retrieves start and maximum speed values of the specified motor.
		/// </summary>
		/// <param name="iMotorID">Motor ID to retrieve speed for</param>
		/// <param name="iStart">Start speed in steps per second</param>
		/// <param name="iMax">Maximum speed in steps per second</param>
		/// <returns>true if supported and successful</returns>
		bool GetMotorSpeed(int iMotorID, out int iStart, out int iMax);

		/// <summary>
		/// Gets the current motor position id.
		/// </summary>
		/// <param name="iMotorID"></param>
		/// <returns></returns>
		int GetMotorPosition(int iMotorID);

		/// <summary>
		/// Moves the motor for the indicated number of steps.
		/// </summary>
		/// <param name="iMotorID">Motor to control</param>
		/// <param name="iSteps">Number of steps to move</param>
		/// <param name="bAsync">Return from function immediately without waiting for motor to finish</param>
		/// <returns>true if succeeded</returns>
		bool MoveMotor(int iMotorID, int iSteps, bool bAsync);

		/// <summary>
		/// Moves the motor for the indicated number of steps and returns after motor has finished.
		/// </summary>
		/// <param name="iMotorID">Motor to control</param>
		/// <param name="iSteps">Number of steps to move</param>
		/// <returns>true if succeeded</returns>
		bool MoveMotor(int iMotorID, int iSteps);

		/// <summary>
		/// Moves the motor towards home position until home switch is reached.
		/// </summary>
		/// <param name="iMotorID">Motor to control</param>
		/// <param name="bAsync">Return from function immediately without waiting for motor to finish</param>
		/// <returns>true if succeeded</returns>
		bool MoveMotorHome(int iMotorID, bool bAsync);

		/// <summary>
		/// Moves the motor towards home position until home switch is reached.
		/// </summary>
		/// <param name="iMotorID">Motor to control</param>
		/// <returns>true if succeeded</returns>
		bool MoveMotorHome(int iMotorID);

		/// <summary>
		/// Moves the motor from current position to position given relative to home position.
		/// </summary>
		/// <param name="iMotorID">Motor to control</param>
		/// <param name="iNewPos">Absulute new position in steps relative to home position</param>
		/// <param name="bAsync">Return from function immediately without waiting for motor to finish</param>
		/// <returns>true if succeeded</returns>
		bool MoveMotorToPos(int iMotorID, int iNewPos, bool bAsync);

		/// <summary>
		/// Moves the motor from current position to position given relative to home position and 
		/// returns after motor has finished.
		/// </summary>
		/// <param name="iMotorID">Motor to control</param>
		/// <param name="iNewPos">Absulute new position in steps relative to home position</param>
		/// <returns>true if succeeded</returns>
		bool MoveMotorToPos(int iMotorID, int iNewPos);

		/// <summary>
		/// Gets the  status of the motor.
		/// </summary>
		/// <param name="iMotorID">Motor to read</param>
		/// <returns>motor status</returns>
		MotorStatus GetMotorStatus(int iMotorID);

		/// <summary>
		/// Sets the operation mode of the motor.
		/// </summary>
		/// <param name="iMotorID">Motor to select</param>
		/// <param name="motorMode">Requested operation mode</param>
		/// <returns>true if succeeded</returns>
		bool SetMotorMode(int iMotorID, MotorMode motorMode);

		/// <summary>
		/// Gets the operation mode of the motor.
		/// </summary>
		/// <param name="iMotorID">Motor to read</param>
		/// <returns>motor operation mode</returns>
		MotorMode GetMotorMode(int iMotorID);

		/// <summary>
		/// Stops a running motor, i.e. aborts moving the motor.
		/// </summary>
		/// <param name="iMotorID">Motor to stop</param>
		/// <returns>true if succeeded</returns>
		bool StopMotor(int iMotorID);
		#endregion//-- IMotor Methods --------------
	}
}
