/*
 * Drives the dress-up day end to end through the engine host: it loads scenes, drags tools onto
 * targets on the girl, clicks popups and advances time with waits. It then reads results back from
 * active flags, described sprites and animation states, the audio log and the page manager's step
 * flags. The helpers build on each other in order. Begin closes the purchase lock and starts the
 * dress-up, and Step1 to Step4 complete each tool step. StartShoot adds the fifth tool to launch
 * the photo game, and WinShoot taps its twenty buttons. Because tools open only in sequence, each
 * test relies on the earlier helpers leaving the page in the expected state.
 */
using System;
using System.Linq;
using Billing;
using Bones2D;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DressupTests : GameTest
    {
        /// <summary>
        /// Prefixes end in a slash so they concatenate straight into child paths; where the node
        /// itself is needed, tests strip it with TrimEnd('/').
        /// </summary>
        const string Ui = "DressupPage/UI/", Bar = Ui + "FirstBar/", Girl = "DressupPage/Game/Container/Girl/Role/";
        const string Makeup = Ui + "DressupMakeupPopup(Clone)/Container/", Socks = Ui + "SilkStockingsPopup(Clone)/Container/";
        const string Photo = Ui + "ChoosePhotoPopup(Clone)/Container/", Words = Photo + "Bg2/Words/";

        /// <summary>
        /// Page is the scene singleton, so Page and Shoot are only usable after the Dressup scene
        /// has loaded.
        /// </summary>
        static DressupPageManager Page => DressupPageManager.Instance;
        static TakePhotoGame Shoot => Page.gameViewController.m_TakePhotoGame;
        static bool On(string path) => Find(path).activeSelf;
        /// <summary>
        /// Tests match substrings of this description, such as "state=standby2" or "plays=3",
        /// rather than the whole text.
        /// </summary>
        static string Look(string path) => EngineHost.Describe(Find(path));
        /// <summary>
        /// Counts every audio log entry containing the name, so it is cumulative over the test and
        /// a substring match, not an exact one.
        /// </summary>
        static int Played(string sound) => EngineHost.AudioLog.Count(s => s.Contains(sound));
        /// <summary>
        /// Null when the bubble is missing or inactive, which lets tests assert that the dialog has
        /// ended.
        /// </summary>
        static string Dialog => EngineHost.Find("[DialogManager]/Dialog/Bubble")?.activeSelf == true ? Find("[DialogManager]/Dialog/Bubble/Text").GetComponent<Text>().text : null;
        /// <summary>
        /// A tool is open only when its drag is enabled and its image's red channel is exactly 1; a
        /// tool that is draggable but tinted reads as closed.
        /// </summary>
        static bool Open(int tool) => Find(Bar + "Tool" + tool).GetComponent<UGUIDrag>().enabled && Find(Bar + "Tool" + tool + "/Image").GetComponent<Image>().color.r == 1;
        static bool Lit(int light) => On(Ui + "PhotoProgress/Light" + light + "/On");
        /// <summary>
        /// World-space positions within 0.01, used to check that a word snapped onto a slot or went
        /// back to its bottom place.
        /// </summary>
        static bool Near(string a, string b) => Vector3.Distance(Find(a).transform.position, Find(b).transform.position) < 0.01f;
        /// <summary>
        /// The preview slot's display index is the item number minus one, e.g. blusher Item2 gives
        /// 1 and eyelash Item3 gives 2; after Clear it reads -1.
        /// </summary>
        static int Display(string slot) => Find(Makeup + "Face/slots/" + slot).GetComponent<Slot>().displayIndex;

        /// <summary>Unpaid: the lock closed, then the dress-up started as the lock's callback would start it.</summary>
        static void Begin()
        {
            EngineHost.LoadScene("Dressup");
            // One second lets the lock popup appear before its close button is clicked.
            EngineHost.Wait(1);
            Click(Ui + "IapPopUp(Clone)/Container/BtnClose", 0.5f);
            Page.StartDressup();
            // The 3-second wait lets the dress-up finish coming in before any tool is dragged.
            EngineHost.Wait(3);
        }

        /// <summary>
        /// The tool's Image child is what gets dragged, onto a target under the girl's Role; each
        /// step passes its own wait to cover that step's animation.
        /// </summary>
        static void Tool(int n, string target, float wait) => Drag(Bar + "Tool" + n + "/Image", Girl + target, wait);

        /// <summary>
        /// Four seconds covers the mousse's passes over the hair; a finished step plays the mousse
        /// sound three times.
        /// </summary>
        static void Step1() => Tool(1, "HairTarget", 4);

        static void Step2() => Tool(2, "EyesTarget", 1.5f);

        static void Step3()
        {
            // Opens the make-up popup; clicking Ok with nothing chosen still completes step 3.
            Tool(3, "FaceTarget", 3.5f);
            Click(Makeup + "BtnOk", 1);
        }

        // Stockings 1 and 2 sit side by side, as do 3 and 4: each is pulled towards its neighbour.
        static void Pull(int i) => Drag(Socks + "Stocking_" + i, Socks + "Stocking_" + (i % 2 == 1 ? i + 1 : i - 1), 0);

        static void Step4()
        {
            Tool(4, "LegsTarget", 2);
            // All four must be torn, since the popup closes and step 4 completes only after the
            // fourth pull.
            for (int i = 1; i <= 4; i++) Pull(i);
            EngineHost.Wait(1);
        }

        static void StartShoot()
        {
            Begin();
            Step1();
            Step2();
            Step3();
            Step4();
            // Tool 5 on the body starts the photo game; STEP_5 stays unset until the words are
            // placed later.
            Tool(5, "BodyTarget", 3);
        }

        /// <summary>The i-th button of the round (from 0), once it has fallen onto the screen.</summary>
        static Transform Falling(int i)
        {
            Transform game = Shoot.transform;
            // Polls up to 600 frames for child i to exist and drop below world y 5, taking child
            // order as the order the buttons were spawned.
            for (int f = 0; f < 600; f++)
            {
                if (game.childCount > i && game.GetChild(i).position.y < 5) return game.GetChild(i);
                EngineHost.Frame();
            }
            throw new Exception("no falling button " + i);
        }

        /// <summary>
        /// Clicking as soon as the button is on screen keeps each tap ahead of the button being
        /// counted as missed.
        /// </summary>
        static void Tap(int i) => EngineHost.Click(Falling(i).gameObject);

        static void WinShoot()
        {
            StartShoot();
            // Twenty taps is the count that wins the round; the 1.5-second wait lets the photo
            // popup open.
            for (int i = 0; i < 20; i++) Tap(i);
            EngineHost.Wait(1.5f);
        }

        static void ChoosePhoto(int n)
        {
            // The first click only selects the photo; the second click on the same photo confirms
            // it, and the 3-second wait covers its zoom.
            Click(Photo + "Photos/Photo" + n);
            Click(Photo + "Photos/Photo" + n, 3);
        }

        /// <summary>
        /// The short default wait lets several words be placed quickly; callers pass longer waits
        /// where an animation must finish.
        /// </summary>
        static void PlaceWord(int word, int slot, float wait = 0.2f) => Drag(Words + "Word" + word, Photo + "Bg2/Slot" + slot, wait);

        [Fact]
        public void UnpaidFromTheMapTheLockShowsAndClosingItLeavesTheDayUnstarted()
        {
            // Day 4 is unlocked so its map button can be clicked.
            UnlockManager.instance.SetMapLevel(4);
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Click("MapPage/View/Container/Levels/D4", 2);
            Assert.Equal("Dressup", EngineHost.ActiveScene);
            EngineHost.Wait(1);
            Assert.NotNull(IapPopUp.Instance);
            Assert.False(On(Ui + "IntroPopup(Clone)"));
            // Ten seconds is long enough that the story would already be visible had closing the
            // lock started it.
            Click(Ui + "IapPopUp(Clone)/Container/BtnClose", 10);
            Assert.Null(IapPopUp.Instance);
            Assert.False(On("DressupPage/Story/UI/BtnSkip"));
            Assert.False(On("DressupPage/Game"));
            // Neither intro nor story voice played, so nothing of the day began.
            Assert.Equal(0, Played("Level_Dressup/o25") + Played("Level_Dressup/o26"));
        }

        [Fact]
        public void BoughtTheIntroAndTheOpeningStoryPlayThenTheDressUpComesInWithOnlyTheFirstToolsOpen()
        {
            // Marking the purchase before loading means no lock is shown and the intro plays at
            // once.
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.LoadScene("Dressup");
            EngineHost.Wait(1);
            Assert.StartsWith("Day 4", Find(Ui + "IntroPopup(Clone)/Container/Text").GetComponent<Text>().text);
            Assert.Equal(1, Played("Level_Dressup/o25"));
            // Five seconds later the opening story is running with its dialog and role animation,
            // while the game is still hidden.
            EngineHost.Wait(5);
            Assert.Equal("Today is my first cover shoot. I have to look my best!", Dialog);
            Assert.Contains("state=o26", Look("DressupPage/Story/Role"));
            Assert.True(On("DressupPage/Story/UI/BtnSkip"));
            Assert.False(On("DressupPage/Game"));
            EngineHost.Wait(7);
            // By this point the story object has been destroyed, not just hidden.
            Assert.Null(EngineHost.Find("DressupPage/Story"));
            Assert.Null(Dialog);
            EngineHost.Wait(3);
            Assert.Equal(1, Played("Level_Dressup/bgm"));
            // After the entrance the girl sits left of centre, the tool bar has slid in to x 85
            // and the progress button to x -88.
            Assert.Equal(-3.6f, Find("DressupPage/Game/Container/Girl").transform.localPosition.x, 3);
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            Assert.Equal(-88, ((RectTransform)Find(Ui + "BtnProgress").transform).anchoredPosition.x, 1);
            // Only the mousse and the sucker bar start open; tools 2 to 5 each wait for the step
            // before them.
            Assert.True(Open(1) && Open(6));
            Assert.False(Open(2) || Open(3) || Open(4) || Open(5));
            // A count of zero means no tap blocker is left over from the entrance.
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheSkipEndsTheStoryOnceAndStartsTheDressUp()
        {
            Store.SetPurchasedForTest("Full_Level");
            EngineHost.LoadScene("Dressup");
            EngineHost.Wait(6);
            // Skip is pressed six seconds in, mid-story; the dialog ends and the game shows within
            // 0.1 seconds.
            Click("DressupPage/Story/UI/BtnSkip", 0.1f);
            Assert.Null(Dialog);
            Assert.True(On("DressupPage/Game"));
            EngineHost.Wait(10);
            Assert.Null(EngineHost.Find("DressupPage/Story"));
            // A single bgm play shows that the skip started the dress-up only once, even after the
            // story's own timing would have run out.
            Assert.Equal(1, Played("Level_Dressup/bgm"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheMousseGoesOverTheHairThreeTimesCompletesStep1AndOpensTheGlasses()
        {
            Begin();
            // Mousse dragged onto the legs does nothing, so step 1 stays undone.
            Tool(1, "LegsTarget", 1);
            Assert.False(Page.STEP_1);
            Step1();
            Assert.Equal(3, Played("Level_Dressup/hairmouse"));
            // The particle played once per pass, and the girl moved on to her second standby
            // animation.
            Assert.Contains("plays=3", Look(Bar + "Tool1/Image/Particle"));
            Assert.Contains("state=standby2", Look(Girl.TrimEnd('/')));
            Assert.True(Page.STEP_1);
            Assert.True(Open(2));
            Assert.False(Open(3));
            // The container's scale is back to 1 once the step's zoom has ended.
            Assert.Equal(1, Find("DressupPage/Game/Container").transform.localScale.x, 3);
            Assert.Equal(0, BlockLayer.Count);

            // The check-list ticks the step done.
            Click(Ui + "BtnProgress", 1);
            Assert.True(On(Ui + "MakeupChecklistPopup(Clone)/Container/Step1/Check"));
            Assert.False(On(Ui + "MakeupChecklistPopup(Clone)/Container/Step2/Check"));
        }

        [Fact]
        public void ToolsOpenOnlyInOrder()
        {
            Begin();
            // Dragging closed tools has no effect: no glasses, no make-up popup and no ReadyGo.
            Tool(2, "EyesTarget", 1.5f);
            Tool(3, "FaceTarget", 3.5f);
            Tool(5, "BodyTarget", 3);
            Assert.False(On(Girl + "Glass"));
            Assert.Null(EngineHost.Find(Makeup.TrimEnd('/')));
            Assert.False(On("DressupPage/Game/ReadyGo"));
            Step1();
            // Even with step 1 done, tool 3 stays closed until step 2 is done.
            Tool(3, "FaceTarget", 3.5f);
            Assert.Null(EngineHost.Find(Makeup.TrimEnd('/')));
            Step2();
            Assert.True(Open(3));
            Assert.False(Open(4) || Open(5));
            Step3();
            Assert.True(Open(4));
            Assert.False(Open(5));
            Step4();
            Assert.True(Open(5));
            Assert.True(Page.STEP_1 && Page.STEP_2 && Page.STEP_3 && Page.STEP_4);
            Assert.False(Page.STEP_5);
        }

        [Fact]
        public void TheGlassesGoOnOnceCompletingStep2()
        {
            Begin();
            Step1();
            Step2();
            Assert.True(On(Girl + "Glass"));
            Assert.True(Page.STEP_2);
            Assert.True(Open(3));
            Assert.Equal(1, Find("DressupPage/Game/Container").transform.localScale.x, 3);
            // The glasses' trigger is switched off, so they cannot be applied a second time.
            Assert.False(Find(Bar + "Tool2").GetComponent<CollisionTriggerTool>().enabled);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheMakeUpChosenInThePopupIsWhatTheGirlWearsAfterOk()
        {
            Begin();
            Step1();
            Step2();
            Tool(3, "FaceTarget", 3.5f);
            Assert.True(On(Makeup + "Content/blusher"));
            Click(Makeup + "Content/blusher/Item2");
            // Item2 gives index 1.
            Assert.Equal(1, Display("blusher"));
            Click(Makeup + "Tab2", 1.5f);
            Assert.True(On(Makeup + "Content/lipstick"));
            Click(Makeup + "Content/lipstick/Item1");
            Assert.Equal(1, Display("lipstick"));
            Click(Makeup + "Tab4", 1.5f);
            Click(Makeup + "Content/eyelash/Item3");
            // The last eyelash is sold with the full game: the purchase popup comes instead.
            Click(Makeup + "Content/eyelash/Item4", 0.5f);
            Assert.NotNull(IapPopUp.Instance);
            // Eyelash stays at index 2 from Item3, so the locked item did not change the preview.
            Assert.Equal(2, Display("eyelash"));
            Click(Ui + "IapPopUp(Clone)/Container/BtnClose", 0.5f);
            Click(Makeup + "BtnOk", 1);
            Assert.Null(EngineHost.Find(Makeup.TrimEnd('/')));
            Assert.Equal(1, Played("Level_DiningRoom/wowilikeit"));
            Assert.Contains("blusher2.png", Look(Girl + "blusher"));
            Assert.Contains("lipstick1.png", Look(Girl + "lipstick"));
            // Shadow was never chosen, so its slot on the girl stays off.
            Assert.False(On(Girl + "shadow"));
            Assert.Contains("eyelash3.png", Look(Girl + "eyelash"));
            Assert.True(Page.STEP_3);
            Assert.True(Open(4));
        }

        [Fact]
        public void ClearTakesTheMakeUpOffAndCancelLeavesTheStepUndone()
        {
            Begin();
            Step1();
            Step2();
            Tool(3, "FaceTarget", 3.5f);
            Click(Makeup + "Content/blusher/Item1");
            Click(Makeup + "BtnClear");
            // Clear empties the blusher slot to -1 while the lipstick slot, never chosen here,
            // reads 0.
            Assert.Equal(-1, Display("blusher"));
            Assert.Equal(0, Display("lipstick"));
            // Close instead of Ok discards the choices and leaves step 3 undone.
            Click(Makeup + "BtnClose", 1);
            Assert.Null(EngineHost.Find(Makeup.TrimEnd('/')));
            Assert.False(Page.STEP_3);
            Assert.False(On(Girl + "blusher"));
            Assert.False(Open(4));
        }

        [Fact]
        public void FourTornStockingsCloseThePopupAndPutTheNewPairOn()
        {
            Begin();
            Step1();
            Step2();
            Step3();
            Tool(4, "LegsTarget", 2);
            // The legs tool puts the old pair, socks_1 and socks_3, on as a preview.
            Assert.True(On(Girl + "slots/socks_1/socks_1") && On(Girl + "slots/socks_3/socks_3"));
            Assert.Equal(1, Played("Level_Dressup/o30"));
            // Three of the four pulled: the third shows as worn, the hand tip is gone, and the
            // step is not yet done.
            for (int i = 1; i <= 3; i++) Pull(i);
            EngineHost.Wait(1);
            Assert.Contains("worn3.png", Look(Socks + "Stocking_3"));
            Assert.False(On(Socks + "HandTip"));
            Assert.False(Page.STEP_4);
            // The fourth tear closes the popup and swaps the old pair for socks_2 and socks_4.
            Pull(4);
            EngineHost.Wait(1);
            Assert.Null(EngineHost.Find(Socks.TrimEnd('/')));
            Assert.Equal(1, Played("Level_Dressup/iamtalent"));
            Assert.True(On(Girl + "slots/socks_2/socks_2") && On(Girl + "slots/socks_4/socks_4"));
            Assert.False(On(Girl + "slots/socks_1/socks_1") || On(Girl + "slots/socks_3/socks_3"));
            Assert.True(Page.STEP_4);
            Assert.True(Open(5));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void AStockingTearsOnceAndClosingThePopupTakesThePreviewOff()
        {
            Begin();
            Step1();
            Step2();
            Step3();
            Tool(4, "LegsTarget", 2);
            // Pulling the same stocking four times counts as one tear, so the popup stays open.
            for (int i = 0; i < 4; i++) Pull(1);
            EngineHost.Wait(1);
            Assert.NotNull(EngineHost.Find(Socks.TrimEnd('/')));
            Click(Socks + "BtnClose", 1);
            Assert.Null(EngineHost.Find(Socks.TrimEnd('/')));
            // Closing takes the preview pair off again and step 4 stays undone.
            Assert.False(On(Girl + "slots/socks_1/socks_1") || On(Girl + "slots/socks_3/socks_3"));
            Assert.False(Page.STEP_4);
        }

        [Fact]
        public void TwentyTapsWinThePhotoGameLightingTheFiveLightsThenThePhotosOpen()
        {
            StartShoot();
            // During the shoot the tool bar slides off to x -90 and the home button is hidden by a
            // zero scale.
            Assert.Equal(-90, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            Assert.Equal(Vector3.zero, Find(Ui + "BtnHome").transform.localScale);
            Assert.Equal(2, Played("Level_Dressup/o32") + Played("Level_Dressup/o33"));
            for (int i = 0; i < 20; i++)
            {
                Tap(i);
                // Worked through the rule below: 1 tap lights 1, 4 taps light 2, 8 light 3, 16
                // light 5, and 20 still light min(6, 5) = 5.
                int taps = i + 1;
                // One light a tap, then one more every four taps, up to all five.
                for (int l = 1; l <= 5; l++) Assert.Equal(l <= Math.Min(taps / 4 + 1, 5), Lit(l));
                // After the eleventh tap the progress bar sits at x 50.
                if (i == 10) Assert.Equal(50, ((RectTransform)Find(Ui + "PhotoProgress").transform).anchoredPosition.x, 1);
                if (i == 0)
                {
                    Assert.NotNull(EngineHost.Find(Ui + "StarEffect(Clone)"));
                    Assert.Matches("state=pose[1-4]", Look(Girl.TrimEnd('/')));
                    Assert.Equal(1, Played("Level_Dressup/camera4"));
                }
            }
            EngineHost.Wait(1.5f);
            Assert.NotNull(EngineHost.Find(Photo.TrimEnd('/')));
            // Winning clears every button, the progress bar moves to x -60, and step 5 still waits
            // for the words.
            Assert.Equal(0, Shoot.transform.childCount);
            Assert.Equal(-60, ((RectTransform)Find(Ui + "PhotoProgress").transform).anchoredPosition.x, 1);
            Assert.False(Page.STEP_5);
        }

        [Fact]
        public void AMissedButtonLowersTheCountButNeverBelowZeroAndATappedOneIsNotAlsoMissed()
        {
            StartShoot();
            Tap(0);
            Assert.Equal(1, Shoot.m_CurrentButtonCount);
            // 3.8 seconds after the tap, the tapped button has not been counted as missed.
            EngineHost.Wait(3.8f);
            Assert.Equal(0, Shoot.m_MissedTakePhotoButtonCount);
            Assert.Equal(1, Shoot.m_CurrentButtonCount);
            Assert.True(Lit(1));
            // The next untapped button is missed: the miss count rises to 1, the button count
            // drops from 1 to 0, and the oops sound plays.
            EngineHost.Wait(2);
            Assert.Equal(1, Shoot.m_MissedTakePhotoButtonCount);
            Assert.Equal(0, Shoot.m_CurrentButtonCount);
            Assert.Equal(1, Played("Oops 1_mp3"));
            // A second miss leaves the count at 0 rather than going negative, and the first light
            // stays lit.
            EngineHost.Wait(1.9f);
            Assert.Equal(2, Shoot.m_MissedTakePhotoButtonCount);
            Assert.Equal(0, Shoot.m_CurrentButtonCount);
            Assert.True(Lit(1) && !Lit(2));
        }

        [Fact]
        public void SixtySecondsWithoutTheTapsLoseThePhotoGameAndTryAgainStartsItOver()
        {
            StartShoot();
            // 62.5 seconds covers the sixty-second limit plus the losing animation.
            EngineHost.Wait(62.5f);
            Assert.Null(EngineHost.Find(Photo.TrimEnd('/')));
            Assert.Equal(0, Shoot.transform.childCount);
            RectTransform again = (RectTransform)Find(Ui + "BtnTryAgain").transform;
            // The try-again button has risen to y 210 and takes taps.
            Assert.Equal(210, again.anchoredPosition.y, 1);
            Assert.True(again.GetComponent<Image>().raycastTarget);
            Click(Ui + "BtnTryAgain", 0.5f);
            // After one press it stops taking raycasts, so it cannot restart twice; ReadyGo shows
            // and o32 plays for a second time.
            Assert.False(again.GetComponent<Image>().raycastTarget);
            Assert.True(On("DressupPage/Game/ReadyGo"));
            Assert.Equal(2, Played("Level_Dressup/o32"));
            Tap(0);
            // The new round counts from zero again, so one tap gives 1.
            Assert.Equal(1, Shoot.m_CurrentButtonCount);
        }

        [Fact]
        public void ThePhotoIsConfirmedOnlyByASecondTapOnTheSamePhotoAndIsKeptForTheNotebook()
        {
            WinShoot();
            Click(Photo + "Photos/Photo1");
            // Selecting a different photo only moves the selection: nothing is confirmed and
            // Photo1 returns to scale 1.
            Click(Photo + "Photos/Photo3", 2);
            Assert.False(On(Photo + "Bg2"));
            Assert.Equal(Vector3.one, Find(Photo + "Photos/Photo1").transform.localScale);
            // The second tap on Photo3 confirms it: it zooms to 2, the others shrink to 0 and the
            // words fade in fully.
            Click(Photo + "Photos/Photo3", 3);
            Assert.True(On(Photo + "Bg2"));
            Assert.Equal(Vector3.one * 2, Find(Photo + "Photos/Photo3").transform.localScale);
            Assert.Equal(Vector3.zero, Find(Photo + "Photos/Photo1").transform.localScale);
            Assert.Equal(1, Find(Words + "Word1/Text").GetComponent<Image>().color.a);
            Assert.Equal(1, Played("Common/cracking"));
            Assert.Equal(0, BlockLayer.Count);
            // The chosen photo number is saved as PhotoId so the notebook scene can read it.
            Assert.Equal(3, PlayerPrefs.GetInt("PhotoId", 0));

            // The notebook's cut-out shows the photo chosen here.
            EngineHost.LoadScene("DecoNotebook");
            EngineHost.Wait(7);
            // Opens the cut popup directly to read which photo sprite it shows.
            DecoNotebookPageManager.Instance.uiController.ShowCutPopup(null);
            EngineHost.Wait(1);
            Assert.Equal("photo_3", Find("DecoNotebookPage/UI/CutPopup(Clone)/Container/CutPart/Clip/Photo").GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void EachSlotTakesOneWordAndTheSixthWordClosesThePopupCompletingTheDay()
        {
            WinShoot();
            ChoosePhoto(2);
            PlaceWord(1, 1, 3);
            // Word2 dropped on the slot Word1 already fills is rejected: it returns near its
            // bottom place and keeps its drag trigger.
            PlaceWord(2, 1, 1);
            Assert.True(Near(Photo + "Bottom2", Words + "Word2"));
            Assert.NotNull(Find(Words + "Word2").GetComponent<CollisionTriggerTool>());
            for (int i = 2; i <= 5; i++) PlaceWord(i, i);
            EngineHost.Wait(3);
            Assert.True(Near(Photo + "Bg2/Slot5", Words + "Word5"));
            // One shiny sound for each of the five accepted words.
            Assert.Equal(5, Played("UI/shiny"));
            Assert.NotNull(EngineHost.Find(Photo.TrimEnd('/')));
            Assert.False(Page.STEP_5);
            // The sixth word is the one that closes the popup and completes step 5.
            PlaceWord(6, 6, 3.5f);
            Assert.Null(EngineHost.Find(Photo.TrimEnd('/')));
            Assert.True(Page.STEP_5);
            Assert.Contains("state=standby5", Look(Girl.TrimEnd('/')));
            Assert.Contains("plays=6", Look("DressupPage/TogetherParticle"));

            // The day ends: day 5 opens on the map, and the reward comes.
            EngineHost.Wait(3.5f);
            // Finishing the day unlocks day 5 in saved progress and in the shared data the map
            // reads.
            Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(5, (int)BasePageManager.sharedData["UnlockedMap"]);
            Assert.Contains("plays=1", Look("DressupPage/LevelFinishParticle"));
            Assert.NotNull(EngineHost.Find(Ui + "PresentPopup(Clone)"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheSuckerBarReplacesTheToolBarAndItsCloseBringsTheToolsBack()
        {
            Begin();
            // The sucker tool on the head opens the second bar in place of the tool bar.
            Tool(6, "HeadTarget", 2.5f);
            Assert.True(On(Ui + "SecondBar/ScrollBar/Viewport/Content/SuckerIcons"));
            Assert.Equal(85, ((RectTransform)Find(Ui + "SecondBar").transform).anchoredPosition.x, 1);
            Assert.False(On(Bar.TrimEnd('/')));
            Assert.Equal(1, Played("Level_Makeup/vanessa14"));
            Assert.Equal(1, Played("Common/stars"));
            // The icon adds a second stars sound, and two praise sounds from the pool have played
            // in all.
            Click(Ui + "SecondBar/ScrollBar/Viewport/Content/SuckerIcons/Icon2");
            Assert.Equal(2, Played("Common/stars"));
            Assert.Equal(2, Played("Common/nice") + Played("Common/perfect") + Played("Common/good_Job"));
            Click(Ui + "SecondBar/BtnClose", 1.5f);
            Assert.False(On(Ui + "SecondBar"));
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            // Using the sucker bar does not complete step 1.
            Assert.False(Page.STEP_1);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void BuyingDuringTheDayUnlocksThePaidSuckerAndMakeUpIcons()
        {
            Begin();
            Step1();
            Step2();
            Tool(3, "FaceTarget", 3.5f);
            // Icon3 is locked while unpaid.
            Assert.True(Find(Ui + "SuckerIcons/Icon3").GetComponent<ToolIconButton>().m_IsLocked);
            // The purchase takes effect at once, with no reload or wait, on both the sucker icon
            // and the make-up items.
            Store.SetPurchasedForTest("Full_Level");
            Assert.False(Find(Ui + "SuckerIcons/Icon3").GetComponent<ToolIconButton>().m_IsLocked);
            Assert.False(On(Ui + "SuckerIcons/Icon3/Lock"));
            Assert.False(On(Makeup + "Content/blusher/Item4/Lock"));
            Click(Makeup + "Tab3", 1.5f);
            Click(Makeup + "Content/shadow/Item4");
            // Shadow Item4 is now selectable and gives index 3.
            Assert.Equal(3, Display("shadow"));
        }
    }
}
