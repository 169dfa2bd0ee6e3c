/*
 * An immutable base record for build events. The protected constructor stores the message, help
 * keyword, sender, timestamp and thread id, and read-only properties expose them. ToString joins
 * the sender and the message.
 */
using System;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.VisualStudio.Build
{
	[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	[Serializable()]
	public class BuildEvent
	{
		public override string ToString()
		{
			// For example, sender "Compiler" and message "done" give "Compiler: done". A null
			// sender gives ": done", because concatenation treats null as empty.
			return fSenderName + ": " + fMessage;
		}

		private string fHelpKeyword;

		private string fMessage;

		private string fSenderName;

		private int fThreadId;
		private DateTime fTimestamp;

		public string HelpKeyword { get { return fHelpKeyword; } }

        public string Message { get { return fMessage; } }

        public string SenderName { get { return fSenderName; } }

        public int ThreadId { get { return fThreadId; } }

		public DateTime Timestamp { get { return fTimestamp; } }

		/// <summary>
		/// Values are stored as given, with no null checks.
		/// </summary>
		protected BuildEvent(string message, string helpKeyword, string senderName, DateTime timestamp, int threadId)
		{
			fMessage = message;
			fHelpKeyword = helpKeyword;
			fSenderName = senderName;
			fTimestamp = timestamp;
			fThreadId = threadId;
		}
	}
}
