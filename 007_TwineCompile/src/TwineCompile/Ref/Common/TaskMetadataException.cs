/*
 * Exception whose message is either given directly or built with string.Format from one or two
 * arguments, each passed through ToString, so a null argument throws.
 */
using System;

namespace TwineCompile.Ref.Common
{
	public class TaskMetadataException : Exception
	{
		public TaskMetadataException(string message)
			: base(message)
		{
		}
		public TaskMetadataException(string fmt, object arg0)
			: base(string.Format(fmt, arg0.ToString()))
		{
		}
		public TaskMetadataException(string fmt, object arg0, object arg1)
			: base(string.Format(fmt, arg0.ToString(), arg1.ToString()))
		{
		}
	}
}
