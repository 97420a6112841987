namespace DoasCore.IO
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Runtime.Serialization.Formatters.Binary;
	using ICSharpCode.SharpZipLib.Zip;
	using Spectra;
	using Utils;

	/// <summary>Reads and writes spectrum files with automatic detection of
	/// the file type.</summary>
	public class SpectrumFile : ISpectrumFile
	{
		public delegate void SpectrumFormatterFound(SpectrumFile sfSender,
			IFormatter formatterStream);

		public event SpectrumFormatterFound SpectrumFormatterFoundEvent;

		/// <summary>Default file name extension for compressed files.</summary>
		public const string COMPRESSION_EXT = ".zip";

		/// <summary>Stores the error string of the last operation.</summary>
		protected string szErrorText = "";

		/// <summary>Instantiates a SpectrumFile object.</summary>
		public SpectrumFile() {}
		
		/// <summary>Saves the spectrum to the specified file.</summary>
		/// <param name="specData">The spectrum to save.</param>
		/// <param name="szFileName">The name of the file to save it to.
		/// The name should end with the extension of this document type.
		/// </param>
		public void SaveAs(DoasCore.Spectra.ISpectrum specData,
			string szFileName)
		{
			szErrorText = "No error.";
			bool bCompress = false;

			// Check for compression
			if (szFileName.ToLower().EndsWith(COMPRESSION_EXT))
			{
				// The formatter is chosen by the inner extension, e.g. "a.spc.zip" becomes
				// "a.spc", and the ".zip" is added back when creating the file.
				szFileName = szFileName.Substring(0,szFileName.Length -
					COMPRESSION_EXT.Length);
				bCompress = true;
			}
						
			// Construct formatter according to given file ext.
			IFormatter formatter = FindFileTypeFormatter(szFileName);
			if(formatter == null)
			{
				// Try to use COM interface of WinDoasIO
				try
				{
					Type tFileIO = 
						Type.GetTypeFromProgID("WinDoasIO.FileIO");
					object objInst = Activator.CreateInstance(tFileIO);
					object[] Args = new object[2];
					Args[0] = szFileName;
					Args[1] = specData;

					if(! Convert.ToBoolean(tFileIO.InvokeMember(
						"SaveAs",BindingFlags.InvokeMethod,null,
						objInst,Args)))
					{
						szErrorText = "Failed to save file through " +
							"COM legacy support class.";
						throw new IOException("Failed to save file through " +
							"COM legacy support class.");
					}
				}
				catch (NotImplementedException)
				{
					szErrorText = "No suitable file filter found and access " +
						"to legacy COM module.";
					throw new IOException(szErrorText);
				}
			}
			else
			{
				if(SpectrumFormatterFoundEvent != null)
				{
					SpectrumFormatterFoundEvent(this,formatter);
				}
				specData.FileName = szFileName;
				if (bCompress)
				{
					specData.FileName += COMPRESSION_EXT;
				}

				// Add compression support
				Stream sm = null;
				FileStream fs = null;
				try
				{
					fs = new FileStream(
						(bCompress) ? szFileName+COMPRESSION_EXT : szFileName,
						FileMode.Create);
					if (bCompress)
					{
						// Add compression support
						ZipOutputStream zs = new ZipOutputStream(fs);
						zs.SetLevel(9); // Maximum compression
				
						// Create a file entry
						ZipEntry ze = new ZipEntry(
							Path.GetFileName(szFileName));
						ze.DateTime = DateTime.Now; // Set timestamp
						zs.PutNextEntry(ze); // Add file entry

						// Change source of serialized data
						sm = zs;
					}
					else
					{
						sm = fs;
					}
					formatter.Serialize(sm,specData);
				}
				catch (Exception E)
				{
					szErrorText = E.Message;
					throw;
				}
				finally
				{
					// Closing the zip stream writes the archive's closing data, so it has to
					// happen before the underlying file stream is closed.
					if(sm != null) sm.Close();
					if(fs != null) fs.Close();
				}
				// This is reached only after successful serialization. The COM branch leaves
				// Modified unchanged.
				specData.Modified = false; // File and data are no longer 
										   // different
			}
		}

		/// <summary>Loads spectrum from specified file.</summary>
		/// <param name="szFileName">The name of the file to load from.</param>
		/// <returns>Returns the loaded spectrum.</returns>
		public DoasCore.Spectra.ISpectrum Open(string szFileName)
		{
			szErrorText = "No error.";
			Stream sm = null;
			FileStream fs = null;
			string szPath = Path.GetDirectoryName(szFileName);
			DoasCore.Spectra.ISpectrum dsLoadSpec = null;
			try
			{
				// Create the requested file 
				fs = new FileStream(szFileName,
					FileMode.Open, FileAccess.Read, FileShare.Read);

				// Compression support
				bool bCompression = false;
				if (szFileName.ToLower().EndsWith(COMPRESSION_EXT)) 
				{
					bCompression = true;
					ZipInputStream zs = new ZipInputStream(fs);
					ZipEntry ze = zs.GetNextEntry( );
					// Change filename due to extract the referenced one
					szFileName = ze.Name;
					sm = zs;
				}
				else
				{
					sm = fs;
				}

				// Get the correct file formatter and deserialize
				IFormatter formatter = FindFileTypeFormatter(szFileName);
				if(formatter == null)
				{
					// The COM module reads by file name, so it cannot take the decompressed
					// stream.
					if(bCompression)
					{
						throw new IOException("Compression not supported " +
							"for the given file type.");
					}

					// Try to use COM interface of WinDoasIO
					if(sm != null) sm.Close();
					if(fs != null) fs.Close();
					sm = null;
					fs = null;
					try
					{
						Type tFileIO = 
							Type.GetTypeFromProgID("WinDoasIO.FileIO");
						object objInst = Activator.CreateInstance(tFileIO);
						object[] Args = new object[2];
						Args[0] = szFileName;
						DoasCore.Spectra.ISpectrum dsLoadSpecCur =
							new DoasCore.Spectra.Spectrum(false); // Don't add to SpectraCollection
						Args[1] = dsLoadSpecCur;
						if(! Convert.ToBoolean(tFileIO.InvokeMember(
							"Load",BindingFlags.InvokeMethod,null,
							objInst,Args)))
						{
							szErrorText = "Failed to open file through " +
								"COM legacy support class.";
							throw new IOException("Failed to open file through " +
								"COM legacy support class.");
						}
						return dsLoadSpecCur;
					}
					catch (NotImplementedException)
					{
						szErrorText = "No suitable file filter found " +
							"and access to legacy COM module.";
						throw new IOException("No suitable file filter found " +
							"and access to legacy COM module.");
					}
				}
				// Subscribers see the formatter before deserialization. A Binder they set is
				// replaced on the next line.
				if(SpectrumFormatterFoundEvent != null)
				{
					SpectrumFormatterFoundEvent(this,formatter);
				}

				// Version independent serialization
				formatter.Binder = new VersionIndependentBinder();
				
				dsLoadSpec = (DoasCore.Spectra.ISpectrum)
					formatter.Deserialize(sm);
				if(dsLoadSpec != null)
				{
					if(bCompression)
					{
						dsLoadSpec.FileName = szPath + @"\" + szFileName + 
							COMPRESSION_EXT;
					}
					else
					{
						dsLoadSpec.FileName = szFileName; // Mind the renaming
														// in the case 
														// of compression
					}
					dsLoadSpec.Modified = false; // Set data and file 
												// to equal state
				}
			}
			catch (Exception E)
			{
				szErrorText = E.Message;
				throw;
			}
			finally
			{
				if(sm != null) sm.Close();
				if(fs != null) fs.Close();
			}
			return dsLoadSpec;
		}

		/// <summary>Returns the error text of the last operation.</summary>
		/// <returns>Returns the error text of the last operation.</returns>
		public string ErrorText
		{
			get { return szErrorText; }
		}

		/// <summary>Gets the filter string which can be used to have all
		/// supported file types in the filter.</summary>
		/// <returns>Returns the filter string.</returns>
		public static string Filter
		{
			get
			{
				IConfiguration config = ConfigurationFactory.CreateConfiguration(
					ConfigurationBase.LocalMachine,typeof(SpectrumFile).Assembly);
				config.Section = "FileTypes";
				string szFilter = "";
				string [] szFilterOrder = config.GetStringArray("PriorityOrder",
					null);
				// Without a PriorityOrder list the filter is empty. Otherwise the sections'
				// filters are joined with '|' in that order.
				if (szFilterOrder == null ||
					szFilterOrder.Length == 0)
				{
					return szFilter;
				}
				foreach(string filter in szFilterOrder)
				{
					config.Section = "FileTypes\\" + filter;
					string szCurrent = config.GetString("Filter","");
					if (szFilter.Length > 0)
					{
						szFilter += "|";
					}
					szFilter += szCurrent;
				}
				return szFilter;
			}
		}

		/// <summary>Returns the correct formatter for the particular file type.
		/// </summary>
		/// <param name="szFileName">The file name.</param>
		/// <returns>Returns the IFormatter.</returns>
		protected IFormatter FindFileTypeFormatter(string szFileName)
		{
			// Select the correct stream decoding based on file extension...
			IConfiguration config = ConfigurationFactory.CreateConfiguration(
				ConfigurationBase.LocalMachine,typeof(SpectrumFile).Assembly);
			config.Section = "FileTypes";
			// The extension keeps its dot, e.g. ".spc". A pattern "*.spc" therefore works because
			// '*' skips to the first '.', at position 0.
			string szFile = Path.GetExtension(szFileName);

			// Retain compatibility with extensions in any case
			szFile = szFile.ToLower();
			
			string [] szFilterOrder = config.GetStringArray("PriorityOrder",
				null);
			if (szFilterOrder == null ||
				szFilterOrder.Length == 0)
			{
				return null;
			}
			foreach(string filter in szFilterOrder)
			{
				config.Section = "FileTypes\\" + filter;
				string szCurrent = config.GetString("Filter",null);
				if (szCurrent != null && szCurrent.Length > 0)
				{
					// Extract single filters
					string [] szFilters = szCurrent.Split(new char[] {'|'});
					// The Filter value must have the form "Description|pattern;pattern". Only the
					// part after the first '|' is used as patterns.
					string [] szPattern = szFilters[1].Split(new char[] {';'});

					// Match each filter pattern against the file name
					foreach(string szSinglePattern in szPattern)
					{
						string szPat = szSinglePattern;
						bool bMatch = true;
						int iCurFilePos = 0;
						for(int iCurPattPos = 0;
							iCurPattPos < szPat.Length;
							iCurPattPos++)
						{
							switch(szPat[iCurPattPos])
							{
								case '*':
								{
									// Wildcard at the end matches the rest
									if (iCurPattPos+1 >= szPat.Length)
									{
										iCurFilePos = szFile.Length;
									}
									else
									{
										// Jump to the next matching character
										char cNextMatch = szPat[iCurPattPos+1];
										// There is no backtracking. '*' stops at the first
										// occurrence of the following pattern character and leaves
										// it for the next step to match.
										while (iCurFilePos < szFile.Length &&
											szFile[iCurFilePos] != cNextMatch)
										{
											iCurFilePos++;
										}
									}
									break;
								}
								case '?':
								{
									if (iCurFilePos >= szFile.Length)
									{
										bMatch = false;
									}
									else
									{
										// Not accepting dots, minus and so on
										if (!Char.IsLetterOrDigit(
											szFile[iCurFilePos]))
										{
											bMatch = false;
										}
										iCurFilePos++;
									}
									break;
								}
								default:
								{
									if (iCurFilePos >= szFile.Length)
									{
										// Running past the end of the extension is allowed only
										// for a '.' in the pattern. This lets "*." match a file
										// with no extension: "" against "*." ends at position 0,
										// which passes.
										if (szPat[iCurPattPos] != '.')
										{
											bMatch = false;
										}
									}
									else
									{
										if (szPat[iCurPattPos] != 
											szFile[iCurFilePos])
										{
											bMatch = false;
										}
										iCurFilePos++;
									}
									break;
								}
							}
							if (!bMatch) break; // One mismatch is enough
						}
						// A match may leave one trailing character of the extension unconsumed.
						// For ".spc", pattern "*.sp" stops at position 3, and 3 < 3 is false, so
						// it still matches.
						if (bMatch && 
							iCurFilePos < (szFile.Length-1)) bMatch = false;
						if (bMatch)
						{
							string szTypeName = config.GetString("Type",null);
							// The first matching section decides the result. A match without a
							// Type stops the search and returns null, so the caller falls back to
							// the COM module.
							if(String.IsNullOrEmpty(szTypeName))
							{
								return null;
							}
							else
							{
								// Type must name a type by full name in this assembly that
								// implements IFormatter.
								return (IFormatter)
									AppDomain.CurrentDomain.
									CreateInstanceAndUnwrap(
									typeof(SpectrumFile).Assembly.FullName,
									szTypeName);
							}
							
						}
					}
				}
			}
			// This is set only when no pattern matched. A missing PriorityOrder returns null
			// without touching the error text.
			szErrorText = "No file handler found!";
			return null;
		}
	}
}
