using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using DoasCore.Spectra;
using DoasCore.Utils;

namespace DoasCore.IO
{
	/// <summary>
	/// Beschreibt das Extended Standard Dateiformat, um die üblichen DOAS-Format-Daten zu speichern. 
	/// 
	/// Zusätzliche Eigenschaften stehen am Ende der Datei im Format NAME = (TYP)Wert.
	/// Bei Feldern wird die Anzahl der Elemente in eckigen Klammern hinter dem Typ angegeben.
	/// 
	/// General Spectral Data
	/// GDBGMNUP
	/// 1 - Macro Version
	/// 2048 - Number of Pixels
	/// Data		   		- Spectral Data
	/// Kurze Textbeschreibung - Sequence Name
	/// K - Instrumentenname		
	/// K - Instrumentenname
	/// DATE_FROM - Datum der Messung im Format d.m.yy
	/// TIME_FROM - Startzeit der Messung [HH:mm:ss]
	/// TIME_TO   - stopzeit der Messung [HH:mm:ss]
	/// 282.31 - Center wavelength
	/// 0.1 - Wavelength Linear Dispersion (WD)
	/// SCANS 200 - Anzahl der Scans
	/// INT_TIME 47.033 - Integration time
	/// 
	/// General Parameters
	/// SITE TITEL - Site Name (opt)
	/// LONGITUDE 0.0 - Longitude of Instrument
	/// LATITUDE -90.0 - Latitude of Instrument
	/// </summary>
	public class ExtendedStandardFile : IFormatter
	{
		#region Von IFormatterInterface geforderte Implementierung

		protected SerializationBinder sbBinder;
		protected StreamingContext scContext = new StreamingContext();
		protected ISurrogateSelector ssSurogate;
		#endregion


		public ExtendedStandardFile()
		{
		}


		// -----------------------------
		// Methoden zur Hilfe
		// -----------------------------

		/// <summary>
		/// Schreibt ein Element eines Feldes oder einzelnen Wert in dem String-Writer.
		/// </summary>
		/// <param name="objElement">Wert, welcher geschrieben werde sollt.</param>
		/// <param name="sw">StringWriter, in den das Element geschrieben werden soll.</param>
		/// <returns>true wenn erfolgreich.</returns>
		private bool FormatElement(object objElement, StringWriter sw)
		{
			if (objElement is string)
			{
				string objStr = (string)objElement;
				sw.Write("\"");
				sw.Write(objStr.Replace("\\", "\\\\").Replace("\"", "\\\""));
				sw.Write("\"");
			}
			else
				sw.Write(objElement);

			return true;
		}

		/// <summary>
		/// Formatiert einen Wert als Textzeile ohne Datentyp o.ä. Wenn der Wert ein Array ist, wird dieser als Einzelelemente mit 
		/// Leerzeichen als Trennzeichen ausgegeben.
		/// </summary>
		/// <param name="objItem">Formatierendens Objekt.</param>
		/// <returns>String-Repräsentant des Objektes.</returns>
		private string FormatValue(object objItem, CultureInfo ciInfo)
		{
			Type type = objItem.GetType();

			StringWriter sw = new StringWriter(ciInfo);

			if (objItem is string == false && typeof(IEnumerable).IsAssignableFrom(type))
			{
				IEnumerable collection = (IEnumerable)objItem;
				IEnumerator enm = collection.GetEnumerator();
				int cnt = 0;
				while (enm.MoveNext())
				{
					if (cnt++ > 0)
						sw.Write(" ");

					FormatElement(enm.Current, sw);
				}
			}
			else // Einzelelement schreiben.
				FormatElement(objItem, sw);

			return sw.ToString();
		}

