namespace DoasCore.Script
{
	using System;
	using System.Collections;
	using System.CodeDom.Compiler;
	using System.Reflection;
	using System.IO;
	using System.Windows.Forms;
	using Microsoft.JScript;
	using Utils.ExceptionHandling;
	using HMI;

	/// <summary>Delegate, which is called right after DoasScriptExecutor
	/// compiled code successfully.</summary>
	public delegate void ScriptExecutorCompiledSuccessful(
		ScriptExecutor dsSender);

	/// <summary>
	/// ScriptCompiledSuccessful
	/// </summary>
	public delegate void ScriptCompiledSuccessful(IScript scriptSender);

	/// <summary>
	/// ScriptStoppingChanged
	/// </summary>
	public delegate void ScriptStoppingChanged(IScript scriptSender);

	/// <summary>Script executor class. Assembles the most important 
	/// classes to execute scripts created with any CLS supporting language
	/// in a similar manner.</summary>
	[Serializable]
	public class ScriptExecutor
	{
		/// <summary>Event which is called after the script executor
		/// successfully compiled code. Mind: This function is called
		/// before the code is actually executed.</summary>
		public event ScriptExecutorCompiledSuccessful 
			ScriptExecutorCompiledSuccessfulEvent;

		/// <summary>Array of errors happened during execution.</summary>
		protected ScriptError[] seScriptErrors;

		/// <summary>Indicates whether the error should be displayed
		/// in full depth or whether inner errors should be suppressed.
		/// </summary>
		protected bool bFullError;

		/// <summary>Array e.g. containing the name of the script file.
		/// </summary>
		protected string[] arrayScriptFiles;

		/// <summary>Array of arguments passed to the script (accessible
		/// via global main function).</summary>
		protected string[] arrayScriptArguments;
		
		/// <summary>Standard but system dependent relative placed assembly 
		/// references.</summary>
		protected static string[] szBasicReferences =
			new string[] {	"System.Data.dll",
							"System.DirectoryServices.dll",
							"System.dll",
							"System.Drawing.dll",
							"System.Messaging.dll",
							"System.Runtime.Remoting.dll",
							"System.Runtime.Serialization.Formatters.Soap.dll",
							"System.Security.dll",
							"System.ServiceProcess.dll",
							"System.Web.dll",
							"System.Web.RegularExpressions.dll",
							"System.Web.Services.dll",
							"System.Windows.Forms.Dll",
							"System.XML.dll"};

		/// <summary>Creates a new instance of the DoasScriptExecutor class.
		/// </summary>
		public ScriptExecutor()	{}
		
		/// <summary>Adds the references from the given file name to the
		/// compiler parameters.</summary>
		/// <param name="cpParams">The compiler parameters to which the
		/// references should be added.</param>
		/// <param name="szReferenceFile">The file which includes the 
		/// references each in a separate line.</param>
		private void AddReferencesFromFile(CompilerParameters cpParams,
			string szReferenceFile)
		{
			using(StreamReader sReferenceFile = new StreamReader(szReferenceFile))
			{
				string strLine;
				while((strLine = sReferenceFile.ReadLine()) != null)
				{
					cpParams.ReferencedAssemblies.Add(strLine);
				}
			}
		}

