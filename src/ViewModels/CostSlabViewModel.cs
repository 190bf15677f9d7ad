/*
 * Turns closed shapes that the user picks in a plan view into special slab strips in the
 * structural foundations they cross, using settings taken from the bound window. Each pick finds
 * the foundations and cushion-layer slabs in the view that meet an upward extrusion of the shape.
 * Each one is split into a strip slab, a thickened surround and the leftover pieces, and sloped
 * slab edges are added where leftovers sit on a cushion slab. The originals are then deleted and
 * the new slabs are joined to what they touch. All work for one pick runs in one TransactionGroup
 * that is assimilated into a single undo step, and picking repeats until the user cancels. The
 * form values are read from and written back to the project information through ConfigHelper.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Windows;
using BGYCommon;
using BGYCommon.Geo;
using Mep_Tools.Data;
using Models;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Views;


namespace ViewModels
{
    /// <summary>
    /// View model behind CreateCostSlabWin. Holds the form values as bindable properties, runs the
    /// generation through MainCommand, and saves the values when the window closes.
    /// </summary>
    public class CostSlabViewModel : BindableBase
    {
        /// <summary>
        /// Tolerance used by the IsAlmostEqualTo normal checks and by the 300 mm distance match on
        /// slab-edge placement.
        /// </summary>
        private const double tolerance = 1e-6;

        /// <summary>
        /// IsHJD and IsPZD are kept as a mutually exclusive pair: each setter overwrites the other
        /// backing field.
        /// </summary>
        private bool _IsHJD = true;
        private bool _IsPZD = false;
        /// <summary>
        /// IsZF1 and IsZF2 start opposite, and the constructor keeps them opposite when loading a
        /// saved config. Their setters do not touch each other.
        /// </summary>
        private bool _IsZF1 = true;
        private bool _IsZF2 = false;
        /// <summary>
        /// True until the first pick of this view model's life. It gates the one-time family load
        /// and the lookup of the profile symbol ids.
        /// </summary>
        private bool isFirstTime = true;

        private CmdRvt cmdRvt;
        /// <summary>
        /// Settings read from the project information in the constructor. It stays null when none
        /// are stored, and SaveConfig then creates it.
        /// </summary>
        private Models.CreateSpecialShapedPostPouringBeltSetting config;

        private string _Prefix = "BY_S";
        private string _TQD = "C20";
        private string _KSDJ = "P4";
        private string _JZFS = "后浇";

        /// <summary>
        /// Ids of the 250x250 symbols in the two slab-edge profile families. They are filled on the
        /// first pick and assigned to the slab-edge types' profile parameter when that parameter
        /// shows a different value.
        /// </summary>
        private ElementId lk1_id = ElementId.InvalidElementId;
        private ElementId lk2_id = ElementId.InvalidElementId;

        public string TQD
        {
            set
            {
                _TQD = value;
                this.RaisePropertyChanged("TQD");
            }
            get { return _TQD; }
        }

        public string KSDJ
        {
            set
            {
                _KSDJ = value;
                this.RaisePropertyChanged("KSDJ");
            }
            get { return _KSDJ; }
        }

        public string JZFS
        {
            set
            {
                _JZFS = value;
                this.RaisePropertyChanged("JZFS");
            }
            get { return _JZFS; }
        }
        public string Prefix
        {
            set
            {
                _Prefix = value;
                this.RaisePropertyChanged("Prefix");
            }
            get { return _Prefix; }
        }

        /// <summary>
        /// Setting this also sets IsPZD to the opposite value. Only IsHJD raises a change
        /// notification, so a binding on IsPZD refreshes only through its own setter.
        /// </summary>
        public bool IsHJD
        {
            set
            {
                _IsHJD = value;
                _IsPZD = !value;
                this.RaisePropertyChanged("IsHJD");
            }
            get { return _IsHJD; }
        }
        /// <summary>
        /// Mirror of IsHJD. Main reads IsPZD to choose the type-name infix for the strip slabs.
        /// </summary>
        public bool IsPZD
        {
            set
            {
                _IsPZD = value;
                _IsHJD = !value;
                this.RaisePropertyChanged("IsPZD");
            }
            get { return _IsPZD; }
        }

        /// <summary>
        /// Also raises IMG, because IMG is computed from IsZF1. When IsZF1 is false, Main adds 50
        /// to the strip thickness.
        /// </summary>
        public bool IsZF1
        {
            set
            {
                _IsZF1 = value;                
                this.RaisePropertyChanged("IsZF1");
                this.RaisePropertyChanged("IMG");
            }
            get { return _IsZF1; }
        }
        /// <summary>
        /// Only raises its own notification. The code uses IsZF1, never IsZF2, to make decisions.
        /// </summary>
        public bool IsZF2
        {
            set
            {
                _IsZF2 = value;
                this.RaisePropertyChanged("IsZF2");
            }
            get { return _IsZF2; }
        }

        const string _IMG1 = @"/galnoria;component\Images\做法1.png";
        const string _IMG2 = @"/galnoria;component\Images\做法2.png";

        /// <summary>
        /// Pack URI of the preview picture: the first image while IsZF1 is true, otherwise the
        /// second. It has no backing field, so it depends on IsZF1's setter to announce changes.
        /// </summary>
        public string IMG
        {
            get
            {
                return IsZF1 ? _IMG1 : _IMG2;
            }
           
        }

        private WindowBtnCommand _WindowBtnCommand;

        public WindowBtnCommand WindowBtnCommand
        {
            set
            {
                _WindowBtnCommand = value;
                this.RaisePropertyChanged("WindowBtnCommand");
            }
            get { return _WindowBtnCommand; }
        }

        /// <summary>
        /// Bound to the window's run button. It invokes Main, which hides the window while the user
        /// picks and shows it again at the end.
        /// </summary>
        public DelegateCommand MainCommand { set; get; }

        /// <summary>
        /// Writes TQD, KSDJ and JZFS into three text parameters of the given element. Each
        /// parameter is written only when SysParameter reports it valid, so a type lacking one of
        /// them is skipped without error. It must run inside an open transaction, and Main calls it
        /// only for the strip slab.
        /// </summary>
        private void SetParameter(Element e)
        {
            SysParameter tqd = new SysParameter(e, "砼强度等级");
            SysParameter ksdj = new SysParameter(e, "抗渗等级");
            SysParameter jzfs = new SysParameter(e, "浇筑方式");
            if (tqd.IsValid()) { tqd.SetValue(TQD); }
            if (ksdj.IsValid()) { ksdj.SetValue(KSDJ); }
            if (jzfs.IsValid()) { jzfs.SetValue(JZFS); }
        }

        private CreateCostSlabWin MainView;
        /// <summary>
        /// Wires the commands, loads any saved settings and hooks Closing so the settings are saved
        /// on every close path.
        /// </summary>
        public CostSlabViewModel(CreateCostSlabWin mainView, ExternalCommandData cdata)
        {
            try
            {
                MainCommand = new DelegateCommand(Main);
                cmdRvt = new CmdRvt(cdata);
                MainView = mainView;

                // The close button sets EscKeyCancelCount to 0 and sends an Esc to the Revit main
                // window through Comm.SendEsc before closing.
                WindowBtnCommand = new WindowBtnCommand
                {
                    DoAction = (parameter) =>
                    {
                        mainView.EscKeyCancelCount = 0;
                        Comm.SendEsc(ComponentManager.ApplicationWindow);
                        mainView.Close();
                    }
                };

                // Settings are stored on the project information element. When none exist, the
                // field initializers above stay as the defaults.
                config = ConfigHelper.GetConfig<CreateSpecialShapedPostPouringBeltSetting>(cmdRvt.Doc.ProjectInformation);
                if (config != null)
                {
                    // Backing fields are written directly, so no change notifications fire. This
                    // is during construction, before bindings read the values.
                    _IsHJD = config.IsHJD;
                    _IsPZD = !config.IsHJD;
                    _JZFS = config.JZFS;
                    _KSDJ = config.KSDJ;
                    _Prefix = config.Prefix;
                    _TQD = config.TQD;
                    _IsZF1 = config.IsZF1;
                    _IsZF2 = !config.IsZF1;
                }

                // Closing calls SaveConfig, which opens its own transaction on the document.
                mainView.Closing += Window_Closing;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a FloorType named typeName, creating it when missing. The search is limited to
        /// category bc unless bc is INVALID. An existing type with that exact name is returned
        /// unchanged, so its thickness and layers are not updated to match thick. A new type is
        /// duplicated from floorType, or from the first type found when floorType is null. Its
        /// first layer width is then set to thick (millimetres, converted through
        /// GeoConvert2D.MTF_API). When isChangeMaterial is true, every other layer is removed and
        /// layer 0 gets the concrete material looked up by name. The caller must hold an open
        /// transaction.
        /// </summary>
        private FloorType GetFloorType(string typeName, int thick, bool isChangeMaterial, BuiltInCategory bc = BuiltInCategory.OST_Floors, FloorType floorType = null)
        {
            FilteredElementCollector fitArchitectCiv = new FilteredElementCollector(cmdRvt.Doc).OfClass(typeof(FloorType));
            FloorType newFloorType = null;
            List<FloorType> Types = new List<FloorType>();
            // Main passes the picked foundation's own category, so the name lookup and the
            // duplicate source stay within that category.
            if (bc != BuiltInCategory.INVALID)
            {
                Types = fitArchitectCiv.Where(p => p.GetBuiltInCategory() == bc).Cast<FloorType>().ToList();
            }
            else
            {
                Types = fitArchitectCiv.Cast<FloorType>().ToList();
            }
            string  newTypeName = typeName;
            // Match is by exact name. For example, "BY_S_后浇带_基础_500" created on an earlier run is
            // reused as is.
            FloorType type = Types.FirstOrDefault(p => p.Name == newTypeName);
            if (type != null)
            {
                newFloorType = type;
            }
            else
            {
                if (floorType != null)
                    newFloorType = floorType.Duplicate(newTypeName) as FloorType;
                else
                    newFloorType = Types.FirstOrDefault().Duplicate(newTypeName) as FloorType;

                CompoundStructure cs = newFloorType.GetCompoundStructure();
                // Only layer 0 is resized. When isChangeMaterial is false, the other layers keep
                // their widths, so the type's total thickness is thick plus those layers.
                cs.SetLayerWidth(cs.GetLayers()[0].LayerId, GeoConvert2D.MTF_API(thick));
                if (isChangeMaterial)
                {
                    // Layers are deleted from the last index down to 1, so deleting one does not
                    // shift the indices still to be visited. Layer 0, already resized, is the only
                    // one left.
                    int layerCount = cs.GetLayers().Count;
                    for (int i = layerCount - 1; i >= 0; i--)
                    {
                        if (i != 0)
                        {
                            cs.DeleteLayer(cs.GetLayers()[i].LayerId);
                        }
                    }
                    // If no material with this name is found, the single remaining layer keeps the
                    // material it was duplicated with.
                    Material material = SysFloor.GetConcMaterial(cmdRvt.Doc, "通用_微膨胀混凝土");
                    if (material != null)
                    {
                        cs.SetMaterialId(0, material.Id);
                    }
                }
                // The edited structure only takes effect once it is set back on the type.
                newFloorType.SetCompoundStructure(cs);
            }
            return newFloorType;
        }

        /// <summary>
        /// Runs the pick-and-generate loop. Each pick is handled in its own TransactionGroup made
        /// of several transactions: per-element splitting of foundations, splitting of cushion
        /// slabs, slab edges, unjoining, then one final transaction for deletion and joining. The
        /// loop ends when PickObject throws OperationCanceledException, which is swallowed. Any
        /// other exception rolls back the open transaction and group and shows the message. The
        /// finally block shows the window again in every case.
        /// </summary>
        private void Main()
        {
            // The prefix becomes part of Revit type names, so it is rejected up front before any
            // transaction is opened.
            if (Elements.ContainSpecial(Prefix))
            {
                Dialog dlg = new Dialog("【类型名称前缀】不能包含任何不可打印字符以及下列任一字符下列任一字符：\\ : { } [ ] | ; < > ? ` ~", "提示");
                dlg.ShowDialog();
                return;
            }
            TransactionGroup tg = null;
            try
            {
                // The window reads EscKeyCancelCount. It is set to 1 here, while the close button
                // sets it to 0.
                MainView.EscKeyCancelCount = 1;

                // The window is hidden so the user can pick in the model, and it is reopened
                // modally in finally.
                MainView.Hide();
                Document doc = cmdRvt.Doc;
                ViewPlan floorPlan = cmdRvt.View as ViewPlan;
                // The active view must be a plan. Its view range supplies the vertical band that
                // the extrusion from the picked shape has to cover.
                PlanViewRange r = floorPlan.GetViewRange();
                ElementId id_bottom_level = r.GetLevelId(PlanViewPlane.ViewDepthPlane);
                ElementId id_top_level = r.GetLevelId(PlanViewPlane.CutPlane);

                // Default band of 20 m below to 200 m above zero, used when the view range planes
                // are not tied to levels.
                double yOffsetBottom = -20.0.UnitMeterToFt();
                double yOffsetTop = 200.0.UnitMeterToFt();

                // A positive id means the view depth plane is tied to a level (the invalid id is
                // negative).
                if (id_bottom_level.IntegerValue > 0)
                {
                    // Bottom = depth-plane offset + level elevation − 10 m. For a level at 0 with
                    // a depth offset of −1 m, the bottom is about −11 m in feet.
                    yOffsetBottom = r.GetOffset(PlanViewPlane.ViewDepthPlane) + (doc.GetElement(id_bottom_level) as Level).Elevation - 10.0.UnitMeterToFt();
                }
                if (id_top_level.IntegerValue > 0)
                {
                    yOffsetTop = r.GetOffset(PlanViewPlane.CutPlane) + (doc.GetElement(id_top_level) as Level).Elevation + 10.0.UnitMeterToFt();
                }
                List<Autodesk.Revit.DB.Floor> flist_foundation = new List<Autodesk.Revit.DB.Floor>();
                List<Autodesk.Revit.DB.Floor> flist_foundation2 = new List<Autodesk.Revit.DB.Floor>();
                var level = floorPlan.GenLevel;//当前视图的标高
                // One iteration per picked shape. Only Esc, through the OperationCanceledException
                // from PickObject, or an unexpected exception leaves the loop.
                while (true)
                {
                    // The filter accepts only FilledRegion elements. The pick happens before the
                    // group is created, so cancelling never leaves a group open.
                    Reference picked = cmdRvt.UiDoc.Selection.PickObject(ObjectType.Element, SelectionFilterHelper.SelectionFilterHelper.GetSelectionFilter(doc, (Element s) => s is FilledRegion, null), "请选择填充区域");
                    // A fresh group per pick lets Assimilate at the end fold that pick's
                    // transactions into one undo entry.
                    tg = new TransactionGroup(cmdRvt.Doc, "异形后浇带");
                    tg.Start();
                    // The families must be loaded before their symbols can be looked up, and both
                    // happen only once per view model.
                    if (isFirstTime)
                    {
                        SysTransaction.TransStart(doc, "BGYTransaction");
                        LoadFamilys();
                        SysTransaction.TransEnd();

                        var fit_get = new FilteredElementCollector(doc).OfClass(typeof(Family));
                        // Takes the first symbol named "250x250" in each profile family.
                        // LoadFamilys guarantees the families are present unless loading failed.
                        lk1_id = (fit_get.FirstOrDefault(f => f.Name == "BY_S_轮廓_楼板边缘_垫层放坡") as Family).GetFamilySymbolIds().FirstOrDefault(f => doc.GetElement(f).Name == "250x250");
                        lk2_id = (fit_get.FirstOrDefault(f => f.Name == "BY_S_轮廓_楼板边缘_底板放坡") as Family).GetFamilySymbolIds().FirstOrDefault(f => doc.GetElement(f).Name == "250x250");
                        isFirstTime = false;
                    }
                    // Both lists are reused across picks and are emptied so that only this pick's
                    // slabs are unjoined, joined and edged.
                    flist_foundation.Clear();
                    flist_foundation2.Clear();
                    FilledRegion REG = doc.GetElement(picked) as FilledRegion;
                    // Only the first boundary loop of the filled region is used, so holes and
                    // extra loops are ignored. The same loop is reused later to place slab edges.
                    var loop = REG.GetBoundaries().FirstOrDefault();
                    ICollection<ElementId> deleteIds = new List<ElementId>();
                    bool IsNeedDealCut = false;
                    if (loop != null)
                    {
                        List<CurveLoop> loops = new List<CurveLoop>();
                        CurveLoop curveLoop3 = new CurveLoop();
                        // Only straight segments are kept, each moved to the bottom height through
                        // Extension.LineZ. Arcs in the region boundary are dropped from the loop.
                        foreach (Autodesk.Revit.DB.Curve curve in loop)
                        {
                            if (curve is Line)
                            {
                                Line line = Extension.LineZ(curve as Line, yOffsetBottom);
                                curveLoop3.Append(line);
                            }
                        }
                        loops.Add(curveLoop3);
                        // Prism over the picked shape, rising from the band bottom by the band
                        // height plus 7 ft, so it spans every element between the two view range
                        // levels.
                        var solid_fill = GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, yOffsetTop - yOffsetBottom + 7);
                        ElementIntersectsSolidFilter solidFilter = new ElementIntersectsSolidFilter(solid_fill);
                        // The collection is scoped to this view and the structural foundation
                        // category, and only elements meeting the prism are kept.
                        IList<Element> list = new FilteredElementCollector(doc, floorPlan.Id).OfCategory(BuiltInCategory.OST_StructuralFoundation).WherePasses(solidFilter).ToElements();
                        // Elements are split by name: names containing 筏板 are treated as raft
                        // foundations and names containing 垫层 as cushion slabs. Both queries are
                        // lazy over the same list.
                        var foundations = list.Where(w => w.Name.Contains("筏板"));
                        var floors = list.Where(w => w.Name.Contains("垫层"));
                        foreach (var item in foundations)
                        {
                            try
                            {
                                // Builds the strip type name as [Prefix_]infix_基础_thickness. With
                                // Prefix "BY_S", IsPZD false and offset 500, this gives
                                // "BY_S_后浇带_基础_500". An empty prefix drops the leading part.
                                var text = "";
                                if (!string.IsNullOrEmpty(Prefix))
                                {
                                    text = $"{text}{Prefix.Trim()}_";
                                }
                                if (IsPZD)
                                {
                                    text += "膨胀加强带_";
                                }
                                else
                                {
                                    text += "后浇带_";
                                }
                                text += "基础_";
                                int offsetVal = 0;

                                // Each foundation gets its own transaction. A failure in one is
                                // rolled back in the catch below without affecting the others.
                                SysTransaction.TransStart(doc, "BGYTransaction");
                                //不处理已处理的后浇带
                                if (item.Name.Contains("后浇带_") || item.Name.Contains("膨胀加强带_"))
                                {
                                    SysTransaction.TransEnd();
                                    continue;
                                }

                                // The height-offset display string is parsed as a whole number and
                                // used as the strip thickness base. A display string that is not
                                // an integer throws and sends this element to the catch.
                                offsetVal = Convert.ToInt32(item.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsValueString());


                                // Intersecting the prism with the foundation solid gives the part
                                // of the foundation under the picked shape.
                                Solid solid2 = item.GetSolid(new Options());
                                Solid retSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solid_fill, solid2,
                                  BooleanOperationsType.Intersect);
                                PlanarFace topFace = null;
                                var IsComplete = true;
                                // Faces are scanned in solid order. The first face with an upward
                                // normal becomes topFace. If a face tilted upward but not exactly
                                // upward comes first, the element is skipped as not fully covered
                                // by a flat top.
                                foreach (var face in retSolid.Faces)
                                {
                                    PlanarFace planarFace = face as PlanarFace;
                                    if (planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
                                    {
                                        topFace = planarFace;
                                        break;
                                    }
                                    if (planarFace.FaceNormal.AngleTo(XYZ.BasisZ) < Math.PI / 2)
                                    {
                                        IsComplete = false;
                                        break;
                                    }
                                }
                                if (!IsComplete)
                                {
                                    SysTransaction.TransEnd();
                                    continue;
                                }

                                // With no upward face found, nothing is created and the original
                                // foundation is not queued for deletion.
                                if (null != topFace)
                                {
                                    var cl = topFace.GetEdgesAsCurveLoops().FirstOrDefault();
                                    CurveArray boundary = cl.ToCurveArray();
                                    // The strip outline is offset by 0.3 m in plane. The slab-edge
                                    // step later looks for edges at exactly 300 mm from the picked
                                    // shape.
                                    CurveLoop filletOffsetLoop = CurveLoop.CreateViaOffset(cl, 0.3.UnitMeterToFt(), XYZ.BasisZ);
                                    List<CurveLoop> listOffsetLoop = new List<CurveLoop>();
                                    CurveLoop curveLoop2 = new CurveLoop();
                                    foreach (Autodesk.Revit.DB.Curve curve in filletOffsetLoop)
                                    {
                                        if (curve is Line)
                                        {
                                            Line line = Extension.LineZ(curve as Line, yOffsetBottom);
                                            curveLoop2.Append(line);
                                        }
                                    }
                                    listOffsetLoop.Add(curveLoop2);
                                    // Prism over the offset outline, with the same height as the
                                    // shape prism.
                                    var solid_goujian = GeometryCreationUtilities.CreateExtrusionGeometry(listOffsetLoop, XYZ.BasisZ, yOffsetTop - yOffsetBottom + 7);

                                    // Foundation within the offset outline. Its upward face gives
                                    // the outline of the thickened surround slab.
                                    var retSolid_goujian = BooleanOperationsUtils.ExecuteBooleanOperation(solid_goujian, solid2,
                                        BooleanOperationsType.Intersect);
                                    // Foundation outside the offset outline. Each upward face loop
                                    // becomes a leftover slab with the original type.
                                    var retSolid_outer = BooleanOperationsUtils.ExecuteBooleanOperation(solid2, solid_goujian,
                                        BooleanOperationsType.Difference);

                                    var bottomFace = retSolid_goujian.Faces.OfType<PlanarFace>().FirstOrDefault(d => d.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, tolerance));
                                    var outerFaces = retSolid_outer.Faces.OfType<PlanarFace>().Where(w => w.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, tolerance));

                                    // Strip thickness is the parsed offset, plus 50 when IsZF1 is
                                    // false. For example, 500 gives type "…_500" or "…_550".
                                    int thick = offsetVal;
                                    if (!IsZF1)
                                    {
                                        thick += 50;
                                    }
                                    string roofTypeName = text + thick.ToString();
                                    // Type and category come from the original foundation, so new
                                    // types are duplicated from its FloorType. isChangeMaterial
                                    // true strips the type down to one concrete layer.
                                    FloorType roofType = GetFloorType(roofTypeName, thick, true, item.GetBuiltInCategory(), (item as Autodesk.Revit.DB.Floor).FloorType);
                                    // The strip slab uses the top-face outline of the shape-prism
                                    // intersection, at the view's level, structural, with upward
                                    // normal.
                                    var roof = doc.Create.NewFoundationSlab(boundary, roofType, level, true, XYZ.BasisZ);
                                    BGYCommon.SysParameter flag = new BGYCommon.SysParameter(roof, "启用分析模型");
                                    if (flag.IsValid()) { flag.SetValue(0); }

                                    // The surround type is the offset plus 250. An offset of 500
                                    // gives "BY_S_筏板_750", keeping its other layers because
                                    // isChangeMaterial is false.
                                    int num = offsetVal + 250;
                                    FloorType thickType = GetFloorType("BY_S_筏板_" + num.ToString(), num, false, item.GetBuiltInCategory(), (item as Autodesk.Revit.DB.Floor).FloorType);
                                    // Uses only the first loop of the surround's upward face, so
                                    // any inner loop of that face is not carried over.
                                    var floor = doc.Create.NewFoundationSlab(bottomFace.GetEdgesAsCurveLoops().FirstOrDefault().ToCurveArray(), thickType, level, true, XYZ.BasisZ);
                                    BGYCommon.SysParameter flag1 = new BGYCommon.SysParameter(floor, "启用分析模型");
                                    if (flag1.IsValid()) { flag1.SetValue(0); }
                                    flist_foundation.Add(floor);

                                    var itemFloorType = (item as Autodesk.Revit.DB.Floor).FloorType;
                                    // Leftover pieces go into both lists. The second list limits
                                    // the slab-edge step to these pieces.
                                    foreach (var item2 in outerFaces)
                                    {
                                        foreach (var itemCl in item2.GetEdgesAsCurveLoops())
                                        {
                                            var floorCj = doc.Create.NewFoundationSlab(itemCl.ToCurveArray(), itemFloorType, level, true, XYZ.BasisZ);
                                            BGYCommon.SysParameter flag2 = new BGYCommon.SysParameter(floorCj, "启用分析模型");
                                            if (flag2.IsValid()) { flag2.SetValue(0); }
                                            flist_foundation.Add(floorCj);
                                            flist_foundation2.Add(floorCj);
                                        }
                                    }
                                    doc.Regenerate();

                                    SetParameter(roof);
                                    // The original foundation is deleted only after every pick
                                    // step finishes, in the last transaction.
                                    deleteIds.Add(item.Id);
                                    flist_foundation.Add(roof);
                                }
                                SysTransaction.TransEnd();

                                // The overlap flag is taken from the failure processor's message
                                // after the transaction ends. It only decides whether the
                                // strip-overlap check below runs.
                                if (SysTransaction.SysMyFailuresProc.HasWarning && SysTransaction.SysMyFailuresProc.FailureMessage.Contains("重叠"))
                                {
                                    IsNeedDealCut = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                SysTransaction.RollBack();
                                new Dialog(ex.Message, "提示").ShowDialog();
                            }
                        }
                        //垫层不与筏板连在一起的情况
                        foreach (var item in floors)
                        {
                            try
                            {
                                // Cushion slabs with no separate raft are handled here. Each gets
                                // its own transaction, and failures are rolled back and reported.
                                SysTransaction.TransStart(doc, "BGYTransaction");
                                //不处理已处理的后浇带
                                if (item.Name.Contains("后浇带_") || item.Name.Contains("膨胀加强带_"))
                                {
                                    SysTransaction.TransEnd();
                                    continue;
                                }

                                int offsetVal = Convert.ToInt32(item.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsValueString());
                                // The same coverage test as for foundations decides whether this
                                // slab lies flat under the shape.
                                Solid solid_floor = item.GetSolid(new Options());
                                Solid retSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solid_fill, solid_floor,
                                  BooleanOperationsType.Intersect);
                                PlanarFace topFace = null;
                                var IsComplete = true;
                                foreach (var face in retSolid.Faces)
                                {
                                    PlanarFace planarFace = face as PlanarFace;
                                    if (planarFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
                                    {
                                        topFace = planarFace;
                                        break;
                                    }
                                    if (planarFace.FaceNormal.AngleTo(XYZ.BasisZ) < Math.PI / 2)
                                    {
                                        IsComplete = false;
                                        break;
                                    }
                                }
                                if (!IsComplete)
                                {
                                    SysTransaction.TransEnd();
                                    continue;
                                }

                                var cl = topFace.GetEdgesAsCurveLoops().FirstOrDefault();

                                // Two outlines: at 0.3 m for the lowered slab and at 0.591 m for
                                // the cut that leaves the remaining cushion. No slab is created in
                                // the band between them.
                                CurveLoop filletOffsetLoop = CurveLoop.CreateViaOffset(cl, 0.3.UnitMeterToFt(), XYZ.BasisZ);
                                CurveLoop filletOffsetLoop2 = CurveLoop.CreateViaOffset(cl, 0.591.UnitMeterToFt(), XYZ.BasisZ);
                                List<CurveLoop> listOffsetLoop = new List<CurveLoop>();
                                List<CurveLoop> listOffsetLoop2 = new List<CurveLoop>();
                                CurveLoop curveLoop2 = new CurveLoop();
                                CurveLoop curveLoop4 = new CurveLoop();
                                foreach (Autodesk.Revit.DB.Curve curve in filletOffsetLoop)
                                {
                                    if (curve is Line)
                                    {
                                        Line line = Extension.LineZ(curve as Line, yOffsetBottom);
                                        curveLoop2.Append(line);
                                    }
                                }
                                foreach (Autodesk.Revit.DB.Curve curve in filletOffsetLoop2)
                                {
                                    if (curve is Line)
                                    {
                                        Line line = Extension.LineZ(curve as Line, yOffsetBottom);
                                        curveLoop4.Append(line);
                                    }
                                }
                                listOffsetLoop.Add(curveLoop2);
                                listOffsetLoop2.Add(curveLoop4);

                                // Cushion within the 0.3 m outline. A copy of it is created with
                                // the original type and then lowered.
                                var solid_goujian = GeometryCreationUtilities.CreateExtrusionGeometry(listOffsetLoop, XYZ.BasisZ, yOffsetTop - yOffsetBottom + 7);
                                var retSolid_goujian = BooleanOperationsUtils.ExecuteBooleanOperation(solid_goujian, solid_floor,
                                BooleanOperationsType.Intersect);


                                var floorType = (item as Autodesk.Revit.DB.Floor).FloorType;

                                // Again only the first loop of the upward face is used for the new
                                // slab outline.
                                var bottomFace = retSolid_goujian.Faces.OfType<PlanarFace>().FirstOrDefault(d => d.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, tolerance));
                                var floor_new = doc.Create.NewFoundationSlab(bottomFace.GetEdgesAsCurveLoops().FirstOrDefault().ToCurveArray(), floorType, level, true, XYZ.BasisZ);
                                BGYCommon.SysParameter offRoof = new BGYCommon.SysParameter(floor_new, "自标高的高度偏移");
                                BGYCommon.SysParameter flag = new BGYCommon.SysParameter(floor_new, "启用分析模型");
                                // The new slab's height offset is reduced by 0.25 m, converted to
                                // feet, when the named parameter exists.
                                if (offRoof.IsValid()) { offRoof.SetValue(offRoof.ToDouble() - 0.25.UnitMeterToFt()); }
                                if (flag.IsValid()) { flag.SetValue(0); }
                                flist_foundation.Add(floor_new);


                                // Cushion minus the 0.591 m prism. Each upward face loop becomes a
                                // remaining cushion piece.
                                var solid_goujian_cj = GeometryCreationUtilities.CreateExtrusionGeometry(listOffsetLoop2, XYZ.BasisZ, yOffsetTop - yOffsetBottom + 7);
                                var retSolid_goujian_cj = BooleanOperationsUtils.ExecuteBooleanOperation(solid_floor, solid_goujian_cj,
                                    BooleanOperationsType.Difference);
                                // Upward faces are matched within the shared tolerance, as in the
                                // foundation step.
                                foreach (var item2 in retSolid_goujian_cj.Faces.OfType<PlanarFace>().Where(w => w.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, tolerance)))
                                {
                                    foreach (var itemCl in item2.GetEdgesAsCurveLoops())
                                    {
                                        var floorCj = doc.Create.NewFoundationSlab(itemCl.ToCurveArray(), floorType, level, true, XYZ.BasisZ);
                                        BGYCommon.SysParameter flag2 = new BGYCommon.SysParameter(floorCj, "启用分析模型");
                                        if (flag2.IsValid()) { flag2.SetValue(0); }
                                        flist_foundation.Add(floorCj);

                                        // UnjoinGeometry opens its own transactions, so the
                                        // current one is closed first and a new one opened after,
                                        // keeping the End at 553 balanced.
                                        SysTransaction.TransEnd();
                                        UnjoinGeometry(doc, flist_foundation);
                                        SysTransaction.TransStart(doc, "BGYTransaction");
                                    }
                                }
                                // Queued like the foundations, so the cushion still exists when
                                // the slab-edge step queries it below.
                                deleteIds.Add(item.Id);
                                SysTransaction.TransEnd();
                            }
                            catch (Exception ex)
                            {
                                SysTransaction.RollBack();
                                new Dialog(ex.Message, "提示").ShowDialog();
                            }
                        }
                        //扣减垫层
                        foreach (var item in flist_foundation2)
                        {
                            try
                            {
                                // Slab edges are placed per leftover foundation piece, each in its
                                // own transaction. A failure is rolled back silently.
                                SysTransaction.TransStart(doc, "BGYTransaction");

                                var solid_floor = item.GetSolid(new Options() { DetailLevel = ViewDetailLevel.Fine, ComputeReferences = true });
                                // The piece's downward bottom face supplies the edge references
                                // for NewSlabEdge. ComputeReferences is set so those references
                                // exist.
                                var botomFace = solid_floor.Faces.OfType<PlanarFace>().FirstOrDefault(fa => fa.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ, tolerance));
                                // A 0.1 ft slab extruded downward from the bottom face detects
                                // cushion slabs directly below the piece.
                                Solid floorSolid = GeometryCreationUtilities.CreateExtrusionGeometry(botomFace.GetEdgesAsCurveLoops(), -XYZ.BasisZ, 0.1);

                                ElementIntersectsSolidFilter solidFilter2 = new ElementIntersectsSolidFilter(floorSolid);

                                // The search is restricted to the cushion slabs found for this
                                // pick. They have not been deleted yet because deletion waits
                                // until after this step.
                                IList<Element> list2 = new FilteredElementCollector(doc, floors.Select(s => s.Id).ToList()).WherePasses(solidFilter2).ToElements();
                                // A piece with no cushion below gets no edges.
                                if (list2 == null || list2.Count == 0) { SysTransaction.TransEnd(); continue; }

                                //筏板材质
                                var ele1_Mater = (item.FloorType as HostObjAttributes).GetCompoundStructure().GetMaterialId(0);
                                //垫层材质
                                var ele2_Mater = ((list2[0] as Autodesk.Revit.DB.Floor).FloorType as HostObjAttributes).GetCompoundStructure().GetMaterialId(0);

                                // Every edge of every bottom-face loop is tested individually.
                                var bottomEdges = botomFace.EdgeLoops.OfType<EdgeArray>().SelectMany(sm => sm.OfType<Edge>());
                                foreach (var edge in bottomEdges)
                                {
                                    // The edge midpoint is lifted or lowered to the picked shape's
                                    // height. The 2D distance to the shape boundary can then be
                                    // compared.
                                    XYZ middlePoint = edge.ComputeDerivatives(0.5).Origin + new XYZ(0, 0, (loop.FirstOrDefault() as Line).Origin.Z - (edge.AsCurve() as Line).Origin.Z);
                                    // Only edges lying 300 mm from some boundary curve get edges.
                                    // These are the edges created by the 0.3 m offset.
                                    if (loop.Any(a => Math.Abs(a.Project(middlePoint).Distance - 300.0.UnitMmToFt()) < tolerance))
                                    {
                                        var slabEdgeType = GetSlabEdgeType("BY_S_垫层_放坡_250x250");
                                        BGYCommon.SysParameter qs_cj = new SysParameter(slabEdgeType, "轮廓");
                                        // Each edge type is fetched or created by name. The
                                        // profile is reassigned only when the parameter's
                                        // displayed value differs from the expected family and
                                        // symbol.
                                        if (qs_cj.IsValid() && qs_cj.ToValueString() != "BY_S_轮廓_楼板边缘_垫层放坡 : 250x250") 
                                        { qs_cj.SetValue(lk1_id); }
                                        var slabEdgePX = doc.Create.NewSlabEdge(slabEdgeType, edge.Reference);
                                        // The material is set on the edge type rather than the
                                        // edge, so every edge of this type shares the cushion's
                                        // first-layer material.
                                        slabEdgePX.SlabEdgeType.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).Set(ele2_Mater);

                                        var slabEdgeType2 = GetSlabEdgeType("BY_S_底板_放坡_250x250");
                                        SysParameter qs_px = new SysParameter(slabEdgeType2, "轮廓");
                                        if (qs_px.IsValid() && qs_px.ToValueString() != "BY_S_轮廓_楼板边缘_底板放坡 : 250x250")
                                        { qs_px.SetValue(lk2_id); }
                                        // The second edge on the same reference uses the
                                        // foundation's first-layer material.
                                        var slabEdgePT = doc.Create.NewSlabEdge(slabEdgeType2, edge.Reference);
                                        slabEdgePT.SlabEdgeType.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).Set(ele1_Mater);
                                        // Flips the second edge horizontally on the shared
                                        // reference.
                                        slabEdgePT.HorizontalFlip();
                                    }
                                }

                                SysTransaction.TransEnd();
                            }
                            catch
                            {
                                SysTransaction.RollBack();
                            }
                        }
                    }
                    // Runs outside any transaction because UnjoinGeometry opens its own. It clears
                    // joins that the new slabs picked up on creation, before joining them
                    // explicitly below.
                    UnjoinGeometry(doc, flist_foundation);

                    SysTransaction.TransStart(doc, "BGYTransaction");

                    // Originals are removed only now, after every later step has read them.
                    doc.Delete(deleteIds);
                    doc.Regenerate();

                    // Runs only when a foundation transaction reported an overlap warning. It then
                    // checks whether strips actually overlap one another.
                    if (IsNeedDealCut)
                    {
                        bool IsNeedDealCut2 = false;
                        //获取所有后浇带（带合并）
                        List<Autodesk.Revit.DB.Floor> conEles = flist_foundation.Where(p => p.Name.Contains("后浇带_") || p.Name.Contains("膨胀加强带_")).ToList();
                        // Each strip slab is tested against all document elements meeting its
                        // first solid. A count above 1 means it meets at least one other strip
                        // besides itself.
                        foreach (Autodesk.Revit.DB.Floor checkOutItem in conEles)
                        {
                            try
                            {
                                ElementIntersectsSolidFilter solidFilterIn = new ElementIntersectsSolidFilter(checkOutItem.GetSolids().FirstOrDefault());
                                List<Element> conCheckOutEls = new FilteredElementCollector(doc).WherePasses(solidFilterIn).Where(p => (p.Name.Contains("后浇带_") || p.Name.Contains("膨胀加强带_"))).ToList();
                                if (conCheckOutEls.Count > 1)
                                {
                                    IsNeedDealCut2 = true;
                                    break;
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (IsNeedDealCut2)
                        {
                            // Overlaps are joined only after the user answers Yes. Otherwise the
                            // strips stay unjoined.
                            MessageBoxResult dr = System.Windows.MessageBox.Show("后浇带（膨胀加强带）存在重叠部分，是否扣减？", "操作提示", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                            bool isDealCut = dr == System.Windows.MessageBoxResult.Yes;
                            if (isDealCut)
                            {
                                //获取所有后浇带（带合并）
                                foreach (Autodesk.Revit.DB.Floor checkOutItem in conEles)
                                {
                                    try
                                    {
                                        ElementIntersectsSolidFilter solidFilterIn = new ElementIntersectsSolidFilter(checkOutItem.GetSolids().FirstOrDefault());
                                        List<Element> conCheckOutEls = new FilteredElementCollector(doc).WherePasses(solidFilterIn).Where(p => (p.Name.Contains("后浇带_") || p.Name.Contains("膨胀加强带_"))).ToList();
                                        if (conCheckOutEls.Count > 1)
                                        {
                                            DealCut(checkOutItem, conCheckOutEls);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }

                    }

                    doc.Regenerate();
                    // Every new slab is joined with each intersecting element that was not created
                    // in this pick. Failures per slab are ignored.
                    foreach (var item in flist_foundation)
                    {
                        try
                        {
                            ElementIntersectsSolidFilter solidFilterIn = new ElementIntersectsSolidFilter(item.GetSolids().FirstOrDefault());
                            List<Element> conIns = new FilteredElementCollector(doc).WherePasses(solidFilterIn).Where(p => !flist_foundation.Any(a => a.Id == p.Id)).ToList();
                            if (conIns.Count > 0)
                            {
                                DealCut(item, conIns);
                            }
                        }
                        catch
                        {
                        }
                    }
                    SysTransaction.TransEnd();

                    // Merges this pick's transactions into one undo step before the next pick
                    // starts a new group.
                    tg.Assimilate();
                    Dialog dlg2 = new Dialog("生成成功！", "提示");
                    dlg2.ShowDialog();
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                SysTransaction.RollBack();
                if (tg?.GetStatus() == TransactionStatus.Started)
                {
                    tg.RollBack();
                }
                new Dialog(ex.Message, "提示").ShowDialog();
            }
            finally
            {
                // Reopens the window modally whether the loop ended by cancel, error or success.
                MainView.ShowDialog();
            }
        }
        /// <summary>
        /// 处理两个楼板的裁剪关系
        /// </summary>
        /// <param name="ele1"></param>
        /// <param name="eles"></param>
        private void DealCut(Element ele1, List<Element> eles)
        {
            // Joins ele1 with every other element in the list. IsFront decides which element is
            // passed to JoinGeometry first, and failures on individual pairs are ignored.
            foreach (var itemCollEl in eles)
            {
                // The list can contain ele1 itself, because it comes from an intersection query
                // that includes the element.
                if (itemCollEl.Id.IntegerValue == ele1.Id.IntegerValue)
                {
                    continue;
                }
                try
                {
                    // When ele1 ranks at least as high, ele1 is passed first. Otherwise the other
                    // element is.
                    if (IsFront(ele1, itemCollEl))
                    {
                        JoinGeometryUtils.JoinGeometry(ele1.Document, ele1, itemCollEl);
                    }
                    else
                    {
                        JoinGeometryUtils.JoinGeometry(ele1.Document, itemCollEl, ele1);
                    }
                }
                catch
                {
                }
            }
        }
        private bool IsFront(Element ele1, Element ele2)
        {
            // Ranks by name substring: 墙 3, 梁 2, 板 1, anything else 0. The first match wins, so a
            // name containing both 墙 and 板 ranks 3.
            int e1level = ele1.Name.Contains("墙") ? 3 : ele1.Name.Contains("梁") ? 2 : ele1.Name.Contains("板") ? 1 : 0;
            int e2level = ele2.Name.Contains("墙") ? 3 : ele2.Name.Contains("梁") ? 2 : ele2.Name.Contains("板") ? 1 : 0;
            // Only a strictly higher rank for ele2 returns false. For example, 筏板 (1) against a
            // name containing 墙 (3) gives false, and ties give true.
            if (e2level > e1level) return false;
            return true;
        }
        /// <summary>
        /// 处理剪切关系
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="flist_foundation"></param>
        private void UnjoinGeometry(Document doc, List<Autodesk.Revit.DB.Floor> flist_foundation)
        {
            // Repeats passes until the first and the last floor in the list have no joins, or a
            // pass throws. Elements between them do not take part in the stop test.
            bool isFailed = false;
            // An empty list skips the loop, so no transaction is opened.
            while (!isFailed && flist_foundation.Count > 0 && (JoinGeometryUtils.GetJoinedElements(doc, flist_foundation.FirstOrDefault()).Count > 0 ||
                JoinGeometryUtils.GetJoinedElements(doc, flist_foundation.LastOrDefault()).Count > 0))
            {
                SysTransaction.TransStart(doc, "BGYTransaction");
                try
                {
                    // Each pass runs in its own transaction and unjoins every join of every floor
                    // in the list.
                    foreach (var item in flist_foundation)
                    {
                        var eles = JoinGeometryUtils.GetJoinedElements(doc, item);
                        if (eles.Count > 0)
                        {
                            foreach (var itemEle in eles)
                            {
                                JoinGeometryUtils.UnjoinGeometry(doc, item, doc.GetElement(itemEle));
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception in a pass stops further passes, but that pass's transaction is
                    // still regenerated and ended.
                    isFailed = true;
                }
                doc.Regenerate();
                SysTransaction.TransEnd();
            }
        }

        /// <summary>
        /// Stores the six form values on the project information in a dedicated transaction. IsPZD
        /// and IsZF2 are not stored because they are restored as the opposites of IsHJD and IsZF1.
        /// </summary>
        private void SaveConfig()
        {
            if (config == null)
            {
                config = new Models.CreateSpecialShapedPostPouringBeltSetting();
            }
            config.KSDJ = KSDJ;
            config.TQD = TQD;
            config.IsHJD = IsHJD;
            config.Prefix = Prefix;
            config.IsZF1 = IsZF1;
            config.JZFS = JZFS;
            SysTransaction.TransStart(cmdRvt.Doc, "保存数据");
            ConfigHelper.SetConfig<Models.CreateSpecialShapedPostPouringBeltSetting>(cmdRvt.Doc.ProjectInformation, config);
            SysTransaction.TransEnd();
        }

        /// <summary>
        /// Closing fires on every close, including the close button and the window's own close.
        /// </summary>
        private void Window_Closing(object sender, EventArgs e)
        {
            SaveConfig();
        }

        /// <summary>
        /// Loads each profile family from the program's Family folder, under a subfolder named by
        /// the Revit version number, when no family with that name exists yet. It must run inside a
        /// transaction.
        /// </summary>
        private void LoadFamilys()
        {
            // This query is lazy, so each Contains call below runs the collector again.
            IEnumerable<string> famNames = new FilteredElementCollector(cmdRvt.Doc).OfClass(typeof(Family)).Select(s => s.Name);
            if (!famNames.Contains("BY_S_轮廓_楼板边缘_底板放坡"))
            {
                string str = Path.Combine(FilePathUtils.GetBIMBrainProgramPath(), "Family", cmdRvt.App.VersionNumber, "BY_S_轮廓_楼板边缘_底板放坡.rfa");
                cmdRvt.Doc.LoadFamily(str, out Family fam);
            }
            if (!famNames.Contains("BY_S_轮廓_楼板边缘_垫层放坡"))
            {
                string str = Path.Combine(FilePathUtils.GetBIMBrainProgramPath(), "Family", cmdRvt.App.VersionNumber, "BY_S_轮廓_楼板边缘_垫层放坡.rfa");
                cmdRvt.Doc.LoadFamily(str, out Family fam);
            }
        }

        /// <summary>
        /// Returns the slab-edge type with this exact name. When none exists, the first
        /// SlabEdgeType in the document is duplicated under the name, so the copy starts with that
        /// type's profile and material until Main overwrites them.
        /// </summary>
        private SlabEdgeType GetSlabEdgeType(string typeName)
        {
            FilteredElementCollector fitArchitectCiv = new FilteredElementCollector(cmdRvt.Doc).OfClass(typeof(SlabEdgeType));
            SlabEdgeType slabEdgeType = null;
            var typeOld = fitArchitectCiv.FirstOrDefault(p => p.Name == typeName) as SlabEdgeType;
            if (typeOld != null)
            {
                slabEdgeType = typeOld;
            }
            else
            {
                slabEdgeType = fitArchitectCiv.FirstOrDefault().Duplicate(typeName) as SlabEdgeType;
            }
            return slabEdgeType;
        }


        /// <summary>
        /// Wraps a solid in a DirectShape of the generic model category so it becomes visible in
        /// the model. It must be called inside an open transaction.
        /// </summary>
        private void CreateSolid(Document doc, Solid solid)
        {
            GeometryObject[] go = new GeometryObject[1];
            go[0] = solid;
            DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            ds.SetShape(go);
        }
    }
}
