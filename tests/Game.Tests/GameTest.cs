using System;
using System.IO;
using Example;
using JALTARIO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh start of the game for each test, with the example's registrations and its own PlayerPrefs folder.</summary>
    public abstract class GameTest : IDisposable
    {
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Registry.RegisterAll();
            EngineHost.Reset();
            EngineHost.DataPath = m_Data;
            // The game's own statics start afresh, as in a new process.
            BasePageManager.sharedData.Clear();
            UnlockManager.currentLv = 1;
            AdAutoAnchor.s_BannerIsShow = false;
            MapPageManager.s_DonotShowInterstitialAds = false;
        }

        /// <summary>A camera and a UI canvas, for what needs no scene of its own.</summary>
        protected static void Stage()
        {
            Build.Camera();
            Build.Canvas();
        }

        public virtual void Dispose()
        {
            Assert.Empty(EngineHost.Errors);
            EngineHost.Reset();
            if (Directory.Exists(m_Data)) Directory.Delete(m_Data, true);
        }

        /// <summary>A tap on the object, then the game runs wait seconds.</summary>
        protected static void Click(string path, float wait = 0)
        {
            EngineHost.Click(Find(path));
            EngineHost.Wait(wait);
        }

        /// <summary>A drag from the object onto the target, then the game runs wait seconds.</summary>
        protected static void Drag(string from, string to, float wait = 0)
        {
            EngineHost.Drag(Find(from), Find(to));
            EngineHost.Wait(wait);
        }

        protected static GameObject Find(string path) => EngineHost.Find(path) ?? throw new Exception("no object " + path);
    }
}
