// 替身：geometry3Sharp（g3.Vector2d、g3.Polygon2d），只含 GeomertyConvert2D 用到的部分。
using System.Collections.Generic;

namespace g3
{
    /// <summary>
    /// 二维向量（点）
    /// </summary>
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// 二维多边形（顶点依次相连并闭合）
    /// </summary>
    public class Polygon2d
    {
        private readonly List<Vector2d> vertices;

        public Polygon2d(IEnumerable<Vector2d> v)
        {
            vertices = new List<Vector2d>(v);
        }

        public IReadOnlyList<Vector2d> Vertices => vertices;

        public int VertexCount => vertices.Count;

        public Vector2d this[int i] => vertices[i];

        /// <summary>
        /// 有向面积：逆时针为正
        /// </summary>
        public double SignedArea
        {
            get
            {
                double sum = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    Vector2d a = vertices[i];
                    Vector2d b = vertices[(i + 1) % vertices.Count];
                    sum += a.x * b.y - b.x * a.y;
                }
                return sum / 2;
            }
        }
    }
}
