// 替身：Revit API 的扩展存储（Autodesk.Revit.DB.ExtensibleStorage），只保留 ConfigHelper 经 Revit.ES.Extension 用到的部分。
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// 架构：以 GUID 标识
    /// </summary>
    public class Schema
    {
        internal Schema(Guid guid)
        {
            GUID = guid;
        }

        public Guid GUID { get; }
    }

    /// <summary>
    /// 架构生成器（替身不记架构名）
    /// </summary>
    public class SchemaBuilder
    {
        private readonly Guid guid;

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        public SchemaBuilder SetSchemaName(string name)
        {
            return this;
        }

        public Schema Finish()
        {
            return new Schema(guid);
        }
    }

    /// <summary>
    /// 实体：按字段名保存的值（值可以是简单值、Entity 或它们的列表）
    /// </summary>
    public class Entity
    {
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        internal Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public T Get<T>(string fieldName)
        {
            return fields.TryGetValue(fieldName, out object value) && value is T t ? t : default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            // Any field name is accepted here, unlike Revit, which throws when the entity's schema
            // does not define the field.
            fields[fieldName] = value;
        }
    }
}
