namespace DoasCore.Script
{
	#region ----------- Event delegates -------------- 
	/// <summary>
    /// ScriptExecutorCompiledSuccessful
    /// </summary>
    public delegate void ScriptExecutorCompiledSuccessful(ScriptExecutor seSender);
    
    /// <summary>
    /// ScriptCompiledSuccessful
    /// </summary>
    public delegate void ScriptCompiledSuccessful(IScript scriptSender);

    /// <summary>
    /// ScriptStoppingChanged
    /// </summary>
    public delegate void ScriptStoppingChanged(IScript scriptSender);

	#endregion//-- Event delegates ------------
}
