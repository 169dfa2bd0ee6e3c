/*
 * Builds CodeDOM serialization errors that carry a source file and line, taken either from a
 * syntax node or given directly.
 */
using System;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;
using ParseTree;

namespace DesignTime
{
  public class NodeSerializerException : CodeDomSerializerException
  {
    /// <summary>
    /// Appends the node's shortened text in parentheses to the message, and takes the file from the
    /// node's root and the line from its token's start.
    /// </summary>
    public NodeSerializerException(string aMessage, SyntaxNode aNode)
      : base(String.Concat(aMessage, " (", CodeDomHelpers.Shorten(aNode.ToString()), ")"),
             new CodeLinePragma(aNode.Root.FileName, aNode.Token.StartLine))
    {
    }

    public NodeSerializerException(string aMessage, CodeLinePragma aLinePragma)
      : base(aMessage, aLinePragma)
    {
    }
  }
}
