/*
 * An ASCIIFile whose constructor only sets the inherited bSkipSecondColumn flag to true.
 */
using System.Windows.Forms;

namespace DoasCore.IO
{
	public class CrossSectionFile : ASCIIFile
	{
		public CrossSectionFile()
		{
			bSkipSecondColumn= true;
		}
	}
}
