/*
 * Base component for match rules. On Start it registers itself as Game.Instance.Rules and runs
 * Init, it forwards each Update to OnUpdate, and it clears the registration when destroyed.
 * Subclasses override Init and OnUpdate.
 */
using System;
using Core;
using LevelObjects;
using UI.MiniMap;
using UnityEngine;

namespace Rules
{
    public class GameRules : MonoBehaviour
    {
        public View m_miniMap;
        public Canvas m_canvas;

        public Map m_map;

        public Action onChangeLocalPlayerTeam;

        public Player LocalPlayer { get; private set; }

        public Map Map { get { return m_map; } }

        public View MiniMap { get { return m_miniMap; } }

        private void Start()
        {
            Game.Instance.Rules = this;
            Init();
        }

        private void OnDestroy()
        {
            Game.Instance.Rules = null;
        }

        private void Update()
        {
            OnUpdate();
        }

        protected virtual void Init()
        {
            
        }

        protected virtual void OnUpdate()
        {
            
        }

        /// <summary>
        /// LocalPlayer is what DestroyBase and TeamVisibleChange read for the local team.
        /// </summary>
        public virtual void OnCreatePlayer(Player pl)
        {
            LocalPlayer = pl;
        }

        /// <summary>
        /// Listeners get no arguments and read the team from LocalPlayer themselves.
        /// </summary>
        public virtual void OnCangePlayerTeam(Player pl, int iNewTeam)
        {
            MiniMap.SetTeam(iNewTeam);
            if (onChangeLocalPlayerTeam != null)
                onChangeLocalPlayerTeam();
        }
    }
}
