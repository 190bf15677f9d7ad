using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BGYCommon;
using Gma.System.MouseKeyHook;
using Point = System.Drawing.Point;
using REApp = Autodesk.Revit.ApplicationServices;

namespace RevitHook
{
    /// <summary>
    /// 这个类使用了带shift延长直线功能
    /// </summary>
    public class SysSpringLine2 : SysRHWinCommand
    {
        /// <summary>
        /// Static, so the Shift state is shared by all instances and survives into the next tool.
        /// </summary>
        public static bool isAllowCross = false;
        private IKeyboardMouseEvents m_GlobalHook;
        //画线类
        private XYZ selPoint1 = null;
        private XYZ selPoint2 = null;
        private Point ptTemp = Point.Empty;
        private string _TextString1;
        private string _TextString2;
        private bool isLength = false;
        private bool isAngle = false;
        //线类型
        private CutType c_type = CutType.slash;

        public SysSpringLine2(ExternalCommandData cmd) : base(cmd)
        {
            LoadEvent();
            // Default prompts; callers may replace them before OnDraw.
            TextString1 = "请选择起点位置";
            TextString2 = "请选择终点位置";
        }
        ~SysSpringLine2()
        {
            DisposeEvent();
        }
        public string TextString1 { get => _TextString1; set => _TextString1 = value; }
        public string TextString2 { get => _TextString2; set => _TextString2 = value; }
        /// <summary>
        /// 设置显示距离
        /// </summary>
        /// <param name="bIsShow"></param>
        public void SetShowLength(bool bIsShow)
        {
            isLength = bIsShow;
        }
        /// <summary>
        /// 设置显示角度
        /// </summary>
        /// <param name="bIsShow"></param>
        public void SetShowAngle(bool bIsShow)
        {
            isAngle = bIsShow;
        }
        /// <summary>
        /// 返回创建完成的线
        /// </summary>
        /// <returns></returns>
        public Line ReturnSpringLine()
        {
            // Null unless both points are picked.
            if (selPoint1 == null || selPoint2 == null) return null;
            else
            {
                Line ln;
                // With Shift held, the second point is replaced by a point on the horizontal or
                // vertical line through the first point. The choice and position come from the
                // last cursor pixel, not from the picked point.
                if (isAllowCross)
                {
                    Point ptpar1 = m_Coord.RevitToClient(dlgCp.Handle, selPoint1);
                    Line ln1 = Line.CreateBound(new XYZ(ptpar1.X - 999, ptpar1.Y, 0), new XYZ(ptpar1.X + 999, ptpar1.Y, 0));
                    Line ln2 = Line.CreateBound(new XYZ(ptpar1.X, ptpar1.Y - 999, 0), new XYZ(ptpar1.X, ptpar1.Y + 999, 0));
                    double db01 = ln1.Distance(new XYZ(ptTemp.X, ptTemp.Y, 0));
                    double db02 = ln2.Distance(new XYZ(ptTemp.X, ptTemp.Y, 0));
                    // Example: first point (100,100) and cursor (110,300) give db01 = 200 and db02
                    // = 10, so the end snaps vertically to pixel (100,300). The picked Z is kept.
                    if (db01 >= db02)
                    {
                        Point ptpar2 = new Point(ptpar1.X, ptTemp.Y);
                        XYZ ptrvt2 = m_Coord.ClientToRevit(dlgCp.Handle, ptpar2);
                        selPoint2 = new XYZ(ptrvt2.X, ptrvt2.Y, selPoint2.Z);
                    }
                    else
                    {
                        Point ptpar2 = new Point(ptTemp.X, ptpar1.Y);
                        XYZ ptrvt2 = m_Coord.ClientToRevit(dlgCp.Handle, ptpar2);
                        selPoint2 = new XYZ(ptrvt2.X, ptrvt2.Y, selPoint2.Z);
                    }
                }
                ln = Line.CreateBound(selPoint1, selPoint2);
                return ln;
            }
        }
        private void LoadEvent()
        {
            base.OnFocusEvent += OnFocusEvent;
            base.OnMouseEvent += OnMouseEvent;
            base.OnPaintEvent += OnPaintEvent;
            base.OnKeyDownEvent += OnKeyDownEvent;
            // Keys are heard through the hook rather than the overlay because the overlay never
            // takes focus.
            Listening();//激活监听
        }

