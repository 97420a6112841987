// Part of the Microsoft.JScript stand-in (see JScriptCodeProvider.cs): runs the scripts with Jint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Jint;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace Microsoft.JScript
{
	public static class ScriptHost
	{
		private static readonly Regex importLine = new Regex(@"^[ \t]*import[ \t]+([\w.]+)[ \t]*;?", RegexOptions.Multiline);

		/// <summary>
		/// Blanks the `import Namespace;` lines (keeping the line numbers) and collects their
		/// namespaces.
		/// </summary>
		public static string RemoveImports(string source, List<string> namespaces)
		{
			return importLine.Replace(source, m =>
			{
				if (namespaces != null)
					namespaces.Add(m.Groups[1].Value);
				return "";
			});
		}

		public static void Run(string[] names, string[] sources, string[] references, string[] arguments)
		{
			List<Assembly> assemblies = new List<Assembly>();
			foreach (string reference in references)
			{
				Assembly assembly = Load(reference);
				if (assembly != null)
					assemblies.Add(assembly);
			}

			Engine engine = new Engine(options => options.AllowClr(assemblies.ToArray()).CatchClrExceptions());
			engine.SetValue("print", new Action<object>(value => Console.WriteLine(value)));
			engine.SetValue("arguments", arguments);

			// the root namespaces of the referenced assemblies, e.g. DoasCore.Spectra.Specbar
			foreach (Assembly assembly in assemblies)
				foreach (Type type in ExportedTypes(assembly))
				{
					string root = type.Namespace.Split('.')[0];
					if (engine.GetValue(root).IsUndefined())
						engine.SetValue(root, new NamespaceReference(engine, root));
				}

			for (int i = 0; i < sources.Length; i++)
			{
				List<string> namespaces = new List<string>();
				string code = RemoveImports(sources[i], namespaces);
				foreach (string ns in namespaces)
					foreach (Assembly assembly in assemblies)
						foreach (Type type in ExportedTypes(assembly))
							if (type.Namespace == ns && !type.IsNested)
								engine.SetValue(type.Name, TypeReference.CreateTypeReference(engine, type));
				try
				{
					engine.Execute(code, names[i]);
				}
				catch (JavaScriptException ex)
				{
					throw new JScriptException(ex.Message, names[i], ex.Location.Start.Line, ex.Location.Start.Column + 1, 0);
				}
			}
		}

		private static IEnumerable<Type> ExportedTypes(Assembly assembly)
		{
			foreach (Type type in assembly.GetExportedTypes())
				if (type.Namespace != null)
					yield return type;
		}

		// a reference is a path, a file beside the program, or an assembly of the framework
		private static Assembly Load(string reference)
		{
			try
			{
				if (File.Exists(reference))
					return Assembly.LoadFrom(reference);
#pragma warning disable 618
				return Assembly.LoadWithPartialName(Path.GetFileNameWithoutExtension(reference));
#pragma warning restore 618
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
