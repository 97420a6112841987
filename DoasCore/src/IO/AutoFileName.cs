/*
 * Builds numbered file paths of the form base path, subfolder, prefix, zero-padded number and
 * suffix, and walks through them to save or open spectra in order. In FileNumber mode the number
 * is the cursor: Open and Save both advance it, and the subfolder groups FilesPerFolder numbers
 * together. In StartDate and Manual modes, opening scans the base path recursively into a sorted
 * list and steps through it with fileCounter, while the file number is read back from the current
 * name. Save clears that list, so later paths are built from the number again. FindFirstIndex and
 * FindLastIndex position the cursor before a run of Open calls.
 */
using System;
using System.Collections;
using DoasCore.Spectra;

namespace DoasCore.IO
{
	public class AutoFileName
	{
        private string szPrefix		= "";
		private string szBasePath	= "";
		private int iFilesPerFolder = 100;

		private string szSuffix = "";
		private int iNumberOfDigits = 5;
		private int iFileNumber = 0;

		private string szLastError = "no errro";

		private DateTime activeDate = DateTime.Now;

		private GroupMode mode = GroupMode.FileNumber;

		/// <summary>
		/// Recursive listing for StartDate and Manual modes; null means not loaded yet, and Open
		/// loads it lazily.
		/// </summary>
		private ArrayList filesToOpen;
		/// <summary>
		/// Index into filesToOpen of the next file Open will read.
		/// </summary>
		private int fileCounter=0;

		/// <summary>
		/// Used as the Manual subfolder only while no file list is loaded.
		/// </summary>
		private string manualSubFolder="";

		public AutoFileName():base()
		{
		}

		public AutoFileName(GroupMode mode):base() {
			Mode = mode;
		}

		public GroupMode Mode {
			set {mode = value;}
			get {return mode;}
		}
		/// <summary>
		/// gets or sets the prefix
		/// </summary>
		public string Prefix 
		{
			set {szPrefix = value;}
			get {return szPrefix;}
		}

		/// <summary>
		/// gets or sets the suffix
		/// </summary>
		public string Suffix
		{
			set {szSuffix = value;}
			get {return szSuffix;}
		}

		/// <summary>
		/// gets or sets the base path; last index should be '\\'
		/// </summary>
		public string BasePath
		{
			set 
			{
				// Appends '\\' unless the path already ends in '\\' or '/', so "C:\\data" becomes
				// "C:\\data\\" and paths can be concatenated directly.
				szBasePath = value;
				// add '\' to path if not already there
				if (szBasePath.Length > 0)
					if ((szBasePath[szBasePath.Length -1] != '\\') && (szBasePath[szBasePath.Length -1] != '/')) 
					szBasePath += '\\';
			}

			get {return szBasePath;}
		}

		/// <summary>
		/// gets or sets the number of digets of the filenumber
		/// </summary>
		public int NumberOfDigits
		{
			set {iNumberOfDigits = value;}
			get {return iNumberOfDigits;}
		}

		/// <summary>
		/// gets or sets the current file number
		/// </summary>
		public int CurrentFileNumber
		{
			set {iFileNumber = value;}
			get {
				switch (mode) {
					case GroupMode.StartDate:
					case GroupMode.Manual:
					  // With a loaded list the number comes from the current file's name rather
					  // than the stored counter.
					  if (filesToOpen!=null && filesToOpen.Count>0)
						 iFileNumber = ExtractFileNumber(CurrentFilePath);
					  break;
					case GroupMode.FileNumber:
					  break;
				}
				return iFileNumber;}
		}
        
		/// <summary>
		/// gets or sets number of files per folders
		/// </summary>
		public int FilesPerFolder
		{
			set {iFilesPerFolder = value;}
			get {return iFilesPerFolder;}
		}

		/// <summary>
		/// returns the a filname given by a certain number using prefix+number+suffix
		/// </summary>
		/// <param name="iFileNumber">file number</param>
		/// <returns>file name</returns>
		private string BuildFileName(int iFileNumber)
		{
			// build file name
			string szPath = szPrefix;

			// The format "d" plus the digit count zero-pads, so 42 with 5 digits gives "00042";
			// larger numbers simply take more digits.
			szPath += iFileNumber.ToString("d"+iNumberOfDigits.ToString());
			szPath += szSuffix;

			return szPath;
		}

