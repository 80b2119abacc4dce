/*
 * Plain holders for command-line parsing: the parsed result of one switch, a command's id string
 * with its post-string mode, and a character set with an empty-allowed flag.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
	public class SwitchResult
	{
		public bool ThereIs;
		public bool WithMinus;
		public ArrayList PostStrings = new ArrayList();
		public int PostCharIndex;
		public SwitchResult()
		{
			ThereIs = false;
		}
	}

	public class CommandForm
	{
		public string IDString = "";
		public bool PostStringMode;
		public CommandForm(string idString, bool postStringMode)
		{
			IDString = idString;
			PostStringMode = postStringMode;
		}
	}

	internal class CommandSubCharsSet
	{
		public string Chars = "";
		public bool EmptyAllowed = false;
	}
}
