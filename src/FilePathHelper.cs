// FilePathHelper: tidies a file path or URL: backslashes become '/', and runs of separators
// become one, but a scheme's "//" ("file://", "http://", "jar:file://") is kept. With asUrl (the
// default) a local path without a scheme gets "file://" in front, as WWW and the video player
// take URLs; without it the path stays a plain file path.
using System.Text;

public static class FilePathHelper
{
    private const string SCHEME_SEPARATOR = "://";

    public static string FormatPath(string path, bool asUrl = true)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }

        string scheme = string.Empty;
        string rest = path;
        int schemeEnd = path.IndexOf(SCHEME_SEPARATOR);
        if (schemeEnd > 0)
        {
            scheme = path.Substring(0, schemeEnd + SCHEME_SEPARATOR.Length);
            rest = path.Substring(schemeEnd + SCHEME_SEPARATOR.Length);
        }

        StringBuilder formatted = new StringBuilder(rest.Length);
        for (int i = 0; i < rest.Length; ++i)
        {
            char c = rest[i];
            if (c == '\\')
            {
                c = '/';
            }
            if (c == '/' && formatted.Length > 0 && formatted[formatted.Length - 1] == '/')
            {
                continue;
            }
            formatted.Append(c);
        }

        if (scheme.Length == 0 && asUrl)
        {
            // "file:///C:/x" on Windows, "file:///home/x" elsewhere.
            scheme = formatted.Length > 0 && formatted[0] == '/' ? "file://" : "file:///";
        }
        return scheme + formatted.ToString();
    }
}
