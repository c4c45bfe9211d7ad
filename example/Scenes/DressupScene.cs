using System.Collections.Generic;
using System.Linq;
using Bones2D;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using B = Example.Build;

namespace Example
{
    /// <summary>
    /// Day 4, the cover shoot: the opening story, the girl and the tool bar (mousse, glasses,
    /// make-up, stockings, camera, and the sucker bar left from the make-up day), the photo game
    /// with its falling buttons and lights, and the level's popups: DressupMakeupPopup,
    /// SilkStockingsPopup, ChoosePhotoPopup, with the falling TakePhotoButton and the "StarEffect".
    /// </summary>
    public static class DressupScene
    {
        const string Art = "JALTARIO/Level_Dressup/";

        // The girl's poses in the photo game; the first keeps her stockings on.
        static readonly string[] s_Poses = { "pose1", "pose2", "pose3", "pose4" };
        static readonly string[] s_Makeup = { "blusher", "lipstick", "shadow", "eyelash" };

        public static void Register()
        {
            EngineHost.RegisterScene(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_4], Page);
            EngineHost.RegisterPrefab("DressupMakeupPopup", Makeup);
            EngineHost.RegisterPrefab("SilkStockingsPopup", Stockings);
            EngineHost.RegisterPrefab("ChoosePhotoPopup", ChoosePhoto);
            EngineHost.RegisterPrefab("TakePhotoButton", PhotoButton);
            EngineHost.RegisterPrefab("StarEffect", StarEffect);
        }

