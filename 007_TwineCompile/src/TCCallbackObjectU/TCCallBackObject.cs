/*
 * Adapts the ITCCallBackObject logging calls onto an MSBuild TaskLoggingHelper, so a caller logs
 * through the owning task's log. Each method passes its arguments straight through and fills end
 * line and end column with zero.
 */
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace TCCallbackObjectU
{
	public class TCCallBackObject : ITCCallBackObject
	{
        public TCCallBackObject(TaskLoggingHelper lHelper)
		{
            taskLoggingHelper = lHelper;
        }

        #region ITCCallBackObject Members
        void ITCCallBackObject.LogError(string subcategory, string errorCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message)
        {
            taskLoggingHelper.LogError(subcategory, errorCode, helpKeyword, file, lineNumber, columnNumber, 0, 0, message);
        }

        /// <summary>
        /// Hints have no MSBuild counterpart, so they are reported as warnings, with the hint code
        /// used as the warning code.
        /// </summary>
        void ITCCallBackObject.LogHint(string subcategory, string hintCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message)
        {
            taskLoggingHelper.LogWarning(subcategory, hintCode, helpKeyword, file, lineNumber, columnNumber, 0,0, message);
        }

        /// <summary>
        /// Maps 1, 2 and 3 to Low, Normal and High importance; any other value matches no case, and
        /// the message is not logged.
        /// </summary>
        void ITCCallBackObject.LogMessage(int importance, string message)
        {
	        switch (importance)
	        {
	        case 1:
                taskLoggingHelper.LogMessage(MessageImportance.Low, message);
		        break;

	        case 2:
                taskLoggingHelper.LogMessage(MessageImportance.Normal, message);
		        break;

	        case 3:
                taskLoggingHelper.LogMessage(MessageImportance.High, message);
		        break;
	        }

        }

        void ITCCallBackObject.LogWarning(string subcategory, string warningCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message)
        {
            taskLoggingHelper.LogWarning(subcategory, warningCode, helpKeyword, file, lineNumber, columnNumber, 0,0, message);
        }

        #endregion

        /// <summary>
        /// Set once by the constructor and used by every logging method.
        /// </summary>
        private TaskLoggingHelper taskLoggingHelper;

	}
}
