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
        /// 默认容差（IsAlmostEqualTo、IsZeroLength）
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

        public XYZ Add(XYZ source)
        {
            return new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        }

        public XYZ Subtract(XYZ source)
        {
            return new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        }

        public XYZ Multiply(double value)
        {
            return new XYZ(X * value, Y * value, Z * value);
        }

        public XYZ Divide(double value)
        {
            return new XYZ(X / value, Y / value, Z / value);
        }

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
            return length == 0 ? Zero : Divide(length);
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
            return Subtract(source).GetLength();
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

        public bool IsZeroLength()
        {
            return GetLength() <= Tolerance;
        }

        /// <summary>
        /// 两向量的夹角，0 到 π
        /// </summary>
        public double AngleTo(XYZ source)
        {
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        /// <summary>
        /// 在法向为 normal 的平面上，从本向量逆时针转到 right 的角度，0 到 2π
        /// </summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n.Multiply(DotProduct(n)));
            XYZ b = right.Subtract(n.Multiply(right.DotProduct(n)));
            double angle = Math.Atan2(a.CrossProduct(b).DotProduct(n), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
        }

        public static XYZ operator +(XYZ left, XYZ right)
        {
            return left.Add(right);
        }

        public static XYZ operator -(XYZ left, XYZ right)
        {
            return left.Subtract(right);
        }

        public static XYZ operator -(XYZ source)
        {
            return source.Negate();
        }

        public static XYZ operator *(XYZ left, double value)
        {
            return left.Multiply(value);
        }

        public static XYZ operator *(double value, XYZ right)
        {
            return right.Multiply(value);
        }

        public static XYZ operator /(XYZ left, double value)
        {
            return left.Divide(value);
        }
    }

    /// <summary>
    /// 仿射变换：Origin 加三个基向量
    /// </summary>
    public class Transform
    {
        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }

        public XYZ BasisX { get; set; }

        public XYZ BasisY { get; set; }

        public XYZ BasisZ { get; set; }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        /// <summary>
        /// 绕过 origin、方向为 axis 的轴转 angle（右手定则）
        /// </summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            Func<XYZ, XYZ> rotate = v => v * cos + k.CrossProduct(v) * sin + k * (k.DotProduct(v) * (1 - cos));
            Transform rotation = new Transform(XYZ.Zero, rotate(XYZ.BasisX), rotate(XYZ.BasisY), rotate(XYZ.BasisZ));
            rotation.Origin = origin - rotation.OfVector(origin);
            return rotation;
        }

        public XYZ OfPoint(XYZ point)
        {
            return Origin + OfVector(point);
        }

        public XYZ OfVector(XYZ vec)
        {
            return BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;
        }

        /// <summary>
        /// 先做 right 再做本变换
        /// </summary>
        public Transform Multiply(Transform right)
        {
            return new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));
        }

        public Transform Inverse
        {
            get
            {
                // 3×3 矩阵（列为三个基向量）的逆：行为各列两两叉积除以行列式
                XYZ r0 = BasisY.CrossProduct(BasisZ), r1 = BasisZ.CrossProduct(BasisX), r2 = BasisX.CrossProduct(BasisY);
                double det = BasisX.DotProduct(r0);
                r0 /= det;
                r1 /= det;
                r2 /= det;
                XYZ bx = new XYZ(r0.X, r1.X, r2.X), by = new XYZ(r0.Y, r1.Y, r2.Y), bz = new XYZ(r0.Z, r1.Z, r2.Z);
                Transform inverse = new Transform(XYZ.Zero, bx, by, bz);
                inverse.Origin = -inverse.OfVector(Origin);
                return inverse;
            }
        }

        public static Transform operator *(Transform left, Transform right)
        {
            return left.Multiply(right);
        }
    }

    /// <summary>
    /// 平面：原点、法向与面内两轴
    /// </summary>
    public class Plane : GeometryObject
    {
        private Plane(XYZ origin, XYZ xVec, XYZ yVec)
        {
            Origin = origin;
            XVec = xVec;
            YVec = yVec;
            Normal = xVec.CrossProduct(yVec).Normalize();
        }

        public XYZ Origin { get; }

        public XYZ Normal { get; }

        public XYZ XVec { get; }

        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : XYZ.BasisX.Subtract(n * n.X).Normalize();
            return new Plane(origin, x, n.CrossProduct(x));
        }

        /// <summary>
        /// XVec 为 point1→point2，法向为两边的叉积
        /// </summary>
        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            XYZ x = (point2 - point1).Normalize();
            XYZ n = x.CrossProduct(point3 - point1).Normalize();
            return new Plane(point1, x, n.CrossProduct(x));
        }

        /// <summary>
        /// 点关于本平面的镜像
        /// </summary>
        internal XYZ Mirror(XYZ point)
        {
            return point - Normal * (2 * (point - Origin).DotProduct(Normal));
        }
    }

    /// <summary>
    /// 轴向包围盒
    /// </summary>
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }

        public XYZ Max { get; set; }
    }

    /// <summary>
    /// 轴向范围（过滤器用）
    /// </summary>
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; set; }

        public XYZ MaximumPoint { get; set; }

        /// <summary>
        /// 两范围相交（含相接，容差 tolerance）
        /// </summary>
        public bool Intersects(Outline outline, double tolerance)
        {
            return MinimumPoint.X <= outline.MaximumPoint.X + tolerance && outline.MinimumPoint.X <= MaximumPoint.X + tolerance
                && MinimumPoint.Y <= outline.MaximumPoint.Y + tolerance && outline.MinimumPoint.Y <= MaximumPoint.Y + tolerance
                && MinimumPoint.Z <= outline.MaximumPoint.Z + tolerance && outline.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
        }
    }
}
