// 替身：Clipper 6（ClipperLib）的多边形布尔运算，交由 Clipper2（Clipper2Lib）完成。
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    /// <summary>
    /// 整数坐标点
    /// </summary>
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// 与 Clipper 6 相同：小数部分直接截去
        /// </summary>
        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public static bool operator ==(IntPoint a, IntPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(IntPoint a, IntPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint p && p == this;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 31);
        }
    }

    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

    public enum PolyType { ptSubject, ptClip }

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    /// <summary>
    /// 多边形布尔运算
    /// </summary>
    public class Clipper
    {
        private readonly Clipper64 clipper = new Clipper64 { PreserveCollinear = false };

        /// <summary>
        /// 加入一条路径；退化的路径（闭合少于 3 点、开放少于 2 点）或开放的裁剪路径不加入，返回 false
        /// </summary>
        public bool AddPath(List<IntPoint> pg, PolyType polyType, bool closed)
        {
            // Here an open clip path is only refused with false, whereas Clipper 6 throws a
            // ClipperException for it.
            if (pg.Count < (closed ? 3 : 2) || (!closed && polyType == PolyType.ptClip))
            {
                return false;
            }
            Path64 path = new Path64(pg.Count);
            foreach (IntPoint p in pg)
            {
                path.Add(new Point64(p.X, p.Y));
            }
            if (polyType == PolyType.ptClip)
            {
                clipper.AddClip(path);
            }
            else if (closed)
            {
                clipper.AddSubject(path);
            }
            else
            {
                clipper.AddOpenSubject(path);
            }
            return true;
        }

        public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
        {
            bool added = false;
            foreach (List<IntPoint> pg in ppg)
            {
                added |= AddPath(pg, polyType, closed);
            }
            return added;
        }

        /// <summary>
        /// 执行运算，结果（闭合多边形）写入 solution。Clipper2 只有一种填充规则：取主体的填充规则
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            solution.Clear();
            Paths64 result = new Paths64();
            // 两种填充规则的枚举顺序一致
            bool ok = clipper.Execute(ToClipType(clipType), (FillRule)(int)subjFillType, result);
            foreach (Path64 path in result)
            {
                List<IntPoint> pg = new List<IntPoint>(path.Count);
                foreach (Point64 p in path)
                {
                    pg.Add(new IntPoint(p.X, p.Y));
                }
                solution.Add(pg);
            }
            return ok;
        }

        private static Clipper2Lib.ClipType ToClipType(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctIntersection:
                    return Clipper2Lib.ClipType.Intersection;
                case ClipType.ctUnion:
                    return Clipper2Lib.ClipType.Union;
                case ClipType.ctDifference:
                    return Clipper2Lib.ClipType.Difference;
                default:
                    return Clipper2Lib.ClipType.Xor;
            }
        }
    }
}
