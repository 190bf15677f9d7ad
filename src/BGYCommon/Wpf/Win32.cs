/*
 * Thin user32 wrappers: NativeWindow gives keyboard focus to a window handle, and Comm posts an
 * Escape key-down and key-up to a window, by default Revit's main window. Because the messages are
 * posted, they are queued and handled only after the caller returns to the message loop.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Windows;

namespace BGYCommon
{
    /// <summary>
    /// 以句柄操作的 Win32 窗口（user32）
    /// </summary>
    public class NativeWindow
    {
        private readonly IntPtr handle;

        public NativeWindow(IntPtr handle)
        {
            this.handle = handle;
        }

        /// <summary>
        /// 把键盘焦点交给该窗口
        /// </summary>
        public void SetFocus()
        {
            Win32SetFocus(handle);
        }

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr Win32SetFocus(IntPtr hWnd);
    }

    /// <summary>
    /// 向窗口发送按键
    /// </summary>
    public static class Comm
    {
        private const uint WM_KEYDOWN = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const int VK_ESCAPE = 0x1B;

        /// <summary>
        /// 向窗口投递 Esc（按下、抬起），用来结束 Revit 中进行着的拾取
        /// </summary>
        public static void SendEsc(IntPtr hwnd)
        {
            // A zero lParam carries no repeat count or scan code; the key-down is queued before
            // the key-up.
            PostMessage(hwnd, WM_KEYDOWN, (IntPtr)VK_ESCAPE, IntPtr.Zero);
            PostMessage(hwnd, WM_KEYUP, (IntPtr)VK_ESCAPE, IntPtr.Zero);
        }

        /// <summary>
        /// 向 Revit 主窗口投递 Esc
        /// </summary>
        public static void SendEscRevitWin()
        {
            SendEsc(ComponentManager.ApplicationWindow);
        }

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
