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
    
        /// <summary>
        /// Parses what follows the "deprecated" hint of a declaration (the hint token already
        /// read): an optional message, a constant string expression. The hint becomes a
        /// System.ObsoleteAttribute in attributes, with the message as its argument when given.
        /// </summary>
        internal static bool ParseAttributes(ScopeContext context, AttributeList attributes)
        {
            AspectDeclaration obsolete = new AspectDeclaration();
            context.Unit.Tokenizer.MarkStart(obsolete.Position);
            // ArrayBaseType is the project's System.ObsoleteAttribute (InitializeSystemTypes).
            obsolete.Type = context.Host.ArrayBaseType;
            if (context.Unit.Tokenizer.Token == TokenKind.StringLiteral || context.Unit.Tokenizer.Token == TokenKind.CharLiteral)
            {
                ExpressionNode message = ExpressionParser.ParseFullExpression(context);
                if (message == null)
                {
                    context.Host.HasFatalError = true;
                    return false;
                }
                obsolete.Arguments.Add(message, context.Host.CommonNumericType, ParameterMode.Positional); // System.String's slot
            }
            attributes.Add(obsolete);
            return true;
        }
    
        /// <summary>
        /// Parses a "where" clause (the "where" token current) for the generic parameters of type:
        /// "T is SomeType" (a class or interface constraint), "T is class" (a reference type),
        /// "T is record" (a value type), "T has constructor" (a public parameterless constructor),
        /// separated by commas. Each constraint goes onto the parameter, whose constraint set is
        /// then computed; the constrained parameters are listed in constraints. The clause's
        /// closing ";" is left for the caller.
        /// </summary>
        internal static bool ParseTypeParameters(ScopeContext context, ClassSymbol type, GenericParameterList constraints)
        {
            context.Unit.Tokenizer.Next();
            while (true)
            {
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                    return false;
                BranoMex.Prirara.Compiler.GenericParam parameter = null;
                for (int i = 0; i < type.GenericParameterCount && parameter == null; i++)
                {
                    GenericParameterSymbol item = type.GetGenericParameter(i);
                    if (string.Equals(item.Name, context.Unit.Tokenizer.TokenUpper, System.StringComparison.OrdinalIgnoreCase))
                        parameter = item as BranoMex.Prirara.Compiler.GenericParam;
                }
                if (parameter == null)
                {
                    context.Host.ReportError(context.Unit, OpCode.UnknownIdentifier, context.Unit.Tokenizer.TokenText);
                    return false;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token == TokenKind.Is)
                {
                    context.Unit.Tokenizer.Next();
                    if (context.Unit.Tokenizer.Token == TokenKind.Class || context.Unit.Tokenizer.Token == TokenKind.Record)
                    {
                        bool reference = context.Unit.Tokenizer.Token == TokenKind.Class;
                        // StringType is the project's System.ValueType (InitializeSystemTypes' slot).
                        bool valueType = parameter.HasConstraint(context.Host.StringType);
                        if (reference ? valueType : parameter.IsReference)
                        {
                            context.Host.ReportError(context.Unit, OpCode.ValueTypeOrReferenceConstraintExpected, parameter.NameWithCase);
                            return false;
                        }
                        if (reference)
                            parameter.SetIsReference(true);
                        else if (!valueType)
                            parameter.AddConstraint(context.Host.StringType);
                        context.Unit.Tokenizer.Next();
                    }
                    else
                    {
                        TypeReference constraint = TypeParser.ParseTypeReference(context, null, "", "");
                        if (constraint == null)
                            return false;
                        if (parameter.HasConstraint(constraint))
                        {
                            context.Host.ReportError(context.Unit, OpCode.DuplicateGenericConstraint, parameter.NameWithCase);
                            return false;
                        }
                        parameter.AddConstraint(constraint);
                    }
                }
                else if (context.Unit.Tokenizer.Token == TokenKind.Identifier && context.Unit.Tokenizer.TokenUpper == "HAS")
                {
                    context.Unit.Tokenizer.Next();
                    if (context.Unit.Tokenizer.Token != TokenKind.Constructor)
                    {
                        context.Host.ReportError(context.Unit, OpCode.ConstructorExpected, "");
                        return false;
                    }
                    parameter.SetEmptyPublicCtors(true);
                    context.Unit.Tokenizer.Next();
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.IsExpected, "");
                    return false;
                }
                if (!constraints.Contains(parameter))
                    constraints.Add(parameter);
                if (context.Unit.Tokenizer.Token != TokenKind.Comma)
                    break;
                context.Unit.Tokenizer.Next();
            }
            for (int i = 0; i < constraints.Count; i++)
            {
                BranoMex.Prirara.Compiler.GenericParam parameter = constraints[i] as BranoMex.Prirara.Compiler.GenericParam;
                if (parameter != null)
                    parameter.ComputeConstraints();
            }
            return true;
        }
    
        /// <summary>
        /// Parses a const section (the "const" token current; the first commit names this member
        /// ParseMethod): entries "Name [: T] = value;" while the next token is an identifier. Each
        /// becomes a static constant (an EntryView holding the value expression, evaluated later)
        /// of method when one is given, else of declaringClass or the unit's global class, with
        /// the visibility given. Returns false after a reported error.
        /// </summary>
        internal static bool ParseMethod(ScopeContext context, bool isStatic, MemberVisibility visibility, ClassSymbol declaringClass, MethodDefinition method)
        {
            ClassSymbol owner = declaringClass;
            if (owner == null && method == null)
            {
                owner = BranoMex.Prirara.Compiler.TypeResolver.GetOrCreateGlobalClass(context, true);
                if (owner == null)
                    return false;
            }
            context.Unit.Tokenizer.Next();
            do
            {
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    return false;
                }
                SourcePosition span = new SourcePosition();
                context.Unit.Tokenizer.MarkStart(span);
                string name = context.Unit.Tokenizer.TokenText;
                string upperName = context.Unit.Tokenizer.TokenUpper;
                context.Unit.Tokenizer.Next();
                TypeReference type = null;
                if (context.Unit.Tokenizer.Token == TokenKind.Colon)
                {
                    context.Unit.Tokenizer.Next();
                    type = TypeParser.ParseTypeReference(context, null, "", "");
                    if (type == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return false;
                    }
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Equal, OpCode.IsEqualExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                context.Unit.Tokenizer.Next();
                ExpressionNode value = ExpressionParser.ParseFullExpression(context);
                if (value == null)
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    return false;
                }
                context.Unit.Tokenizer.Next();
                EntryView constant = new EntryView();
                constant.SetNames(name, upperName);
                constant.Position.Assign(span);
                constant.Sig = type;
                constant.Attributes = value;
                constant.Visibility = visibility;
                constant.IsStatic = true;
                if (method != null)
                {
                    constant.DeclaringType = method.DeclaringType;
                    method.Constants.Add(constant);
                }
                else
                {
                    ParseHelpers.CheckDuplicateMember(name, upperName, context, span, false);
                    constant.DeclaringType = owner;
                    owner.AddMember(constant);
                }
            }
            while (context.Unit.Tokenizer.Token == TokenKind.Identifier);
            return true;
        }
    
        /// <summary>
        /// Parses the declaration of a routine of a type or of the unit (no body): the keyword
        /// (method, procedure, function, operator, constructor, finalizer; for a delegate its
        /// signature, which becomes Invoke), the name, the routine's own generic parameters, the
        /// parameter list and result, the ";", then the directives virtual, override, abstract,
        /// final/sealed, reintroduce, static and empty, each followed by ";". The method is added
        /// to declaringClass (or the unit's global class, as a static routine) with the
        /// visibility and attributes given; null after a reported error.
        /// </summary>
        internal static MethodDefinition ParseMethodOrOperator(ScopeContext context, bool isStatic, bool isDelegate, MemberVisibility visibility, ClassSymbol declaringClass, AttributeList attributes)
        {
            ClassSymbol owner = declaringClass;
            if (owner == null)
            {
                owner = BranoMex.Prirara.Compiler.TypeResolver.GetOrCreateGlobalClass(context, true);
                if (owner == null)
                    return null;
                isStatic = true;
            }
            // The signature kind as DeclarationParser.ParseParameterList reads it: 0 no result,
            // 1 a result required, 2 a result optional (an operator's too).
            int signatureKind;
            MethodKind2 methodKind = MethodKind2.Normal;
            switch (context.Unit.Tokenizer.Token)
            {
                case TokenKind.Function:
                    signatureKind = 1;
                    break;
                case TokenKind.Method:
                case TokenKind.Delegate:
                    signatureKind = 2;
                    break;
                case TokenKind.Operator:
                    signatureKind = 2;
                    methodKind = MethodKind2.Operator;
                    break;
                case TokenKind.Constructor:
                    signatureKind = 0;
                    methodKind = MethodKind2.Constructor;
                    break;
                case TokenKind.Finalizer:
                case TokenKind.Destructor:
                    signatureKind = 0;
                    methodKind = MethodKind2.Finalizer;
                    break;
                default:
                    signatureKind = isDelegate ? 2 : 0;
                    break;
            }
            SourcePosition span = new SourcePosition();
            context.Unit.Tokenizer.MarkStart(span);
            if (!isDelegate || context.Unit.Tokenizer.Token == TokenKind.Delegate)
                context.Unit.Tokenizer.Next();
            string[] names = new string[2];
            if (isDelegate)
            {
                names[0] = "Invoke";
                names[1] = "INVOKE";
            }
            else if (methodKind == MethodKind2.Constructor && context.Unit.Tokenizer.Token != TokenKind.Identifier)
            {
                names[0] = ".ctor";
                names[1] = ".CTOR";
            }
            else if (methodKind == MethodKind2.Finalizer && context.Unit.Tokenizer.Token != TokenKind.Identifier)
            {
                names[0] = "Finalize";
                names[1] = CompilerProject.FinalizerName;
            }
            else
            {
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return null;
                }
                names[0] = context.Unit.Tokenizer.TokenText;
                names[1] = context.Unit.Tokenizer.TokenUpper;
                context.Unit.Tokenizer.Next();
            }
            ClassContainer typeParameters = null;
            if (context.Unit.Tokenizer.Token == TokenKind.Less && methodKind == MethodKind2.Normal && !isDelegate)
            {
                typeParameters = new ClassContainer();
                if (!DeclarationParser.ParseTypeParameterList(context, typeParameters))
                    return null;
                typeParameters.Owner = owner;
            }
            ScopeContext signatureContext = context.Derive(owner, (DisplayContext)typeParameters);
            bool hasErrors = false;
            ItemList parameters = new ItemList(null);
            if (!DeclarationParser.ParseParameterList(signatureContext, ref hasErrors, parameters, signatureKind))
                return null;
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                ParseHelpers.SkipToMemberBoundary(context);
                return null;
            }
            MethodDefinition method = owner.CreateMethod();
            method.Span.CopyFrom(span);
            method.IsStatic = isStatic;
            method.Visibility = ToAccessLevel(visibility);
            method.MethodKind = methodKind;
            method.Flags = MethodFlags.None;
            method.Unit = context.Unit;
            method.SetName(names[0], names[1]);
            method.Parameters.CopyFrom(parameters);
            if (attributes != null)
                method.Attributes = attributes;
            if (typeParameters != null)
            {
                for (int i = 0; i < typeParameters.UpperNames.Count; i++)
                {
                    BranoMex.Prirara.Compiler.GenericParam typeParam = method.AddGenericParameter();
                    typeParam.SetName(typeParameters.Names[i], typeParameters.UpperNames[i]);
                    typeParam.ComputeConstraints();
                }
                method.Parameters.ResultType = DeclarationParser.SubstituteTypeParameters(method, method.Parameters.ResultType);
                for (int i = 0; i < method.Parameters.Count; i++)
                    method.Parameters[i].Type = DeclarationParser.SubstituteTypeParameters(method, method.Parameters[i].Type);
            }
            context.Unit.Tokenizer.Next();
            // The directives, each ended by ";"; the first token that is none of them ends the
            // declaration and is left for the caller.
            while (true)
            {
                switch (context.Unit.Tokenizer.Token)
                {
                    case TokenKind.Virtual:
                        method.Flags = MethodFlags.Virtual;
                        break;
                    case TokenKind.Override:
                        method.Flags = MethodFlags.Override;
                        break;
                    case TokenKind.Abstract:
                        method.Flags = MethodFlags.Abstract;
                        method.IsAbstract = true;
                        break;
                    case TokenKind.Final:
                    case TokenKind.Sealed:
                        method.IsFinal = true;
                        break;
                    case TokenKind.Static:
                        method.IsStatic = true;
                        break;
                    case TokenKind.Reintroduce:
                    case TokenKind.Empty:
                        break;
                    default:
                        return method;
                }
                context.Unit.Tokenizer.Next();
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return method;
                }
                context.Unit.Tokenizer.Next();
            }
        }
    
        // A declared visibility as a method's access level.
        private static AccessLevel ToAccessLevel(MemberVisibility visibility)
        {
            switch (visibility)
            {
                case MemberVisibility.Private: return AccessLevel.Private;
                case MemberVisibility.Protected: return AccessLevel.Protected;
                case MemberVisibility.Assembly: return AccessLevel.Assembly;
                case MemberVisibility.AssemblyAndProtected: return AccessLevel.AssemblyAndProtected;
                case MemberVisibility.AssemblyOrProtected: return AccessLevel.AssemblyOrProtected;
                case MemberVisibility.Public: return AccessLevel.Public;
                default: return AccessLevel.Default;
            }
        }
    }
}
