/*
 * Builds every scene and shared asset in code. The constructor registers one builder per scene
 * name with the engine. Each builder first calls AddStarter, which creates the settings, track
 * packs, skin pack, game session and pool on its first call, then hands that same list to every
 * later scene's StarterScene. The builders then create objects, set the scripts' fields to them,
 * and make buttons whose persistent listeners name a method on a target script. Tiles, orbs,
 * tubes, track points, menu items and file rows become prefabs through the engine from freshly
 * built objects.
 */
using System.Collections.Generic;
using Com.TheFallenGames.OSA.CustomParams;
using TilesHop;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Your.Namespace.Here19May15034559971.Lists;

namespace Host
{
    /// <summary>
    /// Makes the assets and the three scenes out of the game's classes, as the engine would load
    /// them from the project: each object that a script's field holds is named after that field,
    /// each button after the method it calls. Art is a blank placeholder.
    /// </summary>
    public class Scenes
    {
        /// <summary>
        /// The menu reads this name to load the game scene, and the game builder is registered
        /// under the same constant, so the two cannot drift apart.
        /// </summary>
        public const string GameScene = "GameScene";

        private readonly string musicDir;
        private readonly bool paid;
        /// <summary>
        /// Null until the first scene is built; after that every scene receives the same asset
        /// objects, so state held in them carries over between scenes.
        /// </summary>
        private List<ScriptableObject> assets;

        public Scenes(string musicDir, bool paid)
        {
            this.musicDir = musicDir;
            this.paid = paid;
            Engine.RegisterScene("StartScene", BuildStartScene);
            Engine.RegisterScene("MenuScene", BuildMenuScene);
            Engine.RegisterScene(GameScene, BuildGameScene);
        }

        #region Helpers

        /// <summary>
        /// SetParent with false keeps the new object's local transform, so a child sits at its
        /// parent's origin; a child made active under an inactive parent is still hidden with it.
        /// </summary>
        private static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        private static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
        {
            return Make(name, parent, active).AddComponent<T>();
        }

        /// <summary>
        /// The listener is stored as a target, a method name and fixed arguments. The caller names
        /// the button's object, mostly after that method, and the click command finds the button by
        /// that name.
        /// </summary>
        private static Button MakeButton(string name, Transform parent, Object target, string method, params object[] args)
        {
            var button = Make<Button>(name, parent);
            button.onClick.AddPersistentListener(target, method, args);
            return button;
        }

        private static Transform Canvas(string name = "Canvas")
        {
            return Make<Canvas>(name).transform;
        }

        /// <summary>
        /// The objects are named name0, name1 and name2, so Stars("Star", ...) gives Star0 to
        /// Star2.
        /// </summary>
        private static GameObject[] Stars(string name, Transform parent, bool active)
        {
            var stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
                stars[i] = Make(name + i, parent, active);
            return stars;
        }

        private static BoxCollider Box(GameObject go, Vector3 size, bool isTrigger = false)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = isTrigger;
            return box;
        }

        #endregion

        #region Assets

        private void AddStarter()
        {
            // The assets are made once per Scenes instance; loading the menu or game scene after
            // the start scene reuses them rather than building a new session.
            assets = assets ?? MakeAssets();
            Make<StarterScene>("StarterScene").InitObjects = assets;
        }

