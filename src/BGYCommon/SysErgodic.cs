/*
 * Collects elements from a whole document, or only those visible in one view, by class or by
 * built-in category. It also wraps a named parameter for reading and writing and finds a material
 * by name. Both ErgodicElement overloads share Collector, which switches to the view-scoped
 * collector when a view is given.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BGYCommon
{
    /// <summary>
    /// 遍历文档（或某个视图）中的图元
    /// </summary>
    public static class SysErgodic
    {
        /// <summary>
        /// 类型为 T 的图元；view 为 null 时遍历整个文档
        /// </summary>
        public static List<T> ErgodicElement<T>(Document doc, View view) where T : Element
        {
            return Collector(doc, view).OfClass(typeof(T)).Cast<T>().ToList();
        }

        /// <summary>
        /// 某类别的图元（不含类型）；view 为 null 时遍历整个文档
        /// </summary>
        public static List<Element> ErgodicElement(Document doc, BuiltInCategory category, View view)
        {
            // Element types are filtered out here, so only instances are returned; the generic
            // overload applies no such filter.
            return Collector(doc, view).OfCategory(category).WhereElementIsNotElementType().ToElements().ToList();
        }

        private static FilteredElementCollector Collector(Document doc, View view)
        {
            // The view-scoped collector yields only the elements visible in that view.
            return view == null ? new FilteredElementCollector(doc) : new FilteredElementCollector(doc, view.Id);
        }
    }

    /// <summary>
    /// 按名称取图元参数并读写
    /// </summary>
    public class SysParameter
    {
        private readonly Parameter parameter;

        public SysParameter(Element element, string parameterName)
        {
            parameter = element?.LookupParameter(parameterName);
        }

        /// <summary>
        /// 参数存在且可写
        /// </summary>
        public bool IsValid()
        {
            return parameter != null && !parameter.IsReadOnly;
        }

        public void SetValue(string value)
        {
            // Revit accepts parameter writes only inside an open transaction.
            parameter.Set(value);
        }

        public void SetValue(int value)
        {
            parameter.Set(value);
        }

        public void SetValue(double value)
        {
            parameter.Set(value);
        }

        public void SetValue(ElementId value)
        {
            parameter.Set(value);
        }

        public double ToDouble()
        {
            return parameter.AsDouble();
        }

        public string ToValueString()
        {
            return parameter.AsValueString();
        }
    }

    /// <summary>
    /// 楼板相关
    /// </summary>
    public static class SysFloor
    {
        /// <summary>
        /// 按名称找混凝土材质；没有时返回 null
        /// </summary>
        public static Material GetConcMaterial(Document doc, string materialName)
        {
            return doc.GetFirstElement<Material>(materialName);
        }
    }
}
