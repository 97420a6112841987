using System;
using System.IO;
using System.Globalization;
using System.Runtime.Serialization;
using DoasCore.Spectra;
using System.Text;

namespace DoasCore.IO
{
	/// <summary>
	/// Lese und schreibe Dateien im Format das das DOAS Programm nutzt.
	/// </summary>
	public class MFCFile : IFormatter
	{
		#region Von IFormatter gefordert

		protected SerializationBinder sbBinder;
		protected StreamingContext scContext = new StreamingContext();
		protected ISurrogateSelector ssSurogate;

		public MFCFile()
		{
		}

		/// <summary>
		/// Speichert das Spektrum in das MFC - Format.
		/// </summary>
		/// <param name="serializationStream"></param>
		/// <param name="graph"></param>
		public virtual void Serialize(Stream serializationStream, Object graph)
		{
			if (!(graph is ISpectrum)) throw new InvalidObjectException();

			BinaryWriter bw = new BinaryWriter(serializationStream, Encoding.ASCII);

			ISpectrum spec = (ISpectrum)graph;

			// Kulturspezifische Informationen festlegen.
			CultureInfo ci = new System.Globalization.CultureInfo("en-US");
			ci.NumberFormat.NumberGroupSeparator = "";
			ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
			ci.DateTimeFormat.ShortTimePattern = "HH:mm";
			ci.DateTimeFormat.LongDatePattern = "dd.MM.yyyy";
			ci.DateTimeFormat.ShortDatePattern = "dd.MM.yy";

			int i;
			#region Eichpolynom ermitteln
			double[] coefs = new double[4];
			if (spec.CalibPolynomial != null && spec.CalibPolynomial.Count > 0)
			{
				// Eichpolynom verwenden.
				for (i = 0; i < spec.CalibPolynomial.Count && i < coefs.Length; i++)
				{
					coefs[i] = spec.CalibPolynomial[i];
				}
			}
			else if (spec.WavelengthLinearDispersion != 0)
			{
				// Lineare Dispersion
				coefs[0] = spec.CenterWavelength;
				coefs[1] = spec.WavelengthLinearDispersion;
			}
			else
			{
				// Fest definierte Dispersion
				coefs[0] = spec.CenterWavelength;
			}
			#endregion

			#region Datum/Uhrzeit ermitteln
			// Umwandeln von Datum und Zeit auf den String
			string strDate = spec.StartDateAndTime.ToString("d", ci);
			string strTime = spec.StartDateAndTime.ToString("T", ci);
			// Bei Stoptime nur die Uhrzeit, ohne Datum, speichern.
			string strStopTime = spec.StopDateAndTime.ToString("T", ci);
			#endregion

			bw.Write(GetCharArrayOfString("4", 20));
			bw.Write((Int32)spec.NChannel - 1);
			bw.Write(new byte[4] { 0, 0, 0, 0 });
			bw.Write(GetCharArrayOfString(spec.Name, 20));
			bw.Write(GetCharArrayOfString(spec.Site, 20));
			bw.Write(GetCharArrayOfString("", 20));
			bw.Write(GetCharArrayOfString(spec.Device, 20));
			bw.Write(new byte[80]);
			bw.Write(new byte[18]);
			bw.Write((Int32)0);
			bw.Write((Int32)0);
			for (i = 0; i < 3; i++)
				bw.Write((Double)coefs[i + 1]);
			bw.Write((Double)coefs[0]);
			bw.Write((Single)spec.Average);
			bw.Write((Int16)spec.OpticalDensityLeft);
			bw.Write((Int16)spec.OpticalDensityCenter);
			bw.Write((Int16)spec.OpticalDensityRight);
			bw.Write((Single)0);
			bw.Write((Single)0);
			bw.Write((Int32)spec.Flags);
			bw.Write(GetCharArrayOfString(strDate, 9));
			bw.Write(GetCharArrayOfString(strTime, 9));
			bw.Write(GetCharArrayOfString(strStopTime, 9));
			bw.Write(new byte[1] { 0 });
			bw.Write((Int32)spec.MathLow);
			bw.Write((Int32)spec.MathHigh);
			bw.Write((Int32)spec.MinChannel);
			bw.Write((Int32)spec.MaxChannel);
			bw.Write((Int32)spec.Marker);
			bw.Write((Int32)spec.NumScans);
			bw.Write((Single)(spec.ExposureTime * spec.NumScans / 1000));
			bw.Write((Single)spec.Latitude);
			bw.Write((Single)spec.Longitude);
			bw.Write((Int32)0);
			bw.Write((Int32)0);
			bw.Write((Single)spec.Min);
			bw.Write((Single)spec.Max);
			bw.Write(0.9f);
			bw.Write(0.05f);
			bw.Write((Single)coefs[0]);
			bw.Write((Single)spec.Average);
			for (i = 0; i < 3; i++)
				bw.Write((Single)coefs[i + 1]);
			bw.Write((Single)0);
			bw.Write((Int32)0);
			bw.Write((Int32)0);
			bw.Write((Int32)0);
			bw.Write(new byte[8]);
			bw.Write(new byte[8]);

			// Schreiben vom Dateinamen ohne Pfad - man weiß ja nicht, wo exportiert wird.
			string szFilename = spec.FileName;
			if (szFilename == null)
				szFilename = "";
			int n = szFilename.LastIndexOf("\\");
			if (n >= 0)
				szFilename = szFilename.Substring(n + 1);
			n = szFilename.LastIndexOf(".");
			if (n >= 0) szFilename = szFilename.Substring(0, n);

			bw.Write(GetCharArrayOfString(szFilename, 8));
			bw.Write(new byte[8]);
			bw.Write(new byte[160]);
			bw.Write(new byte[4]);
			bw.Write((Int32)0);
			bw.Write(new byte[4]);
			bw.Write(new byte[4]);

			for (i = 0; i < spec.NChannel; i++)
				bw.Write((Single)spec.Intensity[i]);

			bw.Flush();
		}

