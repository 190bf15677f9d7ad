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

        internal GeometryElement(IEnumerable<GeometryObject> objects)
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
    }

    /// <summary>
    /// 族实例的几何（替身不产生）
    /// </summary>
    public abstract class GeometryInstance : GeometryObject
    {
        public abstract GeometryElement GetInstanceGeometry();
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

        internal IEnumerable<XYZ> ExtentPoints()
        {
            XYZ shift = direction * distance;
            foreach (XYZ p in loops.SelectMany(Polygon))
            {
                yield return p;
                yield return p + shift;
            }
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
        public abstract EdgeArrayArray EdgeLoops { get; }

        public abstract IList<CurveLoop> GetEdgesAsCurveLoops();

        public abstract IntersectionResult Project(XYZ point);
    }

    public abstract class PlanarFace : Face
    {
        public abstract XYZ FaceNormal { get; }
    }

    /// <summary>
    /// 边（替身的实体不产生边）
    /// </summary>
    public abstract class Edge : GeometryObject
    {
        public abstract Reference Reference { get; }

        public abstract double ApproximateLength { get; }

        public abstract Curve AsCurve();

        public abstract Transform ComputeDerivatives(double param);
    }

    /// <summary>
    /// 面数组（替身的实体没有面，总为空）
    /// </summary>
    public class FaceArray : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return new Face[0].GetEnumerator();
        }
    }

    /// <summary>
    /// 边数组（替身的实体没有边，总为空）
    /// </summary>
    public class EdgeArray : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return new Edge[0].GetEnumerator();
        }
    }

    public abstract class EdgeArrayArray : IEnumerable
    {
        public abstract IEnumerator GetEnumerator();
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
        /// <summary>
        /// Only Fine is defined here; Revit also has Coarse and Medium.
        /// </summary>
        Fine = 3
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>
        /// 把轮廓环沿 extrusionDir 拉伸 extrusionDist 成实体
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            // The loops are copied without checks here; Revit throws when they are not closed,
            // planar and non-intersecting.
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
