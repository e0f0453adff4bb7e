// The scenes on the start path, built as their scene files would hold them: each builder creates
// the objects and sets the fields that the scene's scripts look up. The scripts do the rest.
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Each builder takes no arguments and only creates objects and sets fields. The scripts added
    /// here do the rest once they run. Every builder starts with camera(), and slg also uses the
    /// CameraControl it returns to reach the screen anchors.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Program calls this once from setUp, before it loads "Logo". So every name below is known
        /// to Engine, and the prefabs are made, before the first scene's scripts run.
        /// </summary>
        public static void register()
        {
            // Program compares the active scene against these names: Finger acts only in "Title",
            // and the village frame count starts when the active scene becomes "SLG".
            Engine.registerScene("Logo", logo);
            Engine.registerScene("Title", title);
            Engine.registerScene("Connecting", connecting);
            Engine.registerScene("Loading", loading);
            Engine.registerScene("SLG", slg);
            Engine.registerScene("Logout", logout);
            // The prefabs the scenes' scripts load.
            Prefabs.systemDialogs();
            Prefabs.village();
        }

        // The camera every scene has: the pivot that CameraControl drives, the main camera with
        // the touch input, the fader and filter layers and the screen-edge anchors.
        public static CameraControl camera()
        {
            // The pivot is the root of the camera rig. The camera, fader, filter and anchors are
            // all its children, so moving the pivot moves all of them together.
            GameObject pivot = Build.obj("CameraPivot");
            CameraControl control = pivot.AddComponent<CameraControl>();

            // At z -10 the camera sits behind everything built here: the fader at -9 is nearest to
            // it, and the title background at z 10 on its page is farthest.
            GameObject cam = Build.obj("MainCamera", pivot.transform, 0f, 0f, -10f);
            // Camera.main finds the camera by this tag, and Finger uses Camera.main to turn the
            // world position of a button or logo into the screen point it presses.
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            // orthographicSize is half the view's height, so the view is screenWidth × height ÷
            // width tall and, times the aspect, exactly CameraControl.screenWidth world units
            // wide. At 1280 × 720 the height is 0.5625 of that width.
            camera.orthographicSize = CameraControl.screenWidth / 2f * Screen.height / Screen.width;
            // Finger's taps reach the game's colliders through this Raycaster, as a player's
            // touches would.
            cam.AddComponent<Raycaster>();
            Build.obj("MainLight", cam.transform).AddComponent<Light>();

            // The fader lies one unit in front of the camera, in front of every other layer here.
            // The filter's depth comes from CameraFilter itself.
            layer<CameraFader>("CameraFader", pivot.transform, -9f);
            layer<CameraFilter>("CameraFilter", pivot.transform, CameraFilter.defaultZ);

            // slg looks these up by name, first UIAnchors and then each anchor. Renaming one here
            // leaves the matching WindowManager field null, since Transform.Find returns null when
            // nothing matches.
            GameObject anchors = Build.obj("UIAnchors", pivot.transform);
            foreach (string name in new[] { "TopLeft", "Top", "TopRight", "Left", "Center", "Right", "BottomLeft", "Bottom", "BottomRight" })
                Build.obj(name, anchors.transform);
            return control;
        }

        // A full-screen layer with its sprite, a collider and a UIEventListener.
        static void layer<T>(string name, Transform parent, float z) where T : Component
        {
            // Each layer gets a BoxCollider2D and a UIEventListener, like the touchable objects
            // elsewhere, and its sprite goes on a child named Sprite.
            GameObject go = Build.obj(name, parent, 0f, 0f, z);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<UIEventListener>();
            go.AddComponent<T>();
            // The sprite is screenWidth square. In the view from camera() it spans the full width
            // and, since the view's height is only 0.5625 of its width at 1280 × 720, more than
            // the full height.
            Build.art(Build.obj("Sprite", go.transform), CameraControl.screenWidth, CameraControl.screenWidth);
        }

        static void logo()
        {
            camera();
            // Both logos are children of the page object, are handed to LogoPage through its
            // fields, and are each drawn 4 by 2.
            LogoPage page = Build.obj("LogoPage").AddComponent<LogoPage>();
            page.publisherLogo = Build.art(Build.obj("PublisherLogo", page.transform), 4f, 2f);
            page.artLogo = Build.art(Build.obj("ArtLogo", page.transform), 4f, 2f);
        }

        static void title()
        {
            camera();
            Transform root = Build.obj("TitlePage").transform;
            TitlePage page = root.gameObject.AddComponent<TitlePage>();

            // TitleBG sits at z 10, farther from the camera than every other title object, so the
            // logo art under it stays behind them.
            page.titleBG = Build.obj("TitleBG", root, 0f, 0f, 10f).transform;
            Build.art(Build.obj("LogoBG", page.titleBG), 6f, 3f);

            // Finger starts the game by tapping the middle of the screen and then watches isHiding
            // on this icon, so the icon's place and that tap point go together.
            page.startClick = Build.touchable<UIIcon>("StartClick", root, 0f, 0f, 1f, 1f, 1f);
            page.tapLabel = Build.icon<TapLabel>("TapLabel", root, 0f, -2.2f, 3f, 0.5f);
            page.tapLabel.label = Build.label("Label", page.tapLabel.transform);
            page.tapLabel.blinkPeriod = 0.5f;
            page.loadingProgressBar = Build.progressBar(root, 0f, -2.8f);
            page.versionLabel = Build.label("VersionLabel", root, 5.8f, -3.4f);

            // Finger taps this panel only while its localPosition equals Vector3.zero, and it
            // picks the set to tap by recomandCountry.
            page.countryPanel = countryPanel(root);
            page.serverPanel = serverPanel(root);
            // This button at the top right of the page opens the server list. Its text goes on a
            // TextMeshEx child named Label.
            page.openServerPanelButton = Build.touchable<UIButton>("OpenServerPanelButton", root, 4.8f, 3f, 2.4f, 0.6f, -1f);
            Build.textEx("Label", page.openServerPanelButton.transform);

            page.mainTheme = Build.speaker(Build.obj("MainTheme"));
        }

        // Three country backgrounds side by side, each with its logo, title, recommendation badge,
        // gift and confirm button.
        static SelectCountryPanel countryPanel(Transform parent)
        {
            // The panel sits at z -2, behind the server panel, which is moved to z -3.
            SelectCountryPanel p = Build.obj("SelectCountryPanel", parent, 0f, 0f, -2f).AddComponent<SelectCountryPanel>();
            Transform t = p.transform;
            UIIcon[] countries = new UIIcon[3], logos = new UIIcon[3], recommends = new UIIcon[3], titles = new UIIcon[3];
            UILabel[] recommendLabels = new UILabel[3], titleLabels = new UILabel[3];
            PvEGiftDisplay[] gifts = new PvEGiftDisplay[3];
            UIButton[] confirms = new UIButton[3];
            TextMeshEx[] confirmLabels = new TextMeshEx[3];
            SpriteRenderer[] glows = new SpriteRenderer[3];
            SkeletonAnimation[] fadeOuts = new SkeletonAnimation[3];
            // The three sets differ only in their suffix, _1 to _3. Each title, gift, glow and
            // fade-out hangs under its logo so they move together, while each confirm button hangs
            // under its country background.
            for (int i = 0; i < 3; i++)
            {
                string n = "_" + (i + 1);
                countries[i] = Build.touchable<UIIcon>("Country" + n, t, 0f, 0f, CameraControl.screenWidth, 7.2f);
                countries[i].GetComponent<BoxCollider2D>().isTrigger = true;
                logos[i] = Build.icon<UIIcon>("CountryLogo" + n, t, 0f, 0f, 2f, 2f);
                titles[i] = Build.icon<UIIcon>("Title" + n, logos[i].transform, 0f, 1.4f, 2.5f, 0.5f);
                titleLabels[i] = Build.label("TitleLabel" + n, titles[i].transform);
                recommends[i] = Build.icon<UIIcon>("Recommend" + n, t, 0f, -1.3f, 1.5f, 0.4f);
                recommendLabels[i] = Build.label("RecommendLabel" + n, recommends[i].transform);
                gifts[i] = Build.icon<PvEGiftDisplay>("GiftDisplay" + n, logos[i].transform, 0f, -1.9f, 0.8f, 0.8f);
                Build.icon<UIIcon>("GiftIcon", gifts[i].transform, 0f, 0f, 0.6f, 0.6f);
                Build.label("GiftAmount", gifts[i].transform, 0.3f, -0.3f);
                // Finger reads collider2D.enabled on these buttons to choose between tapping the
                // logo and tapping confirm. The panel's script, not this builder, decides when a
                // confirm can be pressed.
                confirms[i] = Build.touchable<UIButton>("Confirm" + n, countries[i].transform, 0f, -2.8f, 2f, 0.7f, -1f);
                confirmLabels[i] = Build.textEx("Label", confirms[i].transform);
                glows[i] = Build.art(Build.obj("Glow" + n, logos[i].transform), 2f, 2f);
                fadeOuts[i] = Build.skeleton("FadeOut" + n, logos[i].transform);
            }
            // Array index i goes to the fields numbered i + 1, the numbering Finger uses. For
            // example, recomandCountry 2 selects comfirm2 and countryLogo2, which are confirms[1]
            // and logos[1]. Any value other than 1 or 2 falls to the third set.
            p.country1 = countries[0]; p.country2 = countries[1]; p.country3 = countries[2];
            p.countryLogo1 = logos[0]; p.countryLogo2 = logos[1]; p.countryLogo3 = logos[2];
            p.recomand1 = recommends[0]; p.recomand2 = recommends[1]; p.recomand3 = recommends[2];
            p.recomandLabel1 = recommendLabels[0]; p.recomandLabel2 = recommendLabels[1]; p.recomandLabel3 = recommendLabels[2];
            p.title1 = titles[0]; p.title2 = titles[1]; p.title3 = titles[2];
            p.titleLabel1 = titleLabels[0]; p.titleLabel2 = titleLabels[1]; p.titleLabel3 = titleLabels[2];
            p.giftDisplay1 = gifts[0]; p.giftDisplay2 = gifts[1]; p.giftDisplay3 = gifts[2];
            p.comfirm1 = confirms[0]; p.comfirm2 = confirms[1]; p.comfirm3 = confirms[2];
            p.comfirmLabel1 = confirmLabels[0]; p.comfirmLabel2 = confirmLabels[1]; p.comfirmLabel3 = confirmLabels[2];
            p.glow1 = glows[0]; p.glow2 = glows[1]; p.glow3 = glows[2];
            p.fadeOut1 = fadeOuts[0]; p.fadeOut2 = fadeOuts[1]; p.fadeOut3 = fadeOuts[2];
            return p;
        }

        // The server list: a scroll field of rows (one per server, made from the row prefab) with
        // select and cancel buttons.
        static SelectServerPanel serverPanel(Transform parent)
        {
            // Build.icon takes no depth, so z -3 is set afterwards. That puts the list nearer the
            // camera than the country panel at -2.
            SelectServerPanel p = Build.icon<SelectServerPanel>("SelectServerPanel", parent, 0f, 0f, 8f, 6f);
            p.transform.localPosition = new Vector3(0f, 0f, -3f);
            p.selectButton = Build.touchable<UIButton>("SelectButton", p.transform, 1.5f, -2.5f, 2f, 0.7f, -1f);
            p.cancelButton = Build.touchable<UIButton>("CancelButton", p.transform, -1.5f, -2.5f, 2f, 0.7f, -1f);

            // The field's width and height repeat the 7 by 4.5 size given to its touchable.
            UIScrollField field = Build.touchable<UIScrollField>("ServerList", p.transform, -3.5f, 2.5f, 7f, 4.5f, -0.5f);
            field.width = 7f;
            field.height = 4.5f;
            field.scrollContent = Build.obj("Content", field.transform).AddComponent<UIContent>();
            SelectServerScrollAdder adder = field.gameObject.AddComponent<SelectServerScrollAdder>();
            adder.margin = new Vector4(0.1f, 0.1f, 0.1f, 0.1f);
            adder.padding = new Vector4(0.2f, 0.2f, 0.2f, 0.2f);
            // Each title scene that is built makes a fresh row template here. The adder keeps only
            // its transform.
            adder.displayPrefab = serverRow().transform;
            p.selectServerScrollAdder = adder;
            return p;
        }

        static GameObject serverRow()
        {
            // The row is made with Engine.createPrefab, unlike the scene objects built with
            // Build.obj. Everything below hangs off it.
            GameObject row = Engine.createPrefab("SelectServerDisplay");
            Build.art(row, 6.5f, 0.8f);
            // The collider matches the 6.5 by 0.8 art, so a tap anywhere on the row lands on it.
            // The two backgrounds below are the same size.
            row.AddComponent<BoxCollider2D>().size = new Vector2(6.5f, 0.8f);
            row.AddComponent<UIEventListener>();
            SelectServerDisplay display = row.AddComponent<SelectServerDisplay>();
            display.selectBG = Build.icon<UIIcon>("SelectBG", row.transform, 0f, 0f, 6.5f, 0.8f);
            display.unSelectBG = Build.icon<UIIcon>("UnSelectBG", row.transform, 0f, 0f, 6.5f, 0.8f);
            display.nameLabel = Build.label("NameLabel", row.transform);
            // The name label gets a TextMeshEx pointed at the TextMesh already on the label
            // object, so it and the UILabel work on one text.
            display.nameLabel.gameObject.AddComponent<TextMeshEx>().textMesh = display.nameLabel.GetComponent<TextMesh>();
            return row;
        }

        static void connecting()
        {
            camera();
            // The resource count label hangs under the progress bar, 1.5 right and 0.3 up, so it
            // moves with the bar.
            ConnectingScreen screen = Build.obj("ConnectingScreen").AddComponent<ConnectingScreen>();
            screen.loadingProgressBar = Build.progressBar(screen.transform);
            screen.resourceCountLabel = Build.textEx("ResourceCountLabel", screen.loadingProgressBar.transform, 1.5f, 0.3f);
            // The chase sits 1 unit below the screen's origin. Its seven skeletons are its
            // children, each wired to the matching ChaseAnimation field.
            ChaseAnimation chase = Build.obj("ChaseAnimation", screen.transform, 0f, -1f).AddComponent<ChaseAnimation>();
            screen.chaseAnimation = chase;
            chase.bigDino = Build.skeleton("BigDino", chase.transform);
            chase.littleDino = Build.skeleton("LittleDino", chase.transform);
            chase.shieldMan = Build.skeleton("ShieldMan", chase.transform);
            chase.axeMan = Build.skeleton("AxeMan", chase.transform);
            chase.spearMan = Build.skeleton("SpearMan", chase.transform);
            chase.villager01 = Build.skeleton("Villager01", chase.transform);
            chase.villager02 = Build.skeleton("Villager02", chase.transform);
        }

        static void loading()
        {
            camera();
            // The loading screen needs only its hint label, placed 3 units below the screen's
            // centre.
            LoadingScreen screen = Build.obj("LoadingScreen").AddComponent<LoadingScreen>();
            screen.loadingHintLabel = Build.label("LoadingHintLabel", screen.transform, 0f, -3f);
        }

        // The village: the game manager, the house, people and animation layers, and the window
        // layer with its screen anchors and heads-up bars (no dialog handlers: WindowManager passes
        // over a missing one). The game's TribeCreator makes the tribe from its prefabs (Prefabs).
        static void slg()
        {
            // camera() is used for its return value here: slg needs the pivot to carry the speaker
            // and to find UIAnchors.
            CameraControl control = camera();
            Build.speaker(control.gameObject);

            Build.obj("SLGgameManager").AddComponent<SLGgameManager>();
            Build.obj("AnimationLayer").AddComponent<AnimationManager>();
            // Houses sit at z 5 and people at z 3, so people stand nearer the camera, in front of
            // the houses.
            Build.obj("HouseLayer", null, 0f, 0f, 5f);
            Build.obj("PeopleLayer", null, 0f, 0f, 3f);

            WindowManager windows = Build.obj("UILayer").AddComponent<WindowManager>();
            Transform anchors = control.transform.Find("UIAnchors");
            windows.center = anchors.Find("Center");
            windows.topLeft = anchors.Find("TopLeft");
            windows.top = anchors.Find("Top");
            windows.topRight = anchors.Find("TopRight");
            windows.right = anchors.Find("Right");
            windows.bottomRight = anchors.Find("BottomRight");
            windows.bottom = anchors.Find("Bottom");
            windows.bottomLeft = anchors.Find("BottomLeft");
            windows.left = anchors.Find("Left");

            // The heads-up bars: the tribe's status along the top (a place, button, counter and
            // info for each of the 13 resources), the navigation bars (the mission guide is made
            // by their code).
            windows.statusBar = Prefabs.sceneObject<StatusBar>("StatusBar", anchors.Find("Top"), s =>
            {
                // Each of the 13 resources has one slot in each array. Here only the counters are
                // built, named ResNumber0 to ResNumber12, so index i is resource i.
                s.resPositions = new Transform[13];
                s.resButtons = new UIButton[13];
                s.resNumberAdders = new NumberAddAnimation[13];
                for (int i = 0; i < 13; i++) s.resNumberAdders[i] = counter("ResNumber" + i, s.transform);
                // The experience counter is built the same way but is kept apart from the 13
                // resource counters.
                s.expPointNumberAdder = counter("ExpPoint", s.transform);
                s.resInfos = new UIIcon[13];
            });
            // NaviBars lives under the window layer. Its bars are built first, and the whole set
            // is handed to WindowManager last.
            NaviBars bars = Build.obj("NaviBars", windows.transform).AddComponent<NaviBars>();
            bars.chatNaviBar = Prefabs.sceneObject<ChatNaviBar>("ChatNaviBar", bars.transform);
            bars.positionNaviBar = Prefabs.sceneObject<PositionNaviBar>("PositionNaviBar", bars.transform);
            bars.eventNaviBar = Prefabs.sceneObject<EventNaviBar>("EventNaviBar", bars.transform, "Version:TextMesh");
            bars.slgSliderPanel = Prefabs.sceneObject<SLGsliderPanel>("SLGsliderPanel", bars.transform, p => Prefabs.fill(p.gameObject.AddComponent<SliderPanel>(), 1));
            bars.storeNaviBar = Prefabs.sceneObject<StoreNaviBar>("StoreNaviBar", bars.transform,
                "newbieMissionBtn/title:TextMeshEx", "newbieMissionBtn/Notification:SpriteRenderer", "firstBuyBtn/title:TextMeshEx",
                "recommandEventBtn/title:TextMeshEx", "recommandEventBtn/day:UILabel", "recommandEventBtn/time:UILabel",
                "levelEventBtn/title:TextMeshEx", "levelEventBtn/day:UILabel", "levelEventBtn/time:UILabel");
            bars.toastNaviBar = Prefabs.sceneObject<ToastNaviBar>("ToastNaviBar", bars.transform);
            windows.naviBars = bars;
        }

        // After a logout: the notice, then the title (LogoutScreen).
        static void logout()
        {
            // Only the camera and the screen's script are built here.
            camera();
            Build.obj("LogoutScreen").AddComponent<LogoutScreen>();
        }

        // A counter on its number's label (its float texts are loaded by its code).
        static NumberAddAnimation counter(string name, Transform parent)
        {
            // The counter goes on the label's own object, and targetLable is set to that same
            // label.
            UILabel number = Build.label(name, parent);
            NumberAddAnimation counter = number.gameObject.AddComponent<NumberAddAnimation>();
            counter.targetLable = number;
            return counter;
        }
    }
}
