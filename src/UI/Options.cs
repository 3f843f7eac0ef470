/*
 * Settings dialog opened by OptionsBtn, which instantiates a fresh copy on each press. On Start
 * the dialog reads saved choices from PlayerPrefs, selects them in its dropdowns and applies them
 * right away. Apply re-applies every control and destroys the dialog, while Cancel only destroys
 * it. Each OnSelect method stores the index in PlayerPrefs, saves, and tells GameSettings or the
 * client settings to apply it. The region list stays locked until OnEnableDevMove.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using EntryPoint;
using Core.Huds;
using Reseption;

namespace UI
{
    [RequireComponent(typeof(ButtonContentAnimator))]
    public class OptionsBtn : MonoBehaviour
    {
        public OptionsDlg m_options;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnPress);
        }

        void OnPress()
        {
            // Each press creates a new dialog; the dialog destroys itself on Apply or Cancel.
            GameObject.Instantiate( m_options );
        }
    }

    public class OptionsDlg : MonoBehaviour
    {
        public Dropdown m_renderQualityList;
        public Dropdown m_regionList;
        public Dropdown m_soundList;
        public Dropdown m_enviromentList;
        public Transform m_controlsDlg;
        public Transform m_optionsDlg;
        /// <summary>
        /// Its value is stored only on Apply.
        /// </summary>
        public Toggle m_showFps;

        public void OnPressApply()
        {
            // FPS
            PlayerPrefs.SetInt("show_fps", m_showFps.isOn ? 1 : 0 );
            
            // Region
            OnSelectRegion( m_regionList.value );

            // Graphics
            OnSelectRenderQuality(m_renderQualityList.value); 
        
            // Save to prefs
            OnSelectAdditionalEnviroment(m_enviromentList.value);
            OnSelectSound(m_soundList.value);

            EntryPoint.AppEntry.DestroyGameObject(base.gameObject, 0);
        }

        public void OnPressCancel()
        {
            EntryPoint.AppEntry.DestroyGameObject(base.gameObject, 0);
        }

        public void OnOpenControlsDlg()
        {
            m_controlsDlg.gameObject.SetActive(true);
            m_optionsDlg.gameObject.SetActive(false);
        }

        public void OnCloseControlsDlg()
        {
            m_controlsDlg.gameObject.SetActive(false);
            m_optionsDlg.gameObject.SetActive(true);
        }

        public void OnEnableDevMove()
        {
            m_regionList.interactable = true;
        }

        /// <summary>
        /// Each index from 0 to 3 picks a server address; any other index keeps the current one,
        /// which is still stored along with that index.
        /// </summary>
        public void OnSelectRegion( int iItem )
        {
            switch (iItem)
            {
                case 0:
                    RcClient.Instance.Settings.ServerAddress = "game-server.example:5040";
                    break;
                case 1:
                    RcClient.Instance.Settings.ServerAddress = "10.10.11.101:5040";
                    break;
                case 2:
                    RcClient.Instance.Settings.ServerAddress = "test-server.example:5040";
                    break;
                case 3:
                    RcClient.Instance.Settings.ServerAddress = "10.10.11.106:5040";
                    break;
            }

            // The address goes under the GameSettings key, while the index under the
            // OptionsDlg-prefixed key restores the dropdown on the next open.
            PlayerPrefs.SetString(GameSettings.PlayerPrefs_Region, RcClient.Instance.Settings.ServerAddress);
            PlayerPrefs.SetInt( "OptionsDlg" + GameSettings.PlayerPrefs_Region, iItem);
            PlayerPrefs.Save();

            RcClient.Instance.Settings.FireOnServerAddressChagned();
        }

        public void OnSelectRenderQuality( int iItem )
        {
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_RenderQuality, iItem );
            PlayerPrefs.Save();

            GameSettings.ApplyRenderQuality();
        }

        public void OnSelectSound( int iItem )
        {            
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_Sound, iItem);
            PlayerPrefs.SetInt("OptionsDlg" + GameSettings.PlayerPrefs_Sound, iItem);
            PlayerPrefs.Save();

            GameSettings.ApplySound();
        }

        public void OnSelectAdditionalEnviroment(int iItem)
        {
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_AdditionalEnv, iItem);
            PlayerPrefs.SetInt("OptionsDlg" + GameSettings.PlayerPrefs_AdditionalEnv, iItem);
            PlayerPrefs.Save();

            GameSettings.ApplyAdditionalEnviroment();
        }

        // Use this for initialization
        void Start()
        {
            m_controlsDlg.gameObject.SetActive(false);
            m_optionsDlg.gameObject.SetActive(true);
            // The region list is locked each time the dialog opens, until OnEnableDevMove unlocks
            // it.
            m_regionList.interactable = false;

            // With nothing saved, defaults are region 2, quality 2, sound 0 and scenery 0. Each
            // value is applied at once, so opening and then cancelling still reapplies the saved
            // settings.
            int iValue = PlayerPrefs.GetInt("OptionsDlg" + GameSettings.PlayerPrefs_Region, 2);
            m_regionList.value = iValue;
            OnSelectRegion(iValue);

            // Render quality is read back from the GameSettings key itself, as no prefixed copy is
            // stored for it.
            iValue = PlayerPrefs.GetInt(GameSettings.PlayerPrefs_RenderQuality, 2);
            m_renderQualityList.value = iValue;
            OnSelectRenderQuality(iValue);            

            iValue = PlayerPrefs.GetInt("OptionsDlg" + GameSettings.PlayerPrefs_Sound, 0);
            m_soundList.value = iValue;
            OnSelectSound(iValue);

            iValue = PlayerPrefs.GetInt("OptionsDlg" + GameSettings.PlayerPrefs_AdditionalEnv, 0);
            m_enviromentList.value = iValue;
            OnSelectAdditionalEnviroment(iValue);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
