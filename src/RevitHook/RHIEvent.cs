/*
 * Declares the callbacks an implementer receives for focus changes and for mouse, paint and
 * key-down events, each passed with its sender.
 */
using System.Windows.Forms;

namespace RevitHook
{
    interface SysRHIEvent
    {
        void OnFocusEvent(object sender, bool bHadFocus);
        void OnMouseEvent(object sender, MouseEventArgs mouseEvent);
        void OnPaintEvent(object sender, PaintEventArgs e);
        void OnKeyDownEvent(object sender, KeyEventArgs e);
    }
}
