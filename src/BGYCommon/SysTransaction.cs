/*
 * Keeps a single transaction in a static field. TransStart commits any open one, clears the shared
 * FailuresProc and starts a new transaction with FailuresProc as its failures preprocessor.
 * TransEnd commits and RollBack rolls back, both through Finish, which clears the field before
 * ending the transaction and then disposes it. After TransEnd, callers read SysMyFailuresProc to
 * see the warnings Revit raised on commit.
 */
using System;
using Autodesk.Revit.DB;

namespace BGYCommon
{
    /// <summary>
    /// 事务的简便开关：同一时刻只开一个事务
    /// </summary>
    public static class SysTransaction
    {
        private static Transaction transaction;

        /// <summary>
        /// 记录最近一次提交时的警告
        /// </summary>
        public static FailuresProc SysMyFailuresProc { get; } = new FailuresProc();

        /// <summary>
        /// 开启事务；还有未结束的事务时先提交它
        /// </summary>
        public static void TransStart(Document doc, string name)
        {
            TransEnd();
            // Warnings are cleared here rather than at commit, so those of the last committed
            // transaction stay readable until the next start.
            SysMyFailuresProc.Clear();
            transaction = new Transaction(doc, name);
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(SysMyFailuresProc);
            transaction.SetFailureHandlingOptions(options);
            transaction.Start();
        }

        /// <summary>
        /// 提交事务；没有开着的事务时什么也不做
        /// </summary>
        public static void TransEnd()
        {
            Finish(t => t.Commit());
        }

        /// <summary>
        /// 回滚事务；没有开着的事务时什么也不做
        /// </summary>
        public static void RollBack()
        {
            Finish(t => t.RollBack());
        }

        /// <summary>
        /// 取下开着的事务，仍在进行时以 end 结束它
        /// </summary>
        private static void Finish(Func<Transaction, TransactionStatus> end)
        {
            Transaction current = transaction;
            // The field is cleared before ending, so even if Commit or RollBack throws, the next
            // TransStart does not try to end the same transaction again.
            transaction = null;
            if (current == null)
            {
                return;
            }
            using (current)
            {
                // A transaction already committed or rolled back elsewhere is only disposed.
                if (current.GetStatus() == TransactionStatus.Started)
                {
                    end(current);
                }
            }
        }
    }

    /// <summary>
    /// 事务提交时的失败预处理：记下并消去警告，错误交给 Revit
    /// </summary>
    public class FailuresProc : IFailuresPreprocessor
    {
        public bool HasWarning { get; private set; }

        /// <summary>
        /// 各条警告的说明，每条一行
        /// </summary>
        public string FailureMessage { get; private set; } = "";

        internal void Clear()
        {
            HasWarning = false;
            FailureMessage = "";
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            foreach (FailureMessageAccessor failure in failuresAccessor.GetFailureMessages())
            {
                if (failure.GetSeverity() == FailureSeverity.Warning)
                {
                    HasWarning = true;
                    // One line is added per warning, so two warnings give their two descriptions,
                    // each followed by a newline.
                    FailureMessage += failure.GetDescriptionText() + Environment.NewLine;
                    // Deleted warnings no longer stop the commit or prompt the user; errors are
                    // left untouched, and Continue hands them to Revit.
                    failuresAccessor.DeleteWarning(failure);
                }
            }
            return FailureProcessingResult.Continue;
        }
    }
}
