/*
 * Builds the week map scene when the engine asks for it. The sprite world holds a background, a
 * drag area, the girl, a press tip and seven day buttons. A canvas holds the top buttons, the
 * sound toggle and the store button. Register hands Build to EngineHost under the map page's level
 * name, so the scene is built only when that name is loaded. Build fills the fields of
 * MapPageManager, MapPageViewController and MapUIController, and those components drive the scene
 * once it runs.
 */
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The map of the week: seven day buttons, the girl, the top buttons and the sound toggle.</summary>
    public static class MapScene
    {
        /// <summary>
        /// The day names are used both as image file stems and, by index, as keys into s_DayPlaces,
        /// so the two arrays must keep the same length and order.
        /// </summary>
        static readonly string[] s_Days = { "Mon", "Tues", "Wed", "Thurs", "Fri", "Sat", "Sun" };
        /// <summary>
        /// World positions of the day buttons, one for each entry of s_Days. They alternate left
        /// and right going down, from Mon at the top left to Sun near the bottom.
        /// </summary>
        static readonly Vector2[] s_DayPlaces = { new Vector2(-2, 3), new Vector2(1.6f, 2.4f), new Vector2(-1.6f, 1), new Vector2(2, -0.2f), new Vector2(-2, -1.6f), new Vector2(1.5f, -2.8f), new Vector2(-0.5f, -4) };

        public static void Register() => EngineHost.RegisterScene(UnlockManager.LEVEL_NAME_MAPPAGE, Build);

        static void Build()
        {
            Camera camera = Example.Build.Camera();
            MapPageManager page = new GameObject("MapPage").AddComponent<MapPageManager>();
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            // The preload list holds the background and then, for each day, its plain and _s
            // picture: 1 + 7 × 2 = 15 paths.
            var images = new System.Collections.Generic.List<string> { "JALTARIO/MapPage/bg.jpg" };
            foreach (string day in s_Days)
            {
                images.Add("JALTARIO/MapPage/" + day + ".png");
                images.Add("JALTARIO/MapPage/" + day + "_s.png");
            }
            page.m_PreloadImageList = images.ToArray();
            page.togetherParticle = Example.Build.Go(page.transform, "TogetherParticle").Add<ParticleSystem>();

            MapPageViewController view = Example.Build.Go(page.transform, "View").Add<MapPageViewController>();
            page.viewController = view;
            view.container = Example.Build.Go(view.transform, "Container");
            view.m_Camera = camera.transform;
            view.bg = Example.Build.Sprite(view.container, "Bg");
            // The area behind the buttons: a tap there only hides the press tip.
            BoxCollider2D dragArea = Example.Build.Go(view.container, "DragArea").Add<BoxCollider2D>();
            dragArea.transform.localPosition = new Vector3(0, 0, 1);
            EngineHost.ColliderSize(dragArea, new Vector2(7.68f, 11.36f));
            view.m_DragCollider = dragArea;
            view.m_MainRoleAnimator = Example.Build.Go(view.container, "Girl", 0, 0.8f).Add<Animator>();
            view.m_PressTips = Example.Build.Sprite(view.container, "PressTips", -2, 3.8f).transform;
            view.m_SpriteNormalMat = EngineHost.NewMaterial("SpriteNormal");
            view.m_SpriteGaryMat = EngineHost.NewMaterial("SpriteGray");
            view.m_LevelRoot = Example.Build.Go(view.container, "Levels");
            // Button i gets s_Days[i] for its picture and s_DayPlaces[i] for its place, and is
            // named D1 to D7.
            for (int i = 0; i < s_Days.Length; i++)
            {
                // Named a letter and the day's number; locked days are grey and take no taps.
                SpriteRenderer day = Example.Build.Sprite(view.m_LevelRoot, "D" + (i + 1), s_DayPlaces[i].x, s_DayPlaces[i].y, "JALTARIO/MapPage/" + s_Days[i] + ".png");
                // Build leaves every day locked: each gets the grey material and a disabled
                // collider.
                day.material = view.m_SpriteGaryMat;
                day.Add<BoxCollider2D>().enabled = false;
                // An empty child set 0.3 above the day's centre.
                Example.Build.Go(day.transform, "Anchor", 0, 0.3f);
            }
            // The sprite layer's input goes only to the view's object.
            SpriteLayerInputManager input = page.transform.Add<SpriteLayerInputManager>();
            input.m_Receivers = new[] { view.gameObject };

            RectTransform ui = Example.Build.Canvas();
            ui.SetParent(page.transform);
            MapUIController controller = ui.Add<MapUIController>();
            page.uiController = controller;
            // Follows the banner: the panel's bottom edge rises by the banner's height.
            RectTransform panel = Example.Build.Stretch(Example.Build.Ui(ui, "Panel"));
            EngineHost.Layout(panel, Vector2.zero, Vector2.one, new Vector2(0.5f, 1));
            panel.Add<AdAutoAnchor>();
            // Home and more-games hang from the top left corner at x 80 and 200. The sound toggle
            // hangs from the top right corner at x -80.
            controller.btnHome = TopButton(panel, "BtnHome", new Vector2(0, 1), 80);
            controller.btnMoregame = TopButton(panel, "BtnMoregame", new Vector2(0, 1), 200);
            controller.btnSound = TopButton(panel, "BtnSound", new Vector2(1, 1), -80).Add<Toggle>();
            // A Toggle shows its graphic only while it is on, so the Muted picture is visible
            // exactly when the toggle is on.
            controller.btnSound.graphic = Example.Build.Image(controller.btnSound.transform, "Muted", 0, 0, 80, 80);
            // The store button is not a TopButton: it is placed at x -100, y 0 and anchored at (0,
            // 0.5) of the panel.
            controller.btnStore = Example.Build.Image(panel, "BtnStore", -100, 0).transform as RectTransform;
            Example.Build.Anchor(controller.btnStore, 0, 0.5f);
        }

        /// <summary>A button anchored at the top, waiting above the screen.</summary>
        static RectTransform TopButton(RectTransform panel, string name, Vector2 anchor, float x)
        {
            // Every top button gets y 100 and the given x, and is then anchored at the given
            // corner.
            return Example.Build.Anchor(Example.Build.Image(panel, name, x, 100), anchor.x, anchor.y);
        }
    }
}
