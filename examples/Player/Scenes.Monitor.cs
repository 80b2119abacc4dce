// The Monitor scene (JDC_Monitor): its start page, the pages it registers, the objects it holds
// (MonitorGlobal, the page music, the join/leave notices) and the page prefabs whose serialized
// fields point at other prefabs or need a component the prefab rule can't pick.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void MonitorPages()
        {
            Pages(AppMode.Monitor, PageEnum.MONITOR_START_GAME,
                PageEnum.MOBILE_LOADING_PAGE, "page_loading",
                PageEnum.MONITOR_START_GAME, "monitor_start_game",
                PageEnum.AGREEMENTS_DETAIL_PAGE, "monitor_agreements_detail",
                PageEnum.MONITOR_SETTING_PANEL, "monitor_setting_panel",
                PageEnum.LINK_ID_SHOW, "monitor_link_id_show",
                PageEnum.CHOOSE_SONG_WITH_PLAYERS, "monitor_choose_song",
                PageEnum.MONITOR_AVATAR_ROOM, "monitor_avatar_room",
                PageEnum.MONITOR_COACH_ROOM, "monitor_coach_room",
                PageEnum.ROOM_PLAYER_MANAGE, "monitor_room_player_manage",
                PageEnum.PLAYING, "monitor_playing",
                PageEnum.MONITOR_PLAYER_RESULT, "monitor_player_result",
                PageEnum.SONG_MANAGE_PAGE, "monitor_song_manage");
            SceneObjects(AppMode.Monitor, () =>
            {
                Spawn<SolnoNor.MonitorGlobal>("MonitorGlobal");
                Spawn<MonitorBGMManager>("MonitorBGMManager");
                GameObject notices = Spawn<RoomPlayerJoinLeaveInfo>("RoomPlayerJoinLeaveInfo",
                    n => Set(n, "infoLinkProperty", Link("monitor_join_leave_item")));
                notices.transform.SetParent(GameObject.FindGameObjectWithTag("TopCanvas").transform, false);
            });

            // The song choice and the CASUAL avatar room are phone-driven; the TV's code has no page
            // class for them, so they are blank pages.
            Resources.Add("UI/Monitor/ChooseSongWithPlayers", PageAsset<MonoBehaviourPanel>("ChooseSongWithPlayers").gameObject);
            Resources.Add("UI/Monitor/MonitorAvatarRoom", PageAsset<MonoBehaviourPanel>("MonitorAvatarRoom").gameObject);

            SolnoNor.SettingPanel setting = PageAsset<SolnoNor.SettingPanel>("SettingPanel");
            Give<MonitorAboutPanel>(setting, "aboutPanel");
            foreach (string menu in new[] { "displayMenu", "screenMenu" })
            {
                Dropdown dropdown = (Dropdown)Get(setting, menu);
                for (int i = menu == "displayMenu" ? 8 : 2; i > 0; i--) dropdown.options.Add(new Dropdown.OptionData());
            }
            Child((GameObject)Get(setting, "qcSettingPanel"), "songManageButton").AddComponent<SongManageButton>();
            Resources.Add("UI/Monitor/SettingPanel", setting.gameObject);

            Resources.Add("UI/Monitor/CoachRoom", CoachRoom());
            Resources.Add("UI/Monitor/PlayingPage", PlayingPage());
            Resources.Add("UI/Monitor/RoomPlayersManageView", ManageView());
            Resources.Add("UI/Monitor/MonitorPlayerResult", ResultPage());
            Resources.Add("UI/Monitor/SongManagePage", SongManage());
        }

        /// <summary>A prefab asset whose root carries T (named exactly, where several namespaces share the
        /// class name), with its serialized fields filled by the prefab rule.</summary>
        private static T PageAsset<T>(string name) where T : Component
        {
            GameObject go = Engine.CreateAsset(name);
            T c = go.AddComponent<T>();
            Prefabs.FillSerializedFields(c, 3);
            return c;
        }

        /// <summary>Puts T on the child object the prefab rule made for a GameObject field.</summary>
        private static T Give<T>(Component owner, string field) where T : Component
        {
            GameObject go = (GameObject)Get(owner, field);
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Prefabs.FillSerializedFields(c, 2);
            return c;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = Engine.CreateAsset(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>Puts a T on each of the child objects the prefab rule made for these GameObject fields.</summary>
        private static void Parts<T>(Component owner, params string[] fields) where T : Component
        {
            foreach (string field in fields) ((GameObject)Get(owner, field)).AddComponent<T>();
        }

        /// <summary>Points a prefab field at a prefab asset of its own whose root carries T.</summary>
        private static T PrefabField<T>(Component owner, string field) where T : Component
        {
            T c = PageAsset<T>(field);
            Set(owner, field, c.gameObject);
            return c;
        }

        private static object Get(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static GameObject CoachRoom()
        {
            MonitorCoachRoom room = PageAsset<MonitorCoachRoom>("CoachRoom");
            Child(room.gameObject, "CoachContainer");
            Give<MonitorSongInfo>(room, "monitorSongBar");
            SolnoNor.MonitorModeTopBar bar = Give<SolnoNor.MonitorModeTopBar>(room, "monitorModeTopBar");
            PlayerRoomAvatar avatar = PrefabField<PlayerRoomAvatar>(bar, "avatarPrefab");
            Set(avatar, "textNames", new[] { Child(avatar.gameObject, "playerName").AddComponent<Text>() });
            Give<MonitorModeTopBarMenu>(room, "monitorModeTopBar");
            MonitorCoachModel model = PrefabField<MonitorCoachModel>(room, "monitorCoachModel");
            PrefabField<PlayerRoomAvatar>(model, "selectTipsPrefab");
            ((Component)Get(room, "binkWrapper")).gameObject.AddComponent<MediaPlayerCtrl>();
            return room.gameObject;
        }

        private static GameObject PlayingPage()
        {
            SolnoNor.PlayingPage page = PageAsset<SolnoNor.PlayingPage>("PlayingPage");
            Parts<Animator>(PrefabField<ScoreBarStar>(page, "starPrefab"), "bottomStar", "lightStar");
            SolnoNor.GameVideoController video = (SolnoNor.GameVideoController)Get(page, "videoController");
            PrefabField<LyricsOneLineShow>((Component)Get(video, "lyricsShow"), "oneLinePrefab");
            PrefabField<TelsaNor.ScoreBar>(page, "barPrefab");
            PlayerGameAvatar avatar = PrefabField<PlayerGameAvatar>(page, "avatarPrefab");
            Parts<Animator>(PrefabField<ScoreBarStar>(avatar, "starPrefab"), "bottomStar", "lightStar");
            foreach (string field in new[] { "ratingPrefab", "ratingLightPrefab" })
            {
                GameObject[] ratings = new GameObject[Enum.GetValues(typeof(DanceRatingType)).Length - 1];
                for (int i = 0; i < ratings.Length; i++) ratings[i] = Engine.CreateAsset(field + "_" + (DanceRatingType)i);
                Set(avatar, field, ratings);
            }
            DancePictoPanel pictos = (DancePictoPanel)Get(video, "pictoPanel");
            PrefabField<DancePicto>(pictos, "pictoPrefab");
            PrefabField<AutoDanceRedPoint>(pictos, "autoDanceRedPointPrefab");
            Give<SolnoNor.GameInfoShowPanel>(page, "infoShowPanel");
            SolnoNor.GameImportantInfoPopup popup = Child(page.gameObject, "importantInfoPopup").AddComponent<SolnoNor.GameImportantInfoPopup>();
            Set(popup, "playingPage", page);
            Prefabs.FillSerializedFields(popup, 1);
            PrefabField<SolnoNor.GameImportantInfoItem>(popup, "popupPrefab");
            return page.gameObject;
        }

        private static GameObject ManageView()
        {
            RoomPlayersManageView view = PageAsset<RoomPlayersManageView>("RoomPlayersManageView");
            PrefabField<RoomPlayersManageItem>(view, "playerItemPrefab");
            return view.gameObject;
        }

        private static GameObject ResultPage()
        {
            MonitorPlayerResult page = PageAsset<MonitorPlayerResult>("MonitorPlayerResult");
            foreach (string field in new[] { "normalPlayerInfoPrefab", "onlyOnePlayerInfoPrefab", "lessFourPlayerInfoPrefab" })
            {
                MonitorResultPlayerInfo row = PrefabField<MonitorResultPlayerInfo>(page, field);
                Give<GameResultColorPanel>(row, "colorPanel");
                row.gameObject.AddComponent<LayoutElement>();
            }
            Child(Give<MonitorSongInfo>(page, "songBar").gameObject, "songeffect");
            Parts<ContentSizeFitter>(page, "contentContainer");
            Give<JalveVia.AvatarBodyPanel>(page, "firstPlayerAvatarBody");
            Child(Child(Child(page.gameObject, "PlayerList"), "Viewport"), "Content");
            return page.gameObject;
        }

        private static GameObject SongManage()
        {
            TelsaNor.SongManagePage page = PageAsset<TelsaNor.SongManagePage>("SongManagePage");
            TelsaNor.SongManageItem item = PrefabField<TelsaNor.SongManageItem>(page, "songManageItemPrefab");
            ((Component)Get(item, "lowBg")).gameObject.AddComponent<Button>();
            return page.gameObject;
        }
    }
}
