/*
 * Forwards MSBuild messages, warnings, errors and target starts to a single callback object.
 * Initialize wires the handlers onto the build's event source, and SetCallback supplies the
 * receiver. Until a callback is set, every event is dropped, so the callback must be in place
 * before the build begins if no output may be lost.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using RalveBex;

namespace MyInstantLogger
{
    public class InstantLogger : Logger
    {
        /// <summary>
        /// Receiver of all forwarded events; while it is null, every event is ignored.
        /// </summary>
        IRalveBexCallback MsgCallback = null;

        public void SetCallback(IRalveBexCallback Callback)
        {
            MsgCallback = Callback;
        }
        public override void Initialize(IEventSource eventSource)
        {
            eventSource.MessageRaised += new BuildMessageEventHandler(eventSource_MessageRaised);
            eventSource.WarningRaised += new BuildWarningEventHandler(eventSource_WarningRaised);
            eventSource.ErrorRaised += new BuildErrorEventHandler(eventSource_ErrorRaised);
            // Target starts, not task starts, are forwarded here, and the receiver gets only the
            // target name.
            eventSource.TargetStarted += new TargetStartedEventHandler(eventSource_TaskStarted);
        }

        private void eventSource_ErrorRaised(object sender, BuildErrorEventArgs e)
        {
            if (MsgCallback != null)
                MsgCallback.OnError(e.SenderName, e.File, e.LineNumber, e.ColumnNumber, e.Code, e.Message);
        }

        private void eventSource_WarningRaised(object sender, BuildWarningEventArgs e)
        {
            if (MsgCallback != null)
                MsgCallback.OnWarning(e.SenderName, e.File, e.LineNumber, e.ColumnNumber, e.Code, e.Message);
        }

        private void eventSource_MessageRaised(object sender, BuildMessageEventArgs e)
        {
            if (MsgCallback != null)
                MsgCallback.OnMessage(e.SenderName, e.Message);
        }

        private void eventSource_TaskStarted(object sender, TargetStartedEventArgs e)
        {
            if (MsgCallback != null)
                MsgCallback.OnTaskStarted(e.TargetName);
        }
    }
}