		/// <summary>Compiles and executes the predefined script file.
		/// Attention: May happen that scripts are not immediately 
		/// terminating, e.g. when using Console.Readxxx calls. Abort
		/// these threads manually!</summary>
		public void CompileAndExecuteScriptFile()
		{
			// Sanity check
			if (arrayScriptFiles == null || arrayScriptFiles.Length <= 0)
			{
				throw new Exception("No script specified!");
			}

			// Set miniscript flag?
			bool bMiniScript = false;
			if (IsMiniScript(arrayScriptFiles[0]))
			{
				bMiniScript = true;
			}

			// Create JScript compiler instance
			CodeDomProvider cdpJS = new JScriptCodeProvider();

			// Setup compilation parameters
			CompilerParameters cpParams = new CompilerParameters();
			cpParams.GenerateInMemory = false;
			cpParams.GenerateExecutable = true;
			cpParams.CompilerOptions = "/autoref+ /debug";

			// Required for referencing the spectranalysis
			cpParams.ReferencedAssemblies.Add(
				this.GetType().Assembly.Location);

			// Store current dir and change to js script dir for
			// processing ref files and running the code executed later
			if (!bMiniScript)
			{
				string sCurrentScriptDir = 
					Path.GetDirectoryName(arrayScriptFiles[0]);
				if (sCurrentScriptDir.Length <= 0) 
				{
					sCurrentScriptDir = ".";
				}
				Directory.SetCurrentDirectory(sCurrentScriptDir);
			}
			else
			{
				Directory.SetCurrentDirectory(
					Path.GetDirectoryName(
					typeof(ScriptExecutor).Assembly.Location));
			}

			// Compile code
			CompilerResults cr;
			if (bMiniScript)
			{
				string sCode = arrayScriptFiles[0].Substring(
					ScriptExecutor.MiniScriptSignature.Length); // Remove sig
				cr = cdpJS.CompileAssemblyFromSource(cpParams,sCode);
			}
			else
			{
				// Assemble references which are file specific too
				foreach (string str in arrayScriptFiles)
				{
					string strRefFile = Path.ChangeExtension(str,"ref");
					if (File.Exists(strRefFile))
					{
						AddReferencesFromFile(cpParams,strRefFile);
					}
				}

				// Attach files
				cr = cdpJS.CompileAssemblyFromFile(cpParams,arrayScriptFiles);
			}

			// Check for compile errors
			if (cr.Errors.HasErrors)
			{
				// Assemble errors
				ArrayList alErrors = new ArrayList();
				foreach(CompilerError cm in cr.Errors)
				{
					if (bMiniScript)
					{
						cm.FileName = "miniscript";
					}
					alErrors.Add(new ScriptError(cm));
				}

				// Asign and throw up
				seScriptErrors = (ScriptError[]) alErrors.ToArray(
					typeof(ScriptError));
				throw new ScriptErrorException(seScriptErrors,
					new Exception("Some compile errors occured"));
			}

			// Redirect Console's input and output to dialog windows
			try
			{
				Console.SetOut(new UserInterfaceWriter());
				Console.SetError(new UserInterfaceWriter());
				Console.SetIn(new UserInterfaceReader());

				// Search for main() - function
				Type[] typesAll = cr.CompiledAssembly.GetTypes();
				foreach( Type t in typesAll)
				{
					MethodInfo[] miMethods = t.GetMethods();
					foreach( MethodInfo mi in miMethods)
					{
						if (mi.Name == "main")
						{
							Console.WriteLine("MAIN-function declared! " +
								"Ensure to call this function manually at " +
								"the end of your script code using " +
								"'main();'!");
						}
					}
				}

				// Store current dir and change to js script dir for
				// processing ref files and running the code executed later
				if (!bMiniScript)
				{
					string sCurrentScriptDir = 
						Path.GetDirectoryName(arrayScriptFiles[0]);
					if (sCurrentScriptDir.Length <= 0) 
					{
						sCurrentScriptDir = ".";
					}
					Directory.SetCurrentDirectory(sCurrentScriptDir);
				}
				else
				{
					Directory.SetCurrentDirectory(
						Path.GetDirectoryName(typeof(ScriptExecutor).Assembly.
						Location));
				}

				// Callback to user
				if (ScriptExecutorCompiledSuccessfulEvent != null)
				{
					ScriptExecutorCompiledSuccessfulEvent(this);
				}

				// Preload all referenced assemblies which might be
				// loaded later (Workaround C# - scripts can't find
				// project's dependencies after rebuilding)
				AssemblyName[] referencedAssemblies =
					cr.CompiledAssembly.GetReferencedAssemblies();
				foreach (AssemblyName an in referencedAssemblies)
				{
					try
					{
						Assembly.Load(an);
					}
					catch(FileNotFoundException)
					{
						an.CodeBase = new Uri("file://" + Path.Combine(
							Directory.GetCurrentDirectory(),
							an.Name + ".dll")).AbsoluteUri;
						Assembly.Load(an);
					}
				}

				// Execute main function (note: this doesn't have to be named
				// main but is the only entry point)
				MethodInfo miMain = cr.CompiledAssembly.EntryPoint;
				miMain.Invoke(null,BindingFlags.Static,
					null,new Object[] {arrayScriptArguments},null);
			}
			catch (Exception ex)
			{
				ArrayList alErrors = new ArrayList();

				// Do we need the full error description?
				if(!bFullError)
				{
					while (ex.InnerException != null)
					{
						ex = ex.InnerException;
					}
				}

				// Analyze exception
				ExceptionInfo ei = new ExceptionInfo(ex);
				// Last inner type is the last seens "sigh-high"-level
				// interface call type...
				if(!bFullError)
				{
					ei.StackTraceLastInnerType = "Microsoft.JScript";
				}

				// Fixup filename
				if (bMiniScript)
				{
					ei.SetStackTraceRenameFile(".js","miniScript");
				}

				do
				{
					// Assemble errors
					ScriptError seCurErr = new ScriptError();
					if(ex is JScriptException)
					{
						JScriptException jsex = (JScriptException) ex;
						seCurErr.StackTrace = ei.GetStackTrace(jsex);
						seCurErr.Message = jsex.Message;
						seCurErr.Line = jsex.Line;
						seCurErr.Column = jsex.Column;
						seCurErr.Description = jsex.Description;
						seCurErr.Number = jsex.Number;
						seCurErr.Source = jsex.Source;
					}
					else
					{
						seCurErr.Message = ex.Message;
						seCurErr.Source = ex.Source;
						seCurErr.StackTrace = ei.GetStackTrace(ex);
					}
					alErrors.Add(seCurErr);
					if(ex.InnerException == null)
					{
						break;
					}
					ex = ex.InnerException;
				}
				while (ex != null);

				// Assign array and throw up
				seScriptErrors = (ScriptError[]) alErrors.ToArray(
					typeof(ScriptError));
				throw new ScriptErrorException(seScriptErrors,ex);
			}
		}

