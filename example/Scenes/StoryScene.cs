/*
 * Builds the Story scene, registered under the name Story. It creates a camera, the
 * [GlobalManager] object and a StoryPageManager. The page gets its background sprite, cartoon
 * animator and preload list, plus a canvas with a mask, a top picture, two texts and a skip button
 * wired to OnClickSkip.
 */
using ADFix;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The game's first scene: the opening cartoon, and the persistent [GlobalManager].</summary>
    public static class StoryScene
    {
        public static void Register() => EngineHost.RegisterScene("Story", Build);

        static void Build()
        {
            Example.Build.Camera();
            new GameObject("[GlobalManager]").AddComponent<GlobalManager>();

            StoryPageManager page = new GameObject("StoryPage").AddComponent<StoryPageManager>();
            Transform view = Example.Build.Go(page.transform, "View");
            SpriteRenderer bg = Example.Build.Sprite(view, "Bg");
            page.gameView = view;
            page.m_Bg = bg;
            page.m_StoryAnimator = Example.Build.Go(view, "Cartoon").Add<Animator>();
            // bg.jpg is both preloaded and named for the Bg sprite, and the image list is left
            // empty.
            page.m_SpriteRendererList = new[] { new SpriteRendererInfo { m_SpriteRenderer = bg, ImageName = "JALTARIO/Story/bg.jpg" } };
            page.m_ImageList = new ImageInfo[0];
            page.m_PreloadImageList = new[] { "JALTARIO/Story/bg.jpg" };

            RectTransform ui = Example.Build.Canvas();
            ui.SetParent(page.transform);
            page.m_Mask = Example.Build.Stretch(Example.Build.Image(ui, "Mask"));
            // The mask starts black at zero alpha and lets taps through, so it stays invisible
            // until its colour changes.
            page.m_Mask.color = new Color(0, 0, 0, 0);
            page.m_Mask.raycastTarget = false;
            page.txtTop = Example.Build.Ui(ui, "TxtTop", 0, 450, 700, 120).Add<RawImage>();
            page.txtInfo = Example.Build.Ui(ui, "TxtInfo", 0, -450, 700, 100).Add<Text>();
            page.m_TextInfo = Example.Build.Ui(ui, "TextInfo", 0, -350, 700, 100).Add<Text>();
            // The button calls the page's OnClickSkip, and the page keeps only its Image.
            page.btnSkip = Example.Build.Button(ui, "BtnSkip", 300, -480, page, "OnClickSkip").GetComponent<Image>();
        }
    }
}
