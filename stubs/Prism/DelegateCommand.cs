// 替身：Prism（Prism.Commands.DelegateCommand 与 DelegateCommand<T>），此处不提供 NuGet 包。
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// 无参数命令：执行时调用给定的方法
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
        {
            // A null delegate is stored without complaint and fails only at Execute, unlike Prism,
            // which throws ArgumentNullException in the constructor.
            this.executeMethod = executeMethod;
        }

        /// <summary>
        /// 命令始终可执行，状态不会改变
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            executeMethod();
        }
    }

    /// <summary>
    /// 带参数命令：执行时把参数转为 T 交给给定的方法
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            this.executeMethod = executeMethod;
        }

        /// <summary>
        /// 命令始终可执行，状态不会改变
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            executeMethod((T)parameter);
        }
    }
}
