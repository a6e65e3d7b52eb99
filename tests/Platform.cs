/*
 * Provides the shared fixtures for the platform tests. These are a PlatformServer started lazily
 * on the port taken from BaseUrl.Url, helpers that sign HttpUtil.Instance in by password or by
 * activation code, and a one-connection TCP proxy that records what a client sends. Parallel test
 * runs are disabled for the whole assembly because these helpers change the singletons
 * HttpUtil.Instance and GlobalStatic.Instance, and every test uses the same server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GlobalParams;
using PlatformStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GlobalParams.Tests
{
    /// <summary>
    /// The stand-in of stubs/, started once in this process on the port of the shipped settings file.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// Lazy starts the server once per process, on the first read of Server, and returns the
        /// same one afterwards.
        /// </summary>
        private static readonly Lazy<PlatformServer> server = new Lazy<PlatformServer>(() =>
        {
            var s = new PlatformServer(AppDomain.CurrentDomain.BaseDirectory);
            // The port must match BaseUrl.Url, because that is where HttpUtil sends its requests.
            s.Start(new Uri(BaseUrl.Url).Port);
            return s;
        });

        public static PlatformServer Server
        {
            get { return server.Value; }
        }

        public static HttpUtil LoggedIn()
        {
            // Reading Server forces the lazy start before the login call; the ToString result
            // itself is thrown away.
            Server.ToString();
            string error;
            bool netErr;
            // The platform's error text is passed as the assertion message, so a refused login
            // shows its reason.
            Assert.True(HttpUtil.Instance.Login("cashier01", "123456", out error, out netErr), error);
            // LoginType records how the session was opened: 0 after a password login here, 1 after
            // activation below.
            GlobalStatic.Instance.LoginType = 0;
            return HttpUtil.Instance;
        }

        public static HttpUtil Activated()
        {
            Server.ToString();
            string error, code;
            bool netErr;
            // Activation must succeed before ActivationLogin signs in with the same code; the code
            // returned by ActivationLogin is not used.
            Assert.True(HttpUtil.Instance.Activation("cashier01", "ACT-0001", out error), error);
            Assert.True(HttpUtil.Instance.ActivationLogin("cashier01", "ACT-0001", out code, out error, out netErr), error);
            GlobalStatic.Instance.LoginType = 1;
            return HttpUtil.Instance;
        }
    }

    /// <summary>
    /// A one-shot HTTP proxy on loopback: records the first request line and answers it with 404.
    /// </summary>
    public sealed class RecordingProxy : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free loopback port, which Port reads back once the
        /// listener has started.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public string RequestLine;

        public RecordingProxy()
        {
            listener.Start();
            // The background thread accepts exactly one connection, so each instance records one
            // request; later requests get no answer.
            new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        // Only the first line is read. A client talking through a proxy puts the
                        // absolute URL there, and the tests compare that line.
                        RequestLine = new StreamReader(stream).ReadLine();
                        // The 404 reply makes the client's download fail as soon as the request
                        // line has been captured.
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            // Stopping the listener makes a still-pending AcceptTcpClient throw SocketException,
            // which the thread catches and ignores.
            listener.Stop();
        }
    }
}