		public SerializationBinder Binder
		{
			get { return sbBinder; }
			set { sbBinder = value; }
		}

		public StreamingContext Context
		{
			get { return scContext; }
			set { scContext = value; }
		}

		public ISurrogateSelector SurrogateSelector
		{
			get { return ssSurogate; }
			set { ssSurogate = value; }
		}


		/// <summary>
		/// Deserialisiert ein Datenstrom im MFC-Format und gibt eine Spektrum-Instanz zurück.
		/// </summary>
		/// <param name="serializationStream">Datenstrom im MFC-Format mit dem Spektrum.</param>
		/// <returns>ISpectrum-Instanz des Spektrums, was im Datenstrom vorhanden war.</returns>
		public virtual object Deserialize(Stream serializationStream)
		{
			BinaryReader br = new BinaryReader(serializationStream, Encoding.ASCII);

			CultureInfo ci = new CultureInfo("en-US");
			ci.NumberFormat.NumberGroupSeparator = "";
			ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
			ci.DateTimeFormat.ShortTimePattern = "HH:mm";
			ci.DateTimeFormat.LongDatePattern = "dd.MM.yyyy";
			ci.DateTimeFormat.ShortDatePattern = "dd.MM.yy";

			Spectrum spec = new Spectrum(false);
			spec.SuspendEvents();
			string szMark = new string(br.ReadChars(20));
			spec.NChannel = br.ReadInt32() + 1;
			br.ReadBytes(4);
			spec.Name = GetStringZeroTerminated(br.ReadChars(20));
			spec.Site = GetStringZeroTerminated(br.ReadChars(20));
			br.ReadChars(20);
			spec.Device = GetStringZeroTerminated(br.ReadChars(20));
			br.ReadChars(80);
			br.ReadChars(18);
			br.ReadInt32();
			br.ReadInt32();
			double[] coefs = new double[3];
			for (int i = 0; i < coefs.Length; i++)
				coefs[i] = br.ReadDouble();
			double CenterWavelength = br.ReadDouble();
			br.ReadSingle();
			spec.OpticalDensityLeft = br.ReadInt16();
			spec.OpticalDensityCenter = br.ReadInt16();
			spec.OpticalDensityRight = br.ReadInt16();
			br.ReadSingle();
			br.ReadSingle();
			spec.Flags = br.ReadUInt32();
			string date = GetStringZeroTerminated(br.ReadChars(9));
			string startTime = GetStringZeroTerminated(br.ReadChars(9));
			string stopTime = GetStringZeroTerminated(br.ReadChars(9));
			br.ReadByte();
			spec.FitLow = spec.MathLow = br.ReadInt32();
			spec.FitHigh = spec.MathHigh = br.ReadInt32();
			spec.MinChannel = br.ReadInt32();
			spec.MaxChannel = br.ReadInt32();
			spec.Marker = br.ReadInt32();
			spec.NumScans = br.ReadInt32();
			if (spec.NumScans > 0)
				spec.ExposureTime = (br.ReadSingle() * 1000) / spec.NumScans;
			else
				br.ReadSingle();
			spec.Latitude = br.ReadSingle();
			spec.Longitude = br.ReadSingle();
			br.ReadInt32();
			br.ReadInt32();
			br.ReadSingle();
			br.ReadSingle();
			br.ReadSingle();
			br.ReadSingle();
			float CenterWavelength2 = br.ReadSingle();
			br.ReadSingle();
			float[] coefs2 = new float[3];
			for (int i = 0; i < coefs2.Length; i++)
				coefs2[i] = br.ReadSingle();
			br.ReadSingle();
			br.ReadInt32();
			br.ReadInt32();
			br.ReadInt32();
			br.ReadChars(8);
			br.ReadChars(8);
			br.ReadChars(8);
			br.ReadChars(8);
			int[] fillUnused = new int[40];
			for (int i = 0; i < fillUnused.Length; i++)
				fillUnused[i] = br.ReadInt32();
			br.ReadBytes(4);
			br.ReadInt32();
			br.ReadBytes(4);
			br.ReadBytes(4);
			for (int i = 0; i < spec.NChannel; i++)
				spec.Intensity[i] = br.ReadSingle();

			if (spec.Intensity[0] == 0)
				spec.Intensity[0] = spec.Intensity[1];
			if (spec.Intensity[spec.NChannel - 1] == 0)
				spec.Intensity[spec.NChannel - 1] = spec.Intensity[spec.NChannel - 2];

			// Falls Polynom vorhanden, wird dies verwendet.
			if (CenterWavelength != 0 && coefs[0] != 0)
			{
				spec.CalibPolynomial.Add(CenterWavelength);
				for (int i = 0; i < coefs.Length; i++)
					spec.CalibPolynomial.Add(coefs[i]);
			}
			else if (CenterWavelength2 != 0 && coefs2[0] != 0)
			{
				spec.CalibPolynomial.Add(CenterWavelength2);
				for (int i = 0; i < coefs2.Length; i++)
					spec.CalibPolynomial.Add(coefs2[i]);
			}
			else if (CenterWavelength != 0)
				spec.CenterWavelength = CenterWavelength;
			else // Wellenlängenanfang
				spec.CenterWavelength = CenterWavelength2;

			// Anfangszeit bestimmen
			DateTime dtStart = DateTime.Parse(date + " " + startTime, ci);

			// Endzeit bestimmen
			DateTime dtStop = DateTime.Parse(date + " " + stopTime, ci);
			// Falls Endzeit kleiner als Starttime ist, wird diese um 1 Tag vorgeruckt.
			if (dtStop < dtStart) dtStop = dtStop.AddDays(1);

			// Zeitpunkte zuweisen
			spec.StartDateAndTime = dtStart;
			spec.StopDateAndTime = dtStop;

			spec.ResumeEvents();
			return spec;
		}

