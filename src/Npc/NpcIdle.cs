/*
 * Idle behavior for a computer-controlled tank. On entry it resumes AI movement. Then, every 0.3
 * s, it scans a sphere of radius s_radiusView for a Player-tagged collider belonging to another
 * object. On the first such find it switches to Looking, which decides whether that tank is an
 * enemy.
 */
using LevelObjects;
using UnityEngine;

namespace Npc
{
    public class NpcIdle : NpcState
    {
        private static readonly float s_seekUpdateTime = 0.3f;

        private float m_previousTime;

        public NpcIdle(NpcStateMachine stateMachine)
            : base(stateMachine)
        {
        }

        public override void Enter()
        {
            m_previousTime = Time.time;
            Owner.ContinueMoveAi();
        }

        public override void Update()
        {
            if (Owner.CurrentState == NpcStates.Attack)
                return;

            if (Time.time - m_previousTime < s_seekUpdateTime)
                return;

            m_previousTime = Time.time;

            Vector3 position = Owner.transform.position;

            Collider[] colliders = Physics.OverlapSphere(position, NpcStateMachine.s_radiusView,
                NpcStateMachine.s_ignoreLayer);

            foreach (Collider collider in colliders)
            {
                // Comparing the collider's root with the owner's object skips the tank's own
                // colliders.
                Transform root = collider.gameObject.transform.root;
                if (root == null)
                    continue;

                if (collider.tag == "Player" && root.gameObject != Owner.gameObject)
                {
                    m_stateMachine.ChangeState((byte)NpcStates.Looking);
                    break;
                }
            }
        }
    }
}
