namespace ᅂ
{
    using System.Collections.Generic;
    using Metadata;
    using Tokens;
    using ڄ;

    /// <summary>
    /// Parses the member declarations of a type or of a unit (whose members go to the unit's
    /// global class). Of its parts the first commit calls, the var section (ParseFields) is
    /// written here.
    /// </summary>
    internal static class MemberParser
    {
        /// <summary>
        /// Parses one var section of fields (the "var" token already read): groups of
        /// "a, b: T := init;" while the next token is an identifier. Each name becomes a field of
        /// declaringClass, or of the unit's global class when it is null (a global is static),
        /// with the visibility given; a field with an initializer takes its type from it when
        /// none is written. Returns false after a reported error.
        /// </summary>
        internal static bool ParseFields(ScopeContext context, bool isStatic, MemberVisibility visibility, ClassSymbol declaringClass)
        {
            ClassSymbol owner = declaringClass;
            if (owner == null)
            {
                owner = BranoMex.Prirara.Compiler.TypeResolver.GetOrCreateGlobalClass(context, true);
                if (owner == null)
                    return false;
                isStatic = true;
            }
            bool result = true;
            List<SourcePosition> locations = new List<SourcePosition>();
            List<string> names = new List<string>();
            List<string> upperNames = new List<string>();
            do
            {
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    return false;
                }
                names.Clear();
                upperNames.Clear();
                locations.Clear();
                while (true)
                {
                    SourcePosition span = new SourcePosition();
                    context.Unit.Tokenizer.MarkStart(span);
                    locations.Add(span);
                    names.Add(context.Unit.Tokenizer.TokenText);
                    upperNames.Add(context.Unit.Tokenizer.TokenUpper);
                    context.Unit.Tokenizer.Next();
                    if (context.Unit.Tokenizer.Token != TokenKind.Comma)
                        break;
                    context.Unit.Tokenizer.Next();
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                    {
                        ParseHelpers.SkipOptionalBoundary(context);
                        return false;
                    }
                }
                TypeReference type = null;
                if (context.Unit.Tokenizer.Token == TokenKind.Colon)
                {
                    context.Unit.Tokenizer.Next();
                    type = TypeParser.ParseTypeReference(context, null, "", "");
                    if (type == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        context.Host.HasFatalError = true;
                        result = false;
                        continue;
                    }
                }
                ExpressionNode initializer = null;
                if (context.Unit.Tokenizer.Token == TokenKind.Assign || (context.Unit.Tokenizer.Token == TokenKind.Equal && context.Unit.Tokenizer.AllowsEqualAssign()))
                {
                    if (names.Count > 1)
                    {
                        context.Host.ReportError(context.Unit, OpCode.InitializerWithMultipleNames, "");
                        context.Host.HasFatalError = true;
                        result = false;
                    }
                    context.Unit.Tokenizer.Next();
                    initializer = ExpressionParser.ParseFullExpression(context);
                    if (initializer == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        context.Host.HasFatalError = true;
                        result = false;
                        continue;
                    }
                }
                if (type == null && initializer == null)
                {
                    context.Host.ReportError(context.Unit, OpCode.ColonExpected, "");
                    ParseHelpers.SkipToMemberBoundary(context);
                    context.Host.HasFatalError = true;
                    result = false;
                    continue;
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    context.Host.HasFatalError = true;
                    result = false;
                    continue;
                }
                context.Unit.Tokenizer.Next();
                if (type == null && initializer.ValueKind != ValueKind.Nil)
                    type = context.Host.GetArgumentType(context.Owner, initializer);
                if (type == null)
                {
                    context.Host.ReportError(context.Unit, OpCode.CannotInferType, "");
                    context.Host.HasFatalError = true;
                    type = context.Host.UnknownType;
                    result = false;
                }
                for (int i = 0; i < names.Count; i++)
                {
                    ParseHelpers.CheckDuplicateMember(names[i], upperNames[i], context, locations[i], false);
                    FieldSymbol field = owner.CreateField();
                    field.SetNames(names[i], upperNames[i]);
                    field.Position.Assign(locations[i]);
                    field.FieldType = type;
                    field.InitialValue = initializer;
                    field.Visibility = visibility;
                    field.IsStatic = isStatic;
                }
            }
            while (context.Unit.Tokenizer.Token == TokenKind.Identifier);
            return result;
        }
    }
}
