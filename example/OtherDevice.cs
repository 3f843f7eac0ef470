// A player logged in to the reception server from another device, so that someone is online while
// the program runs: Wingman, whom the social dialog finds and adds as a friend.
using System.Collections.Generic;
using System.Threading;
using ExitGames.Client.Photon;
using Servers;

namespace Example
{
    public sealed class OtherDevice : IPhotonPeerListener
    {
        readonly PhotonPeer m_peer;
        readonly string m_guid;

        /// <summary>Logs the account in by its device key and waits until the server has it online.</summary>
        public OtherDevice(ReceptionServer server, string login)
        {
            var account = server.Find(login);
            m_guid = account.Guid;
            m_peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
            m_peer.Connect(server.Address, "Reseption");
            for (int i = 0; i < 1000 && account.Connection == null; i++)
            {
                m_peer.Service();
                Thread.Sleep(5);
            }
        }

        public void OnStatusChanged(StatusCode s)
        {
            if (s == StatusCode.Connect)
                m_peer.OpCustom(1, new Dictionary<byte, object> { { 0, m_guid }, { 3, "phone" }, { 5, 0 }, { 6, ReceptionServer.ProtocolId } }, true);
        }

        public void DebugReturn(DebugLevel level, string message) { }
        public void OnOperationResponse(OperationResponse response) { }
        public void OnEvent(EventData data) { }
    }
}
