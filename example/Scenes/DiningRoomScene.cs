/*
 * Builds the dining room level and its four popups out of code at run time, from plain GameObjects
 * and components, with art loaded from paths under one folder. Register hands the scene builder
 * and the popup factories to EngineHost under string keys. BuildScene fills the
 * DiningRoomPageManager's story, view and UI controllers in place, and it passes the room's
 * colliders to the UI's drag tools. Buttons and tools reach their handlers only through B.Wire
 * with a method name given as a string. A renamed handler therefore breaks its wiring even though
 * the file still compiles.
 */
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// Day 7, the dining room: the opening story, the room with seven stains, the menu card, the
    /// salad, the pizza and the cupcake, the girl who comes for dinner at the end, the tool bar,
    /// the pizza bar, the side buttons (backgrounds, the sandwich and the other games), and the
    /// level's popups: the menu notebook, the salad, the sandwich and the cupcake.
    /// </summary>
    public static class DiningRoomScene
    {
        const string Art = "JALTARIO/Level_DiningRoom/";

        public static void Register()
        {
            // Index 6 is the seventh entry of UnlockManager.LEVEL_NAME_LIST, so this scene is
            // keyed by that level's name. Each prefab key is the same string that its factory
            // passes to B.Popup.
            EngineHost.RegisterScene(UnlockManager.LEVEL_NAME_LIST[6], BuildScene);
            EngineHost.RegisterPrefab("NoteBookPopup", NoteBook);
            EngineHost.RegisterPrefab("MakeSaladPopup", Salad);
            EngineHost.RegisterPrefab("MakeSandwichPopup", Sandwich);
            EngineHost.RegisterPrefab("DecorateCupcakePopup", Cupcake);
        }

        static void BuildScene()
        {
            B.Camera();
            // The page manager is the root of everything built below. Its four particle systems
            // are plain children with no settings applied here.
            DiningRoomPageManager page = new GameObject("DiningRoomPage").AddComponent<DiningRoomPageManager>();
            page.levelfinishParticle = Particle(page.transform, "LevelFinishParticle");
            page.quanpingParticle = Particle(page.transform, "QuanpingParticle");
            page.quanpingsmallParticle = Particle(page.transform, "QuanpingSmallParticle");
            page.togetherParticle = Particle(page.transform, "TogetherParticle");

            // The opening story in front; the room waits to its right until the game starts.
            DiningRoomStoryController story = B.Go(page.transform, "Story").Add<DiningRoomStoryController>();
            page.storyController = story;
            story.m_Container = B.Go(story.transform, "Container");
            B.Sprite(story.m_Container, "Bg", 0, 0, Art + "Story/bg.jpg");
            B.Sprite(story.m_Container, "Girl", 0, -0.5f, Art + "Story/girl.png");
            // The story is hidden as soon as it is built, and the code here does not show it
            // again.
            story.Hide();

            DiningRoomViewController view = B.Go(page.transform, "View").Add<DiningRoomViewController>();
            page.viewController = view;
            Transform c = view.m_Container = B.Go(view.transform, "Container", 7.68f);
            view.m_BgMusic = Resources.Load<AudioClip>(Art + "bgm");
            view.m_Bg = B.Sprite(c, "Bg");
            Transform stains = B.Go(c, "Stains");
            // These are the x and y values for seven stains, matched by index. The first four sit
            // near y 3, above the table, and the last three near y -3.6 to -3.9, below it. Stain 1
            // is at (-2.3, 3.2).
            float[] sx = { -2.3f, -0.8f, 1, 2.6f, -2.6f, 0.4f, 2.8f }, sy = { 3.2f, 3.4f, 3, 2.6f, -3.6f, -3.9f, -3.4f };
            var stainColliders = new Collider2D[7];
            for (int i = 0; i < 7; i++)
            {
                SpriteRenderer stain = B.Sprite(stains, "Stain" + (i + 1), sx[i], sy[i], Art + "stain.png");
                // Each stain gets its own 0.8 by 0.8 target collider. All seven go into one array,
                // so a single tool (tool 1) acts on every stain.
                stainColliders[i] = B.Target(stain.transform, "Collider", 0, 0, 0.8f, 0.8f);
            }
            BoxCollider2D card = B.Target(c, "MenuCard", -2.3f, 1.2f, 1, 1.4f);
            // The "Paint" child of the menu card starts with no sprite, so the card shows whatever
            // the view later assigns to m_MenuCardPaintSprite.
            view.m_MenuCardPaintSprite = B.Sprite(card.transform, "Paint");
            view.m_Plate = B.Target(c, "Plate", -2.3f, -0.8f, 1, 0.8f).transform;
            // The girl sits at the table, at the end only; the food is served before her.
            BoxCollider2D serve = B.Target(c, "Serve", 0.28f, 0.88f, 1.2f, 1);
            Transform role = B.Go(c, "Role", 0.28f, 1.6f);
            view.m_MainRoleAnimator = role.Add<Animator>();
            // This creates a "slots/ico_cake" child with a Bones2D.Slot under the role. The role's
            // hierarchy has that path even though no art is set on it here.
            B.Go(B.Go(role, "slots"), "ico_cake").Add<Bones2D.Slot>();
            // The girl's cupcake collider is a child of the role, so it sits 1.44 right of and
            // 1.54 below her and moves with her.
            view.m_GirlsCupcakeCollider = B.Target(role, "GirlsCupcake", 1.44f, -1.54f, 0.8f, 0.8f);
            // The role is inactive from the start, so its animator and the cupcake collider do
            // nothing until something enables the role.
            role.gameObject.SetActive(false);
            // The three dishes share the single "Serve" collider as their drop target, and their
            // art hangs on child sprites added after each Food call.
            view.m_Saland = Food(c, "Salad", -0.99f, -2.16f, serve, view).transform;
            SpriteRenderer bowl = B.Sprite(view.m_Saland, "Bowl");
            view.m_Pizza = Food(c, "Pizza", 0.92f, -0.25f, serve, view).transform;
            SpriteRenderer pizza = B.Sprite(view.m_Pizza, "Pizza_Sp");
            Particle(pizza.transform, "Particle");
            view.m_Cupcake = Food(c, "Cupcake", 2.29f, -1.86f, serve, view).transform;
            // Each renderer is paired with its art path. Only the background, the bowl and the
            // pizza are listed, so the cupcake gets no sprite from this list.
            view.m_SpriteRendererList = new[] { Info(view.m_Bg, Art + "bg.jpg"), Info(bowl, Art + "bowl.png"), Info(pizza, Art + "pizza_0.png") };
            // The preload list is taken from the same three entries, in the same order, so the two
            // lists cannot drift apart. The result is bg.jpg, bowl.png and pizza_0.png.
            page.m_PreloadImageList = System.Array.ConvertAll(view.m_SpriteRendererList, i => i.ImageName);

            RectTransform ui = B.Canvas();
            ui.SetParent(page.transform);
            DiningRoomUIController bar = ui.Add<DiningRoomUIController>();
            page.uiController = bar;
            // The Anchored values are corner anchors followed by offsets. BtnHome is anchored to
            // the top left (0, 1) and placed 80 right of that corner.
            bar.btnHome = Anchored(ui, "BtnHome", 0, 1, 80, 100);
            bar.btnMoregame = Anchored(ui, "BtnMoregame", 0, 1, 200, 100);
            bar.btnStore = Anchored(ui, "BtnStore", 1, 1, -80, 100);
            bar.btnProgress = Anchored(ui, "BtnProgress", 1, 1, 100, -180);
            // The progress button passes its own transform to ShowChecklistPopup, in the same way
            // SelfButton does.
            B.Wire(bar.btnProgress.Add<Button>().onClick, bar, "ShowChecklistPopup", bar.btnProgress);
            bar.btnSkip = Anchored(ui, "BtnSkip", 1, 0, -90, 80);
            // The skip button starts at scale zero and its image ignores raycasts, so as built it
            // can neither be seen nor tapped.
            bar.btnSkip.localScale = Vector3.zero;
            bar.btnSkip.GetComponent<Image>().raycastTarget = false;
            B.Wire(bar.btnSkip.Add<Button>().onClick, bar, "OnClickSkip");

            // The first bar: the rings, then tools 1 to 6 (6, the sandwich, comes out for 2).
            RectTransform first = bar.firstBar = Side(ui, "FirstBar", 0, -90, 150, 980);
            Transform rings = B.Ui(first, "Circle", 0, 0, 150, 980);
            // Tool i drags against targets[i - 1]. Tool 1 gets the seven stains, 2 the menu card,
            // 3 the salad, 4 the pizza, 5 the cupcake and 6 the plate. Each dish's collider is the
            // BoxCollider2D added in Food.
            Collider2D[][] targets = { stainColliders, new[] { card }, new[] { Col(view.m_Saland) }, new[] { Col(view.m_Pizza) }, new[] { Col(view.m_Cupcake) }, new[] { Col(view.m_Plate) } };
            for (int i = 1; i <= 6; i++)
            {
                // The tools are spaced 140 apart from the top of a 980-high bar. For i = 1, y =
                // 350, and for i = 6, y = -350.
                float y = 490 - 140 * i;
                // The rings do not catch raycasts, so a press on a ring reaches the tool drawn
                // over it.
                B.Image(rings, "Image" + i, 0, y, 130, 130, Art + "UI/circle.png").raycastTarget = false;
                CollisionTriggerTool tool = B.DragTool(first, "Tool" + i, 0, y, targets[i - 1]);
                tool.drager.dragTarget.GetComponent<Image>().sprite = B.Art(Art + "UI/tool" + i + ".png");
                // Each tool calls its own view handler, "OnTool1Hover" through "OnTool6Hover", so
                // the view must have a method for every number.
                B.Wire(tool.onHover, view, "OnTool" + i + "Hover");
            }
            first.Find("Tool6").gameObject.SetActive(false);

            // The second bar shows the pizzas; closing it counts step 4.
            RectTransform second = bar.secondBar = Side(ui, "SecondBar", 0, -120, 150, 820);
            // The nested ScrollBar, Viewport and Content objects are left empty here.
            B.Ui(B.Ui(B.Ui(second, "ScrollBar", 0, 40, 150, 720), "Viewport", 0, 0, 150, 720), "Content", 0, 0, 150, 720);
            B.Button(second, "BtnClose", 0, -370, bar, "HideSecondBar", true);
            // The pizza icons are built at (2000, 2000), well outside the 640-wide layout, and
            // they are reachable only through m_IconsList.
            RectTransform pizzas = B.Ui(ui, "PizzaIcons", 2000, 2000, 130, 520);
            for (int i = 1; i <= 4; i++)
            {
                // Each icon passes its number 1 to 4 to ChangePizza. The y values run 195, 65, -65
                // and -155, 130 apart.
                B.Wire(B.Image(pizzas, "Pizza" + i, 0, 325 - 130 * i, 110, 110, Art + "pizza_" + i + "_icon.png").Add<ToolIconButton>().onClick, view, "ChangePizza", i);
            }
            bar.m_IconsList = new[] { pizzas };

            // At the right edge: the backgrounds, the sandwich and the other games.
            RectTransform side = Side(ui, "SideBar", 1, -80, 140, 720);
            // The background buttons sit at y 300, 180 and 60. The three SelfButtons continue down
            // the same 120 spacing at -60, -180 and -300.
            for (int i = 1; i <= 3; i++) B.Button(side, "Bg" + i, 0, 420 - 120 * i, view, "ChangeBg", i, Art + "UI/bg" + i + ".png");
            SelfButton(side, "BtnSandwich", -60, bar, "ShowMakeSandwichPopup");
            SelfButton(side, "BtnScarf", -180, bar, "ShowActionGamePopup");
            SelfButton(side, "BtnCupCake", -300, bar, "ShowCupCakePopup");

            // The hand tip is hidden and ignores raycasts, so it never blocks a tap on whatever it
            // points at.
            bar.m_Tips = (RectTransform)B.Image(ui, "Tips", 0, 0, 100, 100, "JALTARIO/UI/hand.png").Hide().transform;
            bar.m_Tips.GetComponent<Image>().raycastTarget = false;
            // The white mask is stretched over the whole canvas but hidden and not a raycast
            // target, so it covers nothing for input even when shown.
            bar.m_WhiteMask = B.Stretch(B.Image(ui, "WhiteMask")).Hide();
            bar.m_WhiteMask.raycastTarget = false;
        }

        /// <summary>A dish on the table: dragged to the girl in the ending, served on target.</summary>
        static SpriteCollisionTriggerTool Food(Transform parent, string name, float x, float y, Collider2D target, DiningRoomViewController view)
        {
            // The dish's own collider is 1 by 1 in local units, set through
            // EngineHost.ColliderSize. Col later reads this collider back for the first bar's
            // tools.
            Transform food = B.Go(parent, name, x, y);
            EngineHost.ColliderSize(food.Add<BoxCollider2D>(), new Vector2(1, 1));
            SpriteCollisionTriggerTool tool = food.Add<SpriteCollisionTriggerTool>();
            tool.m_drag = food.Add<SpriteDrag>();
            // A dish has only one target, the collider passed in, which BuildScene gives as
            // "Serve" for all three.
            tool.cols = new[] { target };
            // All the dishes report to the same two view handlers, so the view cannot tell them
            // apart by the handler alone.
            B.Wire(tool.onHover, view, "OnItemHover");
            B.Wire(tool.onStartDrag, view, "OnItemStartDrag");
            return tool;
        }

        /// <summary>
        /// This returns whatever Collider2D the transform carries, and Unity's GetComponent gives
        /// null when there is none.
        /// </summary>
        static Collider2D Col(Transform t) => t.GetComponent<Collider2D>();

        static ParticleSystem Particle(Transform parent, string name) => B.Go(parent, name).Add<ParticleSystem>();

        static SpriteRendererInfo Info(SpriteRenderer sr, string name) => new SpriteRendererInfo { m_SpriteRenderer = sr, ImageName = name };

        /// <summary>
        /// Picture fills ImageName, while the sandwich popup sets m_ImageName directly on its
        /// ImageInfo.
        /// </summary>
        static ImageInfo Picture(Image image, string name) => new ImageInfo { m_Image = image, ImageName = name };

        /// <summary>A button anchored at a corner (side 0 left, 1 right; top 1, bottom 0), placed off the anchor.</summary>
        static RectTransform Anchored(Transform ui, string name, float side, float top, float x, float y)
        {
            // The art path comes from the button name. "BtnHome" loads Art + "UI/BtnHome.png" on a
            // 100 by 100 image.
            return B.Anchor(B.Image(ui, name, x, y, 100, 100, Art + "UI/" + name + ".png"), side, top);
        }

        static RectTransform Side(Transform ui, string name, float side, float x, float w, float h)
        {
            // A side bar is anchored at mid-height (0.5) on the given side, with its centre placed
            // x off that edge.
            return B.Anchor(B.Ui(ui, name, x, 0, w, h), side, 0.5f);
        }

        /// <summary>A button whose click passes itself, as the Show methods take the button they open from.</summary>
        static void SelfButton(Transform parent, string name, float y, Object target, string method)
        {
            // The art path comes from the name, for example Art + "UI/BtnSandwich.png", on a 110
            // by 110 image at x 0 in the side bar.
            Image image = B.Image(parent, name, 0, y, 110, 110, Art + "UI/" + name + ".png");
            B.Wire(image.Add<Button>().onClick, target, method, image.transform);
        }

        /// <summary>
        /// A strip of icons "Item_n" with a "Color" or "Icon" picture, and a ToggleGroup; a tap
        /// calls method with n (no arg), the item's GameObject (a string arg) or its Transform.
        /// </summary>
        static RectTransform Strip(Transform parent, string name, Object target, string method, int first, int count, string child, object arg = null)
        {
            // The strip is 130 wide per item. A ToggleGroup on the strip groups its items.
            RectTransform strip = B.Ui(parent, name, 0, 0, 130 * count, 120);
            strip.Add<ToggleGroup>();
            for (int i = first; i < first + count; i++)
            {
                // The items are centred on the strip. With first 0 and count 4 the x values are
                // -195, -65, 65 and 195.
                RectTransform item = B.Ui(strip, "Item_" + i, 130 * (i - first) - 65 * (count - 1), 0, 120, 120);
                // The art is read from Art + name + "/" + i + ".png", so "PenIcons" item 0 loads
                // ".../Level_DiningRoom/PenIcons/0.png" and not a file in the popup's own folder.
                Image picture = B.Image(item, child, 0, 0, 100, 100, Art + name + "/" + i + ".png");
                // A "Color" picture is tinted by its index. Item 0 becomes (0, 0.5, 1) and item 3
                // becomes (0.6, 0.5, 0.4), while "Icon" pictures stay white.
                picture.color = child == "Color" ? new Color(0.2f * i, 0.5f, 1 - 0.2f * i, 1) : Color.white;
                // The argument is chosen by the type of arg. With null the item's number i is
                // passed, with a string the item's GameObject, and with anything else, such as the
                // int 0, the item's Transform.
                B.Wire(item.Add<ToolIconButton>().onClick, target, method, arg == null ? i : arg is string ? item.gameObject : (object)item);
            }
            return strip;
        }

        /// <summary>A world-scale object inside a popup (a sprite's unit is its 100 pixels).</summary>
        static Transform World(Transform parent, string name, float x, float y)
        {
            Transform t = B.Go(parent, name, x, y);
            // With a scale of 100, one local unit under this object spans 100 of the popup's
            // units. The sprites placed under Menu and Cupcake below use these world-like units.
            t.localScale = Vector3.one * 100;
            return t;
        }

        // ---------------------------------------------------------------- popups

        /// <summary>
        /// The menu card: pen, tint, stickers and figure, each a strip under a tab; closing
        /// captures the card between "Rect"'s two corners and sends it to the room.
        /// </summary>
        static GameObject NoteBook()
        {
            NoteBookPopup popup = B.Popup<NoteBookPopup>("NoteBookPopup");
            // Everything visible in the popup goes under container, except the four icon strips,
            // which are parented to the popup itself.
            Transform box = popup.container;
            string dir = Art + "NoteBookPopup/";
            popup.m_ImageList = new[] { Picture(B.Image(box, "Bg", 0, 0, 640, 900), dir + "bg.png") };
            Transform menu = World(box, "Menu", 0, 100);
            popup.m_SpriteRendererList = new[] { Info(B.Sprite(menu, "Card"), dir + "menu.png") };
            popup.m_PreloadImageList = new[] { dir + "bg.png", dir + "menu.png" };
            popup.m_PreloadTextureList = new[] { dir + "menu_mask.png" };
            popup.m_Paint = B.Sprite(menu, "Paint").Add<RenderTexturePainter>();
            // The paint layer is scaled by 4 on top of the Menu's 100, and its canvas uses a new
            // "PaintCanvas" material from EngineHost.
            popup.m_Paint.transform.localScale = Vector3.one * 4;
            popup.m_Paint.canvasMat = EngineHost.NewMaterial("PaintCanvas");
            popup.m_Decorate1 = B.Sprite(menu, "Decorate1", 0, 2, dir + "frame.png");
            // Decorate3 starts with no sprite, so the card shows no figure until one is chosen.
            popup.m_Decorate3 = B.Sprite(menu, "Decorate3", 1.4f, -1.6f);
            // Stickers are kept where they land on the card.
            popup.m_DecoContainer = B.Go(menu, "Deco");
            BoxCollider2D drop = B.Go(popup.m_DecoContainer, "CardArea").Add<BoxCollider2D>();
            // The card area is a 4.6 by 4.6 collider on "DropLayer", which gives dropped stickers
            // a surface inside the Deco container.
            EngineHost.ColliderSize(drop, new Vector2(4.6f, 4.6f));
            drop.gameObject.layer = LayerMask.NameToLayer("DropLayer");
            B.Go(popup.m_DecoContainer, "Deco2");
            popup.diamodSpriteMat = EngineHost.NewMaterial("Diamond");
            popup.m_Rect = B.Go(box, "Rect");
            // The corners span x -240 to 240 and y 340 to -140, a 480 by 480 square around the
            // card.
            B.Go(popup.m_Rect, "TopLeft", -240, 340);
            B.Go(popup.m_Rect, "BottomRight", 240, -140);
            // The capture camera is hidden from the start.
            popup.m_ScreenShotCamera = B.Go(box, "ShotCamera").Add<Camera>().Hide();
            popup.secondContent = B.Ui(B.Ui(box, "ScrollBar", 0, -300, 620, 130), "Content", 0, 0, 620, 120);
            // The pen strip is the only strip that starts at 0, so its four items are numbered 0
            // to 3. Pens and stickers pass GameObjects, the tints pass Transforms because of the 0
            // argument, and the figures pass numbers.
            popup.m_PenIcons = Strip(popup.transform, "PenIcons", popup, "ChangePenColor", 0, 4, "Color", "item");
            popup.m_DecorateIcons1 = Strip(popup.transform, "TintIcons", popup, "ChangeDecorate1", 1, 3, "Color", 0);
            popup.m_DecorateIcons2 = Strip(popup.transform, "StickerIcons", popup, "AddDeco2", 1, 4, "Icon", "item");
            popup.m_DecorateIcons3 = Strip(popup.transform, "FigureIcons", popup, "ChangeDecorate3", 1, 3, "Icon");
            RectTransform[] bars = { popup.m_PenIcons, popup.m_DecorateIcons1, popup.m_DecorateIcons2, popup.m_DecorateIcons3 };
            string[] tabs = { "TabPen", "TabTint", "TabSticker", "TabFigure" };
            // The tabs sit at x -240, -110, 20 and 150, and each passes its strip to
            // ShowSecondBar. BtnClear sits beyond them at 250.
            for (int i = 0; i < 4; i++) B.Button(box, tabs[i], -240 + 130 * i, -420, popup, "ShowSecondBar", bars[i]);
            B.Button(box, "BtnClear", 250, -420, popup, "Clear");
            B.Button(box, "BtnClose", 260, 400, popup, "Close");
            popup.handTip = (RectTransform)B.Image(box, "HandTip", 0, 100, 80, 80, "JALTARIO/UI/hand.png").transform;
            popup.handTip.GetComponent<Image>().raycastTarget = false;
            return popup.gameObject;
        }

        /// <summary>
        /// The salad: the knife cuts the cucumber, then the tomato; the cut pieces and then the
        /// four decorations go into the bowl ("Salad", handed to the room on OK).
        /// </summary>
        static GameObject Salad()
        {
            MakeSaladPopup popup = B.Popup<MakeSaladPopup>("MakeSaladPopup");
            Transform box = popup.container;
            string dir = Art + "MakeSaladPopup/";
            popup.m_ImageList = new[] { Picture(B.Image(box, "Bg", 0, 0, 640, 900), dir + "bg.png") };
            popup.m_PreloadImageList = new[] { dir + "bg.png" };
            // The bowl: its collider takes the pieces, its hidden parts show what went in.
            popup.m_SaladRoot = B.Ui(box, "Salad", -51, 260);
            // The salad root is scaled by 100, like World, so the bowl and its parts are laid out
            // in world-sized units.
            popup.m_SaladRoot.localScale = Vector3.one * 100;
            B.Sprite(popup.m_SaladRoot, "Bowl", 0, 0, dir + "bowl.png");
            foreach (string part in new[] { "Cuke", "Tomato", "Deco1", "Deco2", "Deco3", "Deco4" })
            {
                // The six parts start hidden at the same spot above the bowl. Their names match
                // the cut piece names "Cuke" and "Tomato" and the decorations Deco1 to Deco4.
                B.Sprite(popup.m_SaladRoot, part, 0, 0.2f, dir + part + ".png").Hide();
            }
            BoxCollider2D bowl = B.Target(popup.m_SaladRoot, "BowlCollider", 0, 0, 2, 1.2f);
            // Behind the dish, so that in the room a press picks the dish up.
            bowl.transform.localPosition = new Vector3(0, 0, 0.1f);
            // The cucumber to cut, then the tomato in its place; each cut piece is a tool for the bowl.
            Image cucumber = B.Image(box, "Cucumber", 156, 183, 200, 120, dir + "cucumber.png");
            // The cucumber's collider is the knife's only target.
            BoxCollider2D cuke = B.UiTarget(cucumber.transform, "CukeCollider", 0, 0, 200, 120);
            // The cut animator sits at the same spot as the cucumber, (156, 183).
            popup.m_CuteAnimator = B.Ui(box, "CutAnim", 156, 183, 200, 200).Add<Animator>();
            // The cut cucumber's piece is placed at (-7, 47) within the box.
            Piece(B.Ui(box, "CutCuke", -7, 47), 0, 0, "Cuke", bowl, popup, dir);
            Transform cutTomato = B.Ui(box, "CutTomato", 156, 183);
            // The whole tomato starts hidden at the cucumber's spot and carries its own collider.
            B.UiTarget(B.Image(cutTomato, "Good", 0, 0, 160, 160, dir + "tomato.png").Hide().transform, "TomatoCollider", 0, 0, 160, 160);
            // The tomato's cut piece is offset by (-163, -136) from the tomato, which puts it at
            // (-7, 47) in the box, the same place as the cucumber piece.
            Piece(cutTomato, -163, -136, "Tomato", bowl, popup, dir);
            popup.m_Knife = (RectTransform)B.DragTool(box, "Knife", 500, -286, cuke).transform;
            Tool(popup.m_Knife.GetComponent<CollisionTriggerTool>(), dir + "knife.png", popup, "OnCuteItemHover", "HideTips");
            // The knife and, below it, the decoration row start inactive or hidden. The row sits
            // at x 700, past the box's right edge.
            popup.m_Knife.gameObject.SetActive(false);
            popup.m_DecoRoot = B.Ui(box, "DecoRoot", 700, -330, 600, 130).Hide();
            for (int i = 1; i <= 4; i++)
            {
                // The four decorations are 150 apart at x -225, -75, 75 and 225, and each one
                // targets the bowl collider.
                CollisionTriggerTool deco = B.DragTool(popup.m_DecoRoot, "Deco" + i, -225 + 150 * (i - 1), 0, bowl);
                Tool(deco, dir + "deco" + i + ".png", popup, "OnItemHover", "OnDecoStartDrag");
            }
            popup.handTip = (RectTransform)B.Image(box, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            popup.handTip.GetComponent<Image>().raycastTarget = false;
            popup.m_CloseBtn = B.Button(box, "BtnClose", 260, 400, popup, "Close").transform;
            // The OK button starts hidden.
            popup.m_OkBtn = B.Button(box, "BtnOk", 0, -430, popup, "OnOkClick").Hide().transform;
            return popup.gameObject;
        }

        /// <summary>"Cut" under parent, hidden: the cut piece, a tool whose picture is named piece, for the bowl.</summary>
        static void Piece(Transform parent, float x, float y, string piece, Collider2D bowl, MakeSaladPopup popup, string dir)
        {
            // Each piece sits in its own hidden "Cut" holder, and the only target of its drag tool
            // is the bowl.
            CollisionTriggerTool tool = B.DragTool(B.Ui(parent, "Cut", x, y).Hide(), "Piece", 0, 0, bowl);
            // The dragged object is renamed to the piece name, "Cuke" or "Tomato", so it carries
            // the same name as its hidden part in the bowl.
            tool.drager.dragTarget.name = piece;
            Tool(tool, dir + piece + "_cut.png", popup, "OnItemHover", "HideTips");
        }

        static void Tool(CollisionTriggerTool tool, string art, Object target, string hover, string startDrag)
        {
            // The tool's art and both handlers are set here, and the handlers are looked up on
            // target by name.
            tool.drager.dragTarget.GetComponent<Image>().sprite = B.Art(art);
            B.Wire(tool.onHover, target, hover);
            B.Wire(tool.onStartDrag, target, startDrag);
        }

        /// <summary>
        /// The sandwich: the knife takes butter from its cup and spreads it on the bread, then the
        /// three fillings are dropped on their places.
        /// </summary>
        static GameObject Sandwich()
        {
            MakeSandwichPopup popup = B.Popup<MakeSandwichPopup>("MakeSandwichPopup");
            Transform box = popup.container;
            string dir = Art + "MakeSandwichPopup/";
            popup.m_ImageList = new[] { new ImageInfo { m_Image = B.Image(box, "Bg", 0, 0, 640, 900), m_ImageName = dir + "bg.png" } };
            popup.m_PreloadImageList = new[] { dir + "bg.png" };
            popup.m_Bread1 = (RectTransform)B.Image(box, "Bread1", 0, 100, 360, 240, dir + "bread1.png").transform;
            // The two breads are stacked at the same spot. Only Bread2 carries the bread collider
            // and the butter layer.
            popup.m_Bread2 = (RectTransform)B.Image(box, "Bread2", 0, 100, 360, 240, dir + "bread2.png").transform;
            BoxCollider2D bread = B.UiTarget(popup.m_Bread2, "BreadCollider", 0, 0, 360, 240);
            Image butterLayer = B.Image(popup.m_Bread2, "Image", 0, 0, 340, 220, dir + "butter_layer.png");
            // The butter layer starts fully transparent (alpha 0) and does not take raycasts, so
            // it neither shows nor blocks the bread.
            butterLayer.color = new Color(1, 1, 1, 0);
            butterLayer.raycastTarget = false;
            popup.m_GoodSandwich = (RectTransform)B.Image(box, "GoodSandwich", 0, 100, 360, 240, dir + "sandwich.png").Hide().transform;
            popup.m_Butter = (RectTransform)B.UiTarget(box, "BufferCup", -200, -250, 150, 150).transform;
            popup.m_Butter.Add<Image>().sprite = B.Art(dir + "butter_cup.png");
            // The knife has two targets, the butter cup's collider and the bread. Only the hover
            // event is wired for it.
            CollisionTriggerTool knife = B.DragTool(box, "Knife", 200, -250, popup.m_Butter.GetComponent<Collider2D>(), bread);
            popup.m_Knife = (RectTransform)knife.transform;
            knife.drager.dragTarget.GetComponent<Image>().sprite = B.Art(dir + "knife.png");
            Image butter = B.Image(knife.drager.dragTarget, "Butter", 0, 0, 60, 30, dir + "butter.png");
            // The butter carried on the knife starts transparent and hidden.
            butter.color = new Color(1, 1, 1, 0);
            butter.Hide();
            B.Wire(knife.onHover, popup, "OnKnifeHover");
            var roots = new RectTransform[3];
            var dragers = new RectTransform[3];
            for (int i = 0; i < 3; i++)
            {
                // Each filling has its own full-size 640 by 900 root, hidden, which holds its slot
                // and its dragger.
                roots[i] = B.Ui(box, "Decorate" + (i + 1), 0, 0, 640, 900).Hide();
                // The slots sit at x -100, 0 and 100, at y 100 over the bread.
                Transform slot = B.Ui(roots[i], "Slot", -100 + 100 * i, 100);
                // Every filling starts at (600, -300), and its only target is the collider of its
                // own slot.
                CollisionTriggerTool filling = B.DragTool(roots[i], "Drager", 600, -300, B.UiTarget(slot, "Collider", 0, 0, 90, 90));
                filling.drager.dragTarget.GetComponent<Image>().sprite = B.Art(dir + "filling" + (i + 1) + ".png");
                B.Wire(filling.onHover, popup, "OnDecorateHover");
                dragers[i] = (RectTransform)filling.transform;
            }
            popup.m_Decorate1 = roots[0];
            popup.m_Decorate2 = roots[1];
            popup.m_Decorate3 = roots[2];
            popup.m_Decorate1Drager = dragers[0];
            popup.m_Decorate2Drager = dragers[1];
            popup.m_Decorate3Drager = dragers[2];
            popup.m_CloseBtn = B.Button(box, "BtnClose", 260, 400, popup, "Close").transform;
            return popup.gameObject;
        }

        /// <summary>The cupcake: a cream and a topping from two rows of icons; OK hands it to the room.</summary>
        static GameObject Cupcake()
        {
            DecorateCupcakePopup popup = B.Popup<DecorateCupcakePopup>("DecorateCupcakePopup");
            Transform box = popup.container;
            string dir = Art + "DecorateCupcakePopup/";
            popup.m_ImageList = new[] { Picture(B.Image(box, "Bg", 0, 0, 640, 900), dir + "bg.png") };
            popup.m_PreloadImageList = new[] { dir + "bg.png" };
            // The cupcake is a world-scaled root at (0, 120). The cream and the topping start with
            // no sprite, 0.8 and 1.4 above the cake.
            popup.m_CupcakeRoot = World(box, "Cupcake", 0, 120);
            B.Sprite(popup.m_CupcakeRoot, "Cake", 0, 0, dir + "cake.png");
            popup.m_Cream = B.Sprite(popup.m_CupcakeRoot, "Cream", 0, 0.8f);
            popup.m_Topping = B.Sprite(popup.m_CupcakeRoot, "Topping", 0, 1.4f);
            for (int i = 1; i <= 3; i++)
            {
                // The creams and toppings share x -130, 0 and 130, in rows at y -250 and -380.
                // Each button passes its number 1 to 3.
                B.Button(box, "Cream" + i, -260 + 130 * i, -250, popup, "ChangeCream", i, dir + "cream_" + i + "_icon.png");
                B.Button(box, "Topping" + i, -260 + 130 * i, -380, popup, "ChangeTopping", i, dir + "topping_" + i + "_icon.png");
            }
            popup.m_CloseBtn = B.Button(box, "BtnClose", 260, 400, popup, "Close").transform;
            // The OK button starts hidden.
            popup.m_OkBtn = B.Button(box, "BtnOk", 0, -470, popup, "OnOkClick").Hide().transform;
            return popup.gameObject;
        }
    }
}
