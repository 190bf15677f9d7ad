/*
 * Builds an ISelectionFilter from delegates for Revit pick operations. An element passes when
 * allowElement is null or returns true. A reference uses allowReference when one is given;
 * otherwise the element it points to is resolved through the stored document and tested with the
 * same element rule.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace SelectionFilterHelper
{
    /// <summary>
    /// 由委托构造选择过滤器
    /// </summary>
    public static class SelectionFilterHelper
    {
        /// <summary>
        /// allowReference 为 null 时，引用随其图元是否被 allowElement 接受
        /// </summary>
        public static ISelectionFilter GetSelectionFilter(Document doc, Func<Element, bool> allowElement, Func<Reference, bool> allowReference)
        {
            return new DelegateSelectionFilter(doc, allowElement, allowReference);
        }

        private class DelegateSelectionFilter : ISelectionFilter
        {
            private readonly Document doc;
            private readonly Func<Element, bool> allowElement;
            private readonly Func<Reference, bool> allowReference;

            public DelegateSelectionFilter(Document doc, Func<Element, bool> allowElement, Func<Reference, bool> allowReference)
            {
                this.doc = doc;
                this.allowElement = allowElement;
                this.allowReference = allowReference;
            }

            public bool AllowElement(Element elem)
            {
                return allowElement == null || allowElement(elem);
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                // With only allowElement set, a face or edge on an accepted element can be picked,
                // and one on a rejected element cannot.
                return allowReference != null ? allowReference(reference) : AllowElement(doc.GetElement(reference));
            }
        }
    }
}
