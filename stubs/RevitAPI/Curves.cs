// 替身：Revit API（Autodesk.Revit.DB）的曲线：直线、圆弧、曲线环与曲线数组，按真实的几何算。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 曲线：按原始参数 t 取点；有界时参数在 [t0, t1] 内
    /// </summary>
    public abstract class Curve : GeometryObject
    {
        protected const double Tol = XYZ.Tolerance;

        protected double t0, t1;
        protected bool bound;

        public bool IsBound => bound;

        /// <summary>
        /// 有界时为弧长；无界直线为无穷大，无界圆弧为整圆周长
        /// </summary>
        public double Length => bound ? LengthOf(t1 - t0) : UnboundLength;

        protected abstract double LengthOf(double parameterSpan);

        protected abstract double UnboundLength { get; }

        /// <summary>
        /// 周期曲线（圆）的周期；非周期为 0
        /// </summary>
        protected virtual double Period => 0;

        internal abstract XYZ PointAt(double t);

        internal abstract XYZ DerivativeAt(double t);

        internal abstract XYZ SecondDerivativeAt(double t);

        /// <summary>
        /// 整条（无界）曲线上离 point 最近处的参数
        /// </summary>
        internal abstract double ClosestParameter(XYZ point);

        public XYZ GetEndPoint(int index)
        {
            if (!bound)
            {
                throw new InvalidOperationException("曲线无界，没有端点。");
            }
            // Any index other than 0 gives the end point here, while Revit throws
            // ArgumentOutOfRangeException unless the index is 0 or 1.
            return PointAt(index == 0 ? t0 : t1);
        }

        public virtual void MakeUnbound()
        {
            bound = false;
        }

        internal Curve Clone()
        {
            return (Curve)MemberwiseClone();
        }

        /// <summary>
        /// 曲线上与曲线相距 offsetDist 的曲线；偏移方向为切向 × referenceVector
        /// </summary>
        public abstract Curve CreateOffset(double offsetDist, XYZ referenceVector);

        internal abstract Curve CreateTransformed(Transform transform);

        public abstract IList<XYZ> Tessellate();

        /// <summary>
        /// Origin 为该点，BasisX 为一阶导数，BasisY 为二阶导数，BasisZ 为两者的叉积（对原始参数求导）
        /// </summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double t = parameter;
            if (normalized)
            {
                t = bound ? t0 + parameter * (t1 - t0) : Period > 0 ? t0 + parameter * Period : parameter;
            }
            XYZ d1 = DerivativeAt(t), d2 = SecondDerivativeAt(t);
            return new Transform(PointAt(t), d1, d2, d1.CrossProduct(d2));
        }

        /// <summary>
        /// 曲线上离 point 最近的点（有界曲线含端点）
        /// </summary>
        public IntersectionResult Project(XYZ point)
        {
            double t = ClosestParameter(point);
            if (Period > 0)
            {
                t = t0 + Mod(t - t0, Period);
                if (bound && t > t1 + Tol && Period - (t - t0) <= Tol)
                {
                    t -= Period;
                }
            }
            if (!Within(t))
            {
                t = PointAt(t0).DistanceTo(point) <= PointAt(t1).DistanceTo(point) ? t0 : t1;
            }
            XYZ onCurve = PointAt(t);
            return new IntersectionResult(onCurve, onCurve.DistanceTo(point));
        }

        public double Distance(XYZ point)
        {
            return Project(point).Distance;
        }

        /// <summary>
        /// 参数是否在有界范围内
        /// </summary>
        internal bool Within(double t)
        {
            return !bound || (t >= t0 - Tol && t <= t1 + Tol);
        }

        internal static double Mod(double value, double period)
        {
            double m = value % period;
            return m < 0 ? m + period : m;
        }

        /// <summary>
        /// 替身只求直线与直线的交；有圆弧参与时回答 Disjoint
        /// </summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            if (this is Line a && curve is Line b)
            {
                return Line.IntersectLines(a, b, out resultArray);
            }
            return SetComparisonResult.Disjoint;
        }
    }

    /// <summary>
    /// 直线：过 origin、方向 direction（单位），参数为到 origin 的有向距离
    /// </summary>
    public class Line : Curve
    {
        private XYZ origin;
        private XYZ direction;

        private Line(XYZ origin, XYZ direction, double start, double end, bool isBound)
        {
            this.origin = origin;
            this.direction = direction.Normalize();
            t0 = start;
            t1 = end;
            bound = isBound;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Endpoints that coincide or nearly coincide still make a line here, whereas Revit
            // rejects a line shorter than the application's short-curve tolerance with an
            // exception.
            return new Line(endpoint1, endpoint2 - endpoint1, 0, endpoint1.DistanceTo(endpoint2), true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            return new Line(origin, direction, double.NegativeInfinity, double.PositiveInfinity, false);
        }

        /// <summary>
        /// 有界直线为起点
        /// </summary>
        public XYZ Origin => bound ? PointAt(t0) : origin;

        public XYZ Direction => direction;

        protected override double LengthOf(double parameterSpan)
        {
            return parameterSpan;
        }

        protected override double UnboundLength => double.PositiveInfinity;

        internal override XYZ PointAt(double t)
        {
            return origin + direction * t;
        }

        internal override XYZ DerivativeAt(double t)
        {
            return direction;
        }

        internal override XYZ SecondDerivativeAt(double t)
        {
            return XYZ.Zero;
        }

        internal override double ClosestParameter(XYZ point)
        {
            return (point - origin).DotProduct(direction);
        }

        public override Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            XYZ shift = direction.CrossProduct(referenceVector).Normalize() * offsetDist;
            return new Line(origin + shift, direction, t0, t1, bound);
        }

        internal override Curve CreateTransformed(Transform transform)
        {
            return bound
                ? CreateBound(transform.OfPoint(GetEndPoint(0)), transform.OfPoint(GetEndPoint(1)))
                : CreateUnbound(transform.OfPoint(origin), transform.OfVector(direction));
        }

        public override IList<XYZ> Tessellate()
        {
            if (!bound)
            {
                throw new InvalidOperationException("无界直线不能离散。");
            }
            return new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
        }

        /// <summary>
        /// 两直线求交：相交于两者范围内一点为 Overlap（一个交点）；共线时按重叠范围给 Equal、Subset、Superset 或 Overlap；否则 Disjoint
        /// </summary>
        internal static SetComparisonResult IntersectLines(Line a, Line b, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            XYZ w = b.origin - a.origin;
            double cos = a.direction.DotProduct(b.direction);
            if (a.direction.CrossProduct(b.direction).GetLength() > Tol)
            {
                double denom = 1 - cos * cos;
                double da = a.direction.DotProduct(w), db = b.direction.DotProduct(w);
                double s = (da - cos * db) / denom;
                double t = (cos * da - db) / denom;
                XYZ pa = a.PointAt(s);
                if (pa.DistanceTo(b.PointAt(t)) > Tol || !a.Within(s) || !b.Within(t))
                {
                    return SetComparisonResult.Disjoint;
                }
                resultArray = new IntersectionResultArray();
                resultArray.Append(new IntersectionResult(pa, 0));
                return SetComparisonResult.Overlap;
            }
            if (w.CrossProduct(a.direction).GetLength() > Tol)
            {
                return SetComparisonResult.Disjoint;
            }
            // 共线：把 b 的范围换算成 a 上的参数
            double shift = w.DotProduct(a.direction);
            double b0 = shift + b.t0 * cos, b1 = shift + b.t1 * cos;
            double lo = Math.Min(b0, b1), hi = Math.Max(b0, b1);
            double from = Math.Max(a.t0, lo), to = Math.Min(a.t1, hi);
            if (from > to + Tol)
            {
                return SetComparisonResult.Disjoint;
            }
            bool sameStart = Same(a.t0, lo), sameEnd = Same(a.t1, hi);
            if (sameStart && sameEnd)
            {
                return SetComparisonResult.Equal;
            }
            if (to - from > Tol)
            {
                if (a.t0 >= lo - Tol && a.t1 <= hi + Tol)
                {
                    return SetComparisonResult.Subset;
                }
                if (lo >= a.t0 - Tol && hi <= a.t1 + Tol)
                {
                    return SetComparisonResult.Superset;
                }
            }
            resultArray = new IntersectionResultArray();
            resultArray.Append(new IntersectionResult(a.PointAt(from), 0));
            if (to - from > Tol)
            {
                resultArray.Append(new IntersectionResult(a.PointAt(to), 0));
            }
            return SetComparisonResult.Overlap;
        }

        private static bool Same(double x, double y)
        {
            return x == y || Math.Abs(x - y) <= Tol;
        }
    }

    /// <summary>
    /// 圆弧：圆心、半径、面内两轴，参数为从 XDirection 起绕 Normal 逆时针的角度
    /// </summary>
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
            t0 = startAngle;
            t1 = endAngle;
            bound = true;
        }

        public XYZ Center { get; }

        public double Radius { get; }

        private XYZ XDirection { get; }

        private XYZ YDirection { get; }

        private XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();

        /// <summary>
        /// 起于 end0、经过 pointOnArc、止于 end1 的圆弧
        /// </summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ u = pointOnArc - end0, v = end1 - end0;
            XYZ n = u.CrossProduct(end1 - pointOnArc);
            if (n.GetLength() <= Tol)
            {
                throw new ArgumentException("三点共线，不能成弧。");
            }
            // 外接圆心：end0 + (|u|²(v×n)... ) 的通式
            XYZ uxv = u.CrossProduct(v);
            XYZ center = end0 + (v.CrossProduct(uxv) * u.DotProduct(u) + uxv.CrossProduct(u) * v.DotProduct(v)) / (2 * uxv.DotProduct(uxv));
            XYZ x = (end0 - center).Normalize();
            XYZ y = n.Normalize().CrossProduct(x);
            double radius = center.DistanceTo(end0);
            XYZ e = end1 - center;
            double sweep = Mod(Math.Atan2(e.DotProduct(y), e.DotProduct(x)), 2 * Math.PI);
            return new Arc(center, radius, 0, sweep, x, y);
        }

        protected override double LengthOf(double parameterSpan)
        {
            return Radius * parameterSpan;
        }

        protected override double UnboundLength => 2 * Math.PI * Radius;

        protected override double Period => 2 * Math.PI;

        internal override XYZ PointAt(double t)
        {
            return Center + (XDirection * Math.Cos(t) + YDirection * Math.Sin(t)) * Radius;
        }

        internal override XYZ DerivativeAt(double t)
        {
            return (YDirection * Math.Cos(t) - XDirection * Math.Sin(t)) * Radius;
        }

        internal override XYZ SecondDerivativeAt(double t)
        {
            return Center - PointAt(t);
        }

        internal override double ClosestParameter(XYZ point)
        {
            XYZ v = point - Center;
            double x = v.DotProduct(XDirection), y = v.DotProduct(YDirection);
            return x == 0 && y == 0 ? t0 : Math.Atan2(y, x);
        }

        /// <summary>
        /// 成为整圆
        /// </summary>
        public override void MakeUnbound()
        {
            base.MakeUnbound();
            t0 = 0;
            t1 = 2 * Math.PI;
        }

        /// <summary>
        /// 切向 × referenceVector 指向圆外（referenceVector 与 Normal 同向）时半径加大
        /// </summary>
        public override Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            double sign = referenceVector.DotProduct(Normal) >= 0 ? 1 : -1;
            return new Arc(Center, Radius + sign * offsetDist, t0, t1, XDirection, YDirection) { bound = bound };
        }

        internal override Curve CreateTransformed(Transform transform)
        {
            XYZ x = transform.OfVector(XDirection);
            return new Arc(transform.OfPoint(Center), Radius * x.GetLength(), t0, t1, x, transform.OfVector(YDirection)) { bound = bound };
        }

        /// <summary>
        /// 每段不超过 1° 的折线点，含两端（整圆首尾重合）
        /// </summary>
        public override IList<XYZ> Tessellate()
        {
            double start = bound ? t0 : 0, end = bound ? t1 : 2 * Math.PI;
            int segments = Math.Max(1, (int)Math.Ceiling((end - start) / (Math.PI / 180) - Tol));
            List<XYZ> points = new List<XYZ>();
            for (int i = 0; i <= segments; i++)
            {
                points.Add(PointAt(start + (end - start) * i / segments));
            }
            return points;
        }
    }

    /// <summary>
    /// 求交的结果
    /// </summary>
    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double distance)
        {
            XYZPoint = point;
            Distance = distance;
        }

        public XYZ XYZPoint { get; }

        public double Distance { get; }
    }

    public class IntersectionResultArray
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size => items.Count;

        internal IntersectionResult get_Item(int index)
        {
            return items[index];
        }

        internal void Append(IntersectionResult item)
        {
            items.Add(item);
        }
    }

    public enum SetComparisonResult
    {
        Disjoint = 4,
        Overlap = 8,
        Subset = 16,
        Superset = 32,
        Equal = 64
    }

    /// <summary>
    /// 首尾相接的曲线序列
    /// </summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        internal static CurveLoop Create(IList<Curve> curves)
        {
            CurveLoop loop = new CurveLoop();
            foreach (Curve curve in curves)
            {
                loop.Append(curve);
            }
            return loop;
        }

        public void Append(Curve curve)
        {
            // Unbound curves, and curves that do not start where the previous one ends, are
            // accepted here; Revit's CurveLoop.Append throws ArgumentException in both cases.
            curves.Add(curve.Clone());
        }

        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform)
        {
            return Create(loop.Select(c => c.CreateTransformed(transform)).ToList());
        }

        /// <summary>
        /// 各曲线按 Curve.CreateOffset 的方向偏移（以 normal 为参考向量，法向 Z 时逆时针环正值向外），相邻两直线延长到交点相接
        /// </summary>
        public static CurveLoop CreateViaOffset(CurveLoop original, double offsetDist, XYZ normal)
        {
            List<Curve> offsets = original.Select(c => c.CreateOffset(offsetDist, normal)).ToList();
            int n = offsets.Count;
            // corners[i]：第 i 条曲线的起点
            XYZ[] corners = new XYZ[n];
            for (int i = 0; i < n; i++)
            {
                Curve prev = offsets[(i + n - 1) % n], next = offsets[i];
                corners[i] = next.GetEndPoint(0);
                if (prev is Line a && next is Line b && a.Direction.CrossProduct(b.Direction).GetLength() > XYZ.Tolerance)
                {
                    Line ua = Line.CreateUnbound(a.Origin, a.Direction), ub = Line.CreateUnbound(b.Origin, b.Direction);
                    if (ua.Intersect(ub, out IntersectionResultArray results) == SetComparisonResult.Overlap)
                    {
                        corners[i] = results.get_Item(0).XYZPoint;
                    }
                }
            }
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < n; i++)
            {
                loop.Append(offsets[i] is Line ? Line.CreateBound(corners[i], corners[(i + 1) % n]) : offsets[i]);
            }
            return loop;
        }

        public IEnumerator<Curve> GetEnumerator()
        {
            return curves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 曲线数组
    /// </summary>
    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> curves = new List<Curve>();

        public void Append(Curve curve)
        {
            curves.Add(curve);
        }

        public IEnumerator GetEnumerator()
        {
            return curves.GetEnumerator();
        }
    }
}
