// 替身：Revit API（Autodesk.Revit.DB）的各类图元：标高、视图、族、楼板、填充区域、模型线、楼板边、标记、直接形体。
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 项目信息（文档新建时就有）
    /// </summary>
    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document)
        {
        }
    }

    public class Level : Element
    {
        public Level(Document document) : base(document)
        {
        }

        public double Elevation { get; set; }
    }

    public class Material : Element
    {
        public Material(Document document) : base(document)
        {
            Category = Category.GetCategory(document, BuiltInCategory.OST_Materials);
        }
    }

    /// <summary>
    /// 视图
    /// </summary>
    public class View : Element
    {
        protected View(Document document, XYZ viewDirection, Level genLevel) : base(document)
        {
            ViewDirection = viewDirection;
            GenLevel = genLevel;
        }

        public XYZ ViewDirection { get; }

        public Level GenLevel { get; }

        public SketchPlane SketchPlane { get; set; }
    }

    /// <summary>
    /// 平面视图：朝下看（ViewDirection 为 +Z），工作平面在其标高处
    /// </summary>
    public class ViewPlan : View
    {
        private readonly PlanViewRange viewRange;

        public ViewPlan(Document document, Level level = null) : base(document, XYZ.BasisZ, level)
        {
            SketchPlane = new SketchPlane(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, level?.Elevation ?? 0)));
            viewRange = new PlanViewRange(level?.Id ?? ElementId.InvalidElementId);
        }

        /// <summary>
        /// 视图范围（返回的即视图自身的范围，改它就改了视图）
        /// </summary>
        public PlanViewRange GetViewRange()
        {
            return viewRange;
        }
    }

    public class ViewSection : View
    {
        public ViewSection(Document document, XYZ viewDirection) : base(document, viewDirection, null)
        {
        }
    }

    public enum PlanViewPlane
    {
        CutPlane = 1,
        ViewDepthPlane = 4
    }

    /// <summary>
    /// 平面视图范围：各平面的标高与偏移；默认都在视图标高处、偏移 0
    /// </summary>
    public class PlanViewRange
    {
        private readonly Dictionary<PlanViewPlane, ElementId> levels = new Dictionary<PlanViewPlane, ElementId>();
        private readonly Dictionary<PlanViewPlane, double> offsets = new Dictionary<PlanViewPlane, double>();
        private readonly ElementId defaultLevel;

        internal PlanViewRange(ElementId defaultLevel)
        {
            this.defaultLevel = defaultLevel;
        }

        public ElementId GetLevelId(PlanViewPlane planViewPlane)
        {
            return levels.TryGetValue(planViewPlane, out ElementId id) ? id : defaultLevel;
        }

        public double GetOffset(PlanViewPlane planViewPlane)
        {
            return offsets.TryGetValue(planViewPlane, out double offset) ? offset : 0;
        }

        public void SetLevelId(PlanViewPlane planViewPlane, ElementId levelId)
        {
            levels[planViewPlane] = levelId;
        }

        public void SetOffset(PlanViewPlane planViewPlane, double offset)
        {
            offsets[planViewPlane] = offset;
        }
    }

    /// <summary>
    /// 工作平面
    /// </summary>
    public class SketchPlane : Element
    {
        private readonly Plane plane;

        internal SketchPlane(Document document, Plane plane) : base(document)
        {
            this.plane = plane;
        }

        public Plane GetPlane()
        {
            return plane;
        }
    }

    /// <summary>
    /// 族
    /// </summary>
    public class Family : Element
    {
        private readonly List<KeyValuePair<string, StorageType>> instanceParameters = new List<KeyValuePair<string, StorageType>>();

        public Family(Document document) : base(document)
        {
        }

        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id));
        }

        /// <summary>
        /// 替身：声明族的一个实例参数，此后放置的每个实例都带上它
        /// </summary>
        public void AddInstanceParameter(string name, StorageType storageType)
        {
            instanceParameters.Add(new KeyValuePair<string, StorageType>(name, storageType));
        }

        internal IEnumerable<KeyValuePair<string, StorageType>> InstanceParameters => instanceParameters;
    }

    /// <summary>
    /// 族类型
    /// </summary>
    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Family family) : base(family.Document)
        {
            FamilyId = family.Id;
            Category = family.Category;
        }

        internal ElementId FamilyId { get; }

        public Family Family => Document.GetElement(FamilyId) as Family;

        public string FamilyName => Family?.Name ?? string.Empty;

        public bool IsActive { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }

        /// <summary>
        /// 替身：族类型的几何（族坐标），其实例的几何为它变换到实例位置
        /// </summary>
        public void SetShape(IList<GeometryObject> shape)
        {
            Shapes = shape.ToList();
        }
    }

    /// <summary>
    /// 族实例：点位置，类别随族类型，带着族声明的实例参数
    /// </summary>
    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document, FamilySymbol symbol, XYZ location) : base(document)
        {
            ChangeTypeId(symbol.Id);
            Category = symbol.Category;
            Location = new LocationPoint(location, 0);
            foreach (KeyValuePair<string, StorageType> parameter in symbol.Family?.InstanceParameters ?? Enumerable.Empty<KeyValuePair<string, StorageType>>())
            {
                AddParameter(parameter.Key, parameter.Value);
            }
        }

        public FamilySymbol Symbol => Document.GetElement(GetTypeId()) as FamilySymbol;

        /// <summary>
        /// 族类型有几何时，加上一个 GeometryInstance：先绕 Z 转 Rotation，再移到位置点
        /// </summary>
        internal override IEnumerable<GeometryObject> GeometryObjects()
        {
            List<GeometryObject> symbolShapes = Symbol?.Shapes;
            if (symbolShapes == null || symbolShapes.Count == 0 || !(Location is LocationPoint lp))
            {
                return Shapes;
            }
            Transform transform = Transform.CreateTranslation(lp.Point) * Transform.CreateRotationAtPoint(XYZ.BasisZ, lp.Rotation, XYZ.Zero);
            return Shapes.Concat(new[] { new GeometryInstance(new GeometryElement(symbolShapes), transform) });
        }
    }

    /// <summary>
    /// 楼板：带“自标高的高度偏移”参数（0）
    /// </summary>
    public class Floor : Element
    {
        public Floor(Document document) : base(document)
        {
            Category = Category.GetCategory(document, BuiltInCategory.OST_Floors);
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "自标高的高度偏移", StorageType.Double).Set(0.0);
        }

        public FloorType FloorType => Document.GetElement(GetTypeId()) as FloorType;
    }

    /// <summary>
    /// 有构造层的类型
    /// </summary>
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure structure;

        protected HostObjAttributes(Document document, CompoundStructure structure) : base(document)
        {
            this.structure = structure;
        }

        /// <summary>
        /// 返回一份拷贝；改完要 SetCompoundStructure 才生效
        /// </summary>
        public CompoundStructure GetCompoundStructure()
        {
            return structure?.Copy();
        }

        public void SetCompoundStructure(CompoundStructure structure)
        {
            this.structure = structure?.Copy();
        }
    }

    /// <summary>
    /// 楼板类型：新建时只有一个厚度为 0 的结构层
    /// </summary>
    public class FloorType : HostObjAttributes
    {
        public FloorType(Document document)
            : base(document, CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer>
            {
                new CompoundStructureLayer(0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId)
            }))
        {
            Category = Category.GetCategory(document, BuiltInCategory.OST_Floors);
        }
    }

    public enum MaterialFunctionAssignment
    {
        None = 0,
        Structure = 1
    }

    /// <summary>
    /// 构造层
    /// </summary>
    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; set; }

        public MaterialFunctionAssignment Function { get; set; }

        public ElementId MaterialId { get; set; }

        /// <summary>
        /// 层号即其在构造中的序号
        /// </summary>
        public int LayerId { get; internal set; }
    }

    /// <summary>
    /// 构造：一列构造层，按层号（序号）读写
    /// </summary>
    public class CompoundStructure
    {
        private List<CompoundStructureLayer> layers = new List<CompoundStructureLayer>();

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers)
        {
            return new CompoundStructure { layers = layers.Select(CopyLayer).ToList() };
        }

        private static CompoundStructureLayer CopyLayer(CompoundStructureLayer layer)
        {
            return new CompoundStructureLayer(layer.Width, layer.Function, layer.MaterialId);
        }

        internal CompoundStructure Copy()
        {
            return CreateSimpleCompoundStructure(layers);
        }

        public IList<CompoundStructureLayer> GetLayers()
        {
            return layers.Select((l, i) =>
            {
                CompoundStructureLayer copy = CopyLayer(l);
                copy.LayerId = i;
                return copy;
            }).ToList();
        }

        /// <summary>
        /// 各层厚度之和
        /// </summary>
        public double GetWidth()
        {
            return layers.Sum(l => l.Width);
        }

        public void SetLayerWidth(int layerIdx, double width)
        {
            layers[layerIdx].Width = width;
        }

        public bool DeleteLayer(int layerIdx)
        {
            if (layerIdx < 0 || layerIdx >= layers.Count)
            {
                return false;
            }
            layers.RemoveAt(layerIdx);
            return true;
        }

        public ElementId GetMaterialId(int layerIdx)
        {
            return layers[layerIdx].MaterialId;
        }

        public void SetMaterialId(int layerIdx, ElementId materialId)
        {
            layers[layerIdx].MaterialId = materialId;
        }
    }

    /// <summary>
    /// 填充区域：视图专有，保存边界环
    /// </summary>
    public class FilledRegion : Element
    {
        private List<CurveLoop> boundaries = new List<CurveLoop>();

        private FilledRegion(Document document) : base(document)
        {
        }

        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            FilledRegion region = new FilledRegion(document) { OwnerViewId = viewId };
            region.ChangeTypeId(typeId);
            region.boundaries = boundaries.Select(l => CurveLoop.Create(l.ToList())).ToList();
            return region;
        }

        public IList<CurveLoop> GetBoundaries()
        {
            return boundaries.Select(l => CurveLoop.Create(l.ToList())).ToList();
        }

        internal override IEnumerable<XYZ> ExtentPoints()
        {
            return base.ExtentPoints().Concat(boundaries.SelectMany(l => l).SelectMany(c => c.Tessellate()));
        }
    }

    public class FilledRegionType : ElementType
    {
        public FilledRegionType(Document document) : base(document)
        {
        }
    }

    /// <summary>
    /// 线图元
    /// </summary>
    public class CurveElement : Element
    {
        protected CurveElement(Document document, Curve curve) : base(document)
        {
            GeometryCurve = curve;
        }

        public Curve GeometryCurve { get; set; }

        internal override IEnumerable<XYZ> ExtentPoints()
        {
            IEnumerable<XYZ> points = base.ExtentPoints();
            return GeometryCurve != null && (GeometryCurve.IsBound || GeometryCurve is Arc) ? points.Concat(GeometryCurve.Tessellate()) : points;
        }
    }

    public class ModelCurve : CurveElement
    {
        public ModelCurve(Document document, Curve curve) : base(document, curve)
        {
        }
    }

    /// <summary>
    /// 依附于主体边的放样（楼板边等）
    /// </summary>
    public class HostedSweep : Element
    {
        protected HostedSweep(Document document) : base(document)
        {
        }

        public bool HorizontalFlipped { get; private set; }

        public void HorizontalFlip()
        {
            HorizontalFlipped = !HorizontalFlipped;
        }
    }

    public class SlabEdge : HostedSweep
    {
        public SlabEdge(Document document) : base(document)
        {
        }

        public SlabEdgeType SlabEdgeType => Document.GetElement(GetTypeId()) as SlabEdgeType;
    }

    /// <summary>
    /// 楼板边类型：带“材质”和“轮廓”两个图元 Id 参数
    /// </summary>
    public class SlabEdgeType : ElementType
    {
        public SlabEdgeType(Document document) : base(document)
        {
            AddParameter(BuiltInParameter.MATERIAL_ID_PARAM, "材质", StorageType.ElementId).Set(ElementId.InvalidElementId);
            AddParameter("轮廓", StorageType.ElementId).Set(ElementId.InvalidElementId);
        }
    }

    public enum TagOrientation
    {
        Horizontal = 0
    }

    /// <summary>
    /// 标记：视图专有，记住所标的图元与标头位置
    /// </summary>
    public class IndependentTag : Element
    {
        private IndependentTag(Document document) : base(document)
        {
        }

        public ElementId TaggedLocalElementId { get; private set; }

        public XYZ TagHeadPosition { get; set; }

        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            IndependentTag tag = new IndependentTag(document) { OwnerViewId = ownerDBViewId, TaggedLocalElementId = referenceToTag.ElementId, TagHeadPosition = pnt };
            tag.ChangeTypeId(symbolId);
            return tag;
        }
    }

    /// <summary>
    /// 直接形体：几何为 SetShape 设进的对象
    /// </summary>
    public class DirectShape : Element
    {
        private DirectShape(Document document) : base(document)
        {
        }

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            return new DirectShape(document) { Category = Category.Of(categoryId) };
        }

        public void SetShape(IList<GeometryObject> shape)
        {
            Shapes = shape.ToList();
        }
    }
}
