using System.Linq;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DiningRoomTests : GameTest
    {
        const string Ui = "DiningRoomPage/UI/", Bar = Ui + "FirstBar/", Room = "DiningRoomPage/View/Container/";
        const string Note = Ui + "NoteBookPopup(Clone)/Container/", Salad = Ui + "MakeSaladPopup(Clone)/Container/";
        const string Sandwich = Ui + "MakeSandwichPopup(Clone)/Container/", Cake = Ui + "DecorateCupcakePopup(Clone)/Container/";

        static DiningRoomPageManager Page => DiningRoomPageManager.Instance;
        static string Dialog => Find("[DialogManager]/Dialog/Bubble/Text").GetComponent<Text>().text;
        static bool Shown(string path) => EngineHost.Find(path) != null && Find(path).activeInHierarchy;
        static int Played(string sound) => EngineHost.AudioLog.Count(s => s.EndsWith(" " + sound) || s.Contains(" " + sound + " "));
        static string Look(string path) => EngineHost.Describe(Find(path));
        static int Popups(string name) => EngineHost.Roots.Sum(r => r.transform.GetComponentsInChildren<Transform>(true).Count(t => t.name == name + "(Clone)"));

        static void Click(string path, float wait = 0)
        {
            EngineHost.Click(Find(path));
            EngineHost.Wait(wait);
        }

        static void Drag(string from, string to, float wait = 0)
        {
            EngineHost.Drag(Find(from), Find(to));
            EngineHost.Wait(wait);
        }

        /// <summary>Pressed on from, brought onto to and held there for some frames, then let go.</summary>
        static void Hold(string from, string to, int frames)
        {
            EngineHost.PointerMove(EngineHost.ScreenPoint(Find(from)));
            EngineHost.PointerDown();
            EngineHost.Frame();
            EngineHost.PointerMove(EngineHost.ScreenPoint(Find(to)));
            for (int i = 0; i < frames; i++) EngineHost.Frame();
            EngineHost.PointerUp();
            EngineHost.Wait(0.5f);
        }

        /// <summary>The intro, then the opening story skipped as soon as its button takes taps; the bar comes in.</summary>
        static void Begin()
        {
            EngineHost.LoadScene("DiningRoom");
            EngineHost.Wait(7);
            Click(Ui + "BtnSkip", 2.5f);
        }

        static void CleanTheStains()
        {
            for (int i = 1; i <= 7; i++) Hold(Bar + "Tool1", Room + "Stains/Stain" + i + "/Collider", 55);
            EngineHost.Wait(0.5f);
        }

        static void PaintTheMenu()
        {
            Drag(Bar + "Tool2", Room + "MenuCard", 2.5f);
            Drag(Note + "Menu/Card", Note + "Rect/BottomRight");
            Click(Note + "BtnClose", 1);
        }

        static void MakeTheSalad()
        {
            Drag(Bar + "Tool3", Room + "Salad", 1.5f);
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
            Click(Ui + "SecondBar/ScrollBar/Viewport/Content/PizzaIcons/Pizza" + n);
            Click(Ui + "SecondBar/BtnClose", 2);
        }

        static void DecorateTheCupcake()
        {
            Drag(Bar + "Tool5", Room + "Cupcake", 1.5f);
            Click(Cake + "Cream2");
            Click(Cake + "Topping3");
            Click(Cake + "BtnOk", 1);
        }

        /// <summary>The five steps as their jobs leave them, then the food served: salad, pizza, cupcake, and the cupcake again to the girl.</summary>
        static void ServeTheFood()
        {
            EngineHost.Wait(4);
            Drag(Room + "Salad", Room + "Serve", 4.5f);
            Drag(Room + "Pizza", Room + "Serve", 4.5f);
            Drag(Room + "Cupcake", Room + "Serve", 6);
            Drag(Room + "Serve/Cupcake", Room + "Role/GirlsCupcake", 1);
        }

        [Fact]
        public void FromTheMapTheIntroAndTheOpeningStoryLeadToTheRoomAndItsToolBar()
        {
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
            Assert.Equal("My friends are coming for dinner tonight!", Dialog);
            Assert.Equal(Vector3.one, Find(Ui + "BtnSkip").transform.localScale);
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
            Assert.False(Shown(Bar + "Tool6"));
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void SkippingTheOpeningStoryStartsTheRoomWithItsMusic()
        {
            EngineHost.LoadScene("DiningRoom");
            EngineHost.Wait(7);
            Click(Ui + "BtnSkip");
            Assert.False(Shown("DiningRoomPage/Story"));
            Assert.False(Shown("[DialogManager]/Dialog"));
            Assert.Equal(Vector3.zero, Find(Room.TrimEnd('/')).transform.localPosition);
            Assert.Equal(1, Played("JALTARIO/Level_DiningRoom/bgm (loop)"));
            // The story's own end does not come later.
            EngineHost.Wait(8);
            Assert.Equal(1, Played("Level_Party/decoit"));
            Assert.Equal(85, ((RectTransform)Find(Bar.TrimEnd('/')).transform).anchoredPosition.x, 1);
            Assert.Equal(0, BlockLayer.Count);
        }

        [Fact]
        public void RubbingAwayTheSevenStainsSetsStepOneAndPutsTheClothAway()
        {
            Begin();
            for (int i = 1; i <= 6; i++) Hold(Bar + "Tool1", Room + "Stains/Stain" + i + "/Collider", 55);
            Assert.False(Shown(Room + "Stains/Stain6"));
            Assert.False(Page.STEP_1);
            Hold(Bar + "Tool1", Room + "Stains/Stain7/Collider", 55);
            Assert.True(Page.STEP_1);
            Assert.False(Find(Bar + "Tool1").GetComponent<UGUIDrag>().enabled);
            EngineHost.Wait(0.5f);
            Assert.Equal(Vector3.zero, Find(Bar + "Tool1/DragTarget").transform.localPosition);
        }

        [Fact]
        public void TheMenuCardPaintedInTheNotebookGoesOnTheTableAndSetsStepTwo()
        {
            Begin();
            Drag(Bar + "Tool2", Room + "MenuCard", 2.5f);
            Assert.True(Shown(Note + "ScrollBar/Content/PenIcons"));
            Click(Note + "ScrollBar/Content/PenIcons/Item_2");
            Drag(Note + "Menu/Card", Note + "Rect/BottomRight");
            Texture2D paint = Find(Note + "Menu/Paint").GetComponent<SpriteRenderer>().sprite.texture;
            Assert.Contains(Enumerable.Range(0, paint.width * paint.height), i => paint.GetPixel(i % paint.width, i / paint.width).a > 0);
            Click(Note + "TabSticker", 1.2f);
            Click(Note + "ScrollBar/Content/StickerIcons/Item_1");
            Assert.Equal(1, Find(Note + "Menu/Deco/Deco2").transform.childCount);
            Click(Note + "BtnClose", 1);
            Assert.True(Page.STEP_2);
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
            Click(Ui + "SideBar/BtnSandwich", 1);
            Hold(Sandwich + "Knife", Sandwich + "BufferCup", 5);
            Assert.True(Shown(Sandwich + "Knife/DragTarget/Butter"));
            Hold(Sandwich + "Knife", Sandwich + "Bread2/BreadCollider", 110);
            Assert.True(Shown(Sandwich + "Decorate3"));
            EngineHost.Wait(1.5f);
            for (int i = 1; i <= 3; i++) Drag(Sandwich + "Decorate" + i + "/Drager", Sandwich + "Decorate" + i + "/Slot/Collider", 0.6f);
            Assert.True(Shown(Sandwich + "GoodSandwich"));
            EngineHost.Wait(3.5f);
            Assert.Equal(0, Popups("MakeSandwichPopup"));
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
    }
}
