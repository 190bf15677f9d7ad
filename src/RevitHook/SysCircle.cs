using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using REApp = Autodesk.Revit.ApplicationServices;

namespace RevitHook
{
    /// <summary>
    /// 快速创建圆类
    /// </summary>
    public class SysCircle : SysRHWinCommand, SysRHIEvent
    {
        //画线类
        private XYZ selPoint1 = null;
        /// <summary>
        /// selPoint1 is the centre and selPoint2 a point on the rim. Both stay null until picked.
        /// </summary>
        private XYZ selPoint2 = null;
        private Point ptTemp = Point.Empty;
        private bool isLength = false;

        public SysCircle(ExternalCommandData cmd) : base(cmd)
        {
            LoadEvent();
        }
        public SysCircle(UIApplication app) : base(app)
        {
            LoadEvent();
        }
        ~SysCircle()
        {
            DisposeEvent();
        }
        /// <summary>
        /// 设置显示半径
        /// </summary>
        /// <param name="bIsShow"></param>
        public void SetShowLength(bool bIsShow)
        {
            isLength = bIsShow;
        }
        /// <summary>
        /// 返回创建完成的圆线
        /// </summary>
        /// <returns></returns>
        public Arc ReturnCircle()
        {
            if (selPoint1 == null || selPoint2 == null) return null;
            else
            {
                // ptq2 mirrors the rim point through the centre, and ptq3 lies a quarter turn
                // away. Example: centre (0,0) with rim (1,0) gives ptq2 (-1,0) and ptq3 (0,-1).
                // The three-point arc is a half circle, and MakeUnbound makes it the full circle.
                // The two picks must differ, since a zero len leaves nothing to normalise.
                XYZ ptq1 = selPoint2;
                XYZ ptq2 = 2 * selPoint1 - selPoint2;
                XYZ ptv = ptq1 - ptq2;
                double len = selPoint1.DistanceTo(selPoint2);
                XYZ ptq3 = selPoint1 + ptv.CrossProduct(XYZ.BasisZ).Normalize() * len;
                Arc ar = Arc.Create(ptq1, ptq2, ptq3);
                ar.MakeUnbound();
                return ar;
            }
        }
        /// <summary>
        /// 返回创建完成的圆弧
        /// </summary>
        /// <returns></returns>
        public List<Curve> ReturnBoundArcs()
        {
            if (selPoint1 == null || selPoint2 == null) return null;
            else
            {
                // This adds ptq4, which is (0,1) in the example above. The two bound halves run
                // (1,0) to (-1,0) via (0,-1), then back via (0,1), and together close the circle.
                XYZ ptq1 = selPoint2;
                XYZ ptq2 = 2 * selPoint1 - selPoint2;
                XYZ ptv = ptq1 - ptq2;
                double len = selPoint1.DistanceTo(selPoint2);
                XYZ ptq3 = selPoint1 + ptv.CrossProduct(XYZ.BasisZ).Normalize() * len;
                XYZ ptq4 = selPoint1 - ptv.CrossProduct(XYZ.BasisZ).Normalize() * len;
                Arc arc1 = Arc.Create(ptq1, ptq2, ptq3);
                Arc arc2 = Arc.Create(ptq2, ptq1, ptq4);
                return new List<Curve> { arc1, arc2 };
            }
        }
        private void LoadEvent()
        {
            State = true;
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
            XYZ viewDirection = m_Cmd.Doc.ActiveView.ViewDirection.Normalize();
            // The preview is painted only in views looking along ±Z, or in section views.
            if ((XYZ.BasisZ.IsAlmostEqualTo(viewDirection) || XYZ.BasisZ.IsAlmostEqualTo(viewDirection.Negate()))||m_Cmd.Doc.ActiveView is ViewSection)
            {
                OnPaint(e);
            }
        }
        public void ClearLine()
        {
            if (selPoint1 != null && selPoint2 != null)
            {
                selPoint1 = null;
                selPoint2 = null;
            }
        }
        public void OnKeyDownEvent(object sender, KeyEventArgs e)
        {
        }

