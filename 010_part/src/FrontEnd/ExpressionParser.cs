/*
 * Parses source expressions by recursive descent and builds expression nodes from them.
 * ParseFullExpression calls ParseBinaryExpression (comparisons, in, is and implies), which calls
 * ParseAdditiveExpression (+, -, or, xor), which calls ParseMultiplicativeExpression (*, /, div,
 * mod, and, shl, shr, as), which calls ParseUnaryExpression (prefix operators, literals,
 * parentheses, names and keyword forms). Every method reads and advances the one tokenizer on
 * scope.Session, reports problems through scope.Host, and returns null (or false) so each caller
 * unwinds at once. When scope.Session.DeferResolve is set, postfix chains are gathered into
 * unresolved chain nodes by ParsePostfixOperators; when it is clear, operands are checked with
 * CallBinder and resolved with ValueResolver as they are built. Some parsers change scope.Flags
 * bit 1 or scope.Kind while they parse a nested part.
 */
namespace FrontEnd
{
  using System;
  using System.Collections.Generic;
  using CoreModel;
  using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;
  using Metadata;
  using Tokens;
  using Prirara.Parsing;

  internal static class ExpressionParser
  {
    /// <summary>
    /// Parses one complete expression. Outside deferred mode the tree must pass CallBinder.Check
    /// and then ValueResolver.ResolveValueRef; otherwise the result is null. In deferred mode any
    /// postfix chain that follows is added instead, and no checking is done here.
    /// </summary>
    internal static ExpressionNode ParseFullExpression(ScopeContext scope)
    {
      var Result = ParseBinaryExpression(scope);
      if (!scope.Session.DeferResolve)
      {
        // The || short-circuits, so ResolveValueRef runs only after Check succeeds.
        // ResolveValueRef receives Result by ref and may replace it with a different node, which
        // is the one returned.
        if (!CallBinder.Check(scope.Host,scope,Result) || !ValueResolver.ResolveValueRef(scope.Host,scope,ref Result))
        {
          return null;
        }
      }
      else
      {
        // ParsePostfixOperators returns the head of the chain. That head can be a new node that
        // wraps Result, so the value must be reassigned.
        Result = ParsePostfixOperators(scope,Result);
      }

      return Result;
    }

    /// <summary>
    /// Handles the lowest-precedence level as a left-associative loop over additive operands. For
    /// example, a = b &lt;&gt; c becomes (a = b) &lt;&gt; c. The exception is a chain of relational
    /// operators that BuildRangeExpression agrees to merge. The right operand of 'is' is read as a
    /// type, not as an expression.
    /// </summary>
    internal static ExpressionNode ParseBinaryExpression(ScopeContext scope)
    {
      var Result = ParseAdditiveExpression(scope);
      if (Result == null)
      {
        return null;
      }

      // 'implies' is matched on KeywordToken and every other operator on Token. A bare 'not' also
      // enters the loop, but only so the next token can be tested for 'not in'.
      while ((scope.Session.Tokenizer.Token == TokenKind.GreaterOrEqual) || (scope.Session.Tokenizer.Token == TokenKind.LessOrEqual) || (scope.Session.Tokenizer.Token == TokenKind.GreaterThan) || (scope.Session.Tokenizer.Token == TokenKind.LessThan) || (scope.Session.Tokenizer.Token == TokenKind.Equal) || (scope.Session.Tokenizer.Token == TokenKind.NotEqual) || (scope.Session.Tokenizer.Token == TokenKind.In) || (scope.Session.Tokenizer.Token == TokenKind.Not) || (scope.Session.Tokenizer.Token == TokenKind.Is) || (scope.Session.Tokenizer.KeywordToken == TokenKind.Implies))
      {
        // The left operand is checked again on each pass before it is combined with another
        // operand. A failed check ends the whole parse with null.
        if (!CallBinder.Check(scope.Host,scope,Result))
        {
          return null;
        }

        // 'implies' wins over Token because it is recognised only through KeywordToken.
        // optionalOpType later records the negated forms 'not in' and 'is not'.
        var opType = scope.Session.Tokenizer.KeywordToken == TokenKind.Implies ? TokenKind.Implies : scope.Session.Tokenizer.Token;
        var optionalOpType = false;
        // Reads one token ahead. If 'in' follows, the pair is treated as 'not in' and negated
        // later. Otherwise the position is restored and the loop ends, leaving 'not' unconsumed
        // for the caller to handle.
        if (opType == TokenKind.Not)
        {
          scope.Session.Tokenizer.SavePosition();
          scope.Session.Tokenizer.Next();
          if (scope.Session.Tokenizer.Token == TokenKind.In)
          {
            opType = scope.Session.Tokenizer.Token;
            optionalOpType = true;
          }
          else
          {
            scope.Session.Tokenizer.RestorePosition();
            break;
          }
        }

        scope.Session.Tokenizer.Next();         // continue with the next token.

        // 'is not T' sets the same negation flag; the switch below turns it into
        // OperatorKind.IsNot.
        if ((opType == TokenKind.Is) && (scope.Session.Tokenizer.Token == TokenKind.Not))
        {
          optionalOpType = true;
          scope.Session.Tokenizer.Next();
        }

        ExpressionNode on2;

        // In deferred mode, a '<' after a typed chain expression is taken as a generic argument
        // list when SkipTypeArgumentList(scope, 1) accepts the tokens ahead. Chains that already
        // end in an ArrayExpression2, and ThisReference, are excluded. The arguments are attached
        // to the end of the chain and the method returns right after the closing '>', so no
        // further operators are combined here.
        if ((opType == TokenKind.LessThan) && scope.Session.DeferResolve && ParseHelpers.SkipTypeArgumentList(scope, 1) && (Result is Prirara.Compiler.TypedExpression) && !(Result is Prirara.Compiler.ArrayExpression2) && !(Result is CoreModel.ThisReference))
        {
          var nc = new Prirara.Compiler.ArrayExpression2();
          GetLastChainLink((Prirara.Compiler.TypedExpression)Result).Next = nc;
          scope.Session.Tokenizer.MarkStart(nc.Position);
          // The Count == 0 test makes the loop run at least once. From the second pass onward, the
          // first step consumes the comma that separated the arguments.
          while (scope.Session.Tokenizer.Token == TokenKind.Comma || nc.Elements.Count == 0)
          {
            if (nc.Elements.Count != 0)
            {
              scope.Session.Tokenizer.Next();
            }

            // A dotted identifier followed by '>' or ',' is a plain type-like argument. It is
            // re-parsed at the additive level, so '>' is not consumed as a comparison. Anything
            // else is parsed as a full binary expression. For example, in Map<A.B, C>, A.B stops
            // at ','. Both branches restore the position so parsing starts again at the
            // identifier.
            if (scope.Session.Tokenizer.Token == TokenKind.Identifier)
            {
              scope.Session.Tokenizer.SavePosition();
              scope.Session.Tokenizer.Next();
              while (scope.Session.Tokenizer.Token == TokenKind.Dot)
              {
                scope.Session.Tokenizer.Next();
                if (scope.Session.Tokenizer.Token != TokenKind.Identifier)
                {
                  break;
                }

                scope.Session.Tokenizer.Next();
              }

              if ((scope.Session.Tokenizer.Token == TokenKind.GreaterThan) || (scope.Session.Tokenizer.Token == TokenKind.Comma))
              {
                scope.Session.Tokenizer.RestorePosition();
                on2 = ParseAdditiveExpression(scope);
              }
              else
              {
                scope.Session.Tokenizer.RestorePosition();
                on2 = ParseBinaryExpression(scope);
              }
            }
            else
            {
              on2 = ParseAdditiveExpression(scope);
            }

            if (on2 == null)
            {
              return null;
            }

            nc.Elements.Add(on2);
          }

          // A closing '>' is required. Its absence is reported and also sets HasFatalError.
          if (scope.Session.Tokenizer.Token != TokenKind.GreaterThan)
          {
            scope.Host.ReportError(scope.Session, OpCode.ᢝ, "");
            scope.Host.HasFatalError = true;
            return null;
          }

          scope.Session.Tokenizer.Next();
          return Result;
        }

        // After 'is', the right side goes through ParseNativeTypeReference, which wraps the parsed
        // type in a LocalVariableExpression node.
        if (opType == TokenKind.Is)
        {
          on2 = ParseNativeTypeReference(scope);
        }
        else
        {
          on2 = ParseAdditiveExpression(scope);
        }

        if (on2 == null)
        {
          return null;
        }

        if (!CallBinder.Check(scope.Host,scope,on2))
        {
          return null;
        }

        // 'a implies b' is rewritten as a ConditionalExpression built from the left operand, a
        // boolean true constant and the right operand. Outside deferred mode, both operands are
        // resolved to values and checked before the rewrite, and the new node is resolved and
        // checked afterwards.
        if (opType == TokenKind.Implies)
        {
          if (!scope.Session.DeferResolve)
          {
            if (!ValueResolver.ResolveValueRef(scope.Host,scope,ref Result))
            {
              return null;
            }

            if (!CallBinder.Check(scope.Host,scope,Result))
            {
              return null;
            }
          }

          if (!scope.Session.DeferResolve)
          {
            if (!ValueResolver.ResolveValueRef(scope.Host,scope,ref on2))
            {
              return null;
            }

            if (!CallBinder.Check(scope.Host,scope,on2))
            {
              return null;
            }
          }

          on2 = new CoreModel.ConditionalExpression(Result, new CodeModel.ConstantInitializer(scope.Host.FBooleanTypeDef, true), on2, null);
          // The conditional takes the left operand's position, so diagnostics point at the start
          // of the whole implication.
          on2.Position.Assign(Result.Position);
          if (!scope.Session.DeferResolve)
          {
            if (!ValueResolver.ResolveValueRef(scope.Host,scope,ref on2))
            {
              return null;
            }

            if (!CallBinder.Check(scope.Host,scope,on2))
            {
              return null;
            }
          }

          Result = on2;
        }
        else
        {
          // Maps the operator token to a tree operator. 'not' never reaches this point on its own,
          // because it either became 'in' or ended the loop.
          CoreModel.OperatorKind connectType;
          switch (opType)
          {
            case TokenKind.GreaterOrEqual:
              connectType = CoreModel.OperatorKind.GreaterOrEqual;
              break;
            case TokenKind.LessOrEqual:
              connectType = CoreModel.OperatorKind.LessOrEqual;
              break;
            case TokenKind.GreaterThan:
              connectType = CoreModel.OperatorKind.Greater;
              break;
            case TokenKind.LessThan:
              connectType = CoreModel.OperatorKind.Less;
              break;
            case TokenKind.Equal:
              connectType = CoreModel.OperatorKind.Equal;
              break;
            case TokenKind.NotEqual:
              connectType = CoreModel.OperatorKind.NotEqual;
              break;
            case TokenKind.In:
              connectType = CoreModel.OperatorKind.In;
              break;
            case TokenKind.Is:
              if (optionalOpType)
              {
                connectType = CoreModel.OperatorKind.IsNot;
              }
              else
              {
                connectType = CoreModel.OperatorKind.Is;
              }

              break;
            default:
              connectType = CoreModel.OperatorKind.Add;
              break;
          }

          // Handles chained comparisons. If the new operator and the operator of a BinaryNode
          // already on the left are both relational, BuildRangeExpression is offered the pieces.
          // For 1 <= x < 10, Result is (1 <= x) and on2 is 10, so Left=1, Right=x, third=10 with
          // LessOrEqual and Less are passed. A non-null result replaces the tree; null falls back
          // to a plain nested BinaryNode.
          if (CoreModel.Helpers.IsRelationalOperator(connectType) && (Result is CoreModel.BinaryNode) && CoreModel.Helpers.IsRelationalOperator(((CoreModel.BinaryNode)Result).Operator))
          {
            var grouped = CompilerProject.BuildRangeExpression(scope.Host, scope, ((CoreModel.BinaryNode)Result).Left, ((CoreModel.BinaryNode)Result).Right, on2, ((CoreModel.BinaryNode)Result).Operator, connectType, scope.Session);
            if (grouped != null)
            {
              Result = grouped;
              continue;
            }
          }

          var newOp = new CoreModel.BinaryNode();
          // The node starts where its left operand starts, so the span of a chain grows leftward
          // with every operator that is added.
          scope.Session.Tokenizer.MarkStart(newOp.Position);
          newOp.Position.CopyStartFrom(Result.Position);
          newOp.Left = Result;
          newOp.Right = on2;
          newOp.Operator = connectType;
          Result = newOp;

          // 'not in' is stored as Not(In(left, right)). For a not in S, the In node is built first
          // and then wrapped.
          if (connectType == CoreModel.OperatorKind.In)
          {
            if (optionalOpType)
            {
              var lnot = new CoreModel.UnaryNode();
              scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)lnot.Position);
              lnot.Operand = Result;
              lnot.Operator = CoreModel.OperatorKind.Not;
              Result = lnot;
            }
          }
        }
      }

