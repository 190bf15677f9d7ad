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
        private Level(Document document) : base(document)
        {
        }

        /// <summary>
        /// Never assigned here, so it always reads 0, unlike a Revit level's real elevation.
        /// </summary>
        public double Elevation { get; }
    }

    public class Material : Element
    {
        private Material(Document document) : base(document)
        {
        }
    }

    /// <summary>
    /// 视图
    /// </summary>
    public class View : Element
    {
        protected View(Document document, XYZ viewDirection) : base(document)
        {
            ViewDirection = viewDirection;
        }

        public XYZ ViewDirection { get; }

        /// <summary>
        /// GenLevel and SketchPlane are never assigned here, so both stay null.
        /// </summary>
        public Level GenLevel { get; }

        public SketchPlane SketchPlane { get; }
    }

    /// <summary>
    /// 平面视图：朝下看（ViewDirection 为 +Z）
    /// </summary>
    public class ViewPlan : View
    {
        public ViewPlan(Document document) : base(document, XYZ.BasisZ)
        {
        }

        public PlanViewRange GetViewRange()
        {
            return new PlanViewRange();
        }
    }

    public class ViewSection : View
    {
        private ViewSection(Document document) : base(document, null)
        {
        }
    }

    public enum PlanViewPlane
    {
        CutPlane = 1,
        ViewDepthPlane = 4
    }

    /// <summary>
    /// 平面视图范围：替身的平面视图没有标高，各平面都是无效标高、偏移 0
    /// </summary>
    public class PlanViewRange
    {
        public ElementId GetLevelId(PlanViewPlane planViewPlane)
        {
            return ElementId.InvalidElementId;
        }

        public double GetOffset(PlanViewPlane planViewPlane)
        {
            return 0;
        }
    }

    /// <summary>
    /// 工作平面
    /// </summary>
    public class SketchPlane : Element
    {
        private SketchPlane(Document document) : base(document)
        {
        }
    }

    /// <summary>
    /// 族
    /// </summary>
    public class Family : Element
    {
        internal Family(Document document) : base(document)
        {
        }

        public ISet<ElementId> GetFamilySymbolIds()
        {
            return new HashSet<ElementId>(Document.Elements.OfType<FamilySymbol>().Where(s => s.FamilyId == Id).Select(s => s.Id));
        }
    }

    /// <summary>
    /// 族类型
    /// </summary>
    public class FamilySymbol : ElementType
    {
        private FamilySymbol(Family family) : base(family.Document)
        {
            FamilyId = family.Id;
        }

        internal ElementId FamilyId { get; }

        public string FamilyName => Document.GetElement(FamilyId)?.Name ?? string.Empty;

        public bool IsActive { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }
    }

    /// <summary>
    /// 族实例：点位置，类别随族类型
    /// </summary>
    public class FamilyInstance : Element
    {
        internal FamilyInstance(Document document, FamilySymbol symbol, XYZ location) : base(document)
        {
            TypeId = symbol.Id;
            Category = symbol.Category;
            Location = new LocationPoint(location, 0);
        }

        public FamilySymbol Symbol => Document.GetElement(TypeId) as FamilySymbol;
    }

    /// <summary>
    /// 楼板：带“自标高的高度偏移”参数（0）
    /// </summary>
    public class Floor : Element
    {
        public Floor(Document document) : base(document)
        {
            Category = new Category(BuiltInCategory.OST_Floors);
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "自标高的高度偏移", StorageType.Double).Set(0.0);
        }

        public FloorType FloorType => Document.GetElement(TypeId) as FloorType;
    }

    /// <summary>
    /// 有构造层的类型
    /// </summary>
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure structure;

        protected HostObjAttributes(Document document) : base(document)
        {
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

    public class FloorType : HostObjAttributes
    {
        private FloorType(Document document) : base(document)
        {
        }
    }

    /// <summary>
    /// 构造层
    /// </summary>
    public class CompoundStructureLayer
    {
        internal CompoundStructureLayer(double width, ElementId materialId)
        {
            Width = width;
            MaterialId = materialId;
        }

        internal double Width { get; set; }

        internal ElementId MaterialId { get; set; }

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

        private static CompoundStructureLayer CopyLayer(CompoundStructureLayer layer)
        {
            return new CompoundStructureLayer(layer.Width, layer.MaterialId);
        }

        internal CompoundStructure Copy()
        {
            return new CompoundStructure { layers = layers.Select(CopyLayer).ToList() };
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
        internal double GetWidth()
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
            // Neither the boundaries nor the view are checked here; Revit throws for loops that
            // cannot bound a region or for a view that cannot hold one.
            return new FilledRegion(document)
            {
                OwnerViewId = viewId,
                TypeId = typeId,
                boundaries = boundaries.Select(l => CurveLoop.Create(l.ToList())).ToList()
            };
        }

        public IList<CurveLoop> GetBoundaries()
        {
            return boundaries.Select(l => CurveLoop.Create(l.ToList())).ToList();
        }
    }

    public class FilledRegionType : ElementType
    {
        private FilledRegionType(Document document) : base(document)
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

        public Curve GeometryCurve { get; }
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document document, Curve curve) : base(document, curve)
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

        /// <summary>
        /// 替身的放样没有轮廓几何，翻转不改变什么
        /// </summary>
        public void HorizontalFlip()
        {
        }
    }

    public class SlabEdge : HostedSweep
    {
        internal SlabEdge(Document document) : base(document)
        {
        }

        public SlabEdgeType SlabEdgeType => Document.GetElement(TypeId) as SlabEdgeType;
    }

    public class SlabEdgeType : ElementType
    {
        private SlabEdgeType(Document document) : base(document)
        {
        }
    }

    public enum TagOrientation
    {
        Horizontal = 0
    }

    /// <summary>
    /// 标记：视图专有
    /// </summary>
    public class IndependentTag : Element
    {
        private IndependentTag(Document document) : base(document)
        {
        }

        public static IndependentTag Create(Document document, ElementId symbolId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            // The reference, leader flag, orientation and point are ignored here, so the tag
            // records no tagged element or head position, unlike Revit.
            return new IndependentTag(document) { OwnerViewId = ownerDBViewId, TypeId = symbolId };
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
            // Any category is accepted here; Revit throws for a category that DirectShape does not
            // allow.
            return new DirectShape(document) { Category = new Category((BuiltInCategory)categoryId.IntegerValue) };
        }

        public void SetShape(IList<GeometryObject> shape)
        {
            Shapes = shape.ToList();
        }
    }
}
