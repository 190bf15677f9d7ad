// 替身：Revit API 的文档（Autodesk.Revit.DB.Document、Autodesk.Revit.Creation.Document）、图元 Id 与类别：按 Id 保存图元的内存项目。
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 项目文档：按 Id（从 1 起）保存图元；新建时只有一个项目信息图元
    /// </summary>
    public class Document
    {
        private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        private int nextId = 1;

        /// <summary>
        /// 已连接几何的图元对
        /// </summary>
        internal readonly List<KeyValuePair<ElementId, ElementId>> Joins = new List<KeyValuePair<ElementId, ElementId>>();

        /// <summary>
        /// 替身构造：新的空项目
        /// </summary>
        public Document()
        {
            Application = new ApplicationServices.Application();
            Create = new Creation.Document(this);
            ProjectInformation = new ProjectInfo(this);
        }

        public ApplicationServices.Application Application { get; }

        public Creation.Document Create { get; }

        public ProjectInfo ProjectInformation { get; }

        /// <summary>
        /// 当前视图（由 UIDocument.ActiveView 设置）
        /// </summary>
        public View ActiveView { get; internal set; }

        internal ElementId Register(Element element)
        {
            ElementId id = new ElementId(nextId++);
            elements[id.IntegerValue] = element;
            return id;
        }

        /// <summary>
        /// 全部图元，按 Id 升序
        /// </summary>
        internal List<Element> Elements => elements.Values.ToList();

        public Element GetElement(ElementId id)
        {
            return id != null && elements.TryGetValue(id.IntegerValue, out Element element) ? element : null;
        }

        public Element GetElement(Reference reference)
        {
            return reference == null ? null : GetElement(reference.ElementId);
        }

        /// <summary>
        /// 删除图元及依附它的图元（类型的实例、族的类型）；返回删掉的全部 Id
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            // No open transaction is needed here, unlike Revit, which throws
            // ModificationOutsideTransactionException when elements are deleted outside a
            // transaction.
            List<ElementId> deleted = new List<ElementId>();
            Remove(GetElement(elementId), deleted);
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            List<ElementId> deleted = new List<ElementId>();
            foreach (ElementId id in elementIds.ToList())
            {
                Remove(GetElement(id), deleted);
            }
            return deleted;
        }

        private void Remove(Element element, List<ElementId> deleted)
        {
            if (element == null || !elements.Remove(element.Id.IntegerValue))
            {
                return;
            }
            deleted.Add(element.Id);
            Joins.RemoveAll(j => j.Key == element.Id || j.Value == element.Id);
            foreach (Element dependent in elements.Values.Where(e => e.TypeId == element.Id || (e as FamilySymbol)?.FamilyId == element.Id).ToList())
            {
                Remove(dependent, deleted);
            }
        }

        /// <summary>
        /// 载入族：加一个以文件名（不含扩展名）为名的族；同名族已在时返回 false 并给出它
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            // The file is never opened, so any path, even one that does not exist, yields a family
            // named after it; Revit loads the family from the file's contents.
            string name = Path.GetFileNameWithoutExtension(filename);
            family = elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (family != null)
            {
                return false;
            }
            family = new Family(this) { Name = name };
            return true;
        }

        /// <summary>
        /// 替身里没有要重新生成的东西
        /// </summary>
        public void Regenerate()
        {
        }
    }

    /// <summary>
    /// 图元 Id：按值比较
    /// </summary>
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory id) : this((int)id)
        {
        }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public static bool operator ==(ElementId a, ElementId b)
        {
            return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        }

        public static bool operator !=(ElementId a, ElementId b)
        {
            return !(a == b);
        }
    }

    /// <summary>
    /// 类别：Id 的整数值即 BuiltInCategory 的值
    /// </summary>
    public class Category
    {
        internal Category(BuiltInCategory categoryId)
        {
            Id = new ElementId(categoryId);
        }

        public ElementId Id { get; }
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Floors = -2000032,
        OST_GenericModel = -2000151,
        OST_Materials = -2000700,
        OST_StructuralFoundation = -2001300
    }

    public enum BuiltInParameter
    {
        FLOOR_HEIGHTABOVELEVEL_PARAM = -1001529,
        MATERIAL_ID_PARAM = -1001004
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using DBDocument = Autodesk.Revit.DB.Document;

    /// <summary>
    /// 文档的创建接口：每个 New… 都建出图元并存进文档
    /// </summary>
    public class Document
    {
        private readonly DBDocument document;

        internal Document(DBDocument document)
        {
            this.document = document;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            // The level and structural type are ignored, so the instance keeps only the symbol and
            // point, whereas Revit associates the new instance with the given level.
            return new FamilyInstance(document, symbol, location);
        }

        /// <summary>
        /// 基础底板：类别为结构基础；几何为轮廓移到标高处、向下拉伸类型厚度的实体
        /// </summary>
        public Floor NewFoundationSlab(CurveArray profile, FloorType floorType, Level level, bool structural, XYZ normal)
        {
            Floor floor = new Floor(document) { Category = new Category(BuiltInCategory.OST_StructuralFoundation), TypeId = floorType.Id };
            List<Curve> curves = profile.Cast<Curve>().ToList();
            if (curves.Count > 0)
            {
                double z = level?.Elevation ?? curves[0].GetEndPoint(0).Z;
                Transform toLevel = Transform.CreateTranslation(new XYZ(0, 0, z - curves[0].GetEndPoint(0).Z));
                CurveLoop loop = CurveLoop.Create(curves.Select(c => c.CreateTransformed(toLevel)).ToList());
                double thickness = floorType.GetCompoundStructure()?.GetWidth() ?? 0;
                floor.Shapes.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, -XYZ.BasisZ, thickness));
            }
            return floor;
        }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            // The sketch plane is ignored, so a curve lying outside it is accepted; Revit throws
            // ArgumentException when the curve is not in the sketch plane.
            return new ModelCurve(document, geometryCurve);
        }

        public SlabEdge NewSlabEdge(SlabEdgeType slabEdgeType, Reference slabEdge)
        {
            return new SlabEdge(document) { TypeId = slabEdgeType.Id };
        }
    }
}
