/*
 * A build event that carries where an issue happened: the project, the code, the file, and a start
 * and end line and column. All of these are fixed at construction and exposed read-only. The
 * message, help keyword, sender, timestamp and thread id go to BuildEvent. The error and warning
 * event types derive from this class without adding state, so anything added here applies to both.
 */
using System;
using System.Runtime.InteropServices;
using BranoMex.Prirara.VisualStudio.Build;

namespace BuildDetails
{
	[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	public class BuildIssueEvent : BuildEvent
	{
		private string fProjectName;
		private int fLineNumber;
		private string fFile;
		private int fEndLineNumber;
		private int fEndColumnNumber;
		private int fColumnNumber;
		private string fCode;

		/// <summary>
		/// Positions are stored as given with no range check, so negative values or an end before
		/// the start pass through unchanged.
		/// </summary>
		public BuildIssueEvent(string projectName, string code, string file, int lineNumber, int columnNumber, int endLineNumber, int endColumnNumber, string message, string helpKeyword, string senderName, DateTime timestamp, int threadId) : base(message, helpKeyword, senderName, timestamp, threadId)
		{
			fProjectName = projectName;
			fCode = code;
			fFile = file;
			fLineNumber = lineNumber;
			fColumnNumber = columnNumber;
			fEndLineNumber = endLineNumber;
			fEndColumnNumber = endColumnNumber;
		}

		public string Code { get { return fCode; } }

		public int ColumnNumber { get { return fColumnNumber; } }

		public int EndColumnNumber { get { return fEndColumnNumber; } }

		public int EndLineNumber { get { return fEndLineNumber; } }

		public string File { get { return fFile; } }

		public int LineNumber { get { return fLineNumber; } }

		public string ProjectName { get { return fProjectName; } }
	}
}
