/*
 * Extension helpers for Revit elements, lines and units: parameter and element lookup, type
 * duplication, collecting solids from element geometry, building and intersecting lines, and
 * millimetre or metre to foot conversion. GetSolids and GetSolid share one recursive walk that
 * keeps solids with positive volume and descends into geometry instances. IntersectionPoint solves
 * for the closest points of two lines and checks them with WithinSegment and OnSegment, which
 * share the Tolerance distance in feet.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BGYCommon
{
    /// <summary>
    /// 图元、几何与单位的扩展方法
    /// </summary>
    public static class BGYExtensions
    {
        /// <summary>
        /// 判断两线相交时的距离容差（英尺）
        /// </summary>
        private const double Tolerance = 1e-6;

        /// <summary>
        /// 按名称取参数；没有时返回 null
        /// </summary>
        public static Parameter GetParameter2(this Element element, string name)
        {
            return element.LookupParameter(name);
        }

        /// <summary>
        /// 文档中第一个名为 name 的 T 图元；没有时返回 null
        /// </summary>
        public static T GetFirstElement<T>(this Document doc, string name) where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// 复制类型（element 须为类型图元，否则返回 null）
        /// </summary>
        public static ElementType Duplicate(this Element element, string newName)
        {
            return (element as ElementType)?.Duplicate(newName);
        }

        public static BuiltInCategory GetBuiltInCategory(this Element element)
        {
            // The category id's integer is cast straight to the enum, and an element without a
            // category gives INVALID.
            return element.Category == null ? BuiltInCategory.INVALID : (BuiltInCategory)element.Category.Id.IntegerValue;
        }

        /// <summary>
        /// 图元的全部实体（体积大于零的；族实例取其实例几何）
        /// </summary>
        public static List<Solid> GetSolids(this Element element)
        {
            // Default Options are used here, while GetSolid lets the caller choose the options.
            return GetSolids(element.get_Geometry(new Options()));
        }

        /// <summary>
        /// 图元体积最大的实体；没有时返回 null
        /// </summary>
        public static Solid GetSolid(this Element element, Options options)
        {
            // Only the largest solid is kept; on equal volumes the first in walk order wins,
            // because OrderByDescending is stable.
            return GetSolids(element.get_Geometry(options)).OrderByDescending(s => s.Volume).FirstOrDefault();
        }

        private static List<Solid> GetSolids(IEnumerable<GeometryObject> geometry)
        {
            List<Solid> solids = new List<Solid>();
            // A null geometry gives an empty list rather than an exception.
            if (geometry == null)
            {
                return solids;
            }
            foreach (GeometryObject obj in geometry)
            {
                // Zero-volume solids are skipped, and other kinds of geometry such as curves are
                // ignored.
                if (obj is Solid solid && solid.Volume > 0)
                {
                    solids.Add(solid);
                }
                else if (obj is GeometryInstance instance)
                {
                    // Instance geometry is already transformed into model coordinates and is
                    // walked recursively, so nested instances are flattened into one list.
                    solids.AddRange(GetSolids(instance.GetInstanceGeometry()));
                }
            }
            return solids;
        }

        public static XYZ MiddlePoint(this Line line)
        {
            return (line.GetEndPoint(0) + line.GetEndPoint(1)) * 0.5;
        }

        public static Line GetLine(this ModelCurve curve)
        {
            return curve.GeometryCurve as Line;
        }

        /// <summary>
        /// 过起点、同方向的无界直线
        /// </summary>
        public static Line GetUnbound(this Line line)
        {
            // The unbound result is treated by IntersectionPoint as infinite in both directions.
            return Line.CreateUnbound(line.GetEndPoint(0), line.Direction);
        }

        /// <summary>
        /// 起终点对调
        /// </summary>
        public static Line GetReversed(this Line line)
        {
            return Line.CreateBound(line.GetEndPoint(1), line.GetEndPoint(0));
        }

        /// <summary>
        /// 两线的交点（有界线只算线段内）；不相交或平行时返回 null，
        /// 但两条有界线共线且相接或重叠时返回一条线落在另一条上的端点
        /// </summary>
        public static XYZ IntersectionPoint(this Line line, Line other)
        {
            // Bound lines use the start point and the full end-minus-start vector, so t and s run
            // from 0 to 1 over the segment; unbound lines use the origin and the unit direction.
            XYZ p1 = line.IsBound ? line.GetEndPoint(0) : line.Origin;
            XYZ p2 = other.IsBound ? other.GetEndPoint(0) : other.Origin;
            XYZ d1 = line.IsBound ? line.GetEndPoint(1) - p1 : line.Direction;
            XYZ d2 = other.IsBound ? other.GetEndPoint(1) - p2 : other.Direction;

            // 两线上最近点的参数：p1 + t·d1 与 p2 + s·d2
            XYZ w = p1 - p2;
            // These are the closest-point equations for p1 + t·d1 and p2 + s·d2: a and c are the
            // squared lengths of the direction vectors, and b is their dot product.
            double a = d1.DotProduct(d1), b = d1.DotProduct(d2), c = d2.DotProduct(d2);
            double d = d1.DotProduct(w), e = d2.DotProduct(w);
            double denom = a * c - b * b;
            // denom equals a·c·sin²θ, so the lines count as parallel when sin θ ≤ 1e-6, whatever
            // their lengths.
            if (denom <= 1e-12 * a * c)
            {
                // Parallel lines give null when either one is unbound, even if they coincide.
                if (!line.IsBound || !other.IsBound)
                {
                    return null;
                }
                // The endpoints of line are tried on other, then the endpoints of other on line.
                // For (0,0)-(2,0) against (1,0)-(3,0), (0,0) gives t = -0.5 and fails, while (2,0)
                // gives t = 0.5 at distance 0 and is returned. Parallel segments that are apart
                // fail the distance check and give null.
                return new[] { p1, p1 + d1 }.FirstOrDefault(p => OnSegment(p, p2, d2))
                    ?? new[] { p2, p2 + d2 }.FirstOrDefault(p => OnSegment(p, p1, d1));
            }
            // Cramer's rule. For (0,0)-(2,0) against (1,-1)-(1,1): w = (-1,1), a = c = 4, b = 0, d
            // = -2, e = 2, denom = 16, so t = 8/16 = 0.5 and s = 0.5, and both lines meet at
            // (1,0).
            double t = (b * e - c * d) / denom;
            double s = (a * e - b * d) / denom;
            // For a bound line a parameter outside [0,1] gives null before any points are
            // compared; an unbound line accepts any parameter.
            if ((line.IsBound && !WithinSegment(t, a)) || (other.IsBound && !WithinSegment(s, c)))
            {
                return null;
            }
            XYZ q1 = p1 + d1 * t;
            XYZ q2 = p2 + d2 * s;
            // Skew lines in 3D have closest points that lie apart, so they count as intersecting
            // only within Tolerance.
            return q1.DistanceTo(q2) <= Tolerance ? q1 : null;
        }

        /// <summary>
        /// 参数 t 是否落在线段 [0, 1] 内（按长度计容差）
        /// </summary>
        private static bool WithinSegment(double t, double lengthSquared)
        {
            // Tolerance is a distance, so dividing it by the segment length turns it into a
            // parameter margin: a 2 ft segment accepts t from -5e-7 to 1 + 5e-7.
            double tolerance = Tolerance / System.Math.Sqrt(lengthSquared);
            return t >= -tolerance && t <= 1 + tolerance;
        }

        /// <summary>
        /// 点 p 是否在线段 start + t·d（t 在 [0, 1]）上
        /// </summary>
        private static bool OnSegment(XYZ p, XYZ start, XYZ d)
        {
            double lengthSquared = d.DotProduct(d);
            double t = (p - start).DotProduct(d) / lengthSquared;
            // Both the parameter range and the perpendicular distance must pass.
            return WithinSegment(t, lengthSquared) && (start + d * t).DistanceTo(p) <= Tolerance;
        }

        /// <summary>
        /// 把端点的 Z 都改为 z
        /// </summary>
        public static Line NewLineZ(this Line line, double z)
        {
            XYZ p0 = line.GetEndPoint(0), p1 = line.GetEndPoint(1);
            return Line.CreateBound(new XYZ(p0.X, p0.Y, z), new XYZ(p1.X, p1.Y, z));
        }

        /// <summary>
        /// 从列表中移除 items 中的各项
        /// </summary>
        public static void RemoveRange<T>(this List<T> list, IEnumerable<T> items)
        {
            // items is copied first, so passing the list itself or a query over it does not break
            // the loop; List.Remove drops only the first equal entry for each item.
            foreach (T item in items.ToList())
            {
                list.Remove(item);
            }
        }

        public static double UnitMeterToFt(this double value)
        {
            // 1 m is 1000 mm and 1 ft is 304.8 mm, so 3.048 m gives 10 ft.
            return value * 1000 / 304.8;
        }

        public static double UnitMmToFt(this double value)
        {
            return value / 304.8;
        }

        public static double UnitFtToMm(this double value)
        {
            return value * 304.8;
        }
    }
}
