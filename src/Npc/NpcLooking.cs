/*
 * Target selection for a computer-controlled tank, run in two phases on 0.3-second ticks. The
 * first phase collects enemy candidates within s_radiusView: Player-tagged colliders whose team
 * differs from the owner's, and Base-tagged ones whose Destroyable teamId differs. With no
 * candidates it goes back to Idle. The next tick picks one: a lone candidate is attacked directly,
 * while several are sorted out by raycasts that prefer a visible tank and fall back to a base. The
 * chosen transform and type are written to the shared NpcStateMachine before switching to Attack.
 */
using System.Collections.Generic;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Objects;
using UnityEngine;

namespace Npc
{
    public class NpcLooking : NpcState
    {
        private static readonly float s_seekUpdateTime = 0.3f;

        private const byte LOOKING_FOR_AIMS = 0;
        private const byte LOOKING_FOR_TARGET = 1;

        private float m_previousTime;

        /// <summary>
        /// The owner's team, cached on Enter and used by FindAims to tell enemies from allies.
        /// </summary>
        private int m_team;

        private byte m_state;
        /// <summary>
        /// Candidates from the last scan. They are read on the following tick, so a candidate may
        /// have moved in between.
        /// </summary>
        private List<Collider> m_aims;

        public NpcLooking(NpcStateMachine stateMachine) : base(stateMachine)
        {
        }

        public override void Enter()
        {
            m_team = Owner.Item.Team;

            m_previousTime = Time.time;
            m_state = LOOKING_FOR_AIMS;
        }

        public override void Update()
        {
            if (Owner.CurrentState == NpcStates.Attack)
                return;

            if (Time.time - m_previousTime < s_seekUpdateTime)
                return;

            m_previousTime = Time.time;
            switch (m_state)
            {
                case LOOKING_FOR_AIMS:
                    Vector3 position = Owner.transform.position;
                    Collider[] colliders = Physics.OverlapSphere(position, NpcStateMachine.s_radiusView,
                        NpcStateMachine.s_ignoreLayer);

                    m_aims = FindAims(colliders);
                    if (m_aims.Count > 0)
                        m_state = LOOKING_FOR_TARGET;
                    else
                        m_stateMachine.ChangeState((byte)NpcStates.Idle);
                    break;
                case LOOKING_FOR_TARGET:
                    // With a single candidate no raycast is made. If its type cannot be resolved,
                    // the state stays in this phase and tries the same candidate again next tick.
                    if (m_aims.Count == 1)
                    {
                        TargetType type;
                        if (m_stateMachine.TryToGetAimType(m_aims[0], out type))
                        {
                            m_stateMachine.m_target = m_aims[0].transform;
                            m_stateMachine.m_targetType = type;
                            m_stateMachine.ChangeState((byte)NpcStates.Attack);
                        }
                        return;
                    }

                    // When no candidate can be targeted, the next tick rescans from scratch.
                    if (!LookingForNearestEnemy())
                        m_state = LOOKING_FOR_AIMS;
                    break;
            }
        }

        /// <summary>
        /// Resets the phase so the next entry starts with a fresh scan.
        /// </summary>
        public override void Exit()
        {
            m_state = LOOKING_FOR_AIMS;
        }

        /// <summary>
        /// A Player-tagged collider is resolved through a Player component on its own object, or
        /// else through a ForeignPlayer on its root, which is skipped when it is the owner. A
        /// Base-tagged collider is resolved through a Destroyable on its parent. Only entries whose
        /// team differs from m_team are kept.
        /// </summary>
        private List<Collider> FindAims(Collider[] colliders)
        {
            List<Collider> aims = new List<Collider>();
            foreach (Collider collider in colliders)
            {
                if (collider.tag == "Player")
                {
                    Item item = null;
                    var player = collider.gameObject.GetComponent<Player>();
                    if (player == null)
                    {
                        var fPlayer = collider.transform.root.gameObject.GetComponent<ForeignPlayer>();
                        if (fPlayer.gameObject != Owner.gameObject)
                            item = fPlayer.Item;
                    }
                    else
                        item = player.Item;

                    if (item != null && item.Team != m_team)
                        aims.Add(collider);
                }

                if (collider.tag == "Base")
                {
                    var destroyable = collider.transform.parent.GetComponent<Destroyable>();
                    if (destroyable != null && destroyable.teamId != m_team)
                        aims.Add(collider);
                }
            }

            return aims;
        }

