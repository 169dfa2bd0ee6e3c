/*
 * Bundles argument values, the result value, a subscriber pair, the parameter count and a position
 * for an operation's checks and evaluation.
 */
using Eco.Subscription;

namespace Eco.Ocl.Support
{
	public interface IOclOperationParameters
	{
		IOclValue[] Values
		{ get; }
		IOclValue Result
		{ get; }
		SubscriberPair SubscriberBlock
		{ get; }
		int ParamCount
		{ get; }
		int Pos
		{ get; }
	}
}
