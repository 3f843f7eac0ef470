/*
 * A confirmation dialog for removing a friend. Setup puts the friend's name into the localized
 * warning and stores the action that OnPressOk runs before hiding the dialog; cancel only hides
 * it.
 */
using UnityEngine;
using MMO.Client.Unity.Reseption;
using System;
using UnityEngine.UI;

namespace UI
{
	public class RemoveFriendDlg : MonoBehaviour 
	{
		public Text m_WarningText;
		private Action m_OkCallback = null;

		public void OnPressOk()
		{
            if (m_OkCallback != null)
			    m_OkCallback();
			gameObject.SetActive (false);
		}
		public void OnPressCancel()
		{
			gameObject.SetActive (false);
		}
		public void Setup(FriendInfo friendInfo, Action okCallback)
		{
			m_WarningText.text = string.Format(LocalizedText.GetText ("LABLE.FRIEND.DELETE"), friendInfo.name);
			m_OkCallback = okCallback;
		}
	}
}
