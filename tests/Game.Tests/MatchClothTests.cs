using Billing;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MatchClothTests : GameTest
    {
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
        public void TheEndStoryLeadsToTheLevelEndWhichOpensDayThreeAndTheReward()
        {
            EngineHost.LoadScene("MatchCloth");
            EngineHost.Wait(1);
            MatchClothPageManager page = MatchClothPageManager.Instance;
            page.StartCoroutine(page.StartEndStory());
            EngineHost.Wait(4.5f);
            Assert.False(Find("MatchClothPage/View").activeSelf);
            Assert.Equal("The boss loved my matches!", Dialog);
            EngineHost.Wait(12);
            Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(3, (int)BasePageManager.sharedData["UnlockedMap"]);
            Assert.NotNull(EngineHost.Find("MatchClothPage/UI/PresentPopup(Clone)"));
        }
    }
}
