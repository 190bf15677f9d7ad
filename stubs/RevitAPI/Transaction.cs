// 替身：Revit API（Autodesk.Revit.DB）的事务、事务组与失败处理。替身只记状态，回滚不撤销对文档的修改。
using System;
using System.Collections.Generic;
using System.Linq;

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
        private FailureHandlingOptions options = new FailureHandlingOptions();

        public Transaction(Document document, string name)
        {
            Name = name;
        }

        public string Name { get; }

        public TransactionStatus Start()
        {
            status = TransactionStatus.Started;
            return status;
        }

        /// <summary>
        /// 提交：先把本事务中发出的警告交给失败预处理器（替身里没有东西发出警告，列表为空）；预处理器要求回滚则回滚
        /// </summary>
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
            {
                return status;
            }
            IFailuresPreprocessor preprocessor = options.Preprocessor;
            if (preprocessor != null && preprocessor.PreprocessFailures(new FailuresAccessor(new List<FailureMessageAccessor>())) == FailureProcessingResult.ProceedWithRollBack)
            {
                status = TransactionStatus.RolledBack;
                return status;
            }
            status = TransactionStatus.Committed;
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

        public bool HasStarted()
        {
            return status == TransactionStatus.Started;
        }

        /// <summary>
        /// 返回一份拷贝；改完要 SetFailureHandlingOptions 才生效
        /// </summary>
        public FailureHandlingOptions GetFailureHandlingOptions()
        {
            return options.Copy();
        }

        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            this.options = options.Copy();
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
            Name = name;
        }

        public string Name { get; }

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

        public bool HasStarted()
        {
            return status == TransactionStatus.Started;
        }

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
        internal IFailuresPreprocessor Preprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }

        internal FailureHandlingOptions Copy()
        {
            return new FailureHandlingOptions { Preprocessor = Preprocessor };
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit,
        ProceedWithRollBack
    }

    public enum FailureSeverity
    {
        None,
        Warning,
        Error
    }

    /// <summary>
    /// 提交时发出的失败信息
    /// </summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;

        internal FailuresAccessor(List<FailureMessageAccessor> messages)
        {
            this.messages = messages;
        }

        /// <summary>
        /// 返回一份列表，遍历时可以删除警告
        /// </summary>
        public IList<FailureMessageAccessor> GetFailureMessages()
        {
            return messages.ToList();
        }

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            messages.Remove(failure);
        }
    }

    public class FailureMessageAccessor
    {
        private readonly string description;
        private readonly FailureSeverity severity;

        internal FailureMessageAccessor(string description, FailureSeverity severity)
        {
            this.description = description;
            this.severity = severity;
        }

        public string GetDescriptionText()
        {
            return description;
        }

        public FailureSeverity GetSeverity()
        {
            return severity;
        }
    }
}
