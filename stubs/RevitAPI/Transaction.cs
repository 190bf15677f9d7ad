// 替身：Revit API（Autodesk.Revit.DB）的事务、事务组与失败处理。替身只记状态，回滚不撤销对文档的修改。
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3
    }

    /// <summary>
    /// 事务
    /// </summary>
    public class Transaction : IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;

        /// <summary>
        /// The document and the name are ignored here; in Revit the transaction is bound to that
        /// document.
        /// </summary>
        public Transaction(Document document, string name)
        {
        }

        public TransactionStatus Start()
        {
            status = TransactionStatus.Started;
            return status;
        }

        /// <summary>
        /// 提交。替身里没有东西发出警告或错误，所以失败预处理器不会被调用
        /// </summary>
        public TransactionStatus Commit()
        {
            // Here a commit on a transaction that is not Started just returns its current status,
            // and RollBack below does the same; Revit throws an InvalidOperationException in that
            // case.
            if (status == TransactionStatus.Started)
            {
                status = TransactionStatus.Committed;
            }
            return status;
        }

        public TransactionStatus RollBack()
        {
            if (status == TransactionStatus.Started)
            {
                status = TransactionStatus.RolledBack;
            }
            return status;
        }

        public TransactionStatus GetStatus()
        {
            return status;
        }

        public FailureHandlingOptions GetFailureHandlingOptions()
        {
            return new FailureHandlingOptions();
        }

        /// <summary>
        /// 替身不发出失败，选项无从生效
        /// </summary>
        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
        }

        /// <summary>
        /// 还开着时回滚
        /// </summary>
        public void Dispose()
        {
            RollBack();
        }
    }

    /// <summary>
    /// 事务组
    /// </summary>
    public class TransactionGroup : IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document, string name)
        {
        }

        public TransactionStatus Start()
        {
            status = TransactionStatus.Started;
            return status;
        }

        /// <summary>
        /// 把组内事务合并为一个并提交
        /// </summary>
        public TransactionStatus Assimilate()
        {
            if (status == TransactionStatus.Started)
            {
                status = TransactionStatus.Committed;
            }
            return status;
        }

        public TransactionStatus GetStatus()
        {
            return status;
        }

        /// <summary>
        /// 撤销组内全部事务
        /// </summary>
        public TransactionStatus RollBack()
        {
            if (status == TransactionStatus.Started)
            {
                status = TransactionStatus.RolledBack;
            }
            return status;
        }

        /// <summary>
        /// 还开着时回滚
        /// </summary>
        public void Dispose()
        {
            RollBack();
        }
    }

    /// <summary>
    /// 事务的失败处理选项
    /// </summary>
    public class FailureHandlingOptions
    {
        /// <summary>
        /// The preprocessor is not stored; only the same options object is returned.
        /// </summary>
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            return this;
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult
    {
        Continue = 0
    }

    public enum FailureSeverity
    {
        Warning = 1
    }

    /// <summary>
    /// 提交时发出的失败信息（替身不发出失败，不会有此对象）
    /// </summary>
    public abstract class FailuresAccessor
    {
        public abstract IList<FailureMessageAccessor> GetFailureMessages();

        public abstract void DeleteWarning(FailureMessageAccessor failure);
    }

    public abstract class FailureMessageAccessor
    {
        public abstract string GetDescriptionText();

        public abstract FailureSeverity GetSeverity();
    }
}