      return Result;
    }

    /// <summary>
    /// Handles the additive level, where 'or' and 'xor' share precedence with + and -. It runs
    /// left-associatively over multiplicative operands. Adding two string or character constants is
    /// folded into a single constant here instead of building a node.
    /// </summary>
    internal static ExpressionNode ParseAdditiveExpression(ScopeContext scope)
    {
      var Result = ParseMultiplicativeExpression(scope);
      if (Result == null)
      {
        return null;
      }

      while ((scope.Session.Tokenizer.Token == TokenKind.Plus) || (scope.Session.Tokenizer.Token == TokenKind.Minus) || (scope.Session.Tokenizer.Token == TokenKind.Or) || (scope.Session.Tokenizer.Token == TokenKind.Xor))
      {
        if (!CallBinder.Check(scope.Host,scope,Result))
        {
          return null;
        }

        var opType = scope.Session.Tokenizer.Token;
        scope.Session.Tokenizer.Next();
        var on = ParseMultiplicativeExpression(scope);

        if (on == null)
        {
          return null;
        }

        CoreModel.OperatorKind connectType;
        string msg;
        CoreModel.BinaryNode newOp;
        switch (opType)
        {
          case TokenKind.Plus:
            connectType = CoreModel.OperatorKind.Add;
            break;
          case TokenKind.Minus:
            connectType = CoreModel.OperatorKind.Subtract;
            break;
          case TokenKind.Or:
            connectType = CoreModel.OperatorKind.Or;
            break;
          case TokenKind.Xor:
            connectType = CoreModel.OperatorKind.Xor;
            break;
          default:
            connectType = CoreModel.OperatorKind.Add;
            break;
        }

        // Folding applies only to Add when both sides are constants whose value kind is 13 or 2.
        // These are the primitive type numbers ParseStringLiteral uses for strings and single
        // characters. The texts are joined into the left constant, a character constant is retyped
        // to string, and the right constant is dropped. For example, 'a' + 'bc' gives the string
        // 'abc'.
        if ((connectType == CoreModel.OperatorKind.Add) && (Result.ValueKind == CoreModel.ValueKind.Constant) && (on.ValueKind == CoreModel.ValueKind.Constant))
        {
          if (((CodeModel.ConstantInitializer)Result).Value.Kind == 13 || ((CodeModel.ConstantInitializer)Result).Value.Kind == 2)
          {
            if (((CodeModel.ConstantInitializer)on).Value.Kind == 13 || ((CodeModel.ConstantInitializer)on).Value.Kind == 2)
            {
              msg = ((CodeModel.ConstantInitializer)Result).Value.AsString + ((CodeModel.ConstantInitializer)on).Value.AsString;
              if (((CodeModel.ConstantInitializer)Result).Value.Kind != 13)
              {
                ((CodeModel.ConstantInitializer)Result).Value.DeclaredType = scope.Host.FStringTypeDef;
              }

              ((CodeModel.ConstantInitializer)Result).Value.AsString = msg;
              // continue skips node creation, so Result is still the same, now-updated constant
              // object and the loop goes on with the next operator.
              continue;
            }
          }
        }

        newOp = new CoreModel.BinaryNode();
        scope.Session.Tokenizer.MarkStart(newOp.Position);
        newOp.Position.CopyStartFrom(Result.Position);
        newOp.Left = Result;
        newOp.Right = on;
        newOp.Operator = connectType;
        Result = newOp;
      }

      return Result;
    }

    /// <summary>
    /// Handles the multiplicative level, which also holds 'and', shl, shr and 'as'. So a or b and c
    /// parses as a or (b and c). The right operand of 'as' is read as a type. Every other right
    /// operand is a unary expression.
    /// </summary>
    internal static ExpressionNode ParseMultiplicativeExpression(ScopeContext scope)
    {
      var Result = ParseUnaryExpression(scope);
      if (Result == null)
      {
        return null;
      }

      while ((scope.Session.Tokenizer.Token == TokenKind.Slash) || (scope.Session.Tokenizer.Token == TokenKind.Asterisk) || (scope.Session.Tokenizer.Token == TokenKind.Div) || (scope.Session.Tokenizer.Token == TokenKind.Mod) || (scope.Session.Tokenizer.Token == TokenKind.And) || (scope.Session.Tokenizer.Token == TokenKind.Shl) || (scope.Session.Tokenizer.Token == TokenKind.Shr) || (scope.Session.Tokenizer.Token == TokenKind.As))
      {
        if (!CallBinder.Check(scope.Host,scope,Result))
        {
          return null;
        }

        var opType = scope.Session.Tokenizer.Token;
        scope.Session.Tokenizer.Next();
        ExpressionNode on;
        // Only 'as' takes a type on its right. For x as T, T becomes a LocalVariableExpression
        // carrying the type.
        if (opType == TokenKind.As)
        {
          on = ParseNativeTypeReference(scope);
        }
        else
        {
          on = ParseUnaryExpression(scope);
        }

        if (on == null)
        {
          return null;
        }

        CoreModel.OperatorKind connectType;
        switch (opType)
        {
          case TokenKind.Asterisk:
            connectType = CoreModel.OperatorKind.Multiply;
            break;
          case TokenKind.Slash:
            connectType = CoreModel.OperatorKind.Divide;
            break;
          case TokenKind.And:
            connectType = CoreModel.OperatorKind.And;
            break;
          case TokenKind.Div:
            connectType = CoreModel.OperatorKind.IntDivide;
            break;
          case TokenKind.Mod:
            connectType = CoreModel.OperatorKind.Modulo;
            break;
          case TokenKind.Shl:
            connectType = CoreModel.OperatorKind.ShiftLeft;
            break;
          case TokenKind.Shr:
            connectType = CoreModel.OperatorKind.ShiftRight;
            break;
          case TokenKind.As:
            connectType = CoreModel.OperatorKind.As;
            break;
          default:
            connectType = CoreModel.OperatorKind.Add;
            break;
        }

        var newOp = new CoreModel.BinaryNode();
        scope.Session.Tokenizer.MarkStart(newOp.Position);
        newOp.Position.CopyStartFrom(Result.Position);
        newOp.Left = Result;
        newOp.Right = on;
        newOp.Operator = connectType;
        Result = newOp;
      }

      return Result;
    }

    /// <summary>
    /// Parses one operand: prefix operators, literals, parenthesised or bracketed forms, and
    /// anything that starts with a name. Outside deferred mode, a following '.', '[' or ':' hands
    /// the operand back to ResolveExpression to continue the chain.
    /// </summary>
    internal static ExpressionNode ParseUnaryExpression(ScopeContext scope)
    {
      // When scope.Kind is 14 and the operand does not start with an identifier, the kind is
      // changed to 3. The change is not undone in this method.
      if (scope.Kind == (CoreModel.ContextKind)14)
      {
        if (scope.Session.Tokenizer.Token != TokenKind.Identifier)
        {
          scope.Kind = (CoreModel.ContextKind)3;
        }
      }
      ExpressionNode Result;
      CoreModel.UnaryNode newOp;
      // new, true, false and from are soft keywords (identifiers to the scanner with the keyword kind).
      switch (scope.Session.Tokenizer.KeywordToken == TokenKind.New || scope.Session.Tokenizer.KeywordToken == TokenKind.True || scope.Session.Tokenizer.KeywordToken == TokenKind.False || scope.Session.Tokenizer.KeywordToken == TokenKind.From ? scope.Session.Tokenizer.KeywordToken : scope.Session.Tokenizer.Token)
      {
        case TokenKind.Identifier:
        case TokenKind.Typeof:
        case TokenKind.Function:
        case TokenKind.Procedure:
        case TokenKind.Constructor:
        case TokenKind.Method:
        case TokenKind.Self:
        case TokenKind.Await:
        case TokenKind.String:
        case TokenKind.Object:
        case TokenKind.Result:
        case TokenKind.Create:
            // Names and the listed keyword-led forms are left entirely to
            // ResolutionRules.ResolveExpression, with no prior expression and inference mode 0.
            Result = ResolutionRules.ResolveExpression(scope,null,(Core.InferenceMode)0);
            if (Result == null)
            {
              return null;
            }

            break;
        case TokenKind.From:
            // 'from' starts a query, which CastParser.ParseQuery parses from the current token.
            Result = CastParser.ParseQuery(scope);
            break;
        // 'old' parses the next unary operand and has ResolveConstantEntry replace it with a
        // handle to a captured copy.
        case TokenKind.Old:
            scope.Session.Tokenizer.Next();
            Result = ResolveConstantEntry(scope, ParseUnaryExpression(scope));
            break;
        // 'inherited' is consumed here; ParseNewExpression parses the member call that follows it.
        case TokenKind.Inherited:
            scope.Session.Tokenizer.Next();
            Result = ParseNewExpression(scope);
            if (Result == null)
            {
              return null;
            }

            break;
        // '[' starts a set or array literal. ParseArgumentList consumes both brackets and stores a
        // new ArrayExpression in Result.
        case TokenKind.OpenBracket:
            Result = null;
            if (!ParseArgumentList(scope, ref Result))
            {
              return null;
            }

            break;
        // 'not' applies only to the next unary operand. So not a and b parses as (not a) and b.
        case TokenKind.Not:
            scope.Session.Tokenizer.Next();
            Result = ParseUnaryExpression(scope);
            if (Result == null)
            {
              return null;
            }

            newOp = new CoreModel.UnaryNode();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)newOp.Position);
            newOp.Operator = CoreModel.OperatorKind.Not;
            newOp.Operand = Result;
            Result = newOp;
            break;
        // Unary minus and plus take a whole multiplicative expression, unlike 'not'. So -a * b
        // becomes Minus(a * b).
        case TokenKind.Minus:
            scope.Session.Tokenizer.Next();
            Result = ParseMultiplicativeExpression(scope);
            if (Result == null)
            {
              return null;
            }

            newOp = new CoreModel.UnaryNode();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)newOp.Position);
            newOp.Operator = CoreModel.OperatorKind.Minus;
            newOp.Operand = Result;
            Result = newOp;
            break;
        case TokenKind.Plus:
            scope.Session.Tokenizer.Next();
            Result = ParseMultiplicativeExpression(scope);
            if (Result == null)
            {
              return null;
            }

            newOp = new CoreModel.UnaryNode();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)newOp.Position);
            newOp.Operator = CoreModel.OperatorKind.Plus;
            newOp.Operand = Result;
            Result = newOp;
            break;
        // 'nil' becomes an empty LiteralNode.
        case TokenKind.Nil:
            scope.Session.Tokenizer.Next();
            Result = new CoreModel.LiteralNode();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
            break;
        // '@' takes an entire binary expression as its operand. Outside deferred mode,
        // CallBinder.BindAddressOf turns it into an address-of node, or null on failure.
        case TokenKind.At:
            scope.Session.Tokenizer.Next();
            Result = ParseBinaryExpression(scope);
            if (Result == null)
            {
              return null;
            }

            if (!scope.Session.DeferResolve)
            {
              Result = CallBinder.BindAddressOf(scope.Host,scope,Result);
            }

            if (Result == null)
            {
              return null;
            }

            break;
        // A '(' is first offered to ParseRecordInitializer. Result 2 is a failure. Result 0 means
        // it was not a record initializer, so the parenthesised expression is parsed here. Any
        // other result keeps the node ParseRecordInitializer stored in Result.
        case TokenKind.OpenParen:
            Result = null;
            switch (ResolutionRules.ParseRecordInitializer(scope, ref Result))
            {
              case (CoreModel.ResolveResult)2:
                return null;
              case (CoreModel.ResolveResult)0:
                scope.Session.Tokenizer.Next();
                var oldNextOper = scope.Flags;
                // Inside parentheses, flag bit 1 is cleared. That bit blocks ':' as a postfix
                // operator in ParsePostfixOperators, so it is allowed again until the parenthesis
                // closes. The flags are restored before the null check, so they are also reset on
                // failure.
                scope.Flags = scope.Flags & ~(CoreModel.ModifierFlags)1;
                Result = ParseBinaryExpression(scope);
                scope.Flags = oldNextOper;
                if (Result == null)
                {
                  return null;
                }

                // A missing ')' is reported, but HasFatalError is not set on this path.
                if (scope.Session.Tokenizer.Token != TokenKind.CloseParen)
                {
                  scope.Host.ReportError(scope.Session,(OpCode)10,"");
                  return null;
                }

                scope.Session.Tokenizer.Next();
                break;
            }

            break;
        case TokenKind.StringLiteral:
        case TokenKind.CharLiteral:
            Result = new CodeModel.ConstantInitializer();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
            ((CodeModel.ConstantInitializer)Result).Value = ParseStringLiteral(scope);
            break;
        case TokenKind.Number:
        case TokenKind.HexLiteral:
        case TokenKind.CharCode:
            Result = new CodeModel.ConstantInitializer();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
            ((CodeModel.ConstantInitializer)Result).Value = ParseIntegerLiteral(scope, scope.Session.Tokenizer.KeyOrText);
            scope.Session.Tokenizer.Next();
            break;
        case TokenKind.RealLiteral:
            Result = new CodeModel.ConstantInitializer();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
            ((CodeModel.ConstantInitializer)Result).Value = ParseDoubleLiteral(scope, scope.Session.Tokenizer.KeyOrText);
            scope.Session.Tokenizer.Next();
            break;
        case TokenKind.New:
            scope.Session.Tokenizer.Next();
            // After 'new', the type, object initializer or delegate form is parsed by
            // ParseTypeReferenceOrDelegate.
            Result = ParseTypeReferenceOrDelegate(scope);
            if (Result == null)
            {
              return null;
            }

            break;
        // 'true' and 'false' become boolean constants typed with the host's boolean type
        // definition.
        case TokenKind.True:
            scope.Session.Tokenizer.Next();
            Result = new CodeModel.ConstantInitializer();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
            ((CodeModel.ConstantInitializer)Result).Value = new CoreModel.ConstantValue(scope.Host.FBooleanTypeDef);
            ((CodeModel.ConstantInitializer)Result).Value.AsBoolean = true;
            break;
        case TokenKind.False:
            scope.Session.Tokenizer.Next();
            Result = new CodeModel.ConstantInitializer();
            scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
            ((CodeModel.ConstantInitializer)Result).Value = new CoreModel.ConstantValue(scope.Host.FBooleanTypeDef);
            ((CodeModel.ConstantInitializer)Result).Value.AsBoolean = false;
            break;
        default:
            // Only these type-like starts reach ResolveExpression from the default case: async of,
            // parallel async, future async of, '^', and array of followed by '['. The same set is
            // tested in ParseTypeReferenceOrDelegate. Any other token is an error, reported with
            // code 16.
            if (((scope.Session.Tokenizer.KeywordToken == TokenKind.Async) && (scope.Session.Tokenizer.Peek() == TokenKind.Of)) || ((scope.Session.Tokenizer.KeywordToken == TokenKind.Parallel) && (scope.Session.Tokenizer.Peek() == TokenKind.Async)) || ((scope.Session.Tokenizer.KeywordToken == TokenKind.Future) && scope.Session.Tokenizer.Peek(TokenKind.Async, TokenKind.Of)) || (scope.Session.Tokenizer.Token == TokenKind.Caret) || ((scope.Session.Tokenizer.KeywordToken == TokenKind.Array) && scope.Session.Tokenizer.Peek(TokenKind.Of, TokenKind.OpenBracket)))
            {
              Result = ResolutionRules.ResolveExpression(scope,null,(Core.InferenceMode)0);
              if (Result == null)
              {
                return null;
              }
            }
            else
            {
              scope.Host.ReportError(scope.Session,(OpCode)16,"");
              return null;
            }

            break;
      }

      // In deferred mode the postfix chain is parsed without resolving. Otherwise the operand is
      // checked and resolved first, then passed to ResolveExpression as the prior expression so it
      // can continue the member, index or ':' chain.
      if (scope.Session.DeferResolve)
      {
        Result = ParsePostfixOperators(scope,Result);
      }
      else if ((scope.Session.Tokenizer.Token == TokenKind.Dot) || (scope.Session.Tokenizer.Token == TokenKind.OpenBracket) || (scope.Session.Tokenizer.Token == TokenKind.Colon))
      {
        if (!CallBinder.Check(scope.Host,scope,Result))
        {
          return null;
        }

        if (!ValueResolver.ResolveValueRef(scope.Host,scope,ref Result))
        {
          return null;
        }

        Result = ResolutionRules.ResolveExpression(scope,Result,(Core.InferenceMode)0);
      }

      return Result;
    }

    /// <summary>
    /// Captures the value of an 'old' expression. Each capture gets a temporary in the current
    /// method and is recorded in Contract.OldValues, and the handle to that temporary is returned
    /// in place of the expression. It is only allowed when scope.Kind is 9 and a method is present;
    /// otherwise error ᤐ is reported and null is returned.
    /// </summary>
    internal static ExpressionNode ResolveConstantEntry(ScopeContext scope,ExpressionNode value)
    {
      if (value == null)
      {
        return null;
      }

      if (scope.Kind != (CoreModel.ContextKind)9 || scope.Method == null)
      {
        scope.Host.ReportError(scope.Session,OpCode.ᤐ,"");
        return null;
      }

      if (!CallBinder.Check(scope.Host,scope,value))
      {
        return null;
      }

      // The list of captured values is created the first time it is needed.
      if (((CoreModel.MethodDefinition)scope.Method).Contract.OldValues == null)
      {
        ((CoreModel.MethodDefinition)scope.Method).Contract.OldValues = new List<CoreModel.ConstantCacheEntry>();
      }

      int i;
      // Only arguments and locals are deduplicated. old(x) written twice for argument x returns
      // the same handle, while old(f()) written twice gets two separate temporaries.
      if ((value.ValueKind == CoreModel.ValueKind.Argument) || (value.ValueKind == CoreModel.ValueKind.Local))
      {
        for (i = 0; i < ((CoreModel.MethodDefinition)scope.Method).Contract.OldValues.Count; i++)
        {
          var cached = ((CoreModel.MethodDefinition)scope.Method).Contract.OldValues[i];
          if (CoreModel.ExpressionNode.AreEqual(cached.Value, value))
          {
            return cached.Target;
          }
        }
      }

      var entry = new CoreModel.ConstantCacheEntry();
      entry.Value = value;
      // The temporary is allocated with the type the host derives for the expression in this
      // method, and is wrapped in a ConstantHandle.
      entry.Target = new CoreModel.ConstantHandle(((CoreModel.MethodDefinition)scope.Method).AllocateTemp(scope.Host.GetArgumentType(scope.Method,value)));
      // The printed source form of the expression names the temporary. For an argument printed as
      // x, the local is named old_x, with upper form OLD_ plus the simple upper-cased text.
      var nameAlt = global::Compiler.Printing.Printer.Format(scope,value);

      if (entry.Target.ValueKind == CoreModel.ValueKind.Local)
      {
        ((CoreModel.MethodDefinition)scope.Method).Locals[((CoreModel.ConstantHandle)entry.Target).LocalIndex].SetName("old_"+nameAlt, "OLD_"+CoreModel.Helpers.ToUpperSimple(nameAlt));
      }

      // The handle takes the method's own position, not the position of the 'old' expression.
      entry.Target.Position.Assign(scope.Method.Position);
      ((CoreModel.MethodDefinition)scope.Method).Contract.OldValues.Add(entry);

      return entry.Target;
    }

    /// <summary>
    /// Parses what follows 'inherited'. In deferred mode it returns a ThisReference whose Next is
    /// the rest of the expression. Otherwise it builds a call marked as inherited into the parent
    /// of the method's declaring type. The call is either to a named member or, when no name
    /// follows, to the member with the method's own name, forwarding all its parameters.
    /// </summary>
    internal static ExpressionNode ParseNewExpression(ScopeContext scope)
    {
      CoreModel.ThisReference Result;
      if (scope.Session.DeferResolve)
      {
        Result = new CoreModel.ThisReference();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result.Position);
        // In deferred mode an identifier must follow, checked by CheckUnitFeature with error code
        // ᢾ.
        if (!scope.Host.CheckUnitFeature(scope.Session,TokenKind.Identifier,OpCode.ᢾ))
        {
          return null;
        }

        Result.Next = ParseFullExpression(scope);
        if (Result.Next == null)
        {
          return null;
        }

        return Result;
      }

      // Resolved 'inherited' needs a current method and a declaring type that has a parent type.
      // Each missing piece is reported with its own error.
      if (scope.Method == null)
      {
        scope.Host.ReportError(scope.Session,OpCode.ᢾ,"");
        return null;
      }

      if (scope.Method.DeclaringType.ParentType == null)
      {
        scope.Host.ReportError(scope.Session,(OpCode)26,"");
        return null;
      }

      ExpressionNode target;
      // In a static method the call target is a type-valued expression for the parent type. In an
      // instance method it is a NullExpression node that FindMemberInHierarchy can replace.
      if (scope.Method.IsStatic)
      {
        target = new CoreModel.LocalVariableExpression();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)target.Position);
        ((CoreModel.LocalVariableExpression)target).Type = scope.Method.DeclaringType.ParentType;
      }
      else
      {
        target = new Prirara.Compiler.NullExpression();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)target.Position);
      }

      if ((scope.Session.Tokenizer.Token == TokenKind.Identifier) || (scope.Session.Tokenizer.Token == TokenKind.Create) || (scope.Session.Tokenizer.Token == TokenKind.Constructor))
      {
        // 'create' and 'constructor' are looked up under the fixed member name pair
        // "\0Create"/"\0CREATE"; any other name is looked up under its own text. Result 2 is a
        // failure. Result 0 means not found and is reported with the name. Anything else must have
        // produced a call.
        switch (MemberResolver2.FindMemberInHierarchy(scope,(target.ValueKind == CoreModel.ValueKind.TypeName),((scope.Session.Tokenizer.Token == TokenKind.Create) || (scope.Session.Tokenizer.Token == TokenKind.Constructor) ? "\0Create" : scope.Session.Tokenizer.Text),((scope.Session.Tokenizer.Token == TokenKind.Create) || (scope.Session.Tokenizer.Token == TokenKind.Constructor) ? "\0CREATE" : scope.Session.Tokenizer.KeyOrText),scope.Method.DeclaringType.ParentType,ref target))
        {
          case (CoreModel.ResolveResult)2:
            return null;
          case (CoreModel.ResolveResult)0:
            scope.Host.ReportError(scope.Session,(OpCode)9,scope.Session.Tokenizer.Text);
            return null;
          default:
            // A found member that is not a call, such as a field, is rejected with CallExpected.
            if (target.ValueKind == CoreModel.ValueKind.Call)
            {
              ((CoreModel.CallNode)target).IsInherited = true;
              ((CoreModel.CallNode)target).IsExplicitCall = true;
              ((CoreModel.CallNode)target).OwnerType = scope.Method.DeclaringType.SelfType;
            }
            else
            {
              scope.Host.ReportError(scope.Session,OpCode.CallExpected,"");
              return null;
            }
            break;
        }
      }
      else
      {
        // The bare form forwards every parameter of the current method, in order and with its
        // passing mode, to the inherited method of the same name; methods of kind ClassConstructor cannot do
        // this.
        if (((CoreModel.MethodDefinition)scope.Method).Kind == CoreModel.MethodKind2.ClassConstructor)
        {
          scope.Host.ReportError(scope.Session,OpCode.CallExpected,"");
          return null;
        }

        var call = new CoreModel.CallNode();
        // The forwarded call has call kind 2 for constructors and kind 0 for other methods.
        if (((CoreModel.MethodDefinition)scope.Method).Kind == CoreModel.MethodKind2.Constructor)
        {
          call.Kind = (CoreModel.CallKind)2;
        }
        else
        {
          call.Kind = (CoreModel.CallKind)0;
        }

        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)call.Position);
        call.SetMethodName(scope.Method.Name, scope.Method.UpperName);
        call.OwnerType = scope.Method.DeclaringType.SelfType;
        call.IsInherited = true;
        call.IsExplicitCall = true;
        call.Self = target;
        // Builds one ArgumentLoad per parameter, keeping its index and passing mode. For a method
        // (a; var b), the call receives argument 0 normally and argument 1 with mode Var.
        for (var i = 0; i < scope.Method.Parameters.Count; i++)
        {
          target = new CoreModel.ArgumentLoad();
          scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)target.Position);
          ((CoreModel.ArgumentLoad)target).Index = i;
          var slot = call.Arguments.Add();
          slot.Value = target;
          slot.Mode = scope.Method.Parameters[i].Modifier;
        }

        target = call;
      }

      // Both branches come here. The inherited flag is set once more before the final CallBinder
      // check, which decides between returning the call and returning null.
      if (target.ValueKind == CoreModel.ValueKind.Call)
      {
        ((CoreModel.CallNode)target).IsInherited = true;
      }

      if (!CallBinder.Check(scope.Host,scope,target))
      {
        return null;
      }

      return target;
    }

    /// <summary>
    /// The literal's type depends on the joined text. One character with no double-quoted part
    /// becomes a character (primitive 2); anything else, including an empty text, becomes a string
    /// (primitive 13). For example, 'a' gives a character and "a" gives a string.
    /// </summary>
    internal static CoreModel.ConstantValue ParseStringLiteral(ScopeContext scope)
    {
      // Adjacent string and character-code tokens join into one literal (a token may itself be a
      // run, 'a'#13'b': Helpers.UnquoteRun); two string tokens in a row insert a single quote
      // between them, and a third string token in a row ends the run.
      var text = "";
      // quoted is set as soon as any string token in the run starts with a double quote, which
      // forces a string result even for one character.
      var quoted = false;
      var lastWasString = false;
      var joined = false;
      string part;
      while ((scope.Session.Tokenizer.Token == TokenKind.StringLiteral) || (scope.Session.Tokenizer.Token == TokenKind.CharLiteral))
      {
        if (scope.Session.Tokenizer.Token == TokenKind.StringLiteral)
        {
          // Trace for 'a' 'b' 'c': the first token adds a and, because another string follows,
          // adds a quote and sets joined. The second adds b, making a'b. The third finds
          // lastWasString set and stops, leaving 'c' for the caller.
          if (lastWasString)
          {
            break;
          }

          lastWasString = true;
          part = scope.Session.Tokenizer.KeyOrText;
          if (part.Length > 0 && part[0] == '"')
          {
            quoted = true;
          }

          part = CoreModel.Helpers.UnquoteRun(part);
          // An unreadable string token is fatal; null is returned before the value is built.
          if (part == null)
          {
            scope.Host.HasFatalError = true;
            scope.Host.ReportError(scope.Session,(OpCode)16,"");
            return null;
          }

          text += part;
          scope.Session.Tokenizer.Next();
          if (scope.Session.Tokenizer.Token == TokenKind.StringLiteral && !joined)
          {
            text += "'";
            joined = true;
            lastWasString = false;
          }
        }
        else
        {
          // A character-code token clears both flags, so a string that follows it can start a new
          // quoted pair.
          lastWasString = joined = false;
          part = CoreModel.Helpers.UnquoteRun(scope.Session.Tokenizer.KeyOrText);
          if (part == null)
          {
            scope.Host.HasFatalError = true;
            scope.Host.ReportError(scope.Session,(OpCode)16,"");
          }
          text += part;

          scope.Session.Tokenizer.Next();
        }
      }

      CoreModel.ConstantValue Result;
      if (text.Length == 1 && !quoted)
      {
        Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(2));
        Result.AsChar = text[0];
      }
      else
      {
        Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(13));
        Result.AsString = text;
      }

      return Result;
    }

    /// <summary>
    /// Chooses the type of an integer constant from its value and from the unsigned flag that
    /// Helpers.ParseIntegerLiteral reports. Values in int range without the flag give Int32
    /// (primitive 7). Values in 0..uint.MaxValue give UInt32 (8). A negative value with the flag
    /// set is kept as a UInt64 bit pattern (10). Everything else gives Int64 (9).
    /// </summary>
    internal static CoreModel.ConstantValue ParseIntegerLiteral(ScopeContext scope,string text)
    {
      bool isUnsigned;
      var value = CoreModel.Helpers.ParseIntegerLiteral(text, out isUnsigned);
      CoreModel.ConstantValue Result;
      // For example, 5 gives Int32, 3000000000 gives UInt32, and -3000000000 is below int range
      // and negative without the unsigned flag, so it gives Int64. A flagged 5 skips the first
      // branch and gives UInt32.
      if (!isUnsigned && (value >= int.MinValue) && (value <= int.MaxValue))
      {
        Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(7));
        Result.AsInt32 = (int)value;
      }
      else if ((value <= uint.MaxValue) && (value >= 0))
      {
        Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(8));
        Result.AsUInt32 = (uint)value;
      }
      else if (isUnsigned && (value < 0))
      {
        Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(10));
        Result.AsUInt64 = (ulong)value;
      }
      else
      {
        Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(9));
        Result.AsInt64 = value;
      }

      // IsFrozen is set only for literals longer than one character whose first character is '$'
      // or '%'.
      if (text.Length > 1)
      {
        Result.IsFrozen = (text[0] == '$') || (text[0] == '%');
      }

      return Result;
    }

    /// <summary>
    /// Parses a bracketed list into a new ArrayExpression that is stored in result, starting at the
    /// opening '['. [] yields an empty list. Items are binary expressions separated by commas, and
    /// the final Next consumes the ']'. Returns false on any error, with result already replaced.
    /// </summary>
    internal static bool ParseArgumentList(ScopeContext scope,ref ExpressionNode result)
    {
      scope.Session.Tokenizer.Next();
      result = new CoreModel.ArrayExpression();
      scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)result.Position);
      if (scope.Session.Tokenizer.Token != TokenKind.CloseBracket)
      {
        while (true)
        {
          var item = ParseBinaryExpression(scope);
          if (item == null)
          {
            return false;
          }
          // '..' between two expressions forms a range, and the list records that it holds
          // ranges.
          if (scope.Session.Tokenizer.Token == TokenKind.DotDot)
          {
            scope.Session.Tokenizer.Next();
            // The range stores the lower and upper bounds as Left and Right of a BinaryExpression.
            // For [1..5, 9] the list holds the range 1..5 and the single value 9, and HasRanges is
            // set.
            item = new CoreModel.BinaryExpression(item, ParseBinaryExpression(scope));
            if (((CoreModel.BinaryExpression)item).Right == null)
            {
              return false;
            }
            ((CoreModel.ArrayExpression)result).HasRanges = true;
          }
          ((CoreModel.ArrayExpression)result).Add(item);
          if (scope.Session.Tokenizer.Token == TokenKind.CloseBracket)
          {
            break;
          }

          // Anything other than ',' or ']' after an item is reported with error code 13.
          if (scope.Session.Tokenizer.Token != TokenKind.Comma)
          {
            scope.Host.ReportError(scope.Session,(OpCode)13,"");
            return false;
          }
          scope.Session.Tokenizer.Next();
        }
      }
      scope.Session.Tokenizer.Next();

      return true;
    }

    /// <summary>
    /// Creates a real constant (primitive 12) and parses the text with the invariant culture, so
    /// '.' is the decimal separator on any machine.
    /// </summary>
    internal static CoreModel.ConstantValue ParseDoubleLiteral(ScopeContext scope,string text)
    {
      var Result = new CoreModel.ConstantValue(scope.Host.GetPrimitiveType(12));
      try
      {
        Result.AsDouble = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
      }
      catch
      {
      }

      return Result;
    }

    /// <summary>
    /// Appends postfix links (generic arguments, [ ], ( ), '.' members and ':' qualifiers) and
    /// returns the head of the resulting chain. Result always points at the last link. If the
    /// current node is a TypedExpression, the new link is hung off the end of its Next chain and
    /// head is unchanged. Otherwise the new link wraps the current node in Expression and becomes
    /// the new head.
    /// </summary>
    internal static ExpressionNode ParsePostfixOperators(ScopeContext scope,ExpressionNode head)
    {
      ExpressionNode Result = head;
      // ':' counts only while flag bit 1 is clear, and '<' counts only when
      // SkipTypeArgumentList(scope, 0) accepts what follows. Otherwise the loop stops and the
      // token is left for an enclosing parser, for example as a comparison.
      while ((Result != null) && (((scope.Session.Tokenizer.Token == TokenKind.Colon) && ((scope.Flags & (CoreModel.ModifierFlags)1) == 0)) || (scope.Session.Tokenizer.Token == TokenKind.Dot) || (scope.Session.Tokenizer.Token == TokenKind.OpenBracket) || (scope.Session.Tokenizer.Token == TokenKind.OpenParen) || ((scope.Session.Tokenizer.Token == TokenKind.LessThan) && ParseHelpers.SkipTypeArgumentList(scope,0))))
      {
        if (scope.Session.Tokenizer.Token == TokenKind.LessThan)
        {
          scope.Session.Tokenizer.Next();
          var elements = new Prirara.Compiler.ArrayExpression2();
          if (Result is Prirara.Compiler.TypedExpression)
          {
            GetLastChainLink((Prirara.Compiler.TypedExpression)Result).Next = elements;
            Result = elements;
          }
          else
          {
            elements.Expression = Result;
            head = elements;
            Result = elements;
          }

          scope.Session.Tokenizer.MarkStart(elements.Position);
          while ((scope.Session.Tokenizer.Token == TokenKind.Comma) || (elements.Elements.Count == 0))
          {
            if (elements.Elements.Count != 0)
            {
              scope.Session.Tokenizer.Next();
            }

            // Each generic argument is an additive expression, so a '>' ends the argument instead
            // of being read as a comparison.
            var on2 = ParseAdditiveExpression(scope);
            if (on2 == null)
            {
              return null;
            }

            elements.Elements.Add(on2);
          }

          if (scope.Session.Tokenizer.Token != TokenKind.GreaterThan)
          {
            scope.Host.ReportError(scope.Session,OpCode.ᢝ,"");
            scope.Host.HasFatalError = true;
            return null;
          }

          scope.Session.Tokenizer.Next();
        }
        else if (scope.Session.Tokenizer.Token == TokenKind.OpenBracket)
        {
          // Bracket and parenthesis links both use LambdaExpression. IsAsync is true for '[' and
          // false for '(', and the bracket form reads its contents with
          // ParseDelimitedExpressionList in bracket mode.
          var indexer = new Prirara.Compiler.LambdaExpression();
          if (Result is Prirara.Compiler.TypedExpression)
          {
            GetLastChainLink((Prirara.Compiler.TypedExpression)Result).Next = indexer;
            Result = indexer;
          }
          else
          {
            indexer.Expression = Result;
            head = indexer;
            Result = indexer;
          }

          scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)indexer.Position);
          indexer.IsAsync = true;
          indexer.Parameters = new CoreModel.ArgumentList();
          if (!ParseDelimitedExpressionList(scope,true,indexer.Parameters))
          {
            return null;
          }

          scope.Session.Tokenizer.MarkStart(indexer.Position);
        }
        else if (scope.Session.Tokenizer.Token == TokenKind.OpenParen)
        {
          var call = new Prirara.Compiler.LambdaExpression();
          if (Result is Prirara.Compiler.TypedExpression)
          {
            GetLastChainLink((Prirara.Compiler.TypedExpression)Result).Next = call;
            Result = call;
          }
          else
          {
            call.Expression = Result;
            head = call;
            Result = call;
          }

          scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)call.Position);
          call.IsAsync = false;
          CoreModel.NamedArgumentList namedArguments = null;
          call.Parameters = new CoreModel.ArgumentList();
          if (!ParseNamedArgumentList(scope,call.Parameters,ref namedArguments))
          {
            return null;
          }

          // Named arguments, when present, are stored in the link's Body, and the positional
          // arguments in Parameters.
          call.Body = namedArguments;
          scope.Session.Tokenizer.MarkStart(call.Position);
        }
        else
        {
          // A ':' is offered to ParseQualifiedName, which may rewrite head. Result 1 means head is
          // now complete and the loop continues from it. Result 2 is a failure. Any other result
          // falls through and treats the ':' like '.'.
          if (scope.Session.Tokenizer.Token == TokenKind.Colon)
          {
            switch (ResolutionRules.ParseQualifiedName(scope,ref head))
            {
              case (CoreModel.ResolveResult)2:
                return null;
              case (CoreModel.ResolveResult)1:
                Result = head;
                continue;
            }
          }

          scope.Session.Tokenizer.Next();
          // The member after the separator is parsed alone, with no prior expression, and is then
          // linked onto the chain.
          var member = ResolutionRules.ResolveExpression(scope,null,(Core.InferenceMode)0);
          if (member == null)
          {
            return null;
          }

          if (Result is Prirara.Compiler.TypedExpression)
          {
            GetLastChainLink((Prirara.Compiler.TypedExpression)Result).Next = member;
            Result = member;
          }
          else
          {
            ((Prirara.Compiler.TypedExpression)member).Expression = Result;
            head = member;
            Result = member;
          }
        }
      }

      return head;
    }

    /// <summary>
    /// Parses a parenthesised list of clauses into a CallSite. Each clause is either an identifier,
    /// an optional ': type' and the Assign token followed by a value, or just a value. The caller
    /// passes true for 'record', and that flag is stored in site.IsValueType. Deferred mode wraps
    /// the site in a LambdaBlock; otherwise TypeSynthesizer builds an anonymous type from it.
    /// </summary>
    internal static ExpressionNode ParseObjectInitializer(ScopeContext scope,bool isAsync)
    {
      if (scope.Session.Tokenizer.Token != TokenKind.OpenParen)
      {
        scope.Host.ReportError(scope.Session,OpCode.ᤕ,"");
        scope.Host.HasFatalError = true;
        return null;
      }
      scope.Session.Tokenizer.Next();
      var site = new CoreModel.CallSite(null);
      site.IsValueType = isAsync;
      for (;;)
      {
        var clause = new CoreModel.LambdaClause();
        site.Clauses.Add(clause);
        // An identifier is only a clause name if ':' or the Assign token follows it. In any other
        // case the position is restored and the name is cleared, so in (x + 1) the identifier is
        // re-read as the start of the value.
        if (scope.Session.Tokenizer.Token == TokenKind.Identifier)
        {
          scope.Session.Tokenizer.SavePosition();
          clause.UpperName = scope.Session.Tokenizer.KeyOrText;
          clause.Name = scope.Session.Tokenizer.Text;
          scope.Session.Tokenizer.Next();
          if (scope.Session.Tokenizer.Token == TokenKind.Colon)
          {
            scope.Session.Tokenizer.Next();
            clause.Type = TypeParser.ParseTypeReference(scope,null,"","");
            if (clause.Type == null)
            {
              scope.Host.HasFatalError = true;
              return null;
            }

            if (scope.Session.Tokenizer.Token != TokenKind.Assign)
            {
              scope.Host.ReportError(scope.Session,OpCode.AssignmentExpected,"");
              scope.Host.HasFatalError = true;
              return null;
            }
            scope.Session.Tokenizer.Next();
          }
          else if (scope.Session.Tokenizer.Token == TokenKind.Assign)
          {
            scope.Session.Tokenizer.Next();
          }
          else
          {
            scope.Session.Tokenizer.RestorePosition();
            clause.UpperName = null;
            clause.Name = null;
          }
        }
        var Result = ParseFullExpression(scope);
        if (Result == null)
        {
          scope.Host.HasFatalError = true;
          return null;
        }

        clause.Value = Result;
        // The loop ends at ')'. Every error in this method also sets HasFatalError.
        if (scope.Session.Tokenizer.Token == TokenKind.CloseParen)
        {
          scope.Session.Tokenizer.Next();
          break;
        }

        if (scope.Session.Tokenizer.Token != TokenKind.Comma)
        {
          scope.Host.ReportError(scope.Session,(OpCode)10,"");
          scope.Host.HasFatalError = true;
          return null;
        }

        scope.Session.Tokenizer.Next();
      }

      if (scope.Session.DeferResolve)
      {
        var Result2 = new CoreModel.LambdaBlock();
        Result2.Site = site;
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)Result2.Position);

        return Result2;
      }

      return TypeSynthesizer.CreateAnonymousType(scope, site, scope.Session.Position);
    }

    /// <summary>
    /// Parses what follows 'new'. Inside a method, 'class' or 'record' starts an object
    /// initializer. In deferred mode the whole expression becomes a DelegateReference. Otherwise a
    /// type is resolved and used for array creation after '[', delegate construction for delegate
    /// types, or a constructor call, which becomes a default value for value types that have no
    /// parameterless constructor.
    /// </summary>
    internal static ExpressionNode ParseTypeReferenceOrDelegate(ScopeContext scope)
    {
      CoreModel.TypeReference type;
      if ((scope.Session.Tokenizer.Token == TokenKind.Class) || (scope.Session.Tokenizer.Token == TokenKind.Record))
      {
        // Without a current method, 'class' and 'record' skip the initializer and go on to the
        // type paths below.
        if (scope.Method != null)
        {
          var isAsync = scope.Session.Tokenizer.Token == TokenKind.Record;
          scope.Session.Tokenizer.Next();

          return ParseObjectInitializer(scope,isAsync);
        }
      }

      if (scope.Session.DeferResolve)
      {
        var Result = ParseFullExpression(scope);
        if (Result == null)
        {
          return null;
        }

        var reference = new CoreModel.DelegateReference();
        reference.Position.Assign(Result.Position);
        // A chain expression is stored in Next and any other expression in Expression, the same
        // split ParsePostfixOperators uses.
        if (!(Result is Prirara.Compiler.TypedExpression))
        {
          reference.Expression = Result;
        }
        else
        {
          reference.Next = Result;
        }

        return reference;
      }

      if (((scope.Session.Tokenizer.KeywordToken == TokenKind.Array) && scope.Session.Tokenizer.Peek(TokenKind.Of,TokenKind.OpenBracket)) || (scope.Session.Tokenizer.Token == TokenKind.String) || (scope.Session.Tokenizer.Token == TokenKind.Caret) || (scope.Session.Tokenizer.Token == TokenKind.Object) || ((scope.Session.Tokenizer.KeywordToken == TokenKind.Parallel) && (scope.Session.Tokenizer.Peek() == TokenKind.Async)) || ((scope.Session.Tokenizer.KeywordToken == TokenKind.Future) && scope.Session.Tokenizer.Peek(TokenKind.Async,TokenKind.Of)) || ((scope.Session.Tokenizer.KeywordToken == TokenKind.Async) && (scope.Session.Tokenizer.Peek() == TokenKind.Of)))
      {
        type = TypeParser.ParseTypeReference(scope,null,"","");
        if (type == null)
        {
          return null;
        }
      }
      else
      {
        if (!scope.Host.CheckUnitFeature(scope.Session,TokenKind.Identifier,OpCode.ᢾ))
        {
          return null;
        }

        var location = new CoreModel.SourcePosition();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)location);
        // names[0] holds the KeyOrText form used for lookups and names[1] the source text, as the
        // nested-type loop below refills them.
        var names = ParseHelpers.ParseQualifiedName(scope,false);
        if (names == null)
        {
          return null;
        }

        if (scope.Session.Tokenizer.Token == TokenKind.LessThan)
        {
          // Before generic arguments are parsed, a scope.Kind of 14 is changed to 4 and is not
          // restored here.
          if (scope.Kind == (CoreModel.ContextKind)14)
          {
            scope.Kind = (CoreModel.ContextKind)4;
          }
          var typeArgs = ParseHelpers.ParseTypeNameList(scope);
          if (typeArgs == null)
          {
            scope.Host.HasFatalError = true;
            return null;
          }

          // Generic types are looked up by name plus arity, formatted with the invariant culture.
          // Foo<A, B> looks up Foo`2. If that fails, the error shows Foo<2>.
          type = TypeResolver.LookupTypeByName(scope,names[0] + "`" + typeArgs.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),names[1] + "`" + typeArgs.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo),scope.Session);
          if (type == null)
          {
            scope.Host.ReportError(location,(OpCode)9,names[0]+"<"+typeArgs.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)+">");
            return null;
          }

          // The generic type is instantiated with the parsed arguments and the constraints are
          // checked against scope.CurrentType. Failing either step returns null.
          var generic = GenericBinder.Instantiate(scope.Session,scope.Session,type,typeArgs);
          if (generic == null)
          {
            return null;
          }

          if (!GenericBinder.CheckConstraints(scope.Session,scope.Session,null,scope.CurrentType,generic as CoreModel.GenericInstance,type,typeArgs))
          {
            return null;
          }

          type = generic;
        }
        else
        {
          type = TypeResolver.LookupTypeByName(scope,names[0],names[1],location);
        }

        if (type == null)
        {
          scope.Host.ReportError(location,(OpCode)9,names[0]);
          return null;
        }

        type = CoreModel.OverloadResolver.UnwrapLink(type);
        // Each '.Name' must name a nested class or a generic nested class of the current type;
        // otherwise UnknownType is reported as Outer.Name.
        while (scope.Session.Tokenizer.Token == TokenKind.Dot)
        {
          scope.Session.Tokenizer.Next();
          if (!scope.Host.CheckUnitFeature(scope.Session,TokenKind.Identifier,OpCode.ᢾ))
          {
            return null;
          }

          names[0] = scope.Session.Tokenizer.KeyOrText;
          names[1] = scope.Session.Tokenizer.Text;

          if ((type.GetNestedClass(CoreModel.Helpers.GetTypeRelation((CoreModel.ResolutionContext)scope,type,false),names[0]) == null) && (type.GetGenericNestedClass(CoreModel.Helpers.GetTypeRelation((CoreModel.ResolutionContext)scope,type,false),names[0]) == null))
          {
            scope.Host.ReportError(scope.Session,OpCode.UnknownType,CoreModel.Helpers.GetDisplayTypeName(type)+"."+names[1]);
            return null;
          }
          scope.Session.Tokenizer.Next();
          List<CoreModel.TypeReference> nestedArgs = null;
          if (scope.Session.Tokenizer.Token == TokenKind.LessThan)
          {
            nestedArgs = ParseHelpers.ParseTypeNameList(scope);
            if (nestedArgs == null)
            {
              return null;
            }

            // Arguments of a generic outer type are placed before the nested type's own arguments.
            // For Outer<int>.Inner<string>, the list becomes [int, string]. The candidate with
            // exactly that many generic parameters is taken, searching from the last candidate
            // backward.
            var genericOuter = type as CoreModel.GenericInstance;
            if (genericOuter != null)
            {
              for (var i = 0; i < genericOuter.GenInstParamCount; i++)
              {
                nestedArgs.Insert(i,genericOuter.GetGenInstParam(i));
              }
            }
            else
            {
              for (var i = 0; i < type.GenericParameterCount; i++)
              {
                // When the outer type is an open generic definition, its own generic parameters
                // are inserted in place of concrete arguments.
                nestedArgs.Insert(i,(CoreModel.TypeReference)type.GetGenericParameter(i));
              }
            }

            var candidates = type.GetGenericNestedClass(CoreModel.Helpers.GetTypeRelation((CoreModel.ResolutionContext)scope,type,false),names[0]);
            CoreModel.TypeReference nested = null;
            if (candidates != null)
            {
              for (var j = candidates.Length - 1; j >= 0; j--)
              {
                if (candidates[j].GenericParameterCount == nestedArgs.Count)
                {
                  nested = candidates[j];
                  break;
                }
              }
            }

            if (nested == null)
            {
              scope.Host.ReportError(scope.Session,OpCode.ᤌ,"");
              return null;
            }

            nested = GenericBinder.Instantiate(scope.Session,scope.Session,nested,nestedArgs.ToArray());
            if (nested == null)
            {
              return null;
            }

            if (!GenericBinder.CheckConstraints(scope.Session,scope.Session,null,scope.CurrentType,(CoreModel.GenericInstance)nested,((CoreModel.GenericInstance)nested).GenericType,((CoreModel.GenericInstance)nested).TypeArguments))
            {
              return null;
            }

            type = nested;
          }
          else
          {
            var nestedType = type.GetNestedClass(CoreModel.Helpers.GetTypeRelation((CoreModel.ResolutionContext)scope,type,false),names[0]);
            if (nestedType == null)
            {
              scope.Host.ReportError(scope.Session,OpCode.ᤌ,"");
              return null;
            }
            // A non-generic nested type inside a generic outer type is still instantiated with the
            // outer type's arguments. These come from GetGenInstParam for the instance kind tested
            // here, and from the generic parameters otherwise.
            if ((type.GenericParameterCount != 0) || (type.Kind == CoreModel.TypeKind.ᓷ))
            {
              CoreModel.TypeReference[] outerArgs;
              if (type.Kind == CoreModel.TypeKind.ᓷ)
              {
                outerArgs = new CoreModel.TypeReference[type.GenInstParamCount];
                for (var k = 0; k < outerArgs.Length; k++)
                {
                  outerArgs[k] = type.GetGenInstParam(k);
                }
              }
              else
              {
                outerArgs = new CoreModel.TypeReference[type.GenericParameterCount];
                for (var k = 0; k < outerArgs.Length; k++)
                {
                  outerArgs[k] = type.GetGenericParameter(k);
                }
              }

              type = scope.Host.MakeGenericInstance(nestedType,outerArgs);
            }
          }
        }
      }

      // '[' after the type creates an array of that type. Exactly one dimension is allowed; any
      // other count reports ᣟ and sets HasFatalError, and the node is still returned.
      if (scope.Session.Tokenizer.Token == TokenKind.OpenBracket)
      {
        var arrayAccess = new CoreModel.ArrayAccessNode();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)arrayAccess.Position);
        arrayAccess.Type = type.GetAsSimpleArray();
        if (!ParseDelimitedExpressionList(scope,true,arrayAccess.Dimensions))
        {
          return null;
        }

        if (arrayAccess.Dimensions.Count != 1)
        {
          scope.Host.ReportError(scope.Session,OpCode.ᣟ,"1");
          scope.Host.HasFatalError = true;
        }

        return arrayAccess;
      }

      var call = new CoreModel.CallNode();
      scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)call.Position);
      call.OwnerType = type;
      CoreModel.NamedArgumentList namedArguments = null;
      // A delegate is constructed from one parenthesised target. While the target is parsed,
      // scope.Kind is 12 in static methods and 11 otherwise, and it is restored afterwards.
      // Because scope.Method.IsStatic is read, this path needs a current method.
      if (type.IsDelegate)
      {
        if (scope.Session.Tokenizer.Token != TokenKind.OpenParen)
        {
          scope.Host.ReportError(scope.Session,OpCode.ᤕ,"");
          return null;
        }

        scope.Session.Tokenizer.Next();
        var oldContext = scope.Kind;
        scope.Kind = (CoreModel.ContextKind)(scope.Method.IsStatic ? 12 : 11);
        ExpressionNode target;
        if ((scope.Session.Tokenizer.Token == TokenKind.Self) || (scope.Session.Tokenizer.Token == TokenKind.Result) || (scope.Session.Tokenizer.Token == TokenKind.Identifier))
        {
          // Self, Result and identifiers are resolved with inference mode 2; any other target is
          // parsed as a full expression.
          target = ResolutionRules.ResolveExpression(scope,null,(Core.InferenceMode)2);
        }
        else
        {
          target = ParseFullExpression(scope);
        }

        scope.Kind = oldContext;
        if (target == null)
        {
          return null;
        }

        call.Arguments.Add().Value = target;
        if (scope.Session.Tokenizer.Token != TokenKind.CloseParen)
        {
          scope.Host.ReportError(scope.Session,(OpCode)10,"");
          return null;
        }

        scope.Session.Tokenizer.Next();
        call.Self = new CoreModel.LocalVariableExpression();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)call.Self.Position);
        ((CoreModel.LocalVariableExpression)call.Self).Type = type;
        // The constructor call is built on a type-valued Self, with kind 2, an empty method name
        // and the delegate type as its result type.
        call.Kind = (CoreModel.CallKind)2;
        call.SetMethodName("","");
        call.ResolvedType = type;
        if (!CallBinder.CheckCall(scope.Host,scope,call))
        {
          return null;
        }

        return call;
      }

      // Missing parentheses count as an empty argument list. A parse failure skips all of this and
      // reaches the final return null.
      if (ParseNamedArgumentList(scope,call.Arguments,ref namedArguments))
      {
        call.NamedArguments = namedArguments;
        var requestedType = type;
        // An interface that has a CoClass is constructed through that class. requestedType keeps
        // the interface so the result can be cast back to it later.
        if (type.IsInterface)
        {
          var coClass = type.CoClass;
          if (coClass != null)
          {
            type = coClass;
          }
        }

        // A value type, other than kind ᓶ, created without arguments and with no parameterless
        // constructor becomes a NullableExpr default value instead of a call. If such a
        // constructor exists, a normal call is built.
        if (type.IsValueType && (type.Kind != CoreModel.TypeKind.ᓶ) && (call.Arguments.Count == 0))
        {
          var constructors = new CoreModel.MethodList();
          type.GetConstructors(CoreModel.Helpers.GetTypeRelation((CoreModel.ResolutionContext)scope,type,true),constructors);
          for (var i = constructors.Count - 1; i >= 0; i--)
          {
            if (constructors.Get(i).ParameterCount != 0)
            {
              constructors.RemoveAt(i);
            }
          }

          if (constructors.Count == 0)
          {
            var defaultValue = new CoreModel.NullableExpr(type);
            defaultValue.Position.Assign(call.Position);
            return defaultValue;
          }
        }

        // A type without an accessible constructor is reported as an interface, a generic
        // parameter or another type, each with its own error code, and sets HasFatalError.
        if (!type.HasConstructor(CoreModel.Helpers.GetTypeRelation((CoreModel.ResolutionContext)scope,type,true)))
        {
          if (type.IsInterface)
          {
            scope.Host.ReportError(scope.Session,OpCode.Value190,CoreModel.Helpers.GetDisplayTypeName(type));
          }
          else if (type is CoreModel.GenericParameterSymbol)
          {
            scope.Host.ReportError(scope.Session,OpCode.Value166,CoreModel.Helpers.GetDisplayTypeName(type));
          }
          else
          {
            scope.Host.ReportError(scope.Session,OpCode.Value167,CoreModel.Helpers.GetDisplayTypeName(type));
          }

          scope.Host.HasFatalError = true;
          return null;
        }

        // For a type with IsMetaClassFor set, this builds a call of kind 6 named Instance on the
        // type. New is then called on that result with object as the result type, and the call is
        // cast to the IsMetaClassFor type.
        if (type.IsMetaClassFor != null)
        {
          call.Self = new CoreModel.CallNode();
          scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)call.Self.Position);
          ((CoreModel.CallNode)call.Self).OwnerType = type;
          ((CoreModel.CallNode)call.Self).SetMethodName("Instance","INSTANCE");
          ((CoreModel.CallNode)call.Self).Kind = (CoreModel.CallKind)6;
          ((CoreModel.CallNode)call.Self).ResolvedType = type;
          if (!CallBinder.CheckCall(scope.Host,scope,(CoreModel.CallNode)call.Self))
          {
            return null;
          }

          call.Kind = (CoreModel.CallKind)0;
          call.SetMethodName("New","NEW");
          call.ResolvedType = scope.Host.FObjectTypeDef;
          if (!CallBinder.CheckCall(scope.Host,scope,call))
          {
            return null;
          }

          var metaCast = new CoreModel.UnaryNode();
          scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)metaCast.Position);
          metaCast.Type = type.IsMetaClassFor;
          metaCast.Operator = CoreModel.OperatorKind.Cast;
          metaCast.Operand = call;
          return metaCast;
        }

        call.Self = new CoreModel.LocalVariableExpression();
        scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)call.Self.Position);
        ((CoreModel.LocalVariableExpression)call.Self).Type = type;
        call.Kind = (CoreModel.CallKind)2;
        call.SetMethodName("","");
        call.ResolvedType = type;
        call.OwnerType = type;
        if (CallBinder.CheckCall(scope.Host,scope,call))
        {
          // The result is cast back to the requested interface only when the constructed CoClass
          // differs from it and the host does not find the two compatible.
          if (((object)requestedType != (object)type) && !scope.Host.IsCompatibleWith(requestedType,type,null,false))
          {
            var cast = new CoreModel.UnaryNode((CoreModel.ExpressionNode)call,requestedType,CoreModel.OperatorKind.Cast);
            cast.Position.Assign(call.Position);
            return cast;
          }

          return call;
        }

        // A constructor call that fails CallBinder.CheckCall sets HasFatalError before null is
        // returned.
        scope.Host.HasFatalError = true;
      }
      return null;
    }

    /// <summary>
    /// Reads a comma-separated list delimited by brackets or parentheses into arguments. If the
    /// opening token is absent it returns true and adds nothing, and an empty pair also returns
    /// true. Flag bit 1 is cleared while items are parsed and restored on every exit after that
    /// point.
    /// </summary>
    internal static bool ParseDelimitedExpressionList(ScopeContext scope,bool brackets,CoreModel.ArgumentList arguments)
    {
      TokenKind openToken, closeToken;
      if (brackets)
      {
        openToken = TokenKind.OpenBracket;
        closeToken = TokenKind.CloseBracket;
      }
      else
      {
        openToken = TokenKind.OpenParen;
        closeToken = TokenKind.CloseParen;
      }

      if (scope.Session.Tokenizer.Token == openToken)
      {
        scope.Session.Tokenizer.Next();
        if (scope.Session.Tokenizer.Token == closeToken)
        {
          scope.Session.Tokenizer.Next();
          return true;
        }
      }
      else
      {
        return true;
      }

      var oldFlags = scope.Flags;
      scope.Flags = scope.Flags & ~(CoreModel.ModifierFlags)1;
      for (;;)
      {
        var slot = arguments.Add();
        // An 'out' or 'var' prefix sets the slot's passing mode and is consumed before the value
        // is parsed.
        if (scope.Session.Tokenizer.Token == TokenKind.Out)
        {
          slot.Mode = CoreModel.ParameterMode.Out;
          scope.Session.Tokenizer.Next();
        }
        else if (scope.Session.Tokenizer.Token == TokenKind.Var)
        {
          slot.Mode = CoreModel.ParameterMode.Var;
          scope.Session.Tokenizer.Next();
        }

        slot.Value = ParseFullExpression(scope);
        if (slot.Value == null)
        {
          scope.Flags = oldFlags;
          return false;
        }

        if (scope.Session.Tokenizer.Token == closeToken)
        {
          scope.Session.Tokenizer.Next();
          break;
        }

        if (scope.Session.Tokenizer.Token != TokenKind.Comma)
        {
          // A missing separator is reported with code 13 for brackets and code 10 for parentheses.
          if (brackets)
          {
            scope.Host.ReportError(scope.Session,(OpCode)13,"");
          }
          else
          {
            scope.Host.ReportError(scope.Session,(OpCode)10,"");
          }

          scope.Flags = oldFlags;
          return false;
        }

        scope.Session.Tokenizer.Next();
      }

      scope.Flags = oldFlags;
      return true;
    }

    /// <summary>
    /// Reads a parenthesised argument list where an item may be name, the Assign token and a value.
    /// Named items go into namedArguments, which is created only when the first one appears.
    /// Positional items, including those with out or var, go into arguments. Missing parentheses or
    /// an empty pair return true. Unlike ParseDelimitedExpressionList, flag bit 1 is left
    /// unchanged.
    /// </summary>
    internal static bool ParseNamedArgumentList(ScopeContext scope,CoreModel.ArgumentList arguments,ref CoreModel.NamedArgumentList namedArguments)
    {
      if (scope.Session.Tokenizer.Token == TokenKind.OpenParen)
      {
        scope.Session.Tokenizer.Next();
        if (scope.Session.Tokenizer.Token == TokenKind.CloseParen)
        {
          scope.Session.Tokenizer.Next();
          return true;
        }
      }
      else
      {
        return true;
      }

      var hasNamedArguments = false;
      for (;;)
      {
        CoreModel.ArgumentSlot slot = null;
        if (scope.Session.Tokenizer.Token == TokenKind.Out)
        {
          slot = arguments.Add();
          slot.Mode = CoreModel.ParameterMode.Out;
          scope.Session.Tokenizer.Next();
        }
        else if (scope.Session.Tokenizer.Token == TokenKind.Var)
        {
          slot = arguments.Add();
          slot.Mode = CoreModel.ParameterMode.Var;
          scope.Session.Tokenizer.Next();
        }
        else
        {
          // The position is saved so that an identifier not followed by the Assign token can be
          // re-read as the start of a positional value.
          scope.Session.Tokenizer.SavePosition();
          if (scope.Session.Tokenizer.Token == TokenKind.Identifier)
          {
            var name = scope.Session.Tokenizer.Text;
            var text = scope.Session.Tokenizer.KeyOrText;
            scope.Session.Tokenizer.Next();
            if (scope.Session.Tokenizer.Token != TokenKind.Assign)
            {
              scope.Session.Tokenizer.RestorePosition();
            }
            else
            {
              if (namedArguments == null)
              {
                namedArguments = new CoreModel.NamedArgumentList();
              }

              hasNamedArguments = true;
              var named = namedArguments.Add();
              scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)named.Position);
              scope.Session.Tokenizer.Next();
              named.Initialize(name,text);
              named.Value = ParseFullExpression(scope);
              if (named.Value == null)
              {
                return false;
              }

              if (scope.Session.Tokenizer.Token == TokenKind.CloseParen)
              {
                scope.Session.Tokenizer.Next();
                break;
              }

              if (scope.Session.Tokenizer.Token != TokenKind.Comma)
              {
                scope.Host.ReportError(scope.Session,(OpCode)10,"");
                return false;
              }

              scope.Session.Tokenizer.Next();
              continue;
            }
          }
        }

        if (slot == null)
        {
          slot = arguments.Add();
        }

        // A positional argument after a named one is reported with code 203 and sets
        // HasFatalError, but parsing goes on. For f(a := 1, 2), the 2 is still parsed and added.
        if (hasNamedArguments)
        {
          scope.Host.ReportError(scope.Session,(OpCode)203,"");
          scope.Host.HasFatalError = true;
        }

        slot.Value = ParseFullExpression(scope);
        if (slot.Value == null)
        {
          return false;
        }

        if (scope.Session.Tokenizer.Token == TokenKind.CloseParen)
        {
          scope.Session.Tokenizer.Next();
          break;
        }

        if (scope.Session.Tokenizer.Token != TokenKind.Comma)
        {
          scope.Host.ReportError(scope.Session,(OpCode)10,"");
          return false;
        }

        scope.Session.Tokenizer.Next();
      }

      return true;
    }

    /// <summary>
    /// Parses a type and wraps it in a LocalVariableExpression node, which is how 'is' and 'as'
    /// carry their type operand. Unmanaged pointer types are rejected with ᣣ.
    /// </summary>
    internal static CoreModel.LocalVariableExpression ParseNativeTypeReference(ScopeContext scope)
    {
      var typeRef = TypeParser.ParseTypeReference(scope,null,"","");
      if (typeRef == null)
      {
        return null;
      }

      if (typeRef.IsUnmanagedPtr)
      { 
        scope.Host.ReportError(scope.Session,OpCode.ᣣ,"");
        return null;
      }

      var nk = new CoreModel.LocalVariableExpression();
      scope.Session.Tokenizer.MarkStart((CoreModel.SourceLocation)nk.Position);
      nk.Type = typeRef;

      return nk;
    }

    /// <summary>
    /// Follows Next links for as long as they are TypedExpression nodes and returns the last one.
    /// For a chain a → b → c this returns c; if td.Next is null or of another kind, td itself is
    /// returned.
    /// </summary>
    internal static Prirara.Compiler.TypedExpression GetLastChainLink(Prirara.Compiler.TypedExpression td)
    {
      Prirara.Compiler.TypedExpression next;
      do
      { 
        next = td.Next as Prirara.Compiler.TypedExpression;
        if (next != null)
        {
          td = next;
        }
      }
      while (next != null);
      return td;
    }
  }
}
