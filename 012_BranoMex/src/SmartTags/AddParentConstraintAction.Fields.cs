using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;

namespace SmartTags
{
  /// <summary>
  /// The fields AddParentConstraintAction.cs reads and writes (its Buffer, Document and Parent): the buffer the action
  /// edits, the hovered declaration it works on, and the ancestor reference that offered it.
  /// </summary>
  public partial class AddParentConstraintAction
  {
    private BufferUtil mBuffer;
    private MarkerItem mDocument;
    private TypeRefNode mParent;
  }
}
