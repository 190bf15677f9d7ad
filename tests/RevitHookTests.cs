/*
 * Drives the RevitHook drawing tools with point picks queued in advance and checks the geometry
 * each tool returns. A helper builds the command data from a document, an active plan view and the
 * queued picks. Each tool's OnDraw reads from that queue, and an empty queue acts as the user
 * cancelling. The tests check both full input and cancelled input, then check that the reverse pen
 * colour is derived from the background colour.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitHook;
using Xunit;

namespace galnoria.Tests
{
    /// <summary>
    /// RevitHook 绘制工具：点选由替身 Selection 的队列给出，队列空即用户取消
    /// </summary>
    public class RevitHookTests
    {
        /// <summary>
        /// Picks are queued in argument order, so the first XYZ is the first point a tool receives.
        /// With no arguments the queue starts empty, and the first pick is a cancel.
        /// </summary>
        private static ExternalCommandData Command(params XYZ[] picks)
        {
            Document doc = new Document();
            UIDocument uidoc = new UIDocument(doc);
            uidoc.ActiveView = new ViewPlan(doc);
            foreach (XYZ p in picks) uidoc.Selection.PointPicks.Enqueue(p);
            return new ExternalCommandData(new UIApplication(uidoc));
        }

        /// <summary>
        /// Uses IsAlmostEqualTo rather than exact equality, so small floating-point error in
        /// computed points passes. The message shows both points when the assertion fails.
        /// </summary>
        private static void AssertXYZ(XYZ expected, XYZ actual)
        {
            Assert.True(expected.IsAlmostEqualTo(actual), $"期望 {expected}，实为 {actual}");
        }

        [Fact]
        public void SpringLine_TwoPicksGiveTheLine_CancelGivesNull()
        {
            SysSpringLine2 tool = new SysSpringLine2(Command(new XYZ(1, 2, 0), new XYZ(5, 4, 0)));
            //选起点之前按下 Shift
            typeof(SysSpringLine2).GetMethod("M_GlobalHook_KeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(tool, new object[] { null, new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.ShiftKey | System.Windows.Forms.Keys.Shift) });
            // The Shift key-down handler is private, so it is invoked through reflection before
            // OnDraw. OnDraw then uses both queued picks as the start and end points.
            tool.OnDraw();
            Line line = tool.ReturnSpringLine();
            AssertXYZ(new XYZ(1, 2, 0), line.GetEndPoint(0));
            AssertXYZ(new XYZ(5, 4, 0), line.GetEndPoint(1));

            // With nothing queued, the first pick cancels, and ReturnSpringLine returns null
            // instead of a line.
            SysSpringLine2 cancelled = new SysSpringLine2(Command());
            cancelled.OnDraw();
            Assert.Null(cancelled.ReturnSpringLine());
        }

        [Fact]
        public void Circle_CentreAndPointGiveCircleAndTwoArcs()
        {
            // SysCircle takes the UIApplication, not the ExternalCommandData. The centre is
            // (10,10,0) and the second pick is (13,14,0), so the radius is √(3²+4²) = 5.
            SysCircle tool = new SysCircle(Command(new XYZ(10, 10, 0), new XYZ(13, 14, 0)).Application);
            tool.OnDraw();
            Arc circle = tool.ReturnCircle();
            AssertXYZ(new XYZ(10, 10, 0), circle.Center);
            Assert.Equal(5, circle.Radius, 6);

            // The two arcs together must cover the full circle: 2π·5 ≈ 31.415927, checked to 6
            // decimal places. Each arc ends where the other starts, which makes a closed loop.
            List<Curve> arcs = tool.ReturnBoundArcs();
            Assert.Equal(2, arcs.Count);
            Assert.Equal(2 * System.Math.PI * 5, arcs[0].Length + arcs[1].Length, 6);
            AssertXYZ(arcs[0].GetEndPoint(1), arcs[1].GetEndPoint(0));
            AssertXYZ(arcs[1].GetEndPoint(1), arcs[0].GetEndPoint(0));
            foreach (Curve c in arcs)
            {
                AssertXYZ(new XYZ(10, 10, 0), ((Arc)c).Center);
                Assert.Equal(5, ((Arc)c).Radius, 6);
            }
        }

        [Fact]
        public void Rectangle_TwoCornersGiveFourEdgesInOrder()
        {
            // The picked corners are (4,1,2) and (0,3,2). The first edge must start at (0,3,2),
            // the corner with the smaller x and larger y, and then run to (4,3,2), (4,1,2) and
            // (0,1,2). Z stays at 2 throughout.
            SysRectangle tool = new SysRectangle(Command(new XYZ(4, 1, 2), new XYZ(0, 3, 2)).Application);
            tool.OnDraw();
            List<Line> edges = tool.ReturnRectangle();
            XYZ[] corners = { new XYZ(0, 3, 2), new XYZ(4, 3, 2), new XYZ(4, 1, 2), new XYZ(0, 1, 2) };
            Assert.Equal(4, edges.Count);
            for (int i = 0; i < 4; i++)
            {
                AssertXYZ(corners[i], edges[i].GetEndPoint(0));
                // The modulo makes the last edge end at corners[0], so the four edges form a
                // closed loop.
                AssertXYZ(corners[(i + 1) % 4], edges[i].GetEndPoint(1));
            }

            SysRectangle cancelled = new SysRectangle(Command().Application);
            cancelled.OnDraw();
            Assert.Null(cancelled.ReturnRectangle());
        }

        [Fact]
        public void PolyLine_PicksUntilCancel()
        {
            SysPolyLine2 tool = new SysPolyLine2(Command(new XYZ(0, 0, 0), new XYZ(3, 0, 0), new XYZ(3, 4, 0)));
            tool.OnDraw();
            // Three picks give two lines. The next pick finds the queue empty, which ends the
            // drawing, and isFinish is true.
            List<Line> lines = tool.ReturnAllLines();
            Assert.True(tool.isFinish);
            Assert.Equal(2, lines.Count);
            AssertXYZ(new XYZ(0, 0, 0), lines[0].GetEndPoint(0));
            AssertXYZ(new XYZ(3, 0, 0), lines[0].GetEndPoint(1));
            AssertXYZ(new XYZ(3, 0, 0), lines[1].GetEndPoint(0));
            AssertXYZ(new XYZ(3, 4, 0), lines[1].GetEndPoint(1));

            SysPolyLine2 cancelled = new SysPolyLine2(Command());
            cancelled.OnDraw();
            // With no picks, ReturnAllLines gives an empty list, not null, and isFinish stays
            // false.
            Assert.Empty(cancelled.ReturnAllLines());
            Assert.False(cancelled.isFinish);
        }

        [Fact]
        public void ReversePen_IsTheInverseOfTheViewBackground()
        {
            UIApplication app = Command().Application;
            app.Application.BackgroundColor = new Color(0, 64, 255);

            // Each channel of the pen colour is 255 minus the background channel: (255-0, 255-64,
            // 255-255) = (255,191,0). Comparing ToArgb values checks all four ARGB components
            // together.
            System.Drawing.Pen pen = SysRHDrawPublic.ReversePen(new CommandData(app));

            Assert.Equal(System.Drawing.Color.FromArgb(255, 191, 0).ToArgb(), pen.Color.ToArgb());
        }
    }
}
