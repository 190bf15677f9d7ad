// 替身：Revit API（Autodesk.Revit.DB）的图元基类、类型、参数、位置与引用。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 图元：建出时即以新 Id 存进文档
    /// </summary>
    public class Element
    {
        private string name;
        private List<Parameter> parameters = new List<Parameter>();
        private Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        private ElementId typeId = ElementId.InvalidElementId;

        /// <summary>
        /// 图元自身的几何对象（get_Geometry 返回它们）
        /// </summary>
        internal List<GeometryObject> Shapes = new List<GeometryObject>();

        protected Element(Document document)
        {
            Document = document;
            Id = document.Register(this);
        }

        public Document Document { get; }

        public ElementId Id { get; private set; }

        /// <summary>
        /// 没有单独起名时为其类型的名称（实例的名称即类型名）
        /// </summary>
        public string Name
        {
            get => name ?? Document.GetElement(typeId)?.Name ?? string.Empty;
            set => name = value;
        }

        /// <summary>
        /// 类别（setter 为替身所加，用 Category.GetCategory 取得）
        /// </summary>
        public Category Category { get; set; }

        public Location Location { get; protected set; }

        /// <summary>
        /// 视图专有图元所属的视图；模型图元为 InvalidElementId
        /// </summary>
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;

        public ElementId GetTypeId()
        {
            return typeId;
        }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            this.typeId = typeId ?? ElementId.InvalidElementId;
            return Id;
        }

        /// <summary>
        /// 按名称找参数；没有时返回 null
        /// </summary>
        public Parameter LookupParameter(string name)
        {
            return parameters.FirstOrDefault(p => p.Definition.Name == name);
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return parameters.FirstOrDefault(p => p.BuiltInParameter == parameterId);
        }

        /// <summary>
        /// 替身：给图元定义一个参数（已有同名参数时返回它）
        /// </summary>
        public Parameter AddParameter(string name, StorageType storageType)
        {
            return LookupParameter(name) ?? Add(new Parameter(this, name, storageType, null));
        }

        internal Parameter AddParameter(BuiltInParameter parameterId, string name, StorageType storageType)
        {
            return get_Parameter(parameterId) ?? Add(new Parameter(this, name, storageType, parameterId));
        }

        private Parameter Add(Parameter parameter)
        {
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// 图元的几何：替身里只有设进来的形体（如 DirectShape.SetShape、基础底板的拉伸体、族类型的 SetShape）
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            return new GeometryElement(GeometryObjects());
        }

        internal virtual IEnumerable<GeometryObject> GeometryObjects()
        {
            return Shapes;
        }

        /// <summary>
        /// 由几何、位置点（及曲线、边界）求出的包围盒；什么都没有时为 null
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            List<XYZ> points = ExtentPoints().ToList();
            if (points.Count == 0)
            {
                return null;
            }
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        internal virtual IEnumerable<XYZ> ExtentPoints()
        {
            List<XYZ> points = GeometryObjects().SelectMany(GeometryPoints).ToList();
            if (Location is LocationPoint lp)
            {
                points.Add(lp.Point);
            }
            return points;
        }

        private static IEnumerable<XYZ> GeometryPoints(GeometryObject obj)
        {
            switch (obj)
            {
                case Solid solid:
                    return solid.ExtentPoints();
                case Curve curve when curve.IsBound || curve is Arc:
                    return curve.Tessellate();
                case GeometryInstance instance:
                    return instance.GetInstanceGeometry().SelectMany(GeometryPoints);
                default:
                    return Enumerable.Empty<XYZ>();
            }
        }

        /// <summary>
        /// 取扩展存储；该架构下没有数据时返回无效的 Entity
        /// </summary>
        public Entity GetEntity(Schema schema)
        {
            return entities.TryGetValue(schema.GUID, out Entity entity) ? entity : new Entity();
        }

        /// <summary>
        /// 按实体架构的 GUID 存入
        /// </summary>
        public void SetEntity(Entity entity)
        {
            entities[entity.Schema.GUID] = entity;
        }

        /// <summary>
        /// 复制出一个新图元（新 Id，参数、存储、几何各自一份）
        /// </summary>
        internal Element CopyAsNew()
        {
            Element copy = (Element)MemberwiseClone();
            copy.Id = Document.Register(copy);
            copy.parameters = parameters.Select(p => p.CopyFor(copy)).ToList();
            copy.entities = new Dictionary<Guid, Entity>(entities);
            copy.Shapes = new List<GeometryObject>(Shapes);
            if (Location is LocationPoint lp)
            {
                copy.Location = new LocationPoint(lp.Point, lp.Rotation);
            }
            return copy;
        }
    }

    /// <summary>
    /// 类型图元
    /// </summary>
    public class ElementType : Element
    {
        protected ElementType(Document document) : base(document)
        {
        }

        /// <summary>
        /// 复制出名为 name 的新类型
        /// </summary>
        public ElementType Duplicate(string name)
        {
            ElementType copy = (ElementType)CopyAsNew();
            copy.Name = name;
            return copy;
        }
    }

    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId
    }

    /// <summary>
    /// 参数的定义（名称）
    /// </summary>
    public class Definition
    {
        internal Definition(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// 参数：存一个值；存储类型不符或只读时 Set 返回 false。
    /// Double 参数按长度（内部为英尺）处理，显示值为取整的毫米
    /// </summary>
    public class Parameter
    {
        private object value;

        internal Parameter(Element element, string name, StorageType storageType, BuiltInParameter? builtInParameter)
        {
            Element = element;
            Definition = new Definition(name);
            StorageType = storageType;
            BuiltInParameter = builtInParameter;
        }

        public Element Element { get; private set; }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        internal BuiltInParameter? BuiltInParameter { get; }

        public bool HasValue { get; private set; }

        /// <summary>
        /// setter 为替身所加
        /// </summary>
        public bool IsReadOnly { get; set; }

        internal Parameter CopyFor(Element element)
        {
            Parameter copy = (Parameter)MemberwiseClone();
            copy.Element = element;
            return copy;
        }

        public bool Set(string value)
        {
            return Store(StorageType.String, value);
        }

        public bool Set(double value)
        {
            return Store(StorageType.Double, value);
        }

        public bool Set(int value)
        {
            return Store(StorageType.Integer, value);
        }

        public bool Set(ElementId value)
        {
            return Store(StorageType.ElementId, value ?? ElementId.InvalidElementId);
        }

        private bool Store(StorageType type, object newValue)
        {
            if (IsReadOnly || type != StorageType)
            {
                return false;
            }
            value = newValue;
            HasValue = true;
            return true;
        }

        public string AsString()
        {
            return StorageType == StorageType.String ? value as string : null;
        }

        public double AsDouble()
        {
            return value is double d ? d : 0;
        }

        public int AsInteger()
        {
            return value is int i ? i : 0;
        }

        public ElementId AsElementId()
        {
            return value as ElementId ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// 显示值：长度为取整的毫米数；图元 Id 为所指图元的名称（族类型为“族名 : 类型名”）
        /// </summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    return ((long)Math.Round(AsDouble() * 304.8)).ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.String:
                    return AsString();
                case StorageType.ElementId:
                    Element target = Element.Document.GetElement(AsElementId());
                    if (target == null)
                    {
                        return "<无>";
                    }
                    return target is FamilySymbol symbol ? symbol.FamilyName + " : " + symbol.Name : target.Name;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 按显示值设置：长度按毫米读入
        /// </summary>
        public bool SetValueString(string text)
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double mm) && Set(mm / 304.8);
                case StorageType.Integer:
                    return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) && Set(i);
                case StorageType.String:
                    return Set(text);
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// 图元的位置
    /// </summary>
    public abstract class Location
    {
        public virtual bool Move(XYZ translation)
        {
            return false;
        }

        public virtual bool Rotate(Line axis, double angle)
        {
            return false;
        }
    }

    /// <summary>
    /// 点位置：点与绕竖轴的转角（0 到 2π）
    /// </summary>
    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point, double rotation)
        {
            Point = point;
            Rotation = rotation;
        }

        public XYZ Point { get; set; }

        public double Rotation { get; private set; }

        public override bool Move(XYZ translation)
        {
            Point += translation;
            return true;
        }

        /// <summary>
        /// 点绕轴转动；轴为竖直时转角随之增减（轴朝下则反向）
        /// </summary>
        public override bool Rotate(Line axis, double angle)
        {
            XYZ direction = axis.Direction;
            Point = Transform.CreateRotationAtPoint(direction, angle, axis.Origin).OfPoint(Point);
            if (direction.CrossProduct(XYZ.BasisZ).GetLength() <= XYZ.Tolerance)
            {
                Rotation = Curve.Mod(Rotation + angle * Math.Sign(direction.Z), 2 * Math.PI);
            }
            return true;
        }

        internal void Mirror(Plane plane)
        {
            XYZ facing = new XYZ(Math.Cos(Rotation), Math.Sin(Rotation), 0);
            XYZ mirrored = plane.Mirror(Point + facing) - plane.Mirror(Point);
            Point = plane.Mirror(Point);
            if (Math.Abs(plane.Normal.Z) <= XYZ.Tolerance)
            {
                Rotation = Curve.Mod(Math.Atan2(mirrored.Y, mirrored.X), 2 * Math.PI);
            }
        }
    }

    /// <summary>
    /// 对图元的引用
    /// </summary>
    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = element.Id;
        }

        public ElementId ElementId { get; }
    }
}
