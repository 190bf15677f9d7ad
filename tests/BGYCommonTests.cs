/*
 * xUnit tests for the shared helpers. They cover polygon union, the integer-point round trip and
 * loop closing in GeomertyConvert2D, the name character check in Elements, Line.IntersectionPoint
 * for bound and unbound lines, and the filter built by SelectionFilterHelper. The Revit objects
 * are constructed directly, and the picks are queued on Selection.ObjectPicks.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BGYCommon;
using BGYCommon.GeoConvert2d;
using ClipperLib;
using Xunit;

namespace galnoria.Tests
{
    public class BGYCommonTests
    {
        /// <summary>
        /// Reads the arguments as x, y pairs with Z = 0; an odd count indexes past the end and
        /// throws.
        /// </summary>
        private static List<XYZ> Points(params double[] xy)
        {
            List<XYZ> points = new List<XYZ>();
            for (int i = 0; i < xy.Length; i += 2)
            {
                points.Add(new XYZ(xy[i], xy[i + 1], 0));
            }
            return points;
        }

        [Fact]
        public void GeomertyConvert2D_UnionOfTwoStripsInAnL_IsTheirOutline()
        {
            // 横条 10×2 与竖条 2×10 在原点处重叠 2×2：并集为 L 形，面积 36
            List<Curve> horizontal = GeomertyConvert2D.GetPolgonCurves(Points(0, 0, 10, 0, 10, 2, 0, 2));
            // The second strip is passed as points, not curves, so GetIntPoints is exercised with
            // both kinds of input.
            List<XYZ> vertical = Points(0, 0, 2, 0, 2, 10, 0, 10);

            List<List<IntPoint>> union = GeomertyConvert2D.PolygonClipperUtils(
                new List<List<IntPoint>> { GeomertyConvert2D.GetIntPoints(horizontal) },
                new List<List<IntPoint>> { GeomertyConvert2D.GetIntPoints(vertical) },
                ClipType.ctUnion);

            // Assert.Single requires the union to come out as exactly one polygon.
            List<XYZ> outline = GeomertyConvert2D.GetRevitPoints(Assert.Single(union));
            List<XYZ> corners = Points(0, 0, 10, 0, 10, 2, 2, 2, 2, 10, 0, 10);
            // 轮廓恰为 L 形的六个拐角（重叠处与边上的共线点不留）
            Assert.Equal(6, outline.Count);
            // Each corner must appear within 1e-9; their order and orientation are not checked.
            Assert.All(corners, c => Assert.Contains(outline, p => p.IsAlmostEqualTo(c, 1e-9)));

            // Shoelace sum. The absolute value below makes the check independent of winding: 20 +
            // 20 - 4 = 36.
            double area = 0;
            for (int i = 0; i < outline.Count; i++)
            {
                XYZ a = outline[i], b = outline[(i + 1) % outline.Count];
                area += (a.X * b.Y - b.X * a.Y) / 2;
            }
            Assert.Equal(36, System.Math.Abs(area), 9);

            // 面积形心：(20×5 + 16×1) / 36，y 同理
            XYZ center = GeomertyConvert2D.ToXYZ(GeomertyConvert2D.GetCenter(GeomertyConvert2D.ToPoly2d(outline)));
            // The L is symmetric about y = x, so both coordinates are 116 / 36 ≈ 3.222.
            Assert.True(center.IsAlmostEqualTo(new XYZ(116.0 / 36, 116.0 / 36, 0), 1e-9));
        }

        [Fact]
        public void GeomertyConvert2D_PointsSurviveTheRoundTrip()
        {
            // A large X with many decimals, a Y of -3 mm in feet and a non-zero Z test the
            // precision of the integer scaling; the expected result drops Z to 0.
            XYZ point = new XYZ(12345.6789012, -3.0 / 304.8, 3.5);

            XYZ back = GeomertyConvert2D.GetRevitPoints(GeomertyConvert2D.GetIntPoints(new List<XYZ> { point }))[0];

            Assert.True(back.IsAlmostEqualTo(new XYZ(point.X, point.Y, 0), 1e-6));
        }

        [Fact]
        public void GeomertyConvert2D_GetPolgonCurves_ClosesTheLoop()
        {
            List<XYZ> points = Points(0, 0, 4, 0, 4, 3);

            List<Curve> curves = GeomertyConvert2D.GetPolgonCurves(points);

            // Three points give three curves; the last one runs from (4, 3) back to the first
            // point, as the modulo below checks.
            Assert.Equal(3, curves.Count);
            for (int i = 0; i < curves.Count; i++)
            {
                Assert.True(curves[i].GetEndPoint(0).IsAlmostEqualTo(points[i]));
                Assert.True(curves[i].GetEndPoint(1).IsAlmostEqualTo(points[(i + 1) % points.Count]));
            }
        }

        [Theory]
        [InlineData("BY_S", false)]
        [InlineData("后浇带_1", false)]
        [InlineData("a\\b", true)]
        [InlineData("a:b", true)]
        [InlineData("a{b", true)]
        [InlineData("a}b", true)]
        [InlineData("a[b", true)]
        [InlineData("a]b", true)]
        [InlineData("a|b", true)]
        [InlineData("a;b", true)]
        [InlineData("a<b", true)]
        [InlineData("a>b", true)]
        [InlineData("a?b", true)]
        [InlineData("a`b", true)]
        [InlineData("a~b", true)]
        [InlineData("a\tb", true)]
        [InlineData("a\u0001b", true)]
        public void Elements_ContainSpecial(string text, bool expected)
        {
            Assert.Equal(expected, Elements.ContainSpecial(text));
        }

        /// <summary>
        /// Arguments are segment A–B, segment C–D, whether they meet and where. In the last case,
        /// the extension of A–B would cross C–D at (5, 0), but A–B ends at x = 4, so null is
        /// expected.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 10, 10, 0, 10, 10, 0, true, 5, 5)]      // 相交
        [InlineData(0, 0, 5, 0, 5, 0, 5, 5, true, 5, 0)]          // 端点相接
        [InlineData(0, 0, 5, 0, 5, 0, 9, 0, true, 5, 0)]          // 共线相接
        [InlineData(0, 0, 10, 0, 0, 1, 10, 1, false, 0, 0)]       // 平行
        [InlineData(0, 0, 4, 0, 5, -1, 5, 1, false, 0, 0)]        // 延长线才相交
        public void IntersectionPoint_OfBoundLines(double ax, double ay, double bx, double by,
            double cx, double cy, double dx, double dy, bool meet, double px, double py)
        {
            Line line = Line.CreateBound(new XYZ(ax, ay, 0), new XYZ(bx, by, 0));
            Line other = Line.CreateBound(new XYZ(cx, cy, 0), new XYZ(dx, dy, 0));

            XYZ point = line.IntersectionPoint(other);

            if (meet)
            {
                Assert.True(point.IsAlmostEqualTo(new XYZ(px, py, 0), 1e-9));
            }
            else
            {
                Assert.Null(point);
            }
        }

        [Fact]
        public void IntersectionPoint_OfUnboundLines_IsWhereTheyCross()
        {
            Line line = Line.CreateUnbound(new XYZ(0, 0, 0), XYZ.BasisX);
            Line other = Line.CreateUnbound(new XYZ(7, 3, 0), new XYZ(1, 1, 0));

            // The x axis meets the line from (7, 3) along (1, 1) where y = 0, which is 3 steps
            // back at x = 4; unbound lines are not limited by endpoints.
            Assert.True(line.IntersectionPoint(other).IsAlmostEqualTo(new XYZ(4, 0, 0), 1e-9));
        }

        [Fact]
        public void SelectionFilterHelper_PickTakesOnlyWhatThePredicateAdmits()
        {
            Document doc = new Document();
            UIDocument uidoc = new UIDocument(doc);
            ViewPlan plan = new ViewPlan(doc);
            Floor floor = new Floor(doc);
            // The plan is queued before the floor. The test expects PickObject to pass over the
            // reference the filter rejects and return the floor.
            uidoc.Selection.ObjectPicks.Enqueue(new Reference(plan));
            uidoc.Selection.ObjectPicks.Enqueue(new Reference(floor));
            ISelectionFilter filter = SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, e => e is Floor, null);

            Reference picked = uidoc.Selection.PickObject(ObjectType.Element, filter);

            Assert.Same(floor, doc.GetElement(picked));
            // The filter is also checked directly: a reference to the plan is refused.
            Assert.False(filter.AllowReference(new Reference(plan), XYZ.Zero));
        }
    }
}
