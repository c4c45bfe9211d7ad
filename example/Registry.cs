using UnityEngine;

namespace Example
{
    /// <summary>Every scene and prefab of the game, registered once with the engine stand-in.</summary>
    public static class Registry
    {
        static bool s_Done;

        public static void RegisterAll()
        {
            if (s_Done) return;
            s_Done = true;
            Prefabs.Register();
            // Build order: the story, the map, then the levels in day order.
            StoryScene.Register();
            MapScene.Register();
            CureScene.Register();
            MatchClothScene.Register();
            MakeupScene.Register();
            DressupScene.Register();
            DecoNotebookScene.Register();
            BoxingScene.Register();
            DiningRoomScene.Register();
        }
    }
}
