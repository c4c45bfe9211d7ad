/*
 * Builds the third level's scene and two popup prefabs in code, and registers their builders with
 * EngineHost under their names. Page creates the camera, the page manager and its particles, then
 * the game view with the girl, her slots and the colliders that tools are dropped on. It then
 * builds the UI canvas with the corner buttons, tool bars, sucker icons, photo frame and hints,
 * and wires each UI event by method name to the view or the UI controller. Coffee and Ring each
 * start from Build.Popup and fill its container. The helpers Tool, Slot, Side, Corner, Bottom and
 * Strip keep the repeated layout numbers in one place.
 */
using Bones2D;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// Day 3, the makeover: the girl with her coffee cup, the tool bar (coffee, doughnut, comb,
    /// lipstick, hair suckers), the sucker bar, the photo, the tissue bar for the tears and the
    /// ring box; and the popups DecorateCoffeePopup and MakeRingPopup (which Dressup opens too).
    /// </summary>
    public static class MakeupScene
    {
        const string Art = "JALTARIO/Level_Makeup/";
        static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1);

        public static void Register()
        {
            // The scene is keyed by entry 2 of the level name list, and Page runs when the engine
            // builds it; the two popups are built on demand by name.
            EngineHost.RegisterScene(UnlockManager.LEVEL_NAME_LIST[2], Page);
            EngineHost.RegisterPrefab("DecorateCoffeePopup", Coffee);
            EngineHost.RegisterPrefab("MakeRingPopup", Ring);
        }

        static void Page()
        {
            B.Camera();
            // The three particle systems are empty children of the manager, assigned so the
            // manager has objects to play.
            MakeupPageManager page = new GameObject("MakeupPage").AddComponent<MakeupPageManager>();
            page.levelfinishParticle = Particle(page.transform, "LevelFinishParticle");
            page.quanpingParticle = Particle(page.transform, "QuanpingParticle");
            page.quanpingsmallParticle = Particle(page.transform, "QuanpingSmallParticle");

            // The room: the girl walks in from the right; what the tools are dropped on is on her.
            MakeupGameViewController view = B.Go(page.transform, "View").Add<MakeupGameViewController>();
            page.gameViewController = view;
            // Everything in the room goes under the container, so the view can move or scale the
            // scene as one.
            Transform c = view.m_Container = B.Go(view.transform, "Container");
            view.bgm = Resources.Load<AudioClip>(Art + "bgm");
            SpriteRenderer bg = B.Sprite(c, "Bg");
            // The girl starts at x 6 units, 600 design pixels right of centre, past the right edge
            // of a 7.68-unit-wide screen, from where she walks in.
            Transform role = view.m_MainRole = B.Go(c, "Role", 6, -0.8f);
            view.m_MainRoleAnimator = role.Add<Animator>();
            SpriteRenderer body = B.Sprite(role, "Body");
            Transform slots = B.Go(role, "slots");
            // This slot is named "hair2" but holds both hair sprites; hair1 shows first and hair2
            // starts hidden.
            Transform hair = B.Go(slots, "hair2", 0, 2.6f);
            B.Sprite(hair, "hair1", 0, 0, Art + "hair1.png");
            B.Sprite(hair, "hair2", 0, 0, Art + "hair2.png").Hide();
            Transform tears = B.Go(slots, "yanlei", 0, 1.9f);
            // The tears slot carries a Slot component; its tear sprite and its collider both start
            // hidden, so the tissue cannot hit the eyes until the view shows them.
            tears.Add<Slot>();
            B.Sprite(tears, "yanlei", 0, 0, Art + "tears.png").Hide();
            BoxCollider2D eyes = B.Target(tears, "Collider", 0, 0, 1.2f, 0.5f).Hide();
            B.Sprite(B.Go(slots, "zui0", 0, 1.2f), "Zui4", 0, 0, Art + "lipstick_mouth.png").Hide();
            BoxCollider2D hairTarget = B.Target(role, "Hair", 0, 2.3f, 2.2f, 1.4f);
            BoxCollider2D head = B.Target(role, "Head", 0, 3.4f, 1.6f, 0.6f);
            BoxCollider2D mouth = B.Target(role, "Mouth", 0, 1.2f, 0.8f, 0.5f);
            BoxCollider2D lips = B.Target(role, "Lips", 0, 1.2f, 0.8f, 0.4f);
            // Five points across the lips at x -0.3, -0.15, 0, 0.15 and 0.3 (i = 1 gives -0.45 +
            // 0.15), spaced evenly inside the 0.8-wide collider.
            for (int i = 1; i <= 5; i++) B.Go(lips.transform, "Pos" + i, -0.45f + 0.15f * i, 0);
            // The decorated coffee she drinks, in her hand; hidden until the popup's OK.
            Transform drink = B.Go(role, "Coffee", 0.9f, 0.5f).Hide();
            view.m_CoffeeDecorate1 = B.Sprite(drink, "Cream");
            view.m_CoffeeDecorate2 = B.Sprite(drink, "Sprinkle");
            view.m_CoffeeDecorate3 = B.Sprite(drink, "Straw");
            // The cup on the table uses the default 1 x 1 unit collider and is tool 1's drop
            // target.
            BoxCollider2D cup = B.Target(c, "Cup", 2.2f, -2.8f);
            B.Sprite(cup.transform, "Picture", 0, 0, Art + "cup.png");
            // Background and body get no sprite here; each renderer is paired with its image name,
            // and the same names appear in the preload list at the end.
            view.m_SpriteRenddererList = new[] { Info(bg, Art + "bg.jpg"), Info(body, Art + "role.png") };
            view.m_CustomMaterialInfoList = new CustomMaterialInfo[0];

            RectTransform ui = B.Canvas();
            ui.SetParent(page.transform);
            MakeupUIController bar = ui.Add<MakeupUIController>();
            page.uiController = bar;
            bar.btnHome = Corner(ui, "BtnHome", 0, 80, 100);
            bar.btnMoregame = Corner(ui, "BtnMoregame", 0, 200, 100);
            bar.btnStore = Corner(ui, "BtnStore", 1, -80, 100);
            bar.btnProgress = Corner(ui, "BtnProgress", 1, -80, -180);
            // The progress button passes itself to ShowProgressPopup as the argument.
            B.Wire(bar.btnProgress.Add<Button>().onClick, bar, "ShowProgressPopup", bar.btnProgress);
            RectTransform ring = Corner(ui, "BtnRing", 1, -80, -320);
            B.Wire(ring.Add<Button>().onClick, bar, "ShowMakeRingPopup", ring);

            // The first bar: "Circle" behind the tools (child 0, it stays), then the five tools.
            RectTransform first = bar.firstBar = Side(ui, "FirstBar", -90);
            Transform circle = B.Ui(first, "Circle");
            // The three arrays are parallel by index k. Tool 5 is skipped because the tissue lives
            // on the second bar, and each number must match an OnToolNHover method on the view.
            int[] tools = { 1, 2, 3, 4, 6 };
            Collider2D[] targets = { cup, mouth, hairTarget, lips, head };
            string[] pictures = { "coffee", "doughnut", "comb", "lipstick", "sucker" };
            for (int k = 0; k < 5; k++)
            {
                B.Image(circle, "Image" + tools[k], 0, Slot(k), 120, 120, Art + "circle.png").raycastTarget = false;
                // Slot(k) gives y = 390, 260, 130, 0, -130, so ring k and tool k line up.
                Tool(first, tools[k], Slot(k), view, Art + pictures[k] + ".png", targets[k]);
            }
            // The second tool bar, for the tears after the end story.
            bar.firstBar2 = Side(ui, "FirstBar2", -90);
            // The tissue sits alone at y 0 and aims at the hidden eye collider; its whole bar
            // starts hidden.
            Tool(bar.firstBar2, 5, 0, view, Art + "tissue.png", eyes);
            bar.firstBar2.Hide();

            RectTransform second = bar.secondBar = Side(ui, "SecondBar", -120);
            // ScrollBar, Viewport and Content are nested empty rects that only set the hierarchy
            // and sizes.
            B.Ui(B.Ui(B.Ui(second, "ScrollBar", 0, 40, 150, 900), "Viewport", 0, 0, 150, 900), "Content", 0, 0, 150, 600);
            B.Button(second, "BtnClose", 0, -470, bar, "HideSecondBar");
            bar.m_SuckerIcons = B.Ui(ui, "SuckerIcons", 0, 0, 130, 600);
            for (int n = 1; n <= 4; n++)
            {
                ToolIconButton sucker = B.Image(bar.m_SuckerIcons, "Sucker" + n, 0, 375 - 150 * n, 110, 110, Art + "sucker_" + n + ".png").Add<ToolIconButton>();
                // Each sucker passes its number, 1 to 4, to ChangeSucker.
                B.Wire(sucker.onClick, view, "ChangeSucker", n);
                if (n == 4)
                {
                    // The last sucker is sold with the full game.
                    sucker.m_IsLocked = true;
                    // Locked icons get a child "Lock" image, which the button keeps as m_Lock.
                    sucker.m_Lock = B.Image(sucker.transform, "Lock", 30, -30, 50, 50).gameObject;
                }
            }

            // The photo: a frame over the screen and the button below it, coming up when shown.
            Image frame = B.Stretch(B.Image(ui, "TakePhotoBg"));
            frame.raycastTarget = false;
            bar.m_TakePhotoBg = (RectTransform)frame.Hide().transform;
            bar.m_ImageList = new[] { new ImageInfo { m_Image = frame, ImageName = Art + "photo_frame.png" } };
            Button shot = B.Button(ui, "TakePhotoBtn", 0, -100, view, "OnClickTakePhoto", null, Art + "camera.png");
            // Bottom keeps the (0, -100) from Button, now counted from the bottom middle, so the
            // camera button sits 100 pixels below the screen until moved up.
            bar.m_TakePhotoBtn = Bottom(shot, 0.5f);
            bar.m_SkipBtn = Bottom(B.Image(ui, "BtnSkip", -100, 100, 120, 120, Art + "skip.png").Add<Button>(), 1);
            // Skip starts at scale zero, so it is invisible though active.
            bar.m_SkipBtn.localScale = Vector3.zero;
            bar.m_Tips = (RectTransform)B.Image(ui, "Tips", 0, 0, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            bar.handTip = (RectTransform)B.Image(ui, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            // The chained assignment clears raycastTarget on both hands, so taps pass through
            // them.
            bar.m_Tips.GetComponent<Image>().raycastTarget = bar.handTip.GetComponent<Image>().raycastTarget = false;
            Image white = bar.m_WhiteMask = B.Stretch(B.Image(ui, "WhiteMask"));
            white.raycastTarget = false;
            white.Hide();

            // Only the three named images are preloaded.
            page.m_PreloadImageList = new[] { Art + "bg.jpg", Art + "role.png", Art + "photo_frame.png" };
        }

        /// <summary>Tool n of a bar: "ToolN" with its picture "Image" dragged onto the target; hover goes to the view's OnToolNHover.</summary>
        static void Tool(Transform bar, int n, float y, MakeupGameViewController view, string art, Collider2D target)
        {
            // The tool root stays put; only its child "Image" is dragged, and that picture is what
            // the trigger tests against its one target.
            RectTransform tool = B.Ui(bar, "Tool" + n, 0, y);
            UGUIDrag drag = tool.Add<UGUIDrag>();
            drag.dragTarget = B.Image(tool, "Image", 0, 0, 100, 100, art).transform;
            CollisionTriggerTool trigger = tool.Add<CollisionTriggerTool>();
            trigger.drager = drag;
            trigger.colliders = new[] { target };
            B.Wire(trigger.onHover, view, "OnTool" + n + "Hover");
        }

        /// <summary>
        /// Rows are 130 apart from y 390 down: k = 4 gives 390 - 520 = -130.
        /// </summary>
        static float Slot(int k) => 390 - 130 * k;

        static RectTransform Side(Transform ui, string name, float x)
        {
            // Anchored at the left middle of the canvas, so x counts from the left edge.
            return B.Anchor(B.Ui(ui, name, x, 0, 150, 1000), 0, 0.5f);
        }

        /// <summary>A button at a top corner (0 left, 1 right).</summary>
        static RectTransform Corner(Transform ui, string name, float side, float x, float y)
        {
            // The picture is loaded from the level's folder by the button's own name; y is counted
            // from the top edge, with the anchor's x side given by the caller.
            return B.Anchor(B.Image(ui, name, x, y, 100, 100, Art + name + ".png"), side, 1);
        }

        /// <summary>A button on the bottom edge (0 left, 0.5 middle, 1 right) that takes no taps until shown.</summary>
        static RectTransform Bottom(Button button, float side)
        {
            RectTransform rt = (RectTransform)button.transform;
            // Anchor changes the anchors and pivot, so the position is saved and restored to keep
            // the given offset, now counted from the new anchor.
            Vector2 at = rt.anchoredPosition;
            B.Anchor(rt, side, 0);
            rt.anchoredPosition = at;
            // The button's image takes no taps until the controller turns them back on.
            button.GetComponent<Image>().raycastTarget = false;
            return rt;
        }

        static ParticleSystem Particle(Transform parent, string name) => B.Go(parent, name).Add<ParticleSystem>();

        static SpriteRendererInfo Info(SpriteRenderer sr, string name) => new SpriteRendererInfo { m_SpriteRenderer = sr, ImageName = name };

        /// <summary>A strip of icons calling method with their number (or, when byItem, with themselves), and its ToggleGroup.</summary>
        static RectTransform Strip(Transform parent, string name, Object target, string method, int count, bool byItem = false)
        {
            // The strip is 130 per item wide, with a ToggleGroup on the strip.
            RectTransform strip = B.Ui(parent, name, 0, 0, 130 * count, 120);
            strip.Add<ToggleGroup>();
            for (int i = 1; i <= count; i++)
            {
                // Items are centred on the strip: for count 4, i = 1 to 4 gives x -195, -65, 65,
                // 195.
                RectTransform item = B.Ui(strip, "Item_" + i, 130 * i - 65 * (count + 1), 0, 120, 120);
                B.Image(item, "Icon", 0, 0, 100, 100, Art + "DecorateCoffeePopup/" + name + "/" + i + ".png");
                // Stickers pass the item's GameObject so AddSticker gets the tapped icon; the
                // other strips pass the number 1 to count.
                B.Wire(item.Add<ToolIconButton>().onClick, target, method, byItem ? (object)item.gameObject : i);
            }
            return strip;
        }

        /// <summary>
        /// The coffee to decorate: cream, sprinkles, a straw and stickers on the cup; OK (once a
        /// straw is in) hands the cup to the girl, the close button leaves it undecorated.
        /// </summary>
        static GameObject Coffee()
        {
            DecorateCoffeePopup coffee = B.Popup<DecorateCoffeePopup>("DecorateCoffeePopup");
            Transform box = coffee.container;
            string bgName = Art + "DecorateCoffeePopup/bg.png";
            coffee.m_PreloadImageList = new[] { bgName };
            coffee.m_ImageList = new[] { new ImageInfo { m_Image = B.Image(box, "Bg", 0, 0, 640, 900), ImageName = bgName } };
            BoxCollider2D cupArea = B.UiTarget(box, "Cup", 0, 100, 360, 460);
            // The cup collider is moved to the UI layer, where the sticker drops are tested.
            cupArea.gameObject.layer = LayerMask.NameToLayer("UI");
            Transform cup = cupArea.transform;
            B.Image(cup, "Picture", 0, 0, 360, 460, Art + "DecorateCoffeePopup/cup.png").raycastTarget = false;
            coffee.m_Cream = B.Image(cup, "Cream", 0, 180, 300, 120).Hide();
            coffee.m_Sprinkle = B.Image(cup, "Sprinkle", 0, 200, 300, 100).Hide();
            coffee.m_Straw = B.Image(cup, "Straw", 80, 260, 60, 200).Hide();
            coffee.m_Cream.raycastTarget = coffee.m_Sprinkle.raycastTarget = coffee.m_Straw.raycastTarget = false;
            coffee.m_StickersContainer = B.Go(cup, "Stickers");
            // At scale 100, a sticker at local position 1 sits 100 design pixels from the cup's
            // centre.
            coffee.m_StickersContainer.localScale = Vector3.one * 100;
            coffee.diamodSpriteMat = EngineHost.NewMaterial("Diamond");
            // Unlike the page hands, this hint is not hidden and keeps raycastTarget on.
            coffee.handTip = (RectTransform)B.Image(box, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png").transform;
            coffee.secondContent = B.Ui(B.Ui(box, "ScrollBar", 0, -300, 620, 130), "Content", 0, 0, 620, 120);
            string[] tabs = { "Cream", "Sprinkle", "Straw", "Sticker" };
            coffee.m_DecorateIcons = new RectTransform[4];
            for (int i = 0; i < 4; i++)
            {
                // The strips hang on the popup root, not the container, so the container's scaling
                // does not move them; ShowSecondBar gets the strip to show.
                coffee.m_DecorateIcons[i] = Strip(coffee.transform, tabs[i] + "Icons", coffee, i < 3 ? "Change" + tabs[i] : "AddSticker", 4, i == 3);
                B.Button(box, "Tab" + tabs[i], -240 + 130 * i, -430, coffee, "ShowSecondBar", coffee.m_DecorateIcons[i]);
            }
            B.Button(box, "BtnClear", 270, -430, coffee, "ClearAll");
            coffee.m_CloseBtn = B.Button(box, "BtnClose", 260, 400, coffee, "ClosePopup").transform;
            // OK starts hidden and only the popup can show it.
            coffee.m_OkBtn = B.Button(box, "BtnOk", 0, 400, coffee, "OnOkPressed").Hide().transform;
            return coffee.gameObject;
        }

        /// <summary>
        /// The ring to make, in three tools that come in one after the other from the left: the
        /// cloth rubs the tarnish off, the hammer shapes the band at P1..P5, the screwdriver sets
        /// the stone along P1..P10. Serves any page that opens it.
        /// </summary>
        static GameObject Ring()
        {
            MakeRingPopup popup = B.Popup<MakeRingPopup>("MakeRingPopup");
            Transform box = popup.container;
            string bgName = Art + "MakeRingPopup/bg.png";
            popup.m_PreloadImageList = new[] { bgName };
            popup.m_ImageList = new[] { new ImageInfo { m_Image = B.Image(box, "Bg", 0, 0, 640, 900), m_ImageName = bgName } };
            popup.m_Ring = B.Image(box, "Ring", 0, 100, 300, 300, Art + "MakeRingPopup/ring1.png");
            Image tarnish = B.Image(box, "Tarnish", 0, 100, 300, 300, Art + "MakeRingPopup/tarnish.png");
            BoxCollider2D rub = B.UiTarget(tarnish.transform, "Collider", 0, 0, 260, 260);
            BoxCollider2D band = B.UiTarget(box, "Band", 0, 100, 260, 260);
            // Hammer points P1 to P5 at x -80, -40, 0, 40, 80, 60 above the band's centre.
            for (int i = 1; i <= 5; i++) B.Ui(band.transform, "P" + i, -120 + 40 * i, 60);
            BoxCollider2D stone = B.UiTarget(box, "Stone", 0, 200, 160, 120);
            // Screwdriver points P1 to P10 step 10 from x -45 to 45 and alternate y: odd i gives
            // 20 - 10 = 10, even i gives -10, a zigzag.
            for (int i = 1; i <= 10; i++) B.Ui(stone.transform, "P" + i, -55 + 10 * i, i % 2 * 20 - 10);
            popup.m_Word = B.Image(box, "Word", 0, -200, 400, 100, Art + "MakeRingPopup/word.png");
            popup.m_Word.color = new Color(1, 1, 1, 0);
            // These pictures lie over the colliders, so their taps are turned off.
            foreach (Graphic g in new Graphic[] { popup.m_Ring, tarnish, popup.m_Word }) g.raycastTarget = false;
            popup.m_ToolList = new RectTransform[3];
            string[] names = { "Cloth", "Hammer", "Screwdriver" };
            Collider2D[] targets = { rub, band, stone };
            for (int i = 0; i < 3; i++)
            {
                // The tool is its own picture, so it leaves with HideTool wherever it ended.
                Image tool = B.Image(box, names[i], -450, -300, 120, 120, Art + "MakeRingPopup/" + names[i].ToLower() + ".png");
                UGUIDrag drag = tool.Add<UGUIDrag>();
                drag.dragTarget = tool.transform;
                CollisionTriggerTool trigger = tool.Add<CollisionTriggerTool>();
                trigger.drager = drag;
                trigger.colliders = new[] { targets[i] };
                // Hover reaches OnTool1Hover to OnTool3Hover, in the same order as names and
                // targets.
                B.Wire(trigger.onHover, popup, "OnTool" + (i + 1) + "Hover");
                popup.m_ToolList[i] = (RectTransform)tool.transform;
            }
            B.Button(box, "BtnClose", 260, 400, popup, "Close");
            return popup.gameObject;
        }
    }
}
