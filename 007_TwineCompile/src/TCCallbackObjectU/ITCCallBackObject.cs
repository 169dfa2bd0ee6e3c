/*
 * COM-visible sink for build diagnostics whose four logging methods have the same signatures as
 * those on ICallBackObject, but without that interface's two pointer properties.
 */
using System.Runtime.InteropServices;

namespace TCCallbackObjectU
{
	[ComVisible(true)]
	public interface ITCCallBackObject
	{
		void LogError(string subcategory, string errorCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message);
		void LogHint(string subcategory, string hintCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message);
		void LogMessage(int importance, string message);
		void LogWarning(string subcategory, string warningCode, string helpKeyword, string file, int lineNumber, int columnNumber, string message);
	}
}
