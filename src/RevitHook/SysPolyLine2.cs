/*
 * Collects a polyline from repeated point picks in the active Revit view and previews it on the
 * overlay window that SysRHWinCommand lays over that view. Construction opens the overlay and
 * hooks this class's handlers to the base events. The mouse handler only records the cursor, and
 * each repaint projects the picked model points to pixels and draws the segments so far plus a
 * dashed rubber band to the cursor. OnDraw blocks in a PickPoint loop until Revit reports a
 * cancel, then closes the overlay and sets isFinish. After that, ReturnAllLines turns consecutive
 * points into bound Lines.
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
    /// 连续点选绘制多段线类，取消（Esc）时结束
    /// </summary>
    public class SysPolyLine2 : SysRHWinCommand, SysRHIEvent
    {
        private readonly List<XYZ> selPoints = new List<XYZ>();
        /// <summary>
        /// Cursor in overlay client pixels; it is the free end of the rubber band and stays at (0,
        /// 0) until the first mouse move arrives.
        /// </summary>
        private Point ptTemp = Point.Empty;
        /// <summary>
        /// 绘制已结束且至少有一段
        /// </summary>
        public bool isFinish = false;

        public SysPolyLine2(ExternalCommandData cmd) : base(cmd)
        {
            LoadEvent();
        }
        /// <summary>
        /// Runs DisposeEvent a second time after OnDraw has already done so; DisposeCommand returns
        /// at once on a repeat call, and on the finalizer thread it only sets its flag.
        /// </summary>
        ~SysPolyLine2()
        {
            DisposeEvent();
        }
        /// <summary>
        /// 返回相邻点之间的各段，按点选顺序
        /// </summary>
        public List<Line> ReturnAllLines()
        {
            List<Line> lines = new List<Line>();
            // Starting at 1 pairs each point with the one before it: 3 picks give 2 lines, and 0
            // or 1 pick gives an empty list.
            for (int i = 1; i < selPoints.Count; i++)
            {
                lines.Add(Line.CreateBound(selPoints[i - 1], selPoints[i]));
            }
            return lines;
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
        /// 开始运行：逐点点选，用户取消时结束
        /// </summary>
        public void OnDraw()
        {
            while (true)
            {
                string strText = selPoints.Count == 0 ? "请选择起点位置" : "请选择下一点，Esc 结束";
                try
                {
                    selPoints.Add(m_Cmd.uiDoc.Selection.PickPoint(strText));
                }
                catch (Exception ex)
                {
                    // The overlay is closed for every exception; anything other than a cancel is
                    // then rethrown with isFinish left false.
                    DisposeEvent();
                    if (!(ex is Autodesk.Revit.Exceptions.OperationCanceledException)) throw;
                    isFinish = selPoints.Count > 1;
                    return;
                }
            }
        }
        /// <summary>
        /// 绘制已选各段及末点到鼠标的橡皮线
        /// </summary>
        public void OnPaint(PaintEventArgs e)
        {
            if (selPoints.Count == 0) return;

            Pen pen = SysRHDrawPublic.ReversePen(m_Cmd);
            // Points are projected again on every paint, and RevitToClient reads the current zoom
            // corners, so the preview follows a pan or zoom.
            SysRHDrawPoint last = new SysRHDrawPoint(m_Coord.RevitToClient(dlgCp.Handle, selPoints[0]));
            for (int i = 1; i < selPoints.Count; i++)
            {
                SysRHDrawPoint pt = new SysRHDrawPoint(m_Coord.RevitToClient(dlgCp.Handle, selPoints[i]));
                new SysRHDrawLine(last, pt).DrawLine(e.Graphics, pen);
                last = pt;
            }
            Pen penTemp = SysRHDrawPublic.ReversePen(m_Cmd);
            // Lengths are in multiples of the pen width, here 1 pixel: a 50 dash, a 10 gap, a 10
            // dot and a 10 gap.
            penTemp.DashPattern = new float[4] { 50, 10, 10, 10 };
            penTemp.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            new SysRHDrawLine(last, new SysRHDrawPoint(ptTemp)).DrawLine(e.Graphics, penTemp);
            pen.Dispose();
            penTemp.Dispose();
        }
    }
}