		/// <summary>
		/// Gibt den Typ eines Objektes als geklammerten String zurück. Bei Feldern wird die Anzahl der Elemente angehängt,
		/// bei einfachen Zeichenketten und Zahlen wird ein leerer String zurückgegeben.
		/// </summary>
		/// <param name="objItem">Zu untersuchende Objekt.</param>
		/// <returns>Typ als String.</returns>
		private string FormatType(object objItem)
		{
			//
			// bei Einzelelementen stehen die Einträge nur in der Werteparallele.
			// bei Feldern stehen ebenfalls die Format-Entries in der Werteparallele
			//
			Type type = objItem.GetType();
			object objItemT = objItem;
			int numDimension = -1;
			string typename;

			if (objItem is string == false && typeof(IEnumerable).IsAssignableFrom(type))
			{
				IEnumerable collection = (IEnumerable)objItem;
				IEnumerator enm = collection.GetEnumerator();
				numDimension = 0;
				while (enm.MoveNext())
				{
					numDimension++;
					if (numDimension == 1)
						objItemT = enm.Current;
				}
			}

			if (numDimension < 0)
				if (objItemT is string || objItemT is double || objItemT is float || objItemT is int)
					return "";

			typename = objItemT.GetType().FullName;

			if (numDimension >= 0)
				typename = typename + "[" + numDimension.ToString() + "]";

			return "(" + typename + ")";
		}

		/// <summary>
		/// Formatiert eine Zeile im üblich verwendetem Format.
		/// </summary>
		/// <param name="szItemName">Wert, der gespeichert werden soll.</param>
		/// <param name="objItem">Beschreibung des Wertes.</param>
		/// <returns>Wert im Standardformat festgehalten.</returns>
		private string FormatLine(string szItemName, object objItem, CultureInfo ciInfo)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(szItemName);
			sb.Append(" = ");
			sb.Append(FormatType(objItem));
			sb.Append(FormatValue(objItem, ciInfo));

			return sb.ToString();
		}

		private void SkipWhiteSpace(string szLine, ref int iIdx)
		{
			while (iIdx < szLine.Length && char.IsWhiteSpace(szLine, iIdx))
				iIdx++;
		}

		private string ReadName(string szLine, ref int iIdx)
		{
			int iEqualIdx = szLine.IndexOf("=", iIdx);
			if (iEqualIdx <= 0)
			{
				iIdx = szLine.Length;
				return szLine.Trim();
			}

			iIdx = iEqualIdx;
			return szLine.Substring(0, iEqualIdx).Trim();
		}

		private Type ReadType(string szLine, out int iDimension, ref int iIdx)
		{
			string strType = "String";
			iDimension = -1;

			int typeStart = szLine.IndexOf("(", iIdx);
			if (typeStart != iIdx)
				return typeof(string);

			// Typenstring beginnt nach der Klammer
			int typeEnd = szLine.IndexOf(")", typeStart);
			if (typeEnd < 0) typeEnd = szLine.Length + 1;

			strType = szLine.Substring(typeStart + 1, typeEnd - typeStart - 1);
			iIdx = typeEnd + 1;

			// Dimension ermitteln
			typeStart = strType.IndexOf("[");
			if (typeStart > 0)
			{
				typeEnd = strType.IndexOf("]");
				if (typeEnd > 0)
					iDimension = Convert.ToInt32(strType.Substring(typeStart + 1, typeEnd - typeStart - 1));
				strType = strType.Substring(0, typeStart);
			}


			// Umwandeln des Typenstrings auf den Typennahmen
			switch (strType)
			{
				case "Int32":
				case "int":
					strType = ("System.Int32");
					break;

				case "Double":
				case "double":
					strType = ("System.Double");
					break;

				case "Float":
				case "float":
				case "Single":
				case "single":
					strType = ("System.Double");
					break;

				case "String":
				case "string":
					strType = ("System.String");
					break;
			}


			return System.Type.GetType(strType, false, true);
		}

		private object ParseElement(string szLine, Type typeElement, CultureInfo ciInfo)
		{
			string szLineTemp = szLine.Trim();