        private List<ScriptableObject> MakeAssets()
        {
            // Each entry tunes one level. EASY sets only its scale and leaves the other fields at
            // their defaults. MEDIUM adds chances for moving, fake and long dark tiles, plus
            // batches of 5. HARD raises those chances and narrows tiles to 0.8 of their width and
            // depth.
            var complexities = ScriptableObject.CreateInstance<ComplexityConfig>();
            complexities.Complexities = new List<ComplexitySettings>
            {
                new ComplexitySettings { Complexity = Complexity.EASY, PlatformScale = Vector3.one },
                new ComplexitySettings
                {
                    Complexity = Complexity.MEDIUM, PlatformScale = Vector3.one, LongDarkChance = 0.1f,
                    MovePlatformChance = 0.15f, FakePlatformChance = 0.1f, BatchSize = 5,
                    CrossPlatformBatchChance = 0.05f, MovePlatformBatchChance = 0.05f
                },
                new ComplexitySettings
                {
                    Complexity = Complexity.HARD, PlatformScale = new Vector3(0.8f, 1, 0.8f), LongDarkChance = 0.15f,
                    MovePlatformChance = 0.2f, FakePlatformChance = 0.2f, BatchSize = 5, CrossPlatformBatchChance = 0.05f,
                    LongDarkPlatformBatchChance = 0.05f, MovePlatformBatchChance = 0.05f, FakePlatformBatchChance = 0.05f
                }
            };

            // The free pack covers score, ads and orb prices, one most-played track and all three
            // complexities; the paid pack holds two tracks, both priced by score at 0.
            var free = ScriptableObject.CreateInstance<ContentPack>();
            free.TrackPack = new ReorderableTracks
            {
                Track("First Steps", 120, Price.Type.SCORE, 0, false, Complexity.EASY),
                Track("The Hoppers - Most Played", 100, Price.Type.ADS, 0, true, Complexity.EASY),
                Track("Orb Groove", 128, Price.Type.ORBS, 100, false, Complexity.EASY, Complexity.MEDIUM),
                Track("Video Beat", 110, Price.Type.ADS, 1, false, Complexity.MEDIUM),
                Track("Score Climb", 124, Price.Type.SCORE, 1, false, Complexity.MEDIUM, Complexity.HARD),
            };
            var paidPack = ScriptableObject.CreateInstance<ContentPack>();
            paidPack.TrackPack = new ReorderableTracks
            {
                Track("First Steps", 120, Price.Type.SCORE, 0, false, Complexity.EASY),
                Track("Score Climb", 124, Price.Type.SCORE, 0, false, Complexity.MEDIUM, Complexity.HARD),
            };

            // The skin object gets a solid 0.5 box collider and two inactive effect children
            // before it becomes the only skin's prefab.
            var heroSkin = Make("HeroSkin");
            Box(heroSkin, new Vector3(0.5f, 0.5f, 0.5f));
            Make("FX_impact", heroSkin.transform, false);
            Make("FX_OnPickup", heroSkin.transform, false);
            var skins = ScriptableObject.CreateInstance<SkinPack>();
            skins.skins = new List<Skin>
            {
                new Skin { Name = "Ball", Price = new Price(), Icon = new Sprite("Ball"), Prefab = Engine.MakePrefab(heroSkin) }
            };

            var settings = ScriptableObject.CreateInstance<GameSettings>();
            // --paid clears isFreeVersion, and the music folder becomes the file browser's top
            // directory.
            settings.isFreeVersion = !paid;
            settings.FilebrowserTopDir = musicDir;
            // The jump rises from 0 to a peak of 1 halfway through and falls back to 0, leaving
            // with slope 4 and landing with slope -4, so a hop draws an arch.
            settings.JumpCurve = new AnimationCurve(new Keyframe(0, 0, 4, 4), new Keyframe(0.5f, 1), new Keyframe(1, 0, -4, -4));
            settings.Complexities = complexities;
            settings.FreeVersionPack = free;
            settings.PaidVersionPack = paidPack;
            settings.SkinPack = skins;

            return new List<ScriptableObject>
            {
                settings, complexities, free, paidPack, skins,
                ScriptableObject.CreateInstance<DataGameSession>(),
                ScriptableObject.CreateInstance<Pool>()
            };
        }

        /// <summary>
        /// 40 beats of silence, a long hop at beat 8, a hop over an orb at 14 and a fly section
        /// from beat 20.
        /// </summary>
        private static TrackData Track(string name, int bpm, Price.Type priceType, int price, bool mostPlayed, params Complexity[] complexity)
        {
            // At 8000 samples per second, the clip lasts 40 beats: 40 * 60 * 8000 / 120 = 160000
            // samples, or 20 seconds at 120 BPM. Integer division drops the remainder, so 110 BPM
            // gives 174545 samples.
            const int frequency = 8000;
            // Every track shares the same map string; they differ only in name, tempo, price,
            // most-played flag, complexity list and clip length.
            return new TrackData
            {
                Name = name,
                BPM = bpm,
                MostPlayed = mostPlayed,
                Price = new Price { PriceType = priceType, Value = price },
                MainThemClip = AudioClip.Create(name, 40 * 60 * frequency / bpm, 1, frequency, false),
                MainThemeMapString = "8-3,14,>20-6",
                Complexity = new List<Complexity>(complexity)
            };
        }

