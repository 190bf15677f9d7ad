/*
 * Screen-space drawing helpers for the overlay tools: a pixel point that also serves as a vector,
 * a segment and an arc drawn with GDI+, and a pen that contrasts with the Revit view background.
 * Points are immutable, so every operator returns a new instance. Coordinates stay as doubles
 * until DrawPoint rounds them to whole pixels at draw time.
 */
using System;
using System.Drawing;

namespace RevitHook
{
    /// <summary>
    /// 线类型：斜向、横向、竖向
    /// </summary>
    public enum CutType
    {
        slash,
        horizonal,
        vertical
    }

    /// <summary>
    /// 角度常量
    /// </summary>
    public class SysRHDrawAngle
    {
        /// <summary>
        /// 度转弧度
        /// </summary>
        public const double ATR = Math.PI / 180;
    }

    /// <summary>
    /// 绘制公用
    /// </summary>
    public class SysRHDrawPublic
    {
        /// <summary>
        /// 与视图背景（Application.BackgroundColor）反色的画笔，每次新建
        /// </summary>
        public static Pen ReversePen(CommandData cmd)
        {
            Autodesk.Revit.DB.Color background = cmd.Doc.Application.BackgroundColor;
            // Each channel is inverted and the pen is 1 pixel wide: a white background (255, 255,
            // 255) gives a black pen, and (40, 40, 40) gives (215, 215, 215).
            return new Pen(Color.FromArgb(255 - background.Red, 255 - background.Green, 255 - background.Blue), 1);
        }
    }

    /// <summary>
    /// 屏幕点（亦作向量），像素坐标
    /// </summary>
    public class SysRHDrawPoint
    {
        public SysRHDrawPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public SysRHDrawPoint(Point point) : this(point.X, point.Y)
        {
        }

        public double X { get; }

        public double Y { get; }

        public static SysRHDrawPoint operator +(SysRHDrawPoint a, SysRHDrawPoint b) => new SysRHDrawPoint(a.X + b.X, a.Y + b.Y);

        public static SysRHDrawPoint operator -(SysRHDrawPoint a, SysRHDrawPoint b) => new SysRHDrawPoint(a.X - b.X, a.Y - b.Y);

        public static SysRHDrawPoint operator *(SysRHDrawPoint a, double k) => new SysRHDrawPoint(a.X * k, a.Y * k);

        public static SysRHDrawPoint operator *(double k, SysRHDrawPoint a) => a * k;

        /// <summary>
        /// 垂直单位向量：direction 为 0 时转 +90°，否则转 -90°
        /// </summary>
        public SysRHDrawPoint VectorVertical(int direction)
        {
            double len = Math.Sqrt(X * X + Y * Y);
            // A zero vector has no direction, so it returns (0, 0) instead of dividing by zero.
            if (len == 0) return new SysRHDrawPoint(0, 0);
            // For (3, 4) the length is 5: direction 0 gives (-0.8, 0.6) and any other value gives
            // (0.8, -0.6). Because pixel Y points down, the direction-0 turn looks clockwise on
            // screen.
            return direction == 0 ? new SysRHDrawPoint(-Y / len, X / len) : new SysRHDrawPoint(Y / len, -X / len);
        }

        /// <summary>
        /// 偏移 (dx, dy) 旋转 angle（弧度）后加到本点
        /// </summary>
        public SysRHDrawPoint Ecc(double dx, double dy, double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            // The offset is rotated by the angle, then added. For example, (10, 0) at π/2 adds (0,
            // 10), which is straight down on screen.
            return new SysRHDrawPoint(X + dx * cos - dy * sin, Y + dx * sin + dy * cos);
        }

        /// <summary>
        /// Math.Round defaults to rounding halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        public Point DrawPoint() => new Point((int)Math.Round(X), (int)Math.Round(Y));
    }

    /// <summary>
    /// 屏幕线段
    /// </summary>
    public class SysRHDrawLine
    {
        private readonly SysRHDrawPoint m_Start;
        private readonly SysRHDrawPoint m_End;

        public SysRHDrawLine(SysRHDrawPoint start, SysRHDrawPoint end)
        {
            m_Start = start;
            m_End = end;
        }

        /// <summary>
        /// 起点到终点的向量
        /// </summary>
        public SysRHDrawPoint Vector() => m_End - m_Start;

        /// <summary>
        /// 方向角，弧度，[0, 2π)
        /// </summary>
        public double Degre2D()
        {
            double a = Math.Atan2(m_End.Y - m_Start.Y, m_End.X - m_Start.X);
            // Atan2 returns (-π, π], so negative angles are shifted up. An end 10 pixels above the
            // start (dx 0, dy -10) gives -π/2, which becomes 3π/2.
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public void DrawLine(Graphics g, Pen pen)
        {
            g.DrawLine(pen, m_Start.DrawPoint(), m_End.DrawPoint());
        }

        /// <summary>
        /// 在线段中点处写字
        /// </summary>
        public void DrawText(Graphics g, Brush brush, string text)
        {
            SysRHDrawPoint mid = 0.5 * (m_Start + m_End);
            // The midpoint becomes the top-left corner of the text, so the string hangs below and
            // to the right of the segment's centre.
            g.DrawString(text, SystemFonts.DefaultFont, brush, (float)mid.X, (float)mid.Y);
        }
    }

    /// <summary>
    /// 屏幕圆弧：绕圆心从 p1 顺时针（屏幕上）画到 p2
    /// </summary>
    public class SysRHDrawArc
    {
        private readonly SysRHDrawPoint m_P1;
        private readonly SysRHDrawPoint m_P2;
        private readonly SysRHDrawPoint m_Center;

        public SysRHDrawArc(SysRHDrawPoint p1, SysRHDrawPoint p2, SysRHDrawPoint center)
        {
            m_P1 = p1;
            m_P2 = p2;
            m_Center = center;
        }

        public void DrawArc(Graphics g, Pen pen)
        {
            SysRHDrawPoint v1 = m_P1 - m_Center;
            SysRHDrawPoint v2 = m_P2 - m_Center;
            // The radius comes from p1 alone; p2 only fixes the end angle and need not lie on the
            // circle.
            double r = Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y);
            if (r < 1) return;
            // GDI+ DrawArc takes degrees measured clockwise from +X on screen, which matches Atan2
            // when Y points down. A p1 directly right of the centre gives 0°.
            double a1 = Math.Atan2(v1.Y, v1.X) / SysRHDrawAngle.ATR;
            // The difference lies in (-360, 360), and adding 360 before % keeps the sweep in [0,
            // 360). For a start at 270° and an end at 90°, the sweep is (90 - 270 + 360) % 360 =
            // 180.
            double sweep = (Math.Atan2(v2.Y, v2.X) / SysRHDrawAngle.ATR - a1 + 360) % 360;
            // Equal start and end angles draw a full circle instead of nothing.
            if (sweep == 0) sweep = 360;
            g.DrawArc(pen, (float)(m_Center.X - r), (float)(m_Center.Y - r), (float)(2 * r), (float)(2 * r), (float)a1, (float)sweep);
        }
    }
}
