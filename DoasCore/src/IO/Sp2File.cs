/*
 * Implements IFormatter by forwarding every member to one BinaryFormatter, so callers get binary
 * serialization behind the formatter interface.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace DoasCore.IO
{
	/// <summary>Class to create a serialization stream</summary>
	public class Sp2File : IFormatter
	{
		/// <summary>Constructor</summary>
		public Sp2File()
		{
			// In the Simple assembly style, assemblies are written by simple name without version
			// details, so a stream can be read back after the assembly version changes. The field
			// initializer below has already run, so binFormatter is set here.
			binFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
		}

		protected System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormatter =
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

		#region IFormatter Members

		/// <summary>Writes an serialization stream</summary>
		public void Serialize(Stream serializationStream, object graph)
		{
			binFormatter.Serialize(serializationStream, graph);
		}

		/// <summary>Gets or sets the SerializationBinder</summary>
		public SerializationBinder Binder
		{
			get
			{
				return binFormatter.Binder;
			}
			set
			{
				binFormatter.Binder = value;
			}
		}

		/// <summary>Gets or sets the StreamingContext</summary>
		public StreamingContext Context
		{
			get
			{
				return binFormatter.Context;
			}
			set
			{
				binFormatter.Context = value;
			}
		}


		/// <summary>Gets or sets the SurrogateSelector</summary>
		public ISurrogateSelector SurrogateSelector
		{
			get
			{
				return binFormatter.SurrogateSelector;
			}
			set
			{
				binFormatter.SurrogateSelector = value;
			}
		}


		#endregion

		#region IFormatter Members


		/// <summary>Reads an serialization stream</summary>
		public object Deserialize(Stream serializationStream)
		{
			// Deserializes with the same formatter, so any Binder, Context or SurrogateSelector
			// assigned through this object also applies here.
			return binFormatter.Deserialize(serializationStream);	
		}

		#endregion
	}
}
