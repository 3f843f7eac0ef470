/*
 * Drives the social panel, switching between search, friends and channel views by toggling which
 * list container is active; each switch also hides the user info dialog. A search sends the typed
 * name to the server and fills the result list from the returned account-id-to-name map, and
 * pressing a result opens UserInfoDlg in its wait state until the user-info reply fills it. The
 * friends view rebuilds its items from the client's friend collection and sends removals through
 * RemoveFriendDlg.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Utils;
using MMO.Common.Operations;
using MMO.Client.Unity;
using Core;
using Reseption;

namespace UI.Social
{
    public class SocialDlg : MonoBehaviour
    {
        public Transform m_findList;
        public Transform m_friendList;
        public Transform m_channelList;
        public FindFriendItem m_findFriendItemPref;
        public RectTransform m_findFriendList;
        public Transform m_findFriendNameError;
        public InputField m_findFrienInput;
        public UserInfoDlg m_userInfoDlg;
        public FriendItem m_friendItemPref;
        public RemoveFriendDlg m_removeFriendDlg;

        /// <summary>
        /// Reads m_findFrienInput.text, not the str argument; the search view is shown first, so a
        /// rejected name stays on the search tab with the error visible.
        /// </summary>
        public void OnEndEditFindFriendName(string str)
        {
            m_userInfoDlg.gameObject.SetActive(false);
            m_findFriendNameError.gameObject.SetActive(false);

            m_findList.gameObject.SetActive(true);
            m_channelList.gameObject.SetActive(false);
            m_friendList.gameObject.SetActive(false);

            // A name of two characters such as "ab" stops here and sends no request, while "abc"
            // is sent.
            if (m_findFrienInput.text.Length < 3)
            {
                m_findFriendNameError.gameObject.SetActive(true);
                return;
            }

            Cl2Rc_FindFriend.SendRequest(RcClient.Instance.Rc, m_findFrienInput.text, OnResiveUserNames);
        }

        private void OnResiveUserNames(IOperationHandler handler, EOpRet eRet)
        {
            // Old results are removed before the return code is checked, so a failed search leaves
            // an empty list.
            for (int i = 0; i < m_findFriendList.childCount; ++i)
            {
                EntryPoint.AppEntry.DestroyGameObject(m_findFriendList.GetChild(i).gameObject);
            }

            if (eRet != EOpRet.eOR_OK)
                return;

            Cl2Rc_FindFriend.Handler oper = handler as Cl2Rc_FindFriend.Handler;
            if (oper != null && oper.Response.m_arNames.Count > 0)
            {
                foreach (var id in oper.Response.m_arNames.Keys)
                {
                    string name = oper.Response.m_arNames[id];

                    // create item
                    FindFriendItem item = Instantiate<FindFriendItem>(m_findFriendItemPref);
                    item.transform.SetParent(m_findFriendList, false);
                    item.m_name.text = name;
                    item.AccId = id;
                    // The lambda captures this iteration's item, so each button opens the info for
                    // its own account id.
                    item.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            OnPressSelectFindItem(item.AccId);
                        });
                }
            }
        }

        /// <summary>
        /// Id is set first so the dialog's add-friend action targets this account.
        /// </summary>
        private void OnPressSelectFindItem(int iAccId)
        {
            m_userInfoDlg.Id = iAccId;
            m_userInfoDlg.gameObject.SetActive(true);
            m_userInfoDlg.SetWait(true);
            Cl2Rc_GetUserInfo.SendRequest(RcClient.Instance.Rc, iAccId, OnResiveShowUserInfo);
        }

        private void OnResiveShowUserInfo(IOperationHandler handler, EOpRet eRet)
        {
            // A failed lookup closes the dialog rather than leaving it waiting.
            if (eRet != EOpRet.eOR_OK)
            {
                m_userInfoDlg.gameObject.SetActive(false);
                return;
            }

            Cl2Rc_GetUserInfo.Handler oper = handler as Cl2Rc_GetUserInfo.Handler;
            if (oper == null)
                return;

            // Assigned before SetWait(false), which decides the add-friend button from Online.
            m_userInfoDlg.Online = oper.Response.m_online;
            m_userInfoDlg.SetWait(false);
            m_userInfoDlg.m_name.text = oper.Response.m_name;
            m_userInfoDlg.m_online.text = oper.Response.m_online.ToString();
            m_userInfoDlg.m_level.text = Core.Game.Instance.Xp2LevelName(oper.Response.m_xp);
        }

        public void OnPressFriendList()
        {
            m_userInfoDlg.gameObject.SetActive(false);
            m_findList.gameObject.SetActive(false);
            m_channelList.gameObject.SetActive(false);
            m_friendList.gameObject.SetActive(true);
            ShowFriends();
        }

        private void ShowFriends()
        {
            // The list is rebuilt from scratch on each call, including after a removal reply.
            for (int i = 0; i < m_friendList.childCount; ++i)
            {
                EntryPoint.AppEntry.DestroyGameObject(m_friendList.GetChild(i).gameObject);
            }

            foreach (FriendInfo friend in RcClient.Instance.Rc.Friends)
            {
                // The closures below capture this local, so each remove button keeps its own
                // friend.
                FriendInfo info = friend;
                FriendItem item = Instantiate<FriendItem>(m_friendItemPref);
                item.transform.SetParent(m_friendList, false);
                item.m_name.text = info.name;
                // The removal asks first; the list is shown again once the server has answered.
                item.m_removeButton.onClick.AddListener(() =>
                    {
                        // The confirm action sends the removal by account id and rebuilds the list
                        // on any reply, whatever its return code.
                        m_removeFriendDlg.Setup(info, () =>
                            Cl2Rc_RemoveFriend.SendRequest(RcClient.Instance.Rc, info.accountId, (handler, eRet) => ShowFriends()));
                        m_removeFriendDlg.gameObject.SetActive(true);
                    });
            }
        }

        public void OnPressChannelList()
        {
            m_userInfoDlg.gameObject.SetActive(false);
            m_findList.gameObject.SetActive(false);
            m_channelList.gameObject.SetActive(true);
            m_friendList.gameObject.SetActive(false);
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
