// 替身：Revit API 的其余部分：命令特性、应用服务、异常、结构类型、图元变换与几何连接工具，以及 Autodesk.Windows.ComponentManager。
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1
    }

    public enum RegenerationOption
    {
        Manual = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// Revit 应用（替身为 Revit 2022）
    /// </summary>
    public class Application
    {
        internal Application()
        {
        }

        public string VersionNumber => "2022";

        /// <summary>
        /// 视图背景色，默认白色
        /// </summary>
        public DB.Color BackgroundColor { get; set; } = new DB.Color(255, 255, 255);
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>
    /// 用户取消操作（如拾取时按 Esc）
    /// </summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        UnknownFraming = 5
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 颜色（RGB 各一字节）
    /// </summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// 镜像复制：替身只新建一个副本，不算镜像后的位置
        /// </summary>
        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane)
        {
            document.GetElement(elementToMirror)?.CopyAsNew();
        }
    }

    /// <summary>
    /// 几何连接：替身只记下哪些图元两两连接
    /// </summary>
    public static class JoinGeometryUtils
    {
        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            // A pair already joined, in either order, is left as it is here, whereas Revit throws.
            if (!document.Joins.Any(j => IsPair(j, firstElement.Id, secondElement.Id)))
            {
                document.Joins.Add(new KeyValuePair<ElementId, ElementId>(firstElement.Id, secondElement.Id));
            }
        }

        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            // A pair that is not joined is silently ignored here; Revit throws.
            document.Joins.RemoveAll(j => IsPair(j, firstElement.Id, secondElement.Id));
        }

        public static ICollection<ElementId> GetJoinedElements(Document document, Element element)
        {
            return document.Joins.Where(j => j.Key == element.Id || j.Value == element.Id)
                .Select(j => j.Key == element.Id ? j.Value : j.Key).ToList();
        }

        private static bool IsPair(KeyValuePair<ElementId, ElementId> join, ElementId a, ElementId b)
        {
            return (join.Key == a && join.Value == b) || (join.Key == b && join.Value == a);
        }
    }
}

namespace Autodesk.Windows
{
    /// <summary>
    /// Revit 主窗口的句柄（替身没有主窗口，为 IntPtr.Zero）
    /// </summary>
    public static class ComponentManager
    {
        public static IntPtr ApplicationWindow { get; } = IntPtr.Zero;
    }
}
