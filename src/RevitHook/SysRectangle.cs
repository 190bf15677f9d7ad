/*
 * Picks two opposite corners in the active view and turns them into an axis-aligned rectangle of
 * four bound Lines. Between the two picks, the overlay from SysRHWinCommand shows a rectangle from
 * the first corner to the cursor. The order of use is: construct, which opens the overlay and
 * hooks the handlers, then call OnDraw, then ReturnRectangle. Cancelling the first pick ends with
 * no result, while cancelling the second drops the first corner and starts over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace RevitHook
{
    /// <summary>
    /// 两点（对角）快速创建矩形类
    /// </summary>
    public class SysRectangle : SysRHWinCommand, SysRHIEvent
    {
        /// <summary>
        /// Both corners stay null until they are picked; once both are set, OnDraw closes the
        /// overlay and returns.
        /// </summary>
        private XYZ selPoint1 = null;
        private XYZ selPoint2 = null;
        private Point ptTemp = Point.Empty;

        public SysRectangle(UIApplication app) : base(app)
        {
            LoadEvent();
        }
        /// <summary>
        /// Runs DisposeEvent again after OnDraw has already done so; DisposeCommand ignores repeat
        /// calls and does only its flag on the finalizer thread.
        /// </summary>
        ~SysRectangle()
        {
            DisposeEvent();
        }
        /// <summary>
        /// 返回矩形四边，首尾相接：[0] 上边左→右，[1] 右边向下，[2] 下边右→左，[3] 左边向上；取消时为 null
        /// </summary>
        public List<Line> ReturnRectangle()
        {
            if (selPoint1 == null || selPoint2 == null) return null;
            // Min and max make the pick order irrelevant. Corners (10, 0) and (0, 5) give x from 0
            // to 10 and y from 0 to 5, so the top-left corner is (0, 5).
            double minX = Math.Min(selPoint1.X, selPoint2.X), maxX = Math.Max(selPoint1.X, selPoint2.X);
            double minY = Math.Min(selPoint1.Y, selPoint2.Y), maxY = Math.Max(selPoint1.Y, selPoint2.Y);
            // The second pick's Z is ignored, which keeps all four lines in the first pick's
            // plane.
            double z = selPoint1.Z;
            XYZ topLeft = new XYZ(minX, maxY, z);
            XYZ topRight = new XYZ(maxX, maxY, z);
            XYZ bottomRight = new XYZ(maxX, minY, z);
            XYZ bottomLeft = new XYZ(minX, minY, z);
            return new List<Line>
            {
                Line.CreateBound(topLeft, topRight),
                Line.CreateBound(topRight, bottomRight),
                Line.CreateBound(bottomRight, bottomLeft),
                Line.CreateBound(bottomLeft, topLeft)
            };
        }
        private void LoadEvent()
        {
            base.OnFocusEvent += OnFocusEvent;
            base.OnMouseEvent += OnMouseEvent;
            base.OnPaintEvent += OnPaintEvent;
            base.OnKeyDownEvent += OnKeyDownEvent;
        }

        private void DisposeEvent()
        {
            DisposeCommand();
            base.OnFocusEvent -= OnFocusEvent;
            base.OnMouseEvent -= OnMouseEvent;
            base.OnPaintEvent -= OnPaintEvent;
            base.OnKeyDownEvent -= OnKeyDownEvent;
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
        /// 开始运行：取消第一点时结束，取消第二点时重选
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
                string strText = selPoint1 == null ? "请选择第一个角点" : "请选择对角点";
                try
                {
                    XYZ xyz = m_Cmd.uiDoc.Selection.PickPoint(strText);
                    if (selPoint1 == null)
                        selPoint1 = xyz;
                    else
                        selPoint2 = xyz;
                }
                catch
                {
                    // Any exception, not only a cancel, is handled here. With no first corner it
                    // ends the tool; otherwise it goes on below.
                    if (selPoint1 == null)
                    {
                        DisposeEvent();
                        return;
                    }
                    // Clearing the first corner restarts the loop at the first prompt while the
                    // overlay stays open.
                    selPoint1 = null;
                }
            }
        }
        /// <summary>
        /// 绘制第一角点到鼠标的矩形
        /// </summary>
        public void OnPaint(PaintEventArgs e)
        {
            // Draws only while the tool waits for the second corner.
            if (selPoint1 == null || selPoint2 != null) return;

            Pen pen = SysRHDrawPublic.ReversePen(m_Cmd);
            Point par = m_Coord.RevitToClient(dlgCp.Handle, selPoint1);
            SysRHDrawPoint pt1 = new SysRHDrawPoint(par);
            // pt2 takes the cursor's X and the first corner's Y, and pt4 the reverse, so the
            // preview stays aligned with the screen axes.
            SysRHDrawPoint pt2 = new SysRHDrawPoint(new Point(ptTemp.X, par.Y));
            SysRHDrawPoint pt3 = new SysRHDrawPoint(ptTemp);
            SysRHDrawPoint pt4 = new SysRHDrawPoint(new Point(par.X, ptTemp.Y));
            new SysRHDrawLine(pt1, pt2).DrawLine(e.Graphics, pen);
            new SysRHDrawLine(pt2, pt3).DrawLine(e.Graphics, pen);
            new SysRHDrawLine(pt3, pt4).DrawLine(e.Graphics, pen);
            new SysRHDrawLine(pt4, pt1).DrawLine(e.Graphics, pen);
            pen.Dispose();
        }
    }
}
