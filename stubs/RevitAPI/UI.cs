// 替身：Revit API 的界面部分（Autodesk.Revit.UI、.UI.Selection）：命令入口、界面文档与视图、用户拾取（预先排好的拾取队列）。
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// 屏幕矩形（像素）
    /// </summary>
    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public enum Result
    {
        /// <summary>
        /// Only Succeeded exists here; Revit's Result also has Failed and Cancelled.
        /// </summary>
        Succeeded = 0
    }

    /// <summary>
    /// 图元集合（命令出错时让 Revit 高亮的图元）
    /// </summary>
    public class ElementSet
    {
    }

    /// <summary>
    /// 命令运行时 Revit 交给命令的数据
    /// </summary>
    public class ExternalCommandData
    {
        /// <summary>
        /// 替身构造
        /// </summary>
        public ExternalCommandData(UIApplication app)
        {
            Application = app;
        }

        public UIApplication Application { get; }
    }

    /// <summary>
    /// 界面应用
    /// </summary>
    public class UIApplication
    {
        /// <summary>
        /// 替身构造：以 uidoc 为当前文档
        /// </summary>
        public UIApplication(UIDocument uidoc)
        {
            ActiveUIDocument = uidoc;
        }

        public UIDocument ActiveUIDocument { get; }

        public ApplicationServices.Application Application => ActiveUIDocument.Document.Application;
    }

    /// <summary>
    /// 界面文档：选择、当前视图与打开的视图窗口
    /// </summary>
    public class UIDocument
    {
        private readonly List<UIView> openViews = new List<UIView>();

        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Autodesk.Revit.UI.Selection.Selection(document);
            Open(document.ActiveView);
        }

        public Document Document { get; }

        public Autodesk.Revit.UI.Selection.Selection Selection { get; }

        /// <summary>
        /// 设置时激活视图（第一次激活时为它开一个视图窗口）
        /// </summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                Document.ActiveView = value;
                Open(value);
            }
        }

        /// <summary>
        /// 每个激活过的视图一个窗口
        /// </summary>
        public IList<UIView> GetOpenUIViews()
        {
            return openViews.ToList();
        }

        private void Open(View view)
        {
            if (view != null && !openViews.Any(v => v.ViewId == view.Id))
            {
                openViews.Add(new UIView(view.Id));
            }
        }
    }

    /// <summary>
    /// 视图窗口：替身的窗口固定为矩形 0,0,800,600，可见模型范围的两角为 (0,0,0)、(80,60,0)
    /// </summary>
    public class UIView
    {
        internal UIView(ElementId viewId)
        {
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        public Rectangle GetWindowRectangle()
        {
            return new Rectangle(0, 0, 800, 600);
        }

        /// <summary>
        /// 左下角与右上角
        /// </summary>
        public IList<XYZ> GetZoomCorners()
        {
            return new List<XYZ> { new XYZ(0, 0, 0), new XYZ(80, 60, 0) };
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using Autodesk.Revit.Exceptions;

    public enum ObjectType
    {
        Element = 1
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// 用户的拾取：答案来自测试预先排进队列的点与引用；没有可用的拾取时像按了 Esc 一样抛出 OperationCanceledException
    /// </summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// 替身：待拾取的点
        /// </summary>
        public Queue<XYZ> PointPicks { get; } = new Queue<XYZ>();

        /// <summary>
        /// 替身：待拾取的图元引用
        /// </summary>
        public Queue<Reference> ObjectPicks { get; } = new Queue<Reference>();

        public XYZ PickPoint()
        {
            return PickPoint(null);
        }

        /// <summary>
        /// The prompt is not shown anywhere; Revit displays it in the status bar while the user
        /// picks.
        /// </summary>
        public XYZ PickPoint(string statusPrompt)
        {
            if (PointPicks.Count == 0)
            {
                throw new OperationCanceledException("用户取消了拾取。");
            }
            return PointPicks.Dequeue();
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter)
        {
            return PickObject(objectType, selectionFilter, null);
        }

        /// <summary>
        /// 依次取出队列中的引用，跳过过滤器不接受的，返回第一个接受的
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            // The object type and the prompt are ignored, and the filter is asked only through
            // AllowElement, never through AllowReference. A queued reference whose element is no
            // longer in the document is skipped like a rejected one.
            while (ObjectPicks.Count > 0)
            {
                Reference reference = ObjectPicks.Dequeue();
                if (Admits(selectionFilter, reference))
                {
                    return reference;
                }
            }
            throw new OperationCanceledException("用户取消了拾取。");
        }

        /// <summary>
        /// 队列中过滤器接受的全部引用（队列随之清空）
        /// </summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter)
        {
            List<Reference> picked = ObjectPicks.Where(r => Admits(selectionFilter, r)).ToList();
            ObjectPicks.Clear();
            if (picked.Count == 0)
            {
                throw new OperationCanceledException("用户取消了拾取。");
            }
            return picked;
        }

        /// <summary>
        /// 引用的图元还在，且过滤器（为 null 时全收）接受它
        /// </summary>
        private bool Admits(ISelectionFilter filter, Reference reference)
        {
            Element element = document.GetElement(reference);
            return element != null && (filter == null || filter.AllowElement(element));
        }
    }
}
