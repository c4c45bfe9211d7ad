/*
 * Registers the builder of the day-6 scene under its level name, plus the builders of four popup
 * prefabs, all assembled in code with Build, imported as B. Page builds the whole level under a
 * BoxingPage root: particles and DragonBones story armatures, the room with the closet and the
 * girl's slot tree, and invisible drop targets. It then builds a canvas with corner buttons, two
 * tool bars, the plate, the punching game, and hidden buttons and cards. Controllers receive their
 * parts through fields, and taps, drags and hovers reach them through B.Wire with method names as
 * strings, so those names must match the scripts. Most pieces start hidden, either at scale 0 or
 * inactive.
 */
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// Day 6, the boxing class: the opening and ending stories, the room with the girl, her closet
    /// and desk, the five tools, and the punching game. Also the popups it opens (ClearClosetPopup,
    /// MakeHairPopup, which Dressup and Makeup open too) and the school puzzles nothing opens yet
    /// (SchoolClosetPopup, TimetablePopup).
    /// </summary>
    public static class BoxingScene
    {
        /// <summary>
        /// Every art path of the level is this prefix plus a file name, so bg.jpg loads from
        /// JALTARIO/Level_Boxing/bg.jpg.
        /// </summary>
        const string Art = "JALTARIO/Level_Boxing/";

        // The girl's slots the steps switch, and whether each shows at the start.
        static readonly (string path, bool on)[] s_Slots =
        {
            ("slots/hair/hair", false), ("slots/hair/hair2", true), ("slots/fadai/fadai", false),
            ("slots/shoutao1/shoutao1", false), ("slots/shoutao20/shoutao20", false), ("slots/shoutao2/shoutao2", false),
            ("slots/shou1/shou1", true), ("slots/shou2/shou2", true), ("slots/big1/big", false), ("slots/tiezhi/tiezhi", false),
        };

        public static void Register()
        {
            // The scene name comes from UnlockManager.LEVEL_NAME_LIST at LEVEL_6, so the scene
            // loads under whatever name that list gives.
            EngineHost.RegisterScene(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_6], Page);
            // ClearClosetPopup and SchoolClosetPopup share Puzzle; only the second gets the
            // TopParts layer.
            EngineHost.RegisterPrefab("ClearClosetPopup", () => Puzzle<ClearClosetPopup>("ClearClosetPopup", false));
            EngineHost.RegisterPrefab("SchoolClosetPopup", () => Puzzle<SchoolClosetPopup>("SchoolClosetPopup", true));
            EngineHost.RegisterPrefab("MakeHairPopup", MakeHair);
            EngineHost.RegisterPrefab("TimetablePopup", Timetable);
        }

        static void Page()
        {
            B.Camera();
            BoxingPageManager page = new GameObject("BoxingPage").AddComponent<BoxingPageManager>();
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            // Alongside the level's two backgrounds, the preload list names
            // Level_School/comic.png, a path outside this level's Art folder.
            page.m_PreloadImageList = new[] { Art + "bg.jpg", Art + "story_bg.jpg", "Level_School/comic.png" };
            page.levelfinishParticle = Particle(page.transform, "LevelFinishParticle");
            page.quanpingParticle = Particle(page.transform, "QuanpingParticle");
            page.quanpingsmallParticle = Particle(page.transform, "QuanpingSmallParticle");
            page.togetherParticle = Particle(page.transform, "TogetherParticle");

            // The stories: DragonBones armatures kept at scale 0 until they play.
            BoxingStoryController story = B.Go(page.transform, "Story").Add<BoxingStoryController>();
            SpriteRenderer storyBg = B.Sprite(story.transform, "Bg");
            storyBg.transform.localScale = Vector3.one * 1.2f;
            story.m_Bg = storyBg.transform;
            // B.Sprite is given no art here; the renderer and its image name are only paired in
            // m_SpriteRendererList.
            story.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = storyBg, ImageName = Art + "story_bg.jpg" } };
            story.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            story.m_StartStory = Armature(story.transform, "StartStory");
            story.m_EndStory = Armature(story.transform, "EndStory");
            story.m_EndStoryMusicBg = Resources.Load<AudioClip>(Art + "end_story");

            // The room, shown once the game starts.
            BoxingGameController game = B.Go(page.transform, "Game").Add<BoxingGameController>().Hide();
            // Container is both the room root and game.m_Container, and every room object below is
            // its child.
            Transform room = game.m_Container = B.Go(game.transform, "Container");
            game.m_Bg = B.Sprite(room, "Bg");
            game.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = game.m_Bg, ImageName = Art + "bg.jpg" } };
            game.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            game.m_BackgroundMusic = Resources.Load<AudioClip>(Art + "bgm");
            // Deco is a bare sprite at (-1.2, -2.6), straight below the closet at (-1.2, 2.6).
            game.m_Deco = B.Sprite(room, "Deco", -1.2f, -2.6f);
            // A tap on the closet opens it and its tidy-up puzzle; the puzzle closed early shuts it.
            SpriteRenderer closet = B.Sprite(room, "Closet", -1.2f, 2.6f, Art + "closet.png");
            game.m_ClosetRoot = closet.transform;
            // The collider gives the closet a 1.6 by 2.4 area for touches.
            EngineHost.ColliderSize(closet.Add<BoxCollider2D>(), new Vector2(1.6f, 2.4f));
            SpriteTouch touch = closet.Add<SpriteTouch>();
            // Two listeners hang on the same onDown: the Animator plays Open, and the game
            // receives the closet transform through ShowClearClosetPopup.
            B.Wire(touch.onDown, closet.Add<Animator>(), "Play", "Open");
            B.Wire(touch.onDown, game, "ShowClearClosetPopup", closet.transform);
            // The girl is an Animator at (0.8, -0.5), and the slot paths below are built under
            // her.
            Animator girl = game.m_MainRoleAnimator = B.Go(room, "Girl", 0.8f, -0.5f).Add<Animator>();
            foreach ((string path, bool on) in s_Slots)
            {
                Transform slot = girl.transform;
                // Each slot path is walked one name at a time, reusing nodes that exist and
                // creating the rest. This is how slots/hair/hair and slots/hair/hair2 share their
                // slots and hair nodes.
                foreach (string name in path.Split('/')) slot = slot.Find(name) ?? B.Go(slot, name);
                // Only the last node gets a SpriteRenderer, with art named after that node:
                // slots/big1/big loads Art + big.png.
                slot.Add<SpriteRenderer>().sprite = B.Art(Art + slot.name + ".png");
                // Only that last node is switched on or off; the nodes above it stay active.
                slot.gameObject.SetActive(on);
            }
            // This lookup relies on slots/big1/big being listed in s_Slots; the node is then
            // placed at (1.8, 1) relative to big1.
            Transform bag = girl.transform.Find("slots/big1/big");
            bag.localPosition = new Vector3(1.8f, 1, 0);
            BoxCollider2D bagFront = bag.Add<BoxCollider2D>();
            // bagFront, 1 by 2, is the drop target of the Sticker on the plate below.
            EngineHost.ColliderSize(bagFront, new Vector2(1, 2));
            // ClothUp at y 0.3 and ClothDown at y -1 hang on the girl, each with its own Sparkle
            // particle.
            game.m_ClothUp = Cloth(girl.transform, "ClothUp", 0.3f);
            game.m_ClothDown = Cloth(girl.transform, "ClothDown", -1);
            // These targets are colliders on the room, not on the girl. The body target matches
            // her position, the head target sits 2 above it, and the hands target sits 0.7 below.
            BoxCollider2D body = B.Target(room, "BodyTarget", 0.8f, -0.5f, 1.6f, 2);
            BoxCollider2D head = B.Target(room, "HeadTarget", 0.8f, 1.5f, 1.2f, 1);
            BoxCollider2D hands = B.Target(room, "HandsTarget", 0.8f, -1.2f, 1.6f, 0.6f);
            // The hook target at (2.6, 2.6) takes B.Target's default size.
            BoxCollider2D hook = B.Target(room, "HookTarget", 2.6f, 2.6f);

            // Leftovers runs after the story controller exists, since it fills
            // story.m_IceCreamList.
            Leftovers(page.transform, story);

            RectTransform ui = B.Canvas();
            // The canvas is parented to the page, so it belongs to the level's hierarchy with the
            // room and the stories.
            ui.SetParent(page.transform);
            BoxingUIController controller = ui.Add<BoxingUIController>();
            page.m_UiController = controller;
            page.m_GameController = game;
            page.m_StoryController = story;
            // BtnHome and BtnMoregame both use the left corner at x 80. The right-hand buttons sit
            // at x -80, with BtnProgress 270 below BtnStore.
            controller.btnHome = Corner(ui, "BtnHome", 0, 80, 100);
            controller.btnMoregame = Corner(ui, "BtnMoregame", 0, 80, 100);
            controller.btnStore = Corner(ui, "BtnStore", 1, -80, 100);
            controller.btnProgress = Corner(ui, "BtnProgress", 1, -80, -170);

            // The tool bar: the circles first, then Tool1 to Tool4 dragged onto the girl or the
            // hook, and Tool5, tapped.
            RectTransform first = controller.firstBar = Bar(ui, "FirstBar", -90);
            RectTransform circles = B.Ui(first, "Circle", 0, 0, 170, 1000);
            // Circles and tools share y = 600 - i * 200: i = 1 gives 400 and i = 5 gives -400, so
            // Image5 lines up with Tool5 at -400.
            for (int i = 1; i <= 5; i++) B.Image(circles, "Image" + i, 0, 600 - i * 200, 130, 130);
            string[] hovers = { "OnTool1Hover", "OnTool2Hover", "OnTool3Hover", "OnTool4Hover" };
            // targets and hovers are indexed together. Tool1 drops on the body, Tool2 on the head,
            // Tool3 on the hands and Tool4 on the hook, and each hover goes to its own handler.
            BoxCollider2D[] targets = { body, head, hands, hook };
            for (int i = 1; i <= 4; i++) B.Wire(B.DragTool(first, "Tool" + i, 0, 600 - i * 200, targets[i - 1]).onHover, game, hovers[i - 1]);
            RectTransform tool5 = B.Ui(first, "Tool5", 0, -400);
            B.Image(tool5, "DragTarget");
            // Tool5 gets a UITouchScale whose onClick goes to OnTool5Click, and it has no drop
            // target.
            B.Wire(tool5.Add<UITouchScale>().onClick, game, "OnTool5Click");

            RectTransform second = controller.secondBar = Bar(ui, "SecondBar", -120);
            // ScrollBar, Viewport and Content are nested, all 170 by 1000, with nothing placed in
            // Content.
            B.Ui(B.Ui(B.Ui(second, "ScrollBar", 0, 0, 170, 1000), "Viewport", 0, 0, 170, 1000), "Content", 0, 0, 170, 1000);
            // m_SecondDecoIcons holds a single entry, the SelectIcons panel, which is built on the
            // canvas itself rather than inside SecondBar.
            controller.m_SecondDecoIcons = new[] { SelectIcons(ui, game) };

            // The plate with the sticker for the bag, below the screen until the bag hangs.
            RectTransform plate = (RectTransform)B.Image(ui, "Plate", 0, -200, 500, 200).transform;
            // B.Anchor is given (0.5, 0), the bottom centre, and y -200 is measured from there.
            B.Anchor(plate, 0.5f, 0);
            B.Wire(B.DragTool(plate, "Sticker", 0, 0, bagFront).onHover, game, "OnShaBaoDecoHover");
            controller.m_Plate = plate;

            // The punching game: the bag to tap over the bag slot, and the count of punches.
            BoxingGame boxing = B.Ui(ui, "BoxingGame", 0, 0, 768, 1136).Add<BoxingGame>();
            game.m_BoxingGame = boxing;
            boxing.m_GameController = game;
            // The Bag button sends taps to BoxingGame.OnBagClick, and its size is then set to 200
            // by 300.
            boxing.m_Bag = (RectTransform)B.Button(boxing.transform, "Bag", 260, 50, boxing, "OnBagClick", null, Art + "bag.png").transform;
            boxing.m_Bag.sizeDelta = new Vector2(200, 300);
            boxing.m_Count = B.Ui(boxing.transform, "Count", 0, 420, 300, 80).Add<Text>();
            boxing.Hide();

            // Three buttons start invisible through Hidden. BtnLevelComplete calls ShowEndStory on
            // the page; the two skip buttons share the spot (300, -480) and go to the game's and
            // the story's OnClickSkip.
            controller.btnLevelComplete = Hidden(B.Button(ui, "BtnLevelComplete", 0, -300, page, "ShowEndStory"));
            controller.btnSkip = Hidden(B.Button(ui, "BtnSkip", 300, -480, game, "OnClickSkip"));
            story.m_BtnSkip = Hidden(B.Button(ui, "BtnStorySkip", 300, -480, story, "OnClickSkip"));

            // The "next app" card at the very end (Bg, Text, then Text2).
            RectTransform next = page.m_NextStory = B.Stretch(B.Ui(ui, "NextStory"));
            // The Bg is white at alpha 0, so as built it draws nothing.
            B.Stretch(B.Image(next, "Bg")).color = new Color(1, 1, 1, 0);
            B.Ui(next, "Text", 0, 0, 600, 300).Add<Text>();
            // Text2 starts hidden while Text does not, and the whole card is then hidden.
            B.Ui(next, "Text2", 0, 0, 600, 300).Add<Text>().Hide();
            next.Hide();

            Image white = controller.m_WhiteMask = B.Stretch(B.Image(ui, "WhiteMask"));
            // The mask covers the whole canvas, so it is kept out of raycasts to let taps through
            // it when it shows.
            white.raycastTarget = false;
            white.Hide();
        }

        /// <summary>
        /// The bar of tool 1: a tab of desk ornaments and a tab of outfits, each with its own close
        /// button; the last icon of each tab is sold with the full game.
        /// </summary>
        static RectTransform SelectIcons(Transform ui, BoxingGameController game)
        {
            RectTransform select = B.Ui(ui, "SelectIcons", 0, 0, 170, 1000);
            // EngineHost.Group puts both tabs in this ToggleGroup, so turning one on turns the
            // other off.
            ToggleGroup group = select.Add<ToggleGroup>();
            Toggle[] tabs = { B.Image(select, "TabDeco", -40, 450, 80, 80).Add<Toggle>(), B.Image(select, "TabCloth", 40, 450, 80, 80).Add<Toggle>() };
            string[] names = { "Deco", "Cloth" }, closes = { "CloseSelectDeco", "CloseSelectCloth" };
            for (int t = 0; t < 2; t++)
            {
                EngineHost.Group(tabs[t], group);
                RectTransform panel = B.Ui(select, names[t], 0, -40, 170, 900);
                // Each tab's value drives its panel's SetActive, so a tab turned off hides its
                // panel.
                B.Wire(tabs[t].onValueChanged, panel.gameObject, "SetActive");
                for (int i = 1; i <= 3; i++)
                {
                    // Icons sit at y 300, 100 and -100. Deco art is deco1 to deco3, and outfit art
                    // is y1 to y3.
                    Image icon = B.Image(panel, "Icon" + i, 0, 500 - i * 200, 120, 120, Art + (t == 0 ? "deco" : "y") + i + ".png");
                    ToolIconButton button = icon.Add<ToolIconButton>();
                    // Deco icons pass their own Image to ChangeDeco; outfit icons pass their
                    // number, 1 to 3, to ChangeCloth.
                    if (t == 0) B.Wire(button.onClick, game, "ChangeDeco", icon);
                    else B.Wire(button.onClick, game, "ChangeCloth", i);
                    if (i == 3)
                    {
                        button.m_IsLocked = true;
                        // The lock image sits at (30, -30) on the icon and is handed to the button
                        // as m_Lock.
                        button.m_Lock = B.Image(icon.transform, "Lock", 30, -30, 50, 50).gameObject;
                    }
                }
                B.Button(panel, "BtnClose", 0, -380, game, closes[t]);
                // Each panel starts hidden until its tab turns on.
                panel.Hide();
            }
            return select;
        }

        /// <summary>Leftovers of the school and cake levels that nothing uses: an ice cream and a cake with a glowing drop spot.</summary>
        static void Leftovers(Transform page, BoxingStoryController story)
        {
            Transform leftovers = B.Go(page, "Leftovers");
            IceCream ice = B.Go(leftovers, "IceCream").Add<IceCream>();
            ice.m_Cream = B.Sprite(ice.transform, "Cream").transform;
            ice.m_Shell = B.Sprite(ice.transform, "Shell").transform;
            ice.m_Chocolate = B.Sprite(ice.transform, "Chocolate").transform;
            ice.m_Syrup = B.Sprite(ice.transform, "Syrup").transform;
            // story.m_IceCreamList holds only this ice cream.
            story.m_IceCreamList = new[] { ice.transform };
            Cake cake = B.Go(leftovers, "Cake").Add<Cake>();
            // m_CakeList is a four-slot array whose entries are not filled here.
            cake.m_CakeList = new Cake.CakeInfo[4];
            // Card starts hidden, with the PlayerPaint sprite under its Bg node.
            B.Sprite(B.Go(B.Go(cake.transform, "Card").Hide(), "Bg"), "PlayerPaint");
            CakeColliderTip tip = B.Target(cake.transform, "FruitTip", 0, 0).Add<CakeColliderTip>();
            // FlashLight is white at alpha 0.
            B.Sprite(tip.transform, "FlashLight").color = new Color(1, 1, 1, 0);
        }

        /// <summary>
        /// A five-piece picture puzzle: each part flies to the target of its name; with topParts
        /// the finished picture's piece of that name shows as it lands.
        /// </summary>
        static GameObject Puzzle<T>(string name, bool topParts) where T : BasePopUp
        {
            T popup = B.Popup<T>(name);
            Transform c = popup.container;
            Image board = B.Image(c, "Board", 0, 100, 600, 600);
            RectTransform targets = B.Ui(c, "Targets", 0, 100, 600, 600);
            RectTransform parts = B.Ui(c, "Parts", 0, -320, 600, 200);
            // TopParts exists only when topParts is set, and it lies exactly over Targets with the
            // same position and size.
            RectTransform top = topParts ? B.Ui(c, "TopParts", 0, 100, 600, 600) : null;
            var chips = new Chip[5];
            for (int i = 0; i < 5; i++)
            {
                string part = "Part" + (i + 1);
                // Targets zigzag across the board: i = 0 gives (-200, -80), i = 1 (-100, 80), i =
                // 2 (0, -80), i = 3 (100, 80) and i = 4 (200, -80).
                Vector2 at = new Vector2(-200 + i * 100, i % 2 * 160 - 80);
                BoxCollider2D target = B.UiTarget(targets, part, at.x, at.y);
                // Pieces start in a row below the board at x -240, -120, 0, 120 and 240.
                Image piece = B.Image(parts, part, -240 + i * 120, 0);
                UGUIDrag drag = piece.Add<UGUIDrag>();
                // Each piece drags itself and watches a single collider, the target of its own
                // name, and its hovers go to the popup's OnPartHover.
                drag.dragTarget = piece.transform;
                CollisionTriggerTool tool = piece.Add<CollisionTriggerTool>();
                tool.drager = drag;
                tool.colliders = new Collider2D[] { target };
                B.Wire(tool.onHover, popup, "OnPartHover");
                // Both puzzles use image names under Level_School/ClearClosetPopup; m_Chilp is the
                // piece's Image.
                chips[i] = new Chip { m_Chilp = piece, m_ImageName = "Level_School/ClearClosetPopup/" + part + ".png" };
                // The top piece sits exactly over its target and starts hidden.
                if (topParts) B.Image(top, part, at.x, at.y).Hide();
            }
            // The preload names are the five part images followed by the board background.
            popup.m_PreloadImageList = chips.Select(x => x.m_ImageName).Append("Level_School/ClearClosetPopup/bg.png").ToArray();
            // The casts pass Targets and Parts as Transform rather than RectTransform. The hand
            // hint starts at (-240, -320), over Part1, since Parts sits at y -320 and Part1 at x
            // -240.
            popup.With("m_TargetPoints", (Transform)targets).With("m_Parts", (Transform)parts).With("m_Chilps", chips)
                .With("m_Bg", board).With("handTip", Hand(c, -240, -320));
            if (topParts) popup.With("m_TopPartsRoot", (Transform)top);
            B.Button(c, "BtnClose", 260, 400, popup, "ClosePopup");
            return popup.gameObject;
        }

        /// <summary>
        /// Three hair steps, each a tool dragged from where the hand hint starts to where it ends,
        /// then the finished look. Every page that opens it has the particle it plays.
        /// </summary>
        static GameObject MakeHair()
        {
            MakeHairPopup popup = B.Popup<MakeHairPopup>("MakeHairPopup");
            string[] tools = { "Comb", "Dryer", "Clip" };
            // from[i] and to[i] belong to tools[i]: the Comb goes from (149, 294) to (-10, -125),
            // and the Dryer and Clip follow the same pattern.
            Vector2[] from = { new Vector2(149, 294), new Vector2(17, -79), new Vector2(-160, -43) };
            Vector2[] to = { new Vector2(-10, -125), new Vector2(-12, 69), new Vector2(5, -70) };
            popup.m_StepList = new RectTransform[4];
            popup.m_ImageList = new ImageInfo[4];
            // There are four steps but only three tools: steps 0 to 2 each get a tool and a
            // target, and step 3 holds only the hair image.
            for (int i = 0; i < 4; i++)
            {
                RectTransform step = popup.m_StepList[i] = B.Ui(popup.container, "Step" + i, 0, 0, 640, 900);
                // The step hair images are named hair0 to hair3 under JALTARIO/MakeHairPopup.
                popup.m_ImageList[i] = new ImageInfo { m_Image = B.Image(step, "Hair", 0, 0, 400, 500), ImageName = "JALTARIO/MakeHairPopup/hair" + i + ".png" };
                if (i < 3) B.Wire(B.DragTool(step, tools[i], from[i].x, from[i].y, B.UiTarget(step, "Target", to[i].x, to[i].y)).onHover, popup, "OnStepHover");
                // Only Step0 starts visible.
                if (i > 0) step.Hide();
            }
            // All four hair images are preloaded, in step order.
            popup.m_PreloadImageList = popup.m_ImageList.Select(x => x.ImageName).ToArray();
            // The hand hint starts hidden at the container's centre.
            popup.handTip = Hand(popup.container, 0, 0);
            return popup.gameObject;
        }

        /// <summary>Five school things dragged from the desk into their places on the timetable.</summary>
        static GameObject Timetable()
        {
            TimetablePopup popup = B.Popup<TimetablePopup>("TimetablePopup");
            Transform c = popup.container;
            B.Image(c, "Board", 0, 150, 560, 400);
            popup.m_DragStartSlot = new List<RectTransform>();
            popup.m_DragEndSlot = new List<RectTransform>();
            popup.m_DragItemList = new List<RectTransform>();
            popup.m_FlashTips = new Transform[5];
            popup.m_ImageList = new ImageInfo[5];
            for (int i = 0; i < 5; i++)
            {
                // Slots run along y 150 from x -200 to 200, 100 apart, each 90 by 90 and each a
                // drop target.
                BoxCollider2D slot = B.UiTarget(c, "Slot" + (i + 1), -200 + i * 100, 150, 90, 90);
                // Each slot's Flash is white at alpha 0 and ignores raycasts, so it neither shows
                // nor catches taps.
                Image flash = B.Image(slot.transform, "Flash", 0, 0, 90, 90);
                flash.color = new Color(1, 1, 1, 0);
                flash.raycastTarget = false;
                popup.m_FlashTips[i] = flash.transform;
                popup.m_DragEndSlot.Add((RectTransform)slot.transform);
                // Start points lie along y -250 from x -240 to 240, 120 apart.
                RectTransform start = B.Ui(c, "Start" + (i + 1), -240 + i * 120, -250);
                popup.m_DragStartSlot.Add(start);
                // Each item starts at its start point's anchored position and drops on the slot
                // with the same number.
                CollisionTriggerTool item = B.DragTool(c, "Item" + (i + 1), start.anchoredPosition.x, start.anchoredPosition.y, slot);
                B.Wire(item.onHover, popup, "OnItemHover");
                // All the lists are filled in one loop, so index i ties together a Slot, its
                // Flash, its Start, its Item and its image.
                popup.m_DragItemList.Add((RectTransform)item.transform);
                // The image recorded is the one on the item's drag target, named item1 to item5.
                popup.m_ImageList[i] = new ImageInfo { m_Image = item.drager.dragTarget.GetComponent<Image>(), m_ImageName = "Level_School/TimetablePopup/item" + (i + 1) + ".png" };
            }
            popup.m_PreloadImageList = popup.m_ImageList.Select(x => x.m_ImageName).ToArray();
            Text progress = B.Ui(c, "Progress", 0, 400, 200, 60).Add<Text>();
            // The progress label starts at 0 out of TimetablePopup.CHIP_COUNT.
            progress.text = "0 / " + TimetablePopup.CHIP_COUNT;
            popup.m_Progress = progress.transform;
            B.Button(c, "BtnClose", 260, 400, popup, "ClosePopup");
            return popup.gameObject;
        }

        static ParticleSystem Particle(Transform parent, string name) => B.Go(parent, name).Add<ParticleSystem>();

        static UnityArmatureComponent Armature(Transform parent, string name)
        {
            UnityArmatureComponent armature = B.Go(parent, name).Add<UnityArmatureComponent>();
            armature.transform.localScale = Vector3.zero;
            return armature;
        }

        /// <summary>A piece of clothing on the girl, with the sparkle that plays when it changes.</summary>
        static SpriteRenderer Cloth(Transform girl, string name, float y)
        {
            SpriteRenderer cloth = B.Sprite(girl, name, 0, y);
            Particle(cloth.transform, "Sparkle");
            return cloth;
        }

        /// <summary>A bar at the left edge, at x when hidden.</summary>
        static RectTransform Bar(Transform ui, string name, float x)
        {
            // B.Anchor is given (0, 0.5), the left edge halfway up.
            return B.Anchor(B.Ui(ui, name, x, 0, 170, 1000), 0, 0.5f);
        }

        /// <summary>A top button at the left (0) or right (1) corner.</summary>
        static RectTransform Corner(Transform ui, string name, float side, float x, float y)
        {
            // The anchor is (side, 1): top-left for 0 and top-right for 1.
            return B.Anchor(B.Image(ui, name, x, y), side, 1);
        }

        /// <summary>A button at scale 0 that takes no taps until shown.</summary>
        static RectTransform Hidden(Button button)
        {
            button.GetComponent<Image>().raycastTarget = false;
            button.transform.localScale = Vector3.zero;
            return (RectTransform)button.transform;
        }

        /// <summary>The hand of a hint, hidden; taps go through it.</summary>
        static RectTransform Hand(Transform parent, float x, float y)
        {
            Image hand = B.Image(parent, "HandTip", x, y, 80, 80, "JALTARIO/UI/hand.png");
            hand.raycastTarget = false;
            return (RectTransform)hand.Hide().transform;
        }
    }
}
