// 替身：Revit API（Autodesk.Revit.DB）的点与向量、变换、平面、包围盒：按真实的几何算。
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 三维点或向量（不可变）
    /// </summary>
    public class XYZ
    {
        /// <summary>
        /// 默认容差（IsAlmostEqualTo）
        /// </summary>
        internal const double Tolerance = 1e-9;

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);

        public static XYZ BasisX => new XYZ(1, 0, 0);

        public static XYZ BasisY => new XYZ(0, 1, 0);

        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Negate()
        {
            return new XYZ(-X, -Y, -Z);
        }

        public double GetLength()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// 单位向量；零向量返回零向量
        /// </summary>
        public XYZ Normalize()
        {
            double length = GetLength();
            return length == 0 ? Zero : this / length;
        }

        public double DotProduct(XYZ source)
        {
            return X * source.X + Y * source.Y + Z * source.Z;
        }

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        public double DistanceTo(XYZ source)
        {
            return (this - source).GetLength();
        }

        public bool IsAlmostEqualTo(XYZ source)
        {
            return IsAlmostEqualTo(source, Tolerance);
        }

        /// <summary>
        /// 各坐标之差都不超过 tolerance
        /// </summary>
        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return Math.Abs(X - source.X) <= tolerance && Math.Abs(Y - source.Y) <= tolerance && Math.Abs(Z - source.Z) <= tolerance;
        }

        /// <summary>
        /// 两向量的夹角，0 到 π
        /// </summary>
        public double AngleTo(XYZ source)
        {
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
        }

        public static XYZ operator +(XYZ left, XYZ right)
        {
            return new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static XYZ operator -(XYZ left, XYZ right)
        {
            return new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static XYZ operator -(XYZ source)
        {
            return source.Negate();
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return new XYZ(left.X * value, left.Y * value, left.Z * value);
        }

        public static XYZ operator *(double value, XYZ right)
        {
            return right * value;
        }

        public static XYZ operator /(XYZ left, double value)
        {
            return new XYZ(left.X / value, left.Y / value, left.Z / value);
        }
    }

    /// <summary>
    /// 仿射变换：Origin 加三个基向量
    /// </summary>
    public class Transform
    {
        internal Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; }

        public XYZ BasisX { get; }

        public XYZ BasisY { get; }

        public XYZ BasisZ { get; }

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        /// <summary>
        /// This is internal here, and so is OfVector below, so code outside this assembly cannot
        /// call them; in Revit both are public.
        /// </summary>
        internal XYZ OfPoint(XYZ point)
        {
            return Origin + OfVector(point);
        }

        internal XYZ OfVector(XYZ vec)
        {
            return BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;
        }
    }

    /// <summary>
    /// 平面：替身只用作镜像的参数，不记几何
    /// </summary>
    public class Plane : GeometryObject
    {
        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            return new Plane();
        }
    }

    /// <summary>
    /// 轴向包围盒
    /// </summary>
    public class BoundingBoxXYZ
    {
        /// <summary>
        /// Min and Max can be set only inside this assembly; in Revit both setters are public.
        /// </summary>
        public XYZ Min { get; internal set; }

        public XYZ Max { get; internal set; }
    }

    /// <summary>
    /// 轴向范围（过滤器用；替身的过滤器不看范围）
    /// </summary>
    public class Outline
    {
        /// <summary>
        /// Both points are discarded, so nothing can be read back; Revit's Outline keeps them as
        /// MinimumPoint and MaximumPoint.
        /// </summary>
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
        }
    }
}
