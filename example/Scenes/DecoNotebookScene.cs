/*
 * Builds the DecoNotebook level in code and registers it with EngineHost, together with four popup
 * builders. Each builder creates GameObjects, adds the level's components, sets their fields and
 * wires events to handler names given as strings. BuildScene creates the page manager, the
 * zoomable view with seven word rows and the seal, bow and clipping targets, and a canvas with
 * corner buttons, a tool bar and a seal strip. Each tool on the bar is bound to one drop collider
 * in the view. The poster and floor popups take their icon rows from Strip and their scroll area
 * from Bar.
 */
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Day 5, the notebook page: seven words to trace and decorate, the seal, the bow and the
    /// clipping, the tool bar and the seal strip; and the popups the level opens.
    /// </summary>
    public static class DecoNotebookScene
    {
        /// <summary>
        /// The prefix joined to relative names to form this level's asset paths.
        /// </summary>
        const string Art = "JALTARIO/Level_DecoNotebook/";
        /// <summary>
        /// A half-bright, opaque grey for rings and tools that are not usable yet.
        /// </summary>
        static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f, 1);

        public static void Register()
        {
            // The scene is registered under the literal name "DecoNotebook".
            EngineHost.RegisterScene("DecoNotebook", BuildScene);
            EngineHost.RegisterPrefab("CutPopup", CutPopup);
            EngineHost.RegisterPrefab("DecoratePosterPopup", PosterPopup);
            EngineHost.RegisterPrefab("FloorPaintPopup", FloorPaintPopup);
            // The plain "Puzzle4Popup" key; the Cure level registers the same component under
            // "Puzzle4Popup_CupCake".
            EngineHost.RegisterPrefab("Puzzle4Popup", PuzzlePopup);
        }

        static void BuildScene()
        {
            Build.Camera();
            DecoNotebookPageManager page = new GameObject("DecoNotebookPage").AddComponent<DecoNotebookPageManager>();
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            // The clipping picture is preloaded with the page although CutPopup shows it. The red
            // mark is listed as a texture, not an image.
            page.m_PreloadImageList = new[] { Art + "bg.jpg", Art + "notebook.png", Art + "CutPopup/clipping.png" };
            page.m_PreloadTextureList = new[] { Art + "CutPopup/redmark.png" };
            page.quanpingParticle = Particle(page.transform, "QuanpingParticle");
            page.quanpingsmallParticle = Particle(page.transform, "QuanpingSmallParticle");
            page.togetherParticle = Particle(page.transform, "TogetherParticle");
            page.levelfinishParticle = Particle(page.transform, "LevelFinishParticle");
            // Only the story controller is added, on a hidden object; no story content is built.
            page.storyController = Build.Go(page.transform, "Story").Add<DecoNotebookStoryController>().Hide();

            // The page: the container zooms; word k is "Word_k" with the pencil's path "Trace",
            // the sticker's place "Deco" and the "Sprite" that shows the sticker.
            DecoNotebookViewController view = Build.Go(page.transform, "View").Add<DecoNotebookViewController>();
            page.viewController = view;
            Transform c = view.m_Container = Build.Go(view.transform, "Container");
            // Resources.Load returns null if no clip exists at that path.
            view.m_BgMusic = Resources.Load<AudioClip>(Art + "bgm");
            view.m_SpriteRendererList = new[] { Info(Build.Sprite(c, "Bg"), Art + "bg.jpg"), Info(Build.Sprite(c, "Notebook", 0.5f, 0), Art + "notebook.png") };
            // Three parallel arrays indexed by word number minus one: the masks, the trace
            // colliders and the sticker colliders.
            view.m_WordMask = new SpriteMask2[7];
            var traces = new Collider2D[7];
            var decos = new Collider2D[7];
            for (int k = 1; k <= 7; k++)
            {
                // Rows step 0.7 down from y 1.6: word 1 at 1.6, word 7 at -2.6.
                Transform word = Build.Go(c, "Word_" + k, 0.3f, 2.3f - 0.7f * k);
                view.m_WordMask[k - 1] = Build.Sprite(word, "Word", 0, 0, Art + "word_" + k + ".png").Add<SpriteMask2>();
                // Each mask rect starts with width 0 and height 1.
                view.m_WordMask[k - 1].maskSize = new Rect(0, 0, 0, 1);
                traces[k - 1] = Build.Target(word, "Trace", 0, 0, 1.6f, 0.5f);
                // P1 to P6 lie evenly across the trace, at x -0.6 to 0.6 in steps of 0.24, inside
                // its 1.6 width.
                for (int p = 1; p <= 6; p++) Build.Go(traces[k - 1].transform, "P" + p, -0.84f + 0.24f * p, 0);
                // The sticker target and the "Sprite" share (1.25, 0.1), to the right of the word.
                decos[k - 1] = Build.Target(word, "Deco", 1.25f, 0.1f, 0.6f, 0.5f);
                Build.Sprite(word, "Sprite", 1.25f, 0.1f);
            }
            view.m_Seal = Build.Sprite(c, "Seal", -1.14f, -0.5f);
            Particle(view.m_Seal.transform, "Particle");
            view.m_DecoFlow = Build.Sprite(c, "Bow", 0.91f, 2.22f);
            view.m_NewspaperCut = Build.Go(c, "NewspaperCut", 2.2f, -4.1f);
            // The paint, colour and desk-pattern sprites all share (0, -4.6); the pattern starts
            // hidden.
            view.bgPaintSprite = Build.Sprite(c, "FloorPaint", 0, -4.6f);
            view.bgColorSprite = Build.Sprite(c, "FloorColor", 0, -4.6f);
            Particle(view.bgColorSprite.transform, "Particle");
            view.m_DeskMesh = Build.Sprite(c, "DeskMesh", 0, -4.6f).Hide();
            // The seal and bow targets sit exactly on their sprites. The clipping target is a 1.6
            // by 1.2 box at (0.8, -3.2).
            BoxCollider2D sealTarget = Build.Target(c, "SealTarget", -1.14f, -0.5f);
            BoxCollider2D bowTarget = Build.Target(c, "BowTarget", 0.91f, 2.22f);
            BoxCollider2D cutTarget = Build.Target(c, "ClippingTarget", 0.8f, -3.2f, 1.6f, 1.2f);

            RectTransform ui = Build.Canvas();
            ui.SetParent(page.transform);
            DecoNotebookUIController bar = ui.Add<DecoNotebookUIController>();
            page.uiController = bar;
            // Home, more games and store sit at y 100 from the top: home and more games at the
            // left (x 80 and 200), the store at the right (x -80). The progress button sits at the
            // top right, y -180.
            bar.btnHome = Corner(ui, "BtnHome", 0, 80, 100);
            bar.btnMoregame = Corner(ui, "BtnMoregame", 0, 200, 100);
            bar.btnStore = Corner(ui, "BtnStore", 1, -80, 100);
            bar.btnProgress = Corner(ui, "BtnProgress", 1, -80, -180);
            // Only the progress button gets a Button here; it calls ShowChecklistPopup with its
            // own Transform.
            Wire(bar.btnProgress.Add<Button>().onClick, bar, "ShowChecklistPopup", bar.btnProgress);

            // The first bar: "Circle" behind the tools, then the six items that slide in, the
            // poster button, and the tools that take a used one's place.
            RectTransform first = bar.firstBar = Side(ui, "FirstBar", -90);
            Transform circle = Build.Ui(first, "Circle");
            // Five rings at slots 1 to 5. Rings 2 to 5 start grey, matching the tools that wait.
            for (int n = 1; n <= 5; n++)
            {
                Image ring = Build.Image(circle, "Image" + n, 0, Slot(n), 120, 120, Art + "circle.png");
                ring.raycastTarget = false;
                if (n > 1) ring.color = Grey;
            }
            // Tools 1 and 2 serve the first word: the pencil traces word 1, and sticker_1 lands on
            // word 1's sticker place.
            Tool(first, 1, Slot(1), view, "pencil", traces[0]);
            Tool(first, 2, Slot(2), view, "sticker_1", decos[0]);
            Tool(first, 3, Slot(3), view, "seal", sealTarget);
            Tool(first, 4, Slot(4), view, "bow", bowTarget);
            Tool(first, 5, Slot(5), view, "scissors", cutTarget);
            // The slot 6 and slot 7 buttons pass their own Transform to the controller's Show
            // methods.
            Button puzzle = Build.Image(first, "BtnPuzzle", 0, Slot(6), 120, 120, Art + "light.png").Add<Button>();
            Wire(puzzle.onClick, bar, "ShowDecoaLightPopup", puzzle.transform);
            Button poster = Build.Image(first, "BtnPoster", 0, Slot(7), 120, 120, Art + "poster.png").Add<Button>();
            Wire(poster.onClick, bar, "ShowDecoratePosterPopup", poster.transform);
            // Pencils for words 2 to 7 become tools 6 to 11 at slot 1, and stickers for words 2 to
            // 7 become tools 12 to 17 at slot 2. All start hidden, and their numbers are what Tool
            // tests to choose the handlers.
            for (int k = 2; k <= 7; k++) Tool(first, k + 4, Slot(1), view, "pencil", traces[k - 1]).Hide();
            for (int k = 2; k <= 7; k++) Tool(first, k + 10, Slot(2), view, "sticker_" + k, decos[k - 1]).Hide();
            // What the bar shows after the seventh sticker: the view asks for it.
            Build.Image(Build.Ui(first, "Tool18", 0, Slot(2)).Hide(), "DragTarget", 0, 0, 100, 100, Art + "sticker_done.png");

            RectTransform second = bar.secondBar = Side(ui, "SecondBar", -120);
            // The Content is 600 high inside a 900-high viewport.
            Build.Ui(Build.Ui(Build.Ui(second, "ScrollBar", 0, 40, 150, 900), "Viewport", 0, 0, 150, 900), "Content", 0, 0, 150, 600);
            Build.Button(second, "BtnClose", 0, -470, bar, "HideSecondBar", true);
            // SealIcons is placed directly on the canvas, 130 wide.
            bar.m_SealIcons = Build.Ui(ui, "SealIcons", 0, 0, 130, 600);
            for (int n = 1; n <= 4; n++)
            {
                // Seal icons stand 150 apart from y 225: seal 1 at 225, seal 4 at -225. ChangeSeal
                // receives the seal's number.
                ToolIconButton seal = Build.Image(bar.m_SealIcons, "Seal" + n, 0, 375 - 150 * n, 110, 110, Art + "seal_" + n + ".png").Add<ToolIconButton>();
                Wire(seal.onClick, view, "ChangeSeal", n);
            }
            bar.m_WhiteMask = Build.Stretch(Build.Image(ui, "WhiteMask")).Hide();
        }

        /// <summary>Tool n of the bar: its drop target, and the view's handler for what n is (pencil, sticker, seal, bow, clipping).</summary>
        static CollisionTriggerTool Tool(Transform bar, int n, float y, DecoNotebookViewController view, string art, Collider2D target)
        {
            CollisionTriggerTool tool = Build.DragTool(bar, "Tool" + n, 0, y, target);
            Image picture = tool.drager.dragTarget.GetComponent<Image>();
            picture.sprite = Build.Art(Art + art + ".png");
            // && binds tighter than ||, so pencil means n is 1 or 6 to 11, and sticker means n is
            // 2 or 12 and above. Tools 3 to 5 are neither.
            bool pencil = n == 1 || n >= 6 && n <= 11, sticker = n == 2 || n >= 12;
            if (sticker) Build.Wire(tool.onStartDrag, view, "OnWordDecoStartDrag");
            // For example, n 7 calls OnWordHover, n 13 calls OnWordDecoHover and n 4 calls
            // "OnTool4Hover". Only the stickers report a drag start.
            Build.Wire(tool.onHover, view, pencil ? "OnWordHover" : sticker ? "OnWordDecoHover" : "OnTool" + n + "Hover");
            // Tools 2 to 5 wait, greyed, until the step before is done.
            if (n >= 2 && n <= 5)
            {
                // Turning off the drager keeps the tool from being dragged while it is grey. The
                // hidden tools 6 and up are not greyed.
                tool.drager.enabled = false;
                picture.color = Grey;
            }
            return tool;
        }

        /// <summary>
        /// Slot 1 is at 390 and each slot steps down 130: slot 5 at -130, slot 7 at -390.
        /// </summary>
        static float Slot(int i) => 520 - 130 * i;

        static RectTransform Side(Transform ui, string name, float x)
        {
            // A 150 by 1000 bar anchored at the left middle.
            return Build.Anchor(Build.Ui(ui, name, x, 0, 150, 1000), 0, 0.5f);
        }

        /// <summary>A button at a top corner (0 left, 1 right).</summary>
        static RectTransform Corner(Transform ui, string name, float side, float x, float y)
        {
            // The anchor's x is side and its y is 1, the top edge. The picture is Art + name +
            // ".png".
            return Build.Anchor(Build.Image(ui, name, x, y, 100, 100, Art + name + ".png"), side, 1);
        }

        static RectTransform Rt(Component c) => (RectTransform)c.transform;

        static ParticleSystem Particle(Transform parent, string name) => Build.Go(parent, name).Add<ParticleSystem>();

        static SpriteRendererInfo Info(SpriteRenderer sr, string name) => new SpriteRendererInfo { m_SpriteRenderer = sr, ImageName = name };

        /// <summary>
        /// Forwards one argument to be passed with the call.
        /// </summary>
        static void Wire(UnityEngine.Events.UnityEventBase ev, Object target, string method, object arg) => Build.Wire(ev, target, method, arg);

        /// <summary>A strip of icons, each a ToolIconButton calling method with its number (or, when byItem, with itself).</summary>
        static RectTransform Strip(Transform parent, string name, Object target, string method, int count, bool byItem = false, string child = "Icon", int first = 1)
        {
            // The strip is sized 130 per icon by 120.
            RectTransform strip = Build.Ui(parent, name, 0, 0, 130 * count, 120);
            for (int i = 0; i < count; i++)
            {
                // Items stand 130 apart and are centred: with count 4 they sit at x -195, -65, 65
                // and 195. first shifts the numbering, so first 0 gives Item_0 to Item_3 and
                // pictures 0 to 3.
                RectTransform item = Build.Ui(strip, "Item_" + (i + first), 130 * i - 65 * (count - 1), 0, 120, 120);
                Build.Image(item, child, 0, 0, 100, 100, Art + name + "/" + (i + first) + ".png");
                // With byItem the item's GameObject is passed, cast to object so both branches
                // share a type; otherwise the icon's number is passed.
                Wire(item.Add<ToolIconButton>().onClick, target, method, byItem ? (object)item.gameObject : i + first);
            }
            return strip;
        }

        static RectTransform Bar(Transform box)
        {
            // Returns the Content, not the ScrollBar: 620 by 120 inside a bar at y -360.
            return Build.Ui(Build.Ui(box, "ScrollBar", 0, -360, 620, 130), "Content", 0, 0, 620, 120);
        }

        // ---- popups ----

        /// <summary>
        /// The newspaper: scissors cut the clipping out along "CutArea"'s Pos1..Pos5; it moves up
        /// and grows, and the pen traces the red mark along "RedMark"'s Pos1..Pos9.
        /// </summary>
        static GameObject CutPopup()
        {
            CutPopup cut = Build.Popup<CutPopup>("CutPopup");
            Transform box = cut.container;
            // The background and newspaper are preloaded here; the clipping picture is preloaded
            // by the page.
            cut.m_PreloadImageList = new[] { Art + "CutPopup/bg.png", Art + "CutPopup/newspaper.png" };
            cut.m_ImageList = new[] { new ImageInfo { m_Image = Build.Image(box, "Bg", 0, 0, 640, 900), ImageName = Art + "CutPopup/bg.png" } };
            cut.m_PaperRoot = Build.Ui(box, "Paper");
            cut.m_SpriteRendererList = new[] { Info(Build.Sprite(cut.m_PaperRoot, "NewspaperBg1"), Art + "CutPopup/newspaper.png") };
            Build.Sprite(cut.m_PaperRoot, "CutMark", -178, 113, Art + "CutPopup/cutmark.png");
            BoxCollider2D cutArea = Build.UiTarget(cut.m_PaperRoot, "CutArea", -178, 113, 260, 200);
            // Five corners of a 240 by 180 rectangle, the last repeating the first so the cut
            // closes, all inside the 260 by 200 area.
            Vector2[] corners = { new Vector2(-120, 90), new Vector2(120, 90), new Vector2(120, -90), new Vector2(-120, -90), new Vector2(-120, 90) };
            for (int i = 0; i < 5; i++) Build.Go(cutArea.transform, "Pos" + (i + 1), corners[i].x, corners[i].y);

            // A zero-size holder. Clip sits at (-178, 113), the same point as the cut area, so the
            // clipping starts where it was cut.
            cut.m_CutPartRoot = Build.Ui(box, "CutPart", 0, 0, 0, 0);
            Transform clip = Build.Go(cut.m_CutPartRoot, "Clip", -178, 113);
            cut.m_Photo = Build.Sprite(clip, "Photo", 40, 20);
            cut.m_SpriteRendererList2 = new[] { Info(Build.Sprite(clip, "Newspaper"), Art + "CutPopup/clipping.png") };
            // The painter works in sprite units (100 pixels), as a world sprite would.
            Transform mark = Build.Go(clip, "RedMark", 0, -40);
            mark.localScale = Vector3.one * 100;
            mark.Add<SpriteRenderer>();
            cut.m_ReadMaskPaint = mark.Add<RenderTexturePainter>();
            // Pos1 to Pos9 lie at x -0.4 to 0.4 in steps of 0.1; the scale of 100 makes that -40
            // to 40.
            for (int i = 1; i <= 9; i++) Build.Go(mark, "Pos" + i, -0.5f + 0.1f * i, 0);
            // The painter's completion goes to OnPaintComplete on the popup.
            Build.Wire(cut.m_ReadMaskPaint.onPaintComplete, cut, "OnPaintComplete");

            cut.m_Scissor = Build.Ui(box, "Scissor", -460, 0, 0, 0);
            // The scissors' only target is the cut area. Their picture is a SpriteRenderer added
            // on the dragged child.
            CollisionTriggerTool scissor = Build.DragTool(cut.m_Scissor, "Tool", -200, -300, cutArea);
            scissor.drager.dragTarget.gameObject.AddComponent<SpriteRenderer>().sprite = Build.Art(Art + "CutPopup/scissors.png");
            // A hidden frame animation rides on the dragged scissors.
            Transform anim = Build.Sprite(scissor.drager.dragTarget, "ScissorAnim").Hide().transform;
            anim.Add<SpriteFrameAnim>();
            Build.Wire(scissor.onHover, cut, "OnSeissorHover");
            Build.Wire(scissor.onStartDrag, cut, "hideTips");

            // The pen starts hidden at y -89.4. Its CollisionTriggerTool has no targets and only
            // hides the tips on drag start, and the painter is handed the pen's drag.
            cut.m_Pen = Build.Ui(box, "Pen", -460, -89.4f, 0, 0).Hide();
            UGUIDrag pen = cut.m_Pen.Add<UGUIDrag>();
            pen.dragTarget = Build.Image(cut.m_Pen, "DragTarget", -150, 0, 80, 80, Art + "CutPopup/pen.png").transform;
            Build.Wire(cut.m_Pen.Add<CollisionTriggerTool>().onStartDrag, cut, "hideTips");
            cut.m_ReadMaskPaint.pen = pen;
            cut.handTip = Rt(Build.Image(box, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png").Hide());
            Build.Button(box, "BtnClose", 260, 400, cut, "Close");
            return cut.gameObject;
        }

        /// <summary>A poster to decorate: its picture, tag and border, and stickers dropped on the notebook.</summary>
        static GameObject PosterPopup()
        {
            DecoratePosterPopup poster = Build.Popup<DecoratePosterPopup>("DecoratePosterPopup");
            Transform box = poster.container;
            poster.m_PreloadImageList = new[] { "Level_Party/DecoratePoster/bg.png" };
            poster.m_Bg = Build.Image(box, "Bg", 0, 0, 640, 900);
            RectTransform book = Build.Ui(box, "NoteBook", 0, 80, 500, 600);
            poster.m_NoteBook = book;
            book.Add<BoxCollider2D>();
            // The notebook's collider is put on the "UI" layer.
            book.gameObject.layer = LayerMask.NameToLayer("UI");
            poster.m_PosterBg = Build.Image(book, "Poster", 0, 0, 400, 500);
            poster.m_PosterPaster = Build.Image(book, "Paster").Hide();
            poster.m_PosterBorder = Build.Image(book, "Border").Hide();
            poster.m_StickersContainer = Build.Go(book, "Stickers");
            // The stickers container is scaled by 100, like the other painted and sticker layers.
            poster.m_StickersContainer.localScale = Vector3.one * 100;
            poster.diamodSpriteMat = EngineHost.NewMaterial("Diamond");
            poster.handTip = Rt(Build.Image(box, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png"));
            poster.secondContent = Bar(box);
            // The strips are parented to the popup's own transform, not its container. The tab
            // buttons pass a strip to ShowSecondBar, and the paster strip passes each item itself
            // to AddSticker.
            poster.m_PosterIcons = Strip(poster.transform, "PosterIcons", poster, "ChangePoster", 4);
            poster.m_PasterIcons = Strip(poster.transform, "PasterIcons", poster, "AddSticker", 4, true);
            poster.m_BorderIcons = Strip(poster.transform, "BorderIcons", poster, "ChangeBorder", 4);
            Build.Button(box, "TabPoster", -200, -450, poster, "ShowSecondBar", poster.m_PosterIcons);
            Build.Button(box, "TabPaster", -70, -450, poster, "ShowSecondBar", poster.m_PasterIcons);
            Build.Button(box, "TabBorder", 60, -450, poster, "ShowSecondBar", poster.m_BorderIcons);
            Build.Button(box, "BtnClear", 200, -450, poster, "ClearAll");
            Build.Button(box, "BtnClose", 260, 400, poster, "Close");
            return poster.gameObject;
        }

        /// <summary>The floor: pen, stickers, colour and desk pattern; closing sends the picture to the page.</summary>
        static GameObject FloorPaintPopup()
        {
            FloorPaintPopupController floor = Build.Popup<FloorPaintPopupController>("FloorPaintPopup");
            Transform box = floor.container;
            floor.bg = Build.Image(box, "Bg", 0, 100, 600, 600);
            // The mesh sits where the background is, starts hidden and takes no raycasts.
            floor.m_Mesh = Build.Image(box, "Mesh", 0, 100, 600, 600).Hide();
            floor.m_Mesh.raycastTarget = false;
            Transform canvas = Build.Go(box, "Canvas", 0, 100);
            canvas.localScale = Vector3.one * 100;
            floor.paintCanvas = canvas.Add<RenderTexturePainter>();
            floor.paintCanvas.canvasMat = EngineHost.NewMaterial("PaintCanvas");
            // Stickers are picked up on the drop layer and kept when dropped over the floor.
            floor.stickerContainer = Build.Go(box, "Stickers", 0, 100);
            floor.stickerContainer.localScale = Vector3.one * 100;
            // Stickers live on "DropLayer", while the floor's drop target is on the "UI" layer.
            floor.stickerContainer.gameObject.layer = LayerMask.NameToLayer("DropLayer");
            Build.UiTarget(box, "Floor", 0, 100, 600, 600).gameObject.layer = LayerMask.NameToLayer("UI");
            floor.screenShotCamera = Build.Go(box, "ShotCamera").Add<Camera>().Hide();
            // TopLeft (-300, 400) and BottomRight (300, -200) match the 600 by 600 background
            // centred at y 100 exactly: x from -300 to 300, y from -200 to 400.
            floor.rect = Build.Go(box, "Rect");
            Build.Go(floor.rect, "TopLeft", -300, 400);
            Build.Go(floor.rect, "BottomRight", 300, -200);
            floor.maskMat = EngineHost.NewMaterial("StickerMask");
            floor.handTip = Rt(Build.Image(box, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png").Hide());
            floor.secondContent = Bar(box);
            // Pen icons number from 0 and use a "Color" child; pen and sticker icons pass the item
            // itself.
            floor.penIcons = Strip(floor.transform, "PenIcons", floor, "ChangePenColor", 4, true, "Color", 0);
            floor.stickerIcons = Strip(floor.transform, "StickerIcons", floor, "AddSticker", 4, true);
            floor.bgColorIcons = Strip(floor.transform, "BgColorIcons", floor, "ChangeBgColor", 4, true, "Color");
            ToggleGroup group = floor.bgColorIcons.Add<ToggleGroup>();
            for (int i = 0; i < 4; i++)
            {
                Transform item = floor.bgColorIcons.GetChild(i);
                Toggle toggle = item.Add<Toggle>();
                toggle.graphic = Build.Image(item, "Selected", 0, 0, 120, 120);
                toggle.graphic.raycastTarget = false;
                EngineHost.Group(toggle, group);
                // The red channel rises 0.2, 0.4, 0.6, 0.8 across the four icons, with green 0.6
                // and blue 0.8.
                item.Find("Color").GetComponent<Image>().color = new Color(0.2f * i + 0.2f, 0.6f, 0.8f, 1);
            }
            floor.m_DeskMeshIcons = Strip(floor.transform, "DeskMeshIcons", floor, "ChangeDeskMesh", 3);
            string[] tabs = { "Pen", "Sticker", "BgColor", "DeskMesh" };
            RectTransform[] bars = { floor.penIcons, floor.stickerIcons, floor.bgColorIcons, floor.m_DeskMeshIcons };
            // The tabs sit at x -250, -120, 10 and 140, each passing its strip to ShowSecondBar.
            for (int i = 0; i < 4; i++) Build.Button(box, "Tab" + tabs[i], -250 + 130 * i, -450, floor, "ShowSecondBar", bars[i]);
            Build.Button(box, "BtnClear", 270, -450, floor, "Clear");
            Build.Button(box, "BtnClose", 260, 400, floor, "Close");
            return floor.gameObject;
        }

        /// <summary>
        /// The light puzzle: a style to choose, then its four parts scattered below and dropped on
        /// their places on the cup ("TopPartPoints").
        /// </summary>
        static GameObject PuzzlePopup()
        {
            Puzzle4Popup puzzle = Build.Popup<Puzzle4Popup>("Puzzle4Popup");
            Transform box = puzzle.container;
            const string bg = "Level_Bakery/Puzzle4Popup/bg.png";
            puzzle.m_PreloadImageList = new[] { bg };
            puzzle.m_Bg = Build.Image(box, "Bg", 0, 0, 640, 900);
            puzzle.m_ImageList = new[] { new ImageInfo { m_Image = puzzle.m_Bg, m_ImageName = bg } };
            puzzle.m_Progress = Build.Ui(box, "Progress", 0, 400, 200, 60).Add<Text>();
            puzzle.handTip = Rt(Build.Image(box, "HandTip", 0, -200, 80, 80, "JALTARIO/UI/hand.png").Hide());
            // Two styles through Strip, whose pictures are Art + "SelectStyle/1.png" and "2.png".
            puzzle.m_StyleRoot = Strip(box, "SelectStyle", puzzle, "SelectStyle", 2);
            Transform selected = Build.Ui(box, "SelectedRoot").Hide();
            // The places form a 2 by 2 grid, 120 apart, centred around (0, 100).
            Vector2[] places = { new Vector2(-60, 160), new Vector2(60, 160), new Vector2(-60, 40), new Vector2(60, 40) };
            for (int s = 1; s <= 2; s++)
            {
                // Each style's root starts hidden inside the hidden SelectedRoot.
                Transform root = Build.Ui(selected, "Select" + s).Hide();
                Build.Image(root, "Top", 0, 100, 240, 240);
                Build.Image(root, "Top_Flash", 0, 100, 260, 260).Hide();
                Build.Image(root, "FlashTips", 0, 100, 260, 260).color = new Color(1, 1, 1, 0);
                Transform top = Build.Ui(root, "TopPartPoints"), bottom = Build.Ui(root, "BottomPart"), parts = Build.Ui(root, "Parts");
                for (int i = 1; i <= 4; i++)
                {
                    BoxCollider2D place = Build.UiTarget(top, "Part" + i, places[i - 1].x, places[i - 1].y, 110, 110);
                    place.Add<Image>().raycastTarget = false;
                    // The parts rest where they scatter to, so a missed drop goes back there.
                    float x = -225 + 150 * (i - 1), y = -250;
                    Build.Ui(bottom, "Part" + i, x, y);
                    Image part = Build.Image(parts, "Part" + i, x, y, 110, 110);
                    UGUIDrag drag = part.Add<UGUIDrag>();
                    CollisionTriggerTool tool = part.Add<CollisionTriggerTool>();
                    tool.drager = drag;
                    // A part's only target is its own place.
                    tool.colliders = new Collider2D[] { place };
                    Build.Wire(tool.onHover, puzzle, "OnPartHover");
                }
            }
            Build.Button(box, "BtnClose", 260, 400, puzzle, "ClosePopup");
            return puzzle.gameObject;
        }
    }
}
