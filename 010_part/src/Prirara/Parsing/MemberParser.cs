namespace FrontEnd
{
    using System.Collections.Generic;
    using Metadata;
    using Tokens;
    using CoreModel;

    /// <summary>
    /// Parses the member declarations of a type or of a unit (whose members go to the unit's
    /// global class): a type's body, fields, const sections, routine declarations and their
    /// directives, properties, events, a where clause, a "deprecated" hint.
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
                // the attributes written before the fields are theirs (as a method's, a property's, an event's)
                AttributeList attributes = ParseHelpers.TakePendingAttributes(context);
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
                    initializer = ExpressionParser.ParseFullExpression(ValueContext(context));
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
                    type = context.Host.FObjectTypeDef;
                    result = false;
                }
                for (int i = 0; i < names.Count; i++)
                {
                    // A name the class already declares is a duplicate (as DeclarationParser checks a
                    // routine's name); ParseHelpers.CheckDuplicateMember is a method's locals' check.
                    if (owner.FindMember(upperNames[i], null, CodeModel.LookupFlags.DeclaredOnly, false) != null)
                    {
                        context.Host.ReportError(locations[i], OpCode.DuplicateIdentifier, names[i]);
                        context.Host.HasFatalError = true;
                        result = false;
                    }
                    FieldSymbol field = owner.CreateField();
                    field.SetNames(names[i], upperNames[i]);
                    field.Position.Assign(locations[i]);
                    field.FieldType = type;
                    field.InitialValue = initializer;
                    field.Visibility = visibility;
                    field.IsStatic = isStatic;
                    if (attributes != null)
                        field.CustomAttributes = attributes;
                }
            }
            // A soft keyword the type's body reads (assembly, event, finalizer, destructor) starts a section or a member, not another field.
            while (context.Unit.Tokenizer.Token == TokenKind.Identifier && context.Unit.Tokenizer.SoftToken != TokenKind.Assembly && context.Unit.Tokenizer.SoftToken != TokenKind.Event
                && context.Unit.Tokenizer.SoftToken != TokenKind.Finalizer && context.Unit.Tokenizer.SoftToken != TokenKind.Destructor);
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
            obsolete.Type = context.Host.FObsoleteTypeDef;
            if (context.Unit.Tokenizer.Token == TokenKind.StringLiteral || context.Unit.Tokenizer.Token == TokenKind.CharLiteral)
            {
                ExpressionNode message = ExpressionParser.ParseFullExpression(context);
                if (message == null)
                {
                    context.Host.HasFatalError = true;
                    return false;
                }
                obsolete.Arguments.Add(message, context.Host.FStringTypeDef, ParameterMode.Positional); // System.String's slot
            }
            attributes.Add(obsolete);
            return true;
        }
    
        /// <summary>
        /// Parses a "where" clause (the "where" token current) for the generic parameters of type
        /// (of method, when one is given):
        /// "T is SomeType" (a class or interface constraint), "T is class" (a reference type),
        /// "T is record" (a value type), "T has constructor" (a public parameterless constructor),
        /// separated by commas. Each constraint goes onto the parameter, whose constraint set is
        /// then computed; the constrained parameters are listed in constraints. The clause's
        /// closing ";" is left for the caller.
        /// </summary>
        internal static bool ParseTypeParameters(ScopeContext context, ClassSymbol type, GenericParameterList constraints, MethodSymbol method = null)
        {
            context.Unit.Tokenizer.Next();
            while (true)
            {
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                    return false;
                BranoMex.Prirara.Compiler.GenericParam parameter = null;
                for (int i = 0; i < (method == null ? type.GenericParameterCount : method.GenericParameterCount) && parameter == null; i++)
                {
                    GenericParameterSymbol item = method == null ? type.GetGenericParameter(i) : method.GetGenericParameter(i);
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
                        bool valueType = parameter.HasConstraint(context.Host.FValueTypeDef);
                        if (reference ? valueType : parameter.IsReference)
                        {
                            context.Host.ReportError(context.Unit, OpCode.ValueTypeOrReferenceConstraintExpected, parameter.NameWithCase);
                            return false;
                        }
                        if (reference)
                            parameter.SetIsReference(true);
                        else if (!valueType)
                            parameter.AddConstraint(context.Host.FValueTypeDef);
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
                ExpressionNode value = ExpressionParser.ParseFullExpression(ValueContext(context));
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
                    if (owner.FindMember(upperName, null, CodeModel.LookupFlags.DeclaredOnly, false) != null)
                    {
                        context.Host.ReportError(span, OpCode.DuplicateIdentifier, name);
                        context.Host.HasFatalError = true;
                    }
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
            switch (context.Unit.Tokenizer.SoftToken)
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
            if (!isDelegate || context.Unit.Tokenizer.SoftToken == TokenKind.Delegate || context.Unit.Tokenizer.SoftToken == TokenKind.Method || context.Unit.Tokenizer.SoftToken == TokenKind.Function || context.Unit.Tokenizer.SoftToken == TokenKind.Procedure)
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
                // An operator is named op_ and its word (op_Add): MemberBuilder.ResolveOperatorBody
                // reads the word past those three characters and gives it its CLR name (op_Addition).
                names[0] = (methodKind == MethodKind2.Operator ? "op_" : "") + context.Unit.Tokenizer.TokenText;
                names[1] = (methodKind == MethodKind2.Operator ? "OP_" : "") + context.Unit.Tokenizer.TokenUpper;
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
            // ParseParameterList reads the result type and the ";" that ends the signature; a
            // delegate's ";" is left for the type section (ParseDelegateType reads what may come
            // before it).
            if (!DeclarationParser.ParseParameterList(signatureContext, ref hasErrors, parameters, isDelegate ? signatureKind + 6 : signatureKind))
                return null;
            if (hasErrors)
                context.Host.HasFatalError = true;
            MethodDefinition method = owner.CreateMethod();
            method.Span.CopyFrom(span);
            method.IsStatic = isStatic;
            method.Visibility = Helpers.ToAccessLevel(visibility);
            method.MethodKind = methodKind;
            method.Flags = MethodFlags.None;
            method.Unit = context.Unit;
            method.SetName(names[0], names[1]);
            method.Parameters.CopyFrom(parameters);
            if (attributes != null)
                method.CustomAttributes = attributes;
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
            if (!isDelegate)
                ParseDirectives(context, method);
            // A generic method's constraints ("where T is IComparable<T>;"), read in its own scope
            // as a type's are (DeclarationParser.ResolveDeclaredTypes binds them: TypeValidator.ValidateMethodParameters).
            if (typeParameters != null && context.Unit.Tokenizer.SoftToken == TokenKind.Where)
            {
                if (!ParseTypeParameters(context.Derive(owner, (DisplayContext)method), owner, new GenericParameterList(), method) || !context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                    return null;
                context.Unit.Tokenizer.Next();
            }
            if (owner.IsInterface) // an interface's member is abstract: classes implement it
            {
                method.Flags = MethodFlags.Abstract;
                method.IsAbstract = true;
            }
            return method;
        }

        /// <summary>
        /// Reads the directives after a routine's signature, each ended by ";": virtual, override,
        /// abstract, final/sealed, static, reintroduce, empty, iterator, async. The first token that is none of
        /// them is left for the caller. False after a missing ";" (reported).
        /// </summary>
        private static bool ParseDirectives(ScopeContext context, MethodDefinition method)
        {
            while (true)
            {
                switch (context.Unit.Tokenizer.SoftToken)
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
                        method.IsReintroduced = true;
                        break;
                    case TokenKind.Empty: // its body is empty, with no implementation written
                        method.Body = new BlockNode2((CodeModel.ElementBase2)null);
                        break;
                    // An iterator's enumerator class, which IteratorRewriter.RewriteIterator builds
                    // once the signature is bound (the method's Iterator while its body is read).
                    case TokenKind.Iterator:
                        method.ClosureClass = new ClassSymbol(context.Unit, context.Host);
                        break;
                    case TokenKind.Async:
                        method.IsAsync = true;
                        break;
                    default:
                        return true;
                }
                context.Unit.Tokenizer.Next();
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                context.Unit.Tokenizer.Next();
            }
        }

        /// <summary>
        /// Reads the directives after the signature of a global routine's implementation (the
        /// declaration parser's call, for a routine of the unit's default class or a new global
        /// one); a class routine is static.
        /// </summary>
        internal static bool ParseMemberModifiers(ScopeContext context, bool isStatic, ClassSymbol declaringClass, MethodDefinition method, bool isNew)
        {
            if (isStatic)
                method.IsStatic = true;
            return ParseDirectives(context, method);
        }

        /// <summary>
        /// Parses a property declaration (the "property" token current): the name, parameters in
        /// parentheses if any, ": Type", then "read" and "write" clauses — an accessor expression
        /// each (kept as a ValueNode for MemberBuilder.BuildPropertyAccessor) or nothing (an
        /// EmptyNode) —, ";", and the directives virtual, override, abstract. The property is added
        /// to declaringClass, else to the unit's current class. Bracketed index parameters are not
        /// read here.
        /// </summary>
        internal static bool ParseProperty(ScopeContext context, bool isStatic, MemberVisibility visibility, ClassSymbol declaringClass, AttributeList attributes)
        {
            ClassSymbol owner = declaringClass ?? context.Unit.CurrentClass;
            SourcePosition span = new SourcePosition();
            context.Unit.Tokenizer.MarkStart(span);
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
            {
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            Prirara.Compiler.PropertyDefinition property = owner.CreateProperty();
            property.SetName(context.Unit.Tokenizer.TokenText, context.Unit.Tokenizer.TokenUpper);
            property.Position.Assign(span);
            property.IsStatic = isStatic;
            property.Accessibility = Helpers.ToAccessLevel(visibility);
            if (attributes != null)
            {
                for (int i = 0; i < attributes.Count; i++)
                    property.AddAttribute(attributes[i]);
            }
            context.Unit.Tokenizer.Next();
            // Kind 1 + 3: a property signature whose type is required; the ";" after it is read
            // only when no read/write clause follows.
            bool hasErrors = false;
            if (!DeclarationParser.ParseParameterList(context, ref hasErrors, property.Parameters, 4))
                return false;
            bool accessors = false;
            while (context.Unit.Tokenizer.SoftToken == TokenKind.Read || context.Unit.Tokenizer.SoftToken == TokenKind.Write)
            {
                bool isWrite = context.Unit.Tokenizer.SoftToken == TokenKind.Write;
                accessors = true;
                context.Unit.Tokenizer.Next();
                Prirara.Compiler.ElementBase accessor;
                if (context.Unit.Tokenizer.SoftToken == TokenKind.Semicolon || context.Unit.Tokenizer.SoftToken == TokenKind.Write)
                    accessor = new EmptyNode();
                else
                {
                    ExpressionNode value = ExpressionParser.ParseFullExpression(ValueContext(context));
                    if (value == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return false;
                    }
                    ValueNode node = new ValueNode();
                    node.Value = value;
                    accessor = node;
                }
                if (isWrite)
                    property.ImplementedScope = accessor;
                else
                    property.DeclaringScope = accessor;
            }
            if (context.Unit.Tokenizer.Token == TokenKind.Semicolon)
                context.Unit.Tokenizer.Next();
            else if (accessors)
            {
                context.Host.ReportError(context.Unit, OpCode.SemiColonExpected, "");
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            if (owner.IsInterface) // as an interface's method: classes implement it
            {
                property.Attributes = MethodFlags.Abstract;
            }
            while (true)
            {
                switch (context.Unit.Tokenizer.SoftToken)
                {
                    case TokenKind.Virtual:
                        property.Attributes = MethodFlags.Virtual;
                        break;
                    // The class's default (indexed) property: MemberBuilder takes the property
                    // flagged IsVirtual as the type's DefaultPropertyName.
                    case TokenKind.Default:
                        property.IsVirtual = true;
                        break;
                    case TokenKind.Override:
                        property.IsOverride = true;
                        property.Attributes = MethodFlags.Override;
                        break;
                    case TokenKind.Abstract:
                        property.Attributes = MethodFlags.Abstract;
                        break;
                    default:
                        return !hasErrors;
                }
                context.Unit.Tokenizer.Next();
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                context.Unit.Tokenizer.Next();
            }
        }

        /// <summary>
        /// Parses the body of a class, record or interface declaration (after its keyword and
        /// modifiers): the ancestor list in parentheses (the first type of a class or record is its
        /// ancestor, the rest and all of an interface's are implemented interfaces), then the
        /// members under visibility sections up to "end": fields (with or without "var"), const
        /// sections, routines, properties, events, "class" (static) members and attributes (nested
        /// type sections are not read here). Returns the type, or null after an error that stops
        /// the declaration.
        /// </summary>
        internal static ClassSymbol ParseType(ScopeContext context, Core.RoutineKind kind, bool isStatic, ClassSymbol type)
        {
            // A generic type's parameters as its name declared them (ParseTypeName's list, the
            // context's member while the declaration is read); a completed forward or partial type
            // has them already.
            List<Prirara.Compiler.StatementItem> typeParameters = context.CurrentMember as Prirara.Compiler.StatementList;
            if (typeParameters != null && type.GenericParameterCount == 0)
            {
                for (int i = 0; i < typeParameters.Count; i++)
                {
                    BranoMex.Prirara.Compiler.GenericParam parameter = type.AddGenericParameter();
                    parameter.SetParameterNo(i);
                    parameter.SetNames(typeParameters[i].Label, typeParameters[i].QualifiedName);
                    parameter.SetVariance(typeParameters[i].Value);
                }
            }
            if (context.Unit.Tokenizer.Token == TokenKind.OpenParen)
            {
                context.Unit.Tokenizer.Next();
                bool first = true;
                while (true)
                {
                    TypeReference ancestor = TypeParser.ParseTypeReference(context, null, "", "");
                    if (ancestor == null)
                        return null;
                    if (first && kind != Core.RoutineKind.Interface)
                        type.ParentType = ancestor;
                    else
                        type.AddInterface(ancestor);
                    first = false;
                    if (context.Unit.Tokenizer.Token != TokenKind.Comma)
                        break;
                    context.Unit.Tokenizer.Next();
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.CloseParen, OpCode.CloseRoundExpected))
                    return null;
                context.Unit.Tokenizer.Next();
            }
            // The constraints of a generic type's parameters ("where T is class, U has constructor;"),
            // as a delegate's are read (ParseDelegateType).
            if (context.Unit.Tokenizer.SoftToken == TokenKind.Where)
            {
                type.GenericConstraints = new GenericParameterList();
                if (!ParseTypeParameters(context, type, type.GenericConstraints))
                    return null;
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                    return null;
                context.Unit.Tokenizer.Next();
            }
            MemberVisibility visibility = MemberVisibility.Public;
            while (true)
            {
                bool classMember = isStatic;
                // Visibility words (private, public, assembly...) are soft keywords: the scanner
                // gives them as identifiers with their keyword in SoftToken.
                switch (context.Unit.Tokenizer.SoftToken)
                {
                    case TokenKind.End:
                        context.Unit.Tokenizer.Next();
                        return type;
                    case TokenKind.Private:
                        visibility = MemberVisibility.Private;
                        context.Unit.Tokenizer.Next();
                        continue;
                    case TokenKind.Protected:
                        visibility = MemberVisibility.Protected;
                        context.Unit.Tokenizer.Next();
                        continue;
                    case TokenKind.Public:
                    case TokenKind.Published:
                        visibility = MemberVisibility.Public;
                        context.Unit.Tokenizer.Next();
                        continue;
                    case TokenKind.Assembly:
                        context.Unit.Tokenizer.Next();
                        visibility = MemberVisibility.Assembly;
                        if (context.Unit.Tokenizer.Token == TokenKind.Or || context.Unit.Tokenizer.Token == TokenKind.And)
                        {
                            visibility = context.Unit.Tokenizer.Token == TokenKind.Or ? MemberVisibility.AssemblyOrProtected : MemberVisibility.AssemblyAndProtected;
                            context.Unit.Tokenizer.Next();
                            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Protected, OpCode.OrorAndProtectedExpected))
                                return null;
                            context.Unit.Tokenizer.Next();
                        }
                        continue;
                    case TokenKind.OpenBracket:
                    case TokenKind.DocComment:
                        if (!ParseHelpers.TryParseAttributesIfPresent(context, false) && !SkipMember(context))
                            return null;
                        continue;
                    case TokenKind.Const:
                        if (!ParseMethod(context, true, visibility, type, null))
                            context.Host.HasFatalError = true;
                        continue;
                    case TokenKind.Class:
                        context.Unit.Tokenizer.Next();
                        classMember = true;
                        break;
                    case TokenKind.EndOfFile:
                        context.Host.ReportError(context.Unit, OpCode.EndExpected, "");
                        return null;
                }
                bool parsed;
                // finalizer and event are soft keywords too; any other identifier starts fields.
                switch (context.Unit.Tokenizer.SoftToken)
                {
                    case TokenKind.Var:
                        context.Unit.Tokenizer.Next();
                        parsed = ParseFields(context, classMember, visibility, type);
                        break;
                    case TokenKind.Identifier:
                        parsed = ParseFields(context, classMember, visibility, type);
                        break;
                    case TokenKind.Method:
                    case TokenKind.Procedure:
                    case TokenKind.Function:
                    case TokenKind.Constructor:
                    case TokenKind.Finalizer:
                    case TokenKind.Destructor:
                    case TokenKind.Operator:
                        parsed = ParseMethodOrOperator(context, classMember, false, visibility, type, ParseHelpers.TakePendingAttributes(context)) != null;
                        break;
                    case TokenKind.Property:
                        parsed = ParseProperty(context, classMember, visibility, type, ParseHelpers.TakePendingAttributes(context));
                        break;
                    case TokenKind.Event:
                        parsed = ParseEvent(context, classMember, visibility, type, ParseHelpers.TakePendingAttributes(context));
                        break;
                    default:
                        if (context.Unit.Tokenizer.Token == TokenKind.Identifier)
                        {
                            parsed = ParseFields(context, classMember, visibility, type);
                            break;
                        }
                        // The token is passed over first, so the skip below always moves on.
                        context.Host.ReportError(context.Unit, OpCode.UnexpectedToken, "");
                        context.Unit.Tokenizer.Next();
                        parsed = false;
                        break;
                }
                if (!parsed && !SkipMember(context))
                    return null;
            }
        }

        // A value written in a type's body (a field's initializer, a constant, a property's
        // accessor) is read with no member current: the expression parsers take a current member
        // for a method, and while a generic type is declared the member is its parameter list.
        private static ScopeContext ValueContext(ScopeContext context)
        {
            if (context.CurrentMember == null || context.CurrentMember is MethodDefinition)
                return context;
            return context.Derive(context.CurrentType);
        }

        // After an error inside a type's body: skips to the member's end and past its ";", so the
        // body's loop goes on with the next member; false at the end of the file.
        private static bool SkipMember(ScopeContext context)
        {
            context.Host.HasFatalError = true;
            if (!ParseHelpers.SkipToMemberBoundary(context))
                return false;
            if (context.Unit.Tokenizer.Token == TokenKind.Semicolon)
                context.Unit.Tokenizer.Next();
            return true;
        }

        /// <summary>
        /// Parses an event declaration (the "event" token current): "Name: DelegateType", then
        /// optionally "add M", "remove M" and "raise [M]" naming its accessor methods, ";", and
        /// the directives virtual, override, abstract. Named accessors go into a DeclarationNode
        /// (add: Name/Suffix/Children, remove: Alias/Path/Parameters, raise: Prefix/Text/
        /// Attributes), a bare "raise" into a KindedNode, as MemberBuilder.BuildEventAccessors
        /// reads them; without clauses the accessors are generated there.
        /// </summary>
        internal static bool ParseEvent(ScopeContext context, bool isStatic, MemberVisibility visibility, ClassSymbol declaringClass, AttributeList attributes)
        {
            ClassSymbol owner = declaringClass ?? context.Unit.CurrentClass;
            SourcePosition span = new SourcePosition();
            context.Unit.Tokenizer.MarkStart(span);
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
            {
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            string name = context.Unit.Tokenizer.TokenText;
            string upperName = context.Unit.Tokenizer.TokenUpper;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected))
            {
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            context.Unit.Tokenizer.Next();
            TypeReference eventType = TypeParser.ParseTypeReference(context, null, "", "");
            if (eventType == null)
            {
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            Prirara.Compiler.EventDefinition @event = owner.CreateEvent();
            @event.SetName(name, upperName);
            @event.Position.Assign(span);
            @event.IsStatic = isStatic;
            @event.Visibility = Helpers.ToAccessLevel(visibility);
            @event.EventType = eventType;
            if (attributes != null)
            {
                for (int i = 0; i < attributes.Count; i++)
                    @event.AddAttribute(attributes[i]);
            }
            DeclarationNode accessors = null;
            bool raise = false;
            while (context.Unit.Tokenizer.SoftToken == TokenKind.Add || context.Unit.Tokenizer.SoftToken == TokenKind.Remove || context.Unit.Tokenizer.SoftToken == TokenKind.Raise)
            {
                TokenKind clause = context.Unit.Tokenizer.SoftToken;
                context.Unit.Tokenizer.Next();
                if (clause == TokenKind.Raise && context.Unit.Tokenizer.Token != TokenKind.Identifier)
                {
                    raise = true;
                    continue;
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                if (accessors == null)
                    accessors = new DeclarationNode();
                switch (clause)
                {
                    case TokenKind.Add:
                        accessors.Name = context.Unit.Tokenizer.TokenUpper;
                        accessors.Suffix = context.Unit.Tokenizer.TokenText;
                        context.Unit.Tokenizer.MarkStart(accessors.Children);
                        break;
                    case TokenKind.Remove:
                        accessors.Alias = context.Unit.Tokenizer.TokenUpper;
                        accessors.Path = context.Unit.Tokenizer.TokenText;
                        context.Unit.Tokenizer.MarkStart(accessors.Parameters);
                        break;
                    default:
                        accessors.Prefix = context.Unit.Tokenizer.TokenUpper;
                        accessors.Text = context.Unit.Tokenizer.TokenText;
                        context.Unit.Tokenizer.MarkStart(accessors.Attributes);
                        break;
                }
                context.Unit.Tokenizer.Next();
            }
            if (accessors != null)
                @event.EventBody = accessors;
            else if (raise)
                @event.EventBody = new KindedNode();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            context.Unit.Tokenizer.Next();
            if (owner.IsInterface) // as an interface's method: classes implement it
                @event.Attributes = MethodFlags.Abstract;
            while (true)
            {
                switch (context.Unit.Tokenizer.SoftToken)
                {
                    case TokenKind.Virtual:
                        @event.Attributes = MethodFlags.Virtual;
                        break;
                    case TokenKind.Override:
                        @event.IsOverride = true;
                        @event.Attributes = MethodFlags.Override;
                        break;
                    case TokenKind.Abstract:
                        @event.Attributes = MethodFlags.Abstract;
                        break;
                    default:
                        return true;
                }
                context.Unit.Tokenizer.Next();
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                context.Unit.Tokenizer.Next();
            }
        }
    }
}
