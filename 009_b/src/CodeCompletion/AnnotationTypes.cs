namespace CodeCompletion
{
  /// <summary>
  /// Base of the completion references that carry a code-model item as they are (as
  /// CodeReferenceForAnnotationsArguments carries an annotation's attribute node) rather than a
  /// value of a ValueKind.
  /// </summary>
  public abstract class CodeItem
  {
  }

  /// <summary>
  /// What an annotation argument's value refers to (CodeReferenceForAnnotationOfNodeValue.Target);
  /// the code model only stores it.
  /// </summary>
  public enum AnnotationTarget
  {
  }
}
