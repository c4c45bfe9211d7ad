/*
 * Checks the shared page, popup, blocker, save and purchase framework, partly through a small
 * TestPage scene registered beside the game's own scenes. TestPage writes its lifecycle steps to a
 * static log, so one test can check that preloading finishes before Init and that the loading
 * screen has faded before OnLoadingRemoved. The other tests cover popup close events, the
 * BlockLayer's show and remove counting, progress restored after a restart, the scene lock waiting
 * on a purchase, and the praise sound pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using Example;
using JALTARIO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests : GameTest
    {
        /// <summary>A page that records its lifecycle.</summary>
        class TestPage : GamePageManager
        {
            /// <summary>
            /// Static, so it outlives each page; only the lifecycle test reads it, and it clears it
            /// first.
            /// </summary>
            public static List<string> s_Log = new List<string>();
            void Awake() { s_Log.Add("Awake"); }
            /// <summary>
            /// Logs whether the preloaded sprite is present, so "Init True" proves preloading ran
            /// before Init.
            /// </summary>
            protected override void Init() { s_Log.Add("Init " + loadedSprite.ContainsKey("JALTARIO/Test/a.png")); }
            protected override void PreLoadComplete() { s_Log.Add("PreLoadComplete"); base.PreLoadComplete(); }
            /// <summary>
            /// Logs the mask's alpha; an expected value of 0 means the mask still exists but has
            /// fully faded.
            /// </summary>
            protected override void OnLoadingRemoved() { s_Log.Add("OnLoadingRemoved, screen alpha " + EngineHost.Find("Loading(Clone)/Mask")?.GetComponent<UnityEngine.UI.Image>().color.a); }
            /// <summary>
            /// Asks the lock for day 4's level name and passes onReady through as its callback.
            /// </summary>
            public void Lock(Action onReady) { ShowSceneLock(UnlockManager.LEVEL_NAME_LIST[UnlockManager.LEVEL_4], onReady); }
        }

        static FrameworkTests()
        {
            // After the game's scenes, so that the Story keeps build index 0 whichever class runs first.
            Registry.RegisterAll();
            // The scene holds just a camera, a canvas and the page, with one image to preload.
            EngineHost.RegisterScene("TestPage", () =>
            {
                Build.Camera();
                Build.Canvas();
                new GameObject("Page").AddComponent<TestPage>().m_PreloadImageList = new[] { "JALTARIO/Test/a.png" };
            });
        }

        [Fact]
        public void APageLoadedThroughLoadingPreloadsThenInitsThenStartsOnceTheScreenIsGone()
        {
            TestPage.s_Log.Clear();
            Stage();
            Loading.Create("TestPage", false);
            EngineHost.Wait(2);
            // Expected order: Awake, then Init with the image loaded, then PreLoadComplete, then
            // OnLoadingRemoved once the screen is transparent.
            Assert.Equal(new[] { "Awake", "Init True", "PreLoadComplete", "OnLoadingRemoved, screen alpha 0" }, TestPage.s_Log);
            Assert.Equal("TestPage", EngineHost.ActiveScene);
            Assert.Null(EngineHost.Find("Loading(Clone)"));
            Assert.Same(EngineHost.Find("Page").GetComponent<TestPage>(), GamePageManager.gamePageInstance);
        }

        [Fact]
        public void APopupRaisesOnCloseOnceAfterCloseHasReturnedAndIsThenDestroyed()
        {
            Stage();
            RateUsPopUpAuto popup = BasePopUp.Show<RateUsPopUpAuto>("RateUsPopUpAuto");
            Assert.Equal("UI", popup.transform.parent.name);
            EngineHost.Wait(0.5f);
            int closed = 0;
            popup.Close();
            // The listener is added after the first Close yet still fires, and the second Close
            // does not fire it again.
            popup.onCloseEvent.AddListener(() => closed++);
            popup.Close();
            EngineHost.Wait(0.5f);
            Assert.Equal(1, closed);
            Assert.True(popup == null);
            // Asking for this popup name as a different type returns null.
            Assert.Null(BasePopUp.Show<IntroPopup>("RateUsPopUpAuto"));
        }

        [Fact]
        public void BlockLayerTakesTapsUntilEveryShowHasItsRemove()
        {
            Stage();
            Vector2 centre = new Vector2(384, 568);
            BlockLayer.Show("BlockLayer2");
            BlockLayer.Show("BlockLayer2");
            Assert.Equal("Block", EngineHost.Raycast(centre).name);
            // Two shows need two removes: after one removal the count is 1 and taps are still
            // blocked.
            BlockLayer.Remove();
            EngineHost.Frame();
            Assert.Equal(1, BlockLayer.Count);
            Assert.Equal("Block", EngineHost.Raycast(centre).name);
            // A delayed remove of 1 second still holds at 0.9 seconds and is gone by 1.1.
            BlockLayer.Remove(1f);
            EngineHost.Wait(0.9f);
            Assert.Equal(1, BlockLayer.Count);
            EngineHost.Wait(0.2f);
            Assert.Equal(0, BlockLayer.Count);
            Assert.Null(EngineHost.Raycast(centre));
            // An extra Remove at zero does not push the count below zero, so the next Show gives
            // exactly 1.
            BlockLayer.Remove();
            BlockLayer.Show("BlockLayer2");
            Assert.Equal(1, BlockLayer.Count);
        }

        [Fact]
        public void ProgressIsKeptAcrossARestart()
        {
            UnlockManager.instance.SetMapLevel(3);
            // Called twice, so the saved completion count is 2.
            UnlockManager.instance.SaveLvCompleteCount();
            UnlockManager.instance.SaveLvCompleteCount();
            UnlockManager.currentLv = 2;
            UnlockManager.instance.SaveCurrentlv();
            UnlockManager.instance.SetRateused();
            EngineHost.Quit();
            EngineHost.Reset();
            // currentLv is reset here, so reading 2 afterwards proves it was reloaded from the
            // saved value.
            UnlockManager.currentLv = 1;

            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(2, UnlockManager.instance.GetLvCompleteCount());
            Assert.Equal(2, UnlockManager.currentLv);
            Assert.True(UnlockManager.instance.GetRateused());
        }

        [Fact]
        public void TheSceneLockHoldsWhileUnpaidAndOpensForAPurchase()
        {
            EngineHost.LoadScene("TestPage");
            EngineHost.Wait(0.5f);
            TestPage page = EngineHost.Find("Page").GetComponent<TestPage>();
            int ready = 0;
            page.Lock(() => ready++);
            EngineHost.Wait(0.5f);
            Assert.NotNull(IapPopUp.Instance);
            // Pressing Buy alone does not call onReady; only a completed purchase does.
            EngineHost.Click(EngineHost.Find("UI/IapPopUp(Clone)/Container/BtnBuy"));
            EngineHost.Wait(0.5f);
            Assert.Equal(0, ready);
            Assert.NotNull(IapPopUp.Instance);

            Store.SetPurchasedForTest("Full_Level");
            EngineHost.Wait(0.5f);
            Assert.Equal(1, ready);
            Assert.Null(IapPopUp.Instance);
            // The purchase unlocks every level.
            Assert.Equal(UnlockManager.LEVEL_NAME_LIST.Length, UnlockManager.instance.GetUnlockMapLevel());
            // Once paid, the lock calls onReady straight away, with no wait in between.
            page.Lock(() => ready++);
            Assert.Equal(2, ready);
        }

        [Fact]
        public void ClosingTheSceneLockUnpaidLeavesTheLevelUnstarted()
        {
            EngineHost.LoadScene("TestPage");
            EngineHost.Wait(0.5f);
            int ready = 0;
            EngineHost.Find("Page").GetComponent<TestPage>().Lock(() => ready++);
            EngineHost.Wait(0.5f);
            EngineHost.Click(EngineHost.Find("UI/IapPopUp(Clone)/Container/BtnClose"));
            EngineHost.Wait(1);
            Assert.Null(IapPopUp.Instance);
            Assert.Equal(0, ready);
            Assert.Equal("TestPage", EngineHost.ActiveScene);
        }

        [Fact]
        public void ThePraisePoolPlaysEachOfItsSoundsOnceARoundAndNothingElse()
        {
            EngineHost.LoadScene("TestPage");
            EngineHost.Wait(0.5f);
            GamePageManager page = GamePageManager.gamePageInstance;
            // With no sounds set, nothing plays.
            page.PlayRandomSound();
            Assert.Empty(EngineHost.AudioLog);
            page.SetSounds("Common/nice", "Common/great", "Common/cool");
            var rounds = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                page.PlayRandomSound("default");
                // The sound name is taken as the second space-separated word of the log entry.
                rounds.Add(EngineHost.AudioLog.Last().Split(' ')[1]);
            }
            // Each round of three plays every sound once, in any order.
            Assert.Equal(new[] { "Common/cool", "Common/great", "Common/nice" }, rounds.Take(3).OrderBy(s => s));
            Assert.Equal(new[] { "Common/cool", "Common/great", "Common/nice" }, rounds.Skip(3).OrderBy(s => s));
        }
    }
}
