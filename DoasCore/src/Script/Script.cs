/*
 * Runs script files on a pool thread and lets other threads watch, suspend, stop or abort the run.
 * ExecuteScriptFileAsync clears the error state and starts CompileAndExecuteScriptFile through
 * BeginInvoke. That routine checks its inputs, records its own thread in thScript, applies the
 * chosen culture, drives a ScriptExecutor and stores any errors for ScriptError and
 * ScriptFinishedSuccessfully. WaitScriptFinished joins the run and, through EndInvoke, rethrows
 * whatever escaped it. A static stop flag reaches every live instance because each constructor
 * subscribes to a shared static delegate that copies the flag into the instance's StopScript.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Runtime.CompilerServices;

using DoasCore.Licensing;

namespace DoasCore.Script
{
	[LicenseProvider(typeof(LicenseKeyProvider))]
	public class Script : MarshalByRefObject, IScript, System.IDisposable 
	{
		#region Private Data Members

		private AppDomain							adExecution;
		private IAsyncResult						arExecute;
		
		/// <summary>
		/// Null means no error. The field is cleared at each start and set only when a run fails,
		/// so a run still in progress also reads as successful.
		/// </summary>
		private ScriptError[]						seScriptErrors;

		private CompileAndExecuteScriptFileRoutine	cesfAsync;

		/// <summary>
		/// Set only while CompileAndExecuteScriptFile runs; outside a run it is null, which turns
		/// suspend, resume and terminate into no-ops.
		/// </summary>
		private Thread								thScript;

		private bool								bFullError;

		private static bool							bAllScriptsStopping;
		private	bool								bScriptStopping;


		private ScriptCompiledSuccessful			dlgScriptCompiledSuccessful;
		private static ScriptStoppingChanged		dlgAllScriptsStoppingChanged;
		private ScriptStoppingChanged				dlgScriptStoppingChanged;

		private CultureInfo							ciScriptCulture;

		private License								licAllowed;

		#endregion
		#region Special Member Functions

		public Script()
		{
			// Validate throws LicenseException when no license is granted. The subscription below
			// keeps this instance referenced from the static delegate until Dispose removes it.
			licAllowed = LicenseManager.Validate(typeof(Script), this);
			dlgAllScriptsStoppingChanged += new ScriptStoppingChanged(OnAllScriptsStoppingChanged);
		}

		~Script()
		{
			// A new delegate for the same target and method compares equal, so this removes the
			// handler that the constructor added.
			dlgAllScriptsStoppingChanged -= new ScriptStoppingChanged(OnAllScriptsStoppingChanged);
			Dispose();
		}
		
		#endregion

		#region Private Member Functions

		private void CompileAndExecuteScriptFile(string[] arrayScriptFile, string[] szArgs)
		{

			// An empty list records one error and returns without throwing, so the caller sees the
			// problem only through ScriptError.
			if (arrayScriptFile.Length <= 0)
			{
				seScriptErrors = new ScriptError[1];
				seScriptErrors[0] = new ScriptError();
				seScriptErrors[0].Message = "No scripts given!";
				return;
			}

			// Only the first entry decides: if it is a mini script, no entry is checked on disk;
			// otherwise the first missing file ends the run with an error that names it.
			if (!IsMiniScript(arrayScriptFile[0]))
			{
				foreach(string szScriptFile in arrayScriptFile)
				{
					if (!File.Exists(szScriptFile))
					{
						seScriptErrors = new ScriptError[1];
						seScriptErrors[0] = new ScriptError();
						seScriptErrors[0].Message = "File '" + szScriptFile + "' not found!";
						return;
					}
				}
			}

			// The executing thread is recorded so TerminateScript, SuspendScript, ResumeScript and
			// StopScript can reach it; it is cleared when the run ends.
			thScript = System.Threading.Thread.CurrentThread;
			
			// A null culture leaves the pool thread's culture unchanged.
			if (ciScriptCulture != null)
			{
				thScript.CurrentCulture = ciScriptCulture;
				thScript.CurrentUICulture = ciScriptCulture;
			}

			ScriptExecutor seExecutor = new ScriptExecutor();
			try
			{
				seExecutor.ScriptExecutorCompiledSuccessfulEvent += new ScriptExecutorCompiledSuccessful(OnScriptExecutorCompiledSuccessful);
				seExecutor.FullError				= this.bFullError;
				seExecutor.ScriptFiles				= arrayScriptFile;
				seExecutor.ScriptArguments			= szArgs;
				
				seExecutor.CompileAndExecuteScriptFile();
				
				// Errors are stored only when the executor reports some, so a clean run leaves
				// seScriptErrors null.
				if ((seExecutor.ScriptErrors != null) && (seExecutor.ScriptErrors.Length > 0))
				{
					seScriptErrors = seExecutor.ScriptErrors;
				}
			}
			catch (System.Threading.ThreadInterruptedException)
			{
				// user aborted the script
			}
			catch (System.AppDomainUnloadedException e)
			{
				// Unloading the domain ends the run as a user abort and records an error. An
				// interrupt from StopScript, caught just above, records nothing and so counts as
				// success.
				Trace.WriteLine(e.Message);
				seScriptErrors = new ScriptError[1];
				seScriptErrors[0] = new ScriptError();
				seScriptErrors[0].Message = "Script aborted by user!";
			}
			catch (ScriptErrorException e) // this exception contains the nice script errors :)
			{
				// The executor's errors replace any stored ones; when it carries none, its message
				// becomes the single error. The inner exception is then rethrown to the caller of
				// EndInvoke.
				seScriptErrors = e.ScriptErrors;
				if (seScriptErrors == null)
				{
					Trace.WriteLine(e.Message);
					seScriptErrors = new ScriptError[1];
					seScriptErrors[0] = new ScriptError();
					seScriptErrors[0].Message = e.Message;
				}
				throw e.InnerException;
			}
			catch (System.Exception e)
			{
				Trace.WriteLine(e.Message);
				seScriptErrors = new ScriptError[1];
				seScriptErrors[0] = new ScriptError();
				seScriptErrors[0].Message = e.Message;
				// Rethrows the original exception after recording its message, so the EndInvoke in
				// WaitScriptFinished sees it.
				throw;
			}
			finally
			{
				// Clears the thread whatever the outcome, so control calls made after a run do not
				// touch a pool thread that has been reused.
				thScript = null;
			}
		}

		private delegate void CompileAndExecuteScriptFileRoutine(string[] arrayScriptFile, string[] szArgs);

		#endregion
		#region IScript members

		public bool ExecuteScriptFileAsync(string[] arrayScriptFile, string[] szArgs)
		{
			bScriptStopping = false;
			seScriptErrors = null;

            // The delegate and its result are kept so WaitScriptFinished can call EndInvoke on the
            // same pair; starting again before waiting overwrites them.
            cesfAsync	= new CompileAndExecuteScriptFileRoutine(CompileAndExecuteScriptFile);
            arExecute	= cesfAsync.BeginInvoke(arrayScriptFile, szArgs, null, null);

			return true;
		}

		public bool IsScriptFinished
		{
			get
			{
				// A run that never started, or one whose result TerminateScript or Dispose
				// cleared, counts as finished.
				if (arExecute == null)
					return true;
				return arExecute.IsCompleted;
			}
		}

		public bool IsScriptSuspended
		{
			get
			{
				// ThreadState is a set of flags, so the Suspended bit is tested on its own.
				if (thScript != null && (thScript.ThreadState & System.Threading.ThreadState.Suspended) != 0)
					return true;
				else
					return false;
			}
		}

		public bool WaitScriptFinished()
		{
			if (cesfAsync != null && arExecute != null)
			{
				// WaitOne with no timeout blocks until the run completes.
				if (!arExecute.AsyncWaitHandle.WaitOne())
				{
					return false;
				}
				// EndInvoke rethrows any exception that escaped the run; a
				// ThreadInterruptedException from a stop was already caught inside the run and
				// does not arrive here.
				cesfAsync.EndInvoke(arExecute);
			}
			return true;
		}
		
		/// <summary>
		/// Synchronous form: starts the run, then blocks in WaitScriptFinished on the calling
		/// thread.
		/// </summary>
		public bool ExecuteScriptFile(string[] arrayScriptFile, string[] szArgs)
		{
			if (!ExecuteScriptFileAsync(arrayScriptFile, szArgs))
			{
				return false;
			}

			return WaitScriptFinished();
		}

		public bool TerminateScript()
		{
			if (thScript != null)
			{
				try
				{
					// Resume comes first because aborting a suspended thread throws
					// ThreadStateException; when the thread is not suspended, Resume throws
					// instead, and that exception is caught and ignored.
					thScript.Resume();
				}
				catch (System.Threading.ThreadStateException e)
				{
					e.Source = "";
				}
				try
				{
					thScript.Abort();
					// Stays set if Abort threw.
					thScript = null;
				}
				catch (System.Threading.ThreadStateException e)
				{
					e.Source = "";
				}

			}

			if (adExecution != null)
			{
				AppDomain.Unload(adExecution);
				arExecute = null;
			}

			return true;
		}

		public ScriptError[] ScriptError
		{
			get
			{
				return seScriptErrors;
			}
		}

		public bool ScriptFinishedSuccessfully
		{
			get
			{
				if (seScriptErrors == null)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Returns true even when no script is running.
		/// </summary>
		public bool SuspendScript()
		{
			if (thScript != null)
			{
				thScript.Suspend();
			}
			return true;
		}

		public bool ResumeScript()
		{
			if (thScript != null)
			{
				thScript.Resume();
			}
			return true;
		}

		/// <summary>Event that script compiled successful.</summary>
		public event ScriptCompiledSuccessful ScriptCompiledSuccessfulEvent
		{
			// The Synchronized accessors lock this instance while the delegate is changed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				dlgScriptCompiledSuccessful += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				dlgScriptCompiledSuccessful -= value;
			}
		}
		/// <summary>When the compile process is finished succesfully an event is send.</summary>
		public void OnScriptExecutorCompiledSuccessful(ScriptExecutor seSender)
		{
			// Called by the executor through the handler added in CompileAndExecuteScriptFile;
			// listeners receive this Script as the sender, not the executor.
			if (dlgScriptCompiledSuccessful != null)
			{
				dlgScriptCompiledSuccessful(this);
			}
		}

		public bool FullError
		{
			get
			{
				return bFullError;
			}
			set
			{
				bFullError = value;
			}
		}

		/// <summary>Mini script signature.</summary>
		public static string MiniScriptSignature
		{
			get
			{
				return ScriptExecutor.MiniScriptSignature;
			}
		}
		/// <summary>Checks whether the given string is a mini script or not.</summary>
		public static bool IsMiniScript(string szScript)
		{
			return ScriptExecutor.IsMiniScript(szScript);
		}

		/// <summary>Sets and retrieves whether the script should stop or not.</summary>
		public bool StopScript
		{
			get
			{
				return bScriptStopping;
			}
			set
			{
				// The stopping event is raised on every set, even when the value is false or
				// unchanged. The interrupt applies only when ThreadState equals WaitSleepJoin
				// exactly.
				bScriptStopping = value;
				// interrupt the thread if it waits
				if (bScriptStopping && thScript != null && thScript.ThreadState == System.Threading.ThreadState.WaitSleepJoin)
				{
					thScript.Interrupt();
				}
				if (dlgScriptStoppingChanged != null)
				{
					dlgScriptStoppingChanged(this);
				}
			}
		}
		/// <summary>Event is called when the stopping state of this script changes.</summary>
		public event ScriptStoppingChanged ScriptStoppingChangedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				dlgScriptStoppingChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				dlgScriptStoppingChanged -= value;
			}
		}
		private void OnAllScriptsStoppingChanged(IScript scriptEvent)
		{
			// Copies the shared flag into this instance, so setting StopAllScripts stops or
			// releases every subscribed script, and each raises its own stopping event.
			this.StopScript = Script.StopAllScripts;
		}

		/// <summary>Sets or retrieves all scripts stopping.</summary>
		public static bool StopAllScripts
		{
			get
			{
				return bAllScriptsStopping;
			}
			set
			{
				bAllScriptsStopping = value;
				if (dlgAllScriptsStoppingChanged != null)
				{
					// Raised with a null sender because the change does not come from any single
					// script.
					dlgAllScriptsStoppingChanged(null);
				}
			}
		}
	
		/// <summary>Event that is called when all scripts are stopping.</summary>
		public static event ScriptStoppingChanged AllScriptsStoppingChangedEvent
		{
			// On a static event, the Synchronized accessors lock the Script type.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				dlgAllScriptsStoppingChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				dlgAllScriptsStoppingChanged -= value;
			}
		}

		/// <summary>Retrieves or sets the culture information of the script engine.</summary>
		public CultureInfo Culture
		{
			get
			{
				return ciScriptCulture;
			}
			set
			{
				// Read only when the next run starts; a change during a run does not affect that
				// run.
				ciScriptCulture = value;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// The null check makes a second Dispose skip the license release.
			if (licAllowed != null)
			{
				licAllowed.Dispose();
				licAllowed = null;
			}
			// Removing this handler drops the static delegate's reference to this instance.
			dlgAllScriptsStoppingChanged -= new ScriptStoppingChanged(OnAllScriptsStoppingChanged);
			
			this.adExecution	= null;
			this.arExecute		= null;

			this.seScriptErrors	= null;

			this.cesfAsync		= null;

			// Only references are cleared; a script that is running keeps running.
			this.thScript		= null;
		}

		#endregion
	}
}