        #endregion

        private void BuildStartScene()
        {
            AddStarter();
            var controller = Make<StartSceneController>("StartSceneController");
            Transform canvas = Canvas();
            controller.LoadingScreen = Make("LoadingScreen", canvas);
            controller.DialogGDPR = Make("DialogGDPR", canvas);
            // Both buttons call OnClickResultGDPR, passing true for Accept and false for Decline,
            // so "click DialogGDPR/Accept" answers the dialog.
            MakeButton("Accept", controller.DialogGDPR.transform, controller, "OnClickResultGDPR", true);
            MakeButton("Decline", controller.DialogGDPR.transform, controller, "OnClickResultGDPR", false);
        }

        private void BuildMenuScene()
        {
            AddStarter();
            Transform canvas = Canvas();
            var menu = Make<MenuController>("MenuController", canvas);
            menu.GameSceneName = GameScene;
            menu.PreviewSource = menu.gameObject.AddComponent<AudioSource>();
            menu.ItemsParent = Make("Tracks", canvas).transform;
            // ItemPrefab gets a full menu item built once, with every Sprite field filled by name.
            menu.ItemPrefab = MakeMenuItem();
            menu.Toast = Make("Toast", canvas);
            menu.TextToast = Make<TextMeshProUGUI>("TextToast", menu.Toast.transform);
            // Named after its method, so "click OnClickAddTrack" reaches it.
            MakeButton("OnClickAddTrack", canvas, menu, "OnClickAddTrack");

            menu.FileBrowser = Make("FileBrowser", canvas);
            menu.FileBrowserList = menu.FileBrowser.AddComponent<BasicListAdapter>();
            // The row's children are added before MakePrefab, so every copy carries a title text,
            // a background image and a button.
            var fileItem = Make("FileItem");
            Make<Text>("TitleText", fileItem.transform);
            Make<Image>("BackgroundImage", fileItem.transform);
            Make<Button>("Button", fileItem.transform);
            // The row prefab's transform and Content's transform are cast to RectTransform, so
            // these objects must have RectTransforms or the casts throw; the three preview icons
            // are blank sprites named for their use.
            menu.FileBrowserList._Params = new DirectoryParams
            {
                itemPrefab = (RectTransform)Engine.MakePrefab(fileItem).transform,
                Content = (RectTransform)Make("Content", menu.FileBrowser.transform).transform,
                PreviewIcons = new[] { new Sprite("IconBack"), new Sprite("IconFolder"), new Sprite("IconFile") }
            };
        }