        private void DisposeEvent()
        {
            DisposeCommand();
            base.OnFocusEvent -= OnFocusEvent;
            base.OnMouseEvent -= OnMouseEvent;
            base.OnPaintEvent -= OnPaintEvent;
            base.OnKeyDownEvent -= OnKeyDownEvent;
            m_GlobalHook.KeyDown -= M_GlobalHook_KeyDown;
            m_GlobalHook.KeyUp -= M_GlobalHook_KeyUp;
            // The hook is released together with the overlay, whatever ended the drawing.
            m_GlobalHook.Dispose();
        }
        /// <summary>
        /// 监听Shift按键
        /// </summary>
        public void Listening()
        {
            if (m_GlobalHook == null)
            {
                // The hook watches this application's own keyboard and mouse events, and it is
                // created only once.
                m_GlobalHook = Hook.AppEvents();
            }
            m_GlobalHook.KeyDown += M_GlobalHook_KeyDown;
            m_GlobalHook.KeyUp += M_GlobalHook_KeyUp;
        }
        /// <summary>
        /// 键盘弹起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void M_GlobalHook_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                // Releasing Shift returns to a free slanted line and clears the shared flag.
                SetLineType(CutType.slash);
                isAllowCross = false;
            }
        }
        /// <summary>
        /// 键盘按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void M_GlobalHook_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift is ignored until the first point exists. Key auto-repeat re-runs this while
            // Shift is held, so the axis follows the cursor.
            if (e.Shift && selPoint1 != null)
            {
                Point par1 = m_Coord.RevitToClient(dlgCp.Handle, selPoint1);
                SysRHDrawPoint pt1 = new SysRHDrawPoint(par1);
                SysRHDrawPoint pt2 = new SysRHDrawPoint(ptTemp);
                SysRHDrawLine line = new SysRHDrawLine(pt1, pt2);
                // The modulo folds opposite directions together, so 0..45° and 135..180° are
                // horizontal and the rest vertical. Example: offset (10,-3) is about 343°, which
                // folds to 163°, so horizontal.
                double db4 = line.Degre2D() % Math.PI;
                if (db4 >= 0 && db4 < (Math.PI / 4) || db4 >= (Math.PI * 0.75) && db4 < Math.PI)
                {
                    SetLineType(CutType.horizonal);
                }
                else
                {
                    SetLineType(CutType.vertical);
                }
                isAllowCross = true;
            }
        }
        public void OnFocusEvent(object sender, bool bHadFocus)
        {
        }

        public void OnMouseEvent(object sender, MouseEventArgs mouseEvent)
        {
            ptTemp = mouseEvent.Location;
        }

        public void OnPaintEvent(object sender, PaintEventArgs e)
        {
            OnPaint(e);
        }

        public void OnKeyDownEvent(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// When false, any picking exception ends the tool. When true, a cancel after a pick clears
        /// both points and starts over.
        /// </summary>
        public bool State
        {
            get;
            set;
        }
        /// <summary>
        /// 设置线类型    横竖向
        /// </summary>
        /// <param name="cType"></param>
        public void SetLineType(CutType cType)
        {
            c_type = cType;
        } 
        /// <summary>
        /// 开始运行
        /// </summary>
        public void OnDraw()
        {
            while (true)
            {
                if (selPoint1 != null && selPoint2 != null)
                {
                    DisposeEvent();
                    return;
                }
                string strText = selPoint1 == null ? TextString1 : TextString2;
                try
                {
                    XYZ xyz = m_Cmd.uiDoc.Selection.PickPoint(strText);
                    if (selPoint1 == null)
                        selPoint1 = xyz;
                    else if (selPoint2 == null)
                        selPoint2 = xyz;
                }
                catch (Exception)
                {
                    if (!State)
                    {
                        DisposeEvent();
                        return;
                    }
                    // Only reached before the second pick, since the loop returns once both points
                    // exist.
                    if (selPoint1 == null && selPoint2 == null)
                    {
                        DisposeEvent();
                        return;
                    }
                    else
                    {
                        selPoint1 = null;
                        selPoint2 = null;
                    }

                }
            }
        }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="e"></param>
        public void OnPaint(PaintEventArgs e)
        {
            //判断是否需要画
            if (selPoint1 == null && selPoint2 == null) return;
            // Drawn only between the first and second pick, so selPoint1 is non-null below.
            if (selPoint1 != null && selPoint2 != null) return;

            Pen pen = SysRHDrawPublic.ReversePen(m_Cmd);
            // Dash values are multiples of the pen width: 50 px dash, 10 px gap, 10 px dash, 10 px
            // gap.
            pen.DashPattern = new float[4] { 50, 10, 10, 10 };
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            Point par = m_Coord.RevitToClient(dlgCp.Handle, selPoint1);
            SysRHDrawPoint pt1 = new SysRHDrawPoint(par);
            switch (c_type)
            {
                case CutType.slash:
                    break;
                case CutType.horizonal:
                    // The snapped position is written back into ptTemp, so ReturnSpringLine later
                    // sees the cursor already on the axis.
                    ptTemp = new Point(ptTemp.X, par.Y);
                    break;
                case CutType.vertical:
                    ptTemp = new Point(par.X, ptTemp.Y);
                    break;
                default:
                    break;
            }
            SysRHDrawPoint pt2 = new SysRHDrawPoint(ptTemp);
            SysRHDrawLine line = new SysRHDrawLine(pt1, pt2);
            line.DrawLine(e.Graphics, pen);
            pen.Dispose();
        }
    }
}
