using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using evdaro.NetworkCommunication.Ftp;
using Xunit;

namespace QuariRex.Tests
{
    // Each test starts Debian's pyftpdlib with a user and a folder, and stops it after. FtpSettings has no port
    // (GetUri builds ftp://user:password@host/...), so the server takes port 21: on 127.0.0.1, or, while another
    // test run holds that, on the next loopback address where it can.
    public class FtpTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "qrftp" + Guid.NewGuid().ToString("N"));
        readonly Form form = new Form();
        string host;
        Process server;

        public FtpTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "srv", "up"));
            Directory.CreateDirectory(Path.Combine(root, "local"));
            for (int i = 1; server == null; i++)
            {
                host = "127.0.0." + i;
                var started = new ManualResetEventSlim();
                var process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i {host} -p 21 -w -u quser -P qpass -d " + Path.Combine(root, "srv"))
                { UseShellExecute = false, RedirectStandardError = true });
                process.ErrorDataReceived += (s, e) => { if (e.Data?.Contains(">>> starting FTP server") == true) started.Set(); };
                process.BeginErrorReadLine();
                WaitFor(() => started.IsSet || process.HasExited);
                server = started.IsSet ? process : null;
            }
            var handle = form.Handle;
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit(3000);
            form.Dispose();
            Directory.Delete(root, true);
        }

        FtpSettings Host(string password) => new FtpSettings { Host = host, User = "quser", Password = password, Directory = "up" };

        string Local(string name, string text)
        {
            var file = Path.Combine(root, "local", name);
            File.WriteAllText(file, text);
            return file;
        }

        string Remote(string name) => Path.Combine(root, "srv", "up", name);

        static void WaitFor(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        [Fact]
        public void AsyncFtpUploadsEnqueuedFiles()
        {
            var uploaded = new List<string>();
            var ftp = new AsyncFtp(form, new[] { Host("qpass") });
            ftp.FileUploaded += (host, file, more) => uploaded.Add(file);
            ftp.Enqueue(Local("a.txt", "first file"));
            ftp.Enqueue(Local("b.bin", "second\0file"));
            WaitFor(() => uploaded.Count == 2);
            ftp.Close();
            Assert.Equal("first file", File.ReadAllText(Remote("a.txt")));
            Assert.Equal("second\0file", File.ReadAllText(Remote("b.bin")));
        }

        [Fact]
        public void FtpUploadsUnderRemoteName()
        {
            Uri done = null;
            Exception error = null;
            var ftp = new Ftp(form, new[] { Host("qpass") });
            ftp.FtpUploadSuccess += (server, file, uri) => done = uri;
            ftp.FtpUploadException += (server, file, uri, ex) => error = ex;
            ftp.Upload(new[] { Local("c.txt", "result list") }, new[] { "results.txt" });
            WaitFor(() => done != null || error != null);
            Assert.Null(error);
            Assert.EndsWith("/up/results.txt", done.AbsolutePath);
            WaitFor(() => File.Exists(Remote("results.txt")) && File.ReadAllText(Remote("results.txt")) == "result list");
        }

        [Fact]
        public void WrongPasswordIsReportedAndNothingWritten()
        {
            Exception asyncError = null, error = null;
            var asyncFtp = new AsyncFtp(form, new[] { Host("wrong") });
            asyncFtp.FileNotUploaded += (host, file, ex) => asyncError = ex;
            asyncFtp.Enqueue(Local("d.txt", "x"));
            var ftp = new Ftp(form, new[] { Host("wrong") });
            ftp.FtpUploadException += (server, file, uri, ex) => error = ex;
            ftp.Upload(new[] { Local("e.txt", "y") }, new[] { "e.txt" });
            WaitFor(() => asyncError != null && error != null);
            asyncFtp.Close();
            Assert.Empty(Directory.GetFiles(Remote("")));
        }
    }
}