        public bool State
        {
            get;
            set;
        }
        /// <summary>
        /// 开始运行
        /// </summary>
        public void OnDraw()
        {
            while (true)
            {
                // Picking is done once both points exist, and the handlers are removed before
                // returning.
                if (selPoint1 != null && selPoint2 != null)
                {
                    DisposeEvent();
                    return;
                }
                string strText = selPoint1 == null ? "请选择起点位置" : "请选择终点位置";
                try
                {
                    XYZ xyz = m_Cmd.uiDoc.Selection.PickPoint(strText);
                    if (selPoint1 == null)
                        selPoint1 = xyz;
                    else if (selPoint2 == null)
                        selPoint2 = xyz;
                }
                catch
                {
                    // A cancelled pick stops when State is false or nothing has been picked yet.
                    // With only the centre picked, both points reset and picking starts over.
                    if (!State)
                    {
                        DisposeEvent();
                        return;
                    }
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
            // The preview is drawn only while the centre is picked and the rim is not; the cursor
            // stands in for the rim.
            if (selPoint1 != null && selPoint2 != null) return;

            Pen pen = SysRHDrawPublic.ReversePen(m_Cmd);
            pen.DashPattern = new float[4] { 50, 10, 10, 10 };
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            Pen penLength = SysRHDrawPublic.ReversePen(m_Cmd);
            penLength.Color = Color.Blue;
            Point par = m_Coord.RevitToClient(dlgCp.Handle, selPoint1);
            SysRHDrawPoint pt1 = new SysRHDrawPoint(par);
            SysRHDrawPoint pt2 = new SysRHDrawPoint(ptTemp);
            SysRHDrawLine line = new SysRHDrawLine(pt1, pt2);
            // This mirrors the cursor through the centre, and the two arcs between them outline
            // the preview circle.
            SysRHDrawPoint pt3 = 2 * pt1 - pt2;
            SysRHDrawArc ark = new SysRHDrawArc(pt2, pt3, pt1);
            SysRHDrawArc ark1 = new SysRHDrawArc(pt3, pt2, pt1);
            ark.DrawArc(e.Graphics, pen);
            ark1.DrawArc(e.Graphics, pen);
            if (isLength)
            {
                //缩进方向
                SysRHDrawPoint VecU = line.Vector().VectorVertical(0);
                // Extension marks run from 10 to 50 pixels perpendicular to the radius, and the
                // dimension line sits at 47.
                SysRHDrawPoint pt1_1 = pt1 + VecU * 50;
                SysRHDrawPoint pt1_2 = pt1 + VecU * 10;
                SysRHDrawLine ln1 = new SysRHDrawLine(pt1_2, pt1_1);
                ln1.DrawLine(e.Graphics, penLength);
                SysRHDrawPoint pt2_1 = pt2 + VecU * 50;
                SysRHDrawPoint pt2_2 = pt2 + VecU * 10;
                SysRHDrawLine ln2 = new SysRHDrawLine(pt2_1, pt2_2);
                ln2.DrawLine(e.Graphics, penLength);
                SysRHDrawPoint pt1_3 = pt1 + VecU * 47;
                SysRHDrawPoint pt2_3 = pt2 + VecU * 47;
                //显示距离
                SysRHDrawLine ln3 = new SysRHDrawLine(pt1_3, pt2_3);
                ln3.DrawLine(e.Graphics, penLength);
                //缩进方向
                double db4 = line.Degre2D() - (SysRHDrawAngle.ATR * 45);
                SysRHDrawPoint pt1_4 = pt1_3.Ecc(5, 0, db4);
                SysRHDrawPoint pt1_5 = pt1_3.Ecc(-5, 0, db4);
                SysRHDrawLine ln4 = new SysRHDrawLine(pt1_4, pt1_5);
                ln4.DrawLine(e.Graphics, penLength);
                SysRHDrawPoint pt2_4 = pt2_3.Ecc(5, 0, db4);
                SysRHDrawPoint pt2_5 = pt2_3.Ecc(-5, 0, db4);
                SysRHDrawLine ln5 = new SysRHDrawLine(pt2_4, pt2_5);
                ln5.DrawLine(e.Graphics, penLength);
                //显示半径
                XYZ db1 = m_Coord.ClientToRevit(dlgCp.Handle, pt1_3.DrawPoint()) * 304.8;
                XYZ db2 = m_Coord.ClientToRevit(dlgCp.Handle, pt2_3.DrawPoint()) * 304.8;
                double db3 = db1.DistanceTo(db2);
                int db5 = m_Coord.ClientRatioRevit(dlgCp.Handle) > 3 ? 10 : 1;
                db3 -= db3 % db5;
                string strText = ((int)System.Math.Round(db3)).ToString();
                ln3.DrawText(e.Graphics, Brushes.Aqua, strText);
            }
            pen.Dispose();
            penLength.Dispose();
        }
    }
}
