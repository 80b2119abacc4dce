// Stand-in for the StringLib string-formatting helper: NamedFormat replaces each {name} or
// {name:format} placeholder of a text with what the caller's evaluator returns for (name, source,
// format); format is empty when absent. "{{" and "}}" give literal braces, as in String.Format; an
// unclosed "{" is kept as text.
using System;
using System.Text;

namespace StringLib
{
    public static class StringFormat
    {
        public static string NamedFormat(string format, object source, Func<string, object, string, string> evaluator)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }
            StringBuilder sb = new StringBuilder(format.Length);
            int i = 0;
            while (i < format.Length)
            {
                char c = format[i];
                if (c == '{')
                {
                    if (i + 1 < format.Length && format[i + 1] == '{')
                    {
                        sb.Append('{');
                        i += 2;
                        continue;
                    }
                    int close = format.IndexOf('}', i + 1);
                    if (close < 0)
                    {
                        sb.Append(format, i, format.Length - i);
                        break;
                    }
                    string inner = format.Substring(i + 1, close - i - 1);
                    int colon = inner.IndexOf(':');
                    string expression = colon < 0 ? inner : inner.Substring(0, colon);
                    string itemFormat = colon < 0 ? string.Empty : inner.Substring(colon + 1);
                    sb.Append(evaluator(expression, source, itemFormat));
                    i = close + 1;
                }
                else if (c == '}')
                {
                    sb.Append('}');
                    i += (i + 1 < format.Length && format[i + 1] == '}') ? 2 : 1;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }
    }
}
