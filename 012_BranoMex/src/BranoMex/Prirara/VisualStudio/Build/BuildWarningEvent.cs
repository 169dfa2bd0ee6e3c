/*
 * Marks a build issue as a warning by type alone. It adds no members and passes every constructor
 * argument unchanged to BuildIssueEvent.
 */
using System;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.Build
{
    [StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
   [Serializable()]
   public class BuildWarningEvent : BuildDetails.BuildIssueEvent
   {
      /// <summary>
      /// The arguments are in the same order as the BuildIssueEvent constructor.
      /// </summary>
      public BuildWarningEvent(string projectName, string code, string file, int lineNumber, int columnNumber, int endLineNumber, int endColumnNumber, string message, string helpKeyword, string senderName, DateTime timestamp, int threadId) : base(projectName, code, file, lineNumber, columnNumber, endLineNumber, endColumnNumber, message, helpKeyword, senderName, timestamp, threadId)
      {
      }
   }
}
