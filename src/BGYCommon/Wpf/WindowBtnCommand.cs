/*
 * An ICommand that always allows execution and passes its parameter to DoAction, doing nothing
 * while DoAction is unset.
 */
using System;
using System.Windows.Input;

namespace BGYCommon
{
    /// <summary>
    /// 窗口按钮（关闭）的命令：执行 DoAction
    /// </summary>
    public class WindowBtnCommand : ICommand
    {
        public Action<object> DoAction { get; set; }

        public event EventHandler CanExecuteChanged
        {
            // CanExecute never changes, so handlers are not stored.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            DoAction?.Invoke(parameter);
        }
    }
}