		/// <summary>Gets the script errors.</summary>
		/// <returns>Returns the script errors.</returns>
		public ScriptError[] ScriptErrors
		{
			get { return seScriptErrors; }
		}

		/// <summary>Gets or sets a flag which indicates whether the error
		/// should be displayed in full depth or whether inner errors
		/// should be suppressed.</summary>
		/// <returns>Returns a flag which indicates whether the error
		/// should be displayed in full depth.</returns>
		public bool FullError
		{
			get { return bFullError; }
			set { bFullError = value; }
		}

		/// <summary>Returns the signature of the mini script file.</summary>
		/// <returns>Returns the signature of mini script files.</returns>
		public static string MiniScriptSignature
		{
			get { return "miniscript:"; }
		}

		/// <summary>Checks if the given script name is a miniscript.
		/// </summary>
		/// <param name="szScript">The script name to check.</param>
		/// <returns>Returns true if the script name is a miniscript.
		/// </returns>
		public static bool IsMiniScript(string szScript)
		{
			if ( szScript.IndexOf(MiniScriptSignature) != 0) 
			{
				return false;
			}

			return true;
		}

		/// <summary>Gets or sets the script file named used when 
		/// executing this script.</summary>
		/// <returns>Returns the script file names.</returns>
		public string[] ScriptFiles
		{
			get { return arrayScriptFiles; }
			set { arrayScriptFiles = value; }
		}

		/// <summary>Gets or sets the array of strings passed as a parameter to
		/// the script file.</summary>
		/// <returns>Returns the script arguments.</returns>
		public string[] ScriptArguments
		{
			get { return arrayScriptArguments; }
			set { arrayScriptArguments = value; }
		}
	}
}