        private static MenuItemScript MakeMenuItem()
        {
            var root = Make("MenuItem");
            var item = root.AddComponent<MenuItemScript>();
            Transform t = root.transform;
            item.TextName = Make<TextMeshProUGUI>("TextName", t);
            item.RightButtons = new List<Image> { Make<Image>("RightButtonTop", t), Make<Image>("RightButtonBottom", t) };
            item.BackStandart = Make("BackStandart", t);
            item.backMostPlayed = Make("backMostPlayed", t);
            item.animator = root.AddComponent<Animator>();

            // Reflection gives every public Sprite field of MenuItemScript a sprite named after
            // that field, so a new Sprite field is filled without a change here.
            foreach (var field in typeof(MenuItemScript).GetFields())
                if (field.FieldType == typeof(Sprite))
                    field.SetValue(item, new Sprite(field.Name));

            // The preview button starts on IconPlay, with IconPause inactive.
            Button preview = MakeButton("OnClickPlayPauseMusic", t, item, "OnClickPlayPauseMusic");
            item.IconPlay = Make("IconPlay", preview.transform);
            item.IconPause = Make("IconPause", preview.transform, false);

            item.LayoutOpenedTrack = Make("LayoutOpenedTrack", t);
            Button play = MakeButton("OnClickPlay", item.LayoutOpenedTrack.transform, item, "OnClickPlay");
            item.PlayButtonCenter = play.gameObject.AddComponent<Image>();
            item.ButtonPlayBase = Make("ButtonPlayBase", play.transform);
            item.ButtonPlayUserTrack = Make("ButtonPlayUserTrack", play.transform);
            // Star0 to Star2 start hidden under LayoutOpenedTrack.
            item.Stars = Stars("Star", item.LayoutOpenedTrack.transform, false);
            item.TextScore = Make<TextMeshProUGUI>("TextScore", item.LayoutOpenedTrack.transform);

            item.LayoutOrbsLockedTrack = Make("LayoutOrbsLockedTrack", t);
            Button buy = MakeButton("OnClickBuy", item.LayoutOrbsLockedTrack.transform, item, "OnClickBuy");
            item.OrbsButtonCenter = buy.gameObject.AddComponent<Image>();
            item.iconOrbsAnimator = buy.gameObject.AddComponent<Animator>();
            item.TextRequire = Make<TextMeshProUGUI>("TextRequire", buy.transform);

            // The progress-locked layout gets no button or text, unlike the orb and ads layouts
            // around it.
            item.LayoutProgressLockedTrack = Make("LayoutProgressLockedTrack", t);

            item.LayoutAdsLockedTrack = Make("LayoutAdsLockedTrack", t);
            Button ads = MakeButton("OnClickWatchAds", item.LayoutAdsLockedTrack.transform, item, "OnClickWatchAds");
            item.AdsButtonCenter = ads.gameObject.AddComponent<Image>();

            // ItemPrefab is typed as the script, so the component on root is returned, not the
            // object.
            Engine.MakePrefab(root);
            return item;
        }

        private void BuildGameScene()
        {
            AddStarter();

            // The rig follows the hero; the camera in it rises over the long hops.
            var follow = Make<FollowScript>("CameraRig");
            // The rig starts 6 above and 6 behind the origin; the camera inside it sits at the
            // rig's own position.
            follow.transform.position = new Vector3(0, 6, -6);
            var camera = Make<Camera>("Main Camera", follow.transform);
            // ColorController paints the background of Camera.main, which is found through this
            // tag.
            camera.tag = "MainCamera";

            var hero = Make("Hero");
            hero.tag = "Hero";
            follow.FollowObject = hero.transform;
            Make("POOL");
            var platforms = Make("Platforms").transform;

            // Seven components share this object; its AudioSource is also the one the equalizer
            // reads.
            var game = Make("GameController");
            var audio = game.AddComponent<AudioSource>();
            game.AddComponent<AudioLowPassFilter>();
            game.AddComponent<SoundEngine>();
            var spawner = game.AddComponent<PlatformSpawner>();
            game.AddComponent<ColorController>();
            var fx = game.AddComponent<FXController>();
            var controller = game.AddComponent<GameController>();
            // Only the move effect starts active, which matches FXController after SetMove with a
            // multiplier of 1.
            fx.MoveFX = Make("FX_Move", hero.transform);
            fx.FlyFX = Make("FX_Fly", hero.transform, false);
            fx.PerfectFX = Make("FX_Perfect", hero.transform, false);
            controller.CameraLongHopY = 9;

            spawner.PlatformsParent = platforms;
            // Platforms and track points are placed under the same parent.
            spawner.TrackPointParent = platforms;
            spawner.DefaultComplexitySettings = new List<Complexity> { Complexity.EASY };
            spawner.PlatformPrefab = MakeTile("Tile", ZoneType.SIMPLE);
            spawner.FakePlatformPrefab = MakeTile("FakeTile", ZoneType.FAKE);
            var orb = Make("Orb");
            orb.AddComponent<DataSpawnanble>().Type = Spawnanble.ORB;
            orb.AddComponent<OrbPickup>();
            // The orb's box is a trigger, unlike the tiles' zone boxes, so the hero's contact with
            // it raises trigger events instead of a collision.
            Box(orb, new Vector3(0.6f, 0.6f, 0.6f), true);
            spawner.CirclePrefab = Engine.MakePrefab(orb);
            var tube = Make("Tube");
            tube.AddComponent<DataSpawnanble>().Type = Spawnanble.TUBE;
            spawner.TubePrefab = Engine.MakePrefab(tube);
            var trackPoint = Make<TrackPointScript>("TrackPoint");
            trackPoint.Text = Make<TextMeshProUGUI>("Text", trackPoint.transform);
            spawner.TrackPointPrefab = Engine.MakePrefab(trackPoint.gameObject);

            Transform canvas = Canvas();
            controller.TextTrackTitle = Make<TextMeshProUGUI>("TextTrackTitle", canvas);
            BuildGameUI(canvas);

            var input = Make<InputController>("InputController", canvas);
            input.Sensitivity = 1;
            input.fadeValue = 0.5f;
            // InputLine sits in its own InputPanel under the canvas, beside the controller rather
            // than inside it.
            input.InputLine = Make<Image>("InputLine", Make("InputPanel", canvas).transform);

            var motivation = Make<MotivationController>("MotivationController", canvas);
            motivation.MotivationStringsText = Make<TextMeshProUGUI>("MotivationStringsText", motivation.transform);
            motivation.MotivationStringsStartScale = 1;
            motivation.Period = 5;
            motivation.MotivationStrings = new List<string> { "Nice!", "Good!", "Great!", "Excellent!", "Perfect!" };

            var equalizer = Make("Equalizer");
            // The equalizer stands 40 units ahead along z. Its 16 columns come from a blank Column
            // prefab, are parented to the Equalizer object, and are never shorter than 0.2.
            equalizer.transform.position = new Vector3(0, 0, 40);
            var eq = Make<EqualizerScript>("EqualizerScript", equalizer.transform);
            eq.ColumnCount = 16;
            eq.MinHeight = 0.2f;
            eq.ColumnParent = equalizer.transform;
            eq.ColumnPrefab = Engine.MakePrefab(Make("Column")).transform;
            eq.AudioSource = audio;

            Make<ScreenShootMaker>("ScreenShootMaker");
            Make<FirebaseScript>("FirebaseScript");
        }

