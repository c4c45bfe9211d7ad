/*
 * Checks the covering layer used on resume. Show puts a full-screen mask over the scene, either
 * black at once or faded up from clear. Remove takes it down after a delay or a fade and runs its
 * callback just before the layer is destroyed. Time is driven by EngineHost.Wait, so each assert
 * reads the state after a known number of seconds. The last two tests cover a Show that arrives
 * during a pending Remove, which keeps the layer, and a Remove when no layer exists, which does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class IOSResumeBlockLayerTests : GameTest
    {
        /// <summary>
        /// Looked up again on every use, because a Remove destroys the layer and a later Show
        /// builds a new one.
        /// </summary>
        static Image Mask => EngineHost.Find("IOSResumeBlockLayer(Clone)/Mask").GetComponent<Image>();

        [Fact]
        public void ShowWithoutFadeCoversAtOnceAndRemoveAfterDelayRunsCallbackBeforeDestroying()
        {
            var log = new List<string>();
            IOSResumeBlockLayer.Show(false, () => log.Add("shown"));
            Assert.Equal(new[] { "shown" }, log);
            Assert.Equal(Color.black, Mask.color);

            // The callback records whether the layer still exists when it runs. At 0.9 s nothing
            // has happened yet; by 1.1 s the entry reads True and the layer is gone, so the
            // callback runs before the destroy.
            IOSResumeBlockLayer.Remove(1f, false, () => log.Add("removed, layer there: " + (EngineHost.Find("IOSResumeBlockLayer(Clone)") != null)));
            EngineHost.Wait(0.9f);
            Assert.Single(log);
            EngineHost.Wait(0.2f);
            Assert.Equal("removed, layer there: True", log[1]);
            Assert.Null(EngineHost.Find("IOSResumeBlockLayer(Clone)"));
        }

        [Fact]
        public void ShowWithFadeRunsCallbackWhenOpaqueAndFadedRemoveDestroysAfterFadeOut()
        {
            int shown = 0, removed = 0;
            IOSResumeBlockLayer.Show(true, () => shown++);
            Assert.Equal(0f, Mask.color.a);
            EngineHost.Wait(0.25f);
            // A quarter second in, the alpha lies between 0.1 and 0.9, so the fade is under way.
            // The callback waits for full opacity, which is reached by 0.55 s.
            Assert.InRange(Mask.color.a, 0.1f, 0.9f);
            Assert.Equal(0, shown);
            EngineHost.Wait(0.3f);
            Assert.Equal(1, shown);
            Assert.Equal(1f, Mask.color.a);

            IOSResumeBlockLayer.Remove(0, true, () => removed++);
            EngineHost.Wait(0.3f);
            Assert.Equal(0, removed);
            Assert.InRange(Mask.color.a, 0.01f, 0.9f);
            EngineHost.Wait(0.4f);
            Assert.Equal(1, removed);
            Assert.Null(EngineHost.Find("IOSResumeBlockLayer(Clone)"));
        }

        [Fact]
        public void ShowDuringADelayedOrFadingRemoveKeepsTheLayer()
        {
            IOSResumeBlockLayer.Show();
            IOSResumeBlockLayer.Remove(1f);
            EngineHost.Wait(0.5f);
            // This Show comes halfway through the one-second delay and cancels it. The second half
            // of the block does the same for a faded Remove, and the mask ends fully black.
            IOSResumeBlockLayer.Show();
            EngineHost.Wait(1f);
            Assert.NotNull(EngineHost.Find("IOSResumeBlockLayer(Clone)"));

            IOSResumeBlockLayer.Remove(0, true);
            EngineHost.Wait(0.3f);
            IOSResumeBlockLayer.Show();
            EngineHost.Wait(0.5f);
            Assert.NotNull(EngineHost.Find("IOSResumeBlockLayer(Clone)"));
            Assert.Equal(Color.black, Mask.color);
        }

        [Fact]
        public void ShowAfterRemoveMakesAFreshLayerAndRemoveWithoutLayerDoesNothing()
        {
            int removed = 0;
            IOSResumeBlockLayer.Remove(0, false, () => removed++);
            EngineHost.Wait(0.1f);
            Assert.Equal(0, removed);

            IOSResumeBlockLayer.Show();
            IOSResumeBlockLayer.Remove(0, false, null);
            EngineHost.Frame();
            IOSResumeBlockLayer.Show();
            EngineHost.Frame();
            Assert.NotNull(EngineHost.Find("IOSResumeBlockLayer(Clone)"));
        }
    }
}
