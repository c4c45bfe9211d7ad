/*
 * Checks the story scene, the week map, and the ad and sound handling around them. The story moves
 * on to the map by itself or through its skip button. The map plays its first-visit or week-done
 * talk once, according to saved keys, and tapping an open day stores it and asks for that day's
 * scene. Other tests cover day unlocking and highlighting, the purchase event, the sound toggle
 * kept across a restart and the rate prompt. The last ones cover the interstitial shown on resume
 * and the banner that raises the panel.
 */
using System.Linq;
using Billing;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StoryMapAdsTests : GameTest
    {
        const string Days = "MapPage/View/Container/Levels/";
        /// <summary>
        /// Counted through the ad-show event. Only tests that call CountInterstitials add the
        /// handler.
        /// </summary>
        int m_Interstitials;

        void CountInterstitials() => PluginManager.Instance.OnAdsShowHandler += t => { if (t == AdType.Interstitial) m_Interstitials++; };

        static string Dialog => EngineHost.Find("[DialogManager]/Dialog/Bubble/Text")?.GetComponent<Text>().text;

        [Fact]
        public void WithoutATapTheStoryLeavesForTheMapAt25SecondsWithNoInterstitial()
        {
            EngineHost.LoadScene("Story");
            CountInterstitials();
            // The skip button is still scaled to zero at 13.9 s and has grown by 14.9 s. With no
            // tap, the scene changes between 24.9 s and 25.9 s.
            EngineHost.Wait(13.9f);
            Assert.Equal(Vector3.zero, Find("StoryPage/UI/BtnSkip").transform.localScale);
            EngineHost.Wait(1);
            Assert.True(Find("StoryPage/UI/BtnSkip").transform.localScale.x >= 1);
            EngineHost.Wait(10);
            Assert.Equal("Story", EngineHost.ActiveScene);
            EngineHost.Wait(1);
            Assert.Equal("Map", EngineHost.ActiveScene);
            Assert.Equal(0, m_Interstitials);
        }

        [Fact]
        public void TheSkipButtonLeavesForTheMapAndTakesNoSecondTap()
        {
            EngineHost.LoadScene("Story");
            EngineHost.Wait(15);
            GameObject skip = Find("StoryPage/UI/BtnSkip");
            EngineHost.Click(skip);
            // Right after the tap, a raycast at the button's point no longer hits it, so a second
            // tap cannot start the exit again. The map follows about a second later.
            Assert.NotEqual(skip, EngineHost.Raycast(EngineHost.ScreenPoint(skip)));
            EngineHost.Wait(0.5f);
            Assert.Equal("Story", EngineHost.ActiveScene);
            EngineHost.Wait(0.5f);
            Assert.Equal("Map", EngineHost.ActiveScene);
            Assert.Contains(EngineHost.AudioLog, s => s.Contains("JALTARIO/Story/story"));
        }

        [Fact]
        public void TheFirstMapVisitPlaysTheIntroTalkAndALaterOneTheWeekDoneTalkOnce()
        {
            EngineHost.LoadScene("Map");
            EngineHost.Wait(2);
            Assert.Equal("A message from the fashion studio: my first week starts today!", Dialog);
            EngineHost.Wait(4);
            Assert.Equal("Every day brings a new job. Tap Monday to begin!", Dialog);
            // The first visit saves frist_enter_map as 1, so the next load plays no talk.
            Assert.Equal(1, PlayerPrefs.GetInt("frist_enter_map"));
            Assert.Contains("state=1 ", EngineHost.Describe(Find("MapPage/View/Container/Girl")));
            EngineHost.Wait(4);
            Assert.False(Find("[DialogManager]/Dialog").activeSelf);

            EngineHost.LoadScene("Map");
            EngineHost.Wait(2);
            Assert.False(Find("[DialogManager]/Dialog").activeSelf);

            // A value of 1 brings the week-done talk. Once it has played, the value is saved as 2.
            PlayerPrefs.SetInt("FristCompleteAnimPlay", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(1);
            Assert.Equal("What a week! I made it through all seven days!", Dialog);
            EngineHost.Wait(10.5f);
            Assert.Equal("Come back and play any day again!", Dialog);
            Assert.Equal(2, PlayerPrefs.GetInt("FristCompleteAnimPlay"));
        }

        [Fact]
        public void TappingAnOpenDayStoresItAndAsksForItsLevel()
        {
            string asked = null;
            // MissingScene catches a request for a scene the host lacks, so the test sees which
            // level was asked for. The ?? also covers the case where the scene does load.
            EngineHost.MissingScene = name => asked = name;
            UnlockManager.instance.SetMapLevel(2);
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            EngineHost.Click(Find(Days + "D2"));
            // One block layer holds input while the day loads.
            Assert.Equal(1, BlockLayer.Count);
            EngineHost.Wait(2);
            Assert.Equal("MatchCloth", asked ?? EngineHost.ActiveScene);
            Assert.Equal(2, UnlockManager.currentLv);
            // After a Reset the chosen day is still found in PlayerPrefs.
            EngineHost.Reset();
            Assert.Equal(2, PlayerPrefs.GetInt("currentLv"));
            EngineHost.MissingScene = null;
        }

        [Fact]
        public void ALockedDayOrTheBackgroundTakesNoTap()
        {
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            // D3 is locked at the default map level, and the drag area is background, so neither
            // tap starts loading or shows the press tips.
            EngineHost.Click(Find(Days + "D3"));
            EngineHost.Click(Find("MapPage/View/Container/DragArea"));
            EngineHost.Wait(2);
            Assert.Equal(0, BlockLayer.Count);
            Assert.Null(EngineHost.Find("Loading(Clone)"));
            Assert.False(Find("MapPage/View/Container/PressTips").activeSelf);
        }

        [Fact]
        public void TheCurrentDayIsHighlightedAndAnUnlockedDayRevealed()
        {
            UnlockManager.currentLv = 1;
            // An UnlockedMap of 2 marks day 2 as newly opened. Its collider stays off at 0.5 s and
            // is on after the reveal, with the together particle played once, while day 1, the
            // current day, shows its highlighted sprite.
            BasePageManager.sharedData["UnlockedMap"] = 2;
            UnlockManager.instance.SetMapLevel(2);
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(0.5f);
            Assert.Equal("Mon_s", Find(Days + "D1").GetComponent<SpriteRenderer>().sprite.name);
            Assert.False(Find(Days + "D2").GetComponent<Collider2D>().enabled);
            EngineHost.Wait(2);
            Assert.True(Find(Days + "D2").GetComponent<Collider2D>().enabled);
            Assert.Contains("plays=1", EngineHost.Describe(MapPageManager.Instance.togetherParticle.gameObject));
        }

        [Fact]
        public void ThePurchaseEventOpensEveryDay()
        {
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Store.SetPurchasedForTest("Full_Level");
            Assert.True(Find(Days + "D7").GetComponent<Collider2D>().enabled);
        }

        [Fact]
        public void TheSoundToggleMutesAndIsRememberedAfterARestart()
        {
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            EngineHost.Click(Find("MapPage/UI/Panel/BtnSound"));
            Assert.Equal(0, AudioListener.volume);
            // Reset puts the volume back to 1 until the first sound plays, which brings the saved
            // mute back.
            EngineHost.Reset();
            Assert.Equal(1, AudioListener.volume);
            AudioManager.Instance.PlaySoundEffect("JALTARIO/UI/magic");
            Assert.Equal(0, AudioListener.volume);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Assert.True(Find("MapPage/UI/Panel/BtnSound").GetComponent<Toggle>().isOn);
        }

        [Theory]
        [InlineData(0, false, false)]
        [InlineData(3, false, true)]
        [InlineData(3, true, false)]
        public void TheRatePromptOpensAfterEveryThirdFinishedLevelUntilUsed(int finished, bool used, bool opens)
        {
            // The cases are no finished levels, three finished, and three finished with the rate
            // used. Only the middle case opens the prompt, and tapping Rate marks it used.
            for (int i = 0; i < finished; i++) UnlockManager.instance.SaveLvCompleteCount();
            if (used) UnlockManager.instance.SetRateused();
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(4);
            Assert.Equal(opens, EngineHost.Find("MapPage/UI/RateUsPopUpAuto(Clone)") != null);
            if (!opens) return;
            EngineHost.Click(Find("MapPage/UI/RateUsPopUpAuto(Clone)/Container/BtnRate"));
            Assert.True(UnlockManager.instance.GetRateused());
        }

        [Fact]
        public void OnResumeAnInterstitialHoldsInputUntilItCloses()
        {
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Story");
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            // The foreground message acts as a resume. An interstitial shows and one block layer
            // holds input, released by 2.1 s.
            EngineHost.Send(Find("[GlobalManager]"), "OnApplicationWillEnterForeground");
            Assert.Equal(1, BlockLayer.Count);
            Assert.True(PluginManager.Instance.CheckScreenAdIsShowed());
            EngineHost.Wait(2.1f);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void NoInterstitialOnResumeInTheStoryOrOnceTheFullGameIsBought()
        {
            EngineHost.LoadScene("Story");
            EngineHost.Frame();
            EngineHost.Send(Find("[GlobalManager]"), "OnApplicationWillEnterForeground");
            Assert.False(PluginManager.Instance.CheckScreenAdIsShowed());

            // Once the game is bought, a resume on the map neither shows an ad nor blocks input.
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.LoadScene("Map");
            EngineHost.Frame();
            EngineHost.Send(Find("[GlobalManager]"), "OnApplicationWillEnterForeground");
            Assert.Equal(0, BlockLayer.Count);
            Assert.False(PluginManager.Instance.CheckScreenAdIsShowed());
        }

        [Fact]
        public void TheBannerRaisesThePanelAlsoInAMapLoadedWhileItShowsAndLetsItGoWhenBought()
        {
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(0.1f);
            // While the banner shows, the panel's size delta is 100 less in height, also in a map
            // loaded during the banner. The purchase event gives the space back by the next frame.
            Assert.Equal(new Vector2(0, -100), ((RectTransform)Find("MapPage/UI/Panel").transform).sizeDelta);
            EngineHost.LoadScene("Map");
            EngineHost.Frame();
            Assert.Equal(new Vector2(0, -100), ((RectTransform)Find("MapPage/UI/Panel").transform).sizeDelta);
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.Frame();
            Assert.Equal(Vector2.zero, ((RectTransform)Find("MapPage/UI/Panel").transform).sizeDelta);
        }
    }
}
