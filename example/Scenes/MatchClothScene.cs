/*
 * Registers the MatchCloth scene and the MatchClothPopup prefab with EngineHost, which builds each
 * one on demand. Build lays out the page: a background view, a story cartoon that starts hidden,
 * and a canvas with home, more-games and store buttons over a full-screen white mask. Popup builds
 * ten draggable cloth pieces and gives each one a Cloth id and a pair id. Only after all ten exist
 * does it set every piece's drop targets to all the other pieces.
 */
using System.Linq;
using JALTARIO;
using UnityEngine;

namespace Example
{
    /// <summary>Day 2: the fashion meeting, its stories and the match-cloth game.</summary>
    public static class MatchClothScene
    {
        public static void Register()
        {
            EngineHost.RegisterScene("MatchCloth", Build);
            EngineHost.RegisterPrefab("MatchClothPopup", Popup);
        }

        static void Build()
        {
            Example.Build.Camera();
            MatchClothPageManager page = new GameObject("MatchClothPage").AddComponent<MatchClothPageManager>();
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            // These are the same two images that the view's and the story's sprite lists name.
            page.m_PreloadImageList = new[] { "JALTARIO/Level_MatchCloth/bg.jpg", "JALTARIO/Level_MatchCloth/story_bg.jpg" };
            page.levelfinishParticle = Example.Build.Go(page.transform, "LevelFinishParticle").Add<ParticleSystem>();

            MatchClothViewController view = Example.Build.Go(page.transform, "View").Add<MatchClothViewController>();
            page.viewController = view;
            view.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = Example.Build.Sprite(view.transform, "Bg"), ImageName = "JALTARIO/Level_MatchCloth/bg.jpg" } };

            MatchClothStoryController story = Example.Build.Go(page.transform, "Story").Add<MatchClothStoryController>();
            page.storyController = story;
            story.m_StoryAnimator = Example.Build.Go(story.transform, "Cartoon").Add<Animator>();
            story.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = Example.Build.Sprite(story.transform, "Bg"), ImageName = "JALTARIO/Level_MatchCloth/story_bg.jpg" } };
            // The story is hidden from the start, and only the level view shows.
            story.Hide();

            RectTransform ui = Example.Build.Canvas();
            ui.SetParent(page.transform);
            MatchClothUIController controller = ui.Add<MatchClothUIController>();
            page.uiController = controller;
            controller.btnHome = Example.Build.Image(ui, "BtnHome", -300, 500).transform as RectTransform;
            controller.btnMoregame = Example.Build.Image(ui, "BtnMoregame", -300, 380).transform as RectTransform;
            controller.btnStore = Example.Build.Image(ui, "BtnStore", 300, 500).transform as RectTransform;
            controller.m_WhiteMask = Example.Build.Stretch(Example.Build.Image(ui, "WhiteMask"));
            // The mask catches no raycasts, so taps still reach the buttons while it is shown.
            controller.m_WhiteMask.raycastTarget = false;
        }

        /// <summary>
        /// The match-cloth game: the tops Top0..Top4 on the left, their bottoms (Top0 with Bottom5,
        /// Top1 with Bottom6, ...) mixed on the right. Any piece can be dropped on any other.
        /// </summary>
        static GameObject Popup()
        {
            MatchClothPopup popup = Example.Build.Popup<MatchClothPopup>("MatchClothPopup");
            // bottoms[i] is the bottom placed on row i. The array is a mix of 5 to 9 in which no
            // row puts a top beside its own bottom: row 0 has Top0 (pair 5) beside Bottom7.
            int[] bottoms = { 7, 5, 9, 6, 8 };
            for (int i = 0; i < 5; i++)
            {
                // Row i sits at y = 300 - 150i, giving 300, 150, 0, -150 and -300. Tops go at x
                // -180 and bottoms at x 180. For example, i = 0 gives Top0 with id 0 and pair 5,
                // and Bottom7 with id 7 and pair 2.
                Piece(popup, "Top" + i, i, i + 5, -180, 300 - 150 * i);
                Piece(popup, "Bottom" + bottoms[i], bottoms[i], bottoms[i] - 5, 180, 300 - 150 * i);
            }
            // This runs after all ten pieces are built. Each tool's list then holds the colliders
            // of the nine other pieces and never its own.
            CollisionTriggerTool[] tools = popup.container.GetComponentsInChildren<CollisionTriggerTool>();
            foreach (CollisionTriggerTool tool in tools)
            {
                tool.colliders = tools.Where(t => t != tool).Select(t => t.GetComponent<Collider2D>()).ToArray();
            }
            return popup.gameObject;
        }

        static void Piece(MatchClothPopup popup, string name, int id, int pair, float x, float y)
        {
            CollisionTriggerTool tool = Example.Build.DragTool(popup.container, name, x, y);
            // This is the collider that the other pieces' tools test against while they are
            // dragged.
            tool.Add<BoxCollider2D>();
            Cloth cloth = tool.Add<Cloth>();
            cloth.m_ClothId = id;
            cloth.m_PairClothid = pair;
            // Passes the tool's onHover, the popup and the method name OnClothHover to Wire.
            Example.Build.Wire(tool.onHover, popup, "OnClothHover");
        }
    }
}
