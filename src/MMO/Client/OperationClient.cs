/*
 * The part shared by the reception client (Rc) and the game client (NetGame): a Photon peer, the
 * operations sent and waiting for their reply, and the reply handed to each operation's callback.
 * Requests carry their arguments under keys 0, 1, 2...; a reply carries its fields as a table
 * under key 0, which fills the operation's Response by field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Client.Unity.Operations;

namespace MMO.Client.Unity
{
    public abstract class OperationClient : IPhotonPeerListener
    {
        protected Peer m_peer;
        readonly Dictionary<byte, Queue<KeyValuePair<OperationHandler, Action<IOperationHandler, EOpRet>>>> m_pending =
            new Dictionary<byte, Queue<KeyValuePair<OperationHandler, Action<IOperationHandler, EOpRet>>>>();

        public bool IsConnected { get { return m_peer != null && m_peer.PeerState == PeerStateValue.Connected; } }

        /// <summary>Sends the operation; the callback, when given, gets its reply. Returns false when not connected.</summary>
        public bool Send(OperationHandler handler, Action<IOperationHandler, EOpRet> callback, params object[] args)
        {
            var pars = new Dictionary<byte, object>();
            for (int i = 0; i < args.Length; i++)
                pars[(byte)i] = args[i];
            if (m_peer == null || !m_peer.OpCustom(handler.Code, pars, true))
                return false;
            Queue<KeyValuePair<OperationHandler, Action<IOperationHandler, EOpRet>>> queue;
            if (!m_pending.TryGetValue(handler.Code, out queue))
                m_pending[handler.Code] = queue = new Queue<KeyValuePair<OperationHandler, Action<IOperationHandler, EOpRet>>>();
            queue.Enqueue(new KeyValuePair<OperationHandler, Action<IOperationHandler, EOpRet>>(handler, callback));
            return true;
        }

        public virtual void Update()
        {
            if (m_peer != null)
                m_peer.Service();
        }

        public virtual void OnOperationResponse(OperationResponse response)
        {
            Queue<KeyValuePair<OperationHandler, Action<IOperationHandler, EOpRet>>> queue;
            if (!m_pending.TryGetValue(response.OperationCode, out queue) || queue.Count == 0)
                return;
            var op = queue.Dequeue();
            op.Key.Fill(response[0] as Hashtable);
            if (op.Value != null)
                op.Value(op.Key, (EOpRet)response.ReturnCode);
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            if (statusCode != StatusCode.Connect)
                m_pending.Clear();
        }

        public abstract void OnEvent(EventData eventData);

        public void DebugReturn(DebugLevel level, string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public class Peer : PhotonPeer
    {
        public Peer(IPhotonPeerListener listener, ConnectionProtocol protocol, bool reliable)
            : base(listener, protocol)
        {
        }
    }

    public static class GameObjectUtils
    {
        /// <summary>True for null and for an engine object that was destroyed.</summary>
        public static bool IsNULL(UnityEngine.Object obj)
        {
            return obj == null;
        }
    }
}
