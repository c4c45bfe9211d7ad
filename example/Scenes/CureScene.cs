/*
 * Builds the Cure level entirely in code and registers its builders with EngineHost: the scene
 * under the first name in UnlockManager.LEVEL_NAME_LIST, and each popup or path under the prefab
 * name it is loaded by. Each builder creates GameObjects, adds the level's components and fills
 * their public fields directly. It then wires tool and button events to handler methods named by
 * string, so those strings must match methods on the target. Build puts together the page manager,
 * the zoomable view with the girl and her drop targets, a story that starts inactive, and a canvas
 * with two tool bars and a side bar. The helpers share the Art prefix that every level asset path
 * starts from.
 */
using JALTARIO;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Day 1, the Cure level: the opening story with the two cups, the girl hurt on her way to
    /// work, the tool bar (wipe, tweezers and bandaids, comb, shoe, wires, and the hidden tool 6),
    /// and the level's popups. The popups serve any level that opens them.
    /// </summary>
    public static class CureScene
    {
        /// <summary>
        /// Joined in front of relative names, as in Art + "bg.jpg"; it ends with a slash, so
        /// callers add none.
        /// </summary>
        const string Art = "JALTARIO/Level_Cure/";

        /// <summary>
        /// Must run before the engine asks for this scene or any of these prefab names. Each method
        /// is handed over uncalled, so nothing is built here.
        /// </summary>
        public static void Register()
        {
            // The scene's key is whichever name stands first in LEVEL_NAME_LIST, so reordering
            // that list changes which level this builder answers for.
            EngineHost.RegisterScene(UnlockManager.LEVEL_NAME_LIST[0], Build);
            EngineHost.RegisterPrefab("CombHairPopup", CombHair);
            EngineHost.RegisterPrefab("RepairShoesPopup", RepairShoes);
            EngineHost.RegisterPrefab("ConnectLinePopup", ConnectLine);
            EngineHost.RegisterPrefab("ActionGamePopup", ActionGame);
            EngineHost.RegisterPrefab("StarGamePopup", StarGame);
            // Registered beside the StarGamePopup builder, but it returns a bare chain of path
            // points rather than a popup.
            EngineHost.RegisterPrefab("StarPath", StarPathPoints);
            // The "_CupCake" suffix keeps this key apart from the plain "Puzzle4Popup" key that
            // the notebook level registers, though both build the same Puzzle4Popup component.
            EngineHost.RegisterPrefab("Puzzle4Popup_CupCake", CupCake);
        }

        /// <summary>
        /// Order matters where a value is reused. The view's renderer list must exist before its
        /// image names are copied into the page's preload list, and the six drop colliders must
        /// exist before the tool bar loop reads them.
        /// </summary>
        static void Build()
        {
            Example.Build.Camera();
            CurePageManager page = new GameObject("CurePage").AddComponent<CurePageManager>();
            // An empty array rather than null, so anything walking the list sees zero entries.
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            // Four page-level effects, each a new child GameObject carrying a default
            // ParticleSystem.
            page.levelfinishParticle = Particle(page.transform, "LevelFinishParticle");
            page.quanpingParticle = Particle(page.transform, "QuanpingParticle");
            page.quanpingsmallParticle = Particle(page.transform, "QuanpingSmallParticle");
            page.togetherParticle = Particle(page.transform, "TogetherParticle");

            // The scene, behind the story until the game starts.
            CureViewController view = Example.Build.Go(page.transform, "View").Add<CureViewController>();
            page.viewController = view;
            // The chained assignment makes c and view.m_Container the same Transform; everything
            // built under it moves and zooms with the scene.
            Transform c = view.m_Container = Example.Build.Go(view.transform, "Container");
            SpriteRenderer bg = Example.Build.Sprite(c, "Bg");
            // The girl walks in to the middle when the game starts.
            Transform role = Example.Build.Go(c, "Role", -3, 0);
            view.m_MainRoleAnimator = role.Add<Animator>();
            SpriteRenderer body = Example.Build.Sprite(role, "Body");
            // Both hair sprites sit in Role/slots/hair0: "hair" (combed) starts hidden and "hair0"
            // (messy) starts shown.
            Transform hairSlot = Example.Build.Go(Example.Build.Go(role, "slots"), "hair0");
            SpriteRenderer combed = Example.Build.Sprite(hairSlot, "hair").Hide();
            SpriteRenderer messy = Example.Build.Sprite(hairSlot, "hair0");
            // Drop colliders on the girl, each given a local position, then a width and height.
            // The tool table below uses hair for tool 3, shoes for tool 4 and mouth for tool 6.
            BoxCollider2D hair = Example.Build.Target(role, "HairTarget", 0, 2.2f, 1.6f, 1);
            BoxCollider2D mouth = Example.Build.Target(role, "Mouth", 0, 1.2f, 0.6f, 0.4f);
            BoxCollider2D shoes = Example.Build.Target(role, "Shoes", 0.4f, -4.6f, 1.2f, 0.6f);
            // Knee returns the spot's Transform for the view's bandaid field and hands its
            // collider out, so the two knees together form tool 2's target list.
            view.m_Bandaid1 = Knee(role, "Knee_1", 0.2f, -3.2f, out BoxCollider2D knee1);
            view.m_Bandaid2 = Knee(role, "Knee_2", 0.75f, -2.85f, out BoxCollider2D knee2);
            // The mud to wipe: its collider takes the wipe, its tip the tap that ends it.
            SpriteRenderer dirt = Example.Build.Sprite(c, "Dirt", 1.3f, -2.3f);
            // Made with no size, at the mud's own centre; it is tool 1's only target.
            BoxCollider2D dirtTarget = Example.Build.Target(dirt.transform, "Collider", 0, 0);
            SpriteRenderer touchTips = Example.Build.Sprite(dirt.transform, "TouchTips", 0, 0, Art + "touch.png");
            // The tip gets its own BoxCollider2D before SpriteTouch is added, so the tap has
            // something to hit. It is then hidden, and the OnTool1Step2Click wiring stays in
            // place.
            touchTips.Add<BoxCollider2D>();
            Example.Build.Wire(touchTips.Add<SpriteTouch>().onDown, view, "OnTool1Step2Click");
            touchTips.Hide();
            BoxCollider2D lamp = Example.Build.Target(c, "Lamp", -2.2f, 2.5f);
            // Each entry pairs a renderer with its image path. The page's preload list is made
            // from these same entries, so a renderer added here also has its image preloaded.
            view.m_SpriteRendererList = new[]
            {
                Info(bg, Art + "bg.jpg"), Info(body, Art + "role.png"), Info(combed, Art + "hair.png"),
                Info(messy, Art + "hair0.png"), Info(dirt, Art + "dirt.png"),
            };
            page.m_PreloadImageList = System.Array.ConvertAll(view.m_SpriteRendererList, i => i.ImageName);

            // The opening story, in front of the scene; the girls ask for the two cups.
            CureStoryController story = Example.Build.Go(page.transform, "Story").Add<CureStoryController>();
            // Pushed to z -1 while the view stays at z 0, which separates the two layers in depth.
            story.transform.localPosition = new Vector3(0, 0, -1);
            page.storyController = story;
            Transform cartoon = Example.Build.Go(story.transform, "Cartoon");
            story.m_StoryAnimator = cartoon.Add<Animator>();
            cartoon.Add<AnimatorEventTool>();
            Example.Build.Sprite(cartoon, "Bg", 0, 0, Art + "Story/bg.jpg");
            BoxCollider2D vanessa = Girl(cartoon, "Vanessa", -1.8f);
            BoxCollider2D kimberty = Girl(cartoon, "Kimberty", 1.8f);
            // One tip object, built hidden, is shared by both cups as their dragging tip.
            GameObject cupTips = Example.Build.Sprite(cartoon, "DragCupTips", 0, -2.5f).Hide().gameObject;
            story.m_Cups = Example.Build.Go(story.transform, "Cups");
            // Each cup's only drop target is one girl's box: Cup1 at x -0.8 goes to the girl at
            // -1.8, and Cup2 at 0.8 to the girl at 1.8.
            Cup(story.m_Cups, "Cup1", -0.8f, vanessa, cupTips, view);
            Cup(story.m_Cups, "Cup2", 0.8f, kimberty, cupTips, view);
            // Built complete and then deactivated; the page keeps it as storyController.
            story.gameObject.SetActive(false);

            RectTransform ui = Example.Build.Canvas();
            // Parented to the page after it is created, so it is destroyed along with the page.
            ui.SetParent(page.transform);
            CureUIController controller = ui.Add<CureUIController>();
            page.uiController = controller;
            // TopButton places each one at y 100 from its anchor. Home and more games sit at the
            // top left (anchor 0,1) at x 80 and 200; the store sits at the top right (1,1) at x
            // -80.
            controller.btnHome = TopButton(ui, "BtnHome", new Vector2(0, 1), 80);
            controller.btnMoregame = TopButton(ui, "BtnMoregame", new Vector2(0, 1), 200);
            controller.btnStore = TopButton(ui, "BtnStore", new Vector2(1, 1), -80);

            // The first bar, off screen at x -90 until ShowUI: child 0 the rings, then tools 1 to 6.
            RectTransform bar = controller.firstBar = Example.Build.Anchor(Example.Build.Ui(ui, "FirstBar", -90, 0, 150, 980), 0, 0.5f);
            RectTransform rings = Example.Build.Ui(bar, "Circle", 0, 0, 150, 980);
            // targets[i] is the drop list of tool i+1: the mud, both knees, the hair, the shoes,
            // the lamp, the mouth. Its order must match names.
            Collider2D[][] targets = { new[] { dirtTarget }, new[] { knee1, knee2 }, new[] { hair }, new[] { shoes }, new[] { lamp }, new[] { mouth } };
            string[] names = { "Tool1", "Tool2", "Tool3", "Tool4", "Tool5", "Tool6" };
            for (int i = 0; i < 6; i++)
            {
                // Tools stand 140 apart from y 400 down: tool 1 at 400, tool 3 at 120, tool 6 at
                // -300. The 130-pixel rings leave a 10-pixel gap.
                float y = 400 - 140 * i;
                // The rings take no raycasts, so a press over a ring reaches the tool at the same
                // spot.
                Example.Build.Image(rings, "Image" + (i + 1), 0, y, 130, 130, Art + "UI/circle.png").raycastTarget = false;
                CollisionTriggerTool tool = Example.Build.DragTool(bar, names[i], 0, y, targets[i]);
                // The dragged picture runs from "UI/tool1.png" to "UI/tool6.png" and is set on the
                // drag target's Image.
                tool.drager.dragTarget.GetComponent<Image>().sprite = Example.Build.Art(Art + "UI/tool" + (i + 1) + ".png");
                if (i < 3)
                {
                    // Tools 1 to 3 zoom the scene in while they are dragged.
                    Example.Build.Wire(tool.onStartDrag, view, "On" + names[i] + "StartDrag");
                }
                // Every tool, including the hidden sixth, reports hovering to "OnTool" + n +
                // "Hover" on the view.
                Example.Build.Wire(tool.onHover, view, "On" + names[i] + "Hover");
            }
            // The path relies on the dragged child being named "DragTarget"; only tool 1's picture
            // carries a particle.
            Particle(bar.Find("Tool1/DragTarget"), "Particle");
            // Tool 6 is built and wired like the others but starts inactive.
            bar.Find("Tool6").gameObject.SetActive(false);

            // The second bar holds one deco bar at a time: the bandaid colours, two of them paid.
            RectTransform second = controller.secondBar = Example.Build.Anchor(Example.Build.Ui(ui, "SecondBar", -120, 0, 150, 820), 0, 0.5f);
            // The ScrollBar, Viewport and Content chain is built empty, 40 above the bar's centre,
            // each 150 by 720.
            Example.Build.Ui(Example.Build.Ui(Example.Build.Ui(second, "ScrollBar", 0, 40, 150, 720), "Viewport", 0, 0, 150, 720), "Content", 0, 0, 150, 720);
            // The close button calls HideSecondBar on the controller with true.
            Example.Build.Button(second, "BtnClose", 0, -370, controller, "HideSecondBar", true);
            // Parked at (2000, 2000) directly under the canvas, well outside the visible area. It
            // is listed as the controller's only second deco bar.
            RectTransform bandaids = Example.Build.Ui(ui, "BandaidBar", 2000, 2000, 140, 700);
            ToggleGroup group = bandaids.Add<ToggleGroup>();
            for (int i = 1; i <= 5; i++)
            {
                // Icons stand 130 apart from y 250: bandaid 1 at 250, bandaid 5 at -270.
                Image icon = Example.Build.Image(bandaids, "Bandaid" + i, 0, 380 - 130 * i, 110, 110, Art + "bandaid/icon" + i + ".png");
                // All five toggles join one group, and only the first is passed true.
                EngineHost.Group(icon.Add<Toggle>(), group, i == 1);
                ToolIconButton button = icon.Add<ToolIconButton>();
                // ChangeBandaid receives the bandaid's number, 1 to 5.
                Example.Build.Wire(button.onClick, view, "ChangeBandaid", i);
                // Bandaids 4 and 5 are the locked ones. Each gets a lock picture at its lower
                // right that takes no raycasts, so a press still reaches the button beneath.
                if (i > 3)
                {
                    button.m_IsLocked = true;
                    Image lockIcon = Example.Build.Image(icon.transform, "Lock", 30, -30, 50, 50, "JALTARIO/UI/lock.png");
                    lockIcon.raycastTarget = false;
                    button.m_Lock = lockIcon.gameObject;
                }
            }
            controller.m_SecondDecoIcons = new[] { bandaids };

            // The level's other games and its check-list, at the right edge.
            RectTransform side = Example.Build.Ui(ui, "SideBar", -80, 0, 140, 600);
            // Anchored at the right middle with x -80, so the bar hangs in from the right edge.
            Example.Build.Anchor(side, 1, 0.5f);
            // Four buttons stand 140 apart from y 210 to -210, and each passes its own Transform.
            // Three call the UI controller; the star button calls LoadStarPath on the view.
            SelfButton(side, "BtnChecklist", 210, controller, "ShowChecklistPopup");
            SelfButton(side, "BtnScarf", 70, controller, "ShowActionGamePopup");
            SelfButton(side, "BtnStar", -70, view, "LoadStarPath");
            SelfButton(side, "BtnCupCake", -210, controller, "ShowCupCakePopup");

            // The hand tip and the white mask both start hidden; the mask is stretched over the
            // whole canvas.
            controller.m_Tips = (RectTransform)Example.Build.Image(ui, "Tips", 0, 0, 100, 100, "JALTARIO/UI/hand.png").Hide().transform;
            controller.m_WhiteMask = Example.Build.Stretch(Example.Build.Image(ui, "WhiteMask")).Hide();
        }

        static ParticleSystem Particle(Transform parent, string name) => Example.Build.Go(parent, name).Add<ParticleSystem>();

        /// <summary>
        /// Pairs a renderer with the asset path that fills it.
        /// </summary>
        static SpriteRendererInfo Info(SpriteRenderer sr, string image) => new SpriteRendererInfo { m_SpriteRenderer = sr, ImageName = image };

        /// <summary>A bandaid spot "Knee_n": the tweezers' collider and the "Bandaid" picture.</summary>
        static Transform Knee(Transform role, string name, float x, float y, out BoxCollider2D target)
        {
            Transform knee = Example.Build.Go(role, name, x, y);
            // The tweezers' collider is 0.5 by 0.5 at the knee's own centre. The bandaid picture
            // starts as "bandaid/0.png" and carries its own particle child.
            target = Example.Build.Target(knee, "Collider", 0, 0, 0.5f, 0.5f);
            SpriteRenderer bandaid = Example.Build.Sprite(knee, "Bandaid", 0, 0, Art + "bandaid/0.png");
            Particle(bandaid.transform, "Particle");
            return knee;
        }

        /// <summary>
        /// Each girl stands at y 0.5 with a Spine SkeletonAnimation and a 1.6 by 3 box, sized
        /// through EngineHost.ColliderSize. The box is returned for a cup to target.
        /// </summary>
        static BoxCollider2D Girl(Transform cartoon, string name, float x)
        {
            Transform girl = Example.Build.Go(cartoon, name, x, 0.5f);
            girl.Add<SkeletonAnimation>();
            BoxCollider2D box = girl.Add<BoxCollider2D>();
            EngineHost.ColliderSize(box, new Vector2(1.6f, 3));
            return box;
        }

        static void Cup(Transform parent, string name, float x, Collider2D girl, GameObject tips, CureViewController view)
        {
            // A story cup is a sprite at y -4 with its own collider, dragged through SpriteDrag
            // and dropped only on one girl. Its start-drag and hover go to the view, not to the
            // story controller.
            SpriteRenderer cup = Example.Build.Sprite(parent, name, x, -4, Art + "Story/cup.png");
            cup.Add<BoxCollider2D>();
            SpriteCollisionTriggerTool tool = cup.Add<SpriteCollisionTriggerTool>();
            tool.m_drag = cup.Add<SpriteDrag>();
            tool.cols = new[] { girl };
            tool.m_DraggingTips = new[] { tips };
            Example.Build.Wire(tool.onStartDrag, view, "OnCupStartDrag");
            Example.Build.Wire(tool.onHover, view, "OnCupHover");
        }

        /// <summary>A button anchored at the top, waiting above the screen for ShowTopButton.</summary>
        static RectTransform TopButton(RectTransform ui, string name, Vector2 anchor, float x)
        {
            // Every top button sits at y 100 from its top anchor; only x and the anchor differ.
            return Example.Build.Anchor(Example.Build.Image(ui, name, x, 100), anchor.x, anchor.y);
        }

        /// <summary>A button whose click passes itself, as the Show methods take the button they open from.</summary>
        static RectTransform SelfButton(Transform parent, string name, float y, Object target, string method)
        {
            // The picture path is the button's own name, such as "UI/BtnStar.png", at 120 by 120.
            Image image = Example.Build.Image(parent, name, 0, y, 120, 120, Art + "UI/" + name + ".png");
            Example.Build.Wire(image.Add<Button>().onClick, target, method, image.transform);
            return (RectTransform)image.transform;
        }

        /// <summary>
        /// Pairs a UI image with the asset path that fills it.
        /// </summary>
        static ImageInfo Picture(Image image, string name) => new ImageInfo { m_Image = image, ImageName = name };

        /// <summary>The popup's pictures, preloaded into its own table under the names its list reads.</summary>
        static void Pictures(BasePopUp popup, params ImageInfo[] list)
        {
            // Only ImageName is read here. The callers in this class pass the same array they
            // assigned to m_ImageList.
            popup.m_PreloadImageList = System.Array.ConvertAll(list, i => i.ImageName);
        }

        static Text Label(Transform parent, string name, float x, float y)
        {
            // A 300 by 60 text label that takes no raycasts.
            Text text = Example.Build.Ui(parent, name, x, y, 300, 60).Add<Text>();
            text.raycastTarget = false;
            return text;
        }

        // ---------------------------------------------------------------- popups

        static GameObject CombHair()
        {
            // Build.Popup supplies the popup and its container, and every piece below is placed
            // inside that container.
            CombHairPopup popup = Example.Build.Popup<CombHairPopup>("CombHairPopup");
            Transform c = popup.container;
            Image bg = Example.Build.Image(c, "Bg", 0, 0, 640, 900);
            popup.m_Hair = Example.Build.Image(c, "Hair", 0, 40, 360, 440);
            // The comb lies at the edge of the hair, so any stroke from it combs.
            CollisionTriggerTool comb = Example.Build.DragTool(c, "Comb", 140, 220, popup.m_Hair.Add<BoxCollider2D>());
            Example.Build.Wire(comb.onHover, popup, "OnToolHover");
            Example.Build.Button(c, "BtnClose", 260, 400, popup, "Close");
            // The background and hair pictures; Pictures copies their names into the preload list.
            popup.m_ImageList = new[] { Picture(bg, Art + "CombHair/bg.png"), Picture(popup.m_Hair, Art + "CombHair/hair1.png") };
            Pictures(popup, popup.m_ImageList);
            return popup.gameObject;
        }

        /// <summary>
        /// A broken picture in four parts under root: "Top" whole, the slots "TopPartPoints/Partn"
        /// (the parts' colliders), where the parts fly apart to "BottomPart/Partn", and the parts
        /// "Parts/Partn" that are dragged back, their hover wired to the popup's OnPartHover.
        /// </summary>
        static void Pieces(Transform root, BasePopUp popup)
        {
            Example.Build.Image(root, "Top", 0, 120, 400, 300);
            Transform slots = Example.Build.Ui(root, "TopPartPoints", 0, 0, 640, 900);
            Transform scatter = Example.Build.Ui(root, "BottomPart", 0, 0, 640, 900);
            Transform parts = Example.Build.Ui(root, "Parts", 0, 0, 640, 900);
            for (int k = 1; k <= 4; k++)
            {
                // Slots and parts share x = -150 + 100(k-1), giving -150, -50, 50, 150 at y 120,
                // so each part starts inside its own slot over "Top".
                float x = -150 + 100 * (k - 1);
                BoxCollider2D slot = Example.Build.Image(slots, "Part" + k, x, 120, 90, 90).Add<BoxCollider2D>();
                // Scatter points run along x -240, -80, 80, 240. The y is -260 for odd k and -230
                // for even k, and each point is turned 40k degrees (40 to 160).
                Example.Build.Ui(scatter, "Part" + k, -240 + 160 * (k - 1), -230 - 30 * (k % 2)).localEulerAngles = new Vector3(0, 0, 40 * k);
                Image part = Example.Build.Image(parts, "Part" + k, x, 120, 90, 90);
                UGUIDrag drag = part.Add<UGUIDrag>();
                // Each part drags itself.
                drag.dragTarget = part.transform;
                CollisionTriggerTool tool = part.Add<CollisionTriggerTool>();
                tool.drager = drag;
                // A part's only target is its own slot, so part 2 cannot be placed in slot 3.
                tool.colliders = new Collider2D[] { slot };
                Example.Build.Wire(tool.onHover, popup, "OnPartHover");
            }
            // Created last, so it comes after the parts in the hierarchy; it starts hidden.
            Example.Build.Image(root, "Top_Flash", 0, 120, 420, 320).Hide();
        }

        static GameObject RepairShoes()
        {
            RepairShoesPopup popup = Example.Build.Popup<RepairShoesPopup>("RepairShoesPopup");
            Transform c = popup.container;
            Image bg = Example.Build.Image(c, "Bg", 0, 0, 640, 900);
            // Pieces runs first so the loop below can find the four parts under "Parts".
            Pieces(c, popup);
            // The tip flashes while a part is dragged, until it is let go or placed.
            Image flashTips = Example.Build.Image(c, "FlashTips", 0, 120, 420, 320);
            // Fully transparent at the start and takes no raycasts.
            flashTips.color = new Color(1, 1, 1, 0);
            flashTips.raycastTarget = false;
            // Passing true includes inactive parts. Each part gets three more listeners, so a
            // hover fires both HideFlashTips and the OnPartHover wired in Pieces.
            foreach (CollisionTriggerTool part in c.Find("Parts").GetComponentsInChildren<CollisionTriggerTool>(true))
            {
                Example.Build.Wire(part.onStartDrag, popup, "ShowFlashTips");
                Example.Build.Wire(part.onEndDrag, popup, "HideFlashTips");
                Example.Build.Wire(part.onHover, popup, "HideFlashTips");
            }
            // The seam the glue runs along: Pos1 to Pos8 and the glue's picture.
            RectTransform sauce = Example.Build.Ui(c, "Sauce", 0, 120, 400, 200);
            BoxCollider2D seam = sauce.Add<BoxCollider2D>();
            for (int i = 1; i <= 8; i++)
            {
                // Pos x steps by 50 from -175 to 175. The y alternates between -30 for odd i and
                // -40 for even i, a slight zigzag along the seam.
                Example.Build.Ui(sauce, "Pos" + i, -175 + 50 * (i - 1), -40 + 10 * (i % 2));
            }
            Image glueLine = Example.Build.Image(sauce, "Image", 0, -40, 400, 60);
            glueLine.color = new Color(1, 1, 1, 0);
            glueLine.raycastTarget = false;
            // The seam (with its points and glue line) and the glue tool both start hidden. The
            // glue's only target is the seam's collider.
            sauce.Hide();
            CollisionTriggerTool glue = Example.Build.DragTool(c, "Glue", 400, -330, seam);
            Example.Build.Wire(glue.onHover, popup, "OnGlueHover");
            glue.Hide();
            popup.m_Progress = Label(c, "Progress", 0, 380);
            popup.handTip = (RectTransform)Example.Build.Image(c, "HandTip", -200, -230, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            popup.handTip.GetComponent<Image>().raycastTarget = false;
            // This popup closes through ClosePopup, not Close.
            Example.Build.Button(c, "BtnClose", 260, 400, popup, "ClosePopup");
            // These paths start from GamePageManager.S_ProjectCode instead of Art. The preload
            // list adds pictures 1 to 4 beside bg, though only bg is bound to an Image.
            string parts = GamePageManager.S_ProjectCode + "/Level_Cure/RepairShoewPopup/";
            popup.m_ImageList = new[] { Picture(bg, parts + "bg.png") };
            popup.m_PreloadImageList = new[] { parts + "bg.png", parts + "1.png", parts + "2.png", parts + "3.png", parts + "4.png" };
            return popup.gameObject;
        }

        static GameObject ConnectLine()
        {
            ConnectLinePopup popup = Example.Build.Popup<ConnectLinePopup>("ConnectLinePopup");
            Transform c = popup.container;
            Image bg = Example.Build.Image(c, "Bg", 0, 0, 640, 900);
            // Three layers are built in order: line renderers, holes, then the draggable line
            // ends.
            Transform renders = Example.Build.Ui(c, "LinesRender", 0, 0, 640, 900);
            Transform holes = Example.Build.Ui(c, "Holes", 0, 0, 640, 900);
            Transform lines = Example.Build.Ui(c, "Lines", 0, 0, 640, 900);
            // Plugs 1 to 7 on the left, 8 to 14 on the right; a wire's two ends are paired as
            // ConnectLinePopup.m_TargetIndex pairs them, and each end goes into the hole at the other.
            int[] pair = { 9, 10, 12, 8, 14, 11, 13, 4, 1, 2, 6, 3, 7, 5 };
            var hole = new BoxCollider2D[14];
            // All holes are made first because each line's target is another plug's hole.
            for (int k = 1; k <= 14; k++)
            {
                Example.Build.Go(renders, "LineRender" + k).Add<LineRenderer>().Hide();
                // Plug(k) gives both the hole's and the end's position, so each end starts on top
                // of its own hole.
                hole[k - 1] = Example.Build.UiTarget(holes, "Hole_" + k, Plug(k).x, Plug(k).y, 80, 80);
            }
            popup.m_Line = new CollisionTriggerTool[14];
            for (int k = 1; k <= 14; k++)
            {
                CollisionTriggerTool line = popup.m_Line[k - 1] = Example.Build.DragTool(lines, "Line_" + k, Plug(k).x, Plug(k).y, hole[pair[k - 1] - 1]);
                // Each end carries its own particle as dragingParticle.
                line.dragingParticle = Particle(line.transform, "Particle");
                Example.Build.Wire(line.onStartDrag, popup, "OnStartDragLine");
                Example.Build.Wire(line.onEndDrag, popup, "OnEndDragLine");
                // Start, end and hover all go to the popup.
                Example.Build.Wire(line.onHover, popup, "OnLineHove");
            }
            popup.handTip = (RectTransform)Example.Build.Image(c, "HandTip", -220, 330, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            popup.handTip.GetComponent<Image>().raycastTarget = false;
            Example.Build.Button(c, "BtnClose", 260, 400, popup, "OnCloseClick");
            popup.m_ImageList = new[] { Picture(bg, Art + "ConnectLine/bg.png") };
            Pictures(popup, popup.m_ImageList);
            return popup.gameObject;
        }

        /// <summary>
        /// Plugs 1 to 7 sit at x -220 and plugs 8 to 14 at x 220, each column stepping 110 down
        /// from y 330. Plugs 1 and 8 are at 330; plugs 7 and 14 are at -330.
        /// </summary>
        static Vector2 Plug(int k) => k <= 7 ? new Vector2(-220, 330 - 110 * (k - 1)) : new Vector2(220, 330 - 110 * (k - 8));

        static GameObject ActionGame()
        {
            ActionGamePopup popup = Example.Build.Popup<ActionGamePopup>("ActionGamePopup");
            Transform c = popup.container;
            Image bg = Example.Build.Image(c, "Bg", 0, 0, 640, 900);
            popup.m_KnitAnimator = Example.Build.Ui(c, "Knit", 0, 100, 300, 300).Add<Animator>();
            // The scarf starts at y 890, near the top of the 900-high background centred at 0.
            popup.m_Scraf = (RectTransform)Example.Build.Image(c, "Scarf", 0, 890, 200, 600).transform;
            popup.m_Pregress = Example.Build.Image(c, "Progress", 0, -400, 400, 30);
            // Both buttons call PressKnit, passing the left or the right constant.
            Example.Build.Button(c, "BtnLeft", -200, -250, popup, "PressKnit", ActionGamePopup.KNIT_DIT_LEFT);
            Example.Build.Button(c, "BtnRight", 200, -250, popup, "PressKnit", ActionGamePopup.KNIT_DIT_RIGHT);
            popup.m_LeftTip = Example.Build.Image(c, "LeftTip", -200, -150, 80, 80);
            popup.m_RightTip = Example.Build.Image(c, "RightTip", 200, -150, 80, 80);
            // The right tip starts transparent while the left one is visible.
            popup.m_RightTip.color = new Color(1, 1, 1, 0);
            // The close button's Transform is kept as m_CloseBtn.
            popup.m_CloseBtn = Example.Build.Button(c, "BtnClose", 260, 400, popup, "Close").transform;
            popup.m_ImageList = new[] { Picture(bg, "Level_Bakery/ActionGamePopup/bg.png") };
            Pictures(popup, popup.m_ImageList);
            return popup.gameObject;
        }

        static GameObject StarGame()
        {
            StarGamePopup popup = Example.Build.Popup<StarGamePopup>("StarGamePopup");
            Transform c = popup.container;
            popup.m_Bg = Example.Build.Image(c, "Bg", 0, 0, 640, 900);
            popup.m_Star = Example.Build.Image(c, "Stars", 0, 100, 500, 500);
            popup.m_StarBright = Example.Build.Image(c, "StarsBright", 0, 100, 500, 500);
            // FlashTips sits under GameRoot and starts transparent.
            Example.Build.Image(Example.Build.Ui(c, "GameRoot", 0, 0, 640, 900), "FlashTips", 0, 100, 500, 500).color = new Color(1, 1, 1, 0);
            popup.m_StarLineRoot = Example.Build.Ui(c, "StarLineRoot", 0, 0, 640, 900).Hide();
            popup.m_Title = Example.Build.Image(c, "Title", 0, 380, 400, 100).Hide().transform;
            popup.m_StarImage = Example.Build.Image(c, "StarImage", 0, 100, 500, 500).Hide().transform;
            // One chained assignment makes the title and the star picture fully transparent; both
            // also start hidden.
            popup.m_Title.GetComponent<Image>().color = popup.m_StarImage.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            popup.handTip = (RectTransform)Example.Build.Image(c, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            Example.Build.Button(c, "BtnClose", 260, 400, popup, "ClosePopup");
            // The pictures are only preloaded; no image list is bound here.
            popup.m_PreloadImageList = new[] { "Level_Party/StarGamePopup/bg.png", "Level_Party/StarGamePopup/Stars.png", "Level_Party/StarGamePopup/StarsBright.png" };
            return popup.gameObject;
        }

        /// <summary>The star the player draws, point to point: a pentagram closed on its first point.</summary>
        static GameObject StarPathPoints()
        {
            // A free root with no parent.
            Transform root = Example.Build.Go(null, "StarPath");
            StarPath path = root.Add<StarPath>();
            path.m_Points = new PathPoint[6];
            for (int i = 0; i < 6; i++)
            {
                // Angles run 90, 234, 378, 522, 666 and 810 degrees, stepping 144. That visits
                // every second corner of a regular pentagon and traces a five-pointed star; the
                // sixth angle is 90 again, so the path closes on point 0.
                double a = (90 + 144 * i) * System.Math.PI / 180;
                // Radius 2 around (0, 0.5): point 0 at (0, 2.5), point 1 at about (-1.18, -1.12),
                // point 2 at about (1.90, 1.12).
                Transform t = Example.Build.Go(root, "Point" + i, (float)(2 * System.Math.Cos(a)), (float)(0.5 + 2 * System.Math.Sin(a)));
                PathPoint point = path.m_Points[i] = t.Add<PathPoint>();
                point.m_LineRenderer = Example.Build.Go(t, "Line").Add<LineRenderer>().Hide();
                point.m_Index = i;
                // The links form a doubly linked chain: point 0 has no last point and point 5 has
                // no next point.
                if (i > 0)
                {
                    point.m_LastPathPoint = path.m_Points[i - 1];
                    path.m_Points[i - 1].m_NextPathPoint = point;
                }
            }
            return root.gameObject;
        }

        static GameObject CupCake()
        {
            Puzzle4Popup popup = Example.Build.Popup<Puzzle4Popup>("Puzzle4Popup_CupCake");
            Transform c = popup.container;
            popup.m_Bg = Example.Build.Image(c, "Bg", 0, 0, 640, 900);
            // Three cupcakes to choose from, the third paid.
            Transform styles = popup.m_StyleRoot = Example.Build.Ui(c, "SelectStyle", 0, 0, 640, 900);
            for (int i = 1; i <= 3; i++)
            {
                // Styles sit at x -200, 0 and 200, and each calls SelectStyle with its number.
                Image style = Example.Build.Image(styles, "Style" + i, -200 + 200 * (i - 1), 0, 160, 160, "Level_Bakery/Puzzle4Popup/cup" + i + "_icon.png");
                ToolIconButton button = style.Add<ToolIconButton>();
                Example.Build.Wire(button.onClick, popup, "SelectStyle", i);
                // The lock sits at the lower right and takes no raycasts.
                if (i == 3)
                {
                    button.m_IsLocked = true;
                    Image lockIcon = Example.Build.Image(style.transform, "Lock", 50, -50, 60, 60, "JALTARIO/UI/lock.png");
                    lockIcon.raycastTarget = false;
                    button.m_Lock = lockIcon.gameObject;
                }
            }
            Transform selected = Example.Build.Ui(c, "SelectedRoot", 0, 0, 640, 900);
            for (int i = 1; i <= 3; i++)
            {
                // Select1 to Select3 each hold a full Pieces layout plus their own transparent
                // FlashTips. All three start inactive, as does SelectedRoot.
                Transform root = Example.Build.Ui(selected, "Select" + i, 0, 0, 640, 900);
                Pieces(root, popup);
                Image flash = Example.Build.Image(root, "FlashTips", 0, 120, 420, 320);
                flash.color = new Color(1, 1, 1, 0);
                flash.raycastTarget = false;
                root.gameObject.SetActive(false);
            }
            selected.gameObject.SetActive(false);
            // A progress label at the top of the popup.
            popup.m_Progress = Label(c, "Progress", 0, 380);
            popup.handTip = (RectTransform)Example.Build.Image(c, "HandTip", -200, -230, 80, 80, "JALTARIO/UI/hand.png").Hide().transform;
            popup.handTip.GetComponent<Image>().raycastTarget = false;
            Example.Build.Button(c, "BtnClose", 260, 400, popup, "ClosePopup");
            popup.m_ImageList = new[] { Picture(popup.m_Bg, "Level_Bakery/Puzzle4Popup/bg.png") };
            Pictures(popup, popup.m_ImageList);
            return popup.gameObject;
        }
    }
}
