/*
 * Attack behavior for a computer-controlled tank, run on 0.3-second ticks. It first turns the tank
 * toward the target that the looking state stored in the shared NpcStateMachine, then fires along
 * a raycast-checked direction on each later tick. It switches to Idle when the target is gone or
 * CanAttack refuses. After a fixed number of attack ticks it hands back to Looking so the target
 * is chosen again.
 */
using LevelObjects;
using MMO.Client.Unity.Items;
using UnityEngine;

namespace Npc
{
    public class NpcAttack : NpcState
    {
        private static readonly float s_seekUpdateTime = 0.3f;

        private const byte LOOK_AT_TARGET = 2;
        private const byte ATTACK_TARGET = 3;

        private float m_previousTime;

        private byte m_state;

        /// <summary>
        /// m_trying counts shots fired at non-base targets during this attack, and m_keepingAim
        /// counts attack ticks. Enter resets both.
        /// </summary>
        private int m_trying;
        private int m_keepingAim;

        private int m_maxTrying = 10;
        private int m_maxKeepingAim = 10;

        public NpcAttack(NpcStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        public override void Enter()
        {
            m_previousTime = Time.time;
            m_state = LOOK_AT_TARGET;
            m_trying = 0;
            m_keepingAim = 0;
        }

        public override void Update()
        {
            if (Time.time - m_previousTime < s_seekUpdateTime)
                return;

            m_previousTime = Time.time;
            switch (m_state)
            {
                case LOOK_AT_TARGET:
                    if (m_stateMachine.m_target == null)
                    {
                        m_stateMachine.ChangeState((byte)NpcStates.Idle);
                        break;
                    }

                    Owner.Item.RequestLookToPoint(m_stateMachine.m_target.position);
                    m_state = ATTACK_TARGET;

                    // This pushes the next tick out so the turn has time to happen: the next
                    // update runs 0.9 s after this one instead of 0.3 s.
                    m_previousTime += 2 * s_seekUpdateTime;
                    break;
                case ATTACK_TARGET:
                    // Movement is halted for tank targets, but against a base the tank keeps
                    // moving while it fires.
                    if (m_stateMachine.m_targetType != TargetType.Base)
                        Owner.StopMoveAi();

                    if (!CanAttack())
                    {
                        m_stateMachine.ChangeState((byte)NpcStates.Idle);
                        break;
                    }

                    // m_keepingAim goes from 0 to 10 over ten attack ticks. On the eleventh tick,
                    // after CanAttack has run once more, the state changes to Looking.
                    if (m_keepingAim >= m_maxKeepingAim)
                    {
                        m_stateMachine.ChangeState((byte)NpcStates.Looking);
                        break;
                    }

                    m_keepingAim++;
                    break;
            }
        }

        /// <summary>
        /// Casts from the tank toward the target up to s_radiusView, skipping the Ignore Raycast
        /// layer. A ray that hits nothing, or hits something other than the target, still allows
        /// shots until m_trying reaches m_maxTrying. A base target is fired at whenever the ray
        /// hits anything. A ray that hits the target itself fires regardless of the count.
        /// </summary>
        private bool CanAttack()
        {
            if (m_stateMachine.m_target == null)
                return false;

            Vector3 direction = m_stateMachine.m_target.position - Owner.transform.position;
            direction.y = m_stateMachine.m_target.position.y - Owner.transform.position.y;
            direction = direction.normalized;

            Ray ray = new Ray(Owner.transform.position, direction);
            RaycastHit hit;
            bool success = Physics.Raycast(ray, out hit, NpcStateMachine.s_radiusView, NpcStateMachine.s_ignoreLayer);

            if (!success)
            {
                if (m_trying < m_maxTrying)
                {
                    Attack(direction);
                    m_trying++;
                    return true;
                }
                return false;
            }

            if (m_stateMachine.m_targetType == TargetType.Base)
            {
                Attack(direction);
                return true;
            }

            if (m_stateMachine.m_target.gameObject != hit.collider.gameObject)
            {
                if (m_trying >= m_maxTrying)
                    return false;
            }

            Attack(direction);
            m_trying++;
            return true;
        }

        private void Attack(Vector3 direction)
        {
            var item = (ForeignItem)Owner.Item;
            item.TryAttack(Owner.TankView.m_bulletSpawn.position, direction);
        }

        public override void Exit()
        {
            m_stateMachine.m_target = null;
        }
    }
}
