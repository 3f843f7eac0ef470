/*
 * The application's entry object. It owns the reception client for the whole run, pumps it
 * every frame, and is the one place that destroys game objects: a pooled object is handed back
 * to its pool instead.
 */
using Reseption;
using UnityEngine;

namespace EntryPoint
{
    public class AppEntry : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // The language chosen in the options is saved by LocalizedText; the program starts in it.
            UI.LocalizedText.SelectLanguage((UI.ELanguage)PlayerPrefs.GetInt("language", (int)UI.LocalizedText.Language));
        }

        void Update()
        {
            RcClient.Instance.OnUpdate();
            if (Core.Game.Instance.NetGame != null)
                Core.Game.Instance.NetGame.Update();
        }

        public static void DestroyGameObject(GameObject go, float delay = 0f)
        {
            if (go == null)
                return;
            var pooled = go.GetComponent<Utils.ObjectInPool>();
            if (pooled != null)
                pooled.SetNoUse(delay);
            else
                Destroy(go, delay);
        }
    }
}
