// Stand-in for LORVAVEX's update server: a small HTTP server on 127.0.0.1 (TcpListener, so it needs no URL
// reservation). POST /version answers the update check with the newest version it is given (plain text);
// GET /patch/<version> serves the given patch file as an attachment with its file name and Content-Length.
// Usage: UpdateServer <newest version> <patch file> [port]   (port 8731 by default, as in LORVAVEX's Resources.resx)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: UpdateServer <newest version> <patch file> [port]");
                return 2;
            }

            string newestVersion = args[0];
            string patchPath = Path.GetFullPath(args[1]);
            int port = args.Length > 2 ? int.Parse(args[2]) : 8731;

            if (!File.Exists(patchPath))
            {
                Console.Error.WriteLine("Patch file not found: " + patchPath);
                return 2;
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Update server on http://127.0.0.1:" + port + "/ (version " + newestVersion + ", patch " + patchPath + ")");

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream(), newestVersion, patchPath);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e.Message);
                    }
                }
            }
        }

        private static void Serve(NetworkStream stream, string newestVersion, string patchPath)
        {
            string requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine)) return;

            int contentLength = 0;
            string header;
            while (!string.IsNullOrEmpty(header = ReadLine(stream)))
            {
                if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    contentLength = int.Parse(header.Substring("Content-Length:".Length).Trim());
            }

            // The check posts the system specs; they are read and dropped.
            var body = new byte[contentLength];
            for (int read = 0; read < contentLength;)
            {
                int n = stream.Read(body, read, contentLength - read);
                if (n == 0) break;
                read += n;
            }

            string[] parts = requestLine.Split(' ');
            string method = parts[0];
            string path = parts.Length > 1 ? parts[1] : "/";
            Console.WriteLine(method + " " + path);

            if (method == "POST" && path == "/version")
            {
                Respond(stream, "200 OK", "Content-Type: text/plain", Encoding.ASCII.GetBytes(newestVersion));
            }
            else if (method == "GET" && path.StartsWith("/patch/"))
            {
                Respond(stream, "200 OK",
                        "Content-Type: application/octet-stream\r\nContent-Disposition: attachment; filename=" + Path.GetFileName(patchPath),
                        File.ReadAllBytes(patchPath));
            }
            else
            {
                Respond(stream, "404 Not Found", "Content-Type: text/plain", Encoding.ASCII.GetBytes("Not found"));
            }
        }

        private static void Respond(NetworkStream stream, string status, string headers, byte[] body)
        {
            string head = "HTTP/1.1 " + status + "\r\n" + headers + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        private static string ReadLine(NetworkStream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
            {
                if (b != '\r') line.Append((char)b);
            }
            return b == -1 && line.Length == 0 ? null : line.ToString();
        }
    }
}
