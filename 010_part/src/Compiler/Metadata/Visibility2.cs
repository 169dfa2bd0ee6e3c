// Moved out of Elements.Common.Interface.cs (which does not compile yet): the method signature nodes
// of namespace SignatureNodes (DeclarationNode.Visibility) read it.
namespace Compiler.Metadata
{
  /// <summary>
  /// Byte-sized; Published is 16 and stands apart from the 0 to 5 range, so the values form no
  /// single ordered scale.
  /// </summary>
  public enum Visibility2 : byte
  {
    None = 0,
    Private = 1,
    Assembly = 2,
    Protected = 3,
    ProtectedOrAssembly = 4,
    Public = 5,
    Published = 16
  }
}
