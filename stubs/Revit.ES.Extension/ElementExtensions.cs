// 替身：Revit.ES.Extension 的实体读写：把 [Field] 属性按 [Schema] 的 GUID 存到 Revit 元素的扩展存储。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Revit.ES.Extension.Attributes;

namespace Revit.ES.Extension
{
    /// <summary>
    /// 元素上实体的读写。简单值原样保存；嵌套实体存为 Entity；列表存为 IList&lt;object&gt;（元素为值或 Entity）
    /// </summary>
    public static class ElementExtensions
    {
        public static void SetEntity(this Element element, IRevitEntity entity)
        {
            element.SetEntity(ToEntity(entity));
        }

        /// <summary>
        /// 读出 T；元素上没有 T 的架构的数据时返回 null
        /// </summary>
        public static T GetEntity<T>(this Element element) where T : class, IRevitEntity, new()
        {
            Entity entity = element.GetEntity(GetSchema(typeof(T)));
            return entity != null && entity.IsValid() ? (T)FromEntity(entity, typeof(T)) : null;
        }

        private static Schema GetSchema(Type type)
        {
            SchemaAttribute attribute = type.GetCustomAttribute<SchemaAttribute>();
            // The schema built here has only the GUID and name from [Schema] and declares no
            // fields, whereas Revit.ES.Extension adds a field for each [Field] property when it
            // builds the schema.
            return new SchemaBuilder(new Guid(attribute.Guid)).SetSchemaName(attribute.SchemaName).Finish();
        }

        private static IEnumerable<PropertyInfo> GetFields(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.IsDefined(typeof(FieldAttribute)));
        }

        private static Entity ToEntity(IRevitEntity source)
        {
            Entity entity = new Entity(GetSchema(source.GetType()));
            foreach (PropertyInfo property in GetFields(source.GetType()))
            {
                object value = property.GetValue(source);
                value = value is IList list ? list.Cast<object>().Select(ToStored).ToList() : ToStored(value);
                if (value != null)
                {
                    entity.Set(property.Name, value);
                }
            }
            return entity;
        }

        private static object ToStored(object value)
        {
            return value is IRevitEntity nested ? ToEntity(nested) : value;
        }

        private static object FromEntity(Entity entity, Type type)
        {
            object target = Activator.CreateInstance(type);
            foreach (PropertyInfo property in GetFields(type))
            {
                object value = entity.Get<object>(property.Name);
                if (value is IList<object> stored)
                {
                    Type itemType = GetItemType(property.PropertyType);
                    Type listType = property.PropertyType.IsInterface ? typeof(List<>).MakeGenericType(itemType) : property.PropertyType;
                    IList list = (IList)Activator.CreateInstance(listType);
                    foreach (object item in stored)
                    {
                        list.Add(FromStored(item, itemType));
                    }
                    property.SetValue(target, list);
                }
                else if (value != null)
                {
                    property.SetValue(target, FromStored(value, property.PropertyType));
                }
            }
            return target;
        }

        private static object FromStored(object value, Type type)
        {
            return value is Entity nested ? FromEntity(nested, type) : value;
        }

        /// <summary>
        /// 列表属性的元素类型（取自 IList&lt;T&gt;）
        /// </summary>
        private static Type GetItemType(Type listType)
        {
            return new[] { listType }.Concat(listType.GetInterfaces())
                .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>))
                .GetGenericArguments()[0];
        }
    }
}
