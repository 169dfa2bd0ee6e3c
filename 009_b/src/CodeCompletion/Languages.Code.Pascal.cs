/*
 * Offers keyword and symbol completions for Pascal statements at a source position. GetCompletions
 * builds a SymbolContext and walks its chain of links; for each link, CompleteAt picks a handler
 * by the link's node type. Most handlers look at the node just before the cursor and either add
 * keywords directly or move context.Current back one link and defer to AddDefaultCompletions or
 * CompleteStatement. A handler returns true when its items settle the list, and false when the
 * next link should be tried. A CompletionUnavailableException means no list is offered at all. The
 * constructor sets up the type registry, loader and profiler, and Shutdown closes the child
 * documents and stops the profiler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using BranoMex.Prirara.CodeModel;
using ParseTree;
using CoreModel;
using Tokens;
using Loading;
using Parsing;

using Resources = BranoMex.Prirara.Compiler.Properties.Resources;

namespace CodeCompletion
{

  /// <summary>CodeModel's language support for Pascal</summary>
  public partial class CodeCompletionProvider : OverloadResolver
  {
    internal bool CompleteStatement(SymbolContext context, IDEListItemCollection items)
    {
      // When there is no link, or the next node is not a statement (Value169), the cursor is where
      // a new statement can begin. The whole statement-keyword list is then offered, followed by
      // the default completions, and the result is always true. With no link, the loop test below
      // uses context.ContextNode.
      if (context.Current == null || context.Current.NextNodeType != MessageCode.Value169)
      {
        items.Add(new CompletionItem2(Operator.Keyword, "inherited", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "exit", ""), false);
        // 'yield' is offered only inside a member that IsIterator reports as an iterator.
        if (context.Member != null && context.Member.IsIterator())
          items.Add(new CompletionItem2(Operator.Keyword, "yield", ""), false);
        // 'break' and 'continue' are offered only when IsInLoop finds an enclosing loop around the
        // current node.
        if (IsInLoop(context.Current != null ? context.Current.Node : context.ContextNode))
        {
          items.Add(new CompletionItem2(Operator.Keyword, "break", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "continue", ""), false);
        }
        items.Add(new CompletionItem2(Operator.Keyword, "case", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "for", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "with", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "if", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "try", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "loop", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "while", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "raise", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "repeat", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "using", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "locking", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "begin", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "var", ""), false);
        AddDefaultCompletions(context, items);
        return true;
      }

      // A handler that stepped back to the node before the statement calls in with that node: the
      // statement is then the link after it.
      TokenKind kind = ((context.Current.Node as Statement) ?? (context.Current.Next.Node as Statement)).Kind;
      // Inside a known statement, the statement's token kind picks a handler for that construct.
      // Every case except If returns true on its own, whatever the handler returned.
      switch (kind)
      {
        case TokenKind.While:
          CompleteWhileStatement(context, items);
          return true;
        case TokenKind.With:
        case TokenKind.Locking:
        case TokenKind.Using:
          CompleteWithStatement(context, items);
          return true;
        case TokenKind.Value73:
        case TokenKind.Value116:
          CompleteSimpleStatement(context, items);
          return true;
        case TokenKind.Value74:
        case TokenKind.Value85:
          // No completion is offered inside these two statement kinds; the exception leaves
          // GetCompletions without a list.
          throw new CompletionUnavailableException("");
        case TokenKind.Case:
          CompleteCaseStatement(context, items);
          return true;
        case TokenKind.For:
          CompleteForStatement(context, items);
          return true;
        case TokenKind.If:
          // Unlike the other cases, the if-handler's own result is passed through, so a false from
          // it lets GetCompletions try the next link.
          return CompleteIfStatement(context, items);
        case TokenKind.Value93:
          CompleteBlockStatement(context, items);
          return true;
        case TokenKind.Value104:
          // For this kind, the list is the default completions at the link before the statement.
          context.Current = context.Current.Previous;
          AddDefaultCompletions(context, items);
          return true;
        case TokenKind.Repeat:
          CompleteRepeatStatement(context, items);
          return true;
      }

      // Right after an 'end' keyword the statement is closed, so false hands control to the next
      // link in the chain.
      if (context.Current != null && context.Current.PreviousNodeType == MessageCode.Keyword
          && context.Current.PreviousTokenKind == TokenKind.End)
        return false;
      // Otherwise 'end' is offered and the statement rules are applied again at the previous link.
      // If there is no previous link, Current becomes null and the recursive call takes the first
      // branch, adding the full keyword list after 'end'.
      context.Current = context.Current.Previous;
      items.Add(new CompletionItem2(Operator.Keyword, "end", ""), false);
      CompleteStatement(context, items);
      return true;
    }

    internal bool CompleteTryBlock(SymbolContext context, IDEListItemCollection items)
    {
      // A try block already closed by 'end' returns false, so the next link decides. This reads
      // Current without a null check, so CompleteAt must always supply a link.
      if (context.Current.PreviousNodeType == MessageCode.Keyword && context.Current.PreviousTokenKind == TokenKind.End)
        return false;
      // The statement items come first; CompleteStatement's result is ignored, so 'finally' and
      // 'except' are always added and the result is true.
      CompleteStatement(context, items);
      items.Add(new CompletionItem2(Operator.Keyword, "finally", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "except", ""), false);
      return true;
    }

    internal bool CompleteExceptBlock(SymbolContext context, IDEListItemCollection items)
    {
      // Inside an except block, handler clauses ('on') and the closing keywords follow the
      // statement items, and the result is always true.
      CompleteStatement(context, items);
      items.Add(new CompletionItem2(Operator.Keyword, "finally", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "on", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "end", ""), false);
      return true;
    }

    internal bool CompleteFinallyBlock(SymbolContext context, IDEListItemCollection items)
    {
      // Inside a finally block, 'except' and 'end' follow the statement items, and the result is
      // always true.
      CompleteStatement(context, items);
      items.Add(new CompletionItem2(Operator.Keyword, "except", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "end", ""), false);
      return true;
    }

    /// <summary>
    /// Decides from the node before the cursor. With no previous link, or a previous node matching
    /// none of the tests below, the result is false.
    /// </summary>
    internal bool CompleteCaseStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        if (previous.NodeType == MessageCode.Keyword)
        {
          // Straight after 'case', the selector expression is being typed, so the defaults are
          // taken at the link before.
          if (previous.Token.Kind == TokenKind.Case)
          {
            context.Current = context.Current.Previous;
            return AddDefaultCompletions(context, items);
          }
          if (previous.Token.Kind == TokenKind.Type)
          {
            items.Add(new CompletionItem2(Operator.Keyword, "of", ""), false);
            return true;
          }
        }
        // After a Value129 node, 'type' and 'of' are offered.
        if (previous.NodeType == MessageCode.Value129)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "type", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "of", ""), false);
          return true;
        }
        // After 'of', a literal, a symbol or an identifier, the cursor is among the case labels,
        // so the selector's type is resolved from the statement's Expression.
        if ((previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Of)
            || previous.NodeType == MessageCode.Literal
            || previous.NodeType == MessageCode.Symbol
            || previous.NodeType == MessageCode.Identifier)
        {
          TypeReference type = ResolveExpressionType(context, (context.Current.Node as Statement).Expression, null);
          if (type != null && type.IsEnum)
          {
            MemberEntry[] members = null;
            type.GetMembers(ref members);
            // GetMembers may leave the array null; the count is then 0 and only the type name,
            // 'end' and 'else' are listed.
            int count = members != null ? members.Length : 0;
            for (int i = 0; i < count; i++)
            {
              // Only static fields (an enum's values) are listed as case labels.
              if (members[i].Kind == MemberEntryKind.Field && members[i].IsStatic)
              {
                CompletionItem item = new CompletionItem2(Operator.Value42, members[i].Name, "");
                // The label is shown as the bare member name but is inserted qualified. If
                // FormatContextTypeName gives "Color" for the type, the member Red shows as "Red"
                // and inserts "Color.Red".
                item.InsertText = string.Concat(FormatContextTypeName(context, type), ".", members[i].Name);
                items.Add(item, false);
              }
            }
            items.Add(new CompletionItem2(Operator.Value18, FormatContextTypeName(context, type), GetTypeDescription(type)), false);
            items.Add(new CompletionItem2(Operator.Keyword, "end", ""), false);
            items.Add(new CompletionItem2(Operator.Keyword, "else", ""), false);
            return true;
          }
          // For a selector that is not an enum, or cannot be resolved, 'end' and 'else' are
          // offered together with the defaults at the previous link.
          context.Current = context.Current.Previous;
          items.Add(new CompletionItem2(Operator.Keyword, "end", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "else", ""), false);
          return AddDefaultCompletions(context, items);
        }
        // After an Expression node, the statement rules are applied at the previous link.
        if (previous.NodeType == MessageCode.Expression)
        {
          context.Current = context.Current.Previous;
          return CompleteStatement(context, items);
        }
      }
      return false;
    }

    internal bool CompleteForStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        // Each keyword that can come just before the cursor in a for header selects the next
        // words. 'for' itself leads to 'each' or 'parallel'.
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.For)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "each", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "parallel", ""), false);
          return true;
        }
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Value174)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "each", ""), false);
          return true;
        }
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Value137)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "matching", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "from", ""), false);
          return true;
        }
        // After a Value119 keyword, the defaults are taken at the current link, without stepping
        // back.
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Value119)
          return AddDefaultCompletions(context, items);
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Value147)
          throw new CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Expression)
          return CollectCompletions(context, GetExpressionText(context, previous, true), items);
        // 'in' is added here without returning. Later tests cannot match these node types, so the
        // method returns false, and the next link is tried with 'in' already in the shared list.
        if (previous.NodeType == MessageCode.Value173 || previous.NodeType == MessageCode.Value137)
          items.Add(new CompletionItem2(Operator.Keyword, "in", ""), false);
        // After 'do', the loop body is being typed, so the statement rules apply at the previous
        // link.
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Do)
        {
          context.Current = context.Current.Previous;
          return CompleteStatement(context, items);
        }
        if (previous.NodeType == MessageCode.Symbol && previous.Token.Kind == TokenKind.Value172)
          throw new CompletionUnavailableException("");
        // After any other symbol, or a Value150 keyword, an expression is expected, so the
        // defaults at the previous link form the list.
        if (previous.NodeType == MessageCode.Symbol
            || (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Value150))
        {
          context.Current = context.Current.Previous;
          AddDefaultCompletions(context, items);
          return true;
        }
        // After a Value129 node, the defaults at the previous link are listed, and the sibling
        // just before that node picks the next keyword. Only a symbol sibling counts: after 'in'
        // comes 'index'; after ':=' come 'to' and 'downto'; after 'to' or 'downto' comes 'step'.
        // 'do' is always added last.
        if (previous.NodeType == MessageCode.Value129)
        {
          context.Current = context.Current.Previous;
          AddDefaultCompletions(context, items);
          previous = previous.PrevSibling(true);
          if (previous.NodeType != MessageCode.Keyword && previous.NodeType == MessageCode.Symbol)
          {
            if (previous.Token.Kind == TokenKind.In)
              items.Add(new CompletionItem2(Operator.Keyword, "index", ""), false);
            else if (previous.Token.Kind == TokenKind.Assign)
            {
              items.Add(new CompletionItem2(Operator.Keyword, "to", ""), false);
              items.Add(new CompletionItem2(Operator.Keyword, "downto", ""), false);
            }
            else if (previous.Token.Kind == TokenKind.To || previous.Token.Kind == TokenKind.Downto)
              items.Add(new CompletionItem2(Operator.Keyword, "step", ""), false);
          }
          items.Add(new CompletionItem2(Operator.Keyword, "do", ""), false);
          return true;
        }
      }
      return false;
    }

    internal bool CompleteWithStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        // Handles 'with', 'locking' and 'using' alike. After a symbol, an identifier or a Value147
        // keyword, an expression is being typed, so the defaults at the previous link form the
        // list.
        if (previous.NodeType == MessageCode.Symbol || previous.NodeType == MessageCode.Identifier
            || (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Value147))
        {
          context.Current = context.Current.Previous;
          return AddDefaultCompletions(context, items);
        }
        bool isOpening = false;
        if (previous.NodeType == MessageCode.Keyword)
        {
          TokenKind kind = previous.Token.Kind;
          isOpening = kind == TokenKind.With || kind == TokenKind.Locking || kind == TokenKind.Using;
        }
        // Straight after the opening keyword, the list is marked NonExclusive and holds the
        // defaults plus 'matching'.
        if (isOpening)
        {
          context.Current = context.Current.Previous;
          items.NonExclusive = true;
          AddDefaultCompletions(context, items);
          items.Add(new CompletionItem2(Operator.Keyword, "matching", ""), false);
          return true;
        }
        if (previous.NodeType == MessageCode.Expression)
          return CollectCompletions(context, "", items);
        if (previous.NodeType == MessageCode.Value173)
          throw new CompletionUnavailableException("");
        // After a Value129 or Value137 node, the header is complete, so only 'do' is offered.
        if (previous.NodeType == MessageCode.Value129 || previous.NodeType == MessageCode.Value137)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "do", ""), false);
          return true;
        }
        // After 'do', the body is a statement, so the statement rules apply at the previous link.
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenKind.Do)
        {
          context.Current = context.Current.Previous;
          return CompleteStatement(context, items);
        }
      }
      return false;
    }

    internal bool CompleteIfStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        if (previous.NodeType == MessageCode.Keyword)
        {
          // After 'if', the condition is being typed, so the defaults at the previous link form
          // the list.
          if (previous.Token.Kind == TokenKind.If)
          {
            context.Current = context.Current.Previous;
            return AddDefaultCompletions(context, items);
          }
          // After any other keyword, such as 'then' or 'else', a statement follows, so the
          // statement rules apply at the previous link.
          context.Current = context.Current.Previous;
          return CompleteStatement(context, items);
        }
        // After a Value129 node, only 'then' fits.
        if (previous.NodeType == MessageCode.Value129)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "then", ""), false);
          return true;
        }
        // In every other position 'else' is added but false is returned, so the next link still
        // decides while 'else' stays in the list.
        items.Add(new CompletionItem2(Operator.Keyword, "else", ""), false);
        return false;
      }
      return false;
    }

    internal bool CompleteBlockStatement(SymbolContext context, IDEListItemCollection items)
    {
      // A block defers at once to the statement rules at the link before it. There is no null
      // check, so Current must have a link here.
      context.Current = context.Current.Previous;
      return CompleteStatement(context, items);
    }

    internal bool CompleteWhileStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        // After 'while', the condition takes the defaults. After any other keyword ('do'), a
        // statement follows. After a Value129 node, only 'do' is offered.
        if (previous.NodeType == MessageCode.Keyword)
        {
          if (previous.Token.Kind == TokenKind.While)
          {
            context.Current = context.Current.Previous;
            return AddDefaultCompletions(context, items);
          }
          context.Current = context.Current.Previous;
          return CompleteStatement(context, items);
        }
        if (previous.NodeType == MessageCode.Value129)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "do", ""), false);
          return true;
        }
      }
      return false;
    }

    internal bool CompleteSimpleStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        // After a keyword, the defaults at the previous link form the list. After anything else no
        // completion is offered; with no previous link the result is false.
        if (previous.NodeType == MessageCode.Keyword)
        {
          context.Current = context.Current.Previous;
          return AddDefaultCompletions(context, items);
        }
        throw new CompletionUnavailableException("");
      }
      return false;
    }

    internal bool CompleteRepeatStatement(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        // Inside the body of a repeat loop, that is after a statement or a statement list, 'until'
        // is offered together with the statement items. The result is whatever CompleteStatement
        // returns.
        if (previous.NodeType == MessageCode.Value169 || previous.NodeType == MessageCode.StatementList)
        {
          context.Current = context.Current.Previous;
          items.Add(new CompletionItem2(Operator.Keyword, "until", ""), false);
          return CompleteStatement(context, items);
        }
        // No completion is offered right after a Value129 node in a repeat loop.
        if (previous.NodeType == MessageCode.Value129)
          throw new CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Keyword)
        {
          // Straight after 'repeat', 'until' and the statement items are offered. After any other
          // keyword, such as 'until', the condition takes the defaults at the previous link.
          if (previous.Token.Kind == TokenKind.Repeat)
          {
            context.Current = context.Current.Previous;
            items.Add(new CompletionItem2(Operator.Keyword, "until", ""), false);
            return CompleteStatement(context, items);
          }
          context.Current = context.Current.Previous;
          return AddDefaultCompletions(context, items);
        }
      }
      return false;
    }

    internal bool CompleteValue162(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        if (context.Current.PreviousNodeType == MessageCode.Keyword)
        {
          // After 'do', a statement follows at the previous link. After a Value115 keyword, the
          // defaults are taken without stepping back.
          if (context.Current.PreviousTokenKind == TokenKind.Do)
          {
            context.Current = context.Current.Previous;
            return CompleteStatement(context, items);
          }
          if (context.Current.PreviousTokenKind == TokenKind.Value115)
            return AddDefaultCompletions(context, items);
          // After any other keyword, member completion is added with the list marked NonExclusive.
          // True is returned even if CollectCompletions finds nothing.
          items.NonExclusive = true;
          CollectCompletions(context, "", items);
          return true;
        }
        if (context.Current.PreviousNodeType == MessageCode.Value137)
          throw new CompletionUnavailableException("");
        if (context.Current.PreviousNodeType == MessageCode.Identifier || context.Current.PreviousNodeType == MessageCode.Expression)
          return CollectCompletions(context, "", items);
        // After a Value173 node, both 'do' and 'where' are possible; after a Value129 node, only
        // 'do'.
        if (context.Current.PreviousNodeType == MessageCode.Value173)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "do", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "where", ""), false);
          return true;
        }
        if (context.Current.PreviousNodeType == MessageCode.Value129)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "do", ""), false);
          return true;
        }
      }
      return false;
    }

    internal bool CompleteValue104(SymbolContext context, IDEListItemCollection items)
    {
      // Right after ')', this node gives no list and the next link is tried. Otherwise the
      // defaults are returned as a NonExclusive list.
      if (context.Current.PreviousTokenKind == TokenKind.CloseParen)
        return false;
      AddDefaultCompletions(context, items);
      items.NonExclusive = true;
      return true;
    }

    internal bool CompleteValue103(SymbolContext context, IDEListItemCollection items)
    {
      // After an identifier, the next link decides. Otherwise the defaults are returned.
      if (context.Current.PreviousNodeType == MessageCode.Identifier)
        return false;
      AddDefaultCompletions(context, items);
      return true;
    }

    /// <summary>
    /// Completes at the current link (context.Current): the handler of its node's kind adds the
    /// items and tells whether they decide the list.
    /// </summary>
    internal bool CompleteAt(SymbolContext context, IDEListItemCollection result)
    {
      // Several node types share a handler. For example, Value101 and Value102 both go to
      // CompleteValue101. The handler may move context.Current, but GetCompletions resets it for
      // each link.
      MessageCode nodeType = context.Current.Node.NodeType;
      bool handled;
      switch (nodeType)
      {
        case MessageCode.Value101:
        case MessageCode.Value102:
          handled = CompleteValue101(context, result);
          break;
        case MessageCode.Value103:
          handled = CompleteValue103(context, result);
          break;
        case MessageCode.Value104:
          handled = CompleteValue104(context, result);
          break;
        case MessageCode.Value105:
          handled = CompleteValue105(context, result);
          break;
        case MessageCode.Value106:
          handled = CompleteValue106(context, result);
          break;
        case MessageCode.Value107:
          handled = CompleteValue107(context, result);
          break;
        case MessageCode.Value109:
        case MessageCode.Value110:
          handled = CompleteValue109(context, result);
          break;
        case MessageCode.Value111:
          handled = CompleteValue111(context, result);
          break;
        case MessageCode.Value112:
        case MessageCode.Value144:
        case MessageCode.Value166:
          handled = CompleteValue112(context, result);
          break;
        case MessageCode.Value113:
        case MessageCode.Value118:
        case MessageCode.Value177:
          handled = CompleteValue113(context, result);
          break;
        case MessageCode.Value114:
        case MessageCode.Value178:
          handled = CompleteValue114(context, result);
          break;
        case MessageCode.Value115:
          handled = CompleteValue115(context, result);
          break;
        case MessageCode.Value119:
          handled = CompleteValue119(context, result);
          break;
        case MessageCode.Value120:
          handled = CompleteValue120(context, result);
          break;
        case MessageCode.Value121:
          handled = CompleteValue121(context, result);
          break;
        case MessageCode.Value124:
        case MessageCode.Value125:
          handled = CompleteValue124(context, result);
          break;
        case MessageCode.Value127:
          handled = CompleteValue127(context, result);
          break;
        case MessageCode.Value128:
          handled = CompleteExceptBlock(context, result);
          break;
        case MessageCode.Value129:
          handled = CompleteValue129(context, result);
          break;
        case MessageCode.Value130:
          handled = CompleteFinallyBlock(context, result);
          break;
        case MessageCode.Value131:
          handled = CompleteValue131(context, result);
          break;
        case MessageCode.Value132:
        case MessageCode.Value133:
          handled = CompleteValue132(context, result);
          break;
        case MessageCode.Value135:
          handled = CompleteValue135(context, result);
          break;
        case MessageCode.Value136:
          handled = CompleteValue136(context, result);
          break;
        case MessageCode.Value138:
          handled = CompleteValue138(context, result);
          break;
        case MessageCode.Value139:
          handled = CompleteValue139(context, result);
          break;
        case MessageCode.Value141:
          handled = CompleteValue141(context, result);
          break;
        case MessageCode.Value142:
        case MessageCode.Value158:
          handled = CompleteValue142(context, result);
          break;
        case MessageCode.Value143:
          handled = CompleteValue143(context, result);
          break;
        case MessageCode.Value145:
          handled = CompleteValue145(context, result);
          break;
        case MessageCode.Value146:
          handled = CompleteValue146(context, result);
          break;
        case MessageCode.Value147:
          handled = CompleteValue147(context, result);
          break;
        case MessageCode.Value148:
          handled = CompleteValue148(context, result);
          break;
        case MessageCode.Value149:
          handled = CompleteValue149(context, result);
          break;
        case MessageCode.Value151:
          handled = FinishMemberDeclCollection(context, result);
          break;
        case MessageCode.Value152:
          handled = CompleteValue152(context, result);
          break;
        case MessageCode.Value154:
          handled = CompleteValue154(context, result);
          break;
        case MessageCode.Value156:
          handled = CompleteValue156(context, result);
          break;
        case MessageCode.Value157:
          handled = CompleteValue157(context, result);
          break;
        case MessageCode.Value159:
          handled = CompleteValue159(context, result);
          break;
        case MessageCode.Value160:
          handled = CompleteValue160(context, result);
          break;
        case MessageCode.Value162:
          handled = CompleteValue162(context, result);
          break;
        case MessageCode.Value163:
          handled = CompleteValue163(context, result);
          break;
        case MessageCode.Value165:
          handled = CompleteIndexer(context, result);
          break;
        case MessageCode.Value168:
          handled = CompleteValue168(context, result);
          break;
        case MessageCode.Value169:
          handled = CompleteStatement(context, result);
          break;
        case MessageCode.Value170:
          handled = CompleteValue170(context, result);
          break;
        case MessageCode.Value171:
          handled = CompleteTryBlock(context, result);
          break;
        case MessageCode.Value173:
          handled = CompleteValue173(context, result);
          break;
        case MessageCode.Value174:
          handled = CompleteValue174(context, result);
          break;
        case MessageCode.Value176:
          handled = CompleteValue176(context, result);
          break;
        case MessageCode.Value192:
          handled = CompleteValue192(context, result);
          break;
        case MessageCode.Value193:
          handled = CompleteValue193(context, result);
          break;
        case MessageCode.Value194:
          handled = CompleteValue194(context, result);
          break;
        case MessageCode.Value195:
          handled = CompleteValue195(context, result);
          break;
        case MessageCode.Value196:
          handled = CompleteValue196(context, result);
          break;
        case MessageCode.Value197:
          handled = CompleteValue197(context, result);
          break;
        case MessageCode.Value198:
          handled = CompleteValue198(context, result);
          break;
        case MessageCode.Value199:
          handled = CompleteValue199(context, result);
          break;
        case MessageCode.Value200:
          handled = CompleteValue200(context, result);
          break;
        case MessageCode.Value201:
          handled = CompleteValue201(context, result);
          break;
        case MessageCode.Value202:
          handled = CompleteValue202(context, result);
          break;
        case MessageCode.Value203:
          handled = CompleteValue203(context, result);
          break;
        case MessageCode.Value205:
          handled = CompleteValue205(context, result);
          break;
        default:
          // Any node type without a case gives false unless it is Special and CompleteSpecial
          // accepts it, so unknown nodes simply pass control to the next link.
          handled = nodeType == MessageCode.Special && CompleteSpecial(context, result);
          break;
      }
      return handled;
    }

    public IDEListItemCollection GetCompletions(CodeDocument document, SourcePosition position)
    {
      SymbolContext context = BuildContext(document, position, false, true);
      IDEListItemCollection result = new IDEListItemCollection();
      // The scope string ties the list to the document's file path, as "File:" followed by the
      // path.
      result.ScopeString = string.Concat("File:", context.Document.FilePath);
      for (ChainLink link = context.Chain; link != null; link = link.Next)
      {
        // Current is set afresh for every link because handlers step it back. The search always
        // resumes from the chain's own next link, never from where a handler left Current.
        context.Current = link;
        // Items added by a handler that returned false stay in the result, so a later handler's
        // list can include them, such as the 'in' or 'else' added before a false. A
        // CompletionUnavailableException is not caught and ends the search.
        bool handled = CompleteAt(context, result);
        if (handled)
          return result;
      }
      // If every link returns false, there is no usable context and an InvalidContextException
      // with the resource message is thrown.
      throw new InvalidContextException(Resources.NoCompletionContext);
    }

    private bool AllDocumentsLoaded()
    {
      // Once every child document has been seen loaded, the answer is cached in allLoaded and the
      // child scopes are not checked again. With no child scopes the result is true at once.
      if (allLoaded) return true;
      foreach (CodeDocument d in childScopes.Values)
        if (!d.IsLoaded) return false;

      allLoaded = true;
      return true;
    }


    private void SetDefinitionFilesPath(string path)
    {
      // A null or empty path falls back to the directory of the assembly that defines
      // System.String.
      if (string.IsNullOrEmpty(path))
        path = Path.GetDirectoryName(typeof(string).Assembly.Location);

      // The type table is rebuilt only when the path differs ignoring case, so "Lib" and "lib"
      // count as the same path and trigger no rebuild.
      if (string.Compare(currentPath, path, StringComparison.InvariantCultureIgnoreCase) != 0)
      {
        currentPath = path;

        DoFillTableOfTypes();
      }
    }

    public void Reset()
    {
    }

    /// <summary>Constructor: creates a new instance of <see cref="CodeCompletionProvider"/>.</summary>
    public CodeCompletionProvider(System.String language, [System.Runtime.InteropServices.DefaultParameterValue(null)] AssemblyLoader loader)
    {
      // The types found by name are the resolver's registry (typesByName), compared without regard
      // to case as the language's names are.
      symbolCache = new Dictionary<string, TypeReference>(StringComparer.OrdinalIgnoreCase);
      // The same dictionary instance is stored in both fields, so anything added through one is
      // seen through the other.
      typesByName = symbolCache;
      initialized = false;
      knownTypes = new List<TypeReference>();
      allowUnqualified = true;
      allLoaded = false;
      searchPaths = new StringCollection();
      childScopes = new ScopeDictionary();
      outputName = "";
      ignoreCase = false;
      allowNested = false;
      // A culture already set is kept; only an unset one is filled from the calling thread's UI
      // culture.
      if (Localization.Culture == null) Localization.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
      // Profiling starts here and is stopped by Shutdown.
      Profiler.Start();

      // This default equals SetDefinitionFilesPath's fallback, so a later call with a null or
      // empty path finds the same path and does not refill the type table.
      currentPath = Path.GetDirectoryName(typeof(string).Assembly.Location);
      languageName = language;
      // Without a loader, a DefaultAssemblyLoader is made for this provider and flagged IsDefault;
      // a loader that is passed in is used as given.
      if (loader == null)
      {
        assemblyLoader = new DefaultAssemblyLoader(this);
        (assemblyLoader as DefaultAssemblyLoader).IsDefault = true;
      }
      else
        assemblyLoader = loader;
      typeContext = new ResolutionContext(null, this, null, null);
      parser = new TokenList();
      typeTable = new Hashtable();
      currentUnitName = GetMonoFrameworkDirectory();
      currentFileName = GetMonoRootDirectory();
      keywords = new List<string>();
      directives = new List<string>();
    }

    public void Initialize()
    {
    }

    public void Shutdown()
    {
      // Every child document is closed in turn; the null check on the key collection covers a
      // provider whose childScopes yields none.
      Dictionary<string, CodeDocument>.KeyCollection keys = childScopes.Keys;
      IEnumerator<string> enumerator = keys == null ? null : keys.GetEnumerator();
      while (enumerator != null && enumerator.MoveNext())
      {
        string key = (string)enumerator.Current;
        childScopes[key].Close();
      }
      // childScopes is set to null after closing, so code that enumerates it, such as
      // AllDocumentsLoaded before allLoaded is set, cannot run afterwards.
      childScopes = null;
      Profiler.Stop();
    }

  }
}
