/*
 * Recognises the compiler's built-in intrinsic calls by name and turns each one into an expression
 * node while parsing. ResolveSpecialCall takes the name either from a system-qualified string or
 * from the identifier under the lexer. It matches that name against the precomputed hash and
 * upper-case name pairs at the bottom of the class, then drives the lexer through the brackets and
 * arguments itself. Most branches build their node inline, while inc/dec, default, assert, iif,
 * typeOf and disposeAndNil hand off to the helper methods below, which read and advance the same
 * shared lexer. Every path reports through the ResolveResult it returns: NotHandled leaves the
 * tokens untouched, Failed ends the attempt, and Handled means result holds the built node.
 */
namespace FrontEnd
{
  using Metadata;
  /// <summary>
  /// Holds no state apart from the public static name and hash fields. Every method works on the
  /// ScopeContext it is given, chiefly its Source.Lexer, Host and Modifiers.
  /// </summary>
  public static class SpecialFunctions
  {
    /// <summary>
    /// When the name comes from the token, the lexer must be on the intrinsic's name, and result
    /// must be null on entry. Each branch compares the cheap hash first and the exact upper-case
    /// string second, so a hash collision with an ordinary identifier never selects an intrinsic.
    /// The branches are tried in a fixed order and the first match wins.
    /// </summary>
    internal static CoreModel.ResolveResult ResolveSpecialCall(ScopeContext context, ref CoreModel.ExpressionNode result, object qualifiedName)
    {
      // Outline parses skip intrinsics entirely, and a caller that already produced a result is
      // left alone. Both cases return NotHandled before any token is consumed.
      if (context.Source.IsOutlineParse || result != null)
      {
        return CoreModel.ResolveResult.NotHandled;
      }
      CoreModel.ExpressionNode operand;
      string name;
      // A string qualified name carries the system-namespace prefix plus one separator character,
      // and both are stripped. For example, if PriraraSystemUpper were four characters long,
      // Substring(5) would leave just the intrinsic name. Otherwise the current identifier token
      // is used, and the lexer still sits on it.
      if (qualifiedName != null && qualifiedName is string)
      {
        name = ((string)qualifiedName).Substring(CoreModel.Helpers.PriraraSystemUpper.Length + 1);
      }
      else
      {
        // Only an identifier token can name an intrinsic here. Anything else returns NotHandled
        // without advancing the lexer, so the caller can try other rules.
        if (context.Source.Lexer.Token != Tokens.TokenKind.Identifier)
        {
          return CoreModel.ResolveResult.NotHandled;
        }
        // TokenUpper is compared with the upper-case Name constants, so the match does not depend
        // on the case written in the source.
        name = context.Source.Lexer.TokenUpper;
      }
      // The hash is computed once and reused by every branch below. It must come from the same
      // function that builds the Id fields, or no branch could match.
      int hash = CoreModel.Helpers.GetStringHash(name);
      // unquote [<T>](expr) builds a TypeOfExpression that holds the parsed operand and, when
      // given, its single type argument.
      if (hash == UnquoteId && name == UnquoteName)
      {
        // In IDE mode the use is recorded against the name token's range. This has to happen
        // before Next moves the lexer off that token, and the same ordering holds in every branch
        // below.
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "unquote");
        }
        CoreModel.TypeOfExpression unquote = new CoreModel.TypeOfExpression(null, null);
        // The node's position is taken while the lexer still sits on the name, so diagnostics
        // about it point at the intrinsic itself.
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)unquote);
        context.Source.Lexer.Next();
        // The type argument list is optional. When present, ParseTypeNameList is entered on the
        // less-than sign and must leave the lexer where the open bracket is expected.
        if (context.Source.Lexer.Token == Tokens.TokenKind.LessThan)
        {
          System.Collections.Generic.List<CoreModel.TypeReference> typeArguments = ParseHelpers.ParseTypeNameList(context);
          if (typeArguments == null)
          {
            return CoreModel.ResolveResult.Failed;
          }
          // Both an empty list and a list of two or more type arguments are rejected. For example,
          // unquote<A, B>(x) gives a count of 2 and fails here.
          if (typeArguments.Count != 1)
          {
            context.Host.AddError(context.Source, OpCode.NoOverloadWithTheseGenericParameters, "");
            return CoreModel.ResolveResult.Failed;
          }
          unquote.TypeArgument = typeArguments[0];
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        // After the open bracket is skipped, the bracketed content is parsed as one full
        // expression, which must be followed by the close bracket.
        unquote.Operand = ExpressionParser.ParseFullExpression(context);
        if (unquote.Operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        // The close bracket is consumed only once the node is complete, so on any failure the
        // lexer is left on the offending token.
        context.Source.Lexer.Next();
        result = unquote;
        return CoreModel.ResolveResult.Handled;
      }
      // coalesce(a, b, ...) needs at least two items and is finished by Host.ResolveCoalesce.
      if (hash == CoalesceId && name == CoalesceName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "coalesce");
        }
        CoreModel.CompositeValue coalesce = new CoreModel.CompositeValue();
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)coalesce);
        // Unlike most bracketed branches, the open bracket here is checked but not skipped.
        // ParseDelimitedExpressionList is entered on it and fills coalesce.Arguments.
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        if (!ExpressionParser.ParseDelimitedExpressionList(context, false, coalesce.Arguments))
        {
          return CoreModel.ResolveResult.Failed;
        }
        // When there are fewer than two items, the diagnostic carries "2+" as the expected count.
        if (coalesce.Items.Count < 2)
        {
          context.Host.AddError(context.Source, OpCode.InvalidNumberOfParameters, "2+");
          return CoreModel.ResolveResult.Failed;
        }
        // result is set before ResolveCoalesce runs, so the caller still holds the node even when
        // that step makes this branch return Failed.
        result = coalesce;
        if (!context.Host.ResolveCoalesce(context, coalesce))
        {
          return CoreModel.ResolveResult.Failed;
        }
        return CoreModel.ResolveResult.Handled;
      }
      // valueOrDefault(x [, d]) is rewritten as the call x.GetValueOrDefault([d]) on x's nullable
      // type.
      if (hash == ValueOrDefaultId && name == ValueOrDefaultName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "valueOrDefault");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        // The Statement modifier is cleared only for the operand parse and is restored before the
        // null check, so a failed parse never leaves the context without it. The same save, clear
        // and restore pattern recurs in the later branches.
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseBinaryExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        // The operand is turned into a value reference and then bound before its type is read, so
        // GetArgumentType below sees the resolved form.
        if (!ValueResolver.ResolveValueRef(context.Host, context, ref operand))
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (!CallBinder.ResolveExpression(context.Host, context, operand))
        {
          return CoreModel.ResolveResult.Failed;
        }
        CoreModel.ExpressionNode defaultValue = null;
        // The default value is optional and is introduced by a comma. It goes through the same
        // parse, value-reference and bind steps as the operand.
        if (context.Source.Lexer.Token == Tokens.TokenKind.Comma)
        {
          context.Source.Lexer.Next();
          defaultValue = ExpressionParser.ParseBinaryExpression(context);
          if (defaultValue == null)
          {
            return CoreModel.ResolveResult.Failed;
          }
          if (!ValueResolver.ResolveValueRef(context.Host, context, ref defaultValue))
          {
            return CoreModel.ResolveResult.Failed;
          }
          if (!CallBinder.ResolveExpression(context.Host, context, defaultValue))
          {
            return CoreModel.ResolveResult.Failed;
          }
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        CoreModel.TypeReference nullableType = context.Host.GetArgumentType(context.CurrentMember, operand);
        // The operand's type must either be flagged IsNullable or be a generic instance of the
        // host's nullable marker type. An unknown (null) type also fails this check.
        if (nullableType == null || !nullableType.IsNullable && (nullableType.Kind != CoreModel.TypeKind.GenericInstance || !CoreModel.OverloadResolver.IsSameType(nullableType.GenInstType, context.Host.NullableTypeMarker, false)))
        {
          context.Host.AddDiagnostic(operand, OpCode.GenTypeMismatchAssign, CoreModel.Helpers.GetDisplayTypeName(nullableType) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONullableType);
          return CoreModel.ResolveResult.Failed;
        }
        // A supplied default must be assignable to the nullable's first generic parameter.
        // Otherwise the message joins the default's type name and the parameter's type name with a
        // bar.
        if (defaultValue != null && !context.Host.IsAssignable(((CoreModel.NullableType)nullableType).GenericParameters[0], context.Host.GetArgumentType(context.CurrentMember, defaultValue)))
        {
          context.Host.AddDiagnostic(defaultValue, OpCode.GenTypeMismatchAssign, CoreModel.Helpers.GetDisplayTypeName(context.Host.GetArgumentType(context.CurrentMember, defaultValue)) + "|" + CoreModel.Helpers.GetDisplayTypeName(((CoreModel.NullableType)nullableType).GenericParameters[0]));
          return CoreModel.ResolveResult.Failed;
        }
        // The close bracket is skipped only after both type checks pass, so on failure the lexer
        // stays on it.
        context.Source.Lexer.Next();
        // The call node takes the operand's position and is a named call, carrying both the
        // display name and the upper-case name. It targets the nullable type itself and has the
        // operand as its instance, and BindCall then completes it.
        CoreModel.CallNode valueCall = new CoreModel.CallNode();
        result = valueCall;
        valueCall.Position.CopyFrom(operand.Position);
        valueCall.Kind = CoreModel.CallKind.Named;
        valueCall.NameUpper = "GETVALUEORDEFAULT";
        valueCall.TargetType = nullableType;
        valueCall.Name = "GetValueOrDefault";
        if (defaultValue != null)
        {
          // Without a default, no argument is added and the call is bound with an empty argument
          // list.
          valueCall.Arguments.Add().Value = defaultValue;
        }
        valueCall.Instance = operand;
        if (!CallBinder.BindCall(context.Host, context, valueCall))
        {
          return CoreModel.ResolveResult.Failed;
        }
        return CoreModel.ResolveResult.Handled;
      }
      // disposeAndNil(v) requires a reference-typed operand that is also a variable, and it
      // expands through BuildDisposeAndNil.
      if (hash == DisposeAndNilId && name == DisposeAndNilName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "disposeNil");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseBinaryExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (!ValueResolver.ResolveValueRef(context.Host, context, ref operand))
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (!CallBinder.ResolveExpression(context.Host, context, operand))
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        CoreModel.TypeReference operandType = context.Host.GetArgumentType(context.CurrentMember, operand);
        // The expansion assigns a nil literal back to the operand, and this check rejects value
        // types and an unknown type.
        if (operandType == null || operandType.IsValueType)
        {
          context.Host.AddDiagnostic(context.Source, OpCode.GenTypeMismatchAssign, CoreModel.Helpers.GetDisplayTypeName(operandType) + "|" + BranoMex.Prirara.Compiler.Properties.Resources.CONullableType);
          return CoreModel.ResolveResult.Failed;
        }
        // The operand must pass RequiresValidation with true, otherwise VariableExpected is
        // reported. This matters because the operand also becomes the target of the nil
        // assignment.
        if (!context.Host.RequiresValidation(context.CurrentMember as CoreModel.MethodDefinition, operand, true))
        {
          context.Host.AddError(context.Source, OpCode.VariableExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        // BuildDisposeAndNil receives the source location so it can extend the operand's position
        // up to it. The lexer moves past the close bracket only afterwards.
        result = BuildDisposeAndNil(context, operand, context.Source);
        context.Source.Lexer.Next();
        if (result != null)
        {
          return CoreModel.ResolveResult.Handled;
        }
        return CoreModel.ResolveResult.Failed;
      }
      // inc and dec share one branch. The flag passed to ResolveIncDec is recomputed from both
      // hash and name, so only a true inc match selects addition.
      if (hash == IncId && name == IncName || hash == DecId && name == DecName)
      {
        if (context.Host.IsIdeMode)
        {
          if (hash == IncId)
          {
            context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "inc");
          }
          else
          {
            context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "dec");
          }
        }
        // ResolveIncDec is entered with the lexer still on the name token, and it consumes
        // everything up to and including the close bracket itself.
        result = ResolveIncDec(context, hash == IncId && name == IncName);
        if (result == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        return CoreModel.ResolveResult.Handled;
      }
      // ord(x) becomes a Convert node whose target type follows the type of x.
      if (hash == OrdId && name == OrdName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "ord");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseBinaryExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        // The close bracket is checked before the operand is bound, and it is skipped only after
        // binding succeeds.
        if (!CallBinder.ResolveExpression(context.Host, context, operand))
        {
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.UnaryNode ordNode = new CoreModel.UnaryNode();
        result = ordNode;
        // The position is applied after the close bracket has been consumed, so it comes from the
        // lexer's current token at that point.
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)ordNode.Position);
        ordNode.Operator = CoreModel.OperatorKind.Convert;
        CoreModel.TypeReference operandType = context.Host.GetArgumentType(context.CurrentMember, operand);
        // Enums convert to their base type, falling back to FInt32TypeDef when none is recorded.
        // Type code 2 converts to FInt16TypeDef, and every other type, including an unknown one,
        // converts to primitive type 8.
        if (operandType != null && operandType.IsEnum)
        {
          ordNode.Type = operandType.EnumBaseType;
          if (ordNode.Type == null)
          {
            ordNode.Type = context.Host.FInt32TypeDef;
          }
        }
        else if (operandType != null && operandType.TypeCode == 2)
        {
          ordNode.Type = context.Host.FInt16TypeDef;
        }
        else
        {
          ordNode.Type = context.Host.GetPrimitiveType(8);
        }
        ordNode.Operand = operand;
        return CoreModel.ResolveResult.Handled;
      }
      // sizeOf(T) parses a type reference between the brackets rather than an expression.
      if (hash == SizeOfId && name == SizeOfName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "sizeOf");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.TypeReference sizeType = TypeParser.ParseTypeReference(context, null, "", "");
        if (sizeType == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        // A non-value type inside a member that does not allow unsafe code reports an error and
        // sets HasFatalError, yet the branch still builds its node and returns Handled. With no
        // current member the check is skipped.
        if (!sizeType.IsValueType && context.CurrentMember != null && !context.CurrentMember.AllowsUnsafe)
        {
          context.Host.AddError(context.Source, OpCode.EcSizeOfRequiresUnsafe, "");
          context.Host.HasFatalError = true;
        }
        // The result is the node IntrinsicResolver.BuildDefaultValue builds for the type, the same
        // builder that ResolveIncDec uses to scale pointer steps.
        result = IntrinsicResolver.BuildDefaultValue(context, sizeType, context.Source.Lines);
        return CoreModel.ResolveResult.Handled;
      }
      // chr(x) becomes a Convert to primitive type 2. This branch neither binds nor type-checks
      // the operand.
      if (hash == ChrId && name == ChrName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "chr");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseBinaryExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.UnaryNode chrNode = new CoreModel.UnaryNode();
        result = chrNode;
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)chrNode.Position);
        chrNode.Operator = CoreModel.OperatorKind.Convert;
        chrNode.Type = context.Host.GetPrimitiveType(2);
        chrNode.Operand = operand;
        return CoreModel.ResolveResult.Handled;
      }
      // default, assert and iif skip the name and hand the rest of the parse to their helpers. A
      // null from the helper becomes Failed.
      if (hash == DefaultId && name == DefaultName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "default");
        }
        context.Source.Lexer.Next();
        operand = ResolveDefault(context);
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        result = operand;
        return CoreModel.ResolveResult.Handled;
      }
      if (hash == AssertId && name == AssertName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "assert");
        }
        context.Source.Lexer.Next();
        operand = ResolveAssert(context);
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        result = operand;
        return CoreModel.ResolveResult.Handled;
      }
      if (hash == IifId && name == IifName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "iif");
        }
        context.Source.Lexer.Next();
        operand = ResolveIif(context);
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        result = operand;
        return CoreModel.ResolveResult.Handled;
      }
      // futureAssigned, assigned, length, low and high share one shape. Each skips the name,
      // parses a full expression between brackets, passes it to an IntrinsicResolver builder, and
      // then skips the close bracket.
      if (hash == FutureAssignedId && name == FutureAssignedName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "futureAssigned");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseFullExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        // The builder runs while the lexer is still on the close bracket.
        result = IntrinsicResolver.BuildFutureCheck(context, operand);
        context.Source.Lexer.Next();
        return CoreModel.ResolveResult.Handled;
      }
      if (hash == AssignedId && name == AssignedName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "assigned");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseFullExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        // assigned(x) is built by IntrinsicResolver.BuildTypeCast.
        result = IntrinsicResolver.BuildTypeCast(context, operand);
        context.Source.Lexer.Next();
        return CoreModel.ResolveResult.Handled;
      }
      if (hash == LengthId && name == LengthName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "length");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseFullExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        result = IntrinsicResolver.BuildCollectionSource(context, operand);
        context.Source.Lexer.Next();
        return result != null ? CoreModel.ResolveResult.Handled : CoreModel.ResolveResult.Failed; // null after its diagnostic, as dispose's and inc's
      }
      if (hash == LowId && name == LowName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "low");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseFullExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        result = IntrinsicResolver.BuildLowBound(context, operand);
        context.Source.Lexer.Next();
        return CoreModel.ResolveResult.Handled;
      }
      if (hash == HighId && name == HighName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "high");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        CoreModel.ModifierFlags savedModifiers = context.Modifiers;
        context.Modifiers = context.Modifiers & ~CoreModel.ModifierFlags.Statement;
        operand = ExpressionParser.ParseFullExpression(context);
        context.Modifiers = savedModifiers;
        if (operand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        result = IntrinsicResolver.BuildHighBound(context, operand);
        context.Source.Lexer.Next();
        return CoreModel.ResolveResult.Handled;
      }
      // typeOf(x) parses its operand in a derived context whose Kind is TypeOf.
      // ResolveTypeOfOperand then turns that operand into an expression that yields a type.
      if (hash == TypeOfId && name == TypeOfName)
      {
        if (context.Host.IsIdeMode)
        {
          context.Host.AddIntrinsicUsage((CoreModel.SourceLocation)context.Source, context.Source.Lexer.TokenRange, "typeOf");
        }
        context.Source.Lexer.Next();
        if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
        {
          context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        ScopeContext typeOfContext = context.Derive();
        typeOfContext.Kind = CoreModel.ContextKind.TypeOf;
        CoreModel.ExpressionNode typeOfOperand;
        // self inside a static member has no instance, so it is replaced directly by a
        // LocalVariableExpression carrying the declaring type, and the self token is skipped
        // without being parsed.
        if (context.Source.Lexer.Token == Tokens.TokenKind.Self && context.CurrentMember.IsStatic)
        {
          typeOfOperand = new CoreModel.LocalVariableExpression((CoreModel.SourcePosition)null, (CoreModel.TypeReference)context.CurrentMember.DeclaringType);
          context.Source.Lexer.Next();
        }
        else
        {
          // The modifiers are saved, cleared and restored on the derived context, so the caller's
          // context is not touched.
          CoreModel.ModifierFlags savedModifiers = typeOfContext.Modifiers;
          typeOfContext.Modifiers = typeOfContext.Modifiers & ~CoreModel.ModifierFlags.Statement;
          typeOfOperand = ExpressionParser.ParseFullExpression(typeOfContext);
          typeOfContext.Modifiers = savedModifiers;
        }
        if (typeOfOperand == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
        {
          context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
          return CoreModel.ResolveResult.Failed;
        }
        // On success the close bracket is skipped only after the operand has been resolved.
        result = ResolveTypeOfOperand(context, typeOfOperand);
        if (result == null)
        {
          return CoreModel.ResolveResult.Failed;
        }
        context.Source.Lexer.Next();
        return CoreModel.ResolveResult.Handled;
      }
      // No name matched and nothing was consumed, so the caller can treat the identifier as an
      // ordinary one.
      return CoreModel.ResolveResult.NotHandled;
    }
    /// <summary>
    /// Parses assert's argument list, starting on the open bracket, into an intrinsic call bound to
    /// Host.GetAssertMethod. The first argument must have type code 1 and the second type code 13,
    /// which the diagnostics name boolean and string.
    /// </summary>
    internal static CoreModel.ExpressionNode ResolveAssert(ScopeContext context)
    {
      CoreModel.CallNode call = new CoreModel.CallNode();
      // The call takes the position of the bracket token, and a synthesised message reuses that
      // position.
      context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)call.Position);
      if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
      {
        return null;
      }
      // With only a condition, a message constant is synthesised from the printed form of that
      // condition. For example, assert(x > 0) gets the text that Printer.Format produces for x >
      // 0.
      if (call.Arguments.Count == 1)
      {
        CodeModel.ConstantInitializer message = new CodeModel.ConstantInitializer();
        message.Position.CopyFrom(call.Position);
        message.Value = new CoreModel.ConstantValue(context.Host.GetPrimitiveType(13));
        message.Value.StringValue = global::Compiler.Printing.Printer.Format(context, call.Arguments[0].Value);
        call.Arguments.Add().Value = message;
      }
      else if (call.Arguments.Count != 2)
      {
        // Both zero arguments and three or more arguments are rejected here.
        context.Host.AddError(call.Position, OpCode.EcWrongNumberOfAssertParameters, "");
        return null;
      }
      // These type checks run before ResolveExpression, so they read the types of the arguments as
      // parsed.
      if (context.Host.GetArgumentType(context.CurrentMember, call.Arguments[0].Value) == null || context.Host.GetArgumentType(context.CurrentMember, call.Arguments[0].Value).TypeCode != 1)
      {
        context.Host.AddDiagnostic(call.Arguments[0].Value.Position, OpCode.GenTypeMismatchAssign, context.Host.GetExpressionTypeName(context.CurrentMember, call.Arguments[0].Value) + "|boolean");
        return null;
      }
      if (context.Host.GetArgumentType(context.CurrentMember, call.Arguments[1].Value) == null || context.Host.GetArgumentType(context.CurrentMember, call.Arguments[1].Value).TypeCode != 13)
      {
        context.Host.AddDiagnostic(call.Arguments[1].Value.Position, OpCode.GenTypeMismatchAssign, context.Host.GetExpressionTypeName(context.CurrentMember, call.Arguments[1].Value) + "|string");
        return null;
      }
      if (!CallBinder.ResolveExpression(context.Host, context, call.Arguments[0].Value))
      {
        return null;
      }
      // Expected types are set after each argument is resolved, so ApplyArgumentConversions below
      // sees them.
      call.Arguments[0].ExpectedType = context.Host.FBooleanTypeDef;
      if (call.Arguments.Count > 1)
      {
        if (!CallBinder.ResolveExpression(context.Host, context, call.Arguments[1].Value))
        {
          return null;
        }
        call.Arguments[1].ExpectedType = context.Host.FStringTypeDef;
      }
      call.Method = context.Host.GetAssertMethod();
      // When the host has no assert method, this method returns null without reporting a
      // diagnostic of its own.
      if (call.Method == null)
      {
        return null;
      }
      call.Kind = CoreModel.CallKind.Intrinsic;
      CoreModel.ValidatorBase.ApplyArgumentConversions(context.Host, context, call.TargetType, call.Arguments.InnerList, call);
      return call;
    }
    /// <summary>
    /// Parses default(T) starting on the open bracket. It returns a constant, a NullableExpr or a
    /// nil literal depending on T.
    /// </summary>
    internal static CoreModel.ExpressionNode ResolveDefault(ScopeContext context)
    {
      // CheckUnitFeature serves as the token check here: it is asked for OpenRound with
      // OpenRoundExpected as the error, and a false return ends the parse.
      if (!context.Host.CheckUnitFeature(context.Source, Tokens.TokenKind.OpenRound, OpCode.OpenRoundExpected))
      {
        return null;
      }
      context.Source.Lexer.Next();
      CoreModel.TypeReference type = TypeParser.ParseTypeReference(context, null, "", "");
      if (type == null)
      {
        return null;
      }
      if (!context.Host.CheckUnitFeature(context.Source, Tokens.TokenKind.CloseRound, OpCode.CloseRoundExpected))
      {
        return null;
      }
      context.Source.Lexer.Next();
      CoreModel.ExpressionNode value;
      // Type codes 1 through 12, 15 and 16 get a ConstantInitializer built from the type alone.
      // Codes 13 and 14, and all other codes, fall to the default case.
      switch (type.TypeCode)
      {
      case 1:
      case 2:
      case 3:
      case 4:
      case 5:
      case 6:
      case 7:
      case 8:
      case 9:
      case 10:
      case 11:
      case 12:
      case 15:
      case 16:
        CodeModel.ConstantInitializer constant = new CodeModel.ConstantInitializer();
        constant.Value = new CoreModel.ConstantValue(type);
        value = constant;
        break;
      case 13:
      case 14:
      default:
        // In that case, value types become a NullableExpr of the type and reference types become a
        // nil LiteralNode.
        if (type.IsValueType)
        {
          value = new CoreModel.NullableExpr(type);
        }
        else
        {
          value = new CoreModel.LiteralNode();
        }
        break;
      }
      // The position is applied after the close bracket has been consumed.
      context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)value.Position);
      return value;
    }
    /// <summary>
    /// Builds the expansion "if value is &lt;FIDisposableTypeDef&gt; then
    /// &lt;cast&gt;(value).Dispose(); value := nil". The nil assignment runs whether or not the
    /// check passes. The same value node is shared by the check, the cast and the assignment
    /// target.
    /// </summary>
    internal static CoreModel.ExpressionNode BuildDisposeAndNil(ScopeContext context, CoreModel.ExpressionNode value, CoreModel.SourceLocation location)
    {
      // The outer block has no parent element. The if-node and the nil assignment are its two
      // children in that order, so disposal comes before the nil store.
      global::BlockNode2 block = new global::BlockNode2((CodeModel.ElementBase2)null);
      block.Position.CopyFrom(value.Position);
      global::ExprNodeC disposeCheck = new global::ExprNodeC(block);
      disposeCheck.Position.CopyFrom(value.Position);
      // Only the operand's own position is extended to location, and this happens after its
      // original extent has been copied to the block and the if-node.
      value.Position.ExtendTo(location);
      block.Add(disposeCheck);
      CoreModel.BinaryNode isDisposable = new CoreModel.BinaryNode();
      disposeCheck.Condition = isDisposable;
      isDisposable.Type = context.Host.FBooleanTypeDef;
      isDisposable.Position.CopyFrom(value.Position);
      isDisposable.Left = value;
      // The dispose call later reads this node's Type back as its target type, so
      // FIDisposableTypeDef drives both the test and the method lookup.
      isDisposable.Right = new CoreModel.LocalVariableExpression(value.Position, context.Host.FIDisposableTypeDef);
      isDisposable.Operator = CoreModel.OperatorKind.Is;
      // The then-branch is an AssignNode whose only content is the Dispose call, stored as its
      // Value. No Target is set on it.
      global::AssignNode disposeStatement = new global::AssignNode((CodeModel.ElementBase2)disposeCheck);
      disposeCheck.ThenStatement = disposeStatement;
      CoreModel.CallNode disposeCall = new CoreModel.CallNode();
      disposeCall.TargetType = ((CoreModel.LocalVariableExpression)isDisposable.Right).Type;
      // The instance of the call is a Convert of the operand to FIDisposableTypeDef, and the call
      // is marked as virtual.
      CoreModel.UnaryNode castNode = new CoreModel.UnaryNode();
      disposeCall.Instance = castNode;
      castNode.Type = disposeCall.TargetType;
      castNode.Operator = CoreModel.OperatorKind.Convert;
      castNode.Operand = value;
      CoreModel.MethodList methods = new CoreModel.MethodList();
      disposeCall.TargetType.GetMethods(CoreModel.TypeFindMethodsMask.Instance, "DISPOSE", methods);
      // The first DISPOSE instance method found is taken. Get(0) assumes at least one exists on
      // FIDisposableTypeDef.
      disposeCall.Method = methods.Get(0);
      disposeCall.Kind = CoreModel.CallKind.Virtual;
      disposeStatement.Value = disposeCall;
      // This assignment is parented to the block rather than to disposeCheck, and it is added
      // after the if-node.
      global::AssignNode nilAssignment = new global::AssignNode((CodeModel.ElementBase2)block);
      nilAssignment.Value = new CoreModel.LiteralNode();
      nilAssignment.Target = value;
      block.Add(nilAssignment);
      // The inner block is wrapped in a CoreModel.BlockNode so the expansion can be returned as an
      // ExpressionNode.
      CoreModel.BlockNode wrapper = new CoreModel.BlockNode();
      wrapper.Body = block;
      wrapper.Position.CopyFrom(value.Position);
      return wrapper;
    }
    /// <summary>
    /// Parses iif(cond, a [, b]), starting on the open bracket, into a ConditionalExpression.
    /// Failures in resolving or checking the condition and the true value set HasFatalError without
    /// stopping the build, so the node is still returned.
    /// </summary>
    internal static CoreModel.ExpressionNode ResolveIif(ScopeContext context)
    {
      CoreModel.ArgumentList arguments = new CoreModel.ArgumentList();
      if (!ExpressionParser.ParseDelimitedExpressionList(context, false, arguments))
      {
        return null;
      }
      // For example, iif(c) or iif(c, a, b, d) fails here, with "2/3" given as the expected
      // counts.
      if (arguments.Count != 2 && arguments.Count != 3)
      {
        context.Host.AddError(context.Source, OpCode.InvalidNumberOfParameters, "2/3");
        return null;
      }
      CoreModel.ConditionalExpression conditional = new CoreModel.ConditionalExpression();
      context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)conditional.Position);
      // The condition is resolved before its type is read, as the true value is below.
      CoreModel.ExpressionNode condition = arguments[0].Value;
      if (!ValueResolver.ResolveValueRef(context.Host, context, ref condition))
      {
        context.Host.HasFatalError = true;
      }
      arguments[0].Value = condition;
      CoreModel.TypeReference type = context.Host.GetArgumentType(context.CurrentMember, arguments[0].Value);
      // A nullable condition is unwrapped by an already-resolved call to the nullable type's
      // GetValue method, whose result type is the first generic parameter. type is then updated so
      // the check below sees the inner type.
      if (type != null && type.IsNullable)
      {
        CoreModel.CallNode valueCall = new CoreModel.CallNode();
        valueCall.Position.CopyFrom(arguments[0].Value.Position);
        valueCall.Instance = arguments[0].Value;
        valueCall.TargetType = type;
        valueCall.Method = ((CoreModel.NullableType)type).GetValueMethod();
        valueCall.Kind = CoreModel.CallKind.Resolved;
        valueCall.ResultType = ((CoreModel.NullableType)type).GenericParameters[0];
        arguments[0].Value = valueCall;
        type = valueCall.ResultType;
      }
      // After any unwrapping, the condition must have type code 1.
      if (type == null || type.TypeCode != 1)
      {
        context.Host.AddDiagnostic(arguments[0].Value, OpCode.GenTypeMismatchAssign, context.Host.GetExpressionTypeName(context.CurrentMember, arguments[0].Value) + "|Boolean");
        context.Host.HasFatalError = true;
      }
      CoreModel.ExpressionNode trueValue = arguments[1].Value;
      if (!ValueResolver.ResolveValueRef(context.Host, context, ref trueValue))
      {
        context.Host.HasFatalError = true;
      }
      arguments[1].Value = trueValue;
      // type is reused to hold the true value's type, which a two-argument iif needs for its false
      // branch.
      type = context.Host.GetArgumentType(context.CurrentMember, arguments[1].Value);
      conditional.Condition = arguments[0].Value;
      conditional.TrueValue = arguments[1].Value;
      if (arguments.Count == 3)
      {
        // With a third argument, that argument becomes the false value as parsed.
        conditional.FalseValue = arguments[2].Value;
      }
      else
      {
        // With two arguments, the false value is a NullableExpr of the true value's type. For
        // example, iif(flag, 5) pairs 5 with a NullableExpr of 5's type, and if that type is
        // unknown, null is passed instead.
        conditional.FalseValue = new CoreModel.NullableExpr(type);
      }
      return conditional;
    }
    /// <summary>
    /// Turns a typeOf operand into an expression that yields a type. A type name becomes a
    /// ParameterExpression carrying that type. Any other value becomes a call, on that value, to
    /// the parameterless GETTYPE of the object type.
    /// </summary>
    internal static CoreModel.ExpressionNode ResolveTypeOfOperand(ScopeContext context, CoreModel.ExpressionNode operand)
    {
      CoreModel.ExpressionNode typeExpression;
      // An operand of ValueKind Type is read as a LocalVariableExpression, and its Type is copied
      // onto the new node.
      if (operand.ValueKind == CoreModel.ValueKind.Type)
      {
        Prirara.Compiler.ParameterExpression typeReference = new Prirara.Compiler.ParameterExpression();
        typeExpression = typeReference;
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)typeReference.Position);
        typeReference.Type = ((CoreModel.LocalVariableExpression)operand).Type;
      }
      else
      {
        if (!CallBinder.ResolveExpression(context.Host, context, operand))
        {
          return null;
        }
        CoreModel.TypeReference operandType = context.Host.GetArgumentType(context.CurrentMember, operand);
        if (operandType == null)
        {
          context.Host.AddDiagnostic(operand.Position, OpCode.GenTypeMismatch, "");
          return null;
        }
        CoreModel.MethodList methods = new CoreModel.MethodList();
        context.Host.FObjectTypeDef.GetMethods(CoreModel.TypeFindMethodsMask.Instance, "GETTYPE", methods);
        int index;
        // The loop runs from the end so RemoveAt never shifts an index that is still to be
        // visited. For example, with three overloads where only index 1 takes a parameter, index 2
        // is kept, index 1 is removed and index 0 is kept.
        for (index = methods.Count - 1; index >= 0; index--)
        {
          if (methods.Get(index).ParameterCount != 0)
          {
            methods.RemoveAt(index);
          }
        }
        // If the object type has no parameterless GETTYPE, no type can be obtained and a type
        // mismatch is reported at the operand.
        if (methods.Count == 0)
        {
          context.Host.AddDiagnostic(operand.Position, OpCode.GenTypeMismatch, "");
          return null;
        }
        CoreModel.CallNode call;
        typeExpression = call = new CoreModel.CallNode();
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)typeExpression.Position);
        // For a class reference, the call also gets a fresh ParameterExpression as its Expression.
        if (operand.ValueKind == CoreModel.ValueKind.ClassReference)
        {
          call.Expression = new Prirara.Compiler.ParameterExpression();
        }
        // The first remaining overload is used. The call is not bound; it is given FTypeTypeDef as
        // its result type directly.
        call.Method = methods.Get(0);
        call.ResultType = context.Host.FTypeTypeDef;
        call.Instance = operand;
        // When the class reference's type is a metaclass for some type, the GETTYPE call is
        // wrapped in a bound DeclaringType property access. A bind failure only sets
        // HasFatalError, and the wrapper is still returned.
        if (operand.ValueKind == CoreModel.ValueKind.ClassReference && operandType.IsMetaClassFor != null)
        {
          call = new CoreModel.CallNode();
          context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)call.Position);
          call.Instance = typeExpression;
          call.SetName("DeclaringType", "DECLARINGTYPE");
          call.Kind = CoreModel.CallKind.Property;
          if (!CallBinder.BindCall(context.Host, context, call))
          {
            context.Host.HasFatalError = true;
          }
          typeExpression = call;
        }
      }
      return typeExpression;
    }
    /// <summary>
    /// Parses inc(v [, n]) or dec(v [, n]) starting on the name token. It returns a block holding
    /// the assignment v := v + n or v := v - n, with n defaulting to 1.
    /// </summary>
    internal static CoreModel.BlockNode ResolveIncDec(ScopeContext context, bool increment)
    {
      context.Source.Lexer.Next();
      if (context.Source.Lexer.Token != Tokens.TokenKind.OpenRound)
      {
        context.Host.AddError(context.Source, OpCode.OpenRoundExpected, "");
        return null;
      }
      global::AssignNode assignment = new global::AssignNode((CodeModel.ElementBase2)null);
      // The assignment's start position is the open bracket's position, taken before the bracket
      // is skipped.
      assignment.StartPosition = context.Source.Lexer.GetPosition();
      context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)assignment.Position);
      context.Source.Lexer.Next();
      CoreModel.ExpressionNode target = ExpressionParser.ParseFullExpression(context);
      if (target == null)
      {
        return null;
      }
      CoreModel.ExpressionNode amount;
      CoreModel.TypeReference type;
      if (context.Source.Lexer.Token == Tokens.TokenKind.Comma)
      {
        context.Source.Lexer.Next();
        amount = ExpressionParser.ParseFullExpression(context);
        if (amount == null)
        {
          return null;
        }
        // The step must be of an integer kind. Otherwise the message names the step's type and
        // Integer.
        type = context.Host.GetArgumentType(context.CurrentMember, amount);
        if (type == null || !CoreModel.Helpers.IsIntegerKind(type.TypeCode))
        {
          context.Host.AddDiagnostic(context.Source, OpCode.GenTypeMismatchAssign, context.Host.GetExpressionTypeName(context.CurrentMember, amount) + "|Integer");
          return null;
        }
      }
      else
      {
        amount = null;
      }
      if (context.Source.Lexer.Token != Tokens.TokenKind.CloseRound)
      {
        context.Host.AddError(context.Source, OpCode.CloseRoundExpected, "");
        return null;
      }
      // Tracked values may not be modified, and the error message includes the printed target.
      if (CoreModel.ValidatorBase.IsTrackedValue(context.CurrentMember as CoreModel.MethodDefinition, target))
      {
        context.Host.AddError(context.Source, OpCode.EcCannotModifyTrackedValue, global::Compiler.Printing.Printer.Format(context, target));
        return null;
      }
      // The target must also pass RequiresValidation with true, because the assignment writes to
      // it.
      if (!context.Host.RequiresValidation(context.CurrentMember as CoreModel.MethodDefinition, target, true))
      {
        context.Host.AddError(context.Source, OpCode.VariableExpected, "");
        return null;
      }
      type = context.Host.GetArgumentType(context.CurrentMember, target);
      // A nullable target is checked and computed on its first generic argument. For example, a
      // nullable of an integer kind is stepped as that integer type.
      if (type != null && type.IsNullable)
      {
        type = type.GetGenInstParam(0);
      }
      // Accepted target types are integer kinds, unmanaged pointers, and type codes 203, 15, 16
      // and 2. Anything else, or an unknown type, fails.
      if (type == null || !CoreModel.Helpers.IsIntegerKind(type.TypeCode) && !type.IsUnmanagedPtr && type.TypeCode != 203 && type.TypeCode != 15 && type.TypeCode != 16 && type.TypeCode != 2)
      {
        context.Host.AddDiagnostic(context.Source, OpCode.GenTypeMismatchAssign, context.Host.GetExpressionTypeName(context.CurrentMember, target) + "|Integer");
        return null;
      }
      // The close bracket is skipped only after all checks have passed.
      context.Source.Lexer.Next();
      if (amount == null)
      {
        CodeModel.ConstantInitializer one = new CodeModel.ConstantInitializer();
        // A pointer's default step of 1 is an FInt32TypeDef constant. Any other target gets a 1 of
        // its own type.
        if (type.IsUnmanagedPtr)
        {
          one.Value = new CoreModel.ConstantValue(context.Host.FInt32TypeDef);
        }
        else
        {
          one.Value = new CoreModel.ConstantValue(type);
        }
        one.Value.IntValue = 1;
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)one.Position);
        amount = one;
      }
      // For pointers whose pointed-to type has a nonzero type code, the step is multiplied by the
      // BuildDefaultValue node for that type. For example, inc(p, 3) becomes p := p + 3 * that
      // node, and the product takes that node's type.
      if (type.IsUnmanagedPtr && type.SubType.TypeCode != 0)
      {
        CoreModel.BinaryNode scaled = new CoreModel.BinaryNode();
        context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)scaled.Position);
        scaled.Left = amount;
        scaled.Right = IntrinsicResolver.BuildDefaultValue(context, type.SubType, context.Source.Lines);
        scaled.Type = context.Host.GetArgumentType(context.CurrentMember, scaled.Right);
        scaled.Operator = CoreModel.OperatorKind.Multiply;
        amount = scaled;
        if (!ValueResolver.ResolveValueRef(context.Host, context, ref amount))
        {
          return null;
        }
      }
      assignment.Target = target;
      CoreModel.BinaryNode operation = new CoreModel.BinaryNode();
      context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)operation.Position);
      // The same target node serves as both the assignment target and the left operand of the
      // arithmetic.
      operation.Left = assignment.Target;
      operation.Right = amount;
      if (increment)
      {
        operation.Operator = CoreModel.OperatorKind.Add;
      }
      else
      {
        operation.Operator = CoreModel.OperatorKind.Subtract;
      }
      operation.Type = type;
      CoreModel.ExpressionNode operationValue = operation;
      // The value-reference resolution of the arithmetic is skipped for targets of type code 2.
      if (type.TypeCode != 2 && !ValueResolver.ResolveValueRef(context.Host, context, ref operationValue))
      {
        return null;
      }
      assignment.Value = operationValue;
      // The assignment is wrapped in a BlockNode so it can be returned as the expression result.
      CoreModel.BlockNode block = new CoreModel.BlockNode();
      context.Source.Lexer.ApplyPosition((CoreModel.SourceLocation)block.Position);
      block.Body = assignment;
      return block;
    }
    /// <summary>
    /// Upper-case names, matched against TokenUpper or the stripped qualified name. They must be
    /// declared before the Id fields, because static field initializers run in textual order and
    /// each Id hashes its Name when the class is initialised.
    /// </summary>
    public static string DefaultName = "DEFAULT";
    public static string ChrName = "CHR";
    public static string OrdName = "ORD";
    public static string IncName = "INC";
    public static string DecName = "DEC";
    public static string AssertName = "ASSERT";
    public static string IifName = "IIF";
    public static string AssignedName = "ASSIGNED";
    public static string FutureAssignedName = "FUTUREASSIGNED";
    public static string LengthName = "LENGTH";
    public static string LowName = "LOW";
    public static string HighName = "HIGH";
    public static string TypeOfName = "TYPEOF";
    public static string SizeOfName = "SIZEOF";
    public static string DisposeAndNilName = "DISPOSEANDNIL";
    public static string ValueOrDefaultName = "VALUEORDEFAULT";
    public static string CoalesceName = "COALESCE";
    public static string UnquoteName = "UNQUOTE";
    /// <summary>
    /// Precomputed hashes let each branch reject most names with one integer comparison. They are
    /// computed once, so reassigning a Name field afterwards would leave its Id stale.
    /// </summary>
    public static int DefaultId = CoreModel.Helpers.GetStringHash(DefaultName);
    public static int ChrId = CoreModel.Helpers.GetStringHash(ChrName);
    public static int OrdId = CoreModel.Helpers.GetStringHash(OrdName);
    public static int IncId = CoreModel.Helpers.GetStringHash(IncName);
    public static int DecId = CoreModel.Helpers.GetStringHash(DecName);
    public static int AssertId = CoreModel.Helpers.GetStringHash(AssertName);
    public static int IifId = CoreModel.Helpers.GetStringHash(IifName);
    public static int AssignedId = CoreModel.Helpers.GetStringHash(AssignedName);
    public static int FutureAssignedId = CoreModel.Helpers.GetStringHash(FutureAssignedName);
    public static int LengthId = CoreModel.Helpers.GetStringHash(LengthName);
    public static int LowId = CoreModel.Helpers.GetStringHash(LowName);
    public static int HighId = CoreModel.Helpers.GetStringHash(HighName);
    public static int TypeOfId = CoreModel.Helpers.GetStringHash(TypeOfName);
    public static int SizeOfId = CoreModel.Helpers.GetStringHash(SizeOfName);
    public static int DisposeAndNilId = CoreModel.Helpers.GetStringHash(DisposeAndNilName);
    public static int ValueOrDefaultId = CoreModel.Helpers.GetStringHash(ValueOrDefaultName);
    public static int CoalesceId = CoreModel.Helpers.GetStringHash(CoalesceName);
    public static int UnquoteId = CoreModel.Helpers.GetStringHash(UnquoteName);
  }
}