        static void Page()
        {
            B.Camera();
            DressupPageManager page = new GameObject("DressupPage").AddComponent<DressupPageManager>();
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            page.levelfinishParticle = Particle(page.transform, "LevelFinishParticle");
            page.quanpingParticle = Particle(page.transform, "QuanpingParticle");
            page.quanpingsmallParticle = Particle(page.transform, "QuanpingSmallParticle");
            page.togetherParticle = Particle(page.transform, "TogetherParticle");

            // The opening story, with a canvas of its own for the skip button, which goes with it.
            DressupStoryViewController story = B.Go(page.transform, "Story").Add<DressupStoryViewController>();
            page.storyViewController = story;
            story.m_MainRoleAnimator = B.Go(story.transform, "Role", 0, -0.5f).Add<Animator>();
            story.m_SpriteRenddererList = new[] { Info(B.Sprite(story.transform, "Bg"), Art + "story_bg.jpg"), Info(B.Sprite(story.m_MainRoleAnimator.transform, "Body"), Art + "story_role.png") };
            story.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            RectTransform storyUi = B.Overlay("UI", 0);
            storyUi.SetParent(story.transform);
            story.btnSkip = B.Anchor(B.Button(storyUi, "BtnSkip", -90, 90, story, "OnClickSkip").Hide(), 1, 0);

            // The dress-up view, shown once the story is over; the girl waits left of the screen.
            DressupGameViewController game = B.Go(page.transform, "Game").Add<DressupGameViewController>();
            page.gameViewController = game;
            game.bgm = Resources.Load<AudioClip>(Art + "bgm");
            Transform c = game.m_Container = B.Go(game.transform, "Container");
            game.m_MainRole = B.Go(c, "Girl", -12, 0);
            Transform role = B.Go(game.m_MainRole, "Role", 3.6f, -0.5f);
            game.m_MainRoleAnimator = role.Add<Animator>();
            game.m_SpriteRenddererList = new[] { Info(B.Sprite(c, "Bg"), Art + "bg.jpg"), Info(B.Sprite(role, "Body"), Art + "role.png") };
            game.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            Transform slots = B.Go(role, "slots");
            for (int i = 1; i <= 4; i++) B.Sprite(B.Go(slots, "socks_" + i), "socks_" + i, 0, -2.5f, Art + "socks_" + i + ".png").Hide();
            game.m_Glass = B.Sprite(role, "Glass", 0, 2.6f, Art + "glass.png").Hide().transform;
            SpriteRenderer[] face = s_Makeup.Select(m => B.Sprite(role, m, 0, 2.3f).Hide()).ToArray();
            game.m_FaceDecorate1 = face[0];
            game.m_FaceDecorate2 = face[1];
            game.m_FaceDecorate3 = face[2];
            game.m_FaceDecorate4 = face[3];
            Sprite[][] decos = s_Makeup.Select(m => Enumerable.Range(1, 4).Select(k => B.Art(Art + "Deco/" + m + k + ".png")).ToArray()).ToArray();
            game.m_Deco1List = decos[0];
            game.m_Deco2List = decos[1];
            game.m_Deco3List = decos[2];
            game.m_Deco4List = decos[3];
            // Where the tools go: the mousse passes Pos1 to Pos3 over the hair, the brush Pos1 to Pos6 over the face.
            BoxCollider2D hair = B.Target(role, "HairTarget", 0, 3.3f, 1.6f, 0.8f);
            for (int i = 1; i <= 3; i++) B.Go(hair.transform, "Pos" + i, -0.5f * (2 - i), 0);
            BoxCollider2D faceTarget = B.Target(role, "FaceTarget", 0, 2.1f, 1.2f, 0.6f);
            for (int i = 1; i <= 6; i++) B.Go(faceTarget.transform, "Pos" + i, i % 2 == 1 ? -0.3f : 0.3f, 0.2f - 0.2f * ((i - 1) / 2));
            Collider2D[] targets =
            {
                hair, B.Target(role, "EyesTarget", 0, 2.6f, 1.2f, 0.4f), faceTarget, B.Target(role, "LegsTarget", 0, -2.5f, 1.4f, 1.6f),
                B.Target(role, "BodyTarget", 0, 0.3f, 1.6f, 1.6f), B.Target(role, "HeadTarget", 0.6f, 3.1f, 0.5f, 0.5f),
            };

            // The photo game: buttons fall in front of the girl, the flash and the "Ready, go" over all.
            TakePhotoGame photo = game.m_TakePhotoGame = B.Go(game.transform, "TakePhotoGame").Add<TakePhotoGame>();
            photo.transform.localPosition = new Vector3(0, 0, -1);
            photo.m_ButtonSpriteList = s_Poses.Select(p => B.Art(Art + "TakePhotoGame/" + p + ".png")).ToArray();
            photo.m_TakePhotoButton = Resources.Load<Transform>("TakePhotoButton");
            photo.m_MainRolePoseAnimList = s_Poses;
            photo.m_MainRoleAnim = game.m_MainRoleAnimator;
            photo.m_FlashLight = B.Sprite(game.transform, "FlashLight");
            photo.m_FlashLight.color = new Color(1, 1, 1, 0);
            photo.m_FlashLight.transform.localScale = new Vector3(7.68f, 11.36f, 1);
            SpriteFrameAnim readyGo = photo.m_ReadGoAnim = B.Sprite(game.transform, "ReadyGo").Add<SpriteFrameAnim>();
            readyGo.m_Frames = new[] { B.Art(Art + "TakePhotoGame/ready.png"), B.Art(Art + "TakePhotoGame/go.png") };
            readyGo.m_FrameTime = 1.2f;
            readyGo.Hide();
            game.Hide();

            RectTransform ui = B.Canvas();
            ui.SetParent(page.transform);
            DressupUIController controller = page.uiController = ui.Add<DressupUIController>();
            controller.btnHome = B.Anchor(B.Image(ui, "BtnHome", 80, 100), 0, 1);
            controller.btnMoregame = B.Anchor(B.Image(ui, "BtnMoregame", 80, 100), 0, 1);
            controller.btnStore = B.Anchor(B.Image(ui, "BtnStore", -80, 100), 1, 1);
            controller.btnProgress = B.Anchor(B.Image(ui, "BtnProgress", 78, -170), 1, 1);
            B.Wire(controller.btnProgress.Add<Button>().onClick, controller, "ShowProgressPopup", controller.btnProgress);

            // The tool bar, off screen at x -90 until ShowUI: child 0 the rings, then Tool1 to Tool6.
            RectTransform bar = controller.firstBar = B.Anchor(B.Ui(ui, "FirstBar", -90, 0, 170, 980), 0, 0.5f);
            RectTransform rings = B.Ui(bar, "Circle", 0, 0, 170, 980);
            for (int i = 1; i <= 6; i++)
            {
                float y = 350 - 140 * (i - 1);
                B.Image(rings, "Image" + i, 0, y, 130, 130, Art + "UI/circle.png").raycastTarget = false;
                CollisionTriggerTool tool = B.DragTool(bar, "Tool" + i, 0, y, targets[i - 1]);
                tool.drager.dragTarget.name = "Image";
                tool.drager.dragTarget.GetComponent<Image>().sprite = B.Art(Art + "UI/tool" + i + ".png");
                B.Wire(tool.onHover, game, "OnTool" + i + "Hover");
                // The mousse, the glasses and the camera zoom the view in while dragged.
                if (i == 1 || i == 2 || i == 5) B.Wire(tool.onStartDrag, game, "OnTool" + i + "StartDrag");
                if (i == 1) B.Wire(tool.onEndDrag, game, "OnTool1EndDrag");
            }
            Particle(bar.Find("Tool1/Image"), "Particle");

            // The second bar, for the sucker icons of tool 6.
            RectTransform second = controller.secondBar = B.Anchor(B.Ui(ui, "SecondBar", -120, 0, 170, 980), 0, 0.5f);
            B.Ui(B.Ui(B.Ui(second, "ScrollBar", 0, 40, 170, 800), "Viewport", 0, 0, 170, 800), "Content", 0, 0, 170, 800);
            B.Button(second, "BtnClose", 0, -430, controller, "HideSecondBar");
            RectTransform suckers = controller.m_SuckerIcons = B.Ui(ui, "SuckerIcons", 2000, 2000, 150, 600);
            for (int i = 1; i <= 3; i++)
            {
                ToolIconButton icon = B.Image(suckers, "Icon" + i, 0, 300 - 150 * i, 120, 120, Art + "UI/sucker" + i + ".png").Add<ToolIconButton>();
                B.Wire(icon.onClick, game, "ChangeSucker", i - 1);
                if (i == 3) Lock(icon);
            }

            // The photo game's five lights at the left edge, off screen until it plays.
            RectTransform lights = controller.m_TakePhptpGameProgressBarRoot = B.Anchor(B.Ui(ui, "PhotoProgress", -60, 0, 80, 560), 0, 0.5f);
            Image lightsBg = B.Stretch(B.Image(lights, "Bg"));
            lightsBg.raycastTarget = false;
            controller.m_ImageList = new[] { new ImageInfo { m_Image = lightsBg, ImageName = Art + "UI/progress.png" } };
            for (int i = 1; i <= 5; i++)
            {
                Image light = B.Image(lights, "Light" + i, 0, -300 + 100 * i, 70, 70, Art + "UI/light_off.png");
                light.raycastTarget = false;
                B.Image(light.transform, "On", 0, 0, 70, 70, Art + "UI/light_on.png").Hide().raycastTarget = false;
            }
            controller.m_TryAgainBtn = B.Anchor(B.Button(ui, "BtnTryAgain", 0, -100, photo, "OnClickTryAgain"), 0.5f, 0);
            controller.m_TryAgainBtn.GetComponent<Image>().raycastTarget = false;
            controller.m_SkipBtn = B.Anchor(B.Image(ui, "BtnSkip", -90, 90, 120, 120).Add<Button>(), 1, 0);
            controller.m_SkipBtn.GetComponent<Image>().raycastTarget = false;
            controller.m_SkipBtn.localScale = Vector3.zero;
            controller.handTip = Hand(ui);
            controller.m_Tips = Hand(ui);
            controller.m_WhiteMask = B.Stretch(B.Image(ui, "WhiteMask")).Hide();
            controller.m_WhiteMask.raycastTarget = false;

            page.m_PreloadImageList = story.m_SpriteRenddererList.Concat(game.m_SpriteRenddererList).Select(x => x.ImageName)
                .Concat(controller.m_ImageList.Select(x => x.ImageName)).ToArray();
        }

