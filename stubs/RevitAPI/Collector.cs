// 替身：Revit API（Autodesk.Revit.DB）的图元收集器与过滤器：在文档的图元上逐条筛选。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 图元收集器：按 Id 升序枚举文档中满足全部条件的图元
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<Func<Element, bool>> conditions = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// 视图中的图元：属于该视图的视图专有图元，加上所有模型图元（非类型、非视图、没有所属视图）
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            conditions.Add(e => e.OwnerViewId == viewId || (e.OwnerViewId == ElementId.InvalidElementId && !(e is ElementType) && !(e is View)));
        }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            HashSet<ElementId> ids = new HashSet<ElementId>(elementIds);
            conditions.Add(e => ids.Contains(e.Id));
        }

        private FilteredElementCollector Where(Func<Element, bool> condition)
        {
            conditions.Add(condition);
            return this;
        }

        /// <summary>
        /// 该类或其子类的图元
        /// </summary>
        public FilteredElementCollector OfClass(Type type)
        {
            return Where(type.IsInstanceOfType);
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            return Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)category);
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            return Where(e => e is ElementType);
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            return Where(e => !(e is ElementType));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            return Where(filter.PassesFilter);
        }

        public IList<Element> ToElements()
        {
            return this.ToList();
        }

        public IEnumerator<Element> GetEnumerator()
        {
            // With no condition added, this enumerates every element in the document, unlike
            // Revit, which throws InvalidOperationException when a collector with no filter
            // applied is iterated.
            return document.Elements.Where(e => conditions.All(c => c(e))).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 图元过滤器
    /// </summary>
    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    /// <summary>
    /// 包围盒与给定范围相交的图元。替身不求包围盒相交：没有图元通过
    /// </summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        public BoundingBoxIntersectsFilter(Outline outline)
        {
        }

        public override bool PassesFilter(Element element)
        {
            return false;
        }
    }

    /// <summary>
    /// 与实体相交的图元。实体求交不重建：没有图元通过
    /// </summary>
    public class ElementIntersectsSolidFilter : ElementFilter
    {
        public ElementIntersectsSolidFilter(Solid solid)
        {
        }

        public override bool PassesFilter(Element element)
        {
            return false;
        }
    }
}
