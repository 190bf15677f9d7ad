/*
 * Wraps Revit's main application window, taken from ComponentManager.ApplicationWindow, in the
 * BGYCommon.NativeWindow base; each read of RevitWindow builds a new wrapper.
 */
using Autodesk.Windows;

namespace RevitHook
{
    /// <summary>
    /// Revit 主窗口
    /// </summary>
    public class RevitNativeWindow : BGYCommon.NativeWindow
    {
        private RevitNativeWindow() : base(ComponentManager.ApplicationWindow)
        {
        }

        /// <summary>
        /// Revit 主窗口（ComponentManager.ApplicationWindow）
        /// </summary>
        public static RevitNativeWindow RevitWindow => new RevitNativeWindow();
    }
}
