using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The prefabs the scripts load by path, each with only what the scripts look up, and blank art.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
            EngineHost.RegisterPrefab("JALTARIO/IOSResumeBlockLayer", () =>
            {
                RectTransform root = Build.Canvas("IOSResumeBlockLayer", 100);
                Image mask = Build.Stretch(Build.Image(root, "Mask"));
                mask.color = Color.black;
                Image image = Build.Image(root, "Image", 0, 0, 400, 400);
                root.Add<IOSResumeBlockLayer>().With("mask", mask).With("image", image);
                return root.gameObject;
            });
        }
    }
}