        /// <summary>
        /// A tile with its plain zone and, at its centre, a smaller PERFECT zone; the fake tile has
        /// one FAKE zone.
        /// </summary>
        private static GameObject MakeTile(string name, ZoneType zone)
        {
            var tile = Make(name);
            // Only the FAKE zone gives FAKE_PLATFORM; any other zone marks a plain platform.
            tile.AddComponent<DataSpawnanble>().Type = zone == ZoneType.FAKE ? Spawnanble.FAKE_PLATFORM : Spawnanble.PLATFORM;
            var script = tile.AddComponent<TileScript>();
            var plain = Make<DataTile>(zone == ZoneType.FAKE ? "FakeZone" : "Zone", tile.transform);
            plain.Type = zone;
            // Both zones sit at the tile's local origin, so the 0.4 by 0.6 perfect box lies inside
            // the 1.2 by 1.6 plain box, at its centre; both boxes are solid.
            Box(plain.gameObject, new Vector3(1.2f, 0.2f, 1.6f));
            if (zone != ZoneType.FAKE)
            {
                var perfect = Make<DataTile>("PerfectZone", tile.transform);
                perfect.Type = ZoneType.PERFECT;
                Box(perfect.gameObject, new Vector3(0.4f, 0.2f, 0.6f));
                // A fake tile has no perfect zone and leaves FX_OnPerfectHit unset.
                script.FX_OnPerfectHit = Make("FX_OnPerfectHit", tile.transform, false);
            }
            return Engine.MakePrefab(tile);
        }

