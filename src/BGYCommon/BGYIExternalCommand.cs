/*
 * Base class for external commands: Execute wraps the Revit command data in a CmdRvt, stores it in
 * the protected cmdRvt field, and only then calls the subclass's MyExcute, so cmdRvt is set before
 * any subclass code runs. CmdRvt reads the application, document and active view once, when it is
 * constructed.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace BGYCommon
{
    /// <summary>
    /// 所有命令的入口：Revit 调用 Execute，整理好 cmdRvt 后交给 MyExcute
    /// </summary>
    public abstract class BGYIExternalCommand : IExternalCommand
    {
        protected CmdRvt cmdRvt;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            cmdRvt = new CmdRvt(commandData);
            MyExcute();
            // Succeeded is returned whenever MyExcute returns; an exception thrown in MyExcute
            // propagates out of Execute instead.
            return Result.Succeeded;
        }

        public abstract void MyExcute();
    }

    /// <summary>
    /// 命令运行时的 Revit 环境：应用、文档、当前视图
    /// </summary>
    public class CmdRvt
    {
        public CmdRvt(ExternalCommandData commandData)
        {
            M_CmdData = commandData;
            UiApp = commandData.Application;
            // An active UI document is required here, otherwise reading Document fails.
            UiDoc = UiApp.ActiveUIDocument;
            Doc = UiDoc.Document;
            View = UiDoc.ActiveView;
            App = UiApp.Application;
        }

        public ExternalCommandData M_CmdData { get; }

        public UIApplication UiApp { get; }

        public UIDocument UiDoc { get; }

        public Document Doc { get; }

        /// <summary>
        /// 命令开始时的当前视图
        /// </summary>
        public View View { get; }

        public Application App { get; }
    }
}
