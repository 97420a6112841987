using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Globalization;
using DoasCore.HMI;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.IO
{
	/// <summary>
	/// Formatter reading and writing spectra as columns of plain text.
	/// </summary>
	public class ASCIIFile : IFormatter
	{
		#region internal class variables
		/// <summary>
		/// The serialization binder.
		/// </summary>
		protected SerializationBinder	sbBinder;
		/// <summary>
		/// The streaming context.
		/// </summary>
		protected StreamingContext		scContext = new StreamingContext();
		/// <summary>
		/// The surrogate selector.
		/// </summary>
		protected ISurrogateSelector	ssSurogate;
		/// <summary>
		/// true if the second column shall be skipped.
		/// </summary>
		protected bool					bSkipSecondColumn;
		#endregion		
	
		#region constructors / destructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public ASCIIFile()
		{
		}
		#endregion

		#region methods
        /// <summary>
        /// The "serialize" method. Orders an formatter to serialize a given object
        /// and stores it at the given position.
        /// </summary>
        /// <param name="serializationStream">The stream where the object shall be stored.</param>
        /// <param name="graph">The serializable object that shall be serialized.</param>
        public virtual void Serialize(Stream serializationStream, Object graph)
        {
			// Only spectra can be written; anything else throws before the stream is touched.
			if(!(graph is ISpectrum))
				throw new InvalidObjectException();

			StreamWriter sw = new StreamWriter(serializationStream, Encoding.ASCII);
			ISpectrum spec = (ISpectrum) graph;
			// A fixed culture with no group separator always gives '.' decimals and unbroken
			// digits, so Deserialize can parse the output.
			CultureInfo ci = new CultureInfo("en-US");
			ci.NumberFormat.NumberGroupSeparator = "";
			ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
			ci.DateTimeFormat.ShortTimePattern = "HH:mm";
			// One text line per channel. The wavelength comes first when valid, then one column
			// per row, separated by tabs.
			for(int i=0; i<spec.NChannel;i++)
			{
				StringWriter sb = new StringWriter(ci);
				for(int j=0;j<spec.NumRows;j++)
				{
					IMonitoredArrayDouble a	 = (IMonitoredArrayDouble) spec.Rows[j];
					if(j==0)
					{
						if(spec.IsWavelengthValid)
						{
							sb.Write(spec.Wavelength[i]);
							sb.Write('\t');
						}
					}
					else
						sb.Write('\t');
					sb.Write(a[i]);
				}
				sw.WriteLine(sb.ToString());
			}
			// The writer is flushed but not disposed, so the caller's stream stays open.
			sw.Flush();
        }

        /// <summary>
        /// The binder which shall be used for serialization. This can be used to
        /// customize the serialization of special types.
        /// </summary>
        public SerializationBinder Binder 
        {
            get { return this.sbBinder; }
            set { this.sbBinder = value; }
        }

        /// <summary>
        /// The streaming context which shall be used for serialization.
        /// </summary>
        public StreamingContext Context 
        {
            get { return scContext; }
            set { this.scContext = value; }
        }

        /// <summary>
        /// The selector which shall be used. This can be used to provode custom serialization 
        /// mechanisms.
        /// </summary>
        public ISurrogateSelector SurrogateSelector 
        {
            get { return this.ssSurogate; }
            set { this.ssSurogate = value; }
        }

        /// <summary>
        /// "Deserialize" method. Desierializtate a stream containing an serialized object
        /// in the specified format into an instance of the representedobject.
        /// </summary>
        /// <param name="serializationStream">The stream containing the serialized object.</param>
        /// <returns>An instance of the represented object, typically the head chain element.</returns>
        public virtual Object Deserialize(Stream serializationStream)
        {
			StreamReader sr = new StreamReader(serializationStream, Encoding.ASCII);
			
			CultureInfo ci = new CultureInfo("en-US");
			ci.NumberFormat.NumberGroupSeparator = "";
			ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
			ci.DateTimeFormat.ShortTimePattern = "HH:mm";
			ProgressBar hPBar=null;
			
			string line;
			int numColumns = 0;
			int currentLine=0;
			// Leading lines are skipped until one parses as numbers; that line sets the column
			// count and is kept in 'line' for the data loop.
			while((line = sr.ReadLine()) != null && numColumns == 0)
			{
				currentLine++;
				// The progress dialog appears only in large files, is stepped every 256 lines and
				// wraps at its maximum, so it only shows activity.
				if(currentLine > 2048 && currentLine % 256 == 0)
				{
					if(hPBar == null)
					{
						hPBar = new ProgressBar();
						hPBar.Text = "Analyzing...";
					}
					hPBar.PerformStep();
					if(hPBar.CurrentValue >= hPBar.Maximum)
						hPBar.CurrentValue = hPBar.Minimum;

					if(hPBar.CancelPressed)
					{
						hPBar.Dispose();
						return null;
					}
				}
				line = line.Trim();
				line = line.ToLower();
				if(line.Length > 0)
				{
					int i;
					for(i=0; i<line.Length; i++)
						if(Char.IsLetter(line[i]) && line[i] != 'e') break;
					if(i >= line.Length)
					{
						string[] segs = line.Split(new char[]{' ',',','\t'});
						numColumns = 0;
						double[] rec = new double[segs.Length];
						for(i=0; i<segs.Length;i++)
						{
							string str = segs[i].Trim();
							if(str.Length > 0)
							{
								// A segment starting with ';' or '#' begins a comment, which ends
								// the row.
								if(str[0] == ';' || str[0] == '#') break;
								try
								{
									rec[numColumns] = Double.Parse(str, ci);
									numColumns++;
								}
								catch
								{break;}
							}
						}
						if(numColumns > 0) break;
					}
				}
			}

			int wavelengthColumn=-1, firstDataColumn=-1;
			switch(numColumns)
			{
				case 0:	return null;
				case 1:	firstDataColumn = 0;break;
				case 2: wavelengthColumn = 0;firstDataColumn = 1;break;
				// With three or more columns the first is the wavelength; bSkipSecondColumn drops
				// column 1 from the channels.
				default:wavelengthColumn = 0;if(this.bSkipSecondColumn) firstDataColumn = 2; else firstDataColumn = 1;break;
			}
			int numChannels = numColumns - firstDataColumn;
			// The buffers start at 300000 entries and double when full, so files of any length
			// fit.
			double[] wavelengths = new double[300000];
			double[][] ys = new double[numChannels][];
			for(int i=0; i<numChannels; i++)
				ys[i] = new double[300000];
			int numEntries = 0;
			try
			{
				double[] rec = new double[numColumns];
				do
				{
					string[] segs = line.Split(new char[]{' ',',','\t'});
					int i, numPresent=0;
					for(i=0; i<segs.Length; i++)
					{
						string str = segs[i].Trim();
						if(str.Length > 0)
						{
							if(str[0] == ';' || str[0] == '#') break;
							// A parse error here leaves the loop; what happens next depends on how
							// many rows were read.
							if(numPresent < numColumns)
								rec[numPresent] = Double.Parse(str, ci);
							numPresent++;
						}
					}
					// Rows with a different number of values are skipped silently.
					if(numPresent == numColumns)
					{
						if(wavelengthColumn >= 0)
							wavelengths[numEntries] = rec[wavelengthColumn];
						for(i=0; i<numChannels; i++)
							ys[i][numEntries] = rec[firstDataColumn+i];
						numEntries++;
						if(numEntries >= wavelengths.Length)
						{
							double[] newWavelengths = new double[wavelengths.Length * 2];
							System.Array.Copy(wavelengths, 0, newWavelengths, 0, wavelengths.Length);
							wavelengths = newWavelengths;
							double[][] newYs = new double[numChannels][];
							for(i=0; i<numChannels; i++)
							{
								newYs[i] = new double[ys[i].Length * 2];
								System.Array.Copy(ys[i], 0, newYs[i], 0, ys[i].Length);
							}
							ys = newYs;
						}
						currentLine++;
						if(currentLine > 2048 && currentLine % 256 == 0)
						{
							if(hPBar==null)
								hPBar = new ProgressBar();
							hPBar.Text = "Line "+currentLine+"...";
							hPBar.PerformStep();
							if(hPBar.CurrentValue >= hPBar.Maximum)
								hPBar.CurrentValue = hPBar.Minimum;

							if(hPBar.CancelPressed)
							{
								hPBar.Dispose();
								return null;
							}
						}
					}
					line = sr.ReadLine();
				}
				while(line != null);
			}
			catch(Exception e)
			{
				// A failure within the first ten rows is treated as the wrong format. After that,
				// the rows read so far are kept and the rest of the file is ignored.
				if(numEntries <= 10)
				{
					if(hPBar != null)
						hPBar.Dispose();
					throw new InvalidStreamFormatException(e);
				}
			}

			Spectrum spec = new Spectrum(false);
			// Events are suspended during the bulk fill so listeners don't fire once per value.
			spec.SuspendEvents();
			spec.NumRows = ys.Length;
			spec.NChannel = numEntries;
			bool bReverse = false;
			// Spectra are stored with rising wavelength, so falling input is reversed in every row
			// and in the wavelength axis.
			if(wavelengthColumn >= 0 && wavelengths[0] > wavelengths[numEntries-1])
				bReverse = true;
			if(bReverse)
			{
				int n= numEntries;
				for(int i=0; i<ys.Length; i++)
				{
					spec.SelectedRowIndex = i;
					for(int j=0; j < n; j++)
						spec.Intensity[j] = ys[i][n-j-1];
				}
				if(wavelengthColumn >= 0)
				{
					for(int i=0; i < n; i++)
						spec.Wavelength[i] = wavelengths[n-i-1];
				}
			}
			else
			{
				int n= numEntries;
				for(int i=0; i<ys.Length; i++)
				{
					spec.SelectedRowIndex = i;
					for(int j=0; j < n; j++)
						spec.Intensity[j] = ys[i][j];
				}
				if(wavelengthColumn >= 0)
				{
					for(int i=0; i < n; i++)
						spec.Wavelength[i] = wavelengths[i];
				}
			}
			spec.ResumeEvents();
			if(hPBar != null)
				hPBar.Dispose();
			return spec;
        }
		#endregion
	}
}
