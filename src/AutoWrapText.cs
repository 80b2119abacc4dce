/*
 * Wraps any string assigned to text into lines. Each line is cut at the length BasicFunc reports,
 * then moved back to a point where CanWrap allows a break; if no such point exists, the string is
 * kept as given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AutoWrapText : Text 
{
	private enum CHAR_TYPE {
		LETTER,
		DIGIT,
		PUNCTUATION,
		OTHER,
	}

	public override string text {
		get {
			return base.text;
		}
		set {
			base.text = PolishText (value);
		}
	}

	private string PolishText(string str)
	{
		string tmp_result = str;
		string result = string.Empty;

		while (str.Length > 0) {
			int sub_len = BasicFunc.GetMaxSubStringLengthInText (this, str, string.Empty);

			if (sub_len == 0) {
				return tmp_result;
			}

			// When the rest of the text is longer than the cut, step back to an allowed break. For
			// "ab12" cut at 3, '1'/'2' are both digits, so the cut backs up to 2, between 'b' and
			// '1'.
			if (sub_len < str.Length) {
				for (; sub_len > 0; --sub_len) {
					if (CanWrap (str [sub_len - 1], str [sub_len])) {
						break;
					}
				}
				// can't cut the text reasonable
				if (sub_len == 0) {
					return tmp_result;
				}
			}

			if (result != string.Empty) {
				result += "\n";
			}

			result += str.Substring (0, sub_len);
			str = str.Substring (sub_len);
		}

		return result;
	}


	/// <summary>
	/// Never break before punctuation; always break next to an OTHER character; otherwise break
	/// only where the two types differ.
	/// </summary>
	private bool CanWrap(char pre, char nxt)
	{
		CHAR_TYPE pre_type = GetType (pre);
		CHAR_TYPE nxt_type = GetType (nxt);

		if (nxt_type == CHAR_TYPE.PUNCTUATION) {
			return false;
		}
		else  if (nxt_type == CHAR_TYPE.OTHER || pre_type == CHAR_TYPE.OTHER) {
			return true;
		}

		return pre_type != nxt_type;
	}

	private CHAR_TYPE GetType(char c)
	{
		if (BasicFunc.IsEnglishLetter (c))
			return CHAR_TYPE.LETTER;
		else if (Char.IsDigit (c)) 
			return CHAR_TYPE.DIGIT;
		else if (Char.IsPunctuation(c))
			return CHAR_TYPE.PUNCTUATION;
		return CHAR_TYPE.OTHER;
	}
}
