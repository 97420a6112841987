// Stand-in for Microsoft.JScript (JScript .NET), which Mono does not have and no registry serves.
// Only what DoasCore's ScriptExecutor uses is here: JScriptCodeProvider compiles script files (or
// miniscript text) and JScriptException reports a script's run-time error. The scripts are run by
// the JavaScript interpreter Jint: compiling parses every script and reports syntax errors with
// file, line and column; the compiled assembly is a small program whose entry point runs the
// scripts' global code with Jint. The .NET assemblies of the compiler parameters are open to the
// scripts, `import Some.Namespace;` makes that namespace's public types usable by their short
// names, `print(x)` writes a line to Console, and the script arguments are the global `arguments`.
// JScript .NET's type annotations (`var x : int`) and classes are not supported; the compiler
// options (/autoref+ /debug) are accepted and ignored.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.JScript
{
	public class JScriptCodeProvider : CodeDomProvider
	{
		public override string FileExtension
		{
			get { return "js"; }
		}

		[Obsolete]
		public override ICodeGenerator CreateGenerator()
		{
			throw new NotSupportedException("The JScript stand-in generates no code.");
		}

		[Obsolete]
		public override ICodeCompiler CreateCompiler()
		{
			throw new NotSupportedException("Use CompileAssemblyFromFile or CompileAssemblyFromSource.");
		}

		public override CompilerResults CompileAssemblyFromFile(CompilerParameters options, params string[] fileNames)
		{
			string[] sources = new string[fileNames.Length];
			for (int i = 0; i < fileNames.Length; i++)
				sources[i] = File.ReadAllText(fileNames[i]);
			return Compile(options, fileNames, sources);
		}

		public override CompilerResults CompileAssemblyFromSource(CompilerParameters options, params string[] sources)
		{
			string[] names = new string[sources.Length];
			for (int i = 0; i < sources.Length; i++)
				names[i] = "miniscript";
			return Compile(options, names, sources);
		}

		private CompilerResults Compile(CompilerParameters options, string[] names, string[] sources)
		{
			CompilerResults results = new CompilerResults(options.TempFiles);
			for (int i = 0; i < sources.Length; i++)
			{
				try
				{
					new Acornima.Parser().ParseScript(ScriptHost.RemoveImports(sources[i], null), names[i]);
				}
				catch (Acornima.ParseErrorException ex)
				{
					CompilerError error = new CompilerError(names[i], ex.LineNumber, ex.Column + 1, "JS1002", ex.Description);
					results.Errors.Add(error);
				}
			}
			if (results.Errors.HasErrors)
				return results;

			// the program that runs the scripts: their names and texts are kept in it
			StringBuilder program = new StringBuilder();
			program.Append("public static class JScriptMain { public static void Main(string[] args) {\n");
			program.Append("Microsoft.JScript.ScriptHost.Run(new string[] {");
			foreach (string name in names)
				program.Append(Literal(name)).Append(',');
			program.Append("}, new string[] {");
			foreach (string source in sources)
				program.Append(Literal(source)).Append(',');
			program.Append("}, new string[] {");
			foreach (string reference in options.ReferencedAssemblies)
				program.Append(Literal(reference)).Append(',');
			program.Append("}, args); } }\n");

			CompilerParameters csharp = new CompilerParameters();
			csharp.GenerateExecutable = true;
			csharp.GenerateInMemory = false;
			csharp.OutputAssembly = string.IsNullOrEmpty(options.OutputAssembly)
				? Path.Combine(Path.GetTempPath(), "jscript" + Guid.NewGuid().ToString("N") + ".exe")
				: options.OutputAssembly;
			csharp.ReferencedAssemblies.Add(typeof(ScriptHost).Assembly.Location);
			CompilerResults compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(csharp, program.ToString());
			foreach (CompilerError error in compiled.Errors)
				results.Errors.Add(error);
			if (!compiled.Errors.HasErrors)
				results.CompiledAssembly = compiled.CompiledAssembly;
			return results;
		}

		private static string Literal(string text)
		{
			return "@\"" + text.Replace("\"", "\"\"") + "\"";
		}
	}
}
