/*
 * Copies a site folder into a fresh temp directory and starts host.sh under setsid on a loopback
 * port whose next port is also free. It then polls the page's WSDL until the site answers. Dispose
 * ends the script's session, waits briefly and deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Cricket.Tests
{
    /// <summary>Hosts a copy of an ASMX site folder with 002_WebService/host.sh on a free loopback port.</summary>
    public sealed class ServiceHost : IDisposable
    {
        readonly Process process;
        public readonly string Site;
        public readonly string Url;

        public ServiceHost(string siteFolder, string page)
        {
            Site = Path.Combine(Path.GetTempPath(), "site-" + Guid.NewGuid().ToString("N"));
            CopyFolder(siteFolder, Site);
            // The loop draws again until port+1 is below 65535 and can be bound; if 40000 is drawn
            // and 40001 is taken, another port is tried.
            int port = FreePort();
            while (port + 1 >= 65535 || !IsFree(port + 1)) port = FreePort();
            Url = "http://127.0.0.1:" + port + "/" + page;
            // setsid puts the script in its own session, which Dispose signals by this process's
            // id.
            process = Process.Start(new ProcessStartInfo("setsid", "bash " + Path.Combine(TestPaths.Root, "002_WebService/host.sh") + " " + port + " " + Site)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Each WebException waits 500 ms, so 120 tries give about a minute before the
            // TimeoutException; other exceptions propagate.
            for (int i = 0; i < 120; ++i)
            {
                try
                {
                    using (var client = new WebClient()) client.DownloadString(Url + "?wsdl");
                    return;
                }
                catch (WebException) { Thread.Sleep(500); }
            }
            throw new TimeoutException("the service did not answer at " + Url);
        }

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            // Binding port 0 lets the system pick the port, which is read before the listener is
            // released.
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static bool IsFree(int port)
        {
            try { var l = new TcpListener(IPAddress.Loopback, port); l.Start(); l.Stop(); return true; }
            catch (SocketException) { return false; }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from)) CopyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public void Dispose()
        {
            Process.Start("pkill", "-TERM -s " + process.Id).WaitForExit();
            process.WaitForExit(5000);
            // An IOException is swallowed, so Dispose does not throw while files are still held.
            try { Directory.Delete(Site, true); } catch (IOException) { }
        }
    }
}
