/*
 * Converts plane geometry between Revit XYZ points, Clipper integer points and g3 polygons, and
 * runs Clipper boolean operations. Coordinates in feet are multiplied by Scale and rounded into
 * IntPoint for clipping, then divided back into XYZ with Z set to 0. Callers therefore go XYZ →
 * IntPoint → PolygonClipperUtils → GetRevitPoints, and can then build a g3 polygon to take its
 * centroid or a closed loop of lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ClipperLib;
using g3;

namespace BGYCommon.GeoConvert2d
{
    /// <summary>
    /// 平面几何在 Revit 点、Clipper 整数点与 g3 二维多边形之间的转换
    /// </summary>
    public static class GeomertyConvert2D
    {
        /// <summary>
        /// 英尺坐标放大为整数的倍数：往返误差不超过 5e-9 英尺
        /// </summary>
        private const double Scale = 1e8;

        /// <summary>
        /// 首尾相接的曲线的各起点
        /// </summary>
        public static List<IntPoint> GetIntPoints(List<Curve> curves)
        {
            // Only start points are taken, so the curves must chain end to start, and an arc keeps
            // just its start point.
            return GetIntPoints(curves.Select(c => c.GetEndPoint(0)).ToList());
        }

        public static List<IntPoint> GetIntPoints(List<XYZ> points)
        {
            // Rounding rather than truncating keeps each coordinate within half a unit:
            // 1.234567891 ft becomes 123456789. Z is dropped.
            return points.Select(p => new IntPoint((long)Math.Round(p.X * Scale), (long)Math.Round(p.Y * Scale))).ToList();
        }

        /// <summary>
        /// 整数点还原为 Revit 点（Z = 0）
        /// </summary>
        public static List<XYZ> GetRevitPoints(List<IntPoint> points)
        {
            return points.Select(p => new XYZ(p.X / Scale, p.Y / Scale, 0)).ToList();
        }

        /// <summary>
        /// 多边形布尔运算（非零填充）
        /// </summary>
        public static List<List<IntPoint>> PolygonClipperUtils(List<List<IntPoint>> subjects, List<List<IntPoint>> clips, ClipType clipType)
        {
            Clipper clipper = new Clipper();
            clipper.AddPaths(subjects, PolyType.ptSubject, true);
            clipper.AddPaths(clips, PolyType.ptClip, true);
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            // Subject and clip paths are both filled with the non-zero rule.
            clipper.Execute(clipType, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            return solution;
        }

        public static Polygon2d ToPoly2d(List<XYZ> points)
        {
            return new Polygon2d(points.Select(p => new Vector2d(p.X, p.Y)));
        }

        /// <summary>
        /// 多边形的面积形心
        /// </summary>
        public static Vector2d GetCenter(Polygon2d polygon)
        {
            IReadOnlyList<Vector2d> v = polygon.Vertices;
            double area = 0, cx = 0, cy = 0;
            for (int i = 0; i < v.Count; i++)
            {
                // Shoelace sums: area collects twice the signed area, so dividing by 3·area is
                // dividing by 6 times the area. For the unit square (0,0),(1,0),(1,1),(0,1) the
                // sums are area 2 and cx 3, which gives x = 0.5. The signs cancel for either
                // winding, and a zero-area polygon yields non-finite coordinates.
                Vector2d a = v[i], b = v[(i + 1) % v.Count];
                double cross = a.x * b.y - b.x * a.y;
                area += cross;
                cx += (a.x + b.x) * cross;
                cy += (a.y + b.y) * cross;
            }
            return new Vector2d(cx / (3 * area), cy / (3 * area));
        }

        public static XYZ ToXYZ(Vector2d point)
        {
            return new XYZ(point.x, point.y, 0);
        }

        /// <summary>
        /// 依次连接各点并闭合（末点连回首点）；跳过两端重合的边
        /// </summary>
        public static List<Curve> GetPolgonCurves(List<XYZ> points)
        {
            List<Curve> curves = new List<Curve>();
            for (int i = 0; i < points.Count; i++)
            {
                XYZ start = points[i], end = points[(i + 1) % points.Count];
                // Line.CreateBound rejects lines that are too short, so edges between coincident
                // points are skipped; a list whose last point repeats the first therefore gets no
                // duplicate closing edge.
                if (!start.IsAlmostEqualTo(end))
                {
                    curves.Add(Line.CreateBound(start, end));
                }
            }
            return curves;
        }
    }
}
