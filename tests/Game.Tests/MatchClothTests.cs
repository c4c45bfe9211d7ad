/*
 * Covers the matching day, which is behind the purchase lock. Without the Full_Level purchase, the
 * store popup is up and both the intro and the story stay hidden. With it, the intro text and
 * sound play, the start story follows, and the view takes over. Starting the story by hand after
 * closing the store popup reaches the matching game. There, each top is dragged to its bottom, and
 * the five pairs set all five steps and unlock the next day.
 */
using Billing;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MatchClothTests : GameTest
    {
        /// <summary>
        /// Reads the bubble text directly, with no check that the bubble is showing.
        /// </summary>
        static string Dialog => EngineHost.Find("[DialogManager]/Dialog/Bubble/Text").GetComponent<Text>().text;

        [Fact]
        public void UnpaidTheDayStaysLockedAndItsIntroWaits()
        {
            EngineHost.LoadScene("MatchCloth");
            EngineHost.Wait(1);
            Assert.NotNull(IapPopUp.Instance);
            Assert.False(Find("MatchClothPage/UI/IntroPopup(Clone)").activeSelf);
            Assert.False(Find("MatchClothPage/Story").activeSelf);
        }

        [Fact]
        public void BoughtTheIntroThenTheStartStoryPlayAndHandOverToTheView()
        {
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.LoadScene("MatchCloth");
            EngineHost.Wait(1);
            Assert.Contains("first fashion meeting", Find("MatchClothPage/UI/IntroPopup(Clone)/Container/Text").GetComponent<Text>().text);
            Assert.Contains(EngineHost.AudioLog, s => s.Contains("JALTARIO/Level_MatchCloth/o13"));
            EngineHost.Wait(5.5f);
            Assert.True(Find("MatchClothPage/Story").activeSelf);
            EngineHost.Wait(1.5f);
            Assert.Equal("My first fashion meeting! Everyone brought their best outfits.", Dialog);
            EngineHost.Wait(8);
            Assert.False(Find("MatchClothPage/Story").activeSelf);
            Assert.True(Find("MatchClothPage/View").activeSelf);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void BehindTheLockTheStoryOpensTheGameWhosePairsFinishTheDay()
        {
            const string game = "MatchClothPage/UI/MatchClothPopup(Clone)/Container/";
            EngineHost.LoadScene("MatchCloth");
            EngineHost.Wait(1);
            Click("MatchClothPage/UI/IapPopUp(Clone)/Container/BtnClose", 1);
            MatchClothPageManager page = MatchClothPageManager.Instance;
            // Closing the store popup leaves the story off, so the test starts it through the
            // page's coroutine.
            page.StartCoroutine(page.StartStartStory());
            EngineHost.Wait(11);
            Assert.False(Find("MatchClothPage/Story").activeSelf);
            Vector3 top = Find(game + "Top0/DragTarget").transform.position;
            // Top0 dropped on Bottom6 is not a pair. It returns to its place and no step is set.
            Drag(game + "Top0", game + "Bottom6", 1);
            Assert.Equal(top, Find(game + "Top0/DragTarget").transform.position);
            Assert.False(page.STEP_1 || page.STEP_2);
            // Top i pairs with Bottom i+5, so Top0 goes to Bottom5 and Top4 to Bottom9.
            for (int i = 0; i < 5; i++)
            {
                Drag(game + "Top" + i, game + "Bottom" + (i + 5));
            }
            Assert.True(page.STEP_1 && page.STEP_2 && page.STEP_3 && page.STEP_4 && page.STEP_5);
            EngineHost.Wait(3.5f);
            Assert.Null(EngineHost.Find("MatchClothPage/UI/MatchClothPopup(Clone)"));
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            // The new map level is also left in the shared data, as 3.
            Assert.Equal(3, (int)BasePageManager.sharedData["UnlockedMap"]);
            Assert.NotNull(EngineHost.Find("MatchClothPage/UI/PresentPopup(Clone)"));
        }
    }
}
