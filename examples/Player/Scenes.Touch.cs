// The Touch scene (JDC_Touch): its start page (the touch song list, where PauseMenu, GameResult and
// Tutorial go back to), the pages it registers, the scene-wide touch managers, and the page prefabs
// whose serialized fields must point at other prefabs or at parts of the same page.
using System.Collections.Generic;
using TelbeLia;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        private static void TouchPages()
        {
            Pages(AppMode.Touch, PageEnum.TOUCH_SELECT_MAP,
                PageEnum.MOBILE_LOADING_PAGE, "page_loading",
                PageEnum.TOUCH_SELECT_MAP, "touch_select_map",
                PageEnum.TOUCH_CHOOSE_DIFFICULTY, "touch_choose_difficulty",
                PageEnum.TOUCH_CHOOSE_ITEM, "touch_choose_item",
                PageEnum.TOUCH_DANCEROOM, "touch_danceroom",
                PageEnum.TOUCH_GAMERESULT, "touch_gameresult",
                PageEnum.TOUCH_SONG_MANAGE, "touch_song_manage",
                PageEnum.TOUCH_TUTORIAL, "touch_tutorial");
            SceneObjects(AppMode.Touch, TouchScene);
            Resources.Add("UI/Touch/ChooseSongMobileTouch", TouchSongList());
            Resources.Add("UI/Touch/ChooseDifficulty", TouchDifficulty());
            Resources.Add("UI/Touch/ChooseItem", TouchChooseItem());
            Resources.Add("UI/Touch/DancerRoom2", TouchDanceRoom());
            Resources.Add("UI/Touch/SongManagePageTouch", TouchSongManage());
            Resources.Add("UI/Touch/GameResult", TouchResult());
            Resources.Add("UI/Touch/TouchTutorial", TouchTutorial());
        }

        /// <summary>The scene's touch managers: navigation, the touch song list, the boosters, the music,
        /// and the common UI panel with the top bar.</summary>
        private static void TouchScene()
        {
            Camera camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            camera.orthographic = true;   // the UI camera, one unit a pixel: a swipe's length is in the touch area's units
            camera.orthographicSize = Screen.height / 2f;
            Spawn<NavigationController>("NavigationController", n => n.m_mainCamera = camera);
            Spawn<TouchSongData>("TouchSongData", d =>
            {
                d.songListAsset = Link("touch_song_list");
                d.noteAsset = Link("touch_notes");
                d.audioAsset = Link("touch_audio");
                d.songGestureSampleAsset = Link("touch_gesture");
            });
            Spawn<BoosterManager>("BoosterManager");
            Spawn<TouchBGMManager>("TouchBGMManager");
            Spawn<DanceCommonUIPanel>("DanceCommonUIPanel", p => Set(p, "topBarPrefab", Link("topbar")));
            GameObject canvas = GameObject.FindGameObjectWithTag("MainCanvas");
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<CanvasScalerMgr>();
        }

        // ---- helpers ----
        /// <summary>A part made by the prefab rule, renamed and put under parent.</summary>
        private static T TouchPart<T>(GameObject parent, string name) where T : Component
        {
            GameObject go = Prefabs.Create(typeof(T).Name);
            go.name = name;
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>();
        }

        private static T TouchGet<T>(object target, string field)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Points a serialized field at value, dropping the part the prefab rule made for it.</summary>
        private static void TouchSwap(object target, string field, object value)
        {
            object old = TouchGet<object>(target, field);
            Set(target, field, value);
            GameObject made = old as GameObject ?? (old as Component)?.gameObject;
            GameObject now = value as GameObject ?? (value as Component)?.gameObject;
            if (made != null && made != now) UnityEngine.Object.DestroyImmediate(made, true);
        }

        private static void TouchRename(object target, string field, string name)
        {
            object o = TouchGet<object>(target, field);
            GameObject go = o as GameObject ?? ((Component)o).gameObject;
            go.name = name;
        }

        /// <summary>A rating effect prefab: the Animator Scores turns on sits on a child.</summary>
        private static GameObject TouchAnimated(string name)
        {
            GameObject root = Engine.CreateAsset(name);
            GameObject holder = Engine.CreateAsset("anim");
            holder.transform.SetParent(root.transform, false);
            holder.AddComponent<Animator>();
            return root;
        }

        // ---- pages ----
        private static GameObject TouchSongList()
        {
            GameObject page = Prefabs.Create("ChooseSongMobileTouch");
            ChooseSongMobileTouch script = page.GetComponent<ChooseSongMobileTouch>();
            TouchRename(script, "m_backButton", "touchBackButton");
            TouchRename(script, "m_songManagementButton", "songManageButton");
            SongIntroduceTouch intro = TouchPart<SongIntroduceTouch>(page, "songIntroduce");
            TouchSwap(script, "songIntroduce", intro.gameObject);
            ChooseSongList list = TouchGet<ChooseSongList>(script, "listView");
            PartyScroll(TouchGet<ScrollView>(list, "scrollView").gameObject, true);
            GameObject row = Prefabs.Create("ChooseSongRowTouch");
            PartyScroll(PartyChild(row, "songs"), false);
            row.AddComponent<LayoutElement>();
            GameObject item = Prefabs.Create("ChooseSongItemTouch");
            item.name = "touchSongItem";
            item.AddComponent<LayoutElement>();
            Set(item.GetComponent<ChooseSongItemTouch>(), "buttons", new[] { item.AddComponent<Button>() });
            TouchSwap(list, "listRowPrefab", row);
            TouchSwap(list, "listItemPrefab", item);
            return page;
        }

        private static GameObject TouchDifficulty()
        {
            GameObject page = Prefabs.Create("ChooseDifficulty");
            foreach (string level in new[] { "easy", "normal", "hard" })
            {
                DifficultyElement element = TouchPart<DifficultyElement>(page, level);
                TouchSwap(element, "m_chooseDifficulty", page.GetComponent<ChooseDifficulty>());
                TouchRename(element, "m_enterButton", "enter_" + level);
            }
            return page;
        }

        private static GameObject TouchChooseItem()
        {
            GameObject page = Prefabs.Create("ChooseItem");
            ChooseItem script = page.GetComponent<ChooseItem>();
            RankList rank = TouchGet<RankList>(script, "m_rankList");
            TouchSwap(script, "m_rankPage", rank.gameObject);
            rank.gameObject.SetActive(false);
            GameObject rankItem = Prefabs.Create("RankItem");
            Set(rankItem.GetComponent<RankItem>(), "m_playernames", new[] { MetaChild<Text>(rankItem, "rankPlayerName") });
            Set(rankItem.GetComponent<RankItem>(), "m_playerRank", new[] { MetaChild<Text>(rankItem, "rankNumber") });
            Set(rankItem.GetComponent<RankItem>(), "m_scores", new[] { MetaChild<Text>(rankItem, "rankScore") });
            Set(rankItem.GetComponent<RankItem>(), "m_playerAvatars", new[] { MetaChild<Image>(rankItem, "rankAvatar") });
            TouchSwap(rank, "m_rankItemPrefab", rankItem);
            ChooseItemList list = TouchPart<ChooseItemList>(page, "itemList");
            GameObject row = Prefabs.Create("ChooseItemRow");
            foreach (string f in new[] { "m_selectBtn", "m_disSelectBtn" }) TouchGet<GameObject>(row.GetComponent<ChooseItemRow>(), f).AddComponent<Button>();
            TouchRename(row.GetComponent<ChooseItemRow>(), "m_selectBtn", "selectBooster");
            TouchRename(row.GetComponent<ChooseItemRow>(), "m_disSelectBtn", "unselectBooster");
            TouchSwap(list, "m_itemRowPrefab", row);
            TouchPart<CurrencyCost>(page, "currencyCost");
            TouchPart<SongInfoDisplay>(page, "songInfo");
            SongDownloadController download = TouchPart<SongDownloadController>(page, "download");
            TouchSwap(download, "m_chooseItem", list);
            foreach (string f in new[] { "m_downloadBtn", "m_startBtn" })
            {
                GameObject b = TouchGet<GameObject>(download, f);
                b.AddComponent<Button>();
                b.name = f == "m_startBtn" ? "startTouchGame" : "downloadTouchSong";
            }
            return page;
        }

        /// <summary>The result page; its rating, light and award pictures are animated.</summary>
        private static GameObject TouchResult()
        {
            GameObject page = Prefabs.Create("GameResult");
            GameResult script = page.GetComponent<GameResult>();
            foreach (string f in new[] { "m_total_rating", "m_pinkLight", "m_Award" }) TouchGet<GameObject>(script, f).AddComponent<Animator>();
            TouchGet<GameObject>(script, "m_total_rating").AddComponent<Image>();
            return page;
        }

        private static GameObject TouchSongManage()
        {
            GameObject page = Prefabs.Create("SongManagePageTouch");
            TouchSwap(page.GetComponent<SongManagePageTouch>(), "m_songItemPrefab", Prefabs.Create("SongManageItemTouch"));
            TouchRename(page.GetComponent<SongManagePageTouch>(), "m_backButton", "songManageBack");
            return page;
        }

        /// <summary>The tutorial page: a plain panel carrying Tutorial, with one page of TutorialElement.</summary>
        private static GameObject TouchTutorial()
        {
            GameObject page = Engine.CreateAsset("TouchTutorial");
            page.AddComponent<MonoBehaviourPanel>();
            Tutorial tutorial = page.AddComponent<Tutorial>();
            Prefabs.FillSerializedFields(tutorial, 2);
            GameObject element = Prefabs.Create("TutorialElement");
            TouchRename(element.GetComponent<TutorialElement>(), "m_skipButton", "skipTutorial");
            TouchRename(element.GetComponent<TutorialElement>(), "m_nextButton", "nextTutorial");
            Set(tutorial, "m_tutorialPages", new[] { element });
            return page;
        }

        /// <summary>
        /// The game page: DancerRoom2 with NotesManager on its root (MovieSlider reads it there),
        /// the hint and recognizer creators, the score, fever, HP, pause and statistics parts wired
        /// to each other, and the screen area whose pointer-down goes to Recognizer.onPointClick.
        /// </summary>
        private static GameObject TouchDanceRoom()
        {
            GameObject page = Prefabs.Create("DancerRoom2");
            DancerRoom2 room = page.GetComponent<DancerRoom2>();
            NotesManager notes = page.AddComponent<NotesManager>();
            Prefabs.FillSerializedFields(notes, 2);
            GameObject hint = Prefabs.Create("MoveHint");
            hint.GetComponent<MoveHint>().ring.AddComponent<Animator>();
            hint.GetComponent<MoveHint>().highlight.AddComponent<Animator>();
            hint.GetComponent<MoveHint>().number.AddComponent<Image>();
            foreach (string f in new[] { "m_clickHintprefab", "m_dirHintprefab", "m_moveHintPrefab" }) TouchSwap(notes.m_ceCreator, f, hint);
            Recognizer recognizer = notes.m_recognizerCreator.gameObject.AddComponent<Recognizer>();
            ScreenPointerDown area = notes.m_recognizerCreator.gameObject.AddComponent<ScreenPointerDown>();
            area.recognizer = recognizer;

            BinkWrapper bink = TouchGet<BinkWrapper>(room, "binkMT");
            MovieSlider slider = TouchGet<MovieSlider>(room, "movieSlider");
            TouchSwap(slider, "m_binkMT", bink.gameObject);
            TouchSwap(slider, "m_binkwrapper", bink);
            TouchSwap(slider, "m_dancerroom", page);
            TouchSwap(recognizer, "m_movieslider", slider);

            HpBar hp = TouchGet<HpBar>(room, "hpBar");
            GameObject gameOver = Prefabs.Create("GameOver");
            TouchSwap(hp, "m_gameOverPrefab", gameOver);

            TouchGameStatisticManager stats = page.AddComponent<TouchGameStatisticManager>();
            Prefabs.FillSerializedFields(stats, 2);
            TouchSwap(stats, "hp", hp);
            TouchSwap(stats, "m_allcombo_effect", TouchGet<GameObject>(room, "allComboEffect"));
            TouchGet<GameObject>(room, "allComboEffect").AddComponent<AllComboEffect>();

            Scores scores = TouchPart<Scores>(page, "scores");
            TouchSwap(scores, "recognizer", recognizer);
            TouchSwap(scores, "gamestates", stats);
            foreach (string f in new[] { "YeahPrefab", "PerfectPrefab", "GoodPrefab", "OkPrefab", "MissPrefab" }) TouchSwap(scores, f, TouchAnimated(f));
            GameObject combo = Prefabs.Create("ComboDisplay");
            GameObject digit = Engine.CreateAsset("digit");
            digit.AddComponent<Image>();
            TouchSwap(TouchGet<SpecialText>(combo.GetComponent<ComboDisplay>(), "combonum"), "m_prefab", digit);
            TouchSwap(scores, "ComboPrefab", combo);
            GameObject scoreText = TouchGet<GameObject>(scores, "ScoreText");
            scoreText.AddComponent<Animator>();
            scoreText.AddComponent<Text>();

            TouchEffectController effects = TouchPart<TouchEffectController>(page, "touchEffects");
            TouchSwap(effects, "recognizer", recognizer);
            TouchSwap(effects, "scores", scores);
            TouchGet<GameObject>(effects, "dragEffect").AddComponent<TrailRenderer>();

            EnergyBar energy = TouchPart<EnergyBar>(page, "energyBar");
            TouchSwap(energy, "scores", scores);

            PauseGame pause = TouchPart<PauseGame>(page, "pauseGame");
            pause.m_popupmenu.SetActive(false);
            GameObject buttons = Engine.CreateAsset("buttons");
            buttons.transform.SetParent(pause.m_popupmenu.transform, false);
            string[] names = { "pauseBack", "pauseResume", "pauseRestart" };
            for (int i = 0; i < names.Length; i++)
            {
                GameObject b = Engine.CreateAsset(names[i]);
                b.AddComponent<Button>();
                b.AddComponent<PauseMenu>().type = i;
                b.transform.SetParent(buttons.transform, false);
            }

            TouchSwap(TouchPart<BoosterInGame>(page, "boosters"), "m_boosterPrefab", Prefabs.Create("BoosterInGameElement"));

            AnimatorEventManager events = TouchPart<AnimatorEventManager>(page, "gameStartTouchArea");
            events.gameObject.AddComponent<Animator>();
            TouchSwap(room, "gameStartTouchArea", events.GetComponent<Animator>());
            return page;
        }
    }

    /// <summary>
    /// Unity's EventSystem sending a pointer-down on the full-screen touch area to the handler the
    /// inspector binds there (Recognizer.onPointClick, which scores tap prompts).
    /// </summary>
    public class ScreenPointerDown : MonoBehaviour
    {
        public Recognizer recognizer;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0)) recognizer.onPointClick();
        }
    }
}
