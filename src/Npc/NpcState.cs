/*
 * Base for the tank AI states. Each holds the machine it is registered with and reaches the
 * controlled tank through it. Update is required, while Enter and Exit are optional hooks.
 */
using LevelObjects;

namespace Npc
{
    public abstract class NpcState
    {
        protected readonly NpcStateMachine m_stateMachine;

        protected ForeignPlayer Owner { get { return m_stateMachine.Owner; } }

        protected NpcState(NpcStateMachine stateMachine)
        {
            m_stateMachine = stateMachine;
        }

        public virtual void Enter()
        {
        }

        public abstract void Update();

        public virtual void Exit()
        {
        }
    }
}
