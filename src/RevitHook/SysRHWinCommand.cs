/*
 * Base for interactive drawing tools. The constructor finds the open UIView of the active view,
 * lays a borderless, topmost, colour-keyed WinForms overlay exactly over its window rectangle, and
 * forwards the overlay's paint, key, focus and mouse events through public events that subclasses
 * subscribe to. SysRHCoord maps between model coordinates and overlay pixels from the view's
 * current zoom corners, so tools keep their picks in model units and project them on each paint. A
 * timer polls the cursor, and every reported move repaints the overlay. DisposeCommand closes the
 * window only when it runs on the constructing thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using DrawingRectangle = System.Drawing.Rectangle;

namespace RevitHook
{
    /// <summary>
    /// 命令数据：当前文档与界面文档
    /// </summary>
    public class CommandData
    {
        public CommandData(UIApplication app)
        {
            uiDoc = app.ActiveUIDocument;
            // With no active document, ActiveUIDocument is null and this line throws.
            Doc = uiDoc.Document;
        }

        public Document Doc { get; }

        public UIDocument uiDoc { get; }
    }

    /// <summary>
    /// 覆盖窗体获得（true）或失去（false）焦点
    /// </summary>
    public delegate void SysRHFocusEventHandler(object sender, bool bHadFocus);

    /// <summary>
    /// 绘制工具基类：在活动视图窗口上盖一层透明窗体（dlgCp），把它的鼠标、绘制、按键、焦点事件转给工具
    /// </summary>
    public class SysRHWinCommand
    {
        protected CommandData m_Cmd;
        protected SysRHCoord m_Coord;
        protected SysRHOverlay dlgCp;

        public event SysRHFocusEventHandler OnFocusEvent;
        public event MouseEventHandler OnMouseEvent;
        public event PaintEventHandler OnPaintEvent;
        public event KeyEventHandler OnKeyDownEvent;

        /// <summary>
        /// Records the constructing thread, which owns the overlay; DisposeCommand compares against
        /// it.
        /// </summary>
        private readonly int m_ThreadId = Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// A WinForms timer ticks on the UI thread's message loop, so its handler may touch dlgCp;
        /// 30 ms is about 33 polls a second.
        /// </summary>
        private readonly System.Windows.Forms.Timer m_MouseTimer = new System.Windows.Forms.Timer { Interval = 30 };
        /// <summary>
        /// The impossible start value makes the first polled position always count as a move.
        /// </summary>
        private Point m_LastMouse = new Point(int.MinValue, int.MinValue);
        private bool m_Disposed = false;

        public SysRHWinCommand(ExternalCommandData cmd) : this(cmd.Application)
        {
        }

        public SysRHWinCommand(UIApplication app)
        {
            m_Cmd = new CommandData(app);
            ElementId viewId = m_Cmd.uiDoc.ActiveView.Id;
            // Ids are compared as integers. First throws if the active view has no open UIView.
            UIView uiView = m_Cmd.uiDoc.GetOpenUIViews().First(v => v.ViewId.IntegerValue == viewId.IntegerValue);
            Autodesk.Revit.DB.Rectangle rect = uiView.GetWindowRectangle();
            // Revit gives screen edges, and FromLTRB turns them into a size: edges 100, 50, 900,
            // 650 give an 800 × 600 overlay.
            DrawingRectangle bounds = DrawingRectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
            m_Coord = new SysRHCoord(uiView, bounds.Width, bounds.Height);

            dlgCp = new SysRHOverlay(bounds);
            dlgCp.MouseMove += MouseMoved;
            dlgCp.Paint += (s, e) => OnPaintEvent?.Invoke(s, e);
            dlgCp.KeyDown += (s, e) => OnKeyDownEvent?.Invoke(s, e);
            dlgCp.GotFocus += (s, e) => OnFocusEvent?.Invoke(s, true);
            dlgCp.LostFocus += (s, e) => OnFocusEvent?.Invoke(s, false);
            //透明色处的点击穿透给 Revit，鼠标移动也随之不到窗体：定时读取光标位置补上
            m_MouseTimer.Tick += (s, e) =>
            {
                Point pt = dlgCp.PointToClient(Control.MousePosition);
                // A poll reports only a changed position inside the client area, so a still cursor
                // causes no repaint.
                if (pt != m_LastMouse && dlgCp.ClientRectangle.Contains(pt))
                    MouseMoved(dlgCp, new MouseEventArgs(MouseButtons.None, 0, pt.X, pt.Y, 0));
            };
            // ShowWithoutActivation keeps focus on Revit while the overlay appears; the timer
            // starts only once the window exists.
            dlgCp.Show();
            m_MouseTimer.Start();
        }

        private void MouseMoved(object sender, MouseEventArgs e)
        {
            m_LastMouse = e.Location;
            OnMouseEvent?.Invoke(sender, e);
            // Every move repaints so that tools can redraw rubber bands to the new cursor.
            dlgCp.Invalidate();
        }

        /// <summary>
        /// 关闭覆盖窗体；可重复调用。终结器线程上只做标记，不碰窗体。关闭后 m_Coord 与 dlgCp.Handle 仍可用
        /// </summary>
        public void DisposeCommand()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            // The flag is already set, so on a foreign thread (such as the finalizer) this returns
            // without touching the window, and every later call returns at the line above.
            if (Thread.CurrentThread.ManagedThreadId != m_ThreadId) return;
            // The timer goes first so that no further Tick reaches the form being closed.
            m_MouseTimer.Dispose();
            dlgCp.Close();
            dlgCp.Dispose();
        }
    }

    /// <summary>
    /// 覆盖窗体：无边框、不进任务栏、置顶、显示时不抢焦点，透明色处露出 Revit 视图
    /// </summary>
    public class SysRHOverlay : Form
    {
        private IntPtr m_Handle = IntPtr.Zero;

        public SysRHOverlay(DrawingRectangle bounds)
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Bounds = bounds;
            BackColor = Color.Fuchsia;
            // Pixels of exactly this colour are see-through, so anything a tool draws in Fuchsia
            // does not show.
            TransparencyKey = Color.Fuchsia;
            // Double buffering limits flicker from the repaint on every mouse move.
            DoubleBuffered = true;
        }

        protected override bool ShowWithoutActivation => true;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Kept so that Handle can still return it after the form is disposed.
            m_Handle = base.Handle;
        }

        /// <summary>
        /// 窗口句柄；窗体释放后返回最后的句柄，不再新建窗口
        /// </summary>
        public new IntPtr Handle => IsDisposed ? m_Handle : base.Handle;
    }

    /// <summary>
    /// 模型坐标与覆盖窗体客户区像素互换（平面视图：模型 X 向右，模型 Y 向上，像素 Y 向下）
    /// </summary>
    public class SysRHCoord
    {
        private readonly UIView m_View;
        private readonly int m_Width;
        private readonly int m_Height;

        public SysRHCoord(UIView view, int width, int height)
        {
            m_View = view;
            m_Width = width;
            m_Height = height;
        }

        //hwnd：覆盖窗体句柄，其客户区与视图窗口同大小；视图缩放角点每次现取，缩放平移后仍对
        public Point RevitToClient(IntPtr hwnd, XYZ point)
        {
            IList<XYZ> c = m_View.GetZoomCorners();
            // With corners (0, 0) and (100, 50) in feet and a 1000 × 500 overlay, the model point
            // (25, 40) gives x = 25 × 1000 / 100 = 250.
            double x = (point.X - c[0].X) * m_Width / (c[1].X - c[0].X);
            // Model Y grows upward and pixel Y grows downward, so the distance is measured from
            // the top corner: (50 - 40) × 500 / 50 = 100.
            double y = (c[1].Y - point.Y) * m_Height / (c[1].Y - c[0].Y);
            return new Point((int)Math.Round(x), (int)Math.Round(y));
        }

        public XYZ ClientToRevit(IntPtr hwnd, Point point)
        {
            IList<XYZ> c = m_View.GetZoomCorners();
            // This is the inverse of RevitToClient: pixel (250, 100) gives back (25, 40). Z is
            // taken from the first corner.
            double x = c[0].X + point.X * (c[1].X - c[0].X) / m_Width;
            double y = c[1].Y - point.Y * (c[1].Y - c[0].Y) / m_Height;
            return new XYZ(x, y, c[0].Z);
        }

        /// <summary>
        /// 每像素对应的模型毫米数
        /// </summary>
        public double ClientRatioRevit(IntPtr hwnd)
        {
            IList<XYZ> c = m_View.GetZoomCorners();
            // Only the X span is used, in feet converted to mm. A span of 100 ft over 1000 pixels
            // gives 0.1 × 304.8 = 30.48 mm per pixel.
            return (c[1].X - c[0].X) * 304.8 / m_Width;
        }
    }
}
