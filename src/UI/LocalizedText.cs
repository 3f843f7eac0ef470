/*
 * Keeps one shared key-to-text table for the selected language, built from StaticDb, and writes
 * translations into the Text or Dropdown on the same object. Each enabled component subscribes to
 * a static event in OnEnable and leaves it in OnDisable. SelectLanguage saves the choice and
 * raises that event, and each handler calls Init, which rebuilds the table only when the selected
 * language differs from the loaded one. The static GetText calls Init too.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI
{
    public class LocalizedText : MonoBehaviour
    {
        static System.Action s_onLanguageChanged;

        /// <summary>
        /// Shared by all instances; holds only the loaded language, and Init clears and refills it.
        /// </summary>
        static Dictionary<string, string> s_arDb = new Dictionary<string, string>();
        /// <summary>
        /// Starts as NOT_INITED so the first Init never matches the selected language and always
        /// loads.
        /// </summary>
        static ELanguage s_eCurrLanguage = ELanguage.NOT_INITED;
        static ELanguage s_eSelectedLanguage = ELanguage.RU;

        public static ELanguage Language { get { return s_eSelectedLanguage; } }

        /// <summary>
        /// An empty or null key gives an empty string; any other key missing from the table throws
        /// KeyNotFoundException.
        /// </summary>
        public static string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

            Init();
            return s_arDb[key];
        }

        public string m_strKey;        
        public bool m_capitalize;
        /// <summary>
        /// Original option texts, captured once and used as lookup keys on every change, since the
        /// live option texts are replaced with translations.
        /// </summary>
        private List<string> m_arDDOptions;

        private string GetTextAndApplyModificators(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;

             string originalTxt = s_arDb[key];
             if (m_capitalize)
                 originalTxt = originalTxt.ToUpper();

             return originalTxt;
        }

        public static void SelectLanguage(ELanguage eLang)
        {
            s_eSelectedLanguage = eLang;

            PlayerPrefs.SetInt("language", (int)s_eSelectedLanguage);
            PlayerPrefs.Save();

            if (s_onLanguageChanged != null)
                s_onLanguageChanged();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key in StaticDb; a language outside the three cases
        /// leaves the table empty.
        /// </summary>
        static void Init()
        {
            if (s_eCurrLanguage == s_eSelectedLanguage)
                return;

            s_eCurrLanguage = s_eSelectedLanguage;
            s_arDb.Clear();
    
            foreach( var text in StaticDb.Instance.text )
            {
                switch (s_eCurrLanguage)
                {
                    case ELanguage.RU:
                        s_arDb.Add(text.Value.key.Value, text.Value.ru.Value);
                        break;
                    case ELanguage.EN:
                        s_arDb.Add(text.Value.key.Value, text.Value.en.Value);
                        break;
                    case ELanguage.PL:
                        s_arDb.Add(text.Value.key.Value, text.Value.pl.Value);
                        break;
                }
            }
        }

        void OnEnable()
        {
            // Refreshing before subscribing lets a component enabled after a switch still show the
            // current language.
            OnChangeLanguage();

            s_onLanguageChanged += OnChangeLanguage;
        }

        void OnChangeLanguage()
        {
            Init();
            
            if (GetComponent<Text>() != null)
            {
                GetComponent<Text>().text = GetTextAndApplyModificators(m_strKey);
            }

            if (GetComponent<Dropdown>() != null)
            {
                Dropdown dropBox = GetComponent<Dropdown>();
                if (m_arDDOptions == null)
                {
                    m_arDDOptions = new List<string>();

                    foreach (Dropdown.OptionData opData in dropBox.options)
                        m_arDDOptions.Add(opData.text);
                }

                for (int i = 0; i < dropBox.options.Count; i++)
                    dropBox.options[i].text = GetTextAndApplyModificators(m_arDDOptions[i]);

                // hack for non updating dropdown visuals.
                int iCurrVal = dropBox.value;
                dropBox.value = 0;
                dropBox.value = 1;
                dropBox.value = iCurrVal;
            }
        }

        void OnDisable()
        {
            s_onLanguageChanged -= OnChangeLanguage;
        }
    }
}
