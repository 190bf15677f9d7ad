// 替身：Revit API（Autodesk.Revit.DB）的几何对象：几何元素、实体、面与边。实体造型（布尔、面、边）不重建。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject
    {
    }

    /// <summary>
    /// 图元的几何：几何对象的集合
    /// </summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        /// <summary>
        /// 替身构造：由给定的几何对象组成
        /// </summary>
        public GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = objects.ToList();
        }

        public IEnumerator<GeometryObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal GeometryElement Transformed(Transform transform)
        {
            return new GeometryElement(objects.Select(o => Transform(o, transform)));
        }

        private static GeometryObject Transform(GeometryObject obj, Transform transform)
        {
            switch (obj)
            {
                case Curve curve:
                    return curve.CreateTransformed(transform);
                case Solid solid:
                    return solid.Transformed(transform);
                case GeometryInstance instance:
                    return new GeometryInstance(instance.SymbolGeometry, transform * instance.Transform);
                default:
                    return obj;
            }
        }
    }

    /// <summary>
    /// 族实例的几何：族类型的几何加上实例的变换
    /// </summary>
    public class GeometryInstance : GeometryObject
    {
        /// <summary>
        /// 替身构造
        /// </summary>
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            SymbolGeometry = symbolGeometry;
            Transform = transform;
        }

        internal GeometryElement SymbolGeometry { get; }

        public Transform Transform { get; }

        /// <summary>
        /// 变换到实例位置的几何
        /// </summary>
        public GeometryElement GetInstanceGeometry()
        {
            return SymbolGeometry.Transformed(Transform);
        }
    }

    /// <summary>
    /// 实体：替身只记住拉伸的轮廓环（第一环为外环，其余为洞）、方向与距离；面与边不重建（空数组）
    /// </summary>
    public class Solid : GeometryObject
    {
        private readonly List<CurveLoop> loops;
        private readonly XYZ direction;
        private readonly double distance;

        internal Solid(IEnumerable<CurveLoop> loops, XYZ direction, double distance)
        {
            this.loops = loops.ToList();
            this.direction = direction.Normalize();
            this.distance = distance;
        }

        /// <summary>
        /// 空实体（体积为 0）
        /// </summary>
        internal Solid() : this(new CurveLoop[0], XYZ.BasisZ, 0)
        {
        }

        public FaceArray Faces => new FaceArray();

        public EdgeArray Edges => new EdgeArray();

        /// <summary>
        /// |外环面积 − 洞面积| × 沿法向的拉伸高度
        /// </summary>
        public double Volume
        {
            get
            {
                if (loops.Count == 0)
                {
                    return 0;
                }
                XYZ normal = Normal();
                return Math.Abs(NetArea(normal, out _) * distance * normal.DotProduct(direction));
            }
        }

        /// <summary>
        /// 轮廓面的形心加上拉伸的一半；空实体返回 null
        /// </summary>
        public XYZ ComputeCentroid()
        {
            if (loops.Count == 0)
            {
                return null;
            }
            NetArea(Normal(), out XYZ centroid);
            return centroid + direction * (distance / 2);
        }

        public BoundingBoxXYZ GetBoundingBox()
        {
            List<XYZ> points = ExtentPoints().ToList();
            if (points.Count == 0)
            {
                return null;
            }
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        internal IEnumerable<XYZ> ExtentPoints()
        {
            XYZ shift = direction * distance;
            foreach (XYZ p in loops.SelectMany(Polygon))
            {
                yield return p;
                yield return p + shift;
            }
        }

        internal Solid Transformed(Transform transform)
        {
            XYZ dir = transform.OfVector(direction);
            return new Solid(loops.Select(l => CurveLoop.CreateViaTransform(l, transform)), dir, distance * dir.GetLength());
        }

        /// <summary>
        /// 环的折线顶点（不重复首点）
        /// </summary>
        private static List<XYZ> Polygon(CurveLoop loop)
        {
            List<XYZ> points = new List<XYZ>();
            foreach (Curve curve in loop)
            {
                IList<XYZ> pts = curve.Tessellate();
                points.AddRange(pts.Take(pts.Count - 1));
            }
            return points;
        }

        private XYZ Normal()
        {
            return AreaVector(Polygon(loops[0])).Normalize();
        }

        private static XYZ AreaVector(List<XYZ> polygon)
        {
            XYZ sum = XYZ.Zero;
            for (int i = 0; i < polygon.Count; i++)
            {
                sum += polygon[i].CrossProduct(polygon[(i + 1) % polygon.Count]);
            }
            return sum / 2;
        }

        /// <summary>
        /// 外环面积减去各洞面积，并求其形心
        /// </summary>
        private double NetArea(XYZ normal, out XYZ centroid)
        {
            double total = 0;
            XYZ moment = XYZ.Zero;
            for (int k = 0; k < loops.Count; k++)
            {
                List<XYZ> poly = Polygon(loops[k]);
                double area = 0;
                XYZ m = XYZ.Zero;
                for (int i = 1; i + 1 < poly.Count; i++)
                {
                    double a = (poly[i] - poly[0]).CrossProduct(poly[i + 1] - poly[0]).DotProduct(normal) / 2;
                    area += a;
                    m += (poly[0] + poly[i] + poly[i + 1]) * (a / 3);
                }
                double sign = (area >= 0) == (k == 0) ? 1 : -1;
                total += sign * area;
                moment += m * sign;
            }
            List<XYZ> outer = Polygon(loops[0]);
            centroid = Math.Abs(total) > XYZ.Tolerance ? moment / total : outer.Aggregate(XYZ.Zero, (s, p) => s + p) / Math.Max(1, outer.Count);
            return Math.Abs(total);
        }
    }

    /// <summary>
    /// 面（替身的实体不产生面）
    /// </summary>
    public abstract class Face : GeometryObject
    {
        internal readonly List<CurveLoop> loops;

        internal Face(IEnumerable<CurveLoop> loops)
        {
            this.loops = loops.ToList();
        }

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                EdgeArrayArray result = new EdgeArrayArray();
                foreach (CurveLoop loop in loops)
                {
                    EdgeArray edges = new EdgeArray();
                    foreach (Curve curve in loop)
                    {
                        edges.Append(new Edge(curve, null));
                    }
                    result.Append(edges);
                }
                return result;
            }
        }

        public IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            return loops.Select(l => CurveLoop.Create(l.ToList())).ToList();
        }

        public abstract IntersectionResult Project(XYZ point);
    }

    /// <summary>
    /// 平面面
    /// </summary>
    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ origin, XYZ faceNormal, IEnumerable<CurveLoop> loops) : base(loops)
        {
            Origin = origin;
            FaceNormal = faceNormal.Normalize();
        }

        public XYZ Origin { get; }

        public XYZ FaceNormal { get; }

        /// <summary>
        /// 点到面上的垂足；垂足落在外环外或洞内时返回 null
        /// </summary>
        public override IntersectionResult Project(XYZ point)
        {
            double height = (point - Origin).DotProduct(FaceNormal);
            XYZ foot = point - FaceNormal * height;
            int inside = 0;
            for (int k = 0; k < loops.Count; k++)
            {
                if (Contains(loops[k], foot))
                {
                    inside += k == 0 ? 1 : -1;
                }
            }
            return inside == 1 ? new IntersectionResult(foot, 0, Math.Abs(height)) : null;
        }

        /// <summary>
        /// 按绕数判断面内的点是否在环内（环上算在内）
        /// </summary>
        private bool Contains(CurveLoop loop, XYZ point)
        {
            double winding = 0;
            foreach (Curve curve in loop)
            {
                if (curve.Distance(point) <= XYZ.Tolerance)
                {
                    return true;
                }
                IList<XYZ> pts = curve.Tessellate();
                for (int i = 0; i + 1 < pts.Count; i++)
                {
                    double a = (pts[i] - point).AngleOnPlaneTo(pts[i + 1] - point, FaceNormal);
                    winding += a > Math.PI ? a - 2 * Math.PI : a;
                }
            }
            return Math.Abs(winding) > Math.PI;
        }
    }

    /// <summary>
    /// 边（替身的实体不产生边）
    /// </summary>
    public class Edge : GeometryObject
    {
        private readonly Curve curve;

        internal Edge(Curve curve, Reference reference)
        {
            this.curve = curve;
            Reference = reference;
        }

        public Reference Reference { get; }

        public double ApproximateLength => curve.Length;

        public Curve AsCurve()
        {
            return curve.Clone();
        }

        /// <summary>
        /// param 为 0 到 1 的规格化参数
        /// </summary>
        public Transform ComputeDerivatives(double param)
        {
            return curve.ComputeDerivatives(param, true);
        }
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> items = new List<Face>();

        public int Size => items.Count;

        public Face get_Item(int index)
        {
            return items[index];
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> items = new List<Edge>();

        public int Size => items.Count;

        public Edge get_Item(int index)
        {
            return items[index];
        }

        public void Append(Edge item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class EdgeArrayArray : IEnumerable
    {
        private readonly List<EdgeArray> items = new List<EdgeArray>();

        public int Size => items.Count;

        public EdgeArray get_Item(int index)
        {
            return items[index];
        }

        public void Append(EdgeArray item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// 取几何的选项
    /// </summary>
    public class Options
    {
        public bool ComputeReferences { get; set; }

        public ViewDetailLevel DetailLevel { get; set; }
    }

    public enum ViewDetailLevel
    {
        Fine = 3
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>
        /// 把轮廓环沿 extrusionDir 拉伸 extrusionDist 成实体
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            return new Solid(profileLoops.Select(l => CurveLoop.Create(l.ToList())), extrusionDir, extrusionDist);
        }
    }

    public enum BooleanOperationsType
    {
        Difference = 1,
        Intersect = 2
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>
        /// 实体布尔运算不重建：总是返回一个新的空实体（体积 0，无面）
        /// </summary>
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            return new Solid();
        }
    }
}