			// String hat Sonderbehandlung - Anführungszeichen entfernen.
			if (typeElement.Equals(typeof(string)))
			{
				if (szLineTemp[0] == '\"')
					szLineTemp = szLineTemp.Substring(1);
				if (szLineTemp[szLineTemp.Length - 1] == '\"')
					szLineTemp = szLineTemp.Substring(0, szLineTemp.Length - 1);

				szLineTemp = szLineTemp.Replace("\\\"", "\"");
				szLineTemp = szLineTemp.Replace("\\\\", "\\");

				return szLineTemp;
			}

			if (typeElement.IsEnum)
				return Enum.Parse(typeElement, szLineTemp);

			try
			{
				return typeElement.InvokeMember("Parse", BindingFlags.InvokeMethod, null, null, new object[] { szLineTemp, ciInfo });
			}
			catch
			{
				// Zweiten Versuch mit dem normalen Format starten.
				System.Diagnostics.Trace.WriteLine("Failed to parse value '" + szLineTemp + "' of type '" + typeElement.ToString() + "' using CultureInfo!");
			}
			try
			{
				return typeElement.InvokeMember("Parse", BindingFlags.InvokeMethod, null, null, new object[] { szLineTemp });
			}
			catch
			{
				// Dritter Versuch Konvertieren für Einzelelemente.
				System.Diagnostics.Trace.WriteLine("Failed to parse value '" + szLineTemp + "' of type '" + typeElement.ToString() + "'!");
			}
			return Convert.ChangeType(szLineTemp, typeElement, ciInfo);
		}


		private object ReadValue(string szLine, ref int iIdx, Type typeElement, int iDimension, CultureInfo ciInfo)
		{
			// Eindeutiges Format für Einzelelement und Feld.
			if (iDimension >= 0)
			{
				ArrayList values = new ArrayList();
				string[] values2 = szLine.Substring(iIdx).Split(' ', '\t');
				foreach (string val in values2)
					values.Add(ParseElement(val, typeElement, ciInfo));

				return values;
			}

			return ParseElement(szLine.Substring(iIdx), typeElement, ciInfo);
		}



		#region Von IFormatter gefordert

