/*
 * Holds shared async code-generation settings as plain mutable fields with defaults. Instance
 * creates one shared object on first use, while the public constructor still allows separate
 * instances.
 */
namespace ParseTree;
public sealed class CGAsync {
	private static CGAsync pInstance;
	private static CGAsync GetInstance() {
		if (pInstance == null) pInstance = new CGAsync();
		return pInstance;
	}
	public bool AttachAwaitedExceptionsInAsyncMethod = false;
	public bool AlwaysCreateAsyncSkeleton = true;
	public bool AlwaysWaitForPendingAsyncsBeforeReturningValues = true;
	public bool AwaitSynchronousInvokes = false;
	public int DefaultHideThresholdForAsync = 2;
	public CGAsync() {
	}
	public static CGAsync Instance {
		get { return GetInstance(); }
	}
}
