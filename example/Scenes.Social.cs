// The hangar's group, social and account dialogs: the group slots with the vehicle list's ready
// and start buttons, the social dialog (friend search, user info, the friend row and removal dialog,
// channels, chat ban), the unread marker, the share button and the account migration offer.
using System.Linq;
using UI;
using UI.Group;
using UI.Social;
using UI.Social.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The header's share and social buttons come first, then the group slots and vehicle list
        /// buttons, then the social dialog, and last the migrate window's two buttons, which call
        /// that window's own handlers.
        /// </summary>
        static partial void BuildSocial(SelectCharacterScreen screen, HangarController hangar)
        {
            var header = screen.m_header;
            // The share button gets a null handler, so Wiring.Button adds no click listener. Any
            // behaviour on press comes from the SharedBtn component added to the same object.
            Wiring.Button(header, "Share", null).gameObject.AddComponent<SharedBtn>();
            var socialBtn = Wiring.Button(header, "Social", screen.OnPressShowSocialBtn);
            // The unread marker sits on the social button. Its m_content is a separate label under
            // the header, not a child of the button.
            var unread = socialBtn.gameObject.AddComponent<ActiveIfNotReadMsg>();
            unread.m_content = Wiring.Label(header, "Unread", "new messages").transform;

            BuildGroup(screen, hangar);
            BuildSocialDlg(screen);

            var migrate = screen.m_migrateWindow;
            Wiring.Button(migrate.transform, "Migrate", migrate.OnMigrate);
            Wiring.Button(migrate.transform, "CancelMigrate", migrate.OnCancel);
        }

        static void BuildGroup(SelectCharacterScreen screen, HangarController hangar)
        {
            // m_canvasGroup is set before Fill, and Fill skips any field that is already assigned.
            // So this CanvasGroup, which sits on the dialog's own object, is kept, and depth 3
            // builds the other fields and their own fields.
            var group = Wiring.Child(screen.m_header, "GroupDlg").AddComponent<GroupDlg>();
            group.m_canvasGroup = group.gameObject.AddComponent<CanvasGroup>();
            Wiring.Fill(group, 3);
            foreach (var slot in group.m_arSlots)
            {
                // The state objects of each slot come from Fill one level down, so these labels
                // are placed under them.
                Wiring.Label(slot.m_stateFree, "Free", "free");
                Wiring.Label(slot.m_stateNoReady, "NotReady", "not ready");
                Wiring.Label(slot.m_stateReady, "Ready", "ready");
            }
            Wiring.Button(group.transform, "ExitGroup", group.OnPressExitGroup);

            // A VehicleList already under the screen is reused. Only when there is none is one
            // made under the hangar, pointed back at the screen and filled at depth 2, which gives
            // it the three buttons named below.
            var list = screen.GetComponentsInChildren<VehicleList>().FirstOrDefault();
            if (list == null)
            {
                list = Wiring.Child(hangar.transform, "VehicleList").AddComponent<VehicleList>();
                list.m_root = screen;
                Wiring.Fill(list, 2);
            }
            // Ready and NotReady both call the same screen handler.
            Name(list.m_readyBtn, "Ready", screen.OnPressStartReady);
            Name(list.m_notReadyBtn, "NotReady", screen.OnPressStartReady);
            Name(list.m_startGroupBtn, "StartGroup", screen.OnPressStartBtn);
        }

        /// <summary>
        /// Name renames a button and adds the handler only when the button has no listener yet. A
        /// list that already carries its own wiring keeps it, and building twice never adds a
        /// second handler.
        /// </summary>
        static void Name(Button b, string name, UnityEngine.Events.UnityAction onClick)
        {
            b.name = name;
            if (b.onClick.ListenerCount == 0) b.onClick.AddListener(onClick);
        }

        static void BuildSocialDlg(SelectCharacterScreen screen)
        {
            var social = screen.m_social;
            // The user info dialog is filled here first, because the lines below read its fields.
            Wiring.Fill(social.m_userInfoDlg, 2);
            Wiring.Button(social.transform, "BackSocial", screen.OnPressBackSocialBtn);
            Wiring.Button(social.transform, "Friends", social.OnPressFriendList);
            Wiring.Button(social.transform, "Channels", social.OnPressChannelList);
            social.m_findFrienInput.name = "FindFriend";
            social.m_findFrienInput.onEndEdit.AddListener(social.OnEndEditFindFriendName);
            // The result list and the name error are moved under m_findList, so hiding m_findList
            // at the end hides them too.
            social.m_findFriendList.SetParent(social.m_findList, false);
            social.m_findFriendNameError.SetParent(social.m_findList, false);
            Wiring.Label(social.m_findFriendNameError, "NameErrorText", "Enter at least 3 letters");
            var item = Wiring.Prefab<FindFriendItem>("FindFriendItem");
            item.gameObject.AddComponent<Button>();
            // The row item gets a Button of its own, and its name text is moved under a new "Row"
            // child.
            item.m_name.transform.SetParent(Wiring.Child(item.transform, "Row").transform, false);
            social.m_findFriendItemPref = item;
            // The friend row object already in the field is destroyed at once. It is replaced by a
            // prefab kept out of the scene, which Instantiate copies for each row.
            Object.DestroyImmediate(social.m_friendItemPref.gameObject);
            social.m_friendItemPref = Wiring.Prefab<FriendItem>("Friend");
            social.m_friendItemPref.m_removeButton.name = "RemoveFriend";

            var info = social.m_userInfoDlg;
            // Name, online state and level are moved under m_complite, where the BanUser button
            // also goes.
            foreach (var t in new Component[] { info.m_name, info.m_online, info.m_level })
                t.transform.SetParent(info.m_complite, false);
            Wiring.Label(info.m_wait, "WaitText", "Please wait...");
            info.m_buttonAddFriend.name = "AddFriend";
            info.m_buttonAddFriend.gameObject.AddComponent<Button>().onClick.AddListener(info.OnPressAddToFriend);
            Wiring.Button(info.transform, "CloseUserInfo", info.OnPressExit);

            var hammer = Wiring.Add<ChatBanHammerDlg>(social.transform, "ChatBanHammerDlg", 1);
            // The user name and Id are read when the button is pressed, not when it is built. The
            // ban dialog therefore targets whichever user the info dialog shows at that moment,
            // then opens.
            Wiring.Button(info.m_complite, "BanUser", () => { hammer.UserName = info.m_name.text; hammer.AcclId = info.Id; hammer.gameObject.SetActive(true); });
            Wiring.Button(hammer.transform, "BanHammer", hammer.OnActivateBanHammer);
            // The two buttons pass 1 and 24 to Ban, matching their names.
            Wiring.Button(hammer.m_buttons, "Ban1h", () => hammer.Ban(1));
            Wiring.Button(hammer.m_buttons, "Ban24h", () => hammer.Ban(24));
            Wiring.Button(hammer.transform, "CloseBan", hammer.Exit);

            foreach (var name in new[] { "General", "Trade" })
            {
                var channel = Wiring.Add<ChannelItemView>(social.m_channelList, "Channel" + name, 1);
                // The id is the child count after the item is added. If the list starts empty,
                // General gets 1 and Trade gets 2.
                channel.m_chatChannelId = social.m_channelList.childCount;
                channel.m_channelName.text = name;
                channel.m_noactive.gameObject.SetActive(false);
            }

            var remove = social.m_removeFriendDlg;
            remove.name = "RemoveFriendDlg";
            Wiring.Fill(remove, 1);
            Wiring.Button(remove.transform, "RemoveOk", remove.OnPressOk);
            Wiring.Button(remove.transform, "RemoveCancel", remove.OnPressCancel);

            // Everything is hidden only after it is built. The ban dialog stays hidden until
            // BanUser activates it.
            foreach (var hidden in new Component[] { social.m_findList, social.m_channelList, social.m_userInfoDlg, hammer, remove })
                hidden.gameObject.SetActive(false);
        }
    }
}
