using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
namespace DoasCore.IO
{
	/// <summary>
	/// Formatter that reads and writes object graphs as SOAP XML.
	/// </summary>
	public class XmlFile : IFormatter
	{
    private SoapFormatter soapFormatter = new SoapFormatter();

		// Always use the simple (not fully qualified) assembly format.
		public XmlFile()
		{
			soapFormatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
			SurrogateSelector selector = new SurrogateSelector();
			selector.AddSurrogate(typeof(System.DateTime), new StreamingContext(StreamingContextStates.All), new ParsedValueSurrogate());
			soapFormatter.SurrogateSelector = selector;
		}

		/// <summary>
		/// Mono's SoapFormatter reads an xsd:dateTime as a whole DateTime, then completes it again as
		/// ISerializable with no SerializationInfo; the value read is kept as it is.
		/// </summary>
		private class ParsedValueSurrogate : ISerializationSurrogate
		{
			public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
			{
				((ISerializable)obj).GetObjectData(info, context);
			}

			public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
			{
				return obj;
			}
		}

		public void Serialize(Stream serializationStream, object graph)
		{
			soapFormatter.Serialize(serializationStream, graph);
		}

		public SerializationBinder Binder
		{
			get { return soapFormatter.Binder; }
			set { soapFormatter.Binder = value; } 
		}

		public StreamingContext Context
		{
			get { return soapFormatter.Context; }
			set { soapFormatter.Context = value; } 
		}


		public ISurrogateSelector SurrogateSelector
		{
			get { return soapFormatter.SurrogateSelector; }
			set { soapFormatter.SurrogateSelector = value; } 
		}

		public object Deserialize(Stream serializationStream)
		{
			return soapFormatter.Deserialize(serializationStream);
		}

	}
}
