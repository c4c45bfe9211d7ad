/*
 * Drives the DecoNotebook level through EngineHost by dragging bar tools onto view targets and
 * tapping popup buttons, then checks the page manager's STEP flags, the scene hierarchy, the audio
 * log and BlockLayer. The helpers build on one another. Drop drags a tool's DragTarget onto a view
 * target and waits, Trace and Stick turn a word number into its tool, and ClosePoster, StampSeal
 * and CutOut each finish one step. Steps unlock in order, so a helper that uses a later tool must
 * come after the earlier steps. The fixed waits let animations and popups settle before the
 * asserts run.
 */
using System.Linq;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DecoNotebookTests : GameTest
    {
        /// <summary>
        /// Each prefix ends in a slash so a child name can be appended directly, and TrimEnd('/')
        /// gives back the bar or strip object itself.
        /// </summary>
        const string Bar = "DecoNotebookPage/UI/FirstBar/", View = "DecoNotebookPage/View/Container/", Second = "DecoNotebookPage/UI/SecondBar/";
        /// <summary>
        /// Popup paths carry the (Clone) suffix of an instantiated popup and reach into its
        /// Container.
        /// </summary>
        const string Cut = "DecoNotebookPage/UI/CutPopup(Clone)/Container/", Poster = "DecoNotebookPage/UI/DecoratePosterPopup(Clone)/Container/";
        const string Floor = "DecoNotebookPage/UI/FloorPaintPopup(Clone)/Container/", Puzzle = "DecoNotebookPage/UI/Puzzle4Popup(Clone)/Container/";

        /// <summary>
        /// The property reads Instance on every use, so each test gets the manager of the scene it
        /// loaded.
        /// </summary>
        static DecoNotebookPageManager Page => DecoNotebookPageManager.Instance;

        /// <summary>
        /// This is a substring match, so a short name also counts longer log entries that contain
        /// it, and a sound played twice counts as 2.
        /// </summary>
        static int Played(string sound) => EngineHost.AudioLog.Count(s => s.Contains(sound));

        /// <summary>
        /// Both checks are needed: the bow test shows a finished tool keeps full alpha but has its
        /// drag turned off, so it counts as closed here.
        /// </summary>
        static bool Open(int tool) => Find(Bar + "Tool" + tool).GetComponent<UGUIDrag>().enabled && Find(Bar + "Tool" + tool + "/DragTarget").GetComponent<Image>().color.r == 1;

        /// <summary>
        /// The sprite may be null, and the refused-sticker asserts rely on that.
        /// </summary>
        static Sprite SpriteOf(string path) => Find(path).GetComponent<SpriteRenderer>().sprite;

        /// <summary>The level from its start: the intro, then the tool bar.</summary>
        static void Begin()
        {
            EngineHost.LoadScene("DecoNotebook");
            // The intro is still up after one second and gone, with the bar in place, by about
            // seven.
            EngineHost.Wait(7);
        }

        /// <summary>
        /// The drag starts from the tool's DragTarget child, not the tool, and the wait lets the
        /// drop and any step change finish before the next action.
        /// </summary>
        static void Drop(string tool, string target, float wait)
        {
            EngineHost.Drag(Find(Bar + tool + "/DragTarget"), Find(View + target));
            EngineHost.Wait(wait);
        }

        // Word k is traced by pencil Tool1, Tool6..Tool11 and decorated by sticker Tool2, Tool12..Tool17.
        static void Trace(int k) => Drop("Tool" + (k == 1 ? 1 : k + 4), "Word_" + k + "/Trace", 1);

        /// <summary>
        /// Worked example: word 1 uses Tool2, word 3 uses Tool13 and word 7 uses Tool17, and a
        /// sticker waits 1.2 s where a trace waits 1 s.
        /// </summary>
        static void Stick(int k) => Drop("Tool" + (k == 1 ? 2 : k + 10), "Word_" + k + "/Deco", 1.2f);

        static void TraceAndStickAll()
        {
            // All traces come before any sticker because the stickers open only after the seventh
            // word, and each word's tool appears only after the word before it, so 1..7 order
            // matters.
            for (int k = 1; k <= 7; k++) Trace(k);
            for (int k = 1; k <= 7; k++) Stick(k);
        }

        static void ClosePoster()
        {
            // Opening and closing the poster finishes step 2 with no stickers, which is the short
            // way later tests reach the seal.
            Click(Bar + "BtnPoster", 1.5f);
            Click(Poster + "BtnClose", 1);
        }

        static void StampSeal(int n)
        {
            // The seal drop opens the second bar and picks a seal from its scrolled icon list, and
            // closing the strip is what sets step 3.
            Drop("Tool3", "SealTarget", 2.5f);
            Click(Second + "ScrollBar/Viewport/Content/SealIcons/Seal" + n);
            Click(Second + "BtnClose", 1.5f);
        }

        static void CutOut()
        {
            // The 9 s wait lets the cut play out. The clipping is not handed on yet, because the
            // pen still has to cover the red mark.
            Drop("Tool5", "ClippingTarget", 1.5f);
            Drag(Cut + "Scissor/Tool/DragTarget", Cut + "Paper/CutArea", 9);
        }

        [Fact]
        public void FromTheMapTheIntroOpensTheDayThenTheBarComesInWithOnlyThePencilOpen()
        {
            // Map level 5 makes the D5 button available on the map.
            UnlockManager.instance.SetMapLevel(5);
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Click("MapPage/View/Container/Levels/D5", 2);
            Assert.Equal("DecoNotebook", EngineHost.ActiveScene);
            EngineHost.Wait(1);
            Assert.StartsWith("Day 5", Find("DecoNotebookPage/UI/IntroPopup(Clone)/Container/Text").GetComponent<Text>().text);
            // The bar stays inactive while the intro popup is up.
            Assert.False(Find(Bar.TrimEnd('/')).activeSelf);
            EngineHost.Wait(6);
            Assert.Null(EngineHost.Find("DecoNotebookPage/UI/IntroPopup(Clone)"));
            // With the intro gone, the bar sits at x 85 and Tool1 at x 0 inside it. The bgm is
            // expected exactly once, so a replay on entry would fail.
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x);
            Assert.Equal(0, ((RectTransform)Find(Bar + "Tool1").transform).anchoredPosition.x);
            Assert.Equal(1, Played("Level_DecoNotebook/bgm (loop)"));
            Assert.Equal(0, BlockLayer.Count);
            Assert.True(Open(1));
            // At the start every tool after the pencil is closed.
            Assert.False(Open(2) || Open(3) || Open(4) || Open(5));
        }

        [Fact]
        public void TracingTheSevenWordsRevealsThemAndOpensTheStickers()
        {
            Begin();
            for (int k = 1; k <= 7; k++)
            {
                Trace(k);
                // Each trace must reveal at least 0.8 of the mask width. Worked through: at k 6
                // the expected value is true, so STEP_1 must still be false; at k 7 it is false,
                // so STEP_1 must now be true.
                Assert.True(Find(View + "Word_" + k + "/Word").GetComponent<SpriteMask2>().maskSize.width >= 0.8f);
                Assert.Equal(k < 7, Page.STEP_1 == false);
            }
            // After the last word the first pencil is hidden and Tool11 stays visible with its
            // trigger off. The magic sound plays once for the whole step, not once per word.
            Assert.False(Find(Bar + "Tool1").activeSelf);
            Assert.True(Find(Bar + "Tool11").activeSelf);
            Assert.False(Find(Bar + "Tool11").GetComponent<CollisionTriggerTool>().enabled);
            Assert.Equal(1, Played("JALTARIO/UI/magic"));
            Assert.True(Open(2));
            Assert.False(Open(3));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void StickersOnTheSevenWordsFinishStep2AndLeaveTheBarFree()
        {
            Begin();
            TraceAndStickAll();
            // Sticker k must land on word k with a sprite named by the same k.
            for (int k = 1; k <= 7; k++) Assert.Equal("sticker_" + k, SpriteOf(View + "Word_" + k + "/Sprite").name);
            Assert.True(Page.STEP_2);
            // The seventh sticker hands over to Tool18, and the block and the zoom go.
            Assert.True(Find(Bar + "Tool18").activeSelf);
            Assert.False(Find(Bar + "Tool17").activeSelf);
            Assert.Equal(0, BlockLayer.Count);
            Assert.Equal(Vector3.one, Page.viewController.m_Container.localScale);
            Assert.True(Open(3));
        }

        [Fact]
        public void ThePosterFromTheBarFinishesStep2AndKeepsOnlyStickersOnIt()
        {
            Begin();
            // On the poster route, poster 3 is chosen first and the sticker tab is opened before
            // any sticker is placed.
            Click(Bar + "BtnPoster", 1.5f);
            Click(Poster + "ScrollBar/Content/PosterIcons/Item_3");
            Assert.Equal("poster_3", Find(Poster + "NoteBook/Poster").GetComponent<Image>().sprite.name);
            Click(Poster + "TabPaster", 1.2f);
            Click(Poster + "ScrollBar/Content/PasterIcons/Item_1");
            // A sticker dropped on the poster stays at half scale, while one dropped on the tab,
            // off the poster, is removed.
            Drag(Poster + "NoteBook/Stickers/1", Poster + "NoteBook/Poster", 0.1f);
            Click(Poster + "ScrollBar/Content/PasterIcons/Item_2");
            Drag(Poster + "NoteBook/Stickers/2", Poster + "TabPoster", 1);
            Assert.Equal(0.5f, Find(Poster + "NoteBook/Stickers/1").transform.localScale.x);
            Assert.Null(EngineHost.Find(Poster + "NoteBook/Stickers/2"));
            // Closing the popup is what completes step 2 and plays looksamazing once.
            Click(Poster + "BtnClose", 1);
            Assert.True(Page.STEP_2);
            Assert.Equal(1, Played("Level_Party/looksamazing"));
            Assert.True(Open(3));

            // The checklist ticks step 2 but not step 1, so the steps are tracked separately and
            // can finish out of order.
            Click("DecoNotebookPage/UI/BtnProgress", 1);
            string list = "DecoNotebookPage/UI/PartyDecCheckListPopup(Clone)/Container/";
            Assert.True(Find(list + "Step2/Check").activeSelf);
            Assert.False(Find(list + "Step1/Check").activeSelf);
        }

        [Fact]
        public void AGreyToolTakesNoDropUntilTheStepBeforeIsDone()
        {
            Begin();
            // Before step 2, Tool3 is closed and its drop opens no second bar.
            Drop("Tool3", "SealTarget", 2.5f);
            Assert.False(Find(Second.TrimEnd('/')).activeSelf);
            // Before the tracing is done, sticker Tool2 puts no sprite on word 1.
            Drop("Tool2", "Word_1/Deco", 1.2f);
            Assert.Null(SpriteOf(View + "Word_1/Sprite"));
            // Once the poster closes, the same seal drop goes through.
            ClosePoster();
            StampSeal(1);
            Assert.True(Page.STEP_3);
        }

        [Fact]
        public void AStampedSealStaysAndClosingTheStripFinishesStep3Once()
        {
            Begin();
            ClosePoster();
            StampSeal(3);
            // The stamped seal stays on the view after the strip closes.
            Assert.Equal("seal_3", SpriteOf(View + "Seal").name);
            Assert.True(Page.STEP_3);
            Assert.False(Find(Second.TrimEnd('/')).activeSelf);
            // Closing the strip brings the first bar back to x 85 and leaves no block.
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x);
            Assert.True(Open(4));
            Assert.Equal(0, BlockLayer.Count);

            // Every step counts once: a second seal, and a second poster, only show themselves.
            StampSeal(1);
            ClosePoster();
            // The later seal replaces the sprite, yet magic, the quanpingParticle and looksamazing
            // are each counted twice, one per visit.
            Assert.Equal("seal_1", SpriteOf(View + "Seal").name);
            Assert.Equal(2, Played("JALTARIO/UI/magic"));
            Assert.Contains("plays=2", EngineHost.Describe(Page.quanpingParticle.gameObject));
            Assert.Equal(2, Played("Level_Party/looksamazing"));
        }

        [Fact]
        public void TheBowIsTiedOnceAndFinishesStep4()
        {
            Begin();
            ClosePoster();
            StampSeal(2);
            // Tool4 opens only after the seal.
            Drop("Tool4", "BowTarget", 1);
            Assert.Equal("bowknot", SpriteOf(View + "Bow").name);
            Assert.True(Page.STEP_4);
            // A finished tool keeps full alpha but loses its drag. A second drop onto the bow
            // therefore does nothing, and socute stays at one play.
            Assert.Equal(1, Find(Bar + "Tool4/DragTarget").GetComponent<Image>().color.a);
            Assert.False(Find(Bar + "Tool4").GetComponent<UGUIDrag>().enabled);
            Assert.True(Open(5));
            Drop("Tool4", "BowTarget", 1);
            Assert.Equal(1, Played("JALTARIO/Common/socute"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheTracedClippingGoesInTheNotebookAndTheFiveStepsRaiseTheMapToDay6()
        {
            // This is the full path: all seven words, the seal, the bow, then the cut.
            Begin();
            TraceAndStickAll();
            StampSeal(2);
            Drop("Tool4", "BowTarget", 1);
            CutOut();
            // After the cut the newspaper background is hidden and the pen appears with no block
            // left.
            Assert.False(Find(Cut + "Paper/NewspaperBg1").activeSelf);
            Assert.True(Find(Cut + "Pen").activeSelf);
            Assert.Equal(0, BlockLayer.Count);
            // The painter reports the covered mark; the popup hands the clipping to the page.
            Drag(Cut + "Pen/DragTarget", Cut + "CutPart/Clip/RedMark/Pos9", 1.5f);
            Assert.Null(EngineHost.Find("DecoNotebookPage/UI/CutPopup(Clone)"));
            Transform clipping = Find(View + "NewspaperCut/CutPart").transform;
            // The clipping lands under NewspaperCut at scale 0.008, checked to five decimals, and
            // its painter moves to the Default sorting layer.
            Assert.Equal(0.008f, clipping.localScale.x, 5);
            Assert.Equal("Default", clipping.GetComponentInChildren<RenderTexturePainter>().sortingLayerName);
            Assert.True(Page.STEP_5);
            // Step 5 leaves Tool5 with its drag turned off.
            Assert.False(Find(Bar + "Tool5").GetComponent<UGUIDrag>().enabled);

            // Three seconds after the fifth step, the unlocked map level is 6, the complete count
            // is 1 and the finish particle has played once. BtnOk on the present popup then
            // returns to Map within 4 s.
            EngineHost.Wait(3);
            Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
            Assert.Equal(1, UnlockManager.instance.GetLvCompleteCount());
            Assert.Contains("plays=1", EngineHost.Describe(Page.levelfinishParticle.gameObject));
            Click("DecoNotebookPage/UI/PresentPopup(Clone)/Container/BtnOk", 4);
            Assert.Equal("Map", EngineHost.ActiveScene);
        }

        [Fact]
        public void TheClippingIsHandedOnOnlyOnceTheMarkIsCovered()
        {
            Begin();
            ClosePoster();
            StampSeal(1);
            Drop("Tool4", "BowTarget", 1);
            // The scissors dropped beside the clipping cut nothing.
            Drop("Tool5", "ClippingTarget", 1.5f);
            // Scissors dragged onto BtnClose instead of the cut area leave the newspaper
            // untouched.
            Drag(Cut + "Scissor/Tool/DragTarget", Cut + "BtnClose", 1);
            Assert.True(Find(Cut + "Paper/NewspaperBg1").activeSelf);
            Drag(Cut + "Scissor/Tool/DragTarget", Cut + "Paper/CutArea", 9);
            // With the pen brought only to Pos3, CutPart stays in the popup and step 5 stays
            // unset, whereas the drag to Pos9 in the test above hands the clipping on.
            Drag(Cut + "Pen/DragTarget", Cut + "CutPart/Clip/RedMark/Pos3", 2);
            Assert.NotNull(EngineHost.Find(Cut + "CutPart"));
            Assert.False(Page.STEP_5);
            // Closing before the mark is covered keeps nothing and gives the tool back.
            Click(Cut + "BtnClose", 1);
            Assert.Null(EngineHost.Find("DecoNotebookPage/UI/CutPopup(Clone)"));
            Assert.False(Page.STEP_5);
            // NewspaperCut gets no child, and Tool5 opens again for another try.
            Assert.Equal(0, Find(View + "NewspaperCut").transform.childCount);
            Assert.True(Open(5));
        }

        [Fact]
        public void AWordTracedOutOfOrderOrAStickerOnTheWrongWordIsNotCounted()
        {
            Begin();
            // Tool1 on word 3 is out of order: it reveals no mask width, plays no pencil sound and
            // leaves Tool6 hidden.
            Drop("Tool1", "Word_3/Trace", 1);
            Assert.Equal(0, Find(View + "Word_3/Word").GetComponent<SpriteMask2>().maskSize.width);
            Assert.Equal(0, Played("JALTARIO/UI/pencil"));
            Assert.True(Find(Bar + "Tool1").activeSelf);
            Assert.False(Find(Bar + "Tool6").activeSelf);
            for (int k = 1; k <= 7; k++) Trace(k);
            // Sticker Tool2 belongs to word 1, so on word 2 it sets no sprite, stays in the bar
            // and leaves the view at scale one.
            Drop("Tool2", "Word_2/Deco", 1.2f);
            Assert.Null(SpriteOf(View + "Word_2/Sprite"));
            Assert.True(Find(Bar + "Tool2").activeSelf);
            Assert.Equal(Vector3.one, Page.viewController.m_Container.localScale);
            Stick(1);
            Assert.Equal("sticker_1", SpriteOf(View + "Word_1/Sprite").name);
            // After the right sticker, the next sticker tool, Tool12, appears.
            Assert.True(Find(Bar + "Tool12").activeSelf);
        }

        [Fact]
        public void ThePaintedFloorItsColourAndPatternGoToThePageAndFinishStep4()
        {
            Begin();
            // The floor popup is opened straight through BasePopUp.Show, not from a bar tool, and
            // 1.5 s lets it come in.
            BasePopUp.Show<BasePopUp>("FloorPaintPopup");
            EngineHost.Wait(1.5f);
            // A zero-wait drag from Bg to the corner paints the floor. Stickers follow the poster
            // rule: one left on the area stays, and one dropped on TabPen is removed.
            Drag(Floor + "Bg", Floor + "Rect/BottomRight", 0);
            Click(Floor + "TabSticker", 1.2f);
            Click(Floor + "ScrollBar/Content/StickerIcons/Item_1");
            Drag(Floor + "Stickers/Item_1", Floor + "Rect/BottomRight", 0);
            Click(Floor + "ScrollBar/Content/StickerIcons/Item_2");
            Drag(Floor + "Stickers/Item_2", Floor + "TabPen", 1);
            Assert.NotNull(EngineHost.Find(Floor + "Stickers/Item_1"));
            Assert.Null(EngineHost.Find(Floor + "Stickers/Item_2"));
            Click(Floor + "TabBgColor", 1.2f);
            Click(Floor + "ScrollBar/Content/BgColorIcons/Item_3");
            Click(Floor + "TabDeskMesh", 1.2f);
            Click(Floor + "ScrollBar/Content/DeskMeshIcons/Item_2", 0.5f);
            Click(Floor + "BtnClose", 1);
            // Closing applies everything: STEP_4, a floor red of 0.6, a 600-wide paint texture and
            // desk mesh sprite 2 shown, and Tool5 is then open.
            Assert.True(Page.STEP_4);
            Assert.Equal(0.6f, Find(View + "FloorColor").GetComponent<SpriteRenderer>().color.r, 3);
            Assert.Equal(600, SpriteOf(View + "FloorPaint").texture.width);
            Assert.Equal("2", SpriteOf(View + "DeskMesh").name);
            Assert.True(Find(View + "DeskMesh").activeSelf);
            Assert.True(Open(5));

            // Cleared, the floor goes back to pink with no pattern.
            BasePopUp.Show<BasePopUp>("FloorPaintPopup");
            EngineHost.Wait(1.5f);
            Click(Floor + "TabDeskMesh", 1.2f);
            Click(Floor + "ScrollBar/Content/DeskMeshIcons/Item_1");
            // Clear after choosing pattern 1 hides DeskMesh and puts the floor red back to
            // 248/255, about 0.973.
            Click(Floor + "BtnClear", 0.6f);
            Click(Floor + "BtnClose", 1);
            Assert.False(Find(View + "DeskMesh").activeSelf);
            Assert.Equal(248 / 255f, Find(View + "FloorColor").GetComponent<SpriteRenderer>().color.r, 3);
        }

        [Fact]
        public void ThePuzzleFromTheBarCountsOnlyPartsOnTheirOwnPlaces()
        {
            Begin();
            Click(Bar + "BtnPuzzle", 1);
            // Choosing style 1 waits 3.2 s for its parts to be laid out.
            Click(Puzzle + "SelectStyle/Item_1", 3.2f);
            string style = Puzzle + "SelectedRoot/Select1/";
            // Part1 on Part2's point is refused: progress stays 0/4 and Part1 goes back to x -225.
            Drag(style + "Parts/Part1", style + "TopPartPoints/Part2", 0.5f);
            Assert.Equal("0/4", Find(Puzzle + "Progress").GetComponent<Text>().text);
            Assert.Equal(-225, ((RectTransform)Find(style + "Parts/Part1").transform).anchoredPosition.x);
            // With each part on its own point, progress reads 4/4 after 2.5 s. Three seconds later
            // the popup is gone, and iamtalent has played once.
            for (int i = 1; i <= 4; i++) Drag(style + "Parts/Part" + i, style + "TopPartPoints/Part" + i, 0.5f);
            EngineHost.Wait(2.5f);
            Assert.Equal("4/4", Find(Puzzle + "Progress").GetComponent<Text>().text);
            EngineHost.Wait(3);
            Assert.Null(EngineHost.Find("DecoNotebookPage/UI/Puzzle4Popup(Clone)"));
            Assert.Equal(1, Played("Level_Party/iamtalent"));
            Assert.Equal(0, BlockLayer.Count);
        }
    }
}
