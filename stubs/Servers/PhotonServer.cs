// Stand-in for a Photon server application: listens on a TCP port of this machine, reads the
// operation requests that the Photon peer stand-in sends, and answers with operation responses
// and events in the same wire format. Requests are handled one at a time under one lock, so a
// server's state needs no other locking. Not Photon's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

namespace Servers
{
    public abstract class PhotonServer : IDisposable
    {
        readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<Connection> m_connections = new List<Connection>();
        protected readonly object m_lock = new object();

        public class Connection
        {
            internal Stream Stream;
            public object State;
            public bool Open = true;
        }

        public int Port { get; }
        public string Address => "127.0.0.1:" + Port;

        protected PhotonServer()
        {
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            var c = new Connection { Stream = client.GetStream() };
            try
            {
                var hello = (object[])Protocol.Read(c.Stream);
                lock (m_lock) { m_connections.Add(c); OnConnect(c, (string)hello[1]); }
                while (true)
                {
                    var msg = (object[])Protocol.Read(c.Stream);
                    lock (m_lock) OnOperation(c, (byte)msg[1], (Dictionary<byte, object>)msg[2]);
                }
            }
            catch (Exception) { }
            lock (m_lock) { c.Open = false; m_connections.Remove(c); OnDisconnect(c); }
            client.Close();
        }

        protected IEnumerable<Connection> Connections => m_connections.ToArray();

        protected virtual void OnConnect(Connection c, string application) { }
        protected virtual void OnDisconnect(Connection c) { }
        protected abstract void OnOperation(Connection c, byte code, Dictionary<byte, object> args);

        protected void Respond(Connection c, byte code, Hashtable fields, short returnCode = 0)
        {
            Write(c, new object[] { "response", code, new Dictionary<byte, object> { { 0, fields ?? new Hashtable() } }, returnCode, "" });
        }

        protected void Event(Connection c, byte code, Hashtable table)
        {
            Write(c, new object[] { "event", code, new Dictionary<byte, object> { { 0, table } } });
        }

        static void Write(Connection c, object[] msg)
        {
            if (!c.Open) return;
            try { lock (c.Stream) Protocol.Write(c.Stream, msg); }
            catch (Exception) { c.Open = false; }
        }

        public virtual void Dispose()
        {
            m_listener.Stop();
            lock (m_lock) foreach (var c in m_connections) c.Stream.Close();
        }
    }
}