		/// <summary>
		/// gets or sets the current subfolder in auto mode
		/// </summary>
		public string CurrentSubFolder 
		{
			get {
				switch (mode) {
					case GroupMode.StartDate:
					  return activeDate.ToString("yyyyMMdd")+"\\";
					case GroupMode.Manual:
					  if (filesToOpen!=null && filesToOpen.Count>0) {
						  // Takes the current file's path relative to BasePath and keeps it up to
						  // and including the last separator.
						  string filename = CurrentFilePath.Substring(BasePath.Length);
						  int index = filename.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
						  if (index > 0)
							  filename = filename.Substring(0,index+1);

						  return filename;
					  }
					return manualSubFolder;

				case GroupMode.FileNumber:
					if (FilesPerFolder > 0) {
						int number =CurrentFileNumber;
						// Rounds down to the first number of the group: with FilesPerFolder 100,
						// 1234 becomes 1200, and with prefix "S" and suffix ".spe" the folder is
						// "S01200\\".
						number -= number % FilesPerFolder;
						return System.IO.Path.GetFileNameWithoutExtension(BuildFileName(number))+"\\";
					}
					break;
				}
				return "";
			}
			set {
				manualSubFolder = value;
				if (!manualSubFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
					// add '\' to path if not already there
					manualSubFolder+=System.IO.Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// gets the current full file name opened by open or saved with save
		/// </summary>
		public string CurrentFilePath
		{
			get {
				switch (mode) {
					case GroupMode.StartDate:
					case GroupMode.Manual:
					  if (filesToOpen!=null && filesToOpen.Count>0)
						return (String) filesToOpen[System.Math.Min(fileCounter, filesToOpen.Count-1)];
					  break;
				}
				return BasePath+CurrentSubFolder+BuildFileName(iFileNumber);
			}
		}

		/// <summary>
		/// gets the error text of the last error happend with open or save
		/// </summary>
		public string LastErrorText
		{
			get {return szLastError;}
		}

		/// <summary>
		/// writes the actual file to auto path
		/// </summary>
		/// <param name="specSave">spectrum to be saved</param>
		public void Save(ISpectrum specSave)
		{	
			// Drops any loaded listing, so the path below is built from the file number, and the
			// date drives the StartDate subfolder.
			filesToOpen = null;
			activeDate = specSave.StartDateAndTime.Date;
			
			szLastError = "no error";

			// The trailing separator is trimmed before the folder is checked and created.
			string szSubPath = BasePath + CurrentSubFolder;

			// remove trailing '\'
			if (szSubPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				szSubPath = szSubPath.Substring(0, szSubPath.Length-1);
			
			// create sub folder
			if (szSubPath.Length>0)
			if (!System.IO.Directory.Exists(szSubPath))
			{
				try {
					System.IO.Directory.CreateDirectory(szSubPath);
				}	catch (Exception e) {
						szLastError = e.Message;
						// Records the message for LastErrorText, then rethrows to the caller.
						throw;
				}
			}
			
			// save file
			specSave.SaveAs(CurrentFilePath);
			
			// increase file number counter for next time
			CurrentFileNumber++;
		}

		/// <summary>
		/// open spectrum from auto path
		/// </summary>
		/// <param name="specOpen">spectrum to be filled</param>
		public bool Open( ISpectrum specOpen)
		{
			switch (mode) {
				case GroupMode.StartDate:
				case GroupMode.Manual:
				  if (filesToOpen == null)
					  RefreshFileList();
				  // Past the end of the list there is nothing more to open.
				  if (fileCounter>=filesToOpen.Count)
					  return false;
				  break;
				case GroupMode.FileNumber:
				  if (!System.IO.File.Exists(CurrentFilePath))
					return false;
				  break;
			}

			szLastError = "no error";

			try {
				specOpen.Open(CurrentFilePath);
				// The cursor advances only after a successful read, so a failed Open retries the
				// same file.
				activeDate = specOpen.StartDateAndTime;
				switch (mode) {
					case GroupMode.StartDate:
					case GroupMode.Manual:
					  fileCounter++;
					  break;
					case GroupMode.FileNumber:
					  CurrentFileNumber++;					
					  break;
				}
			} catch(System.IO.FileNotFoundException e) {
					szLastError = e.Message;
					return false;
			} catch (Exception e) {
					szLastError = e.Message;
					throw;
			}
			return true;
		}
		
		/// <summary>
		/// Works like Open(ISpectrum), but SpectrumFile builds the spectrum, and null stands for
		/// end of list or missing file.
		/// </summary>
		public Spectra.ISpectrum Open() {
			switch (mode) {
				case GroupMode.StartDate:
				case GroupMode.Manual:
					if (filesToOpen == null)
						RefreshFileList();
					if (fileCounter>=filesToOpen.Count)
						return null;
					break;
				case GroupMode.FileNumber:
					if (!System.IO.File.Exists(CurrentFilePath))
						return null;
					break;
			}

			szLastError = "no error";

			try {
				SpectrumFile file = new SpectrumFile();
				ISpectrum specOpen = file.Open(CurrentFilePath);

				activeDate = specOpen.StartDateAndTime;
				switch (mode) {
					case GroupMode.StartDate:
					case GroupMode.Manual:
						fileCounter++;
						break;
					case GroupMode.FileNumber:
						CurrentFileNumber++;					
						break;
				}
				return specOpen;
			} catch(System.IO.FileNotFoundException e) {
					szLastError = e.Message;
					return null;
			} catch (Exception e) {
					szLastError = e.Message;
					throw;
			}
		}
		
		public int FindFirstIndex()
		{
			switch (mode) {
				case GroupMode.StartDate:
				case GroupMode.Manual:
					RefreshFileList();
					fileCounter=0;
					// With an empty list the stored number becomes -1, which is then returned.
					if (filesToOpen.Count<=0)
						CurrentFileNumber=-1;
					break;
				case GroupMode.FileNumber:
					// Binary search for the smallest existing number at or below the last one,
					// assuming the existing numbers form one unbroken run; for files 3 to 7 it
					// probes 3, 1, 2, 2 and settles on 3.
					int fMinNum=0;
					int fMaxNum=FindLastIndex();
					while (fMaxNum-fMinNum>0)
					{
						int fTempNum=fMinNum+(fMaxNum-fMinNum)/2;
						CurrentFileNumber=fTempNum;

						if (!System.IO.File.Exists(CurrentFilePath))
						{
							 if (fMinNum==fTempNum) fMinNum=fTempNum+1;
							 else fMinNum=fTempNum;
						}
						else
						{
							if (fMaxNum==fTempNum) fMaxNum=fTempNum-1;
							else fMaxNum=fTempNum;
						}
					}
					// Leaves the cursor on the first file so the next Open reads it; if even that
					// file is missing, -1 is returned but the cursor stays put.
					CurrentFileNumber=fMaxNum;
					if (!System.IO.File.Exists(CurrentFilePath))
						return -1;
					break;
				default:
					return -1;
			}
			return CurrentFileNumber;
		}
		
		public int FindLastIndex()
		{
			switch (mode) {
				case GroupMode.StartDate:
				case GroupMode.Manual:
					RefreshFileList();
					fileCounter=filesToOpen.Count-1;
					if (filesToOpen.Count<=0)
						CurrentFileNumber=0;
					break;
				case GroupMode.FileNumber:
					int fMinNum=0;
					// Binary search over the whole non-negative int range for the largest existing
					// number, costing about 31 existence checks; the midpoint form avoids
					// overflow.
					int fMaxNum=Int32.MaxValue;
					while (fMaxNum-fMinNum>0)
					{
						int fTempNum=fMinNum+(fMaxNum-fMinNum)/2;
						CurrentFileNumber=fTempNum;
						if (!System.IO.File.Exists(CurrentFilePath))
						{
							// A missing number means the last file lies below this probe.
							if (fMaxNum==fTempNum) fMaxNum=fTempNum-1;
							else fMaxNum=fTempNum;
						}
						else
						{
							if (fMinNum==fTempNum) fMinNum=fTempNum+1;
							else fMinNum=fTempNum;
						}
					}
					// For files 0 to 4 the search ends at 5, so the check below steps back to 4;
					// with no files at all it ends at 0.
					CurrentFileNumber=fMaxNum;
					// the search can end one past the last existing file
					if (fMaxNum>0 && !System.IO.File.Exists(CurrentFilePath))
						CurrentFileNumber=fMaxNum-1;
					break;
				default:
					return 0;
			}
			return CurrentFileNumber;
		}

		private ArrayList GetFilesRecursive(string path, string filter)
		{
			ArrayList result = new ArrayList();
			// add all files in this folder
			string[] files;
			if (filter!=null)
				files = System.IO.Directory.GetFiles(path, filter);
			else
				files=System.IO.Directory.GetFiles(path);
			for (int i=0; files!=null && i<files.Length; i++)
				result.Add(files[i]);
			// Files of this folder come first, then each subfolder's files, and the result is
			// sorted again at every level.
			string[] dirs =System.IO.Directory.GetDirectories(path); 
			for (int i=0; dirs!=null && i<dirs.Length; i++)
				result.AddRange(GetFilesRecursive(dirs[i],filter));
			result.Sort();
			return result;
		}
		
		private void RefreshFileList()
		{
			// For prefix "S", 5 digits and suffix ".spe" the pattern is "S?????.spe".
			string filter = Prefix;
			for (int i=0; i<NumberOfDigits; i++)
				filter+= '?';
			filter+=Suffix;
			filesToOpen = GetFilesRecursive(BasePath,filter);
			fileCounter=0;
		}		

		private int ExtractFileNumber(string fileName) {
			// Reads the digits that follow the prefix, so "S01234.spe" gives 1234; Convert.ToInt32
			// throws if they are not numeric.
			string filebody = System.IO.Path.GetFileName(fileName).Substring(Prefix.Length,NumberOfDigits);
			int number = Convert.ToInt32(filebody);
			return number;
		}

		public object Clone() {
			AutoFileName afn = new AutoFileName();
			afn.BasePath = BasePath;
			afn.CurrentFileNumber = this.CurrentFileNumber;
			afn.FilesPerFolder = FilesPerFolder;
			afn.NumberOfDigits = NumberOfDigits;
			afn.Prefix = Prefix;
			afn.Suffix = Suffix;
			afn.activeDate = activeDate;
			afn.fileCounter = fileCounter;
			// The copy shares the same list instance, not a copy of it, while the cursor index is
			// copied by value.
			afn.filesToOpen = filesToOpen;
			afn.manualSubFolder = manualSubFolder;
			afn.mode = mode;
			return afn;
		}

	}
}
