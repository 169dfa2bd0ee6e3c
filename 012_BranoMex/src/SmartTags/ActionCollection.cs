/*
 * Holds buffer commands and picks, in list order, the first one that claims the token at a given
 * position.
 */
using System.Collections.Generic;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;

namespace SmartTags
{
  public class ActionCollection : List<BufferCommand>
  {
    /// <summary>
    /// Returns null when no command matches; length is then 0 for an empty list, or whatever the
    /// last HandlesToken call wrote.
    /// </summary>
    public BufferCommand FindHandler(BufferUtil buffer, TextPosition position, ParseContext context, out int length)
    {
      length = 0;
      foreach (BufferCommand command in this)
      {
        if (command.HandlesToken(buffer, position, context, out length))
          return command;
      }
      return null;
    }
    public ActionCollection()
    {
    }
    public ActionCollection(int capacity) : base(capacity)
    {
    }
    public ActionCollection(IEnumerable<BufferCommand> collection) : base(collection)
    {
    }
  }
}
