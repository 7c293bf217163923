/*
 * An instance is meant to handle Revit's FailuresProcessing event. For transactions whose names
 * are in the given list, it deletes every warning-severity failure and lets processing continue.
 * Failures from other transactions, and errors of any transaction, are left alone.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace HYRevitCode
{
    /// <summary>
    /// 隐藏指定事务的警告
    /// </summary>
    public class HideWarningKit
    {
        private readonly List<string> m_transactionNames;

        public HideWarningKit(List<string> transactionNames)
        {
            m_transactionNames = transactionNames;
        }

        public void OnFailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor accessor = e.GetFailuresAccessor();
            // Names are compared exactly through List.Contains, so case and spacing must match the
            // transaction's name.
            if (!m_transactionNames.Contains(accessor.GetTransactionName()))
                return;
            foreach (FailureMessageAccessor message in accessor.GetFailureMessages())
            {
                if (message.GetSeverity() == FailureSeverity.Warning)
                    accessor.DeleteWarning(message);
            }
            // Continue lets the transaction go on once its warnings are removed.
            e.SetProcessingResult(FailureProcessingResult.Continue);
        }
    }
}
