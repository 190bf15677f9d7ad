/*
 * Places Revit rebar annotation families, parameter values and tags on slabs and holes in a plan
 * view, driven by a modal WPF dialog. MyExcute checks the view and the required families, then
 * loops. Each time the dialog closes without a true result, it runs the placement routine for the
 * list item chosen in the shared view model and shows the dialog again, merging each round into
 * one transaction group. Each placement routine reads its values from the first checked grid row
 * and repeats a pick or draw until an exception ends it, wrapping every edit in
 * SysTransaction.TransStart and TransEnd. Shared helpers turn an instance from an unsigned plan
 * angle, find the slab-top offset by intersecting a search solid with floors, and create straight
 * or diagonal hole stiffeners.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BGYCommon;
using Gma.System.MouseKeyHook;
using RevitHook;
using SelectionFilterHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using Views;

namespace ArrangeRebar
{
    /// <summary>
    /// 布置板筋
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ArrangeRebarCmd : BGYIExternalCommand
    {
        /// <summary>
        /// Filled from cmdRvt at the start of MyExcute; each line-drawing routine builds its
        /// SysSpringLine2 from this value.
        /// </summary>
        private ExternalCommandData commandData;
        private UIApplication app;
        private UIDocument uidoc;
        private Document doc;
        /// <summary>
        /// Every drawing routine calls SetFocus on this window immediately before the user starts
        /// picking points.
        /// </summary>
        private RevitNativeWindow revitWindow = RevitNativeWindow.RevitWindow;
        /// <summary>
        /// State shared between the dialog and the routines: the checked grid rows, the selected
        /// list item, the isFirstButton flag and the helper curves drawLine1 and drawLine2 that
        /// HZGJ, HZPJFW and KBZZJ pass to each other.
        /// </summary>
        private ViewModels.ViewModel_ArrangeRebar viewmodel;

        public override void MyExcute()
        {
            // These fields must be set before any routine runs, because every routine reads doc,
            // uidoc, app or commandData from them rather than from cmdRvt.
            commandData = cmdRvt.M_CmdData;
            app = cmdRvt.UiApp;
            uidoc = cmdRvt.UiDoc;
            doc = cmdRvt.Doc;

            // One group covers each dialog round. It is started at the top of every loop pass and
            // assimilated at the end, so all transactions of one round merge into a single undo
            // entry.
            using (TransactionGroup tg = new TransactionGroup(doc, "布置板筋"))
            {
                try
                {
                    //获取视图
                    View view = cmdRvt.View;
                    // The view from cmdRvt is made active first, so every later use of ActiveView
                    // (tags, GenLevel, SketchPlane, bounding boxes) refers to this same view.
                    uidoc.ActiveView = view;
                    // Only a ViewPlan passes; placement reads ActiveView.GenLevel and
                    // ActiveView.SketchPlane, and all rotations are computed in plan.
                    if (view as ViewPlan == null)
                    {
                        new Dialog("请切换至平面视图操作。", "提示").ShowDialog();
                        return;
                    }

                    //载入族
                    string msg = "当前项目中未识别到以下名称的族，请载入：";
                    // The query is deferred, so each Contains below enumerates the family
                    // collector again; it yields the names of all Family elements in the project.
                    var names = from Element s in new FilteredElementCollector(doc).OfClass(typeof(Family)) select s.Name;
                    // Each missing family appends a new line ending in the enumeration comma "、".
                    // The base message never contains that character, so finding it later means at
                    // least one family is missing.
                    if (!names.Contains("BY_S_钢筋_中间支座筋"))
                        msg += "\nBY_S_钢筋_中间支座筋、";
                    if (!names.Contains("BY_S_钢筋_端支座筋"))
                        msg += "\nBY_S_钢筋_端支座筋、";
                    if (!names.Contains("BY_S_钢筋_跨板支座筋"))
                        msg += "\nBY_S_钢筋_跨板支座筋、";
                    if (!names.Contains("BY_S_钢筋_延伸筋"))
                        msg += "\nBY_S_钢筋_延伸筋、";
                    if (!names.Contains("BY_S_钢筋_放射筋"))
                        msg += "\nBY_S_钢筋_放射筋、";
                    if (!names.Contains("BY_S_钢筋_直段加强筋"))
                        msg += "\nBY_S_钢筋_直段加强筋、";
                    if (!names.Contains("BY_S_钢筋_斜向加强筋"))
                        msg += "\nBY_S_钢筋_斜向加强筋、";
                    if (!names.Contains("BY_S_钢筋_环形加强筋"))
                        msg += "\nBY_S_钢筋_环形加强筋、";
                    if (!names.Contains("BY_S_钢筋_墙底加强筋"))
                        msg += "\nBY_S_钢筋_墙底加强筋、";
                    if (!names.Contains("BY_S_钢筋_中间支座筋_弧形支座"))
                        msg += "\nBY_S_钢筋_中间支座筋_弧形支座、";
                    if (!names.Contains("BY_S_钢筋_端支座筋_弧形支座"))
                        msg += "\nBY_S_钢筋_端支座筋_弧形支座、";
                    if (!names.Contains("洞口钢筋标记"))
                        msg += "\n洞口钢筋标记、";
                    if (!names.Contains("板筋标记"))
                        msg += "\n板筋标记、";

                    // Example: if only the two tag families are missing, msg ends with
                    // "\n洞口钢筋标记、\n板筋标记、". The last character is removed and "。" appended, so the
                    // list closes with a full stop, and the command ends before any dialog opens.
                    if (msg.Contains("、"))
                    {
                        msg = msg.Remove(msg.Length - 1);
                        new Dialog(msg + "。", "提示").ShowDialog();
                        return;
                    }

                    // The view model receives the view and is initialised with the application
                    // before it becomes the DataContext, so the bindings start from an initialised
                    // model.
                    Views.View_ArrangeRebar view_ArrangeRebar = new Views.View_ArrangeRebar();
                    viewmodel = new ViewModels.ViewModel_ArrangeRebar(view_ArrangeRebar);
                    viewmodel.Init(app);
                    view_ArrangeRebar.DataContext = viewmodel;
                    
                    // The loop ends only when the dialog returns true or an exception reaches the
                    // catch below.
                    while (true)
                    {
                        // Starting the group again on every pass works because the previous pass
                        // assimilated it, leaving it free to start.
                        tg.Start();

                        // A true result assimilates the open group and leaves the command. A false
                        // or null result falls through and runs the routine for the selected list
                        // item.
                        bool? result = view_ArrangeRebar.ShowDialog();
                        if (result == true)
                        {
                            if (tg != null && tg.GetStatus() == TransactionStatus.Started)
                            {
                                tg.Assimilate();
                            }
                            return;
                        }

                        // A null or unmatched selection matches no case, so nothing is placed; the
                        // group is assimilated and the dialog shown again.
                        switch (viewmodel.ListBoxSelectedItem)
                        {
                            case "贯通筋":
                                GTJ();
                                break;
                            case "温度或抗裂筋":
                                WDHKLEJ();
                                break;
                            case "中间支座筋":
                                ZJZZJ();
                                break;
                            case "端支座筋":
                                DZZJ();
                                break;
                            case "跨板支座筋":
                                // isFirstButton selects the first step. On the first run the rebar
                                // helper line is drawn with HZGJ; on later runs the range helper
                                // is drawn with HZPJFW. KBZZJ runs in both cases and draws
                                // whichever helper is still missing.
                                if (viewmodel.isFirstButton)
                                {
                                    HZGJ();

                                    viewmodel.isFirstButton = false;
                                }
                                else
                                    HZPJFW();

                                KBZZJ();
                                break;
                            case "延伸筋":
                                YSJ();
                                break;
                            case "放射筋":
                                FSJ();
                                break;
                            case "矩形洞口补强筋":
                                // On the first run, existing rectangular hole instances are
                                // picked, filled and tagged. After the flag is cleared, later runs
                                // draw rectangles and place stiffener families instead.
                                if (viewmodel.isFirstButton)
                                {
                                    PickHole1();

                                    viewmodel.isFirstButton = false;
                                }
                                else
                                    JXDKBQJ();
                                break;
                            case "圆形洞口补强筋":
                                // Circular holes follow the same two steps: pick and tag hole
                                // instances first, then draw circles and place ring and straight
                                // stiffeners on later runs.
                                if (viewmodel.isFirstButton)
                                {
                                    PickHole2();

                                    viewmodel.isFirstButton = false;
                                }
                                else
                                    YXDKBQJ();
                                break;
                            case "墙底加强筋":
                                QDJQJ();
                                break;
                            case "中间支座筋-弧形支座":
                                ZJZZJ_HXZZ();
                                break;
                            case "端支座筋-弧形支座":
                                DZZJ_HXZZ();
                                break;
                        }
                        // The routines leave their loops through an exception they catch
                        // themselves, so control returns here normally; the round's transactions
                        // are then merged into the group.
                        if (tg != null && tg.GetStatus() == TransactionStatus.Started)
                        {
                            tg.Assimilate();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception that escapes a routine rolls back the pending SysTransaction
                    // and then the group, if it is still started, undoing that round before the
                    // message is shown.
                    SysTransaction.RollBack();
                    if (tg != null && tg.GetStatus() == TransactionStatus.Started)
                    {
                        tg.RollBack();
                    }
                    new Dialog(ex.Message, "提示").ShowDialog();
                    return;
                }
            }
        }

        /// <summary>
        /// 温度或抗裂筋
        /// </summary>
        private void WDHKLEJ()
        {
            // Writes the two direction text parameters from the first checked row to each picked
            // floor, then places a slab rebar tag on it.
            Selection selection = uidoc.Selection;
            List<Reference> references = null;
            try
            {
                // PickObjects throws when the user cancels. The empty catch leaves references
                // null, so the method returns without changes.
                references = selection.PickObjects(ObjectType.Element,
                    SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, f => f is Floor, null)).ToList();
            }
            catch (Exception)
            {
            }
            if (references == null || references.Count == 0)
                return;
            // First checked row of the grid; every value written below comes from it.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);
            var floors = (from Reference s in references select doc.GetElement(s)).ToList();
            foreach (var floor in floors)
            {
                // Both parameter lookups are null-checked, so a floor that lacks one of them still
                // receives the other and its tag.
                Parameter para1 = floor.GetParameter2("X向板面温度筋或抗裂筋");
                Parameter para2 = floor.GetParameter2("Y向板面温度筋或抗裂筋");

                // The parameter writes and the tag creation run in two separate transactions for
                // each floor.
                SysTransaction.TransStart(doc, "布置板筋");
                if (para1 != null)
                    para1.Set(string.IsNullOrEmpty(item.XDirectionBoardSurface) ? "" : item.XDirectionBoardSurface);
                if (para2 != null)
                    para2.Set(string.IsNullOrEmpty(item.YDirectionBoardSurface) ? "" : item.YDirectionBoardSurface);
                SysTransaction.TransEnd();

                // A missing tag family, or one with no types, skips only this floor's tag; its
                // parameters are already written.
                var family = doc.GetFirstElement<Family>("板筋标记");
                var tags = family?.GetFamilySymbolIds()?.Select(s => doc.GetElement(s))?.ToList();
                if (tags == null || tags.Count == 0)
                    continue;

                // Prefers the type named "板筋标记" and falls back to the family's first type.
                var tag = tags.FirstOrDefault(f => f.Name == "板筋标记");

                if (tag == null)
                {
                    tag = tags.FirstOrDefault();
                }

                // The tag point is the centre of the floor's bounding box in the active view,
                // raised to the box top. Example: a box from (0,0,-0.5) to (10,6,0) gives (5,3,0).
                var bbox = floor.get_BoundingBox(uidoc.ActiveView);
                XYZ pt = (bbox.Max + bbox.Min) / 2;
                pt = new XYZ(pt.X, pt.Y, bbox.Max.Z);

                SysTransaction.TransStart(doc, "布置板筋");
                // Creates a horizontal tag without a leader in the active view, referencing the
                // whole floor element.
                IndependentTag.Create(doc, tag.Id, uidoc.ActiveView.Id, new Reference(floor), false, TagOrientation.Horizontal, pt);
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 贯通筋
        /// </summary>
        private void GTJ()
        {
            // Follows the same pick, write and tag flow as WDHKLEJ, but with the four upper and
            // lower through-bar parameters.
            Selection selection = uidoc.Selection;
            List<Reference> references = null;
            try
            {
                references = selection.PickObjects(ObjectType.Element,
                    SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, f => f is Floor, null)).ToList();
            }
            catch (Exception)
            {
            }
            if (references == null || references.Count == 0)
                return;
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);
            var floors = (from Reference s in references select doc.GetElement(s)).ToList();
            foreach (var floor in floors)
            {
                Parameter para1 = floor.GetParameter2("X向上部贯通筋");
                Parameter para2 = floor.GetParameter2("Y向上部贯通筋");
                Parameter para3 = floor.GetParameter2("X向下部贯通筋");
                Parameter para4 = floor.GetParameter2("Y向下部贯通筋");

                SysTransaction.TransStart(doc, "布置板筋");
                if (para1 != null)
                    para1.Set(string.IsNullOrEmpty(item.XUpThroughRebar) ? "" : item.XUpThroughRebar);
                if (para2 != null)
                    para2.Set(string.IsNullOrEmpty(item.YUpThroughRebar) ? "" : item.YUpThroughRebar);
                // Lower-bar values are passed as they are, without the substitution of "" for
                // empty values used for the upper bars.
                if (para3 != null)
                    para3.Set(item.XDownThroughRebar);
                if (para4 != null)
                    para4.Set(item.YDownThroughRebar);
                SysTransaction.TransEnd();

                // The tag type is chosen as in WDHKLEJ: the type named "板筋标记", or else the
                // family's first type.
                var family = doc.GetFirstElement<Family>("板筋标记");
                var tags = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
                var tag = tags.FirstOrDefault(f => f.Name == "板筋标记");

                if (tag == null)
                {
                    tag = tags.FirstOrDefault();
                }

                var bbox = floor.get_BoundingBox(uidoc.ActiveView);
                XYZ pt = (bbox.Max + bbox.Min) / 2;
                pt = new XYZ(pt.X, pt.Y, bbox.Max.Z);

                SysTransaction.TransStart(doc, "布置板筋");
                IndependentTag.Create(doc, tag.Id, uidoc.ActiveView.Id, new Reference(floor), false, TagOrientation.Horizontal, pt);
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 中间支座筋
        /// </summary>
        private void ZJZZJ()
        {
            // Places one BY_S_钢筋_中间支座筋 instance for each drawn line, with the drawn length as its
            // range, until drawing or placement throws.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            // The type selection shared by every placement routine: the type with the expected
            // name, or else the family's first type. An inactive type is activated in its own
            // transaction before any instance is created.
            var family = doc.GetFirstElement<Family>("BY_S_钢筋_中间支座筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "中间支座筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            // Each pass draws one line and places one instance. An exception from drawing or
            // placement makes the catch end the pass's transaction and return, which is how the
            // loop ends.
            while (true)
            {
                SysTransaction.TransStart(doc, "绘制配筋范围");
                try
                {
                    //获取配筋范围
                    SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    // Waits for the user to pick the start and end; ReturnSpringLine then returns
                    // the drawn segment.
                    sysSpringLine.OnDraw();
                    Line springLine = sysSpringLine.ReturnSpringLine();
                    // With normalized parameter 0.5, ComputeDerivatives returns the segment
                    // midpoint, which becomes the insertion point.
                    XYZ pt = springLine.ComputeDerivatives(0.5, true).Origin;
                    // Length in internal feet, later written to 布筋范围 with Set.
                    double length = springLine.Length;

                    //创建族实例
                    FamilyInstance instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    // AngleTo gives an unsigned angle from 0 to π, so the rotation axis is flipped
                    // to choose the turning sense; Revit turns counterclockwise about an upward
                    // axis. Example: toward +X gives π/2 about +Z, turning -Y onto +X. Toward -X
                    // gives π/2 about -Z, turning -Y onto -X. Either way the instance's -Y ends up
                    // along the drawn line.
                    if (springLine.Direction.X >= 0)
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                            VectorToRadian(-XYZ.BasisY, springLine.Direction));
                    }
                    else
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                            VectorToRadian(-XYZ.BasisY, springLine.Direction));
                    }

                    //设置标高
                    SetFamilyInstaceLevel(instance);

                    // The level offset is already set. Left and right lengths go through
                    // SetValueString, so they are parsed in the project's display units; the range
                    // is set directly in feet.
                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("左挑长度");
                    Parameter para3 = instance.GetParameter2("右挑长度");
                    Parameter para4 = instance.GetParameter2("布筋范围");

                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    if (para2 != null)
                        para2.SetValueString(item.LeftLength);
                    if (para3 != null)
                        para3.SetValueString(item.RightLength);
                    if (para4 != null)
                        para4.Set(length);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 端支座筋
        /// </summary>
        private void DZZJ()
        {
            // Works like ZJZZJ, plus a mirror step that puts the bar on the side chosen by
            // ExtendDirection.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_端支座筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "端支座筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "绘制配筋范围");

                try
                {
                    //绘制配筋范围
                    SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    sysSpringLine.OnDraw();
                    Line springLine = sysSpringLine.ReturnSpringLine();
                    XYZ pt = springLine.ComputeDerivatives(0.5, true).Origin;
                    double length = springLine.Length;

                    //创建族实例
                    var instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    if (springLine.Direction.X >= 0)
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                            VectorToRadian(-XYZ.BasisY, springLine.Direction));
                    }
                    else
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                            VectorToRadian(-XYZ.BasisY, springLine.Direction));
                    }

                    // same is true when the rotation after turning is between 0 and 3π/4, or from
                    // 7π/4 up to 2π. Example: a line drawn toward +X is turned π/2 ≈ 1.571, which
                    // is at most 3π/4 ≈ 2.356, so same is true.
                    double angle = (instance.Location as LocationPoint).Rotation;
                    bool same = (angle >= 0 && angle <= Math.PI * 3 / 4) ||
                        (angle >= (Math.PI * 2 - Math.PI / 4)) && angle < Math.PI * 2;
                    // The instance is mirrored when same meets "左(下)" or when not same meets
                    // "右(上)"; in the other two cases it stays as placed.
                    if ((same && item.ExtendDirection == "左(下)") || (!same && item.ExtendDirection == "右(上)"))
                    {
                        // MirrorElement creates a mirrored copy across the vertical plane through
                        // the drawn line, and the original is then deleted.
                        ElementTransformUtils.MirrorElement(doc, instance.Id,
                            Plane.CreateByThreePoints(springLine.GetEndPoint(0), springLine.GetEndPoint(1), springLine.GetEndPoint(0) + XYZ.BasisZ));
                        doc.Delete(instance.Id);
                        // The copy is taken as the last FamilyInstance the collector returns; the
                        // parameters and level below are written to that element.
                        instance = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).LastOrDefault() as FamilyInstance;
                    }

                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("支座筋长度");
                    Parameter para3 = instance.GetParameter2("布筋范围");

                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    // ExtendedLength is parsed in display units by SetValueString; the range is
                    // set in feet.
                    if (para2 != null)
                        para2.SetValueString(item.ExtendedLength);
                    if (para3 != null)
                        para3.Set(length);

                    //设置标高
                    SetFamilyInstaceLevel(instance);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 绘制跨板支座筋钢筋
        /// </summary>
        private void HZGJ()
        {
            //绘制辅助线
            try
            {
                // Draws the rebar helper line used by KBZZJ and keeps it as a model curve in
                // drawLine1, on the active view's sketch plane.
                SysTransaction.TransStart(doc, "绘制钢筋");
                SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                sysSpringLine.TextString1 = "绘制钢筋：请选择起点位置";
                sysSpringLine.TextString2 = "绘制钢筋：请选择终点位置";
                //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                revitWindow.SetFocus();
                sysSpringLine.OnDraw();
                // The helper stays in the model as a model curve, so KBZZJ can later read its
                // geometry back.
                viewmodel.drawLine1 = doc.Create.NewModelCurve(sysSpringLine.ReturnSpringLine(), uidoc.ActiveView.SketchPlane);
                SysTransaction.TransEnd();
            }
            catch (Exception)
            {
                // On any failure both helper curves are deleted and cleared, so a failed draw
                // leaves neither helper behind and KBZZJ then has nothing to place.
                if (viewmodel.drawLine1 != null)
                {
                    doc.Delete(viewmodel.drawLine1.Id);
                    viewmodel.drawLine1 = null;
                }
                if (viewmodel.drawLine2 != null)
                {
                    doc.Delete(viewmodel.drawLine2.Id);
                    viewmodel.drawLine2 = null;
                }

                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 绘制跨板支撑配筋范围
        /// </summary>
        private void HZPJFW()
        {
            //绘制辅助线
            try
            {
                // Draws the range helper for KBZZJ and stores it in drawLine2; a failure clears
                // both helpers, as in HZGJ.
                SysTransaction.TransStart(doc, "绘制配筋范围");
                SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                sysSpringLine.TextString1 = "绘制配筋范围：请选择起点位置";
                sysSpringLine.TextString2 = "绘制配筋范围：请选择终点位置";
                //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                revitWindow.SetFocus();
                sysSpringLine.OnDraw();
                viewmodel.drawLine2 = doc.Create.NewModelCurve(sysSpringLine.ReturnSpringLine(), uidoc.ActiveView.SketchPlane);
                SysTransaction.TransEnd();
            }
            catch (Exception)
            {
                if (viewmodel.drawLine1 != null)
                {
                    doc.Delete(viewmodel.drawLine1.Id);
                    viewmodel.drawLine1 = null;
                }
                if (viewmodel.drawLine2 != null)
                {
                    doc.Delete(viewmodel.drawLine2.Id);
                    viewmodel.drawLine2 = null;
                }

                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 跨板支座筋
        /// </summary>
        private void KBZZJ()
        {
            // Places one BY_S_钢筋_跨板支座筋 instance for each pair of helper lines: drawLine1 gives the
            // bar and drawLine2 gives the range line that crosses it.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_跨板支座筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "跨板支座筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            // hzgjFirst records that the rebar line was drawn first in this call and sets the
            // redraw order for later passes. firstCheck makes the first pass reuse the helpers
            // that already exist.
            bool hzgjFirst = false, firstCheck = true;
            // When neither helper exists, for example after a failed draw cleared both, nothing is
            // placed.
            if (viewmodel.drawLine1 == null && viewmodel.drawLine2 == null)
            {

            }
            else
            {
                // Completes the pair by drawing whichever helper is missing now.
                if (viewmodel.drawLine1 == null)
                {
                    HZGJ();
                    hzgjFirst = true;
                }
                else if (viewmodel.drawLine2 == null)
                    HZPJFW();

                while (true)
                {
                    try
                    {
                        // From the second pass on, both helpers are redrawn in the order set by
                        // hzgjFirst. A helper that is still null after a draw means that draw
                        // threw, and the method returns.
                        if (!firstCheck)
                        {
                            //再次确认是否已绘制辅助线
                            if (hzgjFirst)
                            {
                                HZPJFW();
                                if (viewmodel.drawLine2 == null)
                                    return;

                                HZGJ();
                                if (viewmodel.drawLine1 == null)
                                    return;
                            }
                            else
                            {
                                HZGJ();
                                if (viewmodel.drawLine1 == null)
                                    return;

                                HZPJFW();
                                if (viewmodel.drawLine2 == null)
                                    return;
                            }
                        }

                        Line line1 = viewmodel.drawLine1.GetLine(), line2 = viewmodel.drawLine2.GetLine();
                        // The pair is accepted only when Intersect reports Overlap with exactly
                        // one intersection point, that is, when the range line crosses the bar
                        // line.
                        SetComparisonResult setComparison = line1.Intersect(line2, out var intersectionResultArray);

                        SysTransaction.TransStart(doc, "绘制配筋范围");

                        //请选择配筋范围起终点在钢筋两侧
                        if (!(setComparison == SetComparisonResult.Overlap &&
                            intersectionResultArray != null && intersectionResultArray.Size == 1))
                        {
                            
                            // When rejected, the message is shown, both helpers are deleted inside
                            // the open transaction, and the call ends.
                            new Dialog("请确认配筋范围起终点在钢筋两侧。", "提示").ShowDialog();

                            //删除辅助线
                            if (viewmodel.drawLine1 != null)
                            {
                                doc.Delete(viewmodel.drawLine1.Id);
                                viewmodel.drawLine1 = null;
                            }
                            if (viewmodel.drawLine2 != null)
                            {
                                doc.Delete(viewmodel.drawLine2.Id);
                                viewmodel.drawLine2 = null;
                            }

                            SysTransaction.TransEnd();
                            return;
                        }

                        // The instance is inserted at the start of the bar; the bar's full length
                        // is used later for the mid-span value.
                        XYZ pt1 = line1.GetEndPoint(0);
                        double length = line1.Length;

                        // This unbound line passes through the bar start, perpendicular to the bar
                        // in plan (bar direction × Z). Projecting the range line's ends onto it
                        // gives line_bound, the range measured across the bar. Example: a bar
                        // along +X from the origin and a range from (1,-2) to (1,3) give
                        // line_bound from (0,-2) to (0,3), length 5.
                        Line line = Line.CreateUnbound(pt1, line1.Direction.CrossProduct(XYZ.BasisZ));
                        XYZ ptBeginProj = line.Project(line2.GetEndPoint(0)).XYZPoint;
                        XYZ ptEndProj = line.Project(line2.GetEndPoint(1)).XYZPoint;

                        Line line_bound = Line.CreateBound(ptBeginProj, ptEndProj);

                        //创建族实例
                        FamilyInstance instance = doc.Create.NewFamilyInstance(pt1, symbol as FamilySymbol,
                            uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                        //刷新一下
                        doc.Regenerate();

                        // Uses the same axis-flip rotation as ZJZZJ, here aligning the instance's
                        // -Y with line_bound.
                        if (line_bound.Direction.X >= 0)
                        {
                            (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt1, pt1 + XYZ.BasisZ),
                                VectorToRadian(-XYZ.BasisY, line_bound.Direction));
                        }
                        else
                        {
                            (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt1, pt1 - XYZ.BasisZ),
                                VectorToRadian(-XYZ.BasisY, line_bound.Direction));
                        }

                        // Side test: the body centroid is projected onto the unbound bar line and
                        // onto the bounded bar. Projection onto the bounded bar clamps to its
                        // ends, so the two points differ only when the body reaches past the bar's
                        // extent; the instance is then mirrored across the vertical plane through
                        // line_bound.
                        Solid bodySolid = instance.GetSolids().FirstOrDefault();
                        var ptBodyCenter = bodySolid.ComputeCentroid();
                        var ptProjectBodyCenter = line1.GetUnbound().Project(ptBodyCenter).XYZPoint;
                        var lineProjectBodycenter = line1.Project(ptProjectBodyCenter).XYZPoint;

                        if (!ptProjectBodyCenter.IsAlmostEqualTo(lineProjectBodycenter))
                        {
                            ElementTransformUtils.MirrorElement(doc, instance.Id,
                                Plane.CreateByThreePoints(ptBeginProj, ptEndProj, ptBeginProj + XYZ.BasisZ));

                            doc.Delete(instance.Id);
                            // As in DZZJ, the mirrored copy is taken as the last FamilyInstance.
                            // Next, the instance is shifted along the bar by LeftLength divided by
                            // 304.8 (millimetres to feet), with an empty value counting as 0.
                            instance = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).LastOrDefault() as FamilyInstance;
                        }

                        (instance.Location as LocationPoint).Point += line1.Direction.Normalize() *
                            double.Parse(string.IsNullOrEmpty(item.LeftLength) ? "0" : item.LeftLength) / 304.8;

                        Parameter para1 = instance.GetParameter2("钢筋信息");
                        Parameter para2 = instance.GetParameter2("左挑长度");
                        Parameter para3 = instance.GetParameter2("右挑长度");
                        Parameter para4 = instance.GetParameter2("布筋范围");
                        Parameter para5 = instance.GetParameter2("跨中长度");

                        // Left and right lengths are written with SetValueString, using "0" for
                        // empty values.
                        if (para1 != null)
                            para1.Set(item.ReinforcingBars);
                        if (para2 != null)
                            para2.SetValueString(string.IsNullOrEmpty(item.LeftLength) ? "0" : item.LeftLength);
                        if (para3 != null)
                            para3.SetValueString(string.IsNullOrEmpty(item.RightLength) ? "0" : item.RightLength);
                        if (para4 != null)
                            para4.Set(line_bound.Length);
                        // The mid-span value is the bar length minus both overhangs, all in feet.
                        // Example: a 3000 mm bar with 600 and 400 gives 2000 mm, about 6.562 ft.
                        if (para5 != null)
                            para5.Set(length - (string.IsNullOrEmpty(item.LeftLength) ? 0 : double.Parse(item.LeftLength) / 304.8)
                                - (string.IsNullOrEmpty(item.RightLength) ? 0 : double.Parse(item.RightLength) / 304.8));

                        SetFamilyInstaceLevel(instance);

                        //删除辅助线
                        if (viewmodel.drawLine1 != null)
                        {
                            doc.Delete(viewmodel.drawLine1.Id);
                            viewmodel.drawLine1 = null;
                        }
                        if (viewmodel.drawLine2 != null)
                        {
                            doc.Delete(viewmodel.drawLine2.Id);
                            viewmodel.drawLine2 = null;
                        }

                        // Helpers are deleted after each placement, so every later pass draws both
                        // again.
                        firstCheck = false;
                    }
                    catch (Exception)
                    {
                        // Any failure clears both helpers and ends the call. The next KBZZJ run
                        // then places nothing until new helpers are drawn.
                        if (viewmodel.drawLine1 != null)
                        {
                            doc.Delete(viewmodel.drawLine1.Id);
                            viewmodel.drawLine1 = null;
                        }
                        if (viewmodel.drawLine2 != null)
                        {
                            doc.Delete(viewmodel.drawLine2.Id);
                            viewmodel.drawLine2 = null;
                        }

                        SysTransaction.TransEnd();
                        return;
                    }
                    SysTransaction.TransEnd();
                }
            }
        }

        /// <summary>
        /// 延伸筋
        /// </summary>
        private void YSJ()
        {
            // Follows the same flow as DZZJ, including the side mirror, for BY_S_钢筋_延伸筋, writing
            // ExtendedLength to 延伸长度.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_延伸筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "延伸筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "绘制配筋范围");

                try
                {
                    //绘制配筋范围
                    SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    sysSpringLine.OnDraw();
                    Line springLine = sysSpringLine.ReturnSpringLine();
                    XYZ pt = springLine.ComputeDerivatives(0.5, true).Origin;
                    double length = springLine.Length;

                    //创建族实例
                    var instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    if (springLine.Direction.X >= 0)
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                            VectorToRadian(-XYZ.BasisY, springLine.Direction));
                    }
                    else
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                            VectorToRadian(-XYZ.BasisY, springLine.Direction));
                    }

                    double angle = (instance.Location as LocationPoint).Rotation;
                    bool same = (angle >= 0 && angle <= Math.PI * 3 / 4) ||
                        (angle >= (Math.PI * 2 - Math.PI / 4)) && angle < Math.PI * 2;
                    if ((same && item.ExtendDirection == "左(下)") || (!same && item.ExtendDirection == "右(上)"))
                    {
                        ElementTransformUtils.MirrorElement(doc, instance.Id,
                            Plane.CreateByThreePoints(springLine.GetEndPoint(0), springLine.GetEndPoint(1), springLine.GetEndPoint(0) + XYZ.BasisZ));
                        doc.Delete(instance.Id);
                        instance = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).LastOrDefault() as FamilyInstance;
                    }
                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("延伸长度");
                    Parameter para3 = instance.GetParameter2("布筋范围");

                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    if (para2 != null)
                        para2.SetValueString(item.ExtendedLength);
                    if (para3 != null)
                        para3.Set(length);

                    SetFamilyInstaceLevel(instance);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 放射筋
        /// </summary>
        private void FSJ()
        {
            // Places BY_S_钢筋_放射筋 at the start point of each drawn line rather than its midpoint.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_放射筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "放射筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "绘制钢筋");
                try
                {
                    //绘制配筋范围
                    SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    sysSpringLine.OnDraw();
                    Line springLine = sysSpringLine.ReturnSpringLine();
                    XYZ pt = springLine.GetEndPoint(0);
                    double length = springLine.Length;

                    //创建族实例
                    var instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    // The reference is +Y and the axis senses are reversed from ZJZZJ. For a line
                    // toward +X, the angle π/2 is taken about -Z (clockwise), turning +Y onto +X,
                    // so the instance's +Y runs from the start along the line.
                    if (springLine.Direction.X >= 0)
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                            VectorToRadian(XYZ.BasisY, springLine.Direction));
                    }
                    else
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                            VectorToRadian(XYZ.BasisY, springLine.Direction));
                    }

                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("放射段长度");
                    Parameter para3 = instance.GetParameter2("锚固段长度");
                    Parameter para4 = instance.GetParameter2("拉伸长度1");

                    // Both segment lengths are written with Set as strings, with "" for empty
                    // values; the drawn length goes to 拉伸长度1 in feet.
                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    if (para2 != null)
                        para2.Set(string.IsNullOrEmpty(item.ExtendedLength) ? "" : item.ExtendedLength);
                    if (para3 != null)
                        para3.Set(string.IsNullOrEmpty(item.AnchorLength) ? "" : item.AnchorLength);
                    if (para4 != null)
                        para4.Set(length);

                    SetFamilyInstaceLevel(instance);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 矩形洞口补强筋
        /// </summary>
        private void JXDKBQJ()
        {
            // For each drawn rectangle, places a straight stiffener on every edge and, when
            // ObliqueStiffener is set, one diagonal stiffener per edge. It may then re-centre two
            // of the straight ones on the slab.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family1 = doc.GetFirstElement<Family>("BY_S_钢筋_直段加强筋");
            var symbols1 = family1.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol1 = symbols1.FirstOrDefault(f => f.Name == "直段加强筋");
            if (symbol1 == null)
            {
                symbol1 = symbols1.FirstOrDefault();
            }
            if (!(symbol1 as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol1 as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            var family2 = doc.GetFirstElement<Family>("BY_S_钢筋_斜向加强筋");
            var symbols2 = family2.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol2 = symbols2.FirstOrDefault(f => f.Name == "斜向加强筋");
            if (symbol2 == null)
            {
                symbol2 = symbols2.FirstOrDefault();
            }
            if (!(symbol2 as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol2 as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "绘制钢筋");

                try
                {
                    //绘制图形
                    SysRectangle sysRectangle = new SysRectangle(app);

                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    // The rectangle comes back as four lines, which are appended in order to one
                    // CurveLoop; CurveLoop needs them joined end to end.
                    sysRectangle.OnDraw();
                    List<Line> rectangle = sysRectangle.ReturnRectangle();
                    List<CurveLoop> curveLoops = new List<CurveLoop>();
                    CurveLoop curveLoop = new CurveLoop();
                    rectangle.ForEach(f => curveLoop.Append(f));
                    curveLoops.Add(curveLoop);
                    // z is the slab-top offset relative to the view level and floor is the slab
                    // found; GetProjectLevel gives 0 and null when no floor meets the rectangle.
                    double z = GetProjectLevel(curveLoops, out Element floor);

                    //创建直段加强筋
                    FamilyInstance ins_1 = CreateStraightStiffener(symbol1 as FamilySymbol, rectangle[0], item.Stiffener,
                        item.AnchorIntoPlateLength, z);
                    // The four instances are kept in separate variables because ins_1 and ins_3,
                    // or ins_2 and ins_4, may be moved below.
                    FamilyInstance ins_2 = CreateStraightStiffener(symbol1 as FamilySymbol, rectangle[1], item.Stiffener,
                        item.AnchorIntoPlateLength, z);
                    FamilyInstance ins_3 = CreateStraightStiffener(symbol1 as FamilySymbol, rectangle[2], item.Stiffener,
                        item.AnchorIntoPlateLength, z);
                    FamilyInstance ins_4 = CreateStraightStiffener(symbol1 as FamilySymbol, rectangle[3], item.Stiffener,
                        item.AnchorIntoPlateLength, z);

                    //创建斜向加强筋
                    if (!string.IsNullOrEmpty(item.ObliqueStiffener))
                    {
                        foreach (var t in rectangle)
                        {
                            CreateObliqueStiffener(symbol2 as FamilySymbol, t, item.ObliqueStiffener,
                                item.ObliqueStiffenerLength, z);
                        }
                    }

                    // The slab adjustment runs only when the floor has exactly one solid with an
                    // upward planar face, the origins of the first and third edges both project
                    // onto that face, and the face is an axis-aligned rectangle.
                    IList<Solid> bodySolids = floor?.GetSolids();
                    if (bodySolids != null && bodySolids.Count == 1)
                    {
                        Solid bodySolid = bodySolids.FirstOrDefault();
                        var hasZFace = bodySolid.Faces.OfType<PlanarFace>();
                        if (hasZFace.Any(a => a.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ)))
                        {
                            PlanarFace face = hasZFace.FirstOrDefault(a => a.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ));

                            bool isProj = IsProjectInFace(new List<XYZ> { rectangle[0].Origin, rectangle[2].Origin }, face);
                            bool isRec = IsRectangle(face);
                            if (isProj & isRec)
                            {
                                // The face's outer edges are split into X-parallel and Y-parallel
                                // lines. Tessellating the X-parallel pair yields points spanning
                                // the face's full X and Y extents.
                                var li = face.GetEdgesAsCurveLoops().FirstOrDefault().Cast<Line>().ToList();
                                var xLines = li.Where(w => w.Direction.IsAlmostEqualTo(XYZ.BasisX) || w.Direction.IsAlmostEqualTo(-XYZ.BasisX));
                                var yLines = li.Where(w => w.Direction.IsAlmostEqualTo(XYZ.BasisY) || w.Direction.IsAlmostEqualTo(-XYZ.BasisY));
                                var xLengths = xLines.Sum(w => w.Length);
                                var yLengths = yLines.Sum(w => w.Length);
                                var ts = from s in xLines
                                         from w in s.Tessellate()
                                         select w;
                                var tSXs = from s in ts
                                           select s.X;
                                var tSYs = from s in ts
                                           select s.Y;

                                XYZ dir = null;
                                // A longer X-edge total selects the Y direction. Example: for a
                                // 6000 × 3000 mm face, xLengths is 12000 mm and yLengths 6000 mm,
                                // so dir is ±Y. ins_2 and ins_4 then move to the face's Y middle
                                // with 拉伸长度 3000 mm.
                                if (xLengths > yLengths)
                                {
                                    dir = yLines.FirstOrDefault().Direction;
                                }
                                else
                                {
                                    dir = xLines.FirstOrDefault().Direction;
                                }
                                
                                //X
                                if (dir.IsAlmostEqualTo(XYZ.BasisY) || dir.IsAlmostEqualTo(-XYZ.BasisY))
                                {
                                    // Only Y changes, so both instances keep their X and their Z.
                                    XYZ pt_2 = (ins_2.Location as LocationPoint).Point;
                                    XYZ pt_4 = (ins_4.Location as LocationPoint).Point;

                                    (ins_2.Location as LocationPoint).Point = pt_2 + new XYZ(0,
                                        ((tSYs.Min() + tSYs.Max()) / 2.0 - pt_2.Y), 0);
                                    (ins_4.Location as LocationPoint).Point = pt_4 + new XYZ(0,
                                        ((tSYs.Min() + tSYs.Max()) / 2.0 - pt_4.Y), 0);

                                    //修改拉伸长度
                                    Parameter para2 = ins_2.GetParameter2("拉伸长度");
                                    Parameter para4 = ins_4.GetParameter2("拉伸长度");

                                    // Half the summed Y edges equals one side's length; it is
                                    // multiplied by 304.8 to give millimetres for SetValueString.
                                    if (para2 != null)
                                        para2.SetValueString((yLengths / 2.0 * 304.8).ToString());
                                    if (para4 != null)
                                        para4.SetValueString((yLengths / 2.0 * 304.8).ToString());
                                }
                                else//Y
                                {
                                    // In the other case, ins_1 and ins_3 move to the face's X
                                    // middle, and half the summed X edges becomes their length.
                                    XYZ pt_1 = (ins_1.Location as LocationPoint).Point;
                                    XYZ pt_3 = (ins_3.Location as LocationPoint).Point;

                                    (ins_1.Location as LocationPoint).Point = pt_1 + new XYZ(
                                        (tSXs.Min() + tSXs.Max()) / 2.0 - pt_1.X, 0, 0);
                                    (ins_3.Location as LocationPoint).Point = pt_3 + new XYZ(
                                        (tSXs.Min() + tSXs.Max()) / 2.0 - pt_3.X, 0, 0);

                                    //修改拉伸长度
                                    Parameter para1 = ins_1.GetParameter2("拉伸长度");
                                    Parameter para3 = ins_3.GetParameter2("拉伸长度");

                                    if (para1 != null)
                                        para1.SetValueString((xLengths / 2.0 * 304.8).ToString());
                                    if (para3 != null)
                                        para3.SetValueString((xLengths / 2.0 * 304.8).ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception, from drawing or placement, ends this pass's transaction and
                    // leaves the loop.
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 圆形洞口补强筋
        /// </summary>
        private void YXDKBQJ()
        {
            // For each drawn circle, places a ring stiffener at the centre and straight stiffeners
            // on the four sides of the square around it. It then applies the same slab re-centring
            // as JXDKBQJ.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_环形加强筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "环形加强筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "绘制钢筋");
                try
                {
                    //获取圆
                    SysCircle sysCircle = new SysCircle(app);
                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    sysCircle.OnDraw();
                    Arc circle = sysCircle.ReturnCircle();

                    List<CurveLoop> curveLoops = new List<CurveLoop>();
                    CurveLoop curveLoop = new CurveLoop();
                    // The two bounding arcs form the closed loop used to find the slab under the
                    // circle.
                    List<Curve> curves = sysCircle.ReturnBoundArcs();
                    curveLoop.Append(curves[0]);
                    curveLoop.Append(curves[1]);
                    curveLoops.Add(curveLoop);
                    double z = GetProjectLevel(curveLoops, out Element floor);

                    //创建环形加强筋
                    var ins = doc.Create.NewFamilyInstance(new XYZ(circle.Center.X, circle.Center.Y, z), symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);
                    doc.Regenerate();

                    // The radius is written in internal feet from the drawn arc. Neither parameter
                    // is null-checked here.
                    Parameter para1 = ins.GetParameter2("半径");
                    Parameter para2 = ins.GetParameter2("钢筋信息");

                    para1.Set(circle.Radius);
                    para2.Set(item.RingStiffener);

                    //创建直段加强筋
                    //获取族类型
                    var family1 = doc.GetFirstElement<Family>("BY_S_钢筋_直段加强筋");
                    var symbols1 = family1.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
                    var symbol1 = symbols1.FirstOrDefault(f => f.Name == "直段加强筋");
                    if (symbol1 == null)
                    {
                        symbol1 = symbols1.FirstOrDefault();
                    }
                    // Activation here runs inside the pass's open transaction, not in a separate
                    // one.
                    if (!(symbol1 as FamilySymbol).IsActive)
                    {
                        (symbol1 as FamilySymbol).Activate();
                    }

                    // The square's corners come from the minimum and maximum X and Y of the
                    // tessellated circle, so each side touches the circle. Example: centre (0,0)
                    // with radius 1 gives corners at (±1, ±1).
                    var pts = circle.Tessellate();
                    double xMin = pts.Select(s => s.X).Min(), xMax = pts.Select(s => s.X).Max();
                    double yMin = pts.Select(s => s.Y).Min(), yMax = pts.Select(s => s.Y).Max();
                    double cz = pts[0].Z;

                    // The edges run clockwise from the top: top left to right, right side
                    // downward, bottom right to left, left side upward. Each is placed through
                    // CreateStraightStiffener.
                    FamilyInstance ins_1 = CreateStraightStiffener(symbol1 as FamilySymbol, Line.CreateBound(new XYZ(xMin, yMax, cz), new XYZ(xMax, yMax, cz))
                        , item.Stiffener, item.AnchorIntoPlateLength, z);
                    FamilyInstance ins_2 = CreateStraightStiffener(symbol1 as FamilySymbol, Line.CreateBound(new XYZ(xMax, yMax, cz), new XYZ(xMax, yMin, cz))
                        , item.Stiffener, item.AnchorIntoPlateLength, z);
                    FamilyInstance ins_3 = CreateStraightStiffener(symbol1 as FamilySymbol, Line.CreateBound(new XYZ(xMax, yMin, cz), new XYZ(xMin, yMin, cz))
                        , item.Stiffener, item.AnchorIntoPlateLength, z);
                    FamilyInstance ins_4 = CreateStraightStiffener(symbol1 as FamilySymbol, Line.CreateBound(new XYZ(xMin, yMin, cz), new XYZ(xMin, yMax, cz))
                        , item.Stiffener, item.AnchorIntoPlateLength, z);

                    IList<Solid> bodySolids = floor?.GetSolids();
                    if (floor != null && bodySolids.Count == 1)
                    {
                        Solid bodySolid = bodySolids.FirstOrDefault();
                        var hasZFace = bodySolid.Faces.OfType<PlanarFace>();
                        if (hasZFace.Any(a => a.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ)))
                        {
                            PlanarFace face = hasZFace.FirstOrDefault(a => a.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ));

                            // The face test uses two opposite corners of the square instead of
                            // rectangle edge origins.
                            bool isProj = IsProjectInFace(new List<XYZ> { new XYZ(xMin, yMin, cz), new XYZ(xMax, yMax, cz) }, face);
                            bool isRec = IsRectangle(face);
                            if (isProj & isRec)
                            {
                                var li = face.GetEdgesAsCurveLoops().FirstOrDefault().Cast<Line>().ToList();
                                var xLines = li.Where(w => w.Direction.IsAlmostEqualTo(XYZ.BasisX) || w.Direction.IsAlmostEqualTo(-XYZ.BasisX));
                                var yLines = li.Where(w => w.Direction.IsAlmostEqualTo(XYZ.BasisY) || w.Direction.IsAlmostEqualTo(-XYZ.BasisY));
                                var xLengths = xLines.Sum(w => w.Length);
                                var yLengths = yLines.Sum(w => w.Length);
                                var ts = from s in xLines
                                         from w in s.Tessellate()
                                         select w;
                                var tSXs = from s in ts
                                           select s.X;
                                var tSYs = from s in ts
                                           select s.Y;

                                XYZ dir = null;
                                if (xLengths > yLengths)
                                {
                                    dir = yLines.FirstOrDefault().Direction;
                                }
                                else
                                {
                                    dir = xLines.FirstOrDefault().Direction;
                                }

                                //X
                                if (dir.IsAlmostEqualTo(XYZ.BasisY) || dir.IsAlmostEqualTo(-XYZ.BasisY))
                                {
                                    XYZ pt_2 = (ins_2.Location as LocationPoint).Point;
                                    XYZ pt_4 = (ins_4.Location as LocationPoint).Point;

                                    (ins_2.Location as LocationPoint).Point = pt_2 + new XYZ(0,
                                        ((tSYs.Min() + tSYs.Max()) / 2.0 - pt_2.Y), 0);
                                    (ins_4.Location as LocationPoint).Point = pt_4 + new XYZ(0,
                                        ((tSYs.Min() + tSYs.Max()) / 2.0 - pt_4.Y), 0);

                                    //修改拉伸长度
                                    Parameter para2_ = ins_2.GetParameter2("拉伸长度");
                                    Parameter para4 = ins_4.GetParameter2("拉伸长度");

                                    if (para2_ != null)
                                        para2_.SetValueString((yLengths / 2.0 * 304.8).ToString());
                                    if (para4 != null)
                                        para4.SetValueString((yLengths / 2.0 * 304.8).ToString());
                                }
                                else//Y
                                {
                                    XYZ pt_1 = (ins_1.Location as LocationPoint).Point;
                                    XYZ pt_3 = (ins_3.Location as LocationPoint).Point;

                                    (ins_1.Location as LocationPoint).Point = pt_1 + new XYZ(
                                        (tSXs.Min() + tSXs.Max()) / 2.0 - pt_1.X, 0, 0);
                                    (ins_3.Location as LocationPoint).Point = pt_3 + new XYZ(
                                        (tSXs.Min() + tSXs.Max()) / 2.0 - pt_3.X, 0, 0);

                                    //修改拉伸长度
                                    Parameter para1_ = ins_1.GetParameter2("拉伸长度");
                                    Parameter para3 = ins_3.GetParameter2("拉伸长度");

                                    if (para1_ != null)
                                        para1_.SetValueString((xLengths / 2.0 * 304.8).ToString());
                                    if (para3 != null)
                                        para3.SetValueString((xLengths / 2.0 * 304.8).ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 墙底加强筋
        /// </summary>
        private void QDJQJ()
        {
            // Places BY_S_钢筋_墙底加强筋 at the midpoint of each drawn line, writing the drawn length in
            // feet to 钢筋长度.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_墙底加强筋");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "墙底加强筋");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "绘制钢筋");

                try
                {
                    //绘制配筋范围
                    SysSpringLine2 sysSpringLine = new SysSpringLine2(commandData);
                    //弹出窗体显示在插件后面需手动激活插件界面桌面窗体
                    revitWindow.SetFocus();
                    sysSpringLine.OnDraw();
                    Line springLine = sysSpringLine.ReturnSpringLine();
                    XYZ pt = springLine.MiddlePoint();
                    double length = springLine.Length;

                    //创建族实例
                    var instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    // The reference is +X and Direction.Y picks the sense. A line toward -Y gives
                    // π/2 about -Z, turning +X onto -Y.
                    if (springLine.Direction.Y >= 0)
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                            VectorToRadian(XYZ.BasisX, springLine.Direction));
                    }
                    else
                    {
                        (instance.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                            VectorToRadian(XYZ.BasisX, springLine.Direction));
                    }

                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("钢筋长度");

                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    if (para2 != null)
                        para2.Set(length);

                    //设置标高
                    SetFamilyInstaceLevel(instance);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 中间支座筋-弧形支座
        /// </summary>
        private void ZJZZJ_HXZZ()
        {
            // Places the BY_S_钢筋_中间支座筋_弧形支座 family at picked points, with no drawn direction and
            // no rotation.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_中间支座筋_弧形支座");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "中间支座筋_弧形支座");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "点击布置");
                try
                {
                    // PickPoint throws when the user cancels, which ends the loop. The picked
                    // point is flattened to Z = 0 before placement.
                    XYZ pt = uidoc.Selection.PickPoint();
                    pt -= new XYZ(0, 0, pt.Z);
                    //创建族实例
                    var instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("左挑长度");
                    Parameter para3 = instance.GetParameter2("右挑长度");

                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    // Left and right lengths are written with Set as raw strings here, not through
                    // SetValueString.
                    if (para2 != null)
                        para2.Set(item.LeftLength);
                    if (para3 != null)
                        para3.Set(item.RightLength);

                    //设置标高
                    SetFamilyInstaceLevel(instance);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 端支座筋-弧形支座
        /// </summary>
        private void DZZJ_HXZZ()
        {
            // Uses the same click placement for BY_S_钢筋_端支座筋_弧形支座, writing ExtendedLength to 支座筋长度
            // with Set.
            var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

            var family = doc.GetFirstElement<Family>("BY_S_钢筋_端支座筋_弧形支座");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "端支座筋_弧形支座");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                SysTransaction.TransStart(doc, "激活");
                (symbol as FamilySymbol).Activate();
                SysTransaction.TransEnd();
            }

            while (true)
            {
                SysTransaction.TransStart(doc, "点击布置");
                try
                {
                    XYZ pt = uidoc.Selection.PickPoint();
                    pt -= new XYZ(0, 0, pt.Z);
                    //创建族实例
                    var instance = doc.Create.NewFamilyInstance(pt, symbol as FamilySymbol,
                        uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

                    //刷新一下
                    doc.Regenerate();

                    Parameter para1 = instance.GetParameter2("钢筋信息");
                    Parameter para2 = instance.GetParameter2("支座筋长度");

                    if (para1 != null)
                        para1.Set(item.ReinforcingBars);
                    if (para2 != null)
                        para2.Set(item.ExtendedLength);

                    //设置标高
                    SetFamilyInstaceLevel(instance);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 拾取矩形洞口
        /// </summary>
        private void PickHole1()
        {
            // Repeats picking rectangular hole instances. Each pick writes the first checked row's
            // values and adds a hole rebar tag, all in one transaction per pick.
            while (true)
            {
                SysTransaction.TransStart(doc, "拾取洞口");

                try
                {
                    // The filter admits only family instances whose family name is BY_S_洞口_矩形.
                    // Cancelling PickObject throws and ends the loop.
                    Reference reference = uidoc.Selection.PickObject(ObjectType.Element, SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, s =>
                    {
                        if (!(s is FamilyInstance f))
                            return false;
                        if (f.Symbol.FamilyName != "BY_S_洞口_矩形")
                            return false;
                        return true;
                    }, null));

                    FamilyInstance hole = doc.GetElement(reference) as FamilyInstance;

                    var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

                    Parameter para1 = hole.GetParameter2("每侧加强筋");
                    Parameter para2 = hole.GetParameter2("锚入板长度");
                    Parameter para3 = hole.GetParameter2("斜向加强筋");

                    if (para1 != null)
                        para1.Set(item.Stiffener);
                    if (para2 != null)
                        para2.Set(string.IsNullOrEmpty(item.AnchorIntoPlateLength) ? "" : item.AnchorIntoPlateLength);
                    if (para3 != null)
                        para3.Set(string.IsNullOrEmpty(item.ObliqueStiffener) ? "" : item.ObliqueStiffener);

                    // SetTag runs inside this pick's transaction.
                    SetTag(hole);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }

                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 拾取圆形洞口
        /// </summary>
        private void PickHole2()
        {
            // Circular counterpart of PickHole1, accepting only BY_S_洞口_圆形 instances;
            // RingStiffener is written without the empty-value substitution.
            while (true)
            {
                SysTransaction.TransStart(doc, "拾取洞口");

                try
                {
                    Reference reference = uidoc.Selection.PickObject(ObjectType.Element, SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, s =>
                    {
                        if (!(s is FamilyInstance f))
                            return false;
                        if (f.Symbol.FamilyName != "BY_S_洞口_圆形")
                            return false;
                        return true;
                    }, null));

                    FamilyInstance hole = doc.GetElement(reference) as FamilyInstance;

                    var item = viewmodel.DataGridItemSource.FirstOrDefault(f => f.IsCheck);

                    Parameter para1 = hole.GetParameter2("每侧加强筋");
                    Parameter para2 = hole.GetParameter2("锚入板长度");
                    Parameter para3 = hole.GetParameter2("环形加强筋");

                    if (para1 != null)
                        para1.Set(item.Stiffener);
                    if (para2 != null)
                        para2.Set(string.IsNullOrEmpty(item.AnchorIntoPlateLength) ? "" : item.AnchorIntoPlateLength);
                    if (para3 != null)
                        para3.Set(item.RingStiffener);

                    SetTag(hole);
                }
                catch (Exception)
                {
                    SysTransaction.TransEnd();
                    return;
                }

                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// 标记洞口钢筋
        /// </summary>
        /// <param name="hole"></param>
        private void SetTag(Element hole)
        {
            // Uses the type named "标准", or else the first type. Activation happens inside the
            // caller's open transaction.
            var family = doc.GetFirstElement<Family>("洞口钢筋标记");
            var symbols = family.GetFamilySymbolIds().Select(s => doc.GetElement(s)).ToList();
            var symbol = symbols.FirstOrDefault(f => f.Name == "标准");
            if (symbol == null)
            {
                symbol = symbols.FirstOrDefault();
            }
            if (!(symbol as FamilySymbol).IsActive)
            {
                (symbol as FamilySymbol).Activate();
            }

            // The tag sits at the top centre of the hole's bounding box in the active view.
            var bbox = hole.get_BoundingBox(uidoc.ActiveView);
            XYZ pt = (bbox.Max + bbox.Min) / 2;
            pt = new XYZ(pt.X, pt.Y, bbox.Max.Z);

            IndependentTag.Create(doc, symbol.Id, uidoc.ActiveView.Id, new Reference(hole), false, TagOrientation.Horizontal, pt);
        }

        /// <summary>
        /// 设置族实例标高
        /// </summary>
        /// <param name="instance">族实例</param>
        private void SetFamilyInstaceLevel(Element instance)
        {
            // A null instance throws before the try, so the caller's catch ends its loop. Every
            // later failure is swallowed by the empty catch and leaves the parameter unchanged.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            try
            {
                // Writes to 标高中的高程 the top of the lowest-topped floor found under the instance,
                // relative to the view level's elevation, or 0 when no floor is found.
                double z = uidoc.ActiveView.GenLevel.Elevation;

                Parameter para = instance.GetParameter2("标高中的高程");

                //获取该族的体素
                Solid bodySolid = instance.GetSolids()?.FirstOrDefault();
                if (bodySolid == null)
                    para.Set(0);
                // The search footprint is built from the longest edge of the instance's first
                // solid.
                Edge bottomEdge = bodySolid.Edges.Cast<Edge>().OrderByDescending(o => o.ApproximateLength).FirstOrDefault();//边
                //求出板底标高，剪切出大于板厚的长方体，看和板的剪切
                BoundingBoxXYZ famBBox = instance.get_BoundingBox(null);

                //板底标高
                double floorBottomElevation = z - 400 / 304.8;
                //板顶标高
                double floorTopElevation = z + 400 / 304.8;

                // The search box uses the instance's plan bounding box, vertically from 400 mm
                // below to 400 mm above the level (400 / 304.8 in feet).
                Outline outLine = new Outline(new XYZ(famBBox.Min.X, famBBox.Min.Y, floorBottomElevation), new XYZ(famBBox.Max.X, famBBox.Max.Y, floorTopElevation));

                //轮廓扫掠出长方体
                List<CurveLoop> sweepCurves = new List<CurveLoop>();
                CurveLoop sweepCurve = new CurveLoop();
                Curve bottomEdgeCurve = bottomEdge.AsCurve();
                XYZ start = bottomEdgeCurve.GetEndPoint(0);
                XYZ end = bottomEdgeCurve.GetEndPoint(1);
                // The longest edge is flattened to 400 mm below the level. Together with its 108
                // mm sideways offset, it forms a closed four-line strip.
                Line curveLine = Line.CreateBound(new XYZ(start.X, start.Y, floorBottomElevation), new XYZ(end.X, end.Y, floorBottomElevation));

                // CreateOffset with BasisZ as reference shifts the line within the horizontal
                // plane.
                Curve offsetCurve = curveLine.CreateOffset(108 / 304.8, XYZ.BasisZ);
                sweepCurve.Append(curveLine);
                sweepCurve.Append(Line.CreateBound(curveLine.GetEndPoint(1), offsetCurve.GetEndPoint(1)));
                sweepCurve.Append(Line.CreateBound(offsetCurve.GetEndPoint(1), offsetCurve.GetEndPoint(0)));
                sweepCurve.Append(Line.CreateBound(offsetCurve.GetEndPoint(0), curveLine.GetEndPoint(0)));
                // Extruded 0.8 m upward (0.8 / 0.3048 feet), the strip fills the same 800 mm band
                // as the outline.
                sweepCurves.Add(sweepCurve);

                //拉伸出一个大于板厚的体积
                Solid trimSolid = GeometryCreationUtilities.CreateExtrusionGeometry(sweepCurves, XYZ.BasisZ, 0.8 / 0.3048);

                //创建过滤器
                FilteredElementCollector solidFilter = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Floors)
                    .WhereElementIsNotElementType().WherePasses(new BoundingBoxIntersectsFilter(outLine))
                    .WherePasses(new ElementIntersectsSolidFilter(trimSolid));

                // A floor counts only if it passes both the bounding-box filter and the
                // solid-intersection filter.
                if (solidFilter == null || solidFilter.Count() == 0)
                {
                    para.Set(0);
                }
                else
                {
                    // Ascending order by bounding-box top makes the first element the
                    // lowest-topped floor. Example: a level at 3000 mm and a floor top at 2950 mm
                    // give -50 mm, stored in feet.
                    Element floor = solidFilter.OrderBy(o =>
                    {
                        BoundingBoxXYZ bBox = o.get_BoundingBox(null);
                        return bBox.Max.Z;
                    }).FirstOrDefault();
                    BoundingBoxXYZ box = floor.get_BoundingBox(null);
                    para.Set(box.Max.Z - z);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取投影标高
        /// </summary>
        /// <param name="curveLoops">封闭线</param>
        /// <param name="floor">结构板</param>
        /// <returns>高程</returns>
        private double GetProjectLevel(List<CurveLoop> curveLoops, out Element floor)
        {
            // Returns the top of the lowest-topped floor meeting the drawn outline, relative to
            // the view level, and outputs that floor. It gives 0 and a null floor when there is no
            // match or on any exception.
            try
            {
                floor = null;
                double z = uidoc.ActiveView.GenLevel.Elevation;

                // Plan extents come from tessellating every curve of the first loop.
                var pts = curveLoops.FirstOrDefault().Cast<Curve>().SelectMany(s => s.Tessellate()).ToList();
                var xs = pts.Select(s => s.X);
                var ys = pts.Select(s => s.Y);
                double xMin = xs.Min(), xMax = xs.Max();
                double yMin = ys.Min(), yMax = ys.Max();

                //板底标高
                double floorBottomElevation = z - 400 / 304.8;
                //板顶标高
                double floorTopElevation = z + 400 / 304.8;

                Outline outLine = new Outline(new XYZ(xMin, yMin, floorBottomElevation), new XYZ(xMax, yMax,
                    floorTopElevation));

                //轮廓扫掠出长方体
                CurveLoop sweepCurve = CurveLoop.CreateViaTransform(curveLoops[0],
                    Autodesk.Revit.DB.Transform.CreateTranslation(new XYZ(0, 0, floorBottomElevation - curveLoops[0].FirstOrDefault().GetEndPoint(0).Z)));

                //拉伸出一个大于板厚的体积
                Solid trimSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { sweepCurve }, XYZ.BasisZ, 0.8 / 0.3048);

                //创建过滤器
                var floors = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Floors)
                    .WhereElementIsNotElementType().WherePasses(new BoundingBoxIntersectsFilter(outLine))
                    .WherePasses(new ElementIntersectsSolidFilter(trimSolid)).ToList();

                if (floors == null || floors.Count() == 0)
                {
                    return 0;
                }

                floor = floors.OrderBy(o =>
                  {
                      BoundingBoxXYZ bBox = o.get_BoundingBox(null);
                      return bBox.Max.Z;
                  }).FirstOrDefault();

                BoundingBoxXYZ box = floor.get_BoundingBox(null);
                return box.Max.Z - z;
            }
            catch
            {
                floor = null;
                return 0;
            }
        }

        /// <summary>
        /// planarFace是否为矩形
        /// </summary>
        /// <param name="planarFace"></param>
        /// <returns></returns>
        private bool IsRectangle(PlanarFace planarFace)
        {
            // Returns true only for an outer loop with exactly two distinct X and two distinct Y
            // start-point values whose every edge is a line along ±X or ±Y. Example: corners
            // (0,0), (5,0), (5,3), (0,3) pass. Distinct compares doubles exactly, so corners that
            // differ by a rounding error give more than two values and fail.
            if (planarFace == null)
                return false;
            var edges = planarFace.GetEdgesAsCurveLoops()?.FirstOrDefault();
            var curves = edges.OfType<Curve>();
            var pts = curves.Select(s => s.GetEndPoint(0));
            var xs = pts.Select(s => s.X).Distinct();
            var ys = pts.Select(s => s.Y).Distinct();
            var dirs = curves?.Select(s => (s as Line)?.Direction);
            if (dirs == null || dirs.Count() == 0)
                return false;

            return xs.Count() == 2 && ys.Count() == 2 && dirs.All(a => a.IsAlmostEqualTo(XYZ.BasisX) ||
                a.IsAlmostEqualTo(-XYZ.BasisX) || a.IsAlmostEqualTo(XYZ.BasisY) || a.IsAlmostEqualTo(-XYZ.BasisY));
        }

        /// <summary>
        /// 投影点是否在面内
        /// </summary>
        /// <param name="p">投影点</param>
        /// <param name="face">面</param>
        /// <returns></returns>

        private bool IsProjectInFace(XYZ p, PlanarFace face)
        {
            if (p == null)
                throw new ArgumentNullException("p");
            if (face == null)
                throw new ArgumentNullException("face");
            // Face.Project returns null when the point's projection falls outside the face, so a
            // non-null result means inside.
            IntersectionResult inter = face.Project(p);
            if (inter == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 投影点列表是否在面内
        /// </summary>
        /// <param name="ps">投影点列表</param>
        /// <param name="face">面</param>
        /// <returns></returns>
        private bool IsProjectInFace(List<XYZ> ps, PlanarFace face)
        {
            if (ps == null)
                throw new ArgumentNullException("ps");
            if (face == null)
                throw new ArgumentNullException("face");
            // Stops at the first point outside the face; an empty list returns true.
            bool flag = true;
            foreach (XYZ p in ps)
            {
                flag = flag && IsProjectInFace(p, face);
                if (!flag)
                {
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// 创建直段加强筋族
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="line"></param>
        /// <param name="stiffener"></param>
        /// <param name="anchorIntoPlateLength"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private FamilyInstance CreateStraightStiffener(FamilySymbol symbol, Line line, string stiffener, string anchorIntoPlateLength, double distance)
        {
            // The instance is inserted at the edge midpoint.
            var pt = line.MiddlePoint();
            // Subtracting pt.Z - distance sets the point's Z to exactly distance.
            pt -= new XYZ(0, 0, pt.Z - distance);
            //创建族实例

            var ins = doc.Create.NewFamilyInstance(pt, symbol,
                uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

            //刷新一下
            doc.Regenerate();

            // Uses the same axis-flip rotation, with +X as reference and Direction.Y choosing the
            // sense, so the instance's +X follows the edge direction.
            if (line.Direction.Y >= 0)
            {
                (ins.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                    VectorToRadian(XYZ.BasisX, line.Direction));
            }
            else
            {
                (ins.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                    VectorToRadian(XYZ.BasisX, line.Direction));
            }

            //沿垂直于线的方向偏移100mm
            XYZ v2 = 100 / 304.8 * line.Direction.CrossProduct(-XYZ.BasisZ).Normalize();
            (ins.Location as LocationPoint).Move(v2);

            // The instance has just been moved 100 mm to the left of the edge direction (direction
            // × -Z, so a +X edge moves toward +Y). Its length is the edge length in mm plus 1000.
            // Example: an 800 mm edge gives 1800.
            double length = line.Length * 304.8 + 1000;

            Parameter para1 = ins.GetParameter2("钢筋信息");
            Parameter para2 = ins.GetParameter2("拉伸长度");
            Parameter para3 = ins.GetParameter2("锚入板长度");
            if (para1 != null)
                para1.Set(stiffener);
            if (para2 != null)
                para2.SetValueString(length.ToString());
            // The anchor length is written only when it is non-empty; otherwise the family keeps
            // its current value.
            if (!string.IsNullOrEmpty(anchorIntoPlateLength) && para3 != null)
                para3.Set(anchorIntoPlateLength);

            return ins;
        }

        /// <summary>
        /// 创建斜向加强筋
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="line"></param>
        /// <param name="obliqueStiffener"></param>
        /// <param name="obliqueStiffenerLength"></param>
        /// <param name="distance"></param>
        private void CreateObliqueStiffener(FamilySymbol symbol, Line line, string obliqueStiffener,
            string obliqueStiffenerLength, double distance)
        {
            // A diagonal length of 500, parsed by SetValueString, is used when none is given.
            string length = "500";
            if (!string.IsNullOrEmpty(obliqueStiffenerLength))
                length = obliqueStiffenerLength;

            var pt = line.MiddlePoint();
            pt -= new XYZ(0, 0, pt.Z - distance);
            //创建族实例
            var ins = doc.Create.NewFamilyInstance(pt, symbol,
                uidoc.ActiveView.GenLevel, Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming);

            //刷新一下
            doc.Regenerate();

            if (line.Direction.Y >= 0)
            {
                (ins.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt + XYZ.BasisZ),
                    VectorToRadian(XYZ.BasisX, line.Direction));
            }
            else
            {
                (ins.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ),
                    VectorToRadian(XYZ.BasisX, line.Direction));
            }

            //旋转45度
            (ins.Location as LocationPoint).Rotate(Line.CreateBound(pt, pt - XYZ.BasisZ), (-Math.PI / 4));
            // The instance is first aligned with the edge, then turned a further 45°
            // counterclockwise (-π/4 about a downward axis). v2 moves it from the midpoint to the
            // edge start, then 100 mm back and 100 mm to the left. Example: an edge from (0,0) to
            // (1000 mm,0) puts it at (-100 mm, 100 mm).
            XYZ vector = (line.Direction.CrossProduct(-XYZ.BasisZ) - line.Direction).Normalize();
            XYZ v2 = -line.Direction.Normalize() * line.Length / 2 + vector * Math.Sqrt(2) * 100 / 304.8;
            (ins.Location as LocationPoint).Move(v2);

            Parameter para1 = ins.GetParameter2("钢筋信息");
            Parameter para2 = ins.GetParameter2("拉伸长度");

            if (para1 != null)
                para1.Set(obliqueStiffener);
            if (para2 != null)
                para2.SetValueString(length);
        }

        /// <summary>
        /// 将多个向量转角度
        /// </summary>
        /// <param name="rotation"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        private double VectorToRadian(XYZ rotation, XYZ vector)
        {
            // Returns the unsigned plan angle, from 0 to π, between vector and rotation after
            // dropping their Z parts; a null vector gives 0. Callers choose the turning sense by
            // flipping the axis. Example: rotation -Y and vector +X give π/2.
            if (vector == null)
                return 0;
            vector -= new XYZ(0, 0, vector.Z);
            vector = vector.Normalize();
            double angle = vector.AngleTo((rotation - new XYZ(0, 0, rotation.Z)).Normalize());
            return angle;
        }
    }
}
