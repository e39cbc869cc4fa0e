// Stand-in for the mail server: SMTP on 127.0.0.1:2525 that accepts any mail and writes each
// message to <folder>/<timestamp>_<n>.eml (envelope in X-Envelope-From/X-Envelope-To, then the raw DATA).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Smtp
{
    static class Program
    {
        static string carpeta;
        static int numero;

        static void Main(string[] args)
        {
            carpeta = args.Length > 0 ? args[0] : "mail";
            Directory.CreateDirectory(carpeta);
            var listener = new TcpListener(IPAddress.Loopback, 2525);
            listener.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => { using (client) try { Sesion(client.GetStream()); } catch (IOException) { } }) { IsBackground = true }.Start();
            }
        }

        static void Sesion(Stream s)
        {
            var r = new StreamReader(s, Encoding.Latin1);
            var w = new StreamWriter(s, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
            string from = "";
            var to = new List<string>();
            w.WriteLine("220 127.0.0.1 SMTP");
            string line;
            while ((line = r.ReadLine()) != null)
            {
                string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                string arg = line.Length > 5 ? line.Substring(5).Trim() : "";
                switch (cmd)
                {
                    case "EHLO":
                        w.WriteLine("250-127.0.0.1");
                        w.WriteLine("250-AUTH LOGIN PLAIN");
                        w.WriteLine("250 8BITMIME");
                        break;
                    case "HELO": w.WriteLine("250 127.0.0.1"); break;
                    case "AUTH":
                        var partes = arg.Split(' ');
                        if (partes[0].ToUpperInvariant() == "LOGIN")
                        {
                            if (partes.Length < 2) { w.WriteLine("334 VXNlcm5hbWU6"); r.ReadLine(); }
                            w.WriteLine("334 UGFzc3dvcmQ6"); r.ReadLine();
                        }
                        else if (partes.Length < 2) { w.WriteLine("334 "); r.ReadLine(); }
                        w.WriteLine("235 Authentication successful");
                        break;
                    case "MAIL": from = Direccion(arg); w.WriteLine("250 OK"); break;
                    case "RCPT": to.Add(Direccion(arg)); w.WriteLine("250 OK"); break;
                    case "DATA":
                        w.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var msg = new StringBuilder();
                        msg.Append("X-Envelope-From: ").Append(from).Append("\r\n");
                        msg.Append("X-Envelope-To: ").Append(string.Join(", ", to)).Append("\r\n");
                        while ((line = r.ReadLine()) != null && line != ".")
                            msg.Append(line.StartsWith('.') ? line.Substring(1) : line).Append("\r\n");
                        string nombre = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + Interlocked.Increment(ref numero) + ".eml";
                        File.WriteAllText(Path.Combine(carpeta, nombre), msg.ToString(), Encoding.Latin1);
                        from = ""; to.Clear();
                        w.WriteLine("250 OK " + nombre);
                        break;
                    case "RSET": from = ""; to.Clear(); w.WriteLine("250 OK"); break;
                    case "NOOP": w.WriteLine("250 OK"); break;
                    case "QUIT": w.WriteLine("221 Bye"); return;
                    default: w.WriteLine("502 Command not implemented"); break;
                }
            }
        }

        // "FROM:<a@b> SIZE=10" -> a@b
        static string Direccion(string arg)
        {
            int i = arg.IndexOf('<'), j = arg.IndexOf('>');
            return i >= 0 && j > i ? arg.Substring(i + 1, j - i - 1) : arg.Substring(arg.IndexOf(':') + 1).Trim();
        }
    }
}
