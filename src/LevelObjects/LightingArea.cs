/*
 * Tints the scene's ambient ground colour while the camera's look point is near this object. Once
 * a second, CheckDist measures the horizontal distance from a point 25 units ahead of the main
 * camera to this transform. When that distance crosses m_fRadius in either direction, it flips
 * m_bActive and starts FillNewColor toward either m_color or the colour captured on enable.
 * FillNewColor blends from the current ambient colour in 0.05 s steps over m_fChangeTime. It stops
 * early once m_bActive no longer matches the state it was started for.
 */
using UnityEngine;
using System.Collections;

namespace LevelObjects
{
    public class LightingArea : MonoBehaviour
    {
        public float m_fRadius;
        public Color m_color;
        public float m_fChangeTime;
        bool m_bActive;

        private Color m_startColor;

        // Use this for initialization
        void OnEnable()
        {
            // Recaptured on every enable, so the colour restored on leaving is whatever ambient
            // value was current at that moment.
            m_startColor = RenderSettings.ambientGroundColor;
            StartCoroutine(CheckDist());
        }

        void OnDisable()
        {
            if (m_bActive)
                RenderSettings.ambientGroundColor = m_startColor;
            m_bActive = false;
        }

        IEnumerator FillNewColor(Color c, bool bActive)
        {
            yield return null;
            float fStartTime = Time.time;
            var start = RenderSettings.ambientGroundColor;
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                // The added 0.01 keeps the divisor above zero when m_fChangeTime is 0; with 2 s,
                // progress reaches 1 about 2.01 s after the start.
                float fProgress = (Time.time - fStartTime) / (m_fChangeTime + 0.01f);
                RenderSettings.ambientGroundColor = Color.Lerp(start, c, fProgress > 1 ? 1 : fProgress);
                if (fProgress > 1)
                    break;

                // Если область стала не активной, то прерываем рутину
                if (m_bActive != bActive)
                    break;
            }
            yield break;
        }

        IEnumerator CheckDist()
        {
            yield return null;
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                Vector3 vCamPos = Camera.main.transform.position + Camera.main.transform.forward * 25.0f;
                Vector3 vObjPos = transform.position;
                vCamPos.y = 0.0f;
                vObjPos.y = 0.0f;
                float fDist = Vector3.Distance(vCamPos, vObjPos);
                if ((fDist < m_fRadius) && m_bActive == false)
                {
                    m_bActive = true;
                    StartCoroutine(FillNewColor(m_color, m_bActive));
                }
                else if (fDist >= m_fRadius && m_bActive)
                {
                    m_bActive = false;
                    StartCoroutine(FillNewColor(m_startColor, m_bActive));
                }
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
