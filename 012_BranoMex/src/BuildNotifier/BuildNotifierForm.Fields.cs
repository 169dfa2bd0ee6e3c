using SyntaxTree;

namespace BuildNotifier
{
   /// <summary>
   /// A code document's notice that its code model was built (its Notify event): the sender and
   /// the compile result's event arguments (ProgressPayload, 009's ParseTree.CompilationUnitEventArgs).
   /// </summary>
   public delegate void ProgressHandler(object sender, ProgressPayload payload);

   /// <summary>
   /// The fields BuildNotifierForm.cs reads and writes: the document listened to, the two
   /// handlers (called at once, and posted to the form's thread) and the last notice received.
   /// </summary>
   public partial class BuildNotifierForm
   {
      private ItemKind notifier;
      private ProgressHandler asyncCallback;
      private ProgressHandler callback;
      private ProgressPayload lastPayload;
   }
}
