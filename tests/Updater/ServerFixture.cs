/*
 * Test fixture that starts two Python server processes over a fresh temp folder: an FTP server
 * with a fixed account and a plain HTTP server, both on the loopback address. Start picks a free
 * port, launches the process and blocks until the port accepts connections. Dispose kills every
 * started process, then deletes the folder and everything in it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Telnerio.Media.Tests.Updater
{
    /// <summary>
    /// Serves a temp folder on 127.0.0.1 over FTP (pyftpdlib, user "user", password "se.cr-et!") and HTTP.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string Account = "user";
        public const string Password = "se.cr-et!";
        readonly List<Process> servers = new List<Process>();

        public ServerFixture()
        {
            // A random folder name keeps repeated or parallel runs from sharing files.
            Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // {{0}} survives interpolation as {0}, which Start fills with the chosen port through
            // string.Format.
            FtpUrl = "ftp://127.0.0.1:" + Start($"-m pyftpdlib -i 127.0.0.1 -p {{0}} -d \"{Root}\" -u {Account} -P {Password}");
            HttpUrl = "http://127.0.0.1:" + Start($"-m http.server {{0}} --bind 127.0.0.1 --directory \"{Root}\"");
        }

        public string Root { get; }
        public string FtpUrl { get; }
        public string HttpUrl { get; }

        int Start(string arguments)
        {
            // Port 0 lets the OS choose a free port; the listener is stopped right away so the
            // Python server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var process = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format(arguments, port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Redirected output is read and discarded asynchronously, so full pipes cannot stall
            // the servers.
            process.OutputDataReceived += (o, e) => { };
            process.ErrorDataReceived += (o, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            servers.Add(process);
            // Polls up to 100 times, 100 ms apart, about ten seconds in all; the first successful
            // connection returns the port.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return port;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("server did not start: " + arguments);
        }

        public void Dispose()
        {
            foreach (var process in servers)
            {
                // Processes are stopped before the folder is deleted, since a running server still
                // serves it.
                process.Kill();
                process.WaitForExit();
            }
            Directory.Delete(Root, true);
        }
    }
}
