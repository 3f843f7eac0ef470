/*
 * Connection settings of a server (address and application name) and the player's options kept
 * in PlayerPrefs, with the methods that apply the saved options to the engine.
 */
using System;
using UnityEngine;

namespace Core
{
    public class GameSettings
    {
        public const string PlayerPrefs_Region = "Region";
        public const string PlayerPrefs_RenderQuality = "RenderQuality";
        public const string PlayerPrefs_Sound = "Sound";
        public const string PlayerPrefs_AdditionalEnv = "AdditionalEnv";
        public const string PlayerPrefs_ControlId = "ControlId";

        public string ServerAddress { get; set; }
        public string ApplicationName { get; set; }

        public event Action onServerAddressChanged;

        public void FireOnServerAddressChagned()
        {
            if (onServerAddressChanged != null)
                onServerAddressChanged();
        }

        /// <summary>Sound option 0 is on, any other is off.</summary>
        public static void ApplySound()
        {
            AudioListener.volume = PlayerPrefs.GetInt(PlayerPrefs_Sound, 0) == 0 ? 1f : 0f;
        }

        public static void ApplyRenderQuality()
        {
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt(PlayerPrefs_RenderQuality, 2));
        }

        /// <summary>Scenery option 0 shows the objects tagged AdditionalEnviroment, any other hides them.</summary>
        public static void ApplyAdditionalEnviroment()
        {
            bool show = PlayerPrefs.GetInt(PlayerPrefs_AdditionalEnv, 0) == 0;
            foreach (var go in GameObject.FindGameObjectsWithTag("AdditionalEnviroment"))
                go.SetActive(show);
        }
    }
}
