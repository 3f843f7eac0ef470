/*
 * An object of the match as the game server reports it: its properties, state, position and
 * interactors, with the events its view listens to, and the requests that move and turn it.
 */
using System;
using System.Collections.Generic;
using MMO.Client.Unity.Operations;
using MMO.Common;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Holds one match object as the server last reported it, and the events that tell its view
    /// about each change. NetGame creates items and calls SetProperties, ChangeProperty,
    /// ChangeState, Teleport, the FireAdd/FireRemove interactor methods and Destroy. Each of these
    /// first stores the new value, then raises its event only if something subscribed, so handlers
    /// always read the updated item. RequestMove and RequestLookToPoint go the other way: they send
    /// an operation through the owning NetGame with no callback, carrying Id first and vectors as
    /// three-float arrays.
    /// </summary>
    public class Item
    {
        protected readonly NetGame m_game;

        public Item(NetGame game, int id, string name, bool isAi)
        {
            m_game = game;
            Id = id;
            Name = name;
            IsAi = isAi;
            Property = new Dictionary<string, object>();
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public bool IsAi { get; private set; }
        public Dictionary<string, object> Property { get; private set; }
        public EItemStates State { get; private set; }
        public Vector3 Position { get; set; }
        /// <summary>Yaw in degrees around the vertical axis.</summary>
        public float Rotation { get; set; }

        public int Team
        {
            // A missing "team" key or a value that is not a boxed int both read as 0; a long
            // stored under "team" would also give 0.
            get { object v; return Property.TryGetValue("team", out v) && v is int ? (int)v : 0; }
        }

        /// <summary>
        /// Handlers get the new state first and the previous one second, as ChangeState passes
        /// them.
        /// </summary>
        public Action<EItemStates, EItemStates> StateChanged;
        public Action<Item> Teleported;
        public Action<Item, string, object> PropertyChanged;
        /// <summary>
        /// Raised once per SetProperties batch, not once per key, so a handler must look up the
        /// keys it needs in Property.
        /// </summary>
        public Action<Item> SetProperty;
        public Action<Item, int, int> AddInteractor;
        public Action<Item, int> RemoveInteractor;
        public Action<Item> OnDestroy;

        /// <summary>
        /// Merges rather than replaces: given keys overwrite, and keys absent from values keep
        /// their earlier entries.
        /// </summary>
        public void SetProperties(Dictionary<string, object> values)
        {
            foreach (var kv in values)
                Property[kv.Key] = kv.Value;
            if (SetProperty != null)
                SetProperty(this);
        }

        public void ChangeProperty(string name, object value)
        {
            Property[name] = value;
            if (PropertyChanged != null)
                PropertyChanged(this, name, value);
        }

        public void ChangeState(EItemStates state)
        {
            // The previous state is read before the overwrite so StateChanged can report both.
            var old = State;
            State = state;
            if (StateChanged != null)
                StateChanged(state, old);
        }

        public void Teleport(Vector3 position, float rotation)
        {
            // Position and Rotation are both set before Teleported fires, so handlers read the new
            // placement.
            Position = position;
            Rotation = rotation;
            if (Teleported != null)
                Teleported(this);
        }

        public void FireAddInteractor(int interactorId, int instanceId)
        {
            if (AddInteractor != null)
                AddInteractor(this, interactorId, instanceId);
        }

        public void FireRemoveInteractor(int instanceId)
        {
            if (RemoveInteractor != null)
                RemoveInteractor(this, instanceId);
        }

        public void Destroy()
        {
            if (OnDestroy != null)
                OnDestroy(this);
        }

        public void RequestMove(Vector3 target, Vector3 velocity, bool bMove)
        {
            // Arguments reach the server under keys 0 to 3 in this order: Id, target, velocity,
            // bMove. The null callback means the reply only clears the pending entry.
            m_game.Send(new Cl2Sv_Move.Handler(), null, Id, ToArray(target), ToArray(velocity), bMove);
        }

        public void RequestLookToPoint(Vector3 point)
        {
            m_game.Send(new Cl2Sv_LookAt.Handler(), null, Id, ToArray(point));
        }

        protected static float[] ToArray(Vector3 v)
        {
            return new[] { v.x, v.y, v.z };
        }
    }
}
