/*
 * Plays the DiningRoom level through EngineHost, from the map entry and opening story to the
 * served dinner, the closing talk and the return to the map. Each helper finishes one step:
 * CleanTheStains holds the cloth on every stain, PaintTheMenu, MakeTheSalad, ChooseThePizza and
 * DecorateTheCupcake go through their popups or bar, and ServeTheFood hands the dishes over in the
 * order the room accepts. Tests check the page manager's STEP flags, dialog text, shown objects,
 * EngineHost.Describe output and the audio log. Some tests set earlier STEP flags directly with
 * EngineHost.Set to reach the ending quickly. Begin must run first, since it skips the story so
 * the bar is ready.
 */
using System.Linq;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DiningRoomTests : GameTest
    {
        /// <summary>
        /// Bar and Room end in a slash so children can be appended, and TrimEnd('/') gives back the
        /// objects themselves.
        /// </summary>
        const string Ui = "DiningRoomPage/UI/", Bar = Ui + "FirstBar/", Room = "DiningRoomPage/View/Container/";
        /// <summary>
        /// Popup paths include (Clone) and reach into each popup's Container.
        /// </summary>
        const string Note = Ui + "NoteBookPopup(Clone)/Container/", Salad = Ui + "MakeSaladPopup(Clone)/Container/";
        const string Sandwich = Ui + "MakeSandwichPopup(Clone)/Container/", Cake = Ui + "DecorateCupcakePopup(Clone)/Container/";

        static DiningRoomPageManager Page => DiningRoomPageManager.Instance;
        /// <summary>
        /// Returns the bubble's current text, which is compared as whole lines of talk.
        /// </summary>
        static string Dialog => Find("[DialogManager]/Dialog/Bubble/Text").GetComponent<Text>().text;
        /// <summary>
        /// Find is only reached when the object exists, so a destroyed object reads as not shown.
        /// activeInHierarchy also treats a child of an inactive parent as hidden.
        /// </summary>
        static bool Shown(string path) => EngineHost.Find(path) != null && Find(path).activeInHierarchy;
        /// <summary>
        /// Only entries that end in a space followed by the whole sound path count, so a longer
        /// name that merely contains the path is not matched.
        /// </summary>
        static int Played(string sound) => EngineHost.AudioLog.Count(s => s.EndsWith(" " + sound));
        /// <summary>
        /// The description text is searched for sprite file names, animation state and particle
        /// play counts.
        /// </summary>
        static string Look(string path) => EngineHost.Describe(Find(path));
        /// <summary>
        /// Clones are counted under every root, inactive ones included. A count of 0 therefore
        /// proves a popup was destroyed and not just hidden, and 1 proves it opened once.
        /// </summary>
        static int Popups(string name) => EngineHost.Roots.Sum(r => r.transform.GetComponentsInChildren<Transform>(true).Count(t => t.name == name + "(Clone)"));

        /// <summary>Pressed on from, brought onto to and held there for some frames, then let go.</summary>
        static void Hold(string from, string to, int frames)
        {
            // The pointer moves, presses and runs one frame on the start object before it moves,
            // so the press lands on that object.
            EngineHost.PointerMove(EngineHost.ScreenPoint(Find(from)));
            EngineHost.PointerDown();
            EngineHost.Frame();
            EngineHost.PointerMove(EngineHost.ScreenPoint(Find(to)));
            // The frame count sets how long the tool works: 55 frames clear a stain, 5 load the
            // knife with butter and 110 spread it on the bread.
            for (int i = 0; i < frames; i++) EngineHost.Frame();
            EngineHost.PointerUp();
            // Half a second after release lets the result settle.
            EngineHost.Wait(0.5f);
        }

        /// <summary>The intro, then the opening story skipped as soon as its button takes taps; the bar comes in.</summary>
        static void Begin()
        {
            EngineHost.LoadScene("DiningRoom");
            EngineHost.Wait(7);
            // At seven seconds the story is running and BtnSkip is at full scale, and the 2.5 s
            // after the tap lets the bar slide in.
            Click(Ui + "BtnSkip", 2.5f);
        }

        static void CleanTheStains()
        {
            // Each of the seven stains gets 55 frames on its Collider child.
            for (int i = 1; i <= 7; i++) Hold(Bar + "Tool1", Room + "Stains/Stain" + i + "/Collider", 55);
        }

        static void PaintTheMenu()
        {
            Drag(Bar + "Tool2", Room + "MenuCard", 2.5f);
            // Dragging the card to the Rect corner leaves paint on it before the notebook closes.
            Drag(Note + "Menu/Card", Note + "Rect/BottomRight");
            Click(Note + "BtnClose", 1);
        }

        static void MakeTheSalad()
        {
            Drag(Bar + "Tool3", Room + "Salad", 1.5f);
            // Order matters: the cucumber is cut and put in the bowl, then the tomato, then at
            // least one decoration before OK shows.
            Drag(Salad + "Knife", Salad + "Cucumber/CukeCollider", 5);
            Drag(Salad + "CutCuke/Cut/Piece", Salad + "Salad/BowlCollider", 2.5f);
            Drag(Salad + "Knife", Salad + "CutTomato/Good/TomatoCollider", 3);
            Drag(Salad + "CutTomato/Cut/Piece", Salad + "Salad/BowlCollider", 2);
            Drag(Salad + "DecoRoot/Deco2", Salad + "Salad/BowlCollider", 1);
            Click(Salad + "BtnOk", 1);
        }

        static void ChooseThePizza(int n)
        {
            Drag(Bar + "Tool4", Room + "Pizza", 2.5f);
            // Choosing a pizza only swaps its sprite; closing the strip is what sets step 4.
            Click(Ui + "SecondBar/ScrollBar/Viewport/Content/PizzaIcons/Pizza" + n);
            Click(Ui + "SecondBar/BtnClose", 2);
        }

        static void DecorateTheCupcake()
        {
            Drag(Bar + "Tool5", Room + "Cupcake", 1.5f);
            // A cream and a topping are both needed before BtnOk shows.
            Click(Cake + "Cream2");
            Click(Cake + "Topping3");
            Click(Cake + "BtnOk", 1);
        }

        /// <summary>Once the fifth step has started the ending: salad, pizza, cupcake, and the cupcake again to the girl.</summary>
        static void ServeTheFood()
        {
            // The 3.5 s wait lets the ending bring the girl in before anything is served.
            EngineHost.Wait(3.5f);
            Drag(Room + "Salad", Room + "Serve", 4.5f);
            Drag(Room + "Pizza", Room + "Serve", 4.5f);
            Drag(Room + "Cupcake", Room + "Serve", 6);
            // The cupcake already on Serve is then given to GirlsCupcake, which ends the meal.
            Drag(Room + "Serve/Cupcake", Room + "Role/GirlsCupcake", 1.5f);
        }

        [Fact]
        public void FromTheMapTheIntroAndTheOpeningStoryLeadToTheRoomAndItsToolBar()
        {
            // Map level 7 makes the D7 button available on the map.
            UnlockManager.instance.SetMapLevel(7);
            PlayerPrefs.SetInt("frist_enter_map", 1);
            EngineHost.LoadScene("Map");
            EngineHost.Wait(3);
            Click("MapPage/View/Container/Levels/D7", 2);
            Assert.Equal("DiningRoom", EngineHost.ActiveScene);
            EngineHost.Wait(1);
            Assert.StartsWith("Day 7", Find(Ui + "IntroPopup(Clone)/Container/Text").GetComponent<Text>().text);
            EngineHost.Wait(6);
            Assert.True(Shown("DiningRoomPage/Story"));
            // Dialog is checked at fixed points: the first line at 7 s, the second 3 s later, and
            // the bubble gone 3.2 s after that, once the music has started a single time.
            Assert.Equal("My friends are coming for dinner tonight!", Dialog);
            Assert.Equal(Vector3.one, Find(Ui + "BtnSkip").transform.localScale);
            // During the story the room container sits at x 7.68. Once it ends, the room is back
            // at zero, the bar is at x 85, BtnProgress is at x -88 and BtnSkip has shrunk to zero.
            Assert.Equal(7.68f, Find(Room.TrimEnd('/')).transform.localPosition.x, 3);
            EngineHost.Wait(3);
            Assert.Equal("Oh no, the dining room is a mess. Let's get it ready!", Dialog);
            EngineHost.Wait(3.2f);
            Assert.False(Shown("[DialogManager]/Dialog"));
            Assert.Equal(1, Played("JALTARIO/Level_DiningRoom/bgm (loop)"));
            EngineHost.Wait(4);
            Assert.False(Shown("DiningRoomPage/Story"));
            Assert.Equal(Vector3.zero, Find(Room.TrimEnd('/')).transform.localPosition);
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            Assert.Equal(-88, ((RectTransform)Find(Ui + "BtnProgress").transform).anchoredPosition.x, 1);
            Assert.Equal(Vector3.zero, Find(Ui + "BtnSkip").transform.localScale);
            // Tool6 is hidden at the start because it comes from the sandwich.
            Assert.False(Shown(Bar + "Tool6"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void SkippingTheOpeningStoryStartsTheRoomWithItsMusic()
        {
            EngineHost.LoadScene("DiningRoom");
            EngineHost.Wait(7);
            // An immediate skip hides the story and dialog, returns the room to zero and starts
            // the music once.
            Click(Ui + "BtnSkip");
            Assert.False(Shown("DiningRoomPage/Story"));
            Assert.False(Shown("[DialogManager]/Dialog"));
            Assert.Equal(Vector3.zero, Find(Room.TrimEnd('/')).transform.localPosition);
            Assert.Equal(1, Played("JALTARIO/Level_DiningRoom/bgm (loop)"));
            // The story's own end does not come later.
            EngineHost.Wait(8);
            // decoit still plays exactly once, and the bar arrives at x 85 with no block left.
            Assert.Equal(1, Played("Level_Party/decoit"));
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void RubbingAwayTheSevenStainsSetsStepOneAndPutsTheClothAway()
        {
            Begin();
            for (int i = 1; i <= 6; i++) Hold(Bar + "Tool1", Room + "Stains/Stain" + i + "/Collider", 55);
            // After six stains the sixth is hidden, but STEP_1 waits for the seventh.
            Assert.False(Shown(Room + "Stains/Stain6"));
            Assert.False(Page.STEP_1);
            Hold(Bar + "Tool1", Room + "Stains/Stain7/Collider", 55);
            Assert.True(Page.STEP_1);
            // With the step done, the cloth loses its drag and its DragTarget is back at the
            // tool's origin half a second later.
            Assert.False(Find(Bar + "Tool1").GetComponent<UGUIDrag>().enabled);
            EngineHost.Wait(0.5f);
            Assert.Equal(Vector3.zero, Find(Bar + "Tool1/DragTarget").transform.localPosition);
        }

        [Fact]
        public void TheMenuCardPaintedInTheNotebookGoesOnTheTableAndSetsStepTwo()
        {
            Begin();
            Drag(Bar + "Tool2", Room + "MenuCard", 2.5f);
            // The pen icons come up first, and pen 2 is chosen before painting.
            Assert.True(Shown(Note + "ScrollBar/Content/PenIcons"));
            Click(Note + "ScrollBar/Content/PenIcons/Item_2");
            Drag(Note + "Menu/Card", Note + "Rect/BottomRight");
            Texture2D paint = Find(Note + "Menu/Paint").GetComponent<SpriteRenderer>().sprite.texture;
            // Every pixel is scanned by a flat index, with x = i % width and y = i / width; for a
            // width of 10, i 23 is pixel (3, 2). At least one pixel must have non-zero alpha.
            Assert.Contains(Enumerable.Range(0, paint.width * paint.height), i => paint.GetPixel(i % paint.width, i / paint.width).a > 0);
            Click(Note + "TabSticker", 1.2f);
            Click(Note + "ScrollBar/Content/StickerIcons/Item_1");
            // Sticker 1 adds one child under Deco2.
            Assert.Equal(1, Find(Note + "Menu/Deco/Deco2").transform.childCount);
            Click(Note + "BtnClose", 1);
            Assert.True(Page.STEP_2);
            // The card on the table gets a 480 by 480 texture, and Tool2 keeps full alpha.
            Sprite card = Find(Room + "MenuCard/Paint").GetComponent<SpriteRenderer>().sprite;
            Assert.Equal(480, card.texture.width);
            Assert.Equal(480, card.texture.height);
            Assert.Equal(1f, Find(Bar + "Tool2/DragTarget").GetComponent<Image>().color.a);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheSandwichBringsOutToolSixWhichFeedsThePlateAndSetsStepTwo()
        {
            Begin();
            // The sandwich is reached from the side bar, not from a bar tool.
            Click(Ui + "SideBar/BtnSandwich", 1);
            // Five frames on the butter cup load the knife, and 110 frames on Bread2 spread it
            // until Decorate3 shows.
            Hold(Sandwich + "Knife", Sandwich + "BufferCup", 5);
            Assert.True(Shown(Sandwich + "Knife/DragTarget/Butter"));
            Hold(Sandwich + "Knife", Sandwich + "Bread2/BreadCollider", 110);
            Assert.True(Shown(Sandwich + "Decorate3"));
            EngineHost.Wait(1.5f);
            // Each decoration goes onto its own slot. The finished sandwich then shows, and 3.5 s
            // later the popup has been destroyed.
            for (int i = 1; i <= 3; i++) Drag(Sandwich + "Decorate" + i + "/Drager", Sandwich + "Decorate" + i + "/Slot/Collider", 0.6f);
            Assert.True(Shown(Sandwich + "GoodSandwich"));
            EngineHost.Wait(3.5f);
            Assert.Equal(0, Popups("MakeSandwichPopup"));
            // Tool6 takes Tool2's place in the bar, and step 2 waits until Tool6 is on the plate.
            // Only then does Tool2 come back and Role report state=sandwich.
            Assert.True(Shown(Bar + "Tool6"));
            Assert.False(Shown(Bar + "Tool2"));
            Assert.False(Page.STEP_2);
            Drag(Bar + "Tool6", Room + "Plate", 2);
            Assert.True(Page.STEP_2);
            Assert.Contains("state=sandwich", Look(Room + "Role"));
            Assert.True(Shown(Bar + "Tool2"));
            Assert.False(Shown(Bar + "Tool6"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheSaladCutAndDecoratedInItsPopupGoesIntoTheRoomAndSetsStepThree()
        {
            Begin();
            Drag(Bar + "Tool3", Room + "Salad", 1.5f);
            // The tomato waits until the cucumber is in the bowl; OK comes with the first decoration.
            Drag(Salad + "Knife", Salad + "Cucumber/CukeCollider", 5);
            // Cutting hides the whole cucumber, and putting the piece in the bowl shows Cuke and
            // the good tomato.
            Assert.False(Shown(Salad + "Cucumber"));
            Drag(Salad + "CutCuke/Cut/Piece", Salad + "Salad/BowlCollider", 2.5f);
            Assert.True(Shown(Salad + "Salad/Cuke"));
            Assert.True(Shown(Salad + "CutTomato/Good"));
            Drag(Salad + "Knife", Salad + "CutTomato/Good/TomatoCollider", 3);
            Assert.False(Shown(Salad + "CutTomato/Good"));
            Drag(Salad + "CutTomato/Cut/Piece", Salad + "Salad/BowlCollider", 2);
            Assert.True(Shown(Salad + "DecoRoot"));
            Assert.False(Shown(Salad + "BtnOk"));
            Drag(Salad + "DecoRoot/Deco2", Salad + "Salad/BowlCollider", 1);
            Drag(Salad + "DecoRoot/Deco4", Salad + "Salad/BowlCollider", 1);
            Assert.True(Shown(Salad + "BtnOk"));
            Assert.False(Page.STEP_3);
            // A second tap while the popup closes hands the salad over only once.
            Click(Salad + "BtnOk");
            Click(Salad + "BtnOk", 1);
            Assert.True(Page.STEP_3);
            // A single child under Room/Salad proves one hand-over. It has scale one, keeps Tomato
            // and Deco4 but not Deco1, and all its sprites draw at order 6.
            Transform salad = Find(Room + "Salad/Salad").transform;
            Assert.Equal(1, Find(Room + "Salad").transform.childCount);
            Assert.Equal(Vector3.one, salad.localScale);
            Assert.True(salad.Find("Tomato").gameObject.activeSelf && salad.Find("Deco4").gameObject.activeSelf && !salad.Find("Deco1").gameObject.activeSelf);
            Assert.All(salad.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(6, r.sortingOrder));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void ThePizzaChosenFromItsBarIsServedAndClosingTheBarSetsStepFour()
        {
            Begin();
            Drag(Bar + "Tool4", Room + "Pizza", 2.5f);
            // Pizza 1 shows by default. The chosen pizza shows after 0.1 s, but step 4 waits for
            // the close.
            Assert.Contains("pizza_1.png", Look(Room + "Pizza/Pizza_Sp"));
            Click(Ui + "SecondBar/ScrollBar/Viewport/Content/PizzaIcons/Pizza3");
            EngineHost.Wait(0.1f);
            Assert.Contains("pizza_3.png", Look(Room + "Pizza/Pizza_Sp"));
            Assert.False(Page.STEP_4);
            Click(Ui + "SecondBar/BtnClose", 2);
            Assert.True(Page.STEP_4);
            Assert.False(Shown(Ui + "SecondBar"));
            // The bar is back at x 85 once the strip closes.
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            // A second visit keeps the chosen pizza.
            Drag(Bar + "Tool4", Room + "Pizza", 2.5f);
            Assert.Contains("pizza_3.png", Look(Room + "Pizza/Pizza_Sp"));
        }

        [Fact]
        public void TheDecoratedCupcakeGoesOnItsPlateAndSetsStepFive()
        {
            Begin();
            Drag(Bar + "Tool5", Room + "Cupcake", 1.5f);
            // BtnClose stays hidden throughout, so the popup can only end through OK.
            Assert.False(Shown(Cake + "BtnOk"));
            Click(Cake + "Cream2");
            Click(Cake + "Topping3");
            Assert.True(Shown(Cake + "BtnOk"));
            Assert.False(Shown(Cake + "BtnClose"));
            // A second tap while the popup closes hands the cupcake over only once.
            Click(Cake + "BtnOk");
            Click(Cake + "BtnOk", 1);
            Assert.True(Page.STEP_5);
            // The magic sound is heard exactly once for both taps.
            Assert.Single(EngineHost.AudioLog, s => s.Contains("UI/magic"));
            Transform cake = Find(Room + "Cupcake/Cupcake").transform;
            // The cupcake sits at y 0.51 at half scale, with cream 2 and topping 3.
            Assert.Equal(new Vector3(0, 0.51f, 0), cake.localPosition);
            Assert.Equal(Vector3.one * 0.5f, cake.localScale);
            Assert.Contains("cream_2.png", Look(Room + "Cupcake/Cupcake/Cream"));
            Assert.Contains("topping_3.png", Look(Room + "Cupcake/Cupcake/Topping"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheBackgroundButtonsChangeTheRoomsBackground()
        {
            Begin();
            // Bg2 switches the room's background sprite to bg2.jpg.
            Click(Ui + "SideBar/Bg2", 0.1f);
            Assert.Contains("Level_Party/bg2.jpg", Look(Room + "Bg"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void TheCheckListTicksTheStepsDone()
        {
            Begin();
            // With only step 5 done, the list ticks Step5 and not Step1.
            DecorateTheCupcake();
            Click(Ui + "BtnProgress", 0.5f);
            string list = Ui + "BakeryCheckListPopup(Clone)/Container/";
            Assert.True(Shown(list + "Step5/Check"));
            Assert.False(Shown(list + "Step1/Check"));
        }

        [Fact]
        public void AllFiveStepsServeTheFoodThenTheTalkEndsTheLastDayAndTheMapPlaysItsClosingTalk()
        {
            Begin();
            CleanTheStains();
            PaintTheMenu();
            MakeTheSalad();
            ChooseThePizza(2);
            // The girl stays hidden until all five steps are done. Four seconds after the cupcake,
            // Role shows with ico_cake at display index 2.
            Assert.False(Shown(Room + "Role"));
            DecorateTheCupcake();
            EngineHost.Wait(4);
            Assert.True(Shown(Room + "Role"));
            Assert.Equal(2, Find(Room + "Role/slots/ico_cake").GetComponent<Bones2D.Slot>().displayIndex);
            // Served in order: the pizza waits for the salad.
            Drag(Room + "Pizza", Room + "Serve", 1);
            // A pizza dragged before the salad goes back to (0.92, -0.25). Once the salad is
            // served and removed, ico_cake moves to index 1.
            Assert.Equal(new Vector3(0.92f, -0.25f, 0), Find(Room + "Pizza").transform.localPosition);
            Drag(Room + "Salad", Room + "Serve", 4.5f);
            Assert.Null(EngineHost.Find(Room + "Salad"));
            Assert.Equal(1, Find(Room + "Role/slots/ico_cake").GetComponent<Bones2D.Slot>().displayIndex);
            Drag(Room + "Pizza", Room + "Serve", 4.5f);
            Drag(Room + "Cupcake", Room + "Serve", 6);
            // After the cupcake reaches Serve, Role reports the 70-unhappy state. Giving the
            // cupcake to GirlsCupcake then reparents it there and brings the thank-you line.
            Assert.Contains("state=70-unhappy", Look(Room + "Role"));
            Drag(Room + "Serve/Cupcake", Room + "Role/GirlsCupcake", 1);
            Assert.Same(Find(Room + "Role/GirlsCupcake").transform, Find(Room + "Role/GirlsCupcake/Cupcake").transform.parent);
            Assert.Equal("Thank you for this wonderful dinner!", Dialog);
            // BtnHome stays at zero scale while the closing talk runs.
            Assert.Equal(Vector3.zero, Find(Ui + "BtnHome").transform.localScale);
            // The complete count is taken before the talk. The second line comes after 16 s, then
            // after 3.5 s more there is one present popup, the count is up by one and
            // FristCompleteAnimPlay is 1.
            int finished = UnlockManager.instance.GetLvCompleteCount();
            EngineHost.Wait(16);
            Assert.Equal("Let's do it all again next week!", Dialog);
            EngineHost.Wait(3.5f);
            Assert.Equal(1, Popups("PresentPopup"));
            Assert.False(Shown("[DialogManager]/Dialog"));
            Assert.Equal(finished + 1, UnlockManager.instance.GetLvCompleteCount());
            Assert.Equal(1, PlayerPrefs.GetInt("FristCompleteAnimPlay", 0));

            PlayerPrefs.SetInt("frist_enter_map", 1);
            // Back on the map the closing line shows, and FristCompleteAnimPlay moves on to 2.
            Click(Ui + "PresentPopup(Clone)/Container/BtnOk", 5);
            Assert.Equal("Map", EngineHost.ActiveScene);
            Assert.Equal("What a week! I made it through all seven days!", Dialog);
            Assert.Equal(2, PlayerPrefs.GetInt("FristCompleteAnimPlay", 0));
        }

        [Fact]
        public void TheEndingWaitsForAllFiveStepsAndStartsOnceThoughAStepIsDoneAgain()
        {
            Begin();
            // STEP_1 to STEP_3 are set directly, so only the pizza and cupcake are played.
            foreach (int step in new[] { 1, 2, 3 }) EngineHost.Set(Page, "STEP_" + step, true);
            ChooseThePizza(1);
            Assert.True(Page.STEP_4);
            EngineHost.Wait(4);
            // Four steps are not enough, so Role stays hidden.
            Assert.False(Shown(Room + "Role"));
            Drag(Bar + "Tool5", Room + "Cupcake", 1.5f);
            // OK is tapped with only cream 1 chosen, then the cupcake is decorated in full. The
            // ending still starts once, and o21 plays a single time.
            Click(Cake + "Cream1");
            Click(Cake + "BtnOk", 0.3f);
            DecorateTheCupcake();
            EngineHost.Wait(3);
            Assert.True(Shown(Room + "Role"));
            Assert.Equal(1, Played("JALTARIO/Level_DiningRoom/o21"));
        }

        [Fact]
        public void SkippingTheEndingTalkCompletesTheLevelOnce()
        {
            Begin();
            // Steps 1 to 4 are set directly, so the cupcake alone starts the ending.
            foreach (int step in new[] { 1, 2, 3, 4 }) EngineHost.Set(Page, "STEP_" + step, true);
            DecorateTheCupcake();
            ServeTheFood();
            int finished = UnlockManager.instance.GetLvCompleteCount();
            // Skipping the ending talk, with 20 s to settle, clears the dialog, leaves one present
            // popup and raises the complete count by exactly one.
            Click(Ui + "BtnSkip", 20);
            Assert.False(Shown("[DialogManager]/Dialog"));
            Assert.Equal(1, Popups("PresentPopup"));
            Assert.Equal(finished + 1, UnlockManager.instance.GetLvCompleteCount());
        }

        [Fact]
        public void TheScarfGameOpenedFromTheRoomFinishesAndCloses()
        {
            Begin();
            Click(Ui + "SideBar/BtnScarf", 1);
            string scarf = Ui + "ActionGamePopup(Clone)/Container/";
            // The 40 taps alternate left and right. Three seconds later the popup is destroyed and
            // no block remains.
            for (int i = 0; i < 40; i++) Click(scarf + (i % 2 == 0 ? "BtnLeft" : "BtnRight"));
            EngineHost.Wait(3);
            Assert.Equal(0, Popups("ActionGamePopup"));
            Assert.Equal(0, BlockLayer.Count);
        }
    }
}
