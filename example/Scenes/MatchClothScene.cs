using JALTARIO;
using UnityEngine;

namespace Example
{
    /// <summary>Day 2: the fashion meeting. Its stories and level end; the match-cloth game itself is not in the scripts.</summary>
    public static class MatchClothScene
    {
        public static void Register() => EngineHost.RegisterScene("MatchCloth", Build);

        static void Build()
        {
            Example.Build.Camera();
            MatchClothPageManager page = new GameObject("MatchClothPage").AddComponent<MatchClothPageManager>();
            page.m_CustomMaterialInfoList = new CustomMaterialInfo[0];
            page.m_PreloadImageList = new[] { "JALTARIO/Level_MatchCloth/bg.jpg", "JALTARIO/Level_MatchCloth/story_bg.jpg" };
            page.levelfinishParticle = Example.Build.Go(page.transform, "LevelFinishParticle").Add<ParticleSystem>();

            MatchClothViewController view = Example.Build.Go(page.transform, "View").Add<MatchClothViewController>();
            page.viewController = view;
            view.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = Example.Build.Sprite(view.transform, "Bg"), ImageName = "JALTARIO/Level_MatchCloth/bg.jpg" } };

            MatchClothStoryController story = Example.Build.Go(page.transform, "Story").Add<MatchClothStoryController>();
            page.storyController = story;
            story.m_StoryAnimator = Example.Build.Go(story.transform, "Cartoon").Add<Animator>();
            story.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = Example.Build.Sprite(story.transform, "Bg"), ImageName = "JALTARIO/Level_MatchCloth/story_bg.jpg" } };
            story.Hide();

            RectTransform ui = Example.Build.Canvas();
            ui.SetParent(page.transform);
            MatchClothUIController controller = ui.Add<MatchClothUIController>();
            page.uiController = controller;
            controller.btnHome = Example.Build.Image(ui, "BtnHome", -300, 500).transform as RectTransform;
            controller.btnMoregame = Example.Build.Image(ui, "BtnMoregame", -300, 380).transform as RectTransform;
            controller.btnStore = Example.Build.Image(ui, "BtnStore", 300, 500).transform as RectTransform;
            controller.m_WhiteMask = Example.Build.Stretch(Example.Build.Image(ui, "WhiteMask"));
            controller.m_WhiteMask.raycastTarget = false;
        }
    }
}
