/*
 * Rules for a base-destruction match. Each frame it fills two health images from the red and blue
 * bases' hp. When the watched image drops, it plays a warning sound and flashes that image.
 * OnUpdate is called from GameRules.Update.
 */
using System.Collections;
using Core;
using MMO.Client.Unity.World.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace Rules
{
    public class DestroyBase : GameRules
    {
        public Destroyable m_redFlag;
        public Destroyable m_blueFlag;
        public Image m_redFlagHpView;
        public Image m_blueFlagHpView;
        public AudioSource m_audioBaseAttaked;

        private float m_fOldAttackTime;

        protected override void Init()
        {

        }

        /// <summary>
        /// Waits one frame, then alternates pink and white every 0.3 s while less than 4 s have
        /// passed. The loop checks at 0, 0.6 … 3.6 s, so it runs seven flashes, ends about 4.2 s
        /// in, and leaves the image white.
        /// </summary>
        IEnumerator AnimateBaseHp()
        {
            yield return null;
            float fStartTime = Time.time;
            while (Time.time - fStartTime < 4)
            {
                m_blueFlagHpView.color = new Color(1, 0.4f, 0.5f);
                yield return new WaitForSeconds(0.3f);
                m_blueFlagHpView.color = Color.white;
                yield return new WaitForSeconds(0.3f);
            }
            m_blueFlagHpView.color = Color.white;
        }

        protected override void OnUpdate()
        {
            bool bBaseAttaked = false;
            if (Game.Instance.Rules.LocalPlayer != null)
            {
                // m_blueFlagHpView shows m_blueFlag for team 2 and m_redFlag for any other team,
                // and it is the only image checked for a drop. For example, hp 150 of hpMax 200
                // gives a fill of 0.75.
                if (Game.Instance.Rules.LocalPlayer.Item.Team == 2)
                {
                    float fPrevBlueValue = m_blueFlagHpView.fillAmount;
                    m_redFlagHpView.fillAmount = (float)m_redFlag.hp / (float)m_redFlag.hpMax;
                    m_blueFlagHpView.fillAmount = (float)m_blueFlag.hp / (float)m_blueFlag.hpMax;
                    if (m_blueFlagHpView.fillAmount < fPrevBlueValue)
                    {
                        bBaseAttaked = true;
                    }
                }
                else
                {
                    float fPrevRedValue = m_blueFlagHpView.fillAmount;
                    m_redFlagHpView.fillAmount = (float)m_blueFlag.hp / (float)m_blueFlag.hpMax;
                    m_blueFlagHpView.fillAmount = (float)m_redFlag.hp / (float)m_redFlag.hpMax;
                    if (m_blueFlagHpView.fillAmount < fPrevRedValue)
                    {
                        bBaseAttaked = true;
                    }
                }
            }
            // Alerts are limited to one per 5 s. m_fOldAttackTime starts at 0, so no alert fires
            // in the first 5 s of play. The 5 s gap is longer than the 4.2 s flash, so flash
            // coroutines do not overlap.
            if (bBaseAttaked && Time.time - m_fOldAttackTime > 5)
            {
                m_fOldAttackTime = Time.time;
                m_audioBaseAttaked.Play();
                StartCoroutine(AnimateBaseHp());
            }
        }      
    }
}
