/*
 * Turns straight lines in a Revit plan view into filled regions shaped as bands of a chosen width.
 * MyExcute loops on a settings dialog, and each round takes lines from one of two sources. Picked
 * curve elements are split by the recursive GetIntersectionLines into groups of lines that touch
 * one another; lines sketched through SysPolyLine2 form a single group. Each line of a group
 * becomes a four-sided band, either centred on the line or placed on one side of it, and the bands
 * are merged by a Clipper union in integer coordinates. Vertices are then patched where bands
 * meet, each merged polygon becomes a CurveLoop, and one FilledRegion per group is created inside
 * its own transaction before the dialog reappears.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BGYCommon;
using RevitHook;
using SelectionFilterHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = Autodesk.Revit.ApplicationServices.Application;
using CommandData = RevitHook.CommandData;
using TextBox = System.Windows.Controls.TextBox;
using Window = System.Windows.Window;
using Views;
using ClipperLib;
using BGYCommon.GeoConvert2d;
using g3;

namespace LineCreateArea
{
    /// <summary>
    /// Command run in manual transaction mode, so the code opens, commits and rolls back its own
    /// transactions through SysTransaction; the fields below are filled at the start of MyExcute
    /// and shared by the whole run.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class LineCreateAreaCmd : BGYIExternalCommand
    {
        /// <summary>
        /// Handle on the main Revit window, given focus just before SysPolyLine2.OnDraw starts the
        /// sketch.
        /// </summary>
        private RevitNativeWindow revitWindow = RevitNativeWindow.RevitWindow;

        private UIApplication app;
        /// <summary>
        /// Used for picking and for the active view that receives every filled region.
        /// </summary>
        private UIDocument uidoc;
        /// <summary>
        /// Document queried for filled region types and changed by each group's transaction.
        /// </summary>
        private Document doc;

        /// <summary>
        /// Runs until the dialog's ShowDialog returns true or an exception reaches the outer catch.
        /// A cancelled pick, an empty sketch or a failed region sends the loop back to the dialog
        /// instead of ending the command, but a pick with no straight lines in it ends the command.
        /// </summary>
        public override void MyExcute()
        {
            app = cmdRvt.UiApp;
            uidoc = cmdRvt.UiDoc;
            doc = cmdRvt.Doc;
            
            try
            {
                var activeView = cmdRvt.View;

                // The command's view is made active because FilledRegion.Create later places
                // regions in uidoc.ActiveView; any view that is not a ViewPlan gets a notice and
                // ends the command.
                uidoc.ActiveView = activeView;
                if (!(activeView is ViewPlan))
                {
                    Dialog warning = new Dialog("请切换至平面视图。", "提示");
                    warning.ShowDialog();
                    return;
                }
                // All filled region types in the document; their names fill the dialog's style
                // list, and the chosen name is matched back here for each group to get the type
                // id.
                IEnumerable<FilledRegionType> filledRegionTypes = new FilteredElementCollector(doc).OfClass(typeof(FilledRegionType)).WhereElementIsElementType().OfType<FilledRegionType>();
                // The dialog is built once and shown again at the top of every round.
                var view = new Views.View_LineCreateArea(filledRegionTypes.Select(s => s.Name).ToList());
                
                while (true)
                {
                    // A true result ends the command; any other result is read as a request to
                    // generate with the current settings.
                    if (view.ShowDialog() == true) return;
                    // halfWidth is half the band width: the entered number divided by 609.6, so an
                    // entry of 609.6 gives 1.0 and a band 2.0 wide. Text that is not a number
                    // makes double.Parse throw into the outer catch.
                    double halfWidth = double.Parse(view.FillWidth.Text) / 609.6;
                    if (view.IsPick)
                    {
                        // Set when a group's region cannot be created, so the round goes back to
                        // the dialog without the success notice.
                        bool isWinCanInvisible = false;
                        IEnumerable<CurveElement> curveElements = null;
                        try
                        {
                            // The filter lets only CurveElement picks through; cancelling the pick
                            // throws, and the catch turns that into a return to the dialog.
                            curveElements = uidoc.Selection.PickObjects(ObjectType.Element, SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, s => s is CurveElement, null))?.Select(s => doc.GetElement(s)).Cast<CurveElement>();
                            if (curveElements.Count() == 0 || curveElements == null) continue;
                        } catch 
                        {
                            continue;
                        }
                        // Arcs and other non-line curves are dropped; if no straight line is left,
                        // the command ends.
                        List<Line> lines = curveElements.Select(s => s.GeometryCurve).OfType<Line>().ToList();
                        if (lines.Count() == 0 || lines == null) return;

                        // Splits the lines into connected groups: a copy of the first remaining
                        // line seeds a group, and GetIntersectionLines gathers every line that
                        // touches it directly or through other lines. For example, lines A and B
                        // that cross plus a separate line C give the groups {A,B} and {C}.
                        List<List<Line>> lineGroups = new List<List<Line>>();
                        while (true)
                        {
                            if (lines.Count == 0) break;
                            Line currLine = Line.CreateBound(lines[0].GetEndPoint(0), lines[0].GetEndPoint(1));
                            lines.RemoveAt(0);
                            List<Line> group = GetIntersectionLines(new List<Line>() { currLine }, lines);
                            lineGroups.Add(group);
                            // The grouped lines leave the pool, so the next pass seeds from a line
                            // outside every earlier group and the loop stops once the pool is
                            // empty.
                            lines.RemoveRange(group);
                        }
                        // Each group gets its own transaction and its own FilledRegion, so a
                        // failure on one group leaves the groups committed before it in place.
                        foreach (var lineGroup in lineGroups)
                        {
                            Line offsetLine = null;
                            Line offsetReGeomerty = null;
                            List<CurveLoop> curveLoops = new List<CurveLoop>();
                            ElementId filledRegionTypeId = filledRegionTypes.FirstOrDefault(f => f.Name == view.FillStyle.Text).Id;
                            // Height of the group's first line, used later to put the flat merged
                            // outline back at that level.
                            var currLevelZ = lineGroup[0].Origin.Z;
                            List<List<IntPoint>> finalIntPoints = new List<List<IntPoint>>();
                            // Paired below with TransEnd on success or RollBack when creation
                            // fails; exceptions thrown in between reach the outer catch, which
                            // also calls RollBack.
                            SysTransaction.TransStart(doc, "线生区域");
                            for (int i = 0; i < lineGroup.Count; i++)
                            {
                                Line line = lineGroup[i];
                                List<Line> tempCurvelines = new List<Line>();

                                // The location option decides where the band lies. The first case
                                // offsets the two edges by halfWidth in opposite directions, so
                                // the line runs down the middle. The other two cases keep the line
                                // as one edge and offset the other edge by the full width,
                                // 2*halfWidth, to the positive or the negative side.
                                switch (view.LocationLine.Text)
                                {
                                    case "中心线":
                                        offsetLine = line.CreateOffset(halfWidth, XYZ.BasisZ) as Line;
                                        offsetReGeomerty = line.CreateOffset(-halfWidth, XYZ.BasisZ) as Line;
                                        break;

                                    case "外部线":
                                        offsetLine = line.CreateOffset(halfWidth * 2, XYZ.BasisZ) as Line;
                                        offsetReGeomerty = line;
                                        break;

                                    case "内部线":
                                        offsetLine = line;
                                        offsetReGeomerty = line.CreateOffset(-halfWidth * 2, XYZ.BasisZ) as Line;
                                        break;
                                }
                                // Reversing the second edge lets the four lines chain head to
                                // tail: edge, connector from its end to the reversed edge's start,
                                // reversed edge, then a connector back to the first start. A
                                // centred line (0,0)-(4,0) with halfWidth 0.5 gives the rectangle
                                // with corners (0,0.5), (4,0.5), (4,-0.5) and (0,-0.5).
                                offsetReGeomerty = offsetReGeomerty.GetReversed();

                                tempCurvelines.Add(offsetLine);
                                tempCurvelines.Add(Line.CreateBound(offsetLine.GetEndPoint(1), offsetReGeomerty.GetEndPoint(0)));
                                tempCurvelines.Add(offsetReGeomerty);
                                tempCurvelines.Add(Line.CreateBound(offsetReGeomerty.GetEndPoint(1), offsetLine.GetEndPoint(0)));

                                // The first rectangle seeds the result, and each later one is
                                // merged into it by a Clipper union. The union can return several
                                // polygons when the bands do not join into a single outline.
                                if (i == 0) finalIntPoints.Add(GeomertyConvert2D.GetIntPoints(tempCurvelines.Cast<Curve>().ToList()));
                                else finalIntPoints = GeomertyConvert2D.PolygonClipperUtils(new List<List<IntPoint>>() { GeomertyConvert2D.GetIntPoints(tempCurvelines.Cast<Curve>().ToList()) }, finalIntPoints, ClipType.ctUnion);
                            }

                            // Every vertex of every merged polygon, converted back to Revit
                            // points, used to find spots where outlines meet at a single point.
                            List<XYZ> allPoint = GeomertyConvert2D.GetRevitPoints(finalIntPoints.SelectMany(s => s).ToList());

                            // A vertex that occurs more than once within 1E-06 marks a point where
                            // bands only touch, such as two bands meeting corner to corner.
                            if (allPoint.Any(a => allPoint.Count(c => a.IsAlmostEqualTo(c,1E-06)) > 1))
                            {
                                List<List<XYZ>> pointGroups = new List<List<XYZ>>();
                                IEnumerable<XYZ> points = allPoint.Where(w => allPoint.Count(c => w.IsAlmostEqualTo(c, 1E-06)) > 1);

                                foreach (XYZ point in points)
                                {
                                    // Such a vertex qualifies when exactly two other vertices lie
                                    // a full band width away, at equal distances, and are
                                    // distinct. The corner opposite the vertex is where two
                                    // unbounded lines meet, each through one of those vertices and
                                    // perpendicular to its direction from the vertex. With width
                                    // 1, vertex (0,0) and the neighbours (1,0) and (0,1) give the
                                    // corner (1,1).
                                    List<XYZ> pointOthers = allPoint.Where(w => Math.Abs(w.DistanceTo(point) - halfWidth * 2) < 1E-06 && w.DistanceTo(point) > 1E-06).ToList();
                                    if (pointOthers.Count == 2 && Math.Abs(pointOthers[0].DistanceTo(point) - pointOthers[1].DistanceTo(point)) < 1E-06 && !pointOthers[0].IsAlmostEqualTo(pointOthers[1], 1E-06))
                                    {
                                        XYZ direc1 = (point - pointOthers[0]).CrossProduct(XYZ.BasisZ).Normalize();
                                        XYZ direc2 = (point - pointOthers[1]).CrossProduct(XYZ.BasisZ).Normalize();
                                        Line otherLine1 = Line.CreateUnbound(pointOthers[0], direc1);
                                        Line otherLine2 = Line.CreateUnbound(pointOthers[1], direc2);
                                        XYZ newPoint = otherLine1.IntersectionPoint(otherLine2);
                                        // The quad of vertex, neighbour, corner and neighbour
                                        // fills the square notch between the touching bands and is
                                        // unioned into the result below.
                                        pointGroups.Add(new List<XYZ>() { point, pointOthers[0], newPoint, pointOthers[1] });
                                    }
                                }
                                finalIntPoints = GeomertyConvert2D.PolygonClipperUtils(pointGroups.Select(s => GeomertyConvert2D.GetIntPoints(s)).ToList(), finalIntPoints, ClipType.ctUnion);
                            }
                            foreach (List<IntPoint> intPoints in finalIntPoints)
                            {
                                // Each merged polygon is handled on its own: its vertices are
                                // adjusted for the location option and the result becomes one
                                // CurveLoop.
                                List<XYZ> currPoints = GeomertyConvert2D.GetRevitPoints(intPoints);
                                Polygon2d poly2d = GeomertyConvert2D.ToPoly2d(currPoints);
                                XYZ centerPoint = GeomertyConvert2D.ToXYZ(GeomertyConvert2D.GetCenter(poly2d));

                                List<XYZ> needOffPoints = new List<XYZ>();
                                // Working list of vertices: points used by a match are taken out
                                // of it so they cannot pair with a later vertex.
                                List<XYZ> copyPoints = new List<XYZ>(currPoints);
                                Dictionary<XYZ, XYZ> collinearPoints = new Dictionary<XYZ, XYZ>();
                                // For centred bands, a vertex is replaced when exactly two
                                // remaining vertices lie within halfWidth of it at equal
                                // distances. It is replaced by the perpendicular corner built from
                                // those two, as in the notch step; with halfWidth 0.5, vertex
                                // (0,0) and the neighbours (0.5,0) and (0,0.5) give (0.5,0.5).
                                if (view.LocationLine.Text == "中心线")
                                {
                                    foreach (XYZ point in currPoints)
                                    {
                                        needOffPoints = copyPoints.Where(w => w.DistanceTo(point) <= halfWidth + 1E-06 && w.DistanceTo(point) > 1E-06).ToList();
                                        if (needOffPoints.Count == 2 && Math.Abs(needOffPoints[0].DistanceTo(point) - needOffPoints[1].DistanceTo(point)) < 1E-06)
                                        {
                                            XYZ direc1 = (point - needOffPoints[0]).CrossProduct(XYZ.BasisZ).Normalize();
                                            XYZ direc2 = (point - needOffPoints[1]).CrossProduct(XYZ.BasisZ).Normalize();
                                            Line otherLine1 = Line.CreateUnbound(needOffPoints[0], direc1);
                                            Line otherLine2 = Line.CreateUnbound(needOffPoints[1], direc2);
                                            XYZ newPoint = otherLine1.IntersectionPoint(otherLine2);
                                            collinearPoints.Add(point, newPoint);
                                            copyPoints.Remove(point);
                                            copyPoints.Remove(needOffPoints[0]);
                                            copyPoints.Remove(needOffPoints[1]);
                                        }
                                        needOffPoints.Clear();
                                    }

                                    // Replacements are applied only after the scan, because
                                    // changing currPoints inside its own foreach would throw.
                                    // IndexOf puts each new point at the old point's position, so
                                    // the vertex order of the outline is kept.
                                    foreach (var collinearPoint in collinearPoints)
                                    {
                                        int index = currPoints.IndexOf(collinearPoint.Key);
                                        currPoints.Remove(collinearPoint.Key);
                                        currPoints.Insert(index, collinearPoint.Value);
                                    }
                                }
                                else
                                {
                                    // For one-sided bands, neighbours are matched at the full
                                    // width 2*halfWidth. If their perpendicular corner is null or
                                    // is already a vertex of the merged outline, both neighbours
                                    // are removed from the outline.
                                    foreach (XYZ point in currPoints)
                                    {
                                        needOffPoints = copyPoints.Where(w => Math.Abs(w.DistanceTo(point) - halfWidth * 2) < 1E-06 && w.DistanceTo(point) > 1E-06).ToList();
                                        if (needOffPoints.Count == 2 && Math.Abs(needOffPoints[0].DistanceTo(point) - needOffPoints[1].DistanceTo(point)) < 1E-06 && !needOffPoints[0].IsAlmostEqualTo(needOffPoints[1], 1E-06))
                                        {
                                            XYZ direc1 = (point - needOffPoints[0]).CrossProduct(XYZ.BasisZ).Normalize();
                                            XYZ direc2 = (point - needOffPoints[1]).CrossProduct(XYZ.BasisZ).Normalize();
                                            Line otherLine1 = Line.CreateUnbound(needOffPoints[0], direc1);
                                            Line otherLine2 = Line.CreateUnbound(needOffPoints[1], direc2);
                                            XYZ newPtn = otherLine1.IntersectionPoint(otherLine2);

                                            if (newPtn !=null && allPoint.Any(a => a.IsAlmostEqualTo(newPtn, 1E-06))) newPtn = null;

                                            if (newPtn == null)
                                            {
                                                copyPoints.Remove(needOffPoints[0]);
                                                copyPoints.Remove(needOffPoints[1]);
                                            }
                                        }
                                        needOffPoints.Clear();
                                    }
                                    // currPoints becomes the filtered copy, so the removed
                                    // neighbours are absent from the loop built below.
                                    currPoints = copyPoints;
                                }

                                // The ordered points become edge curves, and each edge is rebuilt
                                // with currLevelZ added to its end points. CurveLoop.Append needs
                                // each edge to start where the previous one ended, so the vertex
                                // order set above matters here.
                                List<Curve> currCurves = GeomertyConvert2D.GetPolgonCurves(currPoints);
                                CurveLoop curveLoop = new CurveLoop();
                                foreach (Curve curve in currCurves)
                                {
                                    Line line = Line.CreateBound(curve.GetEndPoint(0) + new XYZ(0, 0, currLevelZ), curve.GetEndPoint(1) + new XYZ(0, 0, currLevelZ));
                                    curveLoop.Append(line);
                                }
                                curveLoops.Add(curveLoop);
                            }
                            // All loops of the group go into one region. On failure the group's
                            // transaction is rolled back, the remaining groups are skipped and the
                            // round returns to the dialog.
                            try
                            {
                                FilledRegion.Create(doc, filledRegionTypeId, uidoc.ActiveView.Id, curveLoops);

                            } catch 
                            {
                                Dialog warning = new Dialog("无法生成填充","提示");
                                warning.ShowDialog();
                                SysTransaction.RollBack();
                                isWinCanInvisible = true;
                                break;
                            }
                            // Commits this group's region before the next group opens its own
                            // transaction.
                            SysTransaction.TransEnd();
                        }
                        if (isWinCanInvisible) continue;
                    }
                    else
                    {
                        // Sketch mode: SysPolyLine2 collects the lines drawn in the view. All
                        // drawn lines form one group, without the intersection grouping used for
                        // picks, and a sketch that is empty or not finished returns to the dialog.
                        SysPolyLine2 sysPolyLine = new SysPolyLine2(cmdRvt.M_CmdData);
                        revitWindow.SetFocus();
                        sysPolyLine.OnDraw();
                        List<Line> lines = sysPolyLine.ReturnAllLines();

                        if (lines == null || lines.Count == 0 || !sysPolyLine.isFinish) continue;

                        // The same band, union, notch and vertex steps as in the pick branch,
                        // applied to the single group of drawn lines.
                        Line offsetLine = null;
                        Line offsetReGeomerty = null;
                        List<CurveLoop> curveLoops = new List<CurveLoop>();
                        ElementId filledRegionTypeId = filledRegionTypes.FirstOrDefault(f => f.Name == view.FillStyle.Text).Id;
                        // Height of the first drawn line, added back to every edge of the outline.
                        var currLevelZ = lines[0].Origin.Z;
                        List<List<IntPoint>> finalIntPoints = new List<List<IntPoint>>();
                        SysTransaction.TransStart(doc, "线生区域");
                        for (int i = 0; i < lines.Count; i++)
                        {
                            Line line = lines[i];
                            List<Line> tempCurvelines = new List<Line>();

                            switch (view.LocationLine.Text)
                            {
                                case "中心线":
                                    offsetLine = line.CreateOffset(halfWidth, XYZ.BasisZ) as Line;
                                    offsetReGeomerty = line.CreateOffset(-halfWidth, XYZ.BasisZ) as Line;
                                    break;

                                case "外部线":
                                    offsetLine = line.CreateOffset(halfWidth * 2, XYZ.BasisZ) as Line;
                                    offsetReGeomerty = line;
                                    break;

                                case "内部线":
                                    offsetLine = line;
                                    offsetReGeomerty = line.CreateOffset(-halfWidth * 2, XYZ.BasisZ) as Line;
                                    break;
                            }
                            offsetReGeomerty = offsetReGeomerty.GetReversed();

                            tempCurvelines.Add(offsetLine);
                            tempCurvelines.Add(Line.CreateBound(offsetLine.GetEndPoint(1), offsetReGeomerty.GetEndPoint(0)));
                            tempCurvelines.Add(offsetReGeomerty);
                            tempCurvelines.Add(Line.CreateBound(offsetReGeomerty.GetEndPoint(1), offsetLine.GetEndPoint(0)));

                            if (i == 0) finalIntPoints.Add(GeomertyConvert2D.GetIntPoints(tempCurvelines.Cast<Curve>().ToList()));
                            else finalIntPoints = GeomertyConvert2D.PolygonClipperUtils(new List<List<IntPoint>>() { GeomertyConvert2D.GetIntPoints(tempCurvelines.Cast<Curve>().ToList()) }, finalIntPoints, ClipType.ctUnion);

                        }


                        // Vertices of all merged polygons, searched below for points shared by
                        // touching bands.
                        List<XYZ> allPoint = GeomertyConvert2D.GetRevitPoints(finalIntPoints.SelectMany(s => s).ToList());

                        if (allPoint.Any(a => allPoint.Count(c => a.IsAlmostEqualTo(c, 1E-06)) > 1))
                        {
                            List<List<XYZ>> pointGroups = new List<List<XYZ>>();
                            IEnumerable<XYZ> points = allPoint.Where(w => allPoint.Count(c => w.IsAlmostEqualTo(c, 1E-06)) > 1);


                            foreach (XYZ point in points)
                            {
                                List<XYZ> pointOthers = allPoint.Where(w => Math.Abs(w.DistanceTo(point) - halfWidth * 2) < 1E-06 && w.DistanceTo(point) > 1E-06).ToList();
                                if (pointOthers.Count == 2 && Math.Abs(pointOthers[0].DistanceTo(point) - pointOthers[1].DistanceTo(point)) < 1E-06 && !pointOthers[0].IsAlmostEqualTo(pointOthers[1], 1E-06))
                                {
                                    XYZ direc1 = (point - pointOthers[0]).CrossProduct(XYZ.BasisZ).Normalize();
                                    XYZ direc2 = (point - pointOthers[1]).CrossProduct(XYZ.BasisZ).Normalize();
                                    Line otherLine1 = Line.CreateUnbound(pointOthers[0], direc1);
                                    Line otherLine2 = Line.CreateUnbound(pointOthers[1], direc2);
                                    XYZ newPoint = otherLine1.IntersectionPoint(otherLine2);
                                    pointGroups.Add(new List<XYZ>() { point, pointOthers[0], newPoint, pointOthers[1] });
                                }
                            }
                            finalIntPoints = GeomertyConvert2D.PolygonClipperUtils(pointGroups.Select(s => GeomertyConvert2D.GetIntPoints(s)).ToList(), finalIntPoints, ClipType.ctUnion);
                        }
                        // Each merged polygon becomes one CurveLoop of the single region created
                        // below.
                        foreach (List<IntPoint> intPoints in finalIntPoints)
                        {
                            List<XYZ> currPoints = GeomertyConvert2D.GetRevitPoints(intPoints);
                            Polygon2d poly2d = GeomertyConvert2D.ToPoly2d(currPoints);
                            XYZ centerPoint = GeomertyConvert2D.ToXYZ(GeomertyConvert2D.GetCenter(poly2d));

                            List<XYZ> needOffPoints = new List<XYZ>();
                            List<XYZ> copyPoints = new List<XYZ>(currPoints);
                            Dictionary<XYZ, XYZ> collinearPoints = new Dictionary<XYZ, XYZ>();
                            // Centred bands: each vertex that matches is swapped for its
                            // perpendicular corner, as in the pick branch.
                            if (view.LocationLine.Text == "中心线")
                            {
                                foreach (XYZ point in currPoints)
                                {
                                    needOffPoints = copyPoints.Where(w => w.DistanceTo(point) <= halfWidth + 1E-06 && w.DistanceTo(point) > 1E-06).ToList();
                                    if (needOffPoints.Count == 2 && Math.Abs(needOffPoints[0].DistanceTo(point) - needOffPoints[1].DistanceTo(point)) < 1E-06)
                                    {
                                        XYZ direc1 = (point - needOffPoints[0]).CrossProduct(XYZ.BasisZ).Normalize();
                                        XYZ direc2 = (point - needOffPoints[1]).CrossProduct(XYZ.BasisZ).Normalize();
                                        Line otherLine1 = Line.CreateUnbound(needOffPoints[0], direc1);
                                        Line otherLine2 = Line.CreateUnbound(needOffPoints[1], direc2);
                                        XYZ newPoint = otherLine1.IntersectionPoint(otherLine2);
                                        collinearPoints.Add(point, newPoint);
                                        copyPoints.Remove(point);
                                        copyPoints.Remove(needOffPoints[0]);
                                        copyPoints.Remove(needOffPoints[1]);
                                    }
                                    needOffPoints.Clear();
                                }

                                foreach (var collinearPoint in collinearPoints)
                                {
                                    int index = currPoints.IndexOf(collinearPoint.Key);
                                    currPoints.Remove(collinearPoint.Key);
                                    currPoints.Insert(index, collinearPoint.Value);
                                }
                            }
                            else
                            {
                                // One-sided bands: neighbours at the full width are removed when
                                // their corner is null or already on the outline.
                                foreach (XYZ point in currPoints)
                                {
                                    needOffPoints = copyPoints.Where(w => Math.Abs(w.DistanceTo(point) - halfWidth * 2) < 1E-06 && w.DistanceTo(point) > 1E-06).ToList();
                                    if (needOffPoints.Count == 2 && Math.Abs(needOffPoints[0].DistanceTo(point) - needOffPoints[1].DistanceTo(point)) < 1E-06 && !needOffPoints[0].IsAlmostEqualTo(needOffPoints[1], 1E-06))
                                    {
                                        XYZ direc1 = (point - needOffPoints[0]).CrossProduct(XYZ.BasisZ).Normalize();
                                        XYZ direc2 = (point - needOffPoints[1]).CrossProduct(XYZ.BasisZ).Normalize();
                                        Line otherLine1 = Line.CreateUnbound(needOffPoints[0], direc1);
                                        Line otherLine2 = Line.CreateUnbound(needOffPoints[1], direc2);
                                        XYZ newPtn = otherLine1.IntersectionPoint(otherLine2);

                                        if (newPtn != null && allPoint.Any(a => a.IsAlmostEqualTo(newPtn, 1E-06))) newPtn = null;

                                        if (newPtn == null)
                                        {
                                            copyPoints.Remove(needOffPoints[0]);
                                            copyPoints.Remove(needOffPoints[1]);
                                        }
                                    }
                                    needOffPoints.Clear();
                                }
                                currPoints = copyPoints;
                            }

                            // Each edge is lifted by currLevelZ and appended in order to form a
                            // contiguous loop.
                            List<Curve> currCurves = GeomertyConvert2D.GetPolgonCurves(currPoints);
                            CurveLoop curveLoop = new CurveLoop();
                            foreach (Curve curve in currCurves)
                            {
                                Line line = Line.CreateBound(curve.GetEndPoint(0) + new XYZ(0, 0, currLevelZ), curve.GetEndPoint(1) + new XYZ(0, 0, currLevelZ));
                                curveLoop.Append(line);
                            }
                            curveLoops.Add(curveLoop);
                        }
                        // On failure the transaction is rolled back and the loop returns to the
                        // dialog without the success notice.
                        try
                        {
                            FilledRegion.Create(doc, filledRegionTypeId, uidoc.ActiveView.Id, curveLoops);
                        } catch 
                        {
                            Dialog warning = new Dialog("无法生成填充", "提示");
                            warning.ShowDialog();
                            SysTransaction.RollBack();
                            continue;
                        }
                        SysTransaction.TransEnd();
                    }
                    // Reached once every group of the round has been created; the loop then shows
                    // the settings dialog again.
                    Dialog dialog = new Dialog("生成成功。", "提示");
                    dialog.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any other exception rolls back the open transaction, shows its message and ends
                // the command.
                SysTransaction.RollBack();
                new Dialog(ex.Message, "提示").ShowDialog();
            }
        }

        /// <summary>
        /// Returns the roots together with every line in lines that is connected to them through a
        /// chain of intersections. Lines that meet any root are passed to lines.RemoveRange and
        /// become the roots of the next call, and the recursion ends when a call finds no new
        /// match. For roots {A} and lines {B,C,D}, where A meets B and B meets C, the result is
        /// {A,B,C}.
        /// </summary>
        private List<Line> GetIntersectionLines(List<Line> roots, List<Line> lines)
        {
            List<Line> finallLine = new List<Line>();
            // Null or empty roots give an empty list.
            if (roots == null || roots.Count == 0) return finallLine;
            finallLine.AddRange(roots);

            // With no candidates left, the roots alone are the result.
            if (lines == null || lines.Count == 0) return finallLine;
            // A candidate joins when IntersectionPoint with any current root is not null.
            List<Line> temp = lines.Where(w => roots.Any(a => w.IntersectionPoint(a) != null)).ToList();
            lines.RemoveRange(temp);

            // Union keeps the roots first and drops entries that compare equal, so a line is
            // listed once.
            return finallLine.Union(GetIntersectionLines(temp, lines)).ToList();

        }

    }
}
