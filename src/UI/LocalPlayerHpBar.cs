/*
 * Fills the health bar from the local player's HpProgress each frame. It starts full and keeps the
 * last value while there is no local player.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace UI
{
    public class LocalPlayerHpBar : MonoBehaviour
    {
        public Image m_progress;

        void Start()
        {
            m_progress.fillAmount = 1;
        }

        void Update()
        {
            if (Game.Instance.Rules.LocalPlayer != null)
            {
                m_progress.fillAmount = Game.Instance.Rules.LocalPlayer.HpProgress;
            }
        }
    }
}
