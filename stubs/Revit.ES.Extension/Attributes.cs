// 替身：Revit.ES.Extension（IRevitEntity 与 Schema/Field 特性），此处不提供 NuGet 包。
using System;

namespace Revit.ES.Extension
{
    /// <summary>
    /// 可存入扩展存储的实体（标记接口）
    /// </summary>
    public interface IRevitEntity
    {
    }
}

namespace Revit.ES.Extension.Attributes
{
    /// <summary>
    /// 实体类对应的架构
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SchemaAttribute : Attribute
    {
        public SchemaAttribute(string guid, string schemaName)
        {
            Guid = guid;
            SchemaName = schemaName;
        }

        public string Guid { get; }

        public string SchemaName { get; }

        public string Documentation { get; set; }
    }

    /// <summary>
    /// 要存入扩展存储的属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldAttribute : Attribute
    {
        public string Documentation { get; set; }
    }
}
