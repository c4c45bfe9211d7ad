/*
 * Drives the Boxing scene through EngineHost and checks the scene objects, the audio log and
 * BoxingPageManager's STEP flags, with one xUnit fact for each path through the level. Helpers
 * build full object paths from the Ui, Room, Slots and Icons prefixes. Play puts a fact at the
 * tool bar of a bought level, and most step facts build on it: step 1 opens tool 2, and steps 1 to
 * 4 open tool 5. A fixed EngineHost.Wait follows each action so that tweens, animations and popups
 * have finished before the assertions read state. Facts about one popup or component show it right
 * after loading the scene and skip the play-through.
 */
using System.Linq;
using Billing;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Find, Click, Stage and a Drag come from GameTest; the Drag below is declared with new and
    /// hides the inherited one inside this class.
    /// </summary>
    public class BoxingTests : GameTest
    {
        /// <summary>
        /// Slots is built on Room and Icons on Ui, so a moved node needs only these constants
        /// changed; the trailing slashes let facts append child names directly.
        /// </summary>
        const string Ui = "BoxingPage/UI/", Room = "BoxingPage/Game/Container/", Slots = Room + "Girl/slots/";
        const string Icons = Ui + "SecondBar/ScrollBar/Viewport/Content/SelectIcons/";

        /// <summary>
        /// Read on every use rather than cached, so a fact that reloads the scene, as
        /// EitherEndingsSkipGoesStraightToTheReward does by calling Play twice, reads whatever
        /// Instance holds after the reload.
        /// </summary>
        static BoxingPageManager Page => BoxingPageManager.Instance;
        /// <summary>
        /// Uses activeSelf, not activeInHierarchy, so a child whose own flag is on reads as on even
        /// when a parent is off.
        /// </summary>
        static bool On(string path) => Find(path).activeSelf;
        /// <summary>
        /// Returns EngineHost's text description of an object; the facts only search it for
        /// substrings such as a sprite file name or "state=..." and "plays=...".
        /// </summary>
        static string Look(string path) => EngineHost.Describe(Find(path));
        /// <summary>
        /// EngineHost.Find with ?. makes Dialog null, instead of throwing, when the bubble text
        /// object is absent.
        /// </summary>
        static string Dialog => EngineHost.Find("[DialogManager]/Dialog/Bubble/Text")?.GetComponent<Text>().text;
        /// <summary>
        /// A tool counts as open when the BaseTool component on FirstBar/ToolN is enabled.
        /// </summary>
        static bool ToolOpen(int n) => Find(Ui + "FirstBar/Tool" + n).GetComponent<BaseTool>().enabled;

        /// <summary>Bought: the lock opens at once, the intro plays, the opening story is skipped, the tool bar comes in.</summary>
        static void Play()
        {
            // The purchase is set before the scene loads, so the scene starts already bought.
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.LoadScene("Boxing");
            // Waits out the intro and then skips the story. Unaided, the bought path in the second
            // fact needs about 26 s to reach the game (1 + 1 + 12 + 12).
            EngineHost.Wait(11.2f);
            EngineHost.Click(Find(Ui + "BtnStorySkip"));
            // 2.5 s lets the tool bar slide in; facts then expect FirstBar at x 85.
            EngineHost.Wait(2.5f);
        }

        /// <summary>
        /// Drags by path and always waits afterwards, 1 s by default, so the next assertion sees
        /// the settled result.
        /// </summary>
        static new void Drag(string tool, string target, float wait = 1)
        {
            EngineHost.Drag(Find(tool), Find(target));
            EngineHost.Wait(wait);
        }

        /// <summary>Tool 1 on the girl opens the bar; the ornament tab is on first.</summary>
        static void OpenBar() => Drag(Ui + "FirstBar/Tool1", Room + "BodyTarget", 2.5f);

        /// <summary>
        /// Reaches step 1 by the shortest route for facts about later steps; the 1.5 s after
        /// closing lets the bars finish moving before the next drag.
        /// </summary>
        static void Step1ByOrnament()
        {
            OpenBar();
            Click(Icons + "Deco/Icon2");
            Click(Icons + "Deco/BtnClose", 1.5f);
        }

        [Fact]
        public void UnpaidTheLockShowsAndClosingItLeavesTheDayUnstarted()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(1);
            // Without the purchase, the IAP popup is up one second after load.
            Assert.NotNull(IapPopUp.Instance);
            Click(Ui + "IapPopUp(Clone)/Container/BtnClose", 4);
            Assert.Null(IapPopUp.Instance);
            // Four seconds after the lock closes, o40 has still not played; it plays only on the
            // bought path checked in the next fact.
            Assert.DoesNotContain(EngineHost.AudioLog, s => s.Contains("Level_Boxing/o40"));
        }

        [Fact]
        public void BuyingAtTheLockUnlocksThePaidIconsThenTheIntroAndTheOpeningStoryLeadToTheGame()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(1);
            // Cloth/Icon3 is locked before the purchase and unlocked right after
            // SetPurchasedForTest with no wait between, so the icons react to the purchase at
            // once.
            Assert.True(Find(Ui + "SelectIcons/Cloth/Icon3").GetComponent<ToolIconButton>().m_IsLocked);
            Store.SetPurchasedForTest("Full_Level");
            Assert.False(Find(Ui + "SelectIcons/Cloth/Icon3").GetComponent<ToolIconButton>().m_IsLocked);
            Assert.False(Find(Ui + "SelectIcons/Deco/Icon3/Lock").activeSelf);
            EngineHost.Wait(1);
            // About one second after buying, the intro popup shows the day text.
            Assert.StartsWith("Day 6", Find(Ui + "IntroPopup(Clone)/Container/Text").GetComponent<Text>().text);
            // Timeline after buying: the story dialog is up by about 13 s with Game still off, and
            // only after 12 s more is Game on with the story and dialog hidden.
            EngineHost.Wait(12);
            Assert.Equal("I can't stop thinking about them, and my work is a mess.", Dialog);
            Assert.Equal(Vector3.one, Find("BoxingPage/Story/StartStory").transform.localScale);
            Assert.False(On("BoxingPage/Game"));
            EngineHost.Wait(12);
            Assert.True(On("BoxingPage/Game"));
            Assert.False(On("BoxingPage/Story"));
            Assert.False(Find("[DialogManager]/Dialog").activeSelf);
            // The third argument of Assert.Equal here is a precision in decimal places, not a
            // tolerance.
            Assert.Equal(85, ((RectTransform)Find(Ui + "FirstBar").transform).anchoredPosition.x, 1);
            Assert.Contains(EngineHost.AudioLog, s => s.Contains("Level_Boxing/o40"));
        }

        [Fact]
        public void AnOrnamentThenClosingTheBarCompletesStep1OpensToolTwoAndBringsTheToolsBack()
        {
            Play();
            // Right after Play, tool 2 is shut while tools 3 and 4 are open, because tool 2 waits
            // for step 1.
            Assert.False(ToolOpen(2));
            Assert.True(ToolOpen(3) && ToolOpen(4));
            OpenBar();
            Assert.True(On(Icons + "Deco"));
            Click(Icons + "Deco/Icon2");
            // Choosing an ornament puts deco2.png on the room's Deco at once, before the bar is
            // closed.
            Assert.Contains("deco2.png", Look(Room + "Deco"));
            // Closing the bar after a choice is what sets STEP_1;
            // ClosingTheBarBeforeChoosingDoesNothing shows that closing without a choice does not.
            Click(Icons + "Deco/BtnClose", 1.5f);
            Assert.True(Page.STEP_1);
            Assert.True(ToolOpen(2));
            // Tool 5 stays shut with only step 1 done.
            Assert.False(ToolOpen(5));
            Assert.False(On(Ui + "SecondBar"));
            Assert.Equal(85, ((RectTransform)Find(Ui + "FirstBar").transform).anchoredPosition.x, 1);
            Assert.Equal(0, BlockLayer.Count);
            // BlockLayer is back to 0 and QuanpingParticle has played exactly once.
            Assert.Contains("plays=1", Look("BoxingPage/QuanpingParticle"));
        }

        [Fact]
        public void AnOutfitFromTheClothTabDressesHerAndClosingItCompletesStep1()
        {
            Play();
            OpenBar();
            // Switching to TabCloth hides the Deco group.
            Click(Icons + "TabCloth");
            Assert.False(On(Icons + "Deco"));
            Click(Icons + "Cloth/Icon3");
            // Outfit 3 sets both halves, y3_0 on ClothUp and y3_1 on ClothDown, and the Sparkle
            // plays once.
            Assert.Contains("y3_0.png", Look(Room + "Girl/ClothUp"));
            Assert.Contains("y3_1.png", Look(Room + "Girl/ClothDown"));
            Assert.Contains("plays=1", Look(Room + "Girl/ClothUp/Sparkle"));
            Click(Icons + "Cloth/BtnClose", 1.5f);
            Assert.True(Page.STEP_1);
            Assert.True(ToolOpen(2));
        }

        [Fact]
        public void ClosingTheBarBeforeChoosingDoesNothing()
        {
            Play();
            OpenBar();
            // With nothing chosen, closing leaves STEP_1 false and keeps the second bar and its
            // close button on.
            Click(Icons + "Deco/BtnClose", 1.5f);
            Assert.False(Page.STEP_1);
            Assert.True(On(Ui + "SecondBar"));
            Assert.True(On(Icons + "Deco/BtnClose"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheClosetPuzzleCompletesStep1OnTheFifthPartNotTheFourth()
        {
            Play();
            // Clicking the closet opens it and shows ClearClosetPopup.
            Click(Room + "Closet", 1);
            Assert.Contains("state=Open", Look(Room + "Closet"));
            string p = Ui + "ClearClosetPopup(Clone)/Container/";
            // Four of the five parts are placed, 2 s each, and the popup is still up with step 1
            // unset.
            for (int i = 1; i <= 4; i++) Drag(p + "Parts/Part" + i, p + "Targets/Part" + i, 2);
            Assert.False(Page.STEP_1);
            Assert.NotNull(EngineHost.Find(Ui + "ClearClosetPopup(Clone)"));
            // The fifth drag gets 5 s so that the popup has closed before the assertions run.
            Drag(p + "Parts/Part5", p + "Targets/Part5", 5);
            Assert.True(Page.STEP_1);
            Assert.True(ToolOpen(2));
            Assert.Null(EngineHost.Find(Ui + "ClearClosetPopup(Clone)"));
            // A finished puzzle leaves the closet open.
            Assert.Contains("state=Open", Look(Room + "Closet"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheClosetPuzzleClosedEarlyShutsTheClosetUnlessStep1IsSet()
        {
            Play();
            Click(Room + "Closet", 1);
            // Closed early before step 1, the closet goes back to Close.
            Click(Ui + "ClearClosetPopup(Clone)/Container/BtnClose", 1);
            Assert.Contains("state=Close", Look(Room + "Closet"));
            // Once step 1 is set by an ornament, closing the puzzle early leaves the closet Open
            // and removes the popup.
            Step1ByOrnament();
            Click(Room + "Closet", 1);
            Click(Ui + "ClearClosetPopup(Clone)/Container/BtnClose", 1);
            Assert.Contains("state=Open", Look(Room + "Closet"));
            Assert.Null(EngineHost.Find(Ui + "ClearClosetPopup(Clone)"));
        }

        [Fact]
        public void ToolTwoOpensTheHairPopupWhoseThreeStepsRestyleTheHair()
        {
            Play();
            Step1ByOrnament();
            // Tool 2 needs step 1, hence Step1ByOrnament; dropped on HeadTarget it shows
            // MakeHairPopup.
            Drag(Ui + "FirstBar/Tool2", Room + "HeadTarget", 1.5f);
            string p = Ui + "MakeHairPopup(Clone)/Container/";
            // Each correct drag moves the popup one page on: Comb shows Step1, then Dryer, then
            // Clip. The clip's wait is only 0.6 s so that Step3 can be seen before the popup
            // closes after 1.5 s more.
            Drag(p + "Step0/Comb", p + "Step0/Target");
            Assert.True(On(p + "Step1"));
            Drag(p + "Step1/Dryer", p + "Step1/Target");
            Drag(p + "Step2/Clip", p + "Step2/Target", 0.6f);
            Assert.True(On(p + "Step3"));
            EngineHost.Wait(1.5f);
            Assert.Null(EngineHost.Find(Ui + "MakeHairPopup(Clone)"));
            Assert.True(Page.STEP_2);
            // Finishing sets STEP_2 and turns on hair and fadai while hair2 stays off.
            Assert.True(On(Slots + "hair/hair") && On(Slots + "fadai/fadai"));
            Assert.False(On(Slots + "hair/hair2"));
        }

        [Fact]
        public void TheHairPopupAlsoFinishesOnAnotherLevelsPage()
        {
            // Stage comes from GameTest. The popup then runs over a hand-built GamePageManager
            // given a quanpingsmallParticle, and its paths start at UI/ rather than
            // BoxingPage/UI/. The 0.1 s wait lets the new component start before the popup is
            // shown.
            Stage();
            GamePageManager page = new GameObject("Page").AddComponent<GamePageManager>();
            page.quanpingsmallParticle = new GameObject("Particle").AddComponent<ParticleSystem>();
            EngineHost.Wait(0.1f);
            BasePopUp.Show<MakeHairPopup>("MakeHairPopup");
            EngineHost.Wait(0.5f);
            string p = "UI/MakeHairPopup(Clone)/Container/";
            Drag(p + "Step0/Comb", p + "Step0/Target");
            Drag(p + "Step1/Dryer", p + "Step1/Target");
            // The clip's drag waits the full 1.5 s at once, since Step3 is not checked here.
            Drag(p + "Step2/Clip", p + "Step2/Target", 1.5f);
            Assert.Null(EngineHost.Find("UI/MakeHairPopup(Clone)"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheGlovesGoOnOnceForStep3()
        {
            Play();
            // Tool 3 needs no earlier step. One drop on HandsTarget sets STEP_3, swaps the shou
            // slots for the shoutao ones and disables the tool's CollisionTriggerTool, so it works
            // only once.
            Drag(Ui + "FirstBar/Tool3", Room + "HandsTarget");
            Assert.True(Page.STEP_3);
            Assert.True(On(Slots + "shoutao1/shoutao1") && On(Slots + "shoutao20/shoutao20"));
            Assert.False(On(Slots + "shou1/shou1") || On(Slots + "shou2/shou2"));
            Assert.False(Find(Ui + "FirstBar/Tool3").GetComponent<CollisionTriggerTool>().enabled);
        }

        [Fact]
        public void TheBagHangsFromTheHookAndItsStickerCompletesStep4()
        {
            Play();
            // Tool 4 on the hook hangs the bag, shows Plate and slides FirstBar out to x -90; step
            // 4 still waits for the sticker.
            Drag(Ui + "FirstBar/Tool4", Room + "HookTarget");
            Assert.True(On(Slots + "big1/big"));
            Assert.True(On(Ui + "Plate"));
            Assert.Equal(-90, ((RectTransform)Find(Ui + "FirstBar").transform).anchoredPosition.x, 1);
            Assert.False(Page.STEP_4);
            // The sticker on the bag sets STEP_4, shows tiezhi, hides Plate and brings FirstBar
            // back to x 85.
            Drag(Ui + "Plate/Sticker", Slots + "big1/big");
            Assert.True(Page.STEP_4);
            Assert.True(On(Slots + "tiezhi/tiezhi"));
            Assert.False(On(Ui + "Plate"));
            Assert.Equal(85, ((RectTransform)Find(Ui + "FirstBar").transform).anchoredPosition.x, 1);
        }

        [Fact]
        public void ToolFiveOpensOnlyAfterStepsOneToFourAndItsPunchesFinishTheLevel()
        {
            Play();
            Step1ByOrnament();
            Drag(Ui + "FirstBar/Tool2", Room + "HeadTarget", 1.5f);
            string p = Ui + "MakeHairPopup(Clone)/Container/";
            Drag(p + "Step0/Comb", p + "Step0/Target");
            Drag(p + "Step1/Dryer", p + "Step1/Target");
            Drag(p + "Step2/Clip", p + "Step2/Target", 1.5f);
            Drag(Ui + "FirstBar/Tool3", Room + "HandsTarget");
            // With steps 1 to 3 done but not step 4, clicking tool 5 does not open BoxingGame.
            Click(Ui + "FirstBar/Tool5", 1);
            Assert.False(On(Ui + "BoxingGame"));

            Drag(Ui + "FirstBar/Tool4", Room + "HookTarget");
            Drag(Ui + "Plate/Sticker", Slots + "big1/big");
            Assert.True(ToolOpen(5));
            Click(Ui + "FirstBar/Tool5", 1);
            Assert.True(On(Ui + "BoxingGame"));
            // The counter reads hits over 6: five hits give "5 / 6" with STEP_5 still false, and
            // the sixth hit, followed by 2 s, closes BoxingGame.
            for (int i = 0; i < 5; i++) Click(Ui + "BoxingGame/Bag");
            Assert.Equal("5 / 6", Find(Ui + "BoxingGame/Count").GetComponent<Text>().text);
            Assert.False(Page.STEP_5);
            Click(Ui + "BoxingGame/Bag", 2);
            Assert.False(On(Ui + "BoxingGame"));
            // The sixth hit starts newAnimation on the girl and holds one BlockLayer. STEP_5 is
            // set only 12 s later, when she is back in breath.
            Assert.Contains("state=newAnimation", Look(Room + "Girl"));
            Assert.True(On(Slots + "shoutao2/shoutao2"));
            Assert.Equal(1, BlockLayer.Count);
            EngineHost.Wait(12);
            Assert.True(Page.STEP_5);
            Assert.Contains("state=breath", Look(Room + "Girl"));
            // All five steps show the level-complete button; its end story leads to the reward.
            EngineHost.Wait(1);
            // There is no reward yet, and the completion count is still 0 before the button is
            // pressed.
            Assert.Null(EngineHost.Find(Ui + "PresentPopup(Clone)"));
            Assert.Equal(0, UnlockManager.instance.GetLvCompleteCount());
            // 25 s covers the whole end story. Completing this level unlocks map level 7, stores 7
            // in sharedData and counts one completion.
            Click(Ui + "BtnLevelComplete", 25);
            Assert.Equal(7, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(7, BasePageManager.sharedData["UnlockedMap"]);
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            // OK on the reward returns to the Map scene.
            Click(Ui + "PresentPopup(Clone)/Container/BtnOk", 4);
            Assert.Equal("Map", EngineHost.ActiveScene);
        }

        [Fact]
        public void EitherEndingsSkipGoesStraightToTheReward()
        {
            Play();
            // Shows the level-complete button directly instead of doing all five steps.
            Page.ShowLevelCompleteButton();
            EngineHost.Wait(0.5f);
            Click(Ui + "BtnLevelComplete", 3.5f);
            Assert.True(On("BoxingPage/Story"));
            Assert.Equal("Phew! I feel so much better now.", Dialog);
            // Skipping the ending story hides the dialog, shows the reward and still unlocks level
            // 7.
            Click(Ui + "BtnStorySkip", 2.5f);
            Assert.False(Find("[DialogManager]/Dialog").activeSelf);
            Assert.NotNull(EngineHost.Find(Ui + "PresentPopup(Clone)"));
            Assert.Equal(7, UnlockManager.instance.GetUnlockMapLevel());

            // Play reloads the scene for the second ending, the in-game end story, which runs as
            // the girl's EndStory state; BtnSkip sets her speed to 0 and shows the reward.
            Play();
            Page.m_GameController.StartEndStoryInGameView();
            Assert.Contains("state=EndStory", Look(Room + "Girl"));
            EngineHost.Wait(1);
            Click(Ui + "BtnSkip", 2.5f);
            Assert.Contains("speed=0", Look(Room + "Girl"));
            Assert.NotNull(EngineHost.Find(Ui + "PresentPopup(Clone)"));
        }

        [Fact]
        public void TheEndCardTypesTheEndThenGoesBackToTheMap()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(1);
            // Nothing starts it in the game; a try calls it the same way.
            Page.StartCoroutine((System.Collections.IEnumerator)typeof(BoxingPageManager)
                .GetMethod("ShowNextStory", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Page, null));
            // ShowNextStory is non-public, so it is found by reflection and its IEnumerator is run
            // as a coroutine on the page. After 2.5 s the card shows comic.png with "The End!" in
            // Text2 and Text off, and 8 s later the active scene is Map.
            EngineHost.Wait(2.5f);
            Assert.Contains("comic.png", Look(Ui + "NextStory/Bg"));
            Assert.Equal("The End!", Find(Ui + "NextStory/Text2").GetComponent<Text>().text);
            Assert.False(On(Ui + "NextStory/Text"));
            EngineHost.Wait(8);
            Assert.Equal("Map", EngineHost.ActiveScene);
        }

        [Fact]
        public void TheCameraZoomsInOnAPointAndBackOut()
        {
            Play();
            Transform room = Find("BoxingPage/Game/Container").transform;
            // ZoomIn(2, (-1, 1, 0), 0.5f) leaves the Container at scale 2 and local position (-1,
            // 1, 0) after 0.6 s; ZoomOut restores scale 1 and the zero position within 0.5 s.
            Page.m_GameController.ZoomIn(2, new Vector3(-1, 1, 0), 0.5f);
            EngineHost.Wait(0.6f);
            Assert.Equal((2f, new Vector3(-1, 1, 0)), (room.localScale.x, room.localPosition));
            Page.m_GameController.ZoomOut();
            EngineHost.Wait(0.5f);
            Assert.Equal((1f, Vector3.zero), (room.localScale.x, room.localPosition));
        }

        [Fact]
        public void TheSchoolClosetPuzzleRevealsItsPictureAndCountsAsTheHairStep()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(1);
            // The popup is shown straight after load, without playing through the level.
            BasePopUp.Show<SchoolClosetPopup>("SchoolClosetPopup");
            EngineHost.Wait(1);
            string p = Ui + "SchoolClosetPopup(Clone)/Container/";
            for (int i = 1; i <= 5; i++)
            {
                // Each part's top copy stays off until that part is dropped on its own target.
                Assert.False(On(p + "TopParts/Part" + i));
                Drag(p + "Parts/Part" + i, p + "Targets/Part" + i, 2);
                Assert.True(On(p + "TopParts/Part" + i));
            }
            // STEP_2 is not set by the fifth part at once but 3 s later, together with the hair
            // slot.
            Assert.False(Page.STEP_2);
            EngineHost.Wait(3);
            Assert.True(Page.STEP_2);
            Assert.True(On(Slots + "hair/hair"));
        }

        [Fact]
        public void TheTimetableCountsEachThingInItsPlaceAndTheFifthCountsAsTheBagStep()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(1);
            BasePopUp.Show<TimetablePopup>("TimetablePopup");
            EngineHost.Wait(1);
            string p = Ui + "TimetablePopup(Clone)/Container/";
            // The progress text counts placed items out of 5; four give "4 / 5" and no step.
            for (int i = 1; i <= 4; i++) Drag(p + "Item" + i, p + "Slot" + i);
            Assert.Equal("4 / 5", Find(p + "Progress").GetComponent<Text>().text);
            Assert.False(Page.STEP_4);
            // Item5 in Slot5 sets STEP_4 and closes the popup within the default 1 s wait.
            Drag(p + "Item5", p + "Slot5");
            Assert.True(Page.STEP_4);
            Assert.Null(EngineHost.Find(Ui + "TimetablePopup(Clone)"));
        }

        [Fact]
        public void TheLeftoverIceCreamShowsEachChosenTopping()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(1);
            IceCream ice = Find("BoxingPage/Leftovers/IceCream").GetComponent<IceCream>();
            // ChangeIceCream(2) shows cream/2, ChangeIceCreamShell(1) shell/cone1 and
            // ChangeIceCreamChocolate(3) Level_MakeIceCream/c3, while ChangeSyrup(1) brings Syrup
            // to alpha 1 within the 1 s wait.
            ice.ChangeIceCream(2);
            ice.ChangeIceCreamShell(1);
            ice.ChangeIceCreamChocolate(3);
            ice.ChangeSyrup(1);
            EngineHost.Wait(1);
            string i = "BoxingPage/Leftovers/IceCream/";
            Assert.Contains("cream/2.png", Look(i + "Cream"));
            Assert.Contains("shell/cone1.png", Look(i + "Shell"));
            Assert.Contains("Level_MakeIceCream/c3.png", Look(i + "Chocolate"));
            Assert.Equal(1, Find(i + "Syrup").GetComponent<SpriteRenderer>().color.a, 2);
        }

        [Fact]
        public void TheCakeTipGlowsUnderAToolButNotUnderTheCard()
        {
            EngineHost.LoadScene("Boxing");
            EngineHost.Wait(0.1f);
            CakeColliderTip tip = Find("BoxingPage/Leftovers/Cake/FruitTip").GetComponent<CakeColliderTip>();
            SpriteRenderer glow = Find("BoxingPage/Leftovers/Cake/FruitTip/FlashLight").GetComponent<SpriteRenderer>();
            // The glow depends on the hovering object's name: "Card" leaves it at 0, "Cream"
            // brings it to 1 within 0.6 s, and OnDrop fades it back to 0.
            tip.OnToolHover(new GameObject("Card"));
            EngineHost.Wait(0.6f);
            Assert.Equal(0, glow.color.a);
            tip.OnToolHover(new GameObject("Cream"));
            EngineHost.Wait(0.6f);
            Assert.Equal(1, glow.color.a, 2);
            tip.OnDrop();
            EngineHost.Wait(0.6f);
            Assert.Equal(0, glow.color.a, 2);
        }

        [Fact]
        public void TheCakeSavesLoadsAndClearsItsPiecesAndCard()
        {
            EngineHost.LoadScene("Boxing");
            Cake cake = Find("BoxingPage/Leftovers/Cake").GetComponent<Cake>();
            cake.LoadCake();
            // The expected list traces SetCakeInfo(piece, kind, value), where kind 0 is m_Color, 1
            // is m_Fruit and 2 is m_Butter. (1, 0, 5) and (1, 1, 2) give piece 1 the values (5, 2,
            // -1), and (3, 2, 4) gives piece 3 (0, -1, 4). Kind 7 leaves piece 0 at the unset (0,
            // -1, -1).
            cake.SetCakeInfo(1, 0, 5);
            cake.SetCakeInfo(1, 1, 2);
            cake.SetCakeInfo(3, 2, 4);
            cake.SetCakeInfo(0, 7, 9);
            cake.m_CardColorIndex = 3;
            cake.m_TopBufferIndex = 2;
            // A 6×4 texture is PNG-encoded; after the reload the same bytes come back, and
            // ShowCakeCard builds a PlayerPaint sprite 6 pixels wide.
            Texture2D card = new Texture2D(6, 4);
            byte[] png = card.EncodeToPNG();
            cake.SetCakeCardData(png);
            cake.SaveCake();

            // Reset and a fresh load make the second LoadCake read what SaveCake stored rather
            // than the earlier component's fields.
            EngineHost.Reset();
            EngineHost.LoadScene("Boxing");
            cake = Find("BoxingPage/Leftovers/Cake").GetComponent<Cake>();
            cake.LoadCake();
            Assert.Equal(new[] { (0, -1, -1), (5, 2, -1), (0, -1, -1), (0, -1, 4) }, cake.m_CakeList.Select(c => (c.m_Color, c.m_Fruit, c.m_Butter)));
            Assert.Equal((3, 2), (cake.m_CardColorIndex, cake.m_TopBufferIndex));
            Assert.Equal(png, cake.m_CardData);
            cake.ShowCakeCard();
            Assert.True(On("BoxingPage/Leftovers/Cake/Card"));
            Assert.Equal(6, Find("BoxingPage/Leftovers/Cake/Card/Bg/PlayerPaint").GetComponent<SpriteRenderer>().sprite.texture.width);

            // After ClearSavedCake, the CakeInfo key reads empty, and LoadCake gives null card
            // data and zero card and top indices.
            Cake.ClearSavedCake();
            Assert.Equal("", PlayerPrefs.GetString("CakeInfo"));
            cake.LoadCake();
            Assert.Null(cake.m_CardData);
            Assert.Equal((0, 0), (cake.m_CardColorIndex, cake.m_TopBufferIndex));
        }
    }
}
