/*
 * Plays the Cure level through EngineHost by object path and checks CurePageManager's STEP flags,
 * popups, sounds and unlock counters. Open runs the scene from load through the intro and the
 * two-cup story to the tool bar. OpenWith then sets chosen STEP flags and calls
 * CheckLevelComplete(true), so a fact starts where those steps would leave the level. Steps gate
 * tools: steps 1 and 2 open tools 3 and 4, step 4 opens tool 5, and all five complete the level
 * and raise the map. Side-bar games are opened from the same state.
 */
using System.Linq;
using Billing;
using JALTARIO;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CureTests : GameTest
    {
        /// <summary>
        /// Role is built on Scene, and TrimEnd('/') on either gives the node itself when a fact
        /// needs the object rather than a child path.
        /// </summary>
        const string Bar = "CurePage/UI/FirstBar/", Scene = "CurePage/View/Container/", Role = Scene + "Role/";
        const string Icons = "CurePage/UI/SecondBar/ScrollBar/Viewport/Content/BandaidBar/";
        /// <summary>
        /// Shoe and Wires point inside popup clones and resolve only while those popups exist.
        /// </summary>
        const string Shoe = "CurePage/UI/RepairShoesPopup(Clone)/Container/", Wires = "CurePage/UI/ConnectLinePopup(Clone)/Container/";

        static CurePageManager Page => CurePageManager.Instance;
        /// <summary>
        /// There is no null guard, so this is read only when a bubble is expected.
        /// </summary>
        static string Dialog => Find("[DialogManager]/Dialog/Bubble/Text").GetComponent<Text>().text;

        /// <summary>
        /// Passes frames on to EngineHost.Drag; most drags use 12 and the comb strokes use 200. A
        /// float third argument cannot bind to this int parameter, so calls such as Drag(..., 2.5f)
        /// go to the inherited Drag.
        /// </summary>
        static void Drag(string from, string to, int frames = 12) => EngineHost.Drag(Find(from), Find(to), frames);
        /// <summary>
        /// Calls EngineHost.Find first so that a missing object reads as not shown;
        /// activeInHierarchy also takes the parents into account.
        /// </summary>
        static bool Shown(string path) => EngineHost.Find(path) != null && Find(path).activeInHierarchy;
        /// <summary>
        /// Matches a log entry that ends in a space followed by the sound path, so the whole path
        /// after the last space must match.
        /// </summary>
        static bool Played(string sound) => EngineHost.AudioLog.Any(s => s.EndsWith(" " + sound));
        static string Picture(string path) => EngineHost.Describe(Find(path));

        /// <summary>The level from its start: the intro, the story's two cups, up to the tool bar.</summary>
        static void Open()
        {
            EngineHost.LoadScene("Cure");
            // 14 s brings the story to the cup prompt. After both cups, 11 s brings the tool bar;
            // the day-one fact sees it after 3.1 + 8 s.
            EngineHost.Wait(14);
            Drag("CurePage/Story/Cups/Cup1", "CurePage/Story/Cartoon/Vanessa");
            Drag("CurePage/Story/Cups/Cup2", "CurePage/Story/Cartoon/Kimberty");
            EngineHost.Wait(11);
        }

        /// <summary>The level at its tool bar with these steps done, as the steps' own endings leave it.</summary>
        static void OpenWith(params int[] steps)
        {
            Open();
            // Each STEP_n is set by name through EngineHost.Set instead of being played. When all
            // five are set, CheckLevelComplete(true) alone completes the level, as
            // FinishingAgainCountsAgainButNeverLowersTheMap relies on.
            foreach (int s in steps) EngineHost.Set(Page, "STEP_" + s, true);
            Page.CheckLevelComplete(true);
        }

        static void WipeTheMud()
        {
            // Four seconds after the drop the wipe is over and TouchTips on the mud can be tapped.
            Drag(Bar + "Tool1", Scene + "Dirt/Collider");
            EngineHost.Wait(4);
        }

        [Fact]
        public void DayOneFromTheMapPlaysTheIntroThenWaitsForBothCupsThenBringsTheToolBar()
        {
            // The key is set before Map loads; tapping D1 then reaches Cure within 2 s, with the
            // intro popup up and o3 played.
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Click("MapPage/View/Container/Levels/D1");
            EngineHost.Wait(2);
            Assert.Equal("Cure", EngineHost.ActiveScene);
            Assert.True(Shown("CurePage/UI/IntroPopup(Clone)"));
            Assert.True(Played("JALTARIO/Level_Cure/o3"));
            EngineHost.Wait(13);
            Assert.Equal("Could you bring us two cups of tea, please?", Dialog);
            Animator cartoon = Find("CurePage/Story/Cartoon").GetComponent<Animator>();
            // The cartoon's Animator waits at speed 0. The first cup only loops Vanessa's breath
            // and hides the tip, and the story still waits; only the second cup sets speed 1.
            Assert.Equal(0, cartoon.speed);
            Assert.True(Shown("CurePage/Story/Cartoon/DragCupTips"));

            Drag("CurePage/Story/Cups/Cup1", "CurePage/Story/Cartoon/Vanessa");
            SkeletonAnimation vanessa = Find("CurePage/Story/Cartoon/Vanessa").GetComponent<SkeletonAnimation>();
            Assert.Equal("2_2-breath", vanessa.AnimationName);
            Assert.True(vanessa.loop);
            Assert.False(Shown("CurePage/Story/Cartoon/DragCupTips"));
            EngineHost.Wait(5);
            Assert.Equal(0, cartoon.speed);
            Assert.True(Shown("CurePage/Story"));

            Drag("CurePage/Story/Cups/Cup2", "CurePage/Story/Cartoon/Kimberty");
            Assert.Equal(1, cartoon.speed);
            Assert.Equal("5-breath", Find("CurePage/Story/Cartoon/Kimberty").GetComponent<SkeletonAnimation>().AnimationName);
            // 3.1 s after the second cup the story and dialog are gone; 8 s later FirstBar is at x
            // 85 and BtnHome at y -60.
            EngineHost.Wait(3.1f);
            Assert.False(Shown("CurePage/Story"));
            Assert.False(Shown("[DialogManager]/Dialog"));
            EngineHost.Wait(8);
            Assert.Equal(85, ((RectTransform)Find("CurePage/UI/FirstBar").transform).anchoredPosition.x, 1);
            Assert.Equal(-60, ((RectTransform)Find("CurePage/UI/BtnHome").transform).anchoredPosition.y, 1);
            Assert.Equal(Vector3.zero, Find(Role.TrimEnd('/')).transform.localPosition);
            // Tool 3's target is tinted to red 0.5 while tool 1's stays at 1, because tool 3 is
            // still closed.
            Assert.Equal(0.5f, Find(Bar + "Tool3/DragTarget").GetComponent<Image>().color.r);
            Assert.Equal(1f, Find(Bar + "Tool1/DragTarget").GetComponent<Image>().color.r);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void WipingTheMudThenTappingItSetsStepOne()
        {
            Open();
            Drag(Bar + "Tool1", Scene + "Dirt/Collider");
            // The drop makes the dirt collider the tool's currentCollider and holds one BlockLayer
            // through the 4 s wipe.
            Assert.Same(Find(Scene + "Dirt/Collider").GetComponent<Collider2D>(), Find(Bar + "Tool1").GetComponent<CollisionTriggerTool>().currentCollider);
            Assert.Equal(1, BlockLayer.Count);
            EngineHost.Wait(4);
            Assert.True(Shown(Scene + "Dirt/TouchTips"));
            Assert.Equal(0, BlockLayer.Count);
            Assert.False(Page.STEP_1);

            // Only the tap on TouchTips sets STEP_1; it hides Dirt and leaves the container at
            // scale 1.
            Click(Scene + "Dirt/TouchTips");
            EngineHost.Wait(1);
            Assert.True(Page.STEP_1);
            Assert.False(Shown(Scene + "Dirt"));
            Assert.True(Shown(Bar + "Tool1"));
            Assert.False(Shown(Bar + "Tool6"));
            Assert.Equal(Vector3.one, Find("CurePage/View/Container").transform.localScale);
        }

        [Fact]
        public void TheTweezersOnBothKneesAndTheClosedColourBarSetStepTwoAndAPaidColourWaitsForThePurchase()
        {
            Open();
            // Dropped beside the knees, the tweezers go back to the bar and nothing happens.
            Drag(Bar + "Tool2", Role + "Body");
            EngineHost.Wait(0.5f);
            // Off the knees, DragTarget is back under Tool2 at the zero position, with no zoom and
            // no second bar.
            Assert.Same(Find(Bar + "Tool2").transform, Find(Bar + "Tool2/DragTarget").transform.parent);
            Assert.Equal(Vector3.zero, Find(Bar + "Tool2/DragTarget").transform.localPosition);
            Assert.Equal(Vector3.one, Find("CurePage/View/Container").transform.localScale);
            Assert.False(Shown("CurePage/UI/SecondBar"));
            // On a knee, bandaid 1 goes on by default and the bar opens.
            Drag(Bar + "Tool2", Role + "Knee_1/Collider");
            EngineHost.Wait(2.5f);
            Assert.Contains("bandaid/1.png", Picture(Role + "Knee_1/Bandaid"));
            Assert.Equal(1f, Find(Bar + "Tool2/DragTarget").GetComponent<Image>().color.a);
            // A paid icon opens the IAP popup and keeps bandaid 1; after the purchase its Lock
            // hides and the same click applies bandaid 4.
            Click(Icons + "Bandaid4");
            Assert.NotNull(IapPopUp.Instance);
            Assert.Contains("bandaid/1.png", Picture(Role + "Knee_1/Bandaid"));
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.Wait(0.5f);
            Assert.False(Shown(Icons + "Bandaid4/Lock"));
            Click(Icons + "Bandaid4");
            Assert.Contains("bandaid/4.png", Picture(Role + "Knee_1/Bandaid"));
            // One knee done and the bar closed still leave STEP_2 false, because both knees are
            // needed.
            Click("CurePage/UI/SecondBar/BtnClose");
            EngineHost.Wait(1.5f);
            Assert.False(Page.STEP_2);

            Drag(Bar + "Tool2", Role + "Knee_2/Collider");
            EngineHost.Wait(2.5f);
            Click("CurePage/UI/SecondBar/BtnClose");
            EngineHost.Wait(1.5f);
            Assert.True(Page.STEP_2);
            Assert.Contains("bandaid/1.png", Picture(Role + "Knee_2/Bandaid"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void ToolsThreeAndFourOpenOnlyAfterStepsOneAndTwoAndToolFiveOnlyAfterStepFour()
        {
            Open();
            Transform comb = Find(Bar + "Tool3/DragTarget").transform;
            // Before step 1, the comb snaps back and no CombHairPopup appears.
            Drag(Bar + "Tool3", Role + "HairTarget");
            EngineHost.Wait(1);
            Assert.Same(Find(Bar + "Tool3").transform, comb.parent);
            Assert.Null(EngineHost.Find("CurePage/UI/CombHairPopup(Clone)"));

            WipeTheMud();
            Click(Scene + "Dirt/TouchTips", 1.5f);
            Assert.True(Page.STEP_1);
            // Step 1 alone keeps Tool3's UGUIDrag off.
            Assert.False(Find(Bar + "Tool3").GetComponent<UGUIDrag>().enabled);

            foreach (string knee in new[] { "Knee_1", "Knee_2" })
            {
                // After both knees are dressed and each bar closed, tools 3 and 4 become draggable
                // and Circle/Image4 reaches red 1.
                Drag(Bar + "Tool2", Role + knee + "/Collider", 2.5f);
                Click("CurePage/UI/SecondBar/BtnClose", 1.5f);
            }
            Assert.True(Find(Bar + "Tool3").GetComponent<UGUIDrag>().enabled);
            Assert.True(Find(Bar + "Tool4").GetComponent<UGUIDrag>().enabled);
            Assert.Equal(1f, Find("CurePage/UI/FirstBar/Circle/Image4").GetComponent<Image>().color.r);
            Assert.False(Find(Bar + "Tool5").GetComponent<UGUIDrag>().enabled);
            // Finishing tool 4 enables tool 5 within 1.1 s.
            Page.viewController.OnTool4Complete();
            EngineHost.Wait(1.1f);
            Assert.True(Find(Bar + "Tool5").GetComponent<UGUIDrag>().enabled);
        }

        [Fact]
        public void CombingTheHairInThePopupSetsStepThree()
        {
            // OpenWith(1, 2) opens tool 3 without playing the mud and knees.
            OpenWith(1, 2);
            Drag(Bar + "Tool3", Role + "HairTarget");
            EngineHost.Wait(1);
            const string popup = "CurePage/UI/CombHairPopup(Clone)/Container/";
            Assert.True(Shown(popup + "Comb"));
            Assert.Equal(0, BlockLayer.Count);
            Assert.Equal(1f, Find(Bar + "Tool3/DragTarget").GetComponent<Image>().color.a);
            // Each 200-frame stroke moves the hair on one stage: the first shows hair2 without
            // STEP_3, and the second, after a 0.5 s pause, closes the popup and sets it.
            Drag(popup + "Comb", popup + "Hair", 200);
            Assert.Contains("CombHair/hair2.png", Picture(popup + "Hair"));
            Assert.False(Page.STEP_3);
            EngineHost.Wait(0.5f);
            Drag(popup + "Comb", popup + "Hair", 200);
            EngineHost.Wait(1.5f);
            Assert.Null(EngineHost.Find("CurePage/UI/CombHairPopup(Clone)"));
            Assert.True(Page.STEP_3);
            // Finishing turns on hair and leaves hair0 off.
            Assert.True(Shown(Role + "slots/hair0/hair"));
            Assert.False(Shown(Role + "slots/hair0/hair0"));
        }

        [Fact]
        public void MendingTheShoeAndGluingItSetsStepFourAndTheCloseButtonWaitsForTheEnd()
        {
            OpenWith(1, 2);
            Drag(Bar + "Tool4", Role + "Shoes");
            // 4.5 s lets RepairShoesPopup open before parts are dragged.
            EngineHost.Wait(4.5f);
            // The tip shows while a part is dragged, and fades when it is let go elsewhere.
            Drag(Shoe + "Parts/Part1", Shoe + "Progress");
            Assert.Equal(1f, Find(Shoe + "FlashTips").GetComponent<Image>().color.a);
            EngineHost.Wait(1);
            Assert.Equal(0f, Find(Shoe + "FlashTips").GetComponent<Image>().color.a);
            for (int k = 1; k <= 4; k++)
            {
                // Each part goes to its own TopPartPoints slot; after the fourth, the progress
                // reads 4/4 and Top_Flash shows.
                Drag(Shoe + "Parts/Part" + k, Shoe + "TopPartPoints/Part" + k);
                EngineHost.Wait(1);
            }
            EngineHost.Wait(2);
            Assert.Equal("4/4", Find(Shoe + "Progress").GetComponent<Text>().text);
            Assert.True(Shown(Shoe + "Top_Flash"));
            EngineHost.Wait(0.5f);
            // After the glue, BtnClose does not close the popup at once; it disappears within 4 s
            // more, with STEP_4 set.
            Drag(Shoe + "Glue", Shoe + "Sauce");
            EngineHost.Wait(4);
            Click(Shoe + "BtnClose");
            Assert.NotNull(EngineHost.Find("CurePage/UI/RepairShoesPopup(Clone)"));
            EngineHost.Wait(4);
            Assert.Null(EngineHost.Find("CurePage/UI/RepairShoesPopup(Clone)"));
            Assert.True(Page.STEP_4);
            Assert.Contains("state=breath_0", Picture(Role.TrimEnd('/')));
            // The shoe ending plays breath_0, moves Knee_1 to (0.237, -3.342, 0) and enables tool
            // 5.
            Assert.Equal(new Vector3(0.237f, -3.342f, 0), Find(Role + "Knee_1").transform.localPosition);
            Assert.True(Find(Bar + "Tool5").GetComponent<UGUIDrag>().enabled);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void SevenWiresInTheirHolesSetStepFiveAndAWireInAWrongHoleIsNotCounted()
        {
            OpenWith(1, 2, 4);
            Drag(Bar + "Tool5", Scene + "Lamp");
            EngineHost.Wait(1);
            // Line_1 belongs in Hole_9, so Hole_10 plays no Bell, draws no LineRender1 and stays
            // shown.
            Drag(Wires + "Lines/Line_1", Wires + "Holes/Hole_10");
            EngineHost.Wait(1);
            Assert.False(Played("JALTARIO/Level_Cure/Bell"));
            Assert.False(Shown(Wires + "LinesRender/LineRender1"));
            Assert.True(Shown(Wires + "Holes/Hole_10"));

            // pair[k - 1] is the hole for Line_k: Line_1 goes to Hole_9, Line_4 to Hole_8 and
            // Line_7 to Hole_13.
            int[] pair = { 9, 10, 12, 8, 14, 11, 13 };
            for (int k = 1; k <= 7; k++)
            {
                Drag(Wires + "Lines/Line_" + k, Wires + "Holes/Hole_" + pair[k - 1]);
            }
            // Point 1 of LineRender1 ends at Hole_9's position.
            Assert.Equal(Find(Wires + "Holes/Hole_9").transform.position, EngineHost.LinePosition(Find(Wires + "LinesRender/LineRender1").GetComponent<LineRenderer>(), 1));
            Assert.Null(EngineHost.Find(Wires + "Lines/Line_9"));
            // Four seconds after the seventh wire the popup is gone, STEP_5 is set and breath_1
            // plays. With step 3 unset, no reward appears.
            EngineHost.Wait(4);
            Assert.Null(EngineHost.Find("CurePage/UI/ConnectLinePopup(Clone)"));
            Assert.True(Page.STEP_5);
            Assert.Contains("state=breath_1", Picture(Role.TrimEnd('/')));
            Assert.Null(EngineHost.Find("CurePage/UI/PresentPopup(Clone)"));
        }

        [Fact]
        public void FortyAlternatePressesKnitTheScarfAndAWrongSidePressIsNotCounted()
        {
            Open();
            Click("CurePage/UI/SideBar/BtnScarf");
            EngineHost.Wait(1);
            const string popup = "CurePage/UI/ActionGamePopup(Clone)/Container/";
            Image progress = Find(popup + "Progress").GetComponent<Image>();
            // Presses must alternate, starting with Left. Each counted press adds 1/40 to the
            // fill: Right first adds 0, Left adds 1/40, a second Left adds nothing, Right makes
            // 2/40, and 19 Left–Right pairs reach 40/40 = 1.
            Click(popup + "BtnRight");
            Assert.Equal(0, progress.fillAmount);
            Click(popup + "BtnLeft");
            Click(popup + "BtnLeft");
            Assert.Equal(1 / 40f, progress.fillAmount);
            Click(popup + "BtnRight");
            for (int i = 0; i < 19; i++)
            {
                Click(popup + "BtnLeft");
                Click(popup + "BtnRight");
            }
            Assert.Equal(1, progress.fillAmount);
            EngineHost.Wait(0.5f);
            // Half a second after the bar is full the scarf sits at y 10; 3.5 s later the popup is
            // gone and STEP_5 is set.
            Assert.Equal(10, ((RectTransform)Find(popup + "Scarf").transform).anchoredPosition.y, 1);
            EngineHost.Wait(3.5f);
            Assert.Null(EngineHost.Find("CurePage/UI/ActionGamePopup(Clone)"));
            Assert.True(Page.STEP_5);
        }

        [Fact]
        public void TheLastStepCompletesTheLevelRaisesTheMapToDayTwoAndTheRewardLeadsToTheMap()
        {
            OpenWith(1, 2, 3, 4);
            // With steps 1 to 4 set, OnTool5Complete completes the level within 2.1 s: map level
            // 2, UnlockedMap 2 in sharedData, one completion and the MagicWand sound.
            Page.viewController.OnTool5Complete();
            EngineHost.Wait(2.1f);
            Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(2, BasePageManager.sharedData["UnlockedMap"]);
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            Assert.True(Played("JALTARIO/UI/MagicWand"));
            EngineHost.Wait(2.5f);
            Click("CurePage/UI/PresentPopup(Clone)/Container/BtnOk");
            EngineHost.Wait(4);
            Assert.Equal("Map", EngineHost.ActiveScene);
        }

        [Fact]
        public void FinishingAgainCountsAgainButNeverLowersTheMap()
        {
            // With the map already at 4, finishing twice counts 1 and then 2 but keeps the unlock
            // at 4 and adds no UnlockedMap entry.
            UnlockManager.instance.SetMapLevel(4);
            for (int run = 1; run <= 2; run++)
            {
                OpenWith(1, 2, 3, 4, 5);
                EngineHost.Wait(4);
                Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
                Assert.Equal(run, UnlockManager.instance.GetLvCompleteCount());
                Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
                Assert.NotNull(EngineHost.Find("CurePage/UI/PresentPopup(Clone)"));
            }
        }

        [Fact]
        public void TheClosingStoryTalksThenEndsTheLevel()
        {
            Open();
            // StartEndStory is run as a coroutine on the page. The first line shows by 4.1 s, the
            // second 3 s later, and 6.5 s after that the dialog closes, one completion is counted
            // and the reward is up.
            Page.StartCoroutine(Page.StartEndStory());
            EngineHost.Wait(4.1f);
            Assert.True(Shown("CurePage/Story"));
            Assert.True(Shown("CurePage/UI/WhiteMask"));
            Assert.Equal("Look at you! You are as good as new!", Dialog);
            Assert.Equal(0, BlockLayer.Count);
            EngineHost.Wait(3);
            Assert.Equal("Now you are ready for your first day at work!", Dialog);
            EngineHost.Wait(6.5f);
            Assert.False(Shown("[DialogManager]/Dialog"));
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            Assert.NotNull(EngineHost.Find("CurePage/UI/PresentPopup(Clone)"));
        }

        [Fact]
        public void TheStarIsDrawnPointToPointAndTheLastPointFinishesTheStarGame()
        {
            Open();
            // A star game closed unfinished takes its path with it.
            Click("CurePage/UI/SideBar/BtnStar", 1.5f);
            Click("CurePage/UI/StarGamePopup(Clone)/Container/BtnClose", 1);
            Click("CurePage/UI/SideBar/BtnStar", 1.5f);
            // Reopening after an unfinished close leaves exactly one StarPath in the scene.
            Assert.Single(Find(Scene.TrimEnd('/')).transform.GetComponentsInChildren<StarPath>());
            const string star = Scene + "StarPath(Clone)/";
            PathPoint first = Find(star + "Point0").GetComponent<PathPoint>();
            // A stroke that misses the next point is taken back on release.
            Drag(star + "Point0", star + "Point2");
            // After the missed stroke, Point0 is still enabled and shows no Line.
            Assert.True(first.IsEnable());
            Assert.False(Shown(star + "Point0/Line"));
            // Strokes from Point0 to Point5, each to the next point in turn; the first point's
            // line ends at Point1, and Point4 reports finished.
            for (int i = 0; i < 5; i++)
            {
                Drag(star + "Point" + i, star + "Point" + (i + 1));
            }
            Assert.Equal(Find(star + "Point1").transform.position, EngineHost.LinePosition(first.m_LineRenderer, 1));
            Assert.True(Find(star + "Point4").GetComponent<PathPoint>().IsFinish());
            Assert.True(Shown("CurePage/UI/StarGamePopup(Clone)/Container/Title"));
            // Three seconds after the title shows, both the popup and the StarPath are gone.
            EngineHost.Wait(3);
            Assert.Null(EngineHost.Find("CurePage/UI/StarGamePopup(Clone)"));
            Assert.Equal(0, BlockLayer.Count);
            Assert.Null(EngineHost.Find(Scene + "StarPath(Clone)"));
        }

        [Fact]
        public void APaidCupcakeWaitsForThePurchaseAndFourPartsInPlaceFinishTheCupcake()
        {
            Open();
            Click("CurePage/UI/SideBar/BtnCupCake");
            EngineHost.Wait(0.5f);
            const string popup = "CurePage/UI/Puzzle4Popup_CupCake(Clone)/Container/";
            // Style3 is paid: the click opens the IAP popup and selects nothing. After the
            // purchase the IAP popup closes within 0.5 s, and the same click shows Select3 with
            // 0/4.
            Click(popup + "SelectStyle/Style3");
            Assert.NotNull(IapPopUp.Instance);
            Assert.False(Shown(popup + "SelectedRoot"));
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.Wait(0.5f);
            Assert.Null(IapPopUp.Instance);
            Click(popup + "SelectStyle/Style3");
            Assert.True(Shown(popup + "SelectedRoot/Select3"));
            Assert.Equal("0/4", Find(popup + "Progress").GetComponent<Text>().text);
            EngineHost.Wait(3.5f);
            for (int k = 1; k <= 4; k++)
            {
                Drag(popup + "SelectedRoot/Select3/Parts/Part" + k, popup + "SelectedRoot/Select3/TopPartPoints/Part" + k);
            }
            // Six seconds after the fourth part the popup is gone, and iamtalent from Level_Party
            // has played.
            EngineHost.Wait(6);
            Assert.Null(EngineHost.Find("CurePage/UI/Puzzle4Popup_CupCake(Clone)"));
            Assert.True(Played("Level_Party/iamtalent"));
        }

        [Fact]
        public void TheCheckListTicksTheStepsDone()
        {
            // With only steps 1 and 3 set, the checklist ticks Step1 and Step3 but not Step2.
            OpenWith(1, 3);
            Click("CurePage/UI/SideBar/BtnChecklist");
            EngineHost.Wait(0.5f);
            const string list = "CurePage/UI/BakeryCheckListPopup(Clone)/Container/";
            Assert.True(Shown(list + "Step1/Check"));
            Assert.False(Shown(list + "Step2/Check"));
            Assert.True(Shown(list + "Step3/Check"));
        }
    }
}