        private static void BuildGameUI(Transform canvas)
        {
            var ui = Make<UIController>("UIController", canvas);
            ui.FadeScreen = Make<Image>("FadeScreen", canvas);
            ui.LoadingScreen = Make("LoadingScreen", canvas);

            ui.OrbsPanel = Make("OrbsPanel", canvas);
            ui.TextBallsCounter = Make<TextMeshProUGUI>("TextBallsCounter", ui.OrbsPanel.transform);

            ui.ProgressPanel = Make("ProgressPanel", canvas);
            var progress = Make<UILevelProgress>("UILevelProgress", ui.ProgressPanel.transform);
            // The bar is 400 by 20 units, and its indicator is a child RectTransform.
            progress.ProgressBar = Make<ProgressBarIndicator>("ProgressBar", progress.transform);
            ((RectTransform)progress.ProgressBar.transform).sizeDelta = new Vector2(400, 20);
            progress.ProgressBar.ProgressIndicator = (RectTransform)Make("ProgressIndicator", progress.ProgressBar.transform).transform;
            // The active stars and the endless message start hidden.
            progress.ActiveStars = Stars("ActiveStar", progress.transform, false);
            progress.EndlessModeMessage = Make("EndlessModeMessage", progress.transform, false);

            ui.ScorePanel = Make<UIScorePanel>("ScorePanel", canvas);
            ui.ScorePanel.TextScore = Make<TextMeshProUGUI>("TextScore", ui.ScorePanel.transform);
            ui.ScorePanel.TextMultiplier = Make<TextMeshProUGUI>("TextMultiplier", ui.ScorePanel.transform);

            // The second-chance screen is built inactive, so its Continue and Cancel buttons are
            // not active in the hierarchy; the click command cannot press them until the screen is
            // shown.
            var second = Make<UISecondChance>("SecondChanceScreen", canvas, false);
            ui.SecondChanceScreen = second;
            second.TimerImage = Make<Image>("TimerImage", second.transform);
            MakeButton("OnClickContinue", second.transform, second, "OnClickContinue");
            second.ButtonCancel = MakeButton("OnClickCancel", second.transform, second, "OnClickCancel").gameObject;

            ui.FinishPanel = Make("FinishPanel", canvas);
            // The finish and post-game scripts share FinishPanel and its children. Two objects
            // named TextScore exist, here and in ScorePanel, so click paths and show listings tell
            // them apart by parent.
            var finish = ui.FinishPanel.AddComponent<UIFinishScreen>();
            var post = ui.FinishPanel.AddComponent<UIPostGame>();
            finish.Stars = Stars("Star", ui.FinishPanel.transform, false);
            finish.TextOrbs = Make<TextMeshProUGUI>("TextOrbs", ui.FinishPanel.transform);
            finish.PanelDoubleOrbs = Make("PanelDoubleOrbs", ui.FinishPanel.transform);
            MakeButton("OnClickDoubleOrbs", finish.PanelDoubleOrbs.transform, finish, "OnClickDoubleOrbs");

            post.TextScore = Make<TextMeshProUGUI>("TextScore", ui.FinishPanel.transform);
            post.TextBonusScore = Make<TextMeshProUGUI>("TextBonusScore", ui.FinishPanel.transform);
            // ItemOrbs is the only result item without a star.
            post.ItemComplete = ResultItem("ItemComplete", ui.FinishPanel.transform, true);
            post.ItemPerfect = ResultItem("ItemPerfect", ui.FinishPanel.transform, true);
            post.ItemBonusStar = ResultItem("ItemBonusStar", ui.FinishPanel.transform, true);
            post.ItemOrbs = ResultItem("ItemOrbs", ui.FinishPanel.transform, false);
            post.PanelButtons = Make("PanelButtons", ui.FinishPanel.transform);
            // Share, restart and menu call UIController methods, not UIPostGame's, although the
            // buttons sit in the post-game panel.
            MakeButton("OnClickShare", post.PanelButtons.transform, ui, "OnClickShare");
            MakeButton("OnClickRestart", post.PanelButtons.transform, ui, "OnClickRestart");
            MakeButton("OnClickMenu", post.PanelButtons.transform, ui, "OnClickMenu");
        }

        private static UIResultItem ResultItem(string name, Transform parent, bool withStar)
        {
            var item = Make<UIResultItem>(name, parent);
            item.TextResult = Make<TextMeshProUGUI>("TextResult", item.transform);
            if (withStar)
                item.StarGO = Make("StarGO", item.transform, false);
            return item;
        }
    }
}
