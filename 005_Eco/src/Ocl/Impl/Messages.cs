/*
 * Format string for string.Format whose {0} placeholder receives the root that is rejected.
 */
namespace Eco.Ocl.Impl
{
	public static class Messages
	{
		public const string sNotAllowedForSQLEvaluation = "Root: {0} is not allowed for SQL-evaluation";
	}
}