        /// <summary>
        /// Returns true after switching to Attack. Tanks take priority over bases: a base is chosen
        /// only when no Player-tagged candidate is confirmed by its own ray. If several bases are
        /// candidates, the last one in the list is used.
        /// </summary>
        private bool LookingForNearestEnemy()
        {
            int nearestAimIndex = -1;

            Collider baseCollider = null;
            bool hasBase = false;

            for (int i = 0; i < m_aims.Count; i++)
            {
                Collider collider = m_aims[i];

                Vector3 position = new Vector3(Owner.transform.position.x, collider.transform.position.y,
                    Owner.transform.position.z);
                Vector3 direction = collider.transform.position - Owner.transform.position;

                direction.y = 0;

                if (collider.tag == "Base")
                {
                    baseCollider = collider;
                    hasBase = true;
                }

                Ray ray = new Ray(position, direction.normalized);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, NpcStateMachine.s_radiusView,
                    NpcStateMachine.s_ignoreLayer))
                {
                    // A candidate counts as visible only when the first thing the ray hits is that
                    // candidate's own Player-tagged collider. The first such index ends the loop.
                    if (hit.collider.tag == "Player")
                        if (collider.gameObject == hit.collider.gameObject)
                        {
                            nearestAimIndex = i;
                            break;
                        }
                }
            }
            
            if (nearestAimIndex < 0)
            {
                if (hasBase)
                {
                    m_stateMachine.m_target = baseCollider.transform;
                    m_stateMachine.m_targetType = TargetType.Base;
                    m_stateMachine.ChangeState((byte)NpcStates.Attack);
                    
                    return true;
                }
                
                return false;
            }

            // When the first visible tank is last in the list, there is nothing left to compare it
            // with.
            if (nearestAimIndex == m_aims.Count - 1)
            {
                TargetType type;
                if (m_stateMachine.TryToGetAimType(m_aims[nearestAimIndex], out type))
                {
                    m_stateMachine.m_target = m_aims[nearestAimIndex].transform;
                    m_stateMachine.m_targetType = type;
                    m_stateMachine.ChangeState((byte)NpcStates.Attack);

                    return true;
                }

                return false;
            }

            // Later candidates whose ray first hits their own Player-tagged collider are compared
            // by squared distance with the nearest visible tank so far, and a shorter one becomes
            // the choice. For example, a first visible tank 30 units away gives minMagnitude 900,
            // and a later visible one under 900 replaces it and lowers minMagnitude.
            Collider aim = m_aims[nearestAimIndex];
            float minMagnitude = (aim.transform.position - Owner.transform.position).sqrMagnitude;
            for (int i = nearestAimIndex + 1; i < m_aims.Count; i++)
            {
                Collider collider = m_aims[i];

                Vector3 position = new Vector3(Owner.transform.position.x, collider.transform.position.y,
                    Owner.transform.position.z);
                Vector3 direction = collider.transform.position - Owner.transform.position;

                direction.y = 0;
                float magnitude = (collider.transform.position - Owner.transform.position).sqrMagnitude;

                Ray ray = new Ray(position, direction.normalized);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, NpcStateMachine.s_radiusView, NpcStateMachine.s_ignoreLayer) &&
                    hit.collider.tag == "Player" && hit.collider.gameObject == collider.gameObject)
                {
                    if (magnitude < minMagnitude)
                    {
                        aim = collider;
                        minMagnitude = magnitude;
                    }
                }
            }

            TargetType targetType;
            if (m_stateMachine.TryToGetAimType(aim, out targetType))
            {
                m_stateMachine.m_target = aim.transform;
                m_stateMachine.m_targetType = targetType;
                m_stateMachine.ChangeState((byte)NpcStates.Attack);

                return true;
            }

            return false;
        }
    }
}