        /// <summary>
        /// The make-up: the girl's face with its four slots, a bar of four for each slot (the last
        /// sold with the full game), the tabs between the bars, clear, cancel and OK.
        /// </summary>
        static GameObject Makeup()
        {
            DressupMakeupPopup popup = B.Popup<DressupMakeupPopup>("DressupMakeupPopup");
            Transform c = popup.container;
            string bg = Art + "DressupMakeupPopup/bg.png";
            popup.m_ImageList = new[] { new ImageInfo { m_Image = B.Image(c, "Board", 0, 0, 640, 900), ImageName = bg } };
            popup.m_PreloadImageList = new[] { bg };
            popup.m_MainRole = B.Ui(c, "Face", 0, 150, 400, 400);
            Transform slots = B.Ui(popup.m_MainRole, "slots");
            foreach (string m in s_Makeup) B.Ui(slots, m).Add<Slot>().displayIndex = m == "lipstick" ? 0 : -1;
            popup.secondContent = B.Ui(c, "Content", 0, -220, 600, 140);
            popup.m_DecorateIcons = new RectTransform[4];
            for (int b = 0; b < 4; b++)
            {
                RectTransform icons = popup.m_DecorateIcons[b] = B.Ui(c, s_Makeup[b], 2000, 2000, 600, 140);
                ToggleGroup group = icons.Add<ToggleGroup>();
                for (int k = 1; k <= 4; k++)
                {
                    Image item = B.Image(icons, "Item" + k, -225 + 150 * (k - 1), 0, 120, 120, Art + "DressupMakeupPopup/" + s_Makeup[b] + k + ".png");
                    EngineHost.Group(item.Add<Toggle>(), group);
                    ToolIconButton icon = item.Add<ToolIconButton>();
                    // The lipsticks count from 1, as display 0 of its slot is bare lips.
                    B.Wire(icon.onClick, popup, "ChangeDeco" + (b + 1), b == 1 ? k : k - 1);
                    if (k == 4) Lock(icon);
                }
                B.Button(c, "Tab" + (b + 1), -225 + 150 * b, -360, popup, "ShowSecondBar", icons);
            }
            popup.m_OkBtn = B.Button(c, "BtnOk", 150, -450, popup, "OnOkPressed").transform;
            B.Button(c, "BtnClear", -150, -450, popup, "ClearAll");
            popup.m_CloseBtn = B.Button(c, "BtnClose", 260, 400, popup, "ClosePopup").transform;
            // The hint shows while the popup opens; the first bar to come in takes it away.
            popup.handTip = Hand(c);
            popup.handTip.gameObject.SetActive(true);
            return popup.gameObject;
        }