		/// <summary>
		/// Speichert das Spektrum im Extended Standard Dateiformat.
		/// </summary>
		/// <param name="serializationStream">Stream, in den das Spektrum gespeichert wird.</param>
		/// <param name="graph">Spetrum, welches gespeichert werden soll.</param>
		public void Serialize(Stream serializationStream, Object graph)
		{
			if (!(graph is ISpectrum))
				throw new InvalidObjectException();

			StreamWriter sw = new StreamWriter(serializationStream, Encoding.ASCII);

			ISpectrum spec = (ISpectrum)graph;

			// Kulturspezifische Informationen festlegen.
			CultureInfo ci = new System.Globalization.CultureInfo("en-US");
			ci.NumberFormat.NumberGroupSeparator = "";
			ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
			ci.DateTimeFormat.ShortTimePattern = "HH:mm";


			// General Spectral Data
			// Standardprefix
			sw.WriteLine("GDBGMNUP");
			sw.WriteLine("1");

			int i = spec.NChannel;

			// Anzahl der Pixel
			sw.WriteLine(i.ToString(ci));
			int k = 0;

			// Spektrum.
			while (i-- > 0)
				sw.WriteLine(spec.Intensity[k++].ToString(ci));

			// Textbeschreibung
			sw.WriteLine(spec.Name);

			sw.WriteLine(spec.Device);
			sw.WriteLine(spec.Device);

			// Datum der Messung
			sw.WriteLine(spec.StartDateAndTime.ToString("d", ci));
			// Startzeit der Messung
			sw.WriteLine(spec.StartDateAndTime.ToString("T", ci));
			// Stopzeit der Messung
			sw.WriteLine(spec.StopDateAndTime.ToString("T", ci));

			// Zentrale Wellenlänge
			sw.WriteLine(spec.CenterWavelength.ToString(ci));

			// Dispersion
			sw.WriteLine(spec.WavelengthLinearDispersion.ToString(ci));

			sw.WriteLine("SCANS " + spec.NumScans.ToString(ci));
			double integrationTime = spec.NumScans * spec.ExposureTime / 1000;
			sw.WriteLine("INT_TIME " + integrationTime.ToString(ci));
			sw.WriteLine("SITE " + spec.Site);
			sw.WriteLine("LONGITUDE " + spec.Longitude.ToString(ci));
			sw.WriteLine("LATITUDE " + spec.Latitude.ToString(ci));


			if (spec.CalibPolynomial != null && spec.CalibPolynomial.Count > 0)
			{
				sw.WriteLine(FormatLine("CalibrationPolynomial", spec.CalibPolynomial, ci));
			}

			if (spec.IsWavelengthValid)
				sw.WriteLine(FormatLine("Wavelength", spec.Wavelength, ci));

			if (spec.NumRows > 1)
			{
				sw.WriteLine("SelectedRowIndex = (Int32)" + spec.SelectedRowIndex.ToString(ci));
				sw.WriteLine("NumRows = (Int32)" + spec.NumRows.ToString(ci));
				for (int j = 0; j < spec.NumRows; j++)
					if (j != spec.SelectedRowIndex)
					{
						sw.WriteLine(FormatLine("Row[" + j.ToString(ci) + "]", spec.Rows[j], ci));
					}
			}

			// Optionalen Eigenschaften schreiben.

			string currentltyFormatted;
			SpectrumProperty specProp;

			foreach (DictionaryEntry entry in spec.Properties)
			{
				specProp = (SpectrumProperty)entry.Value;
				if (specProp.Name != null && specProp.Data != null)
				{
					// Datum und Zeiten bzw. Site nicht doppelt schreiben.
					if (specProp.Name == "Site" || specProp.Name == "StartDate" || specProp.Name == "StartTime" || specProp.Name == "StartDateAndTime" ||
						specProp.Name == "StopDate" || specProp.Name == "StopTime" || specProp.Name == "StopDateAndTime" ||
						specProp.Name == "ObjectKey" || specProp.Name == "CenterWavelength" || specProp.Name == "WavelengthLinearDispersion")
						continue;

					currentltyFormatted = FormatLine(specProp.Name, specProp.Data, ci);
					sw.WriteLine(currentltyFormatted);
				}
			}

			sw.Flush();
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
		/// Deserialisiert ein Datenstrom im Default-Format und gibt eine Spektrum-Instanz zurück.
		/// </summary>
		/// <param name="serializationStream">Datenstrom im Default-Format mit dem Spektrum.</param>
		/// <returns>ISpectrum-Instanz des Spektrums, was im Datenstrom vorhanden war.</returns>
		public object Deserialize(Stream serializationStream)
		{
			StreamReader sr = new StreamReader(serializationStream, Encoding.ASCII);

			// Kulturspezifische Informationen festlegen.
			CultureInfo ci = new System.Globalization.CultureInfo("en-US");
			ci.NumberFormat.NumberGroupSeparator = "";
			ci.DateTimeFormat.LongTimePattern = "HH:mm:ss";
			ci.DateTimeFormat.ShortTimePattern = "HH:mm";

			Spectrum spec = new Spectrum(false);

			// General Spectral Data
			string line = sr.ReadLine(); // Standardprefix
			line = sr.ReadLine();
			line = sr.ReadLine(); // Anzahl Kanäle

			int numChannels = Convert.ToInt32(line, ci);
			spec.NChannel = numChannels;
			ArrayList lstIntens = new ArrayList(); // Zum Speichern der Daten

			while (numChannels-- > 0)
				lstIntens.Add(Convert.ToDouble(sr.ReadLine(), ci));

			spec.Name = sr.ReadLine();			// Pure-Text-Channel-Name
			sr.ReadLine();						// Device/Instrument Name - beliebig
			spec.Device = sr.ReadLine();		// Spektrometer-Instrumentenname
			line = sr.ReadLine();				// Datum der Messung (z.B. 27.06.11)

			// Sonderbehandlung für Deutsche XP-Versionen.
			DateTime dtTemp;
			try
			{
				dtTemp = Convert.ToDateTime(line, ci);
			}
			catch
			{
				CultureInfo ciBup = new CultureInfo("de-DE");
				dtTemp = Convert.ToDateTime(line, ciBup);
			}

			line = sr.ReadLine();
			TimeSpan tsStart;

			try
			{
				tsStart = TimeSpan.Parse(line);
			}
			catch
			{
				// Nicht lesbare Uhrzeit (z.B. 08:17:19,840).
				tsStart = TimeSpan.Zero;
			}
			spec.StartDateAndTime = dtTemp.Add(tsStart);

			line = sr.ReadLine();
			TimeSpan tsStop;

			try
			{
				tsStop = TimeSpan.Parse(line);
			}
			catch
			{
				// Nicht lesbare Uhrzeit (z.B. 08:17:19,840).
				tsStop = TimeSpan.Zero;
			}

			if (tsStop.CompareTo(tsStart) < 0)
				dtTemp = dtTemp.AddDays(1);

			spec.StopDateAndTime = dtTemp.Add(tsStop);

			line = sr.ReadLine(); // Zentrale Wellenlängeübergabe
			double centerWavelength = Convert.ToDouble(line, ci);

			line = sr.ReadLine(); //Dispersion
			double dispersion = Convert.ToDouble(line, ci);

			try
			{
				// Anzahl der Scans holen.
				line = sr.ReadLine();
				line = line.Remove(0, "SCANS".Length + 1);
				spec.NumScans = Convert.ToInt32(line, ci);

				// Integrationszeitzeile holen.
				line = sr.ReadLine();
				line = line.Remove(0, "INT_TIME".Length + 1);
				double integrationTime = Convert.ToDouble(line, ci);
				if (spec.NumScans > 0)	// Division durch 0 verhindern.
					spec.ExposureTime = (integrationTime * 1000) / spec.NumScans;

				// Site herausbefördern.
				line = sr.ReadLine();
				line = line.Remove(0, "SITE".Length + 1);
				spec.Site = line;

				// Längengrad des Spektrums.
				line = sr.ReadLine();
				line = line.Remove(0, "LONGITUDE".Length + 1);
				spec.Longitude = Convert.ToDouble(line, ci);

				// Breitengrad des Spektrums.
				line = sr.ReadLine();
				line = line.Remove(0, "LATITUDE".Length + 1);
				spec.Latitude = Convert.ToDouble(line, ci);
			}
			catch
			{
				// Ignoriere fehlerhafte Zeilen.
			}

			int iSelectedRow = 0;
			object[] rows = new object[] { lstIntens };

			// Extra-Daten lesen.
			while ((line = sr.ReadLine()) != null)
			{
				// Reihenfolge von Namen = Format (Type - Wert) ist wie folgt:
				// Name, dann Gleichheitszeichen, auf diesen dann den Type auslesen
				// Danach Wert-Parsen.
				if (line.Trim().Length == 0)
					continue;
				int iDimension = -1;
				int iIdx = 0;
				string szName = ReadName(line, ref iIdx);
				SkipWhiteSpace(line, ref iIdx);
				if (line[iIdx++] != '=')
					throw new System.FormatException("The property format of " + szName + "is invalid!");
				SkipWhiteSpace(line, ref iIdx);

				Type typeElement = ReadType(line, out iDimension, ref iIdx);
				SkipWhiteSpace(line, ref iIdx);

				object objItem = ReadValue(line, ref iIdx, typeElement, iDimension, ci);

				if (szName == "Wavelength")
				{
					ArrayList lstWav = (ArrayList)objItem;
					spec.Wavelength = new MonitoredArrayDouble(lstWav);
					continue;
				}

				if (szName == "FitLow")
				{
					spec.FitLow = Convert.ToInt32(objItem, ci);
					continue;
				}

				if (szName == "FitHigh")
				{
					spec.FitHigh = Convert.ToInt32(objItem, ci);
					continue;
				}

				if (szName == "SelectedRowIndex")
				{
					iSelectedRow = Convert.ToInt32(objItem);
					continue;
				}

				if (szName == "NumRows")
				{
					int iNumRows = Convert.ToInt32(objItem);
					rows = new object[iNumRows];
					rows[iSelectedRow] = lstIntens; // Manchmal wird Row[0] nicht richtig geschrieben.
					continue;
				}

				if (szName.IndexOf("Row") == 0)
				{
					int iStartIdxTemp = szName.IndexOf("[");
					int iEndIdxTemp = szName.IndexOf("]");
					int iRow = Convert.ToInt32(szName.Substring(iStartIdxTemp + 1, iEndIdxTemp - iStartIdxTemp - 1));
					rows[iRow] = objItem;
					continue;
				}

				if (szName == "IntegrationTime")
				{
					spec.ExposureTime = Convert.ToDouble(objItem, ci);
					continue;
				}

				if (szName == "Elevation")
				{
					spec.ElevationAngle = Convert.ToDouble(objItem, ci);
					continue;
				}

				if (szName == "StartTime" || szName == "EndTime")
					continue;

				if (string.Compare(szName, "filename", true) == 0)
					continue;

				// Sonderfall Temperatur
				if (szName.IndexOf("TempWarm") >= 0)
				{
					spec.TemperatureAmbient = System.Convert.ToDouble(objItem, ci);
					continue;
				}

				// Sonderbehandlung für Eichpolynom, da die MonitoredArrayList die ArrayList nicht derartig verarbeiten kann.
				if (szName == "CalibrationPolynomial")
				{
					ArrayList lst = (ArrayList)objItem;
					spec.CalibPolynomial.Clear();
					for (int i = 0; i < lst.Count; i++)
						((IMonitoredArray)spec.CalibPolynomial).Add(lst[i]);
					continue;
				}

				if (objItem is string)
				{

					string szValNew = Convert.ToString(objItem);

					// Typ des bereits angelegten Datenfeldes auslesen, falls es existiert.
					Type typeElementResult = null;
					if (spec.Properties[szName] != null)
						typeElementResult = spec.Properties[szName].GetType();
					else
					{
						// diese Abfrage ist dafür da, um eindeutiger Zahlen zu konvertieren.
						// Typ ermitteln: entweder Int32 oder Double
						bool bFoundPoint = false;
						int k = 0;
						for (; k < szValNew.Length; k++)
							if (szValNew[k] == '.')
								bFoundPoint = true;
							else if (!char.IsDigit(szValNew[k]))
								break;

						// Falls kompletter String durchlaufen werden konnte ohne Abbruchbedingung, ist der String eindeutig darstellbar.
						if (k == szValNew.Length)
							if (bFoundPoint)
								typeElementResult = Type.GetType("System.Double");
							else
								typeElementResult = Type.GetType("System.Int32");
					}

					// Typen parsen - umwandlung
					try
					{
						if (typeElementResult != null && typeElementResult.FullName != "System.String")
							objItem = ParseElement(szValNew, typeElementResult, ci);
					}
					catch
					{
					}

				}
				// Property einer Spektrum-Instanz zuweisen.
				spec.Properties[szName] = objItem;
			}

			if (!spec.IsWavelengthValid)
			{
				spec.CenterWavelength = centerWavelength;
				spec.WavelengthLinearDispersion = dispersion;
			}

			if (rows.Length > 1)
				spec.NumRows = rows.Length;
			int j2 = 0;

			foreach (ArrayList row in rows)
			{
				spec.Rows[j2++] = new MonitoredArrayDouble(row);
			}
			spec.SelectedRowIndex = iSelectedRow;

			return spec;
		}

		#endregion
	}

}
