using System;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace TwineCompile.Ref.Common
{
	/// <summary>
	/// CallBackObject is a generic object used to implement the ICallBackObject interface and is used during
	/// the processing of tool output.  
	/// 
	/// In the most basic form, it allows output to be fed back to the caller of a tool, which can either be MSBuild
	/// or simple command-prompt interface.  This allows the tools to provide warnings/errors/messages to the 
	/// appropriate caller.
	/// </summary>
    public class CallBackObject : ICallBackObject
    {
        /// <summary>
        /// Constructs callback object for use with the tool.
        /// </summary>
        /// <param name="lHelper">Logging helper to direct results of callback to.</param>
        public CallBackObject(TaskLoggingHelper lHelper)
        {
			// A null helper is allowed; every log call then does nothing.
			this.taskLoggingHelper = lHelper;
        }

        // The ICallBackObject interface.
        void ICallBackObject.LogError(string subcategory, string errorCode, 
            string helpKeyword, string file, 
            int lineNumber, int columnNumber, 
            string message)
        {
            if (this.taskLoggingHelper != null)
                this.taskLoggingHelper.LogError(subcategory, errorCode, helpKeyword, file,
            lineNumber, columnNumber, 0, 0, message, null);
        }

        void ICallBackObject.LogHint(string subcategory, string hintCode, 
            string helpKeyword, string file,
            int lineNumber, int columnNumber, 
            string message)
        {
            // Hints have no level of their own in MSBuild, so they are logged as warnings.
            if (this.taskLoggingHelper != null)
                this.taskLoggingHelper.LogWarning(subcategory, hintCode, helpKeyword, file,
            lineNumber, columnNumber, 0, 0, message, null);
        }

        
        void ICallBackObject.LogMessage(int importance, string message)
        {
            if (this.taskLoggingHelper == null)
                return;

            // Only 1, 2 and 3 map to Low, Normal and High; any other importance drops the message
            // silently.
            switch (importance)
            {
                case 1:
                    this.taskLoggingHelper.LogMessage(MessageImportance.Low, message);
                    break;
                case 2:
                    this.taskLoggingHelper.LogMessage(MessageImportance.Normal, message);
                    break;
                case 3:
                    this.taskLoggingHelper.LogMessage(MessageImportance.High, message);
                    break;
            }
        }

        void ICallBackObject.LogWarning(string subcategory, string warningCode, 
            string helpKeyword, string file,
            int lineNumber, int columnNumber, 
            string message)
        {
            if (this.taskLoggingHelper != null)
                this.taskLoggingHelper.LogWarning(subcategory, warningCode, helpKeyword, file,
            lineNumber, columnNumber, 0, 0, message, null);
        }

        /// <summary>
        /// The value is only stored and handed back here; this class never reads it.
        /// </summary>
        nint ICallBackObject.LastMessage
        {
            get { return lastMessage; }
            set { lastMessage = value; }
        }
        
        nint ICallBackObject.LastParentMessage
        {
            get { return lastParentMessage; }
            set { lastParentMessage = value; }
        }


        private TaskLoggingHelper taskLoggingHelper;
        /// <summary>
        /// Both message handles start at zero.
        /// </summary>
        private nint lastMessage = (nint)0;
        private nint lastParentMessage = (nint)0;
    }
}