        /// <summary>Four stockings to pull until each tears, and the close button that takes them off.</summary>
        static GameObject Stockings()
        {
            SilkStockingsPopup popup = B.Popup<SilkStockingsPopup>("SilkStockingsPopup");
            Transform c = popup.container;
            string legs = Art + "SilkStockingsPopup/legs.png";
            popup.m_ImageList = new[] { new ImageInfo { m_Image = B.Image(c, "Legs", 0, 0, 500, 800), ImageName = legs } };
            popup.m_PreloadImageList = Enumerable.Range(1, 4).Select(i => Art + "SilkStockingsPopup/worn" + i + ".png").Append(legs).ToArray();
            for (int i = 1; i <= 4; i++)
            {
                UIPull pull = B.Image(c, "Stocking_" + i, i % 2 == 1 ? -117 : 146, i <= 2 ? 182 : -150, 200, 250, Art + "SilkStockingsPopup/stocking" + i + ".png").Add<UIPull>();
                B.Wire(pull.onPull, popup, "HideTips");
                B.Wire(pull.onPull, popup, "OnSilkStockingsCrash");
            }
            popup.handTip = Hand(c);
            B.Button(c, "BtnClose", 260, 400, popup, "OnCloseClick");
            return popup.gameObject;
        }

        /// <summary>
        /// Three photos to choose from (a toggle group: the second tap on one confirms it), then the
        /// cover page with six slots, and the six words in the tray below to drag into them.
        /// </summary>
        static GameObject ChoosePhoto()
        {
            ChoosePhotoPopup popup = B.Popup<ChoosePhotoPopup>("ChoosePhotoPopup", 700, 1000);
            Transform c = popup.container;
            var images = new List<ImageInfo> { new ImageInfo { m_Image = B.Image(c, "Board", 0, 0, 700, 1000), ImageName = Art + "ChoosePhotoPopup/bg.png" } };
            RectTransform photos = B.Ui(c, "Photos", 0, 100, 600, 400);
            ToggleGroup group = photos.Add<ToggleGroup>();
            popup.m_PhotoList = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                Image picture = B.Image(photos, "Photo" + (i + 1), -200 + 200 * i, 0, 180, 240);
                images.Add(new ImageInfo { m_Image = picture, ImageName = Art + "ChoosePhotoPopup/photo_" + (i + 1) + ".png" });
                Toggle toggle = picture.Add<Toggle>();
                EngineHost.Group(toggle, group);
                toggle.graphic = B.Image(picture.transform, "Select", 0, -100, 60, 60, Art + "ChoosePhotoPopup/select.png");
                toggle.graphic.raycastTarget = false;
                B.Wire(toggle.onValueChanged, popup, "OnChange", toggle);
                popup.m_PhotoList[i] = picture.transform;
            }
            popup.m_ImageList = images.ToArray();
            popup.m_PreloadImageList = images.Select(x => x.ImageName).ToArray();

