// Downloads: byte ranges for the resumable downloads of song videos. A GET with "Range: bytes=N-"
// gets "206 Partial Content" with the file from byte N on, as DownloadManager asks when it resumes
// a download that was cut; other requests get the whole file.
using System;
using System.Text.RegularExpressions;

namespace GameServer
{
    public partial class Server
    {
        private byte[] Range(string head, byte[] body, ref string status)
        {
            Match m = Regex.Match(head, @"\r\nRange:\s*bytes=(\d+)-\r\n", RegexOptions.IgnoreCase);
            long from;
            if (!m.Success || !long.TryParse(m.Groups[1].Value, out from) || from >= body.Length)
            {
                return body;
            }
            Log("http range from byte " + from + " of " + body.Length);
            status = "206 Partial Content";
            return body.AsSpan((int)from).ToArray();
        }
    }
}
