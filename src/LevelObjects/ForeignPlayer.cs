/*
 * The view of another tank: it builds the tank model for the item's vehicle, follows the
 * position the server reports, and, for a computer tank steered by this client, runs the tank AI
 * (idle, looking, attack) every frame.
 */
using Npc;
using UnityEngine;

namespace LevelObjects
{
    public class ForeignPlayer : ItemView
    {
        NpcStateMachine m_ai;

        public TankView TankView { get; private set; }
        public NpcStates CurrentState { get { return m_ai == null ? NpcStates.None : (NpcStates)m_ai.CurrentStateId; } }

        protected override void OnAttachItem()
        {
            Item.SetProperty += OnSetProperty;
            Item.PropertyChanged += OnPropertyChanged;
            Item.Teleported += OnTeleported;
            transform.position = Item.Position;
            if (Item.IsAi)
            {
                m_ai = new NpcStateMachine(this);
                m_ai.RegisterState((byte)NpcStates.Idle, new NpcIdle(m_ai));
                m_ai.RegisterState((byte)NpcStates.Looking, new NpcLooking(m_ai));
                m_ai.RegisterState((byte)NpcStates.Attack, new NpcAttack(m_ai));
            }
        }

        protected override void OnDetachItem()
        {
            Item.SetProperty -= OnSetProperty;
            Item.PropertyChanged -= OnPropertyChanged;
            Item.Teleported -= OnTeleported;
        }

        void OnSetProperty(MMO.Client.Unity.Item item)
        {
            if (item.Property.ContainsKey("vehicleId"))
                OnPropertyChanged(item, "vehicleId", item.Property["vehicleId"]);
        }

        void OnPropertyChanged(MMO.Client.Unity.Item item, string name, object value)
        {
            if (name != "vehicleId")
                return;
            if (TankView != null)
                Destroy(TankView.gameObject);
            TankView = Factory.Instance.InstanceTankView((int)value, transform);
            if (m_ai != null && CurrentState == NpcStates.None)
                ChangeState(NpcStates.Idle);
        }

        void OnTeleported(MMO.Client.Unity.Item item)
        {
            transform.position = item.Position;
        }

        public void ChangeState(NpcStates state)
        {
            m_ai.ChangeState((byte)state);
        }

        /// <summary>Asks the server to hold the tank where it is.</summary>
        public void StopMoveAi()
        {
            Item.RequestMove(transform.position, Vector3.zero, false);
        }

        /// <summary>Lets the server drive the tank along its route again.</summary>
        public void ContinueMoveAi()
        {
            Item.RequestMove(transform.position, Vector3.zero, true);
        }

        void Update()
        {
            if (Item == null)
                return;
            transform.position = Vector3.Lerp(transform.position, Item.Position, Mathf.Clamp01(Time.deltaTime * 10f));
            if (m_ai != null)
                m_ai.Update();
        }
    }
}
