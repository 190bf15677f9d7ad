/*
 * Extension helpers for Revit geometry: rebuilding a line at a given elevation, copying a
 * FaceArray into a List, and turning a CurveLoop into a CurveArray, optionally moving each line to
 * one height.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BGYCommon;

namespace Mep_Tools.Data
{
    public static class Extension
    {
        public static Line LineZ(this Line l,double newz)
        {
            if (null == l) return null;
            // Both endpoints take the same Z, so the result lies in a horizontal plane at newz; a
            // null line gives null.
            return Line.CreateBound(l.GetEndPoint(0).NewZ(newz),l.GetEndPoint(1).NewZ(newz));
        }

        public static List<Face> ToList(this FaceArray fa)
        {
        List<Face> flist = new List<Face>();
        foreach (Face face in fa)
        {
            flist.Add(face);
        }
        return flist;
        }

        public static CurveArray ToCurveArray(this CurveLoop p, double? d = null)
        {
            CurveArray curveArray = new CurveArray();
            // 如果传入了高度
            if (d != null)
            {
                foreach (Curve curve in p)
                {
                    // 如果是直线
                    if (curve is Line)
                    {
                        // 类型转换
                        var lc = curve as Line;
                        // 转换Z值后添加到数组中
                        curveArray.Append(lc.NewLineZ(d.Value.UnitFtToMm()));
                    }
                    // 未生成弧线Z转换，当前场景没有弧线
                    else {continue; }
                }
            }
            else
            {
                foreach (Curve curve in p)
                {
                    curveArray.Append(curve);
                }
            }
                
            return curveArray;
        }
    }
}
