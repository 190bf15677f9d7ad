// 替身：MouseKeyHook（Gma.System.MouseKeyHook）的应用内键盘鼠标事件，用 WinForms 消息筛选器实现，不调用 Win32。
using global::System.Windows.Forms;

namespace Gma.System.MouseKeyHook
{
    /// <summary>
    /// 键盘鼠标事件源
    /// </summary>
    public static class Hook
    {
        /// <summary>
        /// 本应用 WinForms 消息循环中的键盘鼠标事件；Dispose 后停止
        /// </summary>
        public static IKeyboardMouseEvents AppEvents()
        {
            return new AppEventsFilter();
        }
    }

    public interface IKeyboardMouseEvents : global::System.IDisposable
    {
        event KeyEventHandler KeyDown;

        event KeyEventHandler KeyUp;

        event global::System.EventHandler<MouseEventExtArgs> MouseDownExt;
    }

    /// <summary>
    /// 鼠标事件参数
    /// </summary>
    public class MouseEventExtArgs : MouseEventArgs
    {
        internal MouseEventExtArgs(MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta)
        {
        }
    }

    /// <summary>
    /// 消息筛选器：把键盘按下/弹起与鼠标按下消息转成事件，处理程序设置 Handled 时吞掉该消息
    /// </summary>
    internal class AppEventsFilter : IMessageFilter, IKeyboardMouseEvents
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;

        public AppEventsFilter()
        {
            Application.AddMessageFilter(this);
        }

        public event KeyEventHandler KeyDown;

        public event KeyEventHandler KeyUp;

        public event global::System.EventHandler<MouseEventExtArgs> MouseDownExt;

        public bool PreFilterMessage(ref Message m)
        {
            // Only these key messages and left, right and middle button-down messages become
            // events here. X-button presses raise nothing, while the library also reports them
            // through MouseDownExt.
            switch (m.Msg)
            {
                case WM_KEYDOWN:
                case WM_SYSKEYDOWN:
                    return RaiseKey(KeyDown, m);
                case WM_KEYUP:
                case WM_SYSKEYUP:
                    return RaiseKey(KeyUp, m);
                case WM_LBUTTONDOWN:
                    RaiseMouseDown(MouseButtons.Left, m);
                    return false;
                case WM_RBUTTONDOWN:
                    RaiseMouseDown(MouseButtons.Right, m);
                    return false;
                case WM_MBUTTONDOWN:
                    RaiseMouseDown(MouseButtons.Middle, m);
                    return false;
                default:
                    return false;
            }
        }

        public void Dispose()
        {
            Application.RemoveMessageFilter(this);
        }

        private bool RaiseKey(KeyEventHandler handler, Message m)
        {
            if (handler == null)
            {
                return false;
            }
            Keys keyCode = (Keys)((long)m.WParam & (long)Keys.KeyCode);
            KeyEventArgs e = new KeyEventArgs(keyCode | Control.ModifierKeys);
            handler(this, e);
            return e.Handled;
        }

        private void RaiseMouseDown(MouseButtons button, Message m)
        {
            // LParam 低 16 位为 x，高 16 位为 y（均为有符号数，窗口客户区坐标）
            long lParam = (long)m.LParam;
            // These are client coordinates of the window that received the message, so one screen
            // point gives different values in different windows; the library's application hook
            // reports screen coordinates.
            MouseDownExt?.Invoke(this, new MouseEventExtArgs(button, 1, (short)(lParam & 0xFFFF), (short)((lParam >> 16) & 0xFFFF), 0));
        }
    }
}
