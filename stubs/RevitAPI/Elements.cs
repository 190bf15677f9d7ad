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
            get => name ?? Document.GetElement(TypeId)?.Name ?? string.Empty;
            internal set => name = value;
        }

        public Category Category { get; internal set; }

        public Location Location { get; protected set; }

        /// <summary>
        /// 视图专有图元所属的视图；模型图元为 InvalidElementId
        /// </summary>
        internal ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;

        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// 按名称找参数；没有时返回 null
        /// </summary>
        public Parameter LookupParameter(string name)
        {
            return parameters.FirstOrDefault(p => p.Name == name);
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return parameters.FirstOrDefault(p => p.BuiltInParameter == parameterId);
        }

        internal Parameter AddParameter(BuiltInParameter parameterId, string name, StorageType storageType)
        {
            Parameter parameter = new Parameter(this, name, storageType, parameterId);
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// 图元的几何：替身里只有设进来的形体（如 DirectShape.SetShape、基础底板的拉伸体）
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            // The options are ignored here, unlike Revit, where their detail level and reference
            // setting shape the geometry returned.
            return new GeometryElement(Shapes);
        }

        /// <summary>
        /// 由实体与位置点求出的包围盒；什么都没有时为 null
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view argument is ignored here, whereas Revit gives a box specific to that view
            // when one is passed and the model box for null.
            List<XYZ> points = Shapes.OfType<Solid>().SelectMany(s => s.ExtentPoints()).ToList();
            if (Location is LocationPoint lp)
            {
                points.Add(lp.Point);
            }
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
            // The name is not checked against existing types, so a taken name yields a second type
            // of that name here, whereas Revit throws.
            ElementType copy = (ElementType)CopyAsNew();
            copy.Name = name;
            return copy;
        }
    }

    internal enum StorageType
    {
        Integer,
        Double,
        String,
        ElementId
    }

    /// <summary>
    /// 参数：存一个值；存储类型不符或只读时 Set 返回 false。
    /// Double 参数按长度（内部为英尺）处理，显示值为取整的毫米
    /// </summary>
    public class Parameter
    {
        private readonly StorageType storageType;
        private Element element;
        private object value;

        internal Parameter(Element element, string name, StorageType storageType, BuiltInParameter? builtInParameter)
        {
            this.element = element;
            Name = name;
            this.storageType = storageType;
            BuiltInParameter = builtInParameter;
        }

        internal string Name { get; }

        internal BuiltInParameter? BuiltInParameter { get; }

        /// <summary>
        /// Never assigned here, so it is always false and Store refuses only on a storage type
        /// mismatch, while Revit marks some parameters read-only.
        /// </summary>
        public bool IsReadOnly { get; }

        internal Parameter CopyFor(Element element)
        {
            Parameter copy = (Parameter)MemberwiseClone();
            copy.element = element;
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
            if (IsReadOnly || type != storageType)
            {
                return false;
            }
            value = newValue;
            return true;
        }

        public double AsDouble()
        {
            return value is double d ? d : 0;
        }

        /// <summary>
        /// 显示值：长度为取整的毫米数；图元 Id 为所指图元的名称（族类型为“族名 : 类型名”）
        /// </summary>
        public string AsValueString()
        {
            switch (storageType)
            {
                case StorageType.Double:
                    // Always whole millimetres with no unit symbol here: a value of 1 foot becomes
                    // 304.8 and then "305". Revit formats by the document's unit settings.
                    return ((long)Math.Round(AsDouble() * 304.8)).ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return (value is int i ? i : 0).ToString(CultureInfo.InvariantCulture);
                case StorageType.String:
                    return value as string;
                default:
                    Element target = element.Document.GetElement(value as ElementId);
                    if (target == null)
                    {
                        return "<无>";
                    }
                    return target is FamilySymbol symbol ? symbol.FamilyName + " : " + symbol.Name : target.Name;
            }
        }

        /// <summary>
        /// 按显示值设置：长度按毫米读入
        /// </summary>
        public bool SetValueString(string text)
        {
            switch (storageType)
            {
                case StorageType.Double:
                    // Text is always read as millimetres in invariant culture here, whereas Revit
                    // parses it by the document's units.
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
        /// 点绕轴转动（右手定则）；轴为竖直时转角随之增减（轴朝下则反向）
        /// </summary>
        public override bool Rotate(Line axis, double angle)
        {
            XYZ k = axis.Direction, v = Point - axis.Origin;
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            Point = axis.Origin + v * cos + k.CrossProduct(v) * sin + k * (k.DotProduct(v) * (1 - cos));
            if (k.CrossProduct(XYZ.BasisZ).GetLength() <= XYZ.Tolerance)
            {
                Rotation = Curve.Mod(Rotation + angle * Math.Sign(k.Z), 2 * Math.PI);
            }
            return true;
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