		#region Helper-Methoden

		/// <summary>
		/// Gibt den Text des Char-Arrays bis zum ersten #0 bzw. bis zum Ende des Arrays zurück.
		/// </summary>
		/// <param name="szText">Zu konvertierendes Char-Array.</param>
		/// <returns>Umgewandelter String.</returns>
		protected string GetStringZeroTerminated(char[] szText)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < szText.Length && szText[i] != 0; i++)
				sb.Append(szText[i]);

			return sb.ToString();
		}

		/// <summary>
		/// Gibt für einen String das Char-Array des Strings zurück. Der Text wird mit dem 0-Wert aufgefüllt, wenn die maximal angegebene Länge
		/// des Arrays nicht erreicht wird. Wird benötigt, da der Default-Convertiert abhängig von der Codetable und der codierung kein eindeutiges Ergebnis
		/// zurückgibt.
		/// </summary>
		/// <param name="text">Text, der konvertiert werden soll.</param>
		/// <param name="maxArrayLength">Gibt die Länge des Array an. Längerer Text wird abgeschnitten.</param>
		/// <returns>Text als Char-Array.</returns>
		protected char[] GetCharArrayOfString(string text, int maxArrayLength)
		{
			char[] array = new char[maxArrayLength];
			int i = 0;
			while (i < array.Length && i < text.Length)
			{
				array[i] = text[i];
				i++;
			}

			while (i < array.Length)
			{
				array[i] = (char)0;
				i++;
			}

			return array;
		}

		#endregion

		#endregion
	}
}
