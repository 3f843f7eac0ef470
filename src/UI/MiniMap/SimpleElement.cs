/*
 * Reports a scene object to the current rules' minimap. One frame after enabling it registers,
 * disabling hides its marker, destruction removes it, and with m_updatePos set it pushes its
 * position every frame. Each call is skipped while Rules or its MiniMap is null.
 */
using UnityEngine;
using System.Collections;

namespace UI.MiniMap
{
    public class SimpleElement : MonoBehaviour
    {
        public ETileType m_eType;
        public Color m_color;
        /// <summary>
        /// Selects the entry of View.m_layers that the marker is parented to.
        /// </summary>
        [Range(0, 3)]
        public int m_iLayerId;

        public bool m_updatePos = false;

        void OnEnable()
        {
            StartCoroutine(OnEnableDelay());
            if (m_updatePos)
                StartCoroutine(OnUpdateDelay());
        }

        void OnDisable()
        {
            if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
                Core.Game.Instance.Rules.MiniMap.OnDisableTile(this);

            StopAllCoroutines();
        }

        void OnDestroy()
        {
            if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
                Core.Game.Instance.Rules.MiniMap.OnDestroyTile(this);
        }

        IEnumerator OnEnableDelay()
        {
            yield return null;
            if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
                Core.Game.Instance.Rules.MiniMap.OnEnableTile(this);
        }

        IEnumerator OnUpdateDelay()
        {
            yield return null;
            // Runs until m_updatePos is cleared or OnDisable stops all coroutines.
            while (m_updatePos)
            {
                if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
                    Core.Game.Instance.Rules.MiniMap.UpdatePos(this);

                yield return null;
            }
        }
    }
}
