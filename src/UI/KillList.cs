/*
 * Shows a kill feed. Each kill event adds an entry under this object with the localized killer and
 * target names, and each entry is destroyed after three seconds.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;

namespace UI
{
    public class KillList : MonoBehaviour
    {
        public KillListElement          m_cellPref;



        void Start()
        {
            // Subscribed here and removed in OnDestroy, so the feed reacts only while it exists.
            Game.Instance.GameRules_OnKill += OnKill;
        }

        void OnDestroy()
        {
            Game.Instance.GameRules_OnKill -= OnKill;
        }

        void OnKill(string killer, string target)
        {
            KillListElement elem = Object.Instantiate<KillListElement>(m_cellPref);
            elem.transform.SetParent(this.transform);
            elem.m_killer.GetComponent<Text>().text = Game.Instance.LocalizeString(killer, false);
            elem.m_target.GetComponent<Text>().text = Game.Instance.LocalizeString(target, false);

            // The entry removes itself after 3 seconds, so entries do not pile up.
            EntryPoint.AppEntry.DestroyGameObject(elem.gameObject, 3.0f);
        }
    }
}
