/*
 * Plays the makeup day through the scene as a player would, by dragging, rubbing and clicking UI
 * paths, and checks each of its steps. The helpers build on each other. Begin loads the scene and
 * waits out the intro, and FourSteps and Photo reach the photo button and the end story by the
 * shortest route, so later tests start where earlier ones finish. Progress is read from the page
 * manager's STEP flags, from which tools are open, from sprite names and from the audio log. Most
 * tests end by checking that BlockLayer.Count is zero, so no sequence is left holding input.
 */
using System.Linq;
using Bones2D;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MakeupTests : GameTest
    {
        /// <summary>
        /// Path prefixes are joined by plain concatenation. Each ends in a slash, and TrimEnd('/')
        /// turns one back into the object's own path.
        /// </summary>
        const string Ui = "MakeupPage/UI/", Bar = Ui + "FirstBar/", Role = "MakeupPage/View/Container/Role/";
        const string Coffee = Ui + "DecorateCoffeePopup(Clone)/Container/", Ring = Ui + "MakeRingPopup(Clone)/Container/";

        static MakeupPageManager Page => MakeupPageManager.Instance;
        /// <summary>
        /// Counts log entries whose last space-separated part is exactly the given path. A name
        /// that is only the tail of a longer logged path is therefore not counted.
        /// </summary>
        static int Played(string sound) => EngineHost.AudioLog.Count(s => s.EndsWith(" " + sound));
        static bool On(string path) => Find(path).activeSelf;
        static float X(string path) => ((RectTransform)Find(path).transform).anchoredPosition.x;
        /// <summary>
        /// A tool counts as open only when its drag is enabled and its icon's red channel is
        /// exactly 1. A grey tint lowers red, so a greyed tool fails the check even if it is
        /// otherwise present.
        /// </summary>
        static bool ToolOpen(int n) => Find(Bar + "Tool" + n).GetComponent<UGUIDrag>().enabled && Find(Bar + "Tool" + n + "/Image").GetComponent<Image>().color.r == 1;
        /// <summary>
        /// Returns null when the bubble is not active in the hierarchy, so a hidden bubble is told
        /// apart from one with empty text. The text is read only while the bubble shows.
        /// </summary>
        static string Dialog => EngineHost.Find("[DialogManager]/Dialog/Bubble")?.activeInHierarchy == true ? Find("[DialogManager]/Dialog/Bubble/Text").GetComponent<Text>().text : null;

        /// <summary>The day from its start: the intro, then she walks in and the tool bar comes in.</summary>
        static void Begin()
        {
            EngineHost.LoadScene("Makeup");
            // Eight seconds covers the intro popup and the walk-in. The day 3 test finds the popup
            // gone and the bar at x 85 after the same time.
            EngineHost.Wait(8);
        }

        /// <summary>A tool brought onto the target and held there for some frames, as a comb or a tissue is rubbed.</summary>
        static void Rub(string tool, string target, int frames)
        {
            Vector2 from = EngineHost.ScreenPoint(Find(tool));
            EngineHost.PointerMove(from);
            EngineHost.PointerDown();
            EngineHost.Frame();
            // The pointer goes to the target in twelve equal steps, one frame each. Step i places
            // it i/12 of the way, so step 6 is halfway, and the drag passes over whatever lies
            // between.
            for (int i = 1; i <= 12; i++)
            {
                EngineHost.PointerMove(from + (EngineHost.ScreenPoint(Find(target)) - from) * (i / 12f));
                EngineHost.Frame();
            }
            // The pointer is held still over the target for the given number of frames. That count
            // decides how far a rub gets: in the comb test, two rubs of 100 frames take the hair
            // through both stages.
            for (int i = 0; i < frames; i++) EngineHost.Frame();
            EngineHost.PointerUp();
            EngineHost.Frame();
            // The one-second wait lets any animation the release starts play out before the next
            // call.
            EngineHost.Wait(1);
        }

        /// <summary>The coffee with a straw only (OK shows once a straw is in), drunk.</summary>
        static void DrinkCoffee()
        {
            // The popup opens on its own first tab. The straw tab needs 1.2 s before its icons can
            // be clicked, and the final wait of 4 s covers the drink.
            Drag(Bar + "Tool1/Image", "MakeupPage/View/Container/Cup", 1);
            Click(Coffee + "TabStraw", 1.2f);
            Click(Coffee + "ScrollBar/Content/StrawIcons/Item_1");
            Click(Coffee + "BtnOk", 4);
        }

        /// <summary>
        /// The 2.5 s wait covers the eating, which the doughnut test shows sets step 2 about two
        /// seconds after the drop.
        /// </summary>
        static void EatDoughnut() => Drag(Bar + "Tool2/Image", Role + "Mouth", 2.5f);

        static void Comb(int frames) => Rub(Bar + "Tool3/Image", Role + "Hair", frames);

        static void CloseSuckerBar()
        {
            // Dropping the sucker on the head opens the second bar, and closing that bar is what
            // finishes the hair step.
            Drag(Bar + "Tool6/Image", Role + "Head", 2.5f);
            Click(Ui + "SecondBar/BtnClose", 2);
        }

        static void PaintLips() => Drag(Bar + "Tool4/Image", Role + "Lips", 3);

        /// <summary>Steps 1 to 4 by their shortest ways; the photo button comes up.</summary>
        static void FourSteps()
        {
            // Comb is not used here. Closing the sucker bar does the hair, and that opens the
            // lipstick for PaintLips.
            Begin();
            DrinkCoffee();
            EatDoughnut();
            CloseSuckerBar();
            PaintLips();
        }

        /// <summary>The photo, then the end story begins.</summary>
        static void Photo()
        {
            FourSteps();
            // 4.2 s is a little over the 4.1 s after which the photo test finds step 5 set.
            Click(Ui + "TakePhotoBtn", 4.2f);
        }

        [Fact]
        public void FromTheMapDay3OpensWithItsIntroThenSheWalksInAndTheBarComesWithTheLipstickGrey()
        {
            // Map level 3 opens the day, and the saved key skips the first-visit talk, so the map
            // takes the tap on D3 after three seconds.
            UnlockManager.instance.SetMapLevel(3);
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Click("MapPage/View/Container/Levels/D3", 2);
            Assert.Equal("Makeup", EngineHost.ActiveScene);
            EngineHost.Wait(1);
            Assert.StartsWith("Day 3", Find(Ui + "IntroPopup(Clone)/Container/Text").GetComponent<Text>().text);
            Assert.False(On(Bar.TrimEnd('/')));
            EngineHost.Wait(7);
            Assert.Null(EngineHost.Find(Ui + "IntroPopup(Clone)"));
            // After the intro she stands at x 0 and the bar has slid in to x 85. Every tool but
            // the lipstick is usable.
            Assert.Equal(0, Find(Role.TrimEnd('/')).transform.localPosition.x);
            Assert.Equal(85, X(Bar.TrimEnd('/')));
            Assert.Equal(0, X(Bar + "Tool3"));
            Assert.Equal(1, Played("JALTARIO/Level_Makeup/bgm (loop)"));
            Assert.Equal(0, BlockLayer.Count);
            Assert.True(ToolOpen(1) && ToolOpen(2) && ToolOpen(3) && ToolOpen(6));
            Assert.False(ToolOpen(4));
            Assert.Equal(0.5f, Find(Bar + "Circle/Image4").GetComponent<Image>().color.r);
        }

        [Fact]
        public void TheDecoratedCoffeeGoesToHerHandSheDrinksItAndStep1IsDone()
        {
            Begin();
            Drag(Bar + "Tool1/Image", "MakeupPage/View/Container/Cup", 1);
            Assert.False(On(Coffee + "BtnOk"));
            Click(Coffee + "ScrollBar/Content/CreamIcons/Item_2");
            Click(Coffee + "TabSprinkle", 1.2f);
            Click(Coffee + "ScrollBar/Content/SprinkleIcons/Item_3");
            Click(Coffee + "TabSticker", 1.2f);
            Click(Coffee + "ScrollBar/Content/StickerIcons/Item_1");
            Assert.Equal(1, Find(Coffee + "Cup/Stickers").transform.childCount);
            Click(Coffee + "TabStraw", 1.2f);
            Click(Coffee + "ScrollBar/Content/StrawIcons/Item_4");
            // OK appears only once a straw is picked, and the close button is hidden from then on.
            Assert.True(On(Coffee + "BtnOk"));
            Assert.False(On(Coffee + "BtnClose"));
            Click(Coffee + "BtnOk", 0.5f);
            Assert.Null(EngineHost.Find(Ui + "DecorateCoffeePopup(Clone)"));
            Assert.True(On(Role + "Coffee"));
            Assert.Equal("c2", Find(Role + "Coffee/Cream").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("sprinkle3", Find(Role + "Coffee/Sprinkle").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("straw4", Find(Role + "Coffee/Straw").GetComponent<SpriteRenderer>().sprite.name);
            // Describe reports the role's animation state. The drink runs about three seconds
            // before step 1 is set and the cup leaves her hand.
            Assert.Contains("state=drink", EngineHost.Describe(Find(Role.TrimEnd('/'))));
            Assert.Equal(1, Played("JALTARIO/Level_Makeup/Drink"));
            Assert.False(Page.STEP_1);
            EngineHost.Wait(3);
            Assert.False(On(Role + "Coffee"));
            Assert.True(Page.STEP_1);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheCoffeeCountsOnceByOkOnlyAndAClearedCreamStaysOffTheDrink()
        {
            Begin();
            // Closed without OK, the cup is not drunk.
            Drag(Bar + "Tool1/Image", "MakeupPage/View/Container/Cup", 1);
            Click(Coffee + "ScrollBar/Content/CreamIcons/Item_1");
            Click(Coffee + "BtnClose", 1);
            Assert.False(On(Role + "Coffee"));
            Assert.False(Page.STEP_1);

            Drag(Bar + "Tool1/Image", "MakeupPage/View/Container/Cup", 1);
            Click(Coffee + "ScrollBar/Content/CreamIcons/Item_3");
            // Clear takes the cream off the popup's cup, and the drink she gets keeps no cream
            // sprite.
            Click(Coffee + "BtnClear");
            Assert.False(On(Coffee + "Cup/Cream"));
            Click(Coffee + "TabStraw", 1.2f);
            Click(Coffee + "ScrollBar/Content/StrawIcons/Item_2");
            // OK is clicked twice. The single Drink and magic sounds show that only one click
            // counts.
            Click(Coffee + "BtnOk");
            Click(Coffee + "BtnOk", 0.5f);
            Assert.Null(Find(Role + "Coffee/Cream").GetComponent<SpriteRenderer>().sprite);
            Assert.Equal("straw2", Find(Role + "Coffee/Straw").GetComponent<SpriteRenderer>().sprite.name);
            EngineHost.Wait(3.5f);
            Assert.Equal(1, Played("JALTARIO/Level_Makeup/Drink"));
            Assert.Equal(1, Played("JALTARIO/UI/magic"));
            Assert.True(Page.STEP_1);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void SheEatsTheDoughnutStep2IsDoneAndTheDoughnutComesBack()
        {
            Begin();
            Drag(Bar + "Tool2/Image", Role + "Mouth", 0.5f);
            Assert.False(On(Ui + "Image"));
            // Half a second after the drop she is already eating. Two seconds later step 2 is set
            // and the doughnut is back on the bar and usable.
            Assert.Contains("state=doughnut", EngineHost.Describe(Find(Role.TrimEnd('/'))));
            EngineHost.Wait(2);
            Assert.True(Page.STEP_2);
            Assert.True(On(Bar + "Tool2/Image"));
            Assert.True(ToolOpen(2));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void CombingTheHairLongEnoughChangesItOnceAndOpensTheLipstick()
        {
            Begin();
            // Each 100-frame rub moves the hair one stage. The first shows hair1, and the second
            // swaps in hair2 and finishes step 3.
            Comb(100);
            Assert.True(On(Role + "slots/hair2/hair1"));
            Assert.False(Page.STEP_3);
            Comb(100);
            Assert.False(On(Role + "slots/hair2/hair1"));
            Assert.True(On(Role + "slots/hair2/hair2"));
            Assert.True(Page.STEP_3);
            Assert.True(ToolOpen(4));
            // Two magic sounds by now, one from each rub that changed the hair.
            Assert.Equal(2, Played("JALTARIO/UI/magic"));
            // Combing on does not finish the hair again at every stroke.
            Comb(30);
            Comb(30);
            Assert.Equal(2, Played("JALTARIO/UI/magic"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheSuckerBarOpensFromTheHeadAndClosingItDoesTheHair()
        {
            Begin();
            Drag(Bar + "Tool6/Image", Role + "Head", 2.5f);
            // The sucker icons sit in a scroll view under the second bar, which slides to the same
            // x 85 as the first bar.
            string icons = Ui + "SecondBar/ScrollBar/Viewport/Content/SuckerIcons/";
            Assert.True(On(icons.TrimEnd('/')));
            Assert.Equal(85, X(Ui + "SecondBar"));
            // Common/stars plays once when the bar opens and again for each sucker picked.
            Assert.Equal(1, Played("Common/stars"));
            Click(icons + "Sucker2");
            Assert.Equal(2, Played("Common/stars"));
            Click(Ui + "SecondBar/BtnClose", 2);
            Assert.False(On(Ui + "SecondBar"));
            Assert.Equal(85, X(Bar.TrimEnd('/')));
            Assert.True(On(Role + "slots/hair2/hair2"));
            Assert.True(Page.STEP_3);
            Assert.True(ToolOpen(4));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheLipstickStaysGreyUntilTheHairIsDoneThenPaintsTheLipsOnce()
        {
            Begin();
            // Painted before the hair is done, the lips stay unchanged. The coffee and doughnut
            // that follow do not open the lipstick either; only the hair step does.
            PaintLips();
            Assert.False(On(Role + "slots/zui0/Zui4"));
            DrinkCoffee();
            EatDoughnut();
            Assert.False(ToolOpen(4));
            PaintLips();
            Assert.False(Page.STEP_4);
            // One rub of 200 frames finishes the hair, where 100 frames reached only the first
            // stage.
            Comb(200);
            Assert.True(ToolOpen(4));
            PaintLips();
            Assert.True(On(Role + "slots/zui0/Zui4"));
            Assert.Equal(1, Find(Role + "slots/zui0/Zui4").GetComponent<SpriteRenderer>().color.a);
            Assert.True(Page.STEP_4);
            // Done, the lipstick stays on the bar but takes no more drags.
            Assert.False(Find(Bar + "Tool4").GetComponent<UGUIDrag>().enabled);
            // A further drag adds no magic sound, so the lips are not painted twice.
            int magic = Played("JALTARIO/UI/magic");
            PaintLips();
            Assert.Equal(magic, Played("JALTARIO/UI/magic"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheRingMadeInItsThreeToolsFinishesStep4()
        {
            Begin();
            Click(Ui + "BtnRing", 1);
            // The cloth rub clears the tarnish to alpha 0. The hammer reshapes the band, with
            // fifteen hit sounds played by then, and the screwdriver sets the stone, which closes
            // the popup.
            Rub(Ring + "Cloth", Ring + "Tarnish/Collider", 100);
            Assert.Equal(0, Find(Ring + "Tarnish").GetComponent<Image>().color.a);
            Drag(Ring + "Hammer", Ring + "Band", 10);
            Assert.Equal("ring2", Find(Ring + "Ring").GetComponent<Image>().sprite.name);
            Assert.Equal(15, Played("Level_Makeup/hit"));
            Drag(Ring + "Screwdriver", Ring + "Stone", 5);
            Assert.Null(EngineHost.Find(Ui + "MakeRingPopup(Clone)"));
            // The ring finishes step 4 on its own, with step 3 still unset, and the page's small
            // particle plays three times.
            Assert.True(Page.STEP_4);
            Assert.False(Page.STEP_3);
            Assert.Contains("plays=3", EngineHost.Describe(Page.quanpingsmallParticle.gameObject));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheRingOpenedOnAnotherDayIsMadeThereAndReportsToNoMakeupPage()
        {
            Begin();
            // The makeup day is loaded first, then Cure. The ring made there closes its popup and
            // plays the CurePage particle three times.
            EngineHost.LoadScene("Cure");
            EngineHost.Wait(1);
            BasePopUp.Show<MakeRingPopup>("MakeRingPopup");
            EngineHost.Wait(1);
            string ring = "CurePage/UI/MakeRingPopup(Clone)/Container/";
            Rub(ring + "Cloth", ring + "Tarnish/Collider", 100);
            Drag(ring + "Hammer", ring + "Band", 10);
            Drag(ring + "Screwdriver", ring + "Stone", 5);
            Assert.Null(EngineHost.Find("CurePage/UI/MakeRingPopup(Clone)"));
            Assert.Contains("plays=3", EngineHost.Describe(Find("CurePage/QuanpingSmallParticle")));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void AfterFourStepsThePhotoIsTakenStep5IsDoneAndTheEndStoryBegins()
        {
            FourSteps();
            // After four steps the photo button rises to y 210 with its backdrop, the bar slides
            // off to x -90, the home button shrinks to zero and the view zooms to 1.3.
            Assert.Equal(210, ((RectTransform)Find(Ui + "TakePhotoBtn").transform).anchoredPosition.y);
            Assert.True(On(Ui + "TakePhotoBg"));
            Assert.Equal(-90, X(Bar.TrimEnd('/')));
            Assert.Equal(0, Find(Ui + "BtnHome").transform.localScale.x);
            Assert.Equal(1.3f, Page.gameViewController.m_Container.localScale.x, 3);
            Click(Ui + "TakePhotoBtn", 0.1f);
            Assert.True(On(Ui + "WhiteMask"));
            Assert.Equal(1, Played("Level_Makeup/camera4"));
            EngineHost.Wait(4);
            Assert.True(Page.STEP_5);
            Assert.False(On(Ui + "TakePhotoBg"));
            // Four seconds after the tap, step 5 is set, the button drops back to y -100 and the
            // zoom returns to 1. The bar stays at x -90.
            Assert.Equal(-100, ((RectTransform)Find(Ui + "TakePhotoBtn").transform).anchoredPosition.y);
            Assert.Equal(1, Page.gameViewController.m_Container.localScale.x);
            EngineHost.Wait(1.5f);
            Assert.Equal(-90, X(Bar.TrimEnd('/')));
            Assert.Equal("Wow, what a lovely photo!", Dialog);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheEndStoryTellsItsLinesThenSheCriesAndWipingTheTearsOpensDay4()
        {
            Photo();
            // The story reaches this line by 14 s. The second bar is still off at 74 s and in
            // place at x 85 two seconds later, with the tears showing and the skip button taking
            // no taps.
            EngineHost.Wait(14);
            Assert.Equal("And I think you are just right.", Dialog);
            EngineHost.Wait(60);
            Assert.False(On(Ui + "FirstBar2"));
            EngineHost.Wait(2);
            Assert.Equal(1, Played("Level_Makeup/magicpower"));
            Assert.Null(Dialog);
            Assert.Equal(85, X(Ui + "FirstBar2"));
            Assert.True(On(Role + "slots/yanlei/yanlei"));
            Assert.Contains("state=cry", EngineHost.Describe(Find(Role.TrimEnd('/'))));
            Assert.False(Find(Ui + "BtnSkip").GetComponent<Image>().raycastTarget);

            // Sixty held frames take the tears partway. A second rub of sixty clears them, after
            // which day 4 opens and one completed level is counted.
            Rub(Ui + "FirstBar2/Tool5/Image", Role + "slots/yanlei/Collider", 60);
            float half = Find(Role + "slots/yanlei").GetComponent<Slot>().color.a;
            Assert.True(half > 0 && half < 1);
            Assert.Null(EngineHost.Find(Ui + "PresentPopup(Clone)"));
            Rub(Ui + "FirstBar2/Tool5/Image", Role + "slots/yanlei/Collider", 60);
            Assert.Equal(0, Find(Role + "slots/yanlei").GetComponent<Slot>().color.a);
            EngineHost.Wait(3);
            Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            // OK on the present popup leads back to the map.
            Click(Ui + "PresentPopup(Clone)/Container/BtnOk", 4);
            Assert.Equal("Map", EngineHost.ActiveScene);
        }

        [Fact]
        public void SkippingTheEndStoryCompletesTheDayAtOnceWithoutTheTears()
        {
            Photo();
            // A second report of the finished day shows the skip button again; one tap ends it once.
            Page.CheckLevelComplete();
            EngineHost.Wait(2.5f);
            // The tap hides the dialog and stops her animation at speed 0. Day 4 opens and the
            // present shows within three seconds.
            Click(Ui + "BtnSkip", 0.1f);
            Assert.Null(Dialog);
            Assert.Contains("speed=0", EngineHost.Describe(Find(Role.TrimEnd('/'))));
            EngineHost.Wait(3);
            Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
            Assert.NotNull(EngineHost.Find(Ui + "PresentPopup(Clone)"));
            // Eighty seconds on, well past when the tears came in the full story, the tear bar
            // never shows, magicpower never plays and the completion is still counted once.
            EngineHost.Wait(80);
            Assert.False(On(Ui + "FirstBar2"));
            Assert.Equal(0, Played("Level_Makeup/magicpower"));
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
        }

        [Fact]
        public void TheCheckListTicksTheStepsDone()
        {
            Begin();
            EatDoughnut();
            // Only the doughnut was eaten, so step 2 alone has its tick.
            Click(Ui + "BtnProgress", 1);
            string list = Ui + "MakeupChecklistPopup(Clone)/Container/";
            Assert.True(On(list + "Step2/Check"));
            Assert.False(On(list + "Step1/Check") || On(list + "Step3/Check") || On(list + "Step4/Check") || On(list + "Step5/Check"));
            Click(list + "BtnClose", 1);
            Assert.Null(EngineHost.Find(Ui + "MakeupChecklistPopup(Clone)"));
        }
    }
}