            // The cover page, hidden until a photo is chosen so that its words can't be dragged
            // before: six slots in three rows from the bottom up, each taking any word.
            RectTransform cover = B.Ui(c, "Bg2", 0, 0, 700, 1000);
            popup.m_Bg2 = cover;
            B.Image(cover, "Frame", 0, 100, 400, 520, Art + "ChoosePhotoPopup/cover.png").raycastTarget = false;
            Collider2D[] slots = Enumerable.Range(1, 6).Select(i => (Collider2D)B.UiTarget(cover, "Slot" + i, i % 2 == 1 ? -100 : 100, 140 + 90 * ((i - 1) / 2), 180, 70)).ToArray();
            RectTransform words = B.Ui(cover, "Words", 0, 0, 700, 1000);
            popup.m_BookWord = new Image[6];
            popup.m_Bottom = new Transform[6];
            for (int i = 0; i < 6; i++)
            {
                // Each word waits in the tray, at its bottom spot, and flies to the slot it is dropped on.
                RectTransform word = B.Ui(words, "Word" + (i + 1), -250 + 100 * i, -400, 90, 60);
                popup.m_Bottom[i] = B.Ui(c, "Bottom" + (i + 1), -250 + 100 * i, -400);
                Image text = popup.m_BookWord[i] = B.Image(word, "Text", 0, 0, 90, 60, Art + "ChoosePhotoPopup/word" + (i + 1) + ".png");
                text.color = new Color(1, 1, 1, 0);
                UGUIDrag drag = word.Add<UGUIDrag>();
                drag.dragTarget = word;
                CollisionTriggerTool tool = word.Add<CollisionTriggerTool>();
                tool.drager = drag;
                tool.colliders = slots;
                B.Wire(tool.onHover, popup, "OnWordHover");
            }
            cover.Hide();
            return popup.gameObject;
        }

        /// <summary>A falling button of the photo game: a tap on it takes the photo of its pose.</summary>
        static GameObject PhotoButton()
        {
            Transform root = B.Go(null, "TakePhotoButton");
            TakePhotoButton button = root.Add<TakePhotoButton>();
            button.m_BtnSpriteRender = B.Sprite(root, "Icon");
            EngineHost.ColliderSize(root.Add<BoxCollider2D>(), Vector2.one);
            B.Wire(root.Add<SpriteTouch>().onDown, button, "OnClick", root);
            return root.gameObject;
        }

        /// <summary>The star that flies from a tapped button to its light.</summary>
        static GameObject StarEffect()
        {
            RectTransform root = B.Ui(null, "StarEffect", 0, 0, 60, 60);
            root.Add<Particle2DUGUI>();
            Particle(root, "Stars");
            return root.gameObject;
        }

        static ParticleSystem Particle(Transform parent, string name) => B.Go(parent, name).Add<ParticleSystem>();

        static SpriteRendererInfo Info(SpriteRenderer sr, string image) => new SpriteRendererInfo { m_SpriteRenderer = sr, ImageName = image };

        static void Lock(ToolIconButton icon)
        {
            icon.m_IsLocked = true;
            Image mark = B.Image(icon.transform, "Lock", 30, -30, 50, 50, "JALTARIO/UI/lock.png");
            mark.raycastTarget = false;
            icon.m_Lock = mark.gameObject;
        }

        /// <summary>The hand of a hint, hidden; taps go through it.</summary>
        static RectTransform Hand(Transform parent)
        {
            Image hand = B.Image(parent, "HandTip", 0, 0, 80, 80, "JALTARIO/UI/hand.png");
            hand.raycastTarget = false;
            return (RectTransform)hand.Hide().transform;
        }
    }
}
