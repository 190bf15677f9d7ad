/*
 * Base window for the add-in's dialogs. Its look comes from a default style keyed on this type,
 * whose template should supply PART_TitleBar for dragging and PART_Close for closing. The owner is
 * the given WPF window, or otherwise Revit's main window handle, so the dialog stays above that
 * owner. The close button runs WindowBtnCommand when one is bound and otherwise closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.Windows;

namespace BGYCommon
{
    /// <summary>
    /// 插件窗口的基类：自带标题栏（标题、关闭按钮，可拖动），关闭按钮执行 WindowBtnCommand
    /// </summary>
    public class WindowsBaseView : Window
    {
        public static readonly DependencyProperty WindowBtnCommandProperty =
            DependencyProperty.Register(nameof(WindowBtnCommand), typeof(WindowBtnCommand), typeof(WindowsBaseView));

        static WindowsBaseView()
        {
            // Without this override WPF would apply Window's own style, and the title bar and
            // close parts would not exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowsBaseView), new FrameworkPropertyMetadata(typeof(WindowsBaseView)));
        }

        /// <summary>
        /// owner 为所属窗口；为 null 时归属 Revit 主窗口
        /// </summary>
        public WindowsBaseView(object owner)
        {
            if (owner is Window window)
            {
                Owner = window;
            }
            else
            {
                new WindowInteropHelper(this).Owner = ComponentManager.ApplicationWindow;
            }
        }

        /// <summary>
        /// 大于 0 时，下一次 Esc 只用来取消 Revit 中的拾取，不关闭窗口
        /// </summary>
        public int EscKeyCancelCount { get; set; }

        /// <summary>
        /// 关闭按钮执行的命令；未设置时关闭按钮直接关窗
        /// </summary>
        public WindowBtnCommand WindowBtnCommand
        {
            get { return (WindowBtnCommand)GetValue(WindowBtnCommandProperty); }
            set { SetValue(WindowBtnCommandProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without these parts is tolerated, but the window then cannot be dragged
            // or closed from its title bar.
            if (GetTemplateChild("PART_TitleBar") is UIElement titleBar)
            {
                titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }
            if (GetTemplateChild("PART_Close") is Button close)
            {
                close.Click += Close_Click;
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which holds inside this handler.
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (WindowBtnCommand != null)
            {
                WindowBtnCommand.Execute(null);
            }
            else
            {
                Close();
            }
        }
    }
}
