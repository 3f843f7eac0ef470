/*
 * Shares a screenshot of the whole screen when the attached Button is clicked. The click handler
 * is added in Start and removed in OnDestroy.
 */
#region

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UI
{
    public class SharedBtn : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            StartCoroutine(SaveScreenshot());
        }

        private IEnumerator SaveScreenshot()
        {
            // Waits for the end of the frame so that ReadPixels copies the fully rendered frame,
            // UI included.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            UM_ShareUtility.ShareMedia(string.Empty, "#WarBoxes", tex);
        }

        private void Update()
        {
        }
    }
}
