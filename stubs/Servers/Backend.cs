// Stand-in for the game's backend web service (rest/10): it tells the protocol version the
// servers expect, the address of the reception server for the player's region, and the message
// of the day. Served over HTTP on a port of this machine.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
    public class Backend : IDisposable
    {
        readonly HttpListener m_http = new HttpListener();

        public string ProtocolVersion = "10";
        public string ReceptionAddress;
        public string Message = "";
        public int Port { get; }

        public Backend(string receptionAddress)
        {
            ReceptionAddress = receptionAddress;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_http.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            m_http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = m_http.GetContext(); }
                catch (Exception) { return; }
                string path = ctx.Request.Url.AbsolutePath;
                string body = null;
                if (path == "/rest/10/versionex.php") body = ProtocolVersion;
                else if (path == "/rest/10/router.php") body = ReceptionAddress;
                else if (path == "/rest/10/message") body = Message;
                var bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                ctx.Response.StatusCode = body == null ? 404 : 200;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            m_http.Close();
        }
    }
}
