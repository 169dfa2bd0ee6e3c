/*
 * Extends ICodeParser with parsing from a string, and redeclares its TextReader overload with new.
 */
namespace CodeDomSupport {
  using System.CodeDom;
  using System.CodeDom.Compiler;
  using System.IO;

  public interface ISourceCodeParser : ICodeParser {
    CodeCompileUnit Parse(string source);
    new CodeCompileUnit Parse(TextReader reader);
  }
}
