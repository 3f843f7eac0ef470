/*
 * State machine driving one computer-controlled tank. States are registered by byte id,
 * ChangeState swaps the current one and calls its Enter, and Update forwards to the current state.
 * It also holds the target transform and target type shared by the looking and attack states, plus
 * the view radius and raycast mask they use.
 */
using System.Collections.Generic;
using LevelObjects;
using UnityEngine;

namespace Npc
{
    public class NpcStateMachine
    {
        public static readonly float s_radiusView = 50f;
        /// <summary>
        /// Mask of every layer except Ignore Raycast.
        /// </summary>
        public static readonly int s_ignoreLayer = ~((1 << LayerMask.NameToLayer("Ignore Raycast")));
        public Transform m_target;

        public TargetType m_targetType;

        private readonly Dictionary<byte, NpcState> m_states;
        private readonly ForeignPlayer m_owner;

        private NpcState m_currentState;
        private NpcState m_previousState;

        public ForeignPlayer Owner { get { return m_owner; } }
        /// <summary>The id that the last ChangeState asked for.</summary>
        public byte CurrentStateId { get; private set; }

        public NpcStateMachine(ForeignPlayer owner)
        {
            m_owner = owner;
            m_states = new Dictionary<byte, NpcState>();
        }
        public void RegisterState(byte stateId, NpcState state)
        {
            // A second registration for the same id is ignored, and the first state stays.
            if (!m_states.ContainsKey(stateId))
                m_states.Add(stateId, state);
        }

        /// <summary>
        /// Exit runs on the state being left, then Enter on the new one. An unregistered id leaves
        /// no current state, and Update then does nothing until the next valid change.
        /// </summary>
        public void ChangeState(byte stateId)
        {
            if (m_currentState != null)
                m_currentState.Exit();
            m_previousState = m_currentState;
            CurrentStateId = stateId;

            m_currentState = null;
            if (m_states.ContainsKey(stateId))
                m_currentState = m_states[stateId];

            if (m_currentState != null)
                m_currentState.Enter();
        }

        public void Update()
        {
            if (m_currentState == null)
                return;

            m_currentState.Update();
        }

        /// <summary>
        /// Player-tagged colliders with a Player component resolve to Player, and those with a
        /// ForeignPlayer on their root resolve to Npc. Base-tagged colliders resolve to Base.
        /// Anything else returns false with type None.
        /// </summary>
        public bool TryToGetAimType(Collider collider, out TargetType type)
        {
            type = TargetType.None;
            if (collider == null)
                return false;

            if (collider.tag == "Player")
            {
                var player = collider.gameObject.GetComponent<Player>();
                if (player == null)
                {
                    var npc = collider.transform.root.gameObject.GetComponent<ForeignPlayer>();
                    if (npc == null)
                        return false;
                    type = TargetType.Npc;
                    return true;
                }
                type = TargetType.Player;
                return true;
            }

            if (collider.tag == "Base")
            {
                type = TargetType.Base;
                return true;
            }

            return false;
        }
    }
}
