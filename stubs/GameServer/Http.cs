// The stand-in's file server: plain HTTP/1.1 GET (and HEAD) on 127.0.0.1, one request per
// connection, serving the files under FilesFolder (asset bundles, song videos, notices). A path
// that names a folder is served as a zip of the files under it, which is how an asset bundle is
// kept there: files/bundles/<bundle name>/... (the manifest bundle is files/bundles/bundles/ with
// its AssetBundleManifest.json). Byte ranges: Range() in Downloads.cs.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public partial class Server
    {
        private int StartHttp(int port)
        {
            return Accept(port, client => ThreadPool.QueueUserWorkItem(_ => ServeHttp(client)));
        }

        private void ServeHttp(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder head = new StringBuilder();
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        head.Append((char)b);
                        if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n") break;
                    }
                    string[] line = head.ToString().Split('\r')[0].Split(' ');
                    string path = line.Length > 1 ? Uri.UnescapeDataString(line[1].Split('?')[0]).TrimStart('/') : "";
                    string root = Path.GetFullPath(FilesFolder);
                    string file = Path.GetFullPath(Path.Combine(root, path));
                    byte[] body = null;
                    if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                    }
                    else if (file.StartsWith(root + Path.DirectorySeparatorChar) && Directory.Exists(file))
                    {
                        body = Zip(file);
                    }
                    Log("http " + line[0] + " /" + path + (body == null ? " 404" : " 200"));
                    string status = body == null ? "404 Not Found" : "200 OK";
                    if (body == null) body = Encoding.UTF8.GetBytes("not found");
                    else if (line[0] == "GET") body = Range(head.ToString(), body, ref status);
                    string header = "HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length
                        + "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n";
                    byte[] h = Encoding.ASCII.GetBytes(header);
                    stream.Write(h, 0, h.Length);
                    if (line[0] != "HEAD") stream.Write(body, 0, body.Length);
                }
                catch (Exception e)
                {
                    Log("http: " + e.Message);
                }
            }
        }

        private static byte[] Zip(string folder)
        {
            MemoryStream bytes = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
            {
                foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    ZipArchiveEntry e = zip.CreateEntry(Path.GetRelativePath(folder, f).Replace('\\', '/'));
                    e.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream w = e.Open())
                    {
                        byte[] data = File.ReadAllBytes(f);
                        w.Write(data, 0, data.Length);
                    }
                }
            }
            return bytes.ToArray();
        }
    }
}
