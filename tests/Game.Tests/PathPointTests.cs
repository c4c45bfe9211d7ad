/*
 * Builds chains of path points by hand and checks how their states drive the line each one draws.
 * Point wires a line renderer, an index and the previous and next links. The tests then set states
 * directly and use simulated pointer input.
 */
using JALTARIO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PathPointTests : GameTest
    {
        static PathPoint Point(string name, float x, PathPoint last, int index)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 0, 0);
            var line = new GameObject("Line").AddComponent<LineRenderer>();
            line.transform.SetParent(go.transform);
            PathPoint p = go.AddComponent<PathPoint>();
            p.m_LineRenderer = line;
            p.m_LastPathPoint = last;
            p.m_Index = index;
            // Links are set both ways, because enabling a point reaches back to finish the one
            // before it.
            if (last != null) last.m_NextPathPoint = p;
            return p;
        }

        [Fact]
        public void EnablingAPointFinishesThePreviousOneWhichDrawsItsLineToIt()
        {
            Example.Build.Camera();
            PathPoint a = Point("A", -1, null, 0), b = Point("B", 2, a, 1);
            EngineHost.Frame();
            Assert.Equal("UI", a.m_LineRenderer.sortingLayerName);

            // Enabling a point on its own keeps its line hidden. Only the next point's enabling
            // finishes it and shows the line.
            a.SetState(PathPoint.STATE_ENABLE);
            Assert.True(a.IsEnable());
            Assert.False(a.m_LineRenderer.gameObject.activeSelf);

            b.SetState(PathPoint.STATE_ENABLE);
            Assert.True(a.IsFinish());
            Assert.True(a.m_LineRenderer.gameObject.activeSelf);
            // The finished point's line ends at the next point's position, x 2.
            Assert.Equal(new Vector3(2, 0, 0), EngineHost.LinePosition(a.m_LineRenderer, 1));
            Assert.False(b.IsFinish());
        }

        [Fact]
        public void TheDragLineFollowsThePointerAndTheDragEndsOnRelease()
        {
            Example.Build.Camera();
            PathPoint a = Point("A", 0, null, 0);
            EngineHost.Frame();
            a.SetState(PathPoint.STATE_DRAGING);
            // Under the camera built here, pointer 484,568 maps to world 1,0 and 384,768 to 0,2.
            // That puts the screen centre at 384,568, with 100 pixels to one world unit.
            EngineHost.PointerMove(new Vector2(484, 568));
            EngineHost.PointerDown();
            EngineHost.Frame();
            Assert.True(a.IsDraging());
            Assert.Equal(new Vector3(1, 0, 0), EngineHost.LinePosition(a.m_LineRenderer, 1));

            EngineHost.PointerMove(new Vector2(384, 768));
            EngineHost.Frame();
            Assert.Equal(new Vector3(0, 2, 0), EngineHost.LinePosition(a.m_LineRenderer, 1));

            EngineHost.PointerUp();
            EngineHost.Frame();
            // Release returns the point to enabled and hides its line.
            Assert.True(a.IsEnable());
            Assert.False(a.m_LineRenderer.gameObject.activeSelf);
        }
    }
}
