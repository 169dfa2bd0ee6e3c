using CoreModel;
using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;
using BinaryOperator = CoreModel.OperatorKind;
using ConstantNode = CodeModel.ConstantInitializer;
using GenericParam = BranoMex.Prirara.Compiler.GenericParam;
using FrontEnd;
using BranoMex.Prirara.Compiler.Properties;
using System;
using System.Collections.Generic;
using TokenKind = Tokens.TokenKind;
using ParameterModifier = CoreModel.ParameterMode;
using Formatter = CoreModel.Helpers;
using FieldDefinition = CoreModel.FieldSymbol;
using INamedItem = CoreModel.SymbolOwner;
using Visibility = CoreModel.AccessLevel;
// The element-type wrappers SubstituteTypeParameters rewrites in place, as the model holds them.
using SetType = BranoMex.Prirara.Compiler.OrdinalTypeElement;
using PointerType = CoreModel.UnmanagedPointer;
using WrappedType = CoreModel.NullableType;
using Metadata;
using CodeModel;
using Core;

/// <summary>
/// This class provides partial support at parsing Prirara constructs.
/// </summary>
internal static class DeclarationParser
{
    /// <summary>
    /// This method parses a method, function, procedure, constructor, finalizer or operator declaration
    /// together with its local declarations and body.
    /// </summary>
    /// <param name="context">A parser context.</param>
    /// <param name="isStatic">Whether the method is a class (static) method.</param>
    /// <param name="parentMethod">The method this method is nested in, or null.</param>
    /// <returns>True if parsing of the construct should continue.</returns>
    internal static bool ParseMethodDeclaration(ScopeContext context, bool isStatic, MethodDefinition parentMethod)
    {
        // hasErrors records errors reported in the header; when it is set, a class-qualified
        // header that matches no declaration is not also reported as having no matching
        // declaration.
        bool hasErrors = false;
        // Attributes and a doc comment read before the header are taken now, before the tokenizer
        // moves on, and are attached to the method once it is known.
        AttributeList attributes = ParseHelpers.TakePendingAttributes(context);
        // signatureKind selects the result rule passed to ParseParameterList: function 1 (result
        // required), method 2 (optional), operator 3 (passed as 2), and anything else, such as
        // procedure or constructor, 0 (no result).
        int signatureKind;
        switch (context.Unit.Tokenizer.Token)
        {
            case TokenKind.Function:
                signatureKind = 1;
                break;
            case TokenKind.Method:
                signatureKind = 2;
                break;
            case TokenKind.Operator:
                signatureKind = 3;
                break;
            default:
                signatureKind = 0;
                break;
        }
        // span starts at the keyword token; it becomes a new method's Span and is used for the
        // file-name case check.
        SourcePosition span = new SourcePosition();
        context.Unit.Tokenizer.MarkStart(span);
        // The kind comes from the keyword: constructor, a finalizer soft token, operator, or
        // otherwise a normal method.
        MethodKind2 methodKind;
        if (context.Unit.Tokenizer.Token == TokenKind.Constructor)
        {
            methodKind = MethodKind2.Constructor;
        }
        else if (context.Unit.Tokenizer.SoftToken == TokenKind.Finalizer)
        {
            methodKind = MethodKind2.Finalizer;
        }
        else if (signatureKind == 3)
        {
            methodKind = MethodKind2.Operator;
        }
        else
        {
            methodKind = MethodKind2.Normal;
        }
        // Only normal methods may be nested; a constructor, finalizer or operator inside another
        // method's local sections is rejected at once, without consuming any tokens.
        if (methodKind != MethodKind2.Normal && parentMethod != null)
        {
            context.Host.ReportError(context.Unit, OpCode.UnexpectedToken, "");
            return false;
        }
        // parameters collects the parsed signature (parameters and ReturnType) before any method
        // object exists, so it can be compared with declared candidates or copied into a new
        // method.
        ItemList parameters = new ItemList(null);
        // Skips the keyword so the name comes next.
        context.Unit.Tokenizer.Next();
        TypeReference ownerType = null;
        TypeReference foundType;
        ClassContainer typeParameters = null;
        // names holds the written name and its upper-case form; index 0 is used for messages and
        // display, index 1 for lookups and comparisons.
        string[] names = new string[2];
        // namespaceName and namespaceUpper accumulate a dotted prefix while the segments name
        // known namespaces rather than types.
        string namespaceUpper = null;
        string namespaceName = null;
        // A nested method takes one plain identifier as its name; its owner is the parent method's
        // class.
        if (parentMethod != null)
        {
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
            {
                return false;
            }
            names[0] = context.Unit.Tokenizer.TokenText;
            names[1] = context.Unit.Tokenizer.TokenUpper;
            context.Unit.Tokenizer.Next();
        }
        else
        {
            // Walks a qualified header such as A.B.TOuter.TInner.Run segment by segment. Segments
            // naming namespaces build a prefix, and the first segment naming a type becomes
            // ownerType. Later segments descend into nested types. The first segment that resolves
            // to nothing is the method name and ends the loop.
            while (true)
            {
                if (context.Unit.Tokenizer.Token == TokenKind.Identifier)
                {
                    if (ownerType == null)
                    {
                        string name = context.Unit.Tokenizer.TokenText;
                        string upperName = context.Unit.Tokenizer.TokenUpper;
                        // The prefix is joined so the lookup sees the full dotted path; prefix Sys
                        // plus segment Util gives Sys.Util and SYS.UTIL.
                        if (namespaceUpper != null)
                        {
                            name = namespaceName + "." + name;
                            upperName = namespaceUpper + "." + upperName;
                        }
                        context.Unit.Tokenizer.Next();
                        // A generic type is written with its parameter names, which are read here
                        // so the lookup can use the arity-suffixed name.
                        if (context.Unit.Tokenizer.Token == TokenKind.Less)
                        {
                            ClassContainer genericParams = new ClassContainer();
                            if (!ParseTypeParameterList(context, genericParams))
                            {
                                return false;
                            }
                            // Generic types are looked up as name`count, so TList<T> is searched
                            // as TList`1.
                            string count = genericParams.UpperNames.Count.ToString();
                            foundType = TypeResolver.LookupTypeInContext(context, name + "`" + count, upperName + "`" + count, context.Unit);
                            // If no such generic type exists, a segment without a namespace prefix
                            // is a generic method name, and its parameter list becomes
                            // typeParameters. After a namespace prefix the segment had to be a
                            // type, so this is an error.
                            if (foundType == null)
                            {
                                if (namespaceUpper != null)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.UnknownIdentifier, "");
                                    return false;
                                }
                                names[0] = name;
                                names[1] = upperName;
                                typeParameters = genericParams;
                                break;
                            }
                            // The prefix is cleared once a type is found, so it cannot later be
                            // taken as the method name.
                            namespaceUpper = null;
                            // The parameter names written in the header must equal the type's
                            // declared names in order; TList<U> against a TList<T> declaration is
                            // a GenericParameterMismatch.
                            for (int i = 0; i < genericParams.UpperNames.Count; i++)
                            {
                                if (genericParams.UpperNames[i] != foundType.GetGenericParameter(i).UpperName)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.GenericParameterMismatch, foundType.GetGenericParameter(i).UpperName);
                                    return false;
                                }
                            }
                            ownerType = foundType;
                        }
                        else
                        {
                            // An external type does not count here, so a name that matches only a
                            // referenced type can still be tried as a namespace or as the method
                            // name.
                            foundType = TypeResolver.LookupTypeInContext(context, name, upperName, context.Unit);
                            if (foundType == null || foundType.IsExternal)
                            {
                                // A segment that is neither a usable type nor a known namespace is
                                // the method name. After a namespace prefix, though, an unknown
                                // segment is an error.
                                if (!context.Host.IsKnownNamespace(upperName))
                                {
                                    if (namespaceUpper != null)
                                    {
                                        context.Host.ReportError(context.Unit, OpCode.UnknownIdentifier, "");
                                        return false;
                                    }
                                    names[0] = name;
                                    names[1] = upperName;
                                    break;
                                }
                                // A known namespace extends the prefix, and the loop goes on with
                                // the next segment.
                                namespaceUpper = upperName;
                                namespaceName = name;
                            }
                            else
                            {
                                namespaceUpper = null;
                                ownerType = foundType;
                            }
                        }
                    }
                    else
                    {
                        // Once an owner is known, further segments are looked up only as its
                        // nested classes.
                        string nestedName = context.Unit.Tokenizer.TokenText;
                        string nestedUpper = context.Unit.Tokenizer.TokenUpper;
                        context.Unit.Tokenizer.Next();
                        if (context.Unit.Tokenizer.Token == TokenKind.Less)
                        {
                            ClassContainer nestedGenericParams = new ClassContainer();
                            if (!ParseTypeParameterList(context, nestedGenericParams))
                            {
                                return false;
                            }
                            // The nested generic lookup uses the arity suffix and
                            // MemberVisibility.All; the non-generic nested lookup below uses
                            // MemberVisibility.Default.
                            foundType = ownerType.GetNestedClass(MemberVisibility.All, nestedUpper + "`" + nestedGenericParams.UpperNames.Count.ToString());
                            if (foundType == null)
                            {
                                if (namespaceUpper != null)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.UnknownIdentifier, "");
                                    return false;
                                }
                                // An unknown nested generic name is the generic method name, and
                                // its parameter list becomes the method's own type parameters.
                                names[0] = nestedName;
                                names[1] = nestedUpper;
                                typeParameters = nestedGenericParams;
                                break;
                            }
                            namespaceUpper = null;
                            // A nested type's generic list starts with its enclosing type's
                            // parameters, so the header's names are compared from index
                            // ownerType.GenericParameterCount on. With one outer and two nested
                            // parameters, the nested names are checked at indices 1 and 2.
                            for (int i = 0; i < nestedGenericParams.UpperNames.Count; i++)
                            {
                                if (nestedGenericParams.UpperNames[i] != foundType.GetGenericParameter(ownerType.GenericParameterCount + i).UpperName)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.GenericParameterMismatch, foundType.GetGenericParameter(ownerType.GenericParameterCount + i).UpperName);
                                    return false;
                                }
                            }
                            ownerType = foundType;
                        }
                        else
                        {
                            // An unknown nested name ends the walk as the method name.
                            foundType = ownerType.GetNestedClass(MemberVisibility.Default, nestedUpper);
                            if (foundType == null)
                            {
                                names[0] = nestedName;
                                names[1] = nestedUpper;
                                break;
                            }
                            ownerType = foundType;
                        }
                    }
                }
                else if (context.Unit.Tokenizer.Token == TokenKind.ConstructorName && methodKind == MethodKind2.Constructor)
                {
                    // A constructor's special name token ends the walk with an empty name, which
                    // is how constructors are recognised when candidates are matched.
                    names[0] = "";
                    names[1] = "";
                    context.Unit.Tokenizer.Next();
                    break;
                }
                else if (context.Unit.Tokenizer.Token == TokenKind.Finalizer && methodKind == MethodKind2.Finalizer)
                {
                    // The finalizer token gives the name "~", which is accepted and normalised
                    // further down.
                    names[0] = "~";
                    names[1] = "~";
                    context.Unit.Tokenizer.Next();
                    break;
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
                    return false;
                }
                // Only a dot continues the walk; any other token, such as a parameter list or a
                // semicolon, ends the header name.
                if (context.Unit.Tokenizer.Token != TokenKind.Dot)
                {
                    break;
                }
                context.Unit.Tokenizer.Next();
            }
            // A dot still pending means there is a segment after the method name, as in
            // TFoo.Missing.More, which cannot be resolved.
            if (context.Unit.Tokenizer.Token == TokenKind.Dot)
            {
                context.Host.ReportError(context.Unit, OpCode.UnknownIdentifier, "");
                return false;
            }
        }
        // If the last segment was a known namespace, the whole accumulated dotted name becomes the
        // method name.
        if (namespaceUpper != null)
        {
            names[0] = namespaceName;
            names[1] = namespaceUpper;
        }
        // names[0] stays null when every segment resolved to a type, as in procedure TFoo;. Only
        // constructors and finalizers may leave out a name.
        if (names[0] == null && methodKind != MethodKind2.Finalizer && methodKind != MethodKind2.Constructor)
        {
            context.Host.ReportError(context.Unit, OpCode.InvalidMethodName, "");
            return false;
        }
        // An operator's written name, compared in upper case, is mapped to its CLR special name,
        // such as ADD to op_Addition / OP_ADDITION, which is the form declared operators are
        // matched by.
        if (methodKind == MethodKind2.Operator)
        {
            switch (names[1])
            {
                case "PLUS":
                    names = new string[] { "op_UnaryPlus", "OP_UNARYPLUS" };
                    break;
                case "MINUS":
                    names = new string[] { "op_UnaryNegation", "OP_UNARYNEGATION" };
                    break;
                case "BITWISENOT":
                    names = new string[] { "op_OnesComplement", "OP_ONESCOMPLEMENT" };
                    break;
                case "INCREMENT":
                    names = new string[] { "op_Increment", "OP_INCREMENT" };
                    break;
                case "DECREMENT":
                    names = new string[] { "op_Decrement", "OP_DECREMENT" };
                    break;
                case "IMPLICIT":
                    names = new string[] { "op_Implicit", "OP_IMPLICIT" };
                    break;
                case "EXPLICIT":
                    names = new string[] { "op_Explicit", "OP_EXPLICIT" };
                    break;
                case "ADD":
                    names = new string[] { "op_Addition", "OP_ADDITION" };
                    break;
                case "SUBTRACT":
                    names = new string[] { "op_Subtraction", "OP_SUBTRACTION" };
                    break;
                case "MULTIPLY":
                    names = new string[] { "op_Multiply", "OP_MULTIPLY" };
                    break;
                case "DIVIDE":
                    names = new string[] { "op_Division", "OP_DIVISION" };
                    break;
                case "MODULUS":
                    names = new string[] { "op_Modulus", "OP_MODULUS" };
                    break;
                case "BITWISEAND":
                    names = new string[] { "op_BitwiseAnd", "OP_BITWISEAND" };
                    break;
                case "BITWISEOR":
                    names = new string[] { "op_BitwiseOr", "OP_BITWISEOR" };
                    break;
                case "BITWISEXOR":
                    names = new string[] { "op_ExclusiveOr", "OP_EXCLUSIVEOR" };
                    break;
                case "SHIFTLEFT":
                    names = new string[] { "op_LeftShift", "OP_LEFTSHIFT" };
                    break;
                case "SHIFTRIGHT":
                    names = new string[] { "op_RightShift", "OP_RIGHTSHIFT" };
                    break;
                case "EQUAL":
                    names = new string[] { "op_Equality", "OP_EQUALITY" };
                    break;
                case "NOTEQUAL":
                    names = new string[] { "op_Inequality", "OP_INEQUALITY" };
                    break;
                case "LESS":
                    names = new string[] { "op_LessThan", "OP_LESSTHAN" };
                    break;
                case "LESSOREQUAL":
                    names = new string[] { "op_LessThanOrEqual", "OP_LESSTHANOREQUAL" };
                    break;
                case "GREATER":
                    names = new string[] { "op_GreaterThan", "OP_GREATERTHAN" };
                    break;
                case "GREATEROREQUAL":
                    names = new string[] { "op_GreaterThanOrEqual", "OP_GREATERTHANOREQUAL" };
                    break;
                case "IN":
                    names = new string[] { "op_In", "OP_IN" };
                    break;
                // Any other operator name is rejected, with the written name in the message.
                default:
                    context.Host.ReportError(context.Unit, OpCode.OperatorInvalidName, names[0]);
                    return false;
            }
            // Operators must be class methods. The error is reported, and the method is then
            // treated as static so matching and parsing can continue.
            if (!isStatic)
            {
                context.Host.ReportError(context.Unit, OpCode.OperatorMustBeClass, "");
                hasErrors = true;
                context.Host.HasFatalError = true;
            }
            isStatic = true;
        }
        // Reads generic method parameters written after a plain name. This is skipped when the
        // walk already read them as part of a generic name that matched no type.
        if (context.Unit.Tokenizer.Token == TokenKind.Less && methodKind == MethodKind2.Normal && typeParameters == null)
        {
            typeParameters = new ClassContainer();
            if (!ParseTypeParameterList(context, typeParameters))
            {
                return false;
            }
        }
        bool isGlobal;
        // With no owner taken from the name, a nested method inherits its parent's class and
        // staticness. A top-level method goes to the unit's default class or, when there is none,
        // to a global class and becomes static.
        if (ownerType == null)
        {
            if (parentMethod != null)
            {
                ownerType = parentMethod.DeclaringClass;
                isGlobal = false;
                isStatic = parentMethod.IsStatic;
            }
            else
            {
                // Non-normal methods and class methods written without a class name need the
                // unit's default class. The error is reported, and the global class still receives
                // the method.
                if (methodKind != MethodKind2.Normal || isStatic)
                {
                    if (context.Unit.DefaultClass == null)
                    {
                        context.Host.ReportError(context.Unit, OpCode.UnknownIdentifier, "");
                        hasErrors = true;
                        context.Host.HasFatalError = true;
                    }
                }
                if (context.Unit.DefaultClass != null)
                {
                    ownerType = context.Unit.DefaultClass;
                }
                else
                {
                    ownerType = TypeResolver.GetOrCreateGlobalClass(context, true);
                    isStatic = true;
                }
                // A null owner here sets the fatal flag, and the null check further down then
                // stops parsing.
                if (ownerType == null)
                {
                    context.Host.HasFatalError = true;
                }
                isGlobal = true;
            }
        }
        else
        {
            isGlobal = false;
        }
        // Owners must be ClassSymbol, because methods are created through
        // ClassSymbol.CreateMethod. Any other type is reported and cleared, which stops parsing
        // below.
        if (ownerType != null && !(ownerType is ClassSymbol))
        {
            context.Host.ReportError(context.Unit, OpCode.MethodMustBeImplementedInTheSameFile, "");
            hasErrors = true;
            context.Host.HasFatalError = true;
            ownerType = null;
        }
        // A finalizer may be written as ~, as FINALIZE or with no name. Any other name is
        // reported, and every form is normalised to Finalize and CompilerProject.FinalizerName.
        if (methodKind == MethodKind2.Finalizer)
        {
            if (names[1] != null && names[1] != "FINALIZE" && names[1] != "~")
            {
                context.Host.ReportError(context.Unit, OpCode.InvalidFinalizerName, names[0]);
                context.Host.HasFatalError = true;
            }
            names[0] = "Finalize";
            names[1] = CompilerProject.FinalizerName;
        }
        else if (methodKind == MethodKind2.Constructor)
        {
            // A constructor must carry the empty name; a written name is reported and cleared.
            if (names[0] == null)
            {
                names[0] = "";
                names[1] = "";
            }
            else if (names[0] != "")
            {
                context.Host.ReportError(context.Unit, OpCode.ConstructorNameNotAllowed, "");
                names[0] = "";
                context.Host.HasFatalError = true;
            }
        }
        if (ownerType == null)
        {
            return false;
        }
        ClassSymbol ownerClass = (ClassSymbol)ownerType;
        // Sets up the generic scope. The parent method's type parameters are inserted at the front
        // of the list, so Inner<U> nested in Outer<T> sees T, U, with T at index 0. The derived
        // context resolves these names while the signature is read.
        if (typeParameters != null || parentMethod != null && parentMethod.GenericParameterCount > 0)
        {
            if (typeParameters == null)
            {
                typeParameters = new ClassContainer();
            }
            if (parentMethod != null)
            {
                for (int i = 0; i < parentMethod.GenericParameterCount; i++)
                {
                    typeParameters.Names.Insert(i, parentMethod.GetGenericParameter(i).Name);
                    typeParameters.UpperNames.Insert(i, parentMethod.GetGenericParameter(i).UpperName);
                }
            }
            context = context.Derive(ownerType, (DisplayContext)typeParameters);
            // The container's Owner is set after Derive, and ParseParameterList reads the
            // signature in this derived context.
            typeParameters.Owner = ownerClass;
        }
        else
        {
            context = context.Derive(ownerType, null);
        }
        // Operators are passed kind 2, so their result type is optional here.
        if (!ParseParameterList(context, ref hasErrors, parameters, signatureKind == 3 ? 2 : signatureKind))
        {
            return false;
        }
        MethodDefinition method = null;
        // Every method of a static class is treated as static.
        if (ownerClass.IsStatic)
        {
            isStatic = true;
        }
        // Searches the owner's methods for the declaration this header implements. Only candidates
        // with the same parent method are considered, so a nested method never matches a top-level
        // one.
        for (int i = 0; i < ownerClass.MethodCount; i++)
        {
            MethodDefinition candidate = ownerClass.GetMethod(i);
            if ((object)candidate.ParentMethod == parentMethod)
            {
                // A constructor candidate matches an empty name, and other candidates match by
                // upper-case name. Same-named overloads all pass this test and are told apart by
                // the full test below.
                if (candidate.MethodKind == MethodKind2.Constructor && names[0] == "" || candidate.UpperName == names[1])
                {
                    // Brings the candidate's declared types into resolved form, so Matches
                    // compares like with like.
                    ResolveDeclaredSignature(context, candidate);
                    // T of the implementation's own list, read before its method was known, is
                    // the candidate's parameter of the same index, as the declaration's is.
                    if (typeParameters != null && ParametersMatch(candidate, typeParameters))
                    {
                        parameters.ReturnType = SubstituteTypeParameters(candidate, parameters.ReturnType);
                        for (int j = 0; j < parameters.Count; j++)
                            parameters[j].ParameterType = SubstituteTypeParameters(candidate, parameters[j].ParameterType);
                    }
                    // Staticness, kind, parameter list and generic parameter names must all agree,
                    // and the first candidate that passes is used.
                    if (candidate.IsStatic == isStatic && candidate.MethodKind == methodKind && candidate.Parameters.Matches(parameters, true) && ParametersMatch(candidate, typeParameters))
                    {
                        // With warnings on, the case of the written name is compared with the
                        // declaration's.
                        if (context.Host.ShowWarnings)
                        {
                            context.Host.CheckFileNameCase(span, names[0], (INamedItem)candidate);
                        }
                        method = candidate;
                        break;
                    }
                }
            }
        }
        // isNew marks a header with no earlier declaration; for global methods it lets modifiers
        // be read after the header.
        bool isNew = method == null;
        ScopeContext methodContext;
        if (method == null)
        {
            // A nested method is created private in the parent's class, with the parent's
            // staticness. It gets a copy of each parent generic parameter, including name,
            // default-constructor and reference flags and constraints, so its own list starts with
            // them, as the insertion above expects.
            if (parentMethod != null)
            {
                method = parentMethod.DeclaringClass.CreateMethod();
                method.Unit = context.Unit;
                method.Span.CopyFrom(span);
                method.IsStatic = parentMethod.IsStatic;
                method.Visibility = Visibility.Private;
                method.MethodKind = MethodKind2.Normal;
                method.Flags = MethodFlags.None;
                method.SetName(names[0], names[1]);
                method.ParentMethod = parentMethod;
                for (int i = 0; i < parentMethod.GenericParameterCount; i++)
                {
                    GenericParam sourceParam = parentMethod.GetTypeParameter(i);
                    GenericParam targetParam = method.AddGenericParameter();
                    targetParam.SetName(sourceParam.Name, sourceParam.UpperName);
                    targetParam.SetHasDefaultConstructor(sourceParam.EmptyPublicCtors);
                    targetParam.SetIsReference(sourceParam.IsReference);
                    for (int j = 0; j < sourceParam.ConstraintCount; j++)
                    {
                        targetParam.AddConstraint(sourceParam.GetConstraint(j));
                    }
                    targetParam.Complete();
                }
                parentMethod.HasNestedMethods = true;
                method.Parameters.CopyFrom(parameters);
                // A body given as the empty soft token plus a semicolon ends parsing here with an
                // empty block, skipping local sections and the resolution steps.
                if (context.Unit.Tokenizer.SoftToken == TokenKind.Empty)
                {
                    method.Body = new BlockNode2((CodeModel.ElementBase2)null);
                    context.Unit.Tokenizer.Next();
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                    }
                    context.Unit.Tokenizer.Next();
                    return true;
                }
            }
            else if (isGlobal)
            {
                // A global method may not reuse a name already declared in its class. The error is
                // fatal, but the method is still created.
                if (ownerClass.FindMember(names[1], null, LookupFlags.DeclaredOnly, false) != null)
                {
                    context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, names[0]);
                    context.Host.HasFatalError = true;
                }
                method = ownerClass.CreateMethod();
                method.Span.CopyFrom(span);
                // A method in the unit's default class is static only if it was declared so; in
                // any other global owner, such as the created global class, it is always static.
                method.IsStatic = isStatic | ownerClass != context.Unit.DefaultClass;
                method.Visibility = Visibility.Public;
                method.MethodKind = MethodKind2.Normal;
                method.Flags = MethodFlags.None;
                method.Unit = context.Unit;
                method.SetName(names[0], names[1]);
                method.Parameters.CopyFrom(parameters);
                if (context.Unit.Tokenizer.SoftToken == TokenKind.Empty)
                {
                    method.Body = new BlockNode2((CodeModel.ElementBase2)null);
                    context.Unit.Tokenizer.Next();
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                    }
                    context.Unit.Tokenizer.Next();
                    return true;
                }
            }
            else
            {
                // A class-qualified header that matched no declaration is reported unless the
                // header already had errors. A public static method is still created so the body
                // can be parsed.
                if (ownerClass.FindMember(names[1], null, LookupFlags.DeclaredOnly, false) != null)
                {
                    context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, names[0]);
                    context.Host.HasFatalError = true;
                }
                method = ownerClass.CreateMethod();
                method.IsStatic = true;
                method.Visibility = Visibility.Public;
                method.MethodKind = MethodKind2.Normal;
                method.Flags = MethodFlags.None;
                method.Unit = context.Unit;
                method.SetName(names[0], names[1]);
                method.Parameters.CopyFrom(parameters);
                if (!hasErrors)
                {
                    switch (methodKind)
                    {
                        case MethodKind2.Constructor:
                            context.Host.ReportError(context.Unit, OpCode.NoMatchingConstructorDeclaration, ownerClass.Name);
                            break;
                        case MethodKind2.Finalizer:
                            context.Host.ReportError(context.Unit, OpCode.NoMatchingFinalizerDeclaration, ownerClass.Name);
                            break;
                        default:
                            context.Host.ReportError(context.Unit, OpCode.NoMatchingMethodDeclaration, ownerClass.Name + "." + names[0]);
                            break;
                    }
                    context.Host.HasFatalError = true;
                }
            }
            // The method's own type parameters are appended after the copied parent ones.
            // Placeholders in the signature are then replaced by the parameter at the same index.
            if (typeParameters != null)
            {
                for (int i = parentMethod == null ? 0 : parentMethod.GenericParameterCount; i < typeParameters.UpperNames.Count; i++)
                {
                    GenericParam typeParam = method.AddGenericParameter();
                    typeParam.SetName(typeParameters.Names[i], typeParameters.UpperNames[i]);
                    typeParam.Complete();
                }
                method.Parameters.ReturnType = SubstituteTypeParameters(method, method.Parameters.ReturnType);
                for (int i = 0; i < method.Parameters.Count; i++)
                {
                    method.Parameters[i].ParameterType = SubstituteTypeParameters(method, method.Parameters[i].ParameterType);
                }
            }
            // methodContext resolves names inside the method's scope, and the new method's
            // parameter and return attributes are validated in it.
            methodContext = context.Derive(method.DeclaringClass, (DisplayContext)method);
            methodContext.Kind = ContextKind.MethodBody;
            for (int i = 0; i < method.Parameters.Count; i++)
            {
                if (!context.Host.ValidateAttributes(method.Parameters[i].Scopes, methodContext, AttributeTargets.Parameter, method.Parameters[i], false))
                {
                    context.Host.HasFatalError = true;
                }
            }
            if (!context.Host.ValidateAttributes(method.Parameters.Source, methodContext, AttributeTargets.ReturnValue, method.Parameters, false))
            {
                context.Host.HasFatalError = true;
            }
        }
        else
        {
            // For an existing declaration, the implementation's parameters are checked one by one
            // against the declared ones; Matches already held, so the counts agree.
            methodContext = context.Derive(method.DeclaringClass, (DisplayContext)method);
            methodContext.Kind = ContextKind.MethodBody;
            for (int i = 0; i < parameters.Count; i++)
            {
                // A params difference is reported with the 1-based index and both sides, for
                // example "2|params|" when only the implementation has params.
                if (parameters[i].IsLocked != method.Parameters[i].IsLocked)
                {
                    context.Host.ReportError(parameters[i].Span, OpCode.ParameterModifierMismatch, (i + 1).ToString() + "|" + (parameters[i].IsLocked ? "params" : "") + "|" + (method.Parameters[i].IsLocked ? "params" : ""));
                    context.Host.HasFatalError = true;
                }
                else if (parameters[i].IsConst != method.Parameters[i].IsConst || parameters[i].Modifier != method.Parameters[i].Modifier)
                {
                    // const or var/out differences are reported the same way; const takes
                    // precedence over the modifier text on either side.
                    context.Host.ReportError(parameters[i].Span, OpCode.ParameterModifierMismatch, (i + 1).ToString() + "|" + (parameters[i].IsConst ? "const" : CompilerProject.GetParameterModifierText(parameters[i].Modifier)) + "|" + (method.Parameters[i].IsConst ? "const" : CompilerProject.GetParameterModifierText(method.Parameters[i].Modifier)));
                    context.Host.HasFatalError = true;
                }
                // The implementation's default value is still an expression tree in Tag and is
                // evaluated here in method scope. A failed evaluation leaves Value null and sets
                // the fatal flag.
                if (parameters[i].Tag is ExpressionNode)
                {
                    parameters[i].Initializer = GenericBinder.EvaluateDefault(context.Host, methodContext, (ExpressionNode)parameters[i].Tag);
                    if (parameters[i].Value == null)
                    {
                        context.Host.HasFatalError = true;
                    }
                }
                // A parameter name that differs from the declaration is reported, and the declared
                // parameter takes the implementation's name so the body binds to the name written
                // here.
                if (parameters[i].ResolvedFileName != method.Parameters[i].ResolvedFileName)
                {
                    context.Host.ReportError(parameters[i].Span, OpCode.ParameterNameMismatch, (i + 1).ToString() + "|" + method.Parameters[i].SourceName);
                    context.Host.HasFatalError = true;
                    method.Parameters[i].Initialize(parameters[i].SourceName, parameters[i].ResolvedFileName);
                }
                // Defaults are compared whenever the implementation has one; ValueEquals throwing
                // is treated as a mismatch.
                if (parameters[i].Value != null)
                {
                    // The declared one is still a parse tree (ResolveAttributeArguments evaluates it
                    // after the body): it is evaluated now, once, to be compared.
                    if (method.Parameters[i].Value == null && method.Parameters[i].Tag is ExpressionNode)
                    {
                        method.Parameters[i].Initializer = GenericBinder.EvaluateDefault(context.Host, methodContext, (ExpressionNode)method.Parameters[i].Tag);
                        method.Parameters[i].Tag = null;
                    }
                    if (method.Parameters[i].Value != null)
                    {
                        try
                        {
                            if (!method.Parameters[i].Value.ValueEquals(parameters[i].Value))
                            {
                                context.Host.HasFatalError = true;
                                // The message points at the Implementation's parameter when the
                                // method has one, otherwise at the declared parameter.
                                if (method.Implementation != null)
                                {
                                    context.Host.ReportError(method.Implementation.Parameters[i].Span, OpCode.DefaultValuesAreNotEqual, "");
                                }
                                else
                                {
                                    context.Host.ReportError(method.Parameters[i].Span, OpCode.DefaultValuesAreNotEqual, "");
                                }
                            }
                        }
                        catch
                        {
                            context.Host.HasFatalError = true;
                            if (method.Implementation != null)
                            {
                                context.Host.ReportError(method.Implementation.Parameters[i].Span, OpCode.DefaultValuesAreNotEqual, "");
                            }
                            else
                            {
                                context.Host.ReportError(method.Parameters[i].Span, OpCode.DefaultValuesAreNotEqual, "");
                            }
                        }
                    }
                    else if (method.Implementation == null || method.Implementation.Parameters[i].Value == null)
                    {
                        // If the implementation has a default that the declaration lacks, it is
                        // reported and the declared parameter takes the implementation's
                        // initializer.
                        context.Host.ReportError(method.Implementation != null ? method.Implementation.Parameters[i].Span : method.Parameters[i].Span, OpCode.DefaultValueNotInDeclaration, "");
                        context.Host.HasFatalError = true;
                        method.Parameters[i].Initializer = parameters[i].Initializer;
                    }
                }
                // Attributes written on the implementation's parameter are merged onto the
                // declared parameter, and the combined list is validated.
                if (parameters[i].Scopes != null)
                {
                    if (method.Parameters[i].Scopes == null)
                    {
                        method.Parameters[i].Scopes = parameters[i].Scopes;
                    }
                    else
                    {
                        for (int j = 0; j < parameters[i].Scopes.Count; j++)
                        {
                            method.Parameters[i].Scopes.Add(parameters[i].Scopes[j]);
                        }
                    }
                    if (!context.Host.ValidateAttributes(method.Parameters[i].Scopes, methodContext, AttributeTargets.Parameter, method.Parameters[i], false))
                    {
                        context.Host.HasFatalError = true;
                    }
                }
            }
            // A declaration from another unit cannot be implemented here.
            if (method.Unit != context.Unit)
            {
                context.Host.ReportError(context.Unit, OpCode.MethodMustBeImplementedInTheSameFile, "");
                context.Host.HasFatalError = true;
            }
        }
        MethodDefinition declaration;
        // For a normal method with an Implementation, parsing continues on the Implementation. The
        // declaration is kept so it can share locals while the body is parsed, except when the
        // Implementation's class is an @ITERATOR_ class that is no metaclass.
        if (method.Implementation != null && method.MethodKind == MethodKind2.Normal)
        {
            declaration = method;
            method = method.Implementation;
            if (method.DeclaringClass.IsMetaClassFor == null && method.DeclaringClass.UpperName.StartsWith("@ITERATOR_"))
            {
                declaration = null;
            }
        }
        else
        {
            declaration = null;
        }
        // "external;" after the header marks the method as having no body here. A method that
        // already has flags, external info or a body is reported as a duplicate.
        if (context.Unit.Tokenizer.ContextToken == TokenKind.External)
        {
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                context.Host.HasFatalError = true;
            }
            context.Unit.Tokenizer.Next();
            if (method.Flags != MethodFlags.None || method.ExternalInfo != null || method.Body != null)
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, "");
                context.Host.HasFatalError = true;
            }
            method.IsExternal = true;
        }
        // Pending attributes and the doc comment go to the method, or, for an iterator, to the
        // method that owns methodContext. A second doc comment is reported and replaces the first.
        if (attributes != null)
        {
            if (attributes.Count > 0 || attributes.DocComment != null)
            {
                MethodDefinition attributeTarget = method;
                if (methodContext.Owner != method && methodContext.Owner != null && method.IteratorClass != null)
                {
                    attributeTarget = (MethodDefinition)methodContext.Owner;
                }
                if (attributeTarget.CustomAttributes == null)
                {
                    attributeTarget.CustomAttributes = new AttributeList();
                }
                for (int i = 0; i < attributes.Count; i++)
                {
                    attributeTarget.CustomAttributes.Add(attributes[i]);
                }
                if (attributes.DocComment != null)
                {
                    if (attributeTarget.CustomAttributes.DocComment != null)
                    {
                        context.Host.ReportError(context.Unit, OpCode.DuplicateXMLComment, "");
                        context.Host.HasFatalError = true;
                    }
                    attributeTarget.CustomAttributes.DocComment = attributes.DocComment;
                    attributeTarget.CustomAttributes.DocCommentLocation = attributes.DocCommentLocation;
                }
                if (!context.Host.ValidateAttributes(attributeTarget.CustomAttributes, methodContext, AttributeTargets.Method, attributeTarget, false))
                {
                    context.Host.HasFatalError = true;
                }
            }
        }
        // Makes sure the body context is owned by the method that receives the body, which may be
        // the Implementation switched to above.
        if (methodContext.Owner != method)
        {
            methodContext = methodContext.Derive(method.DeclaringClass, (DisplayContext)method);
        }
        // External methods stop after operator and attribute resolution; no locals or body are
        // read.
        if (method.IsExternal)
        {
            if (!MemberBuilder.ResolveOperatorBody(context.Host, context, method.DeclaringClass, method))
            {
                return false;
            }
            return MemberBuilder.ResolveAttributeArguments(context.Host, methodContext, method.DeclaringClass, method) || true;
        }
        // An abstract method may not be given an implementation; the error is reported and parsing
        // continues.
        if (method.Flags == MethodFlags.Abstract)
        {
            context.Host.ReportError(context.Unit, OpCode.AbstractMethodImplemented, names[0]);
            context.Host.HasFatalError = true;
        }
        // A body already present means a second implementation. Constructor and finalizer messages
        // use resource names instead of the internal empty or Finalize name.
        if (method.Body != null)
        {
            if (names[0] == "")
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, Resources.COConstructor);
            }
            else if (names[0] == "Finalize")
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, Resources.COFinalizer);
            }
            else
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, names[0]);
            }
            context.Host.HasFatalError = true;
        }
        // Modifiers after the header are read for global methods in the default class, and for any
        // new global method.
        if (isGlobal)
        {
            if (method.DeclaringClass == context.Unit.DefaultClass || isNew)
            {
                if (!MemberParser.ParseMemberModifiers(context, isStatic, method.DeclaringClass, method, isNew))
                {
                    context.Host.HasFatalError = true;
                }
            }
        }
        // Warns when a parameter has the same name as a member of the class visible from the
        // method. A constructor parameter named like a field or property, and an instance member
        // seen from a static method, draw no warning.
        for (int i = 0; i < method.Parameters.Count; i++)
        {
            if (method.DeclaringClass != null)
            {
                object member = method.DeclaringClass.FindMember(method.Parameters[i].ResolvedFileName, null, LookupFlags.None, method.IsStatic);
                if (member != null)
                {
                    string memberName;
                    if (member is IMemberRef)
                    {
                        IMemberRef memberRef = (IMemberRef)member;
                        memberName = memberRef.SourceName;
                        if (method.MethodKind == MethodKind2.Constructor && (memberRef.MemberKind == MemberKind.Field || memberRef.MemberKind == MemberKind.Property))
                        {
                            continue;
                        }
                        if (!memberRef.IsStatic && method.IsStatic)
                        {
                            continue;
                        }
                    }
                    else if (member is AttributeSpec)
                    {
                        memberName = ((AttributeSpec)member).SourceName;
                    }
                    else if (member is SymbolDefinition)
                    {
                        memberName = ((SymbolDefinition)member).SourceName;
                    }
                    else
                    {
                        memberName = method.Parameters[i].SourceName;
                    }
                    context.Host.ReportIssue(method.Span, ElementType.ParameterHidesMember, method.Parameters[i].SourceName + "|" + Formatter.GetDisplayTypeName(method.DeclaringClass) + "." + memberName);
                }
            }
        }
        // Reads local sections in any order until begin, which parses the body and ends the loop.
        // IsTracking is off while these sections are read and is restored afterwards.
        bool parsing = true;
        context.Unit.Tokenizer.IsTracking = false;
        while (parsing)
        {
            switch (context.Unit.Tokenizer.KeywordToken)
            {
                case TokenKind.Begin:
                    // The declaration holds the implementation's locals only while the body is
                    // parsed and is cleared afterwards.
                    if (declaration != null)
                    {
                        declaration.Locals.AddRange(method.Locals);
                    }
                    method.Body = InitializerBuilder.ParseBody(null, methodContext);
                    // Initializers of hoisted iterator locals were collected in Initialization.
                    // That block is placed first in the body unless the body already contains it.
                    if (method.Initialization != null && method.Body is BlockNode2 && ((BlockNode2)method.Body).IndexOfChild(method.Initialization) == -1)
                    {
                        ((BlockNode2)method.Body).InsertChild(method.Initialization, 0);
                    }
                    // A constructor that calls no inherited constructor calls the parent's (with its arguments, else none) first.
                    if (method.Kind == MethodKind2.Constructor && !method.IsStatic && method.Body is ScopeBlock2 && !ExpressionVerifier.CheckObjectCreation(context.Host, (BlockNode2)method.Body, (ClassSymbol)method.DeclaringType, method))
                        context.Host.HasFatalError = true;
                    if (declaration != null)
                    {
                        declaration.Locals.Clear();
                    }
                    if (method.Body == null)
                    {
                        context.Host.HasFatalError = true;
                    }
                    // Each local that is neither used nor marked as ignored draws an
                    // unused-variable warning.
                    for (int i = 0; i < method.Locals.Count; i++)
                    {
                        AttributeSpec local = method.Locals[i];
                        if (!local.IsUsed && !local.IsIgnored)
                        {
                            context.Host.ReportIssue(local.Span, ElementType.EwLocalVariableNotUsed, local.SourceName);
                        }
                    }
                    parsing = false;
                    break;
                // A const section is handed to MemberParser. On failure, parsing goes on if the
                // tokenizer can skip to a member boundary.
                case TokenKind.Const:
                    if (MemberParser.ParseMethod(methodContext, false, MemberVisibility.Private, method.DeclaringClass, method) || ParseHelpers.SkipToMemberBoundary(context))
                    {
                        break;
                    }
                    return false;
                // Nested routines recurse with this method as their parent. A failure is fatal,
                // but the section loop continues.
                case TokenKind.Function:
                case TokenKind.Procedure:
                case TokenKind.Method:
                    if (!ParseMethodDeclaration(methodContext, false, method))
                    {
                        context.Host.HasFatalError = true;
                    }
                    break;
                case TokenKind.Var:
                    if (ParseFieldDeclaration(method, methodContext) || ParseHelpers.SkipToMemberBoundary(context))
                    {
                        break;
                    }
                    return false;
                // require replaces any earlier preconditions with a new list, and begin must
                // follow directly. Otherwise an error is reported and the tokens up to begin are
                // skipped.
                case TokenKind.Require:
                    context.Unit.Tokenizer.Next();
                    if (method.Contracts == null)
                    {
                        method.Contracts = new MethodContracts();
                    }
                    method.Contracts.Preconditions = new ContractList();
                    if (!ParseContractList(methodContext, method.Contracts.Preconditions, false))
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                    }
                    if (context.Unit.Tokenizer.Token == TokenKind.Begin)
                    {
                        break;
                    }
                    context.Host.ReportError(context.Unit, OpCode.UnexpectedToken, "");
                    if (ParseHelpers.SkipUntilToken(context, TokenKind.Begin))
                    {
                        break;
                    }
                    return false;
                // Any other token is reported and skipped up to begin; if no begin is found, the
                // method gives up.
                default:
                    context.Host.ReportError(context.Unit, OpCode.UnexpectedToken, "");
                    context.Unit.Tokenizer.Next();
                    if (!ParseHelpers.SkipUntilToken(context, TokenKind.Begin))
                    {
                        return false;
                    }
                    break;
            }
        }
        context.Unit.Tokenizer.IsTracking = true;
        // After the body come three steps: operator resolution, then the async rewrite, then
        // resolution of attribute arguments.
        if (!MemberBuilder.ResolveOperatorBody(context.Host, context, method.DeclaringClass, method))
        {
            return false;
        }
        // An async method's bound body and locals move to a method its stub queues on the thread pool.
        if (method.IsAsync && !MemberBuilder.BuildAsyncStateMachine(context.Host, method.DeclaringClass, method))
        {
            context.Host.HasFatalError = true;
        }
        return MemberBuilder.ResolveAttributeArguments(context.Host, methodContext, method.DeclaringClass, method) || true;
    }

    /// <summary>
    /// This method parses a local variable section of a method.
    /// </summary>
    /// <param name="method">The method the variables belong to.</param>
    /// <param name="context">A parser context.</param>
    /// <returns>True if parsing of the construct was successful.</returns>
    internal static bool ParseFieldDeclaration(MethodDefinition method, ScopeContext context)
    {
        // Skips the var keyword. Each pass of the loop reads one group such as a, b: Integer;, and
        // the loop repeats while the next token is an identifier, so var x: Integer; y := 1; holds
        // two groups.
        context.Unit.Tokenizer.Next();
        List<SourceLocation> locations = new List<SourceLocation>();
        do
        {
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
            {
                ParseHelpers.SkipOptionalBoundary(context);
                return false;
            }
            bool multiple = false;
            // Names are gathered as "|"-terminated strings, so a, b gives "a|b|", with one span
            // per name in locations at the same index.
            string names = context.Unit.Tokenizer.TokenText + "|";
            string upperNames = context.Unit.Tokenizer.TokenUpper + "|";
            locations.Clear();
            SourcePosition span = new SourcePosition();
            context.Unit.Tokenizer.MarkStart(span);
            locations.Add(span);
            context.Unit.Tokenizer.Next();
            while (context.Unit.Tokenizer.Token == TokenKind.Comma)
            {
                multiple = true;
                context.Unit.Tokenizer.Next();
                // A missing name after a comma is fatal, but the group is still processed with the
                // names read so far.
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    context.Host.HasFatalError = true;
                }
                else
                {
                    span = new SourcePosition();
                    context.Unit.Tokenizer.MarkStart(span);
                    locations.Add(span);
                    names = names + context.Unit.Tokenizer.TokenText + "|";
                    upperNames = upperNames + context.Unit.Tokenizer.TokenUpper + "|";
                    context.Unit.Tokenizer.Next();
                }
            }
            TypeReference type;
            // The type is optional. A type that fails to parse drops the group, and continue goes
            // to the while test, so the next group starts if an identifier follows.
            if (context.Unit.Tokenizer.Token == TokenKind.Colon)
            {
                context.Unit.Tokenizer.Next();
                type = TypeParser.ParseTypeReference(context, null, "", "");
                if (type == null)
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    context.Host.HasFatalError = true;
                    continue;
                }
            }
            else
            {
                type = null;
            }
            ExpressionNode initializer = null;
            // := always assigns, while = does so only where the tokenizer allows it; otherwise =
            // is an AssignmentExpected error that ends the section.
            if (context.Unit.Tokenizer.Token == TokenKind.Assign || (context.Unit.Tokenizer.Token == TokenKind.Equal && context.Unit.Tokenizer.AllowsEqualAssign()))
            {
                // An initializer is allowed only for a single name; with several names the error
                // is reported and the initializer is still parsed.
                if (multiple)
                {
                    context.Host.ReportError(context.Unit, OpCode.InitializerWithMultipleNames, "");
                    context.Host.HasFatalError = true;
                }
                context.Unit.Tokenizer.Next();
                initializer = ExpressionParser.ParseFullExpression(context);
                // After a failed initializer, the object type is used when no type was written.
                if (initializer == null)
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                    context.Host.HasFatalError = true;
                    if (type == null)
                    {
                        type = context.Host.FObjectTypeDef;
                    }
                }
            }
            else if (context.Unit.Tokenizer.Token == TokenKind.Equal)
            {
                context.Host.ReportError(context.Unit, OpCode.AssignmentExpected, "");
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            // A missing semicolon drops the group after skipping ahead.
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                ParseHelpers.SkipOptionalBoundary(context);
                context.Host.HasFatalError = true;
            }
            else
            {
                // Without a written type, the type comes from a non-nil initializer, since nil
                // gives no type to infer. A type that cannot be inferred is reported and becomes
                // the object type.
                if (type == null && initializer != null && initializer.ValueKind != ValueKind.Nil)
                {
                    type = context.Host.GetArgumentType(context.Owner, initializer);
                    if (type == null)
                    {
                        context.Host.ReportError(context.Unit, OpCode.CannotInferType, "");
                        context.Host.HasFatalError = true;
                        type = context.Host.FObjectTypeDef;
                    }
                }
                context.Unit.Tokenizer.Next();
                bool isPinned;
                // pinned is a separate clause after the semicolon, as in var p: ^Integer; pinned;,
                // and needs its own semicolon.
                if (context.Unit.Tokenizer.ContextToken == TokenKind.Pinned)
                {
                    context.Unit.Tokenizer.Next();
                    // pinned is only valid on unmanaged pointers. A local with no type from a
                    // declaration or initializer is reported the same way.
                    if (type == null || !type.IsUnmanagedPtr)
                    {
                        context.Host.ReportError(context.Unit, OpCode.PinnedRequiresPointer, "");
                        context.Host.HasFatalError = true;
                    }
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                    {
                        ParseHelpers.SkipOptionalBoundary(context);
                        context.Host.HasFatalError = true;
                        continue;
                    }
                    context.Unit.Tokenizer.Next();
                    isPinned = true;
                }
                else
                {
                    isPinned = false;
                }
                // Splits the name strings back apart: "a|b|" gives a, then b, then leaves "" and
                // ends the loop, while index walks locations in step.
                int index = 0;
                while (names.IndexOf('|') > -1)
                {
                    string name = names.Substring(0, names.IndexOf('|'));
                    string upperName = upperNames.Substring(0, upperNames.IndexOf('|'));
                    names = names.Substring(names.IndexOf('|') + 1);
                    upperNames = upperNames.Substring(upperNames.IndexOf('|') + 1);
                    ParseHelpers.CheckDuplicateMember(name, upperName, context, locations[index], false);
                    AttributeSpec local = new AttributeSpec();
                    local.SetName(name, upperName);
                    local.VariableType = type;
                    local.IsPinned = isPinned;
                    local.Span.CopyFrom(locations[index]);
                    index++;
                    // When AddHoistedField returns true, the local becomes a field of the method's
                    // iterator class and is referenced through that class's newest field.
                    // Otherwise it stays a method local.
                    if (IteratorRewriter.AddHoistedField(context.Host, method, local))
                    {
                        ParamRefNode fieldRef = new ParamRefNode((FieldDefinition)method.IteratorClass.GetField(method.IteratorClass.FieldCount - 1), new NullExpression());
                        // The initializer is coerced to the field's type through the field
                        // reference, and a type that is still unknown is taken from the
                        // initializer.
                        if (initializer != null && !CompilerProject.CoerceExpression(context, (ExpressionNode)fieldRef, ref initializer))
                        {
                            context.Host.HasFatalError = true;
                        }
                        if (type == null)
                        {
                            type = context.Host.GetArgumentType(method, initializer);
                            local.VariableType = type;
                        }
                        // When IsUntypedValueNode holds for the field type and no initializer was
                        // given, a new-array call of the field's element type becomes the
                        // initializer.
                        if (MemberBuilder.IsUntypedValueNode(fieldRef.Field.FieldType) && initializer == null)
                        {
                            CallNode call = new CallNode();
                            call.Kind = CallKind.NewArray;
                            call.ArrayItemType = (fieldRef.Field.FieldType as ArrayType).ItemType;
                            call.ResultType = fieldRef.Field.FieldType;
                            initializer = call;
                        }
                        // Hoisted locals are initialised by assignments to their fields. These are
                        // collected in the Initialization block, which ParseMethodDeclaration
                        // places first in the body.
                        if (initializer != null)
                        {
                            AssignNode assignment = new AssignNode(method.Body);
                            assignment.Position = context.Unit.Tokenizer.GetCursor();
                            assignment.Span.CopyFrom(local.Span);
                            assignment.Target = fieldRef;
                            fieldRef.Span.CopyFrom(local.Span);
                            assignment.Value = initializer;
                            if (method.Initialization == null)
                            {
                                method.Initialization = new BlockNode2(method.Body);
                            }
                            ((BlockNode2)method.Initialization).Add(assignment);
                        }
                    }
                    else
                    {
                        // A plain local is added to Locals and referenced by a ConstantHandle
                        // holding its index, which is Count - 1 right after the add. Its
                        // initializer is coerced through that handle and kept on the local.
                        method.Locals.Add(local);
                        ConstantHandle handle = new ConstantHandle(method.Locals.Count - 1);
                        if (initializer != null && !CompilerProject.CoerceExpression(context, (ExpressionNode)handle, ref initializer))
                        {
                            context.Host.HasFatalError = true;
                        }
                        local.Initializer = initializer;
                        if (type == null)
                        {
                            type = context.Host.GetArgumentType(method, initializer);
                            local.VariableType = type;
                        }
                    }
                }
            }
        } while (context.Unit.Tokenizer.Token == TokenKind.Identifier);
        return true;
    }

    /// <summary>
    /// This method parses an inline variable declaration inside a block and adds the
    /// declared symbols and their initializing assignments to the block.
    /// </summary>
    /// <param name="owner">The context where the construct appears inside.</param>
    /// <param name="context">A parser context.</param>
    /// <param name="block">The block that receives the declaration.</param>
    internal static void ParsePropertyDeclaration(DisplayContext owner, ScopeContext context, BlockNode2 block)
    {
        // Reads one declaration group in the same form as a var section. The names become symbols
        // of the block, and the initializer becomes an assignment statement in the block.
        bool multiple = false;
        SourcePosition span = new SourcePosition();
        // The first location is marked at the token the method is entered on, before the first
        // name. With an initializer it is extended to the end of the initializer.
        context.Unit.Tokenizer.MarkStart(span);
        List<SourceLocation> locations = new List<SourceLocation>();
        locations.Add(span);
        context.Unit.Tokenizer.Next();
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
        {
            ParseHelpers.SkipOptionalBoundary(context);
            return;
        }
        string names = context.Unit.Tokenizer.TokenText + "|";
        string upperNames = context.Unit.Tokenizer.TokenUpper + "|";
        context.Unit.Tokenizer.Next();
        while (context.Unit.Tokenizer.Token == TokenKind.Comma)
        {
            multiple = true;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
            {
                ParseHelpers.SkipOptionalBoundary(context);
                context.Host.HasFatalError = true;
                return;
            }
            span = new SourcePosition();
            context.Unit.Tokenizer.MarkStart(span);
            locations.Add(span);
            names = names + context.Unit.Tokenizer.TokenText + "|";
            upperNames = upperNames + context.Unit.Tokenizer.TokenUpper + "|";
            context.Unit.Tokenizer.Next();
        }
        TypeReference type = null;
        if (context.Unit.Tokenizer.Token == TokenKind.Colon)
        {
            context.Unit.Tokenizer.Next();
            type = TypeParser.ParseTypeReference(context, null, "", "");
            if (type == null)
            {
                ParseHelpers.SkipOptionalBoundary(context);
                context.Host.HasFatalError = true;
                return;
            }
        }
        ExpressionNode initializer = null;
        // := always assigns, and = only where the tokenizer allows it; an initializer with several
        // names is reported but still parsed.
        if (context.Unit.Tokenizer.Token == TokenKind.Assign || (context.Unit.Tokenizer.Token == TokenKind.Equal && context.Unit.Tokenizer.AllowsEqualAssign()))
        {
            if (multiple)
            {
                context.Host.ReportError(context.Unit, OpCode.InitializerWithMultipleNames, "");
                context.Host.HasFatalError = true;
            }
            context.Unit.Tokenizer.Next();
            initializer = ExpressionParser.ParseFullExpression(context);
            // A failed initializer skips to a member boundary; with no written type, the object
            // type is used.
            if (initializer == null)
            {
                ParseHelpers.SkipToMemberBoundary(context);
                if (type == null)
                {
                    type = context.Host.FObjectTypeDef;
                }
            }
            context.Unit.Tokenizer.MarkEnd(span);
        }
        else if (context.Unit.Tokenizer.Token == TokenKind.Equal)
        {
            context.Host.ReportError(context.Unit, OpCode.AssignmentExpected, "");
            ParseHelpers.SkipToMemberBoundary(context);
            return;
        }
        // When implicit types are not allowed, a type must be found now. No type and no
        // initializer is a ColonExpected error that falls back to the object type. An
        // initializer's type is inferred, and a non-nil initializer of unknown type gets an error
        // type.
        if (type == null && !context.Unit.AllowImplicitTypes)
        {
            if (initializer == null)
            {
                context.Host.ReportError(context.Unit, OpCode.ColonExpected, "");
                ParseHelpers.SkipToMemberBoundary(context);
                type = context.Host.FObjectTypeDef;
            }
            else
            {
                type = context.Host.GetArgumentType(owner, initializer);
                if (initializer.ValueKind != ValueKind.Nil && type == null)
                {
                    context.Host.AddDiagnostic(context.Unit, OpCode.GenTypeMismatchAssign, context.Host.DescribeExpressionType(owner, initializer) + "|" + Resources.COUnknownType);
                    context.Host.HasFatalError = true;
                    type = new ErrorDynamicType(context.Host);
                }
            }
        }
        bool isPinned = false;
        // The semicolon may be left out before until, finally, else, end or except, which close
        // the enclosing statement; in that case no pinned clause is read.
        if (context.Unit.Tokenizer.Token != TokenKind.Until && context.Unit.Tokenizer.Token != TokenKind.Finally && context.Unit.Tokenizer.Token != TokenKind.Else && context.Unit.Tokenizer.Token != TokenKind.End && context.Unit.Tokenizer.Token != TokenKind.Except)
        {
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                ParseHelpers.SkipOptionalBoundary(context);
                context.Host.HasFatalError = true;
                return;
            }
            context.Unit.Tokenizer.Next();
            if (context.Unit.Tokenizer.ContextToken == TokenKind.Pinned)
            {
                context.Unit.Tokenizer.Next();
                // As in var sections, a pinned declaration without a type or initializer is
                // reported as not being a pointer.
                if (type == null || !type.IsUnmanagedPtr)
                {
                    context.Host.ReportError(context.Unit, OpCode.PinnedRequiresPointer, "");
                    context.Host.HasFatalError = true;
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
                {
                    ParseHelpers.SkipOptionalBoundary(context);
                    context.Host.HasFatalError = true;
                    return;
                }
                context.Unit.Tokenizer.Next();
                isPinned = true;
            }
        }
        int index = 0;
        while (names.IndexOf('|') > -1)
        {
            string name = names.Substring(0, names.IndexOf('|'));
            string upperName = upperNames.Substring(0, upperNames.IndexOf('|'));
            names = names.Substring(names.IndexOf('|') + 1);
            upperNames = upperNames.Substring(upperNames.IndexOf('|') + 1);
            ParseHelpers.CheckDuplicateMember(name, upperName, context, locations[index], false);
            // Each name gets a symbol in the block and a declaration wrapper carrying its name,
            // pinned flag, type and initializer. It is also entered in context.Children under its
            // upper name for lookup.
            LocalDeclaration symbol = block.Symbols.Add();
            symbol.Name = name;
            symbol.DeclaredType = type;
            symbol.Span.CopyFrom(locations[index]);
            symbol.Declaration = new ExpressionWrapper();
            symbol.Declaration.Argument = new ArgumentItem();
            symbol.Declaration.Argument.Name = name;
            symbol.Declaration.Argument.UpperName = upperName;
            symbol.Declaration.Argument.IsPinned = isPinned;
            symbol.Declaration.Argument.DeclaredType = type;
            symbol.Declaration.Argument.Initializer = initializer;
            context.Children.Add(new NamedValue(upperName, symbol.Declaration));
            // An initializer becomes an assignment to the declaration, coerced to the declared
            // type and added to the block.
            if (initializer != null)
            {
                AssignNode assignment = new AssignNode(block);
                assignment.Span.CopyFrom(locations[index]);
                assignment.Position = context.Unit.Tokenizer.GetCursor();
                assignment.Target = symbol.Declaration;
                assignment.Target.Span.CopyFrom(locations[index]);
                if (!CompilerProject.CoerceExpression(context, assignment.Target, ref initializer))
                {
                    context.Host.HasFatalError = true;
                }
                if (context.Hint != null && assignment.Span.StartOffset > context.Hint.Span.EndOffset)
                {
                    assignment.Span.EndColumn = context.Hint.Span.StartColumn;
                    assignment.Span.EndLine = context.Hint.Span.StartLine;
                }
                // The Hint is consumed by this assignment and cleared.
                context.Hint = null;
                assignment.Value = initializer;
                // When no type was written, it is inferred from the initializer and stored on both
                // the declaration and the symbol.
                if (type == null)
                {
                    type = context.Host.GetArgumentType(owner, initializer);
                    symbol.Declaration.Argument.DeclaredType = type;
                    symbol.DeclaredType = type;
                }
                block.Add(assignment);
            }
            // With still no type while implicit types are disallowed, the error is reported and
            // the remaining names are dropped.
            if (type == null && !context.Unit.AllowImplicitTypes)
            {
                context.Host.AddDiagnostic(context.Unit, OpCode.GenTypeMismatchAssign, context.Host.DescribeExpressionType(owner, initializer) + "|" + Resources.COUnknownType);
                context.Host.HasFatalError = true;
                ParseHelpers.SkipOptionalBoundary(context);
                return;
            }
            index++;
        }
    }

    /// <summary>
    /// This method parses the complete parameter list (brackets included) of a method,
    /// followed by its optional result type and the closing semicolon.
    /// </summary>
    /// <param name="context">A parser context.</param>
    /// <param name="hasErrors">Set to true when an error was reported.</param>
    /// <param name="parameters">A parameters object to place the parameters in.</param>
    /// <param name="kind">The signature type. 0=no result, 1=result required, 2=result optional.
    /// Adding 3 marks a property signature; adding 6 a delegate type's, whose ";" (after an
    /// optional "of object") the type section reads.</param>
    /// <returns>True if parsing of the construct was successful.</returns>
    internal static bool ParseParameterList(ScopeContext context, ref bool hasErrors, ItemList parameters, int kind)
    {
        // Decodes kind: 6 or more marks a delegate, then 3 or more a property, and the remainder
        // is the result rule. So 8 is a delegate with an optional result, and 4 is a property with
        // a required result.
        bool isDelegate = kind >= 6;
        if (isDelegate)
        {
            kind -= 6;
        }
        bool isProperty = kind >= 3;
        if (isProperty)
        {
            kind -= 3;
        }
        // A property's index parameters are written in brackets (property Items[i: Integer]: T).
        TokenKind closing = isProperty && context.Unit.Tokenizer.Token == TokenKind.OpenBracket ? TokenKind.CloseBracket : TokenKind.CloseParen;
        // Without an opening bracket there is no parameter list, and only the result part is read.
        if (context.Unit.Tokenizer.Token == TokenKind.OpenParen || closing == TokenKind.CloseBracket)
        {
            context.Unit.Tokenizer.Next();
            // An empty list such as () is accepted.
            if (context.Unit.Tokenizer.Token != closing)
            {
                // Each pass reads one group: attributes, at most one modifier, the names, an
                // optional type and default, then ; or the closing bracket.
                while (true)
                {
                    if (!ParseHelpers.TryParseAttributesIfPresent(context, false))
                    {
                        if (ParseHelpers.SkipUntilToken(context, closing))
                        {
                            break;
                        }
                        return false;
                    }
                    ParameterModifier modifier = ParameterModifier.Positional;
                    bool isConst = false;
                    bool isParams = false;
                    // params, var, const and out exclude each other, so only the first one is
                    // read.
                    if (context.Unit.Tokenizer.ContextToken == TokenKind.Params)
                    {
                        isParams = true;
                        context.Unit.Tokenizer.Next();
                    }
                    else if (context.Unit.Tokenizer.Token == TokenKind.Var)
                    {
                        modifier = ParameterModifier.Var;
                        context.Unit.Tokenizer.Next();
                    }
                    else if (context.Unit.Tokenizer.Token == TokenKind.Const)
                    {
                        isConst = true;
                        context.Unit.Tokenizer.Next();
                    }
                    else if (context.Unit.Tokenizer.Token == TokenKind.Out)
                    {
                        modifier = ParameterModifier.Out;
                        context.Unit.Tokenizer.Next();
                    }
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                    {
                        hasErrors = true;
                        if (ParseHelpers.SkipUntilToken(context, closing))
                        {
                            break;
                        }
                        return false;
                    }
                    string names = context.Unit.Tokenizer.TokenText + "|";
                    string upperNames = context.Unit.Tokenizer.TokenUpper + "|";
                    context.Unit.Tokenizer.Next();
                    bool multiple = false;
                    while (context.Unit.Tokenizer.Token == TokenKind.Comma)
                    {
                        multiple = true;
                        context.Unit.Tokenizer.Next();
                        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                        {
                            hasErrors = true;
                            if (ParseHelpers.SkipUntilToken(context, closing))
                            {
                                break;
                            }
                            return false;
                        }
                        names = names + context.Unit.Tokenizer.TokenText + "|";
                        upperNames = upperNames + context.Unit.Tokenizer.TokenUpper + "|";
                        context.Unit.Tokenizer.Next();
                    }
                    TypeReference type;
                    // An untyped parameter gets a ModifiedType over System.Object with System.Void
                    // as its modifier, marked IsUntyped.
                    if (context.Unit.Tokenizer.Token != TokenKind.Colon)
                    {
                        type = new ModifiedType(context.Host, TypeResolver.LookupTypeInContext(context, "System.Object", "SYSTEM.OBJECT", null));
                        type.Unit = context.Unit;
                        ((ModifiedType)type).ModifierType = TypeResolver.LookupTypeInContext(context, "System.Void", "SYSTEM.VOID", null);
                        ((ModifiedType)type).IsUntyped = true;
                    }
                    else
                    {
                        context.Unit.Tokenizer.Next();
                        type = TypeParser.ParseTypeReference(context, null, "", "");
                        if (type == null)
                        {
                            hasErrors = true;
                            if (ParseHelpers.SkipUntilToken(context, closing))
                            {
                                break;
                            }
                            return false;
                        }
                    }
                    ExpressionNode defaultValue = null;
                    // A default value is allowed only on a single name, and it is kept as an
                    // unevaluated tree.
                    if (context.Unit.Tokenizer.Token == TokenKind.Assign || (context.Unit.Tokenizer.Token == TokenKind.Equal && context.Unit.Tokenizer.AllowsEqualAssign()))
                    {
                        if (multiple)
                        {
                            context.Host.ReportError(context.Unit, OpCode.InitializerWithMultipleNames, "");
                            hasErrors = true;
                            if (ParseHelpers.SkipUntilToken(context, closing))
                            {
                                break;
                            }
                            return false;
                        }
                        context.Unit.Tokenizer.Next();
                        defaultValue = ExpressionParser.ParseFullExpression(context);
                    }
                    else if (context.Unit.Tokenizer.Token == TokenKind.Equal)
                    {
                        context.Host.ReportError(context.Unit, OpCode.AssignmentExpected, "");
                        hasErrors = true;
                        return false;
                    }
                    // Each name becomes a parameter. Duplicates are found by comparing the name
                    // hash first and then the upper name; a duplicate is reported, but the
                    // parameter is still added.
                    while (names != "")
                    {
                        int hash = Formatter.GetStringHash(upperNames.Substring(0, upperNames.IndexOf("|")));
                        for (int i = 0; i < parameters.Count; i++)
                        {
                            if (parameters[i].NameHash == hash && parameters[i].ResolvedFileName == upperNames.Substring(0, upperNames.IndexOf("|")))
                            {
                                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, names.Substring(0, names.IndexOf("|")));
                                context.Host.HasFatalError = true;
                            }
                        }
                        SymbolDefinition parameter = parameters.AddItem();
                        parameter.Initialize(names.Substring(0, names.IndexOf("|")), upperNames.Substring(0, upperNames.IndexOf("|")));
                        names = names.Substring(names.IndexOf("|") + 1);
                        upperNames = upperNames.Substring(upperNames.IndexOf("|") + 1);
                        parameter.ParameterType = type;
                        parameter.Modifier = modifier;
                        parameter.IsConst = isConst;
                        parameter.IsLocked = isParams;
                        parameter.IsParams = isParams; // as overload resolution reads it
                        // Tag holds the default expression; ParseMethodDeclaration evaluates it
                        // when the header is compared with a declaration.
                        parameter.Tag = defaultValue;
                        // The parameter span starts at the current token, which comes after the
                        // group's type and default.
                        context.Unit.Tokenizer.MarkStart(parameter.Span);
                        // Pending attributes are taken for each name; attributes on a group of
                        // several names are rejected.
                        parameter.Scopes = ParseHelpers.TakePendingAttributes(context);
                        if (parameter.Scopes != null && multiple)
                        {
                            context.Host.ReportError(context.Unit, OpCode.AttributesWithMultipleNames, "");
                            hasErrors = true;
                            if (ParseHelpers.SkipUntilToken(context, closing))
                            {
                                break;
                            }
                            return false;
                        }
                    }
                    // The closing bracket ends the list; otherwise a semicolon must separate the
                    // groups.
                    if (context.Unit.Tokenizer.Token == closing)
                    {
                        break;
                    }
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemicolonOrParenExpected))
                    {
                        if (ParseHelpers.SkipUntilToken(context, closing))
                        {
                            break;
                        }
                        return false;
                    }
                    context.Unit.Tokenizer.Next();
                }
            }
            // Consumes the closing bracket.
            context.Unit.Tokenizer.Next();
        }
        // A result type is read when it is required (kind 1), or when a colon follows and it is
        // optional (kind 2). A missing required colon skips to a member boundary.
        if (kind == 1 || kind == 3 || (kind == 2 && context.Unit.Tokenizer.Token == TokenKind.Colon))
        {
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected))
            {
                hasErrors = true;
                ParseHelpers.SkipToMemberBoundary(context);
            }
            else
            {
                context.Unit.Tokenizer.Next();
                parameters.ReturnType = TypeParser.ParseTypeReference(context, null, "", "");
            }
        }
        // Delegates leave the semicolon to the type section, and properties read it only if it is
        // present; all other signatures require it.
        if (!isDelegate && (!isProperty || context.Unit.Tokenizer.Token == TokenKind.Semicolon))
        {
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                hasErrors = true;
                if (!ParseHelpers.SkipToMemberBoundary(context))
                {
                    return false;
                }
            }
            context.Unit.Tokenizer.Next();
        }
        return true;
    }

    /// <summary>
    /// This method parses one or more Preconditions or Postconditions.
    /// </summary>
    /// <param name="context">A parser context.</param>
    /// <param name="contracts">The list that receives the parsed conditions.</param>
    /// <param name="isPostcondition">Whether to parse preconditions (false) or postconditions (true).</param>
    /// <returns>True if parsing of the construct was successful.</returns>
    internal static bool ParseContractList(ScopeContext context, ContractList contracts, bool isPostcondition)
    {
        // Conditions are parsed in a derived context marked as precondition or postcondition, and
        // that context is flagged InContract while the expression is read.
        ScopeContext contractContext = context.Derive();
        if (isPostcondition)
        {
            contractContext.Kind = ContextKind.Postcondition;
        }
        else
        {
            contractContext.Kind = ContextKind.Precondition;
        }
        while (true)
        {
            // Conditions repeat until begin, end, ensure or require, which are left for the caller
            // to read.
            switch (context.Unit.Tokenizer.KeywordToken)
            {
                case TokenKind.Begin:
                case TokenKind.End:
                case TokenKind.Ensure:
                case TokenKind.Require:
                    return true;
            }
            SourcePosition span = new SourcePosition();
            context.Unit.Tokenizer.MarkStart(span);
            ModifierFlags savedModifiers = context.Modifiers;
            contractContext.Modifiers = contractContext.Modifiers | ModifierFlags.InContract;
            ExpressionNode condition = ExpressionParser.ParseFullExpression(contractContext);
            contractContext.Modifiers = savedModifiers;
            if (condition == null)
            {
                return false;
            }
            // A resolution or binding failure is fatal, but the condition's type is still checked.
            if (!ValueResolver.ResolveValueRef(context.Host, context, ref condition) || !CallBinder.BindExpression(context.Host, context, condition))
            {
                context.Host.HasFatalError = true;
            }
            TypeReference type = context.Host.GetArgumentType(context.Owner, condition);
            // The condition's type must have primitive code 1; otherwise a mismatch against
            // Boolean is reported and the list stops.
            if (type == null || type.PrimitiveCode != 1)
            {
                context.Host.AddDiagnostic(condition.Span, OpCode.GenTypeMismatchAssign, context.Host.DescribeExpressionType(context.Owner, condition) + "|Boolean");
                return false;
            }
            // A constant Boolean condition draws a warning naming its fixed value.
            if (condition.ValueKind == ValueKind.Constant && ((ConstantNode)condition).Value.TypeCode == 1)
            {
                context.Host.AddWarning(condition.Span, NodeKind.EchBooleanCalculationWillAlwaysEvaluateTo, ((ConstantNode)condition).Value.BooleanValue.ToString());
            }
            ExpressionNode message = null;
            // An optional ": message" must have primitive code 13; otherwise a mismatch against
            // String is reported.
            if (context.Unit.Tokenizer.Token == TokenKind.Colon)
            {
                context.Unit.Tokenizer.Next();
                message = ExpressionParser.ParseFullExpression(context);
                if (message == null)
                {
                    return false;
                }
                type = context.Host.GetArgumentType(context.Owner, message);
                if (type == null || type.PrimitiveCode != 13)
                {
                    context.Host.AddDiagnostic(condition.Span, OpCode.GenTypeMismatchAssign, context.Host.DescribeExpressionType(context.Owner, message) + "|String");
                    return false;
                }
            }
            // Every message is prefixed with the formatted method and " precondition " or "
            // postcondition ".
            string description = Formatter.FormatMethod((MethodSymbol)(MethodDefinition)context.Owner) + (isPostcondition ? " postcondition " : " precondition ");
            BinaryNode concatenation;
            // Without a message, the text is the description plus the condition's source text: the
            // formatted method, " precondition ", then for example x > 0.
            if (message == null)
            {
                message = new ConstantNode();
                context.Unit.Tokenizer.MarkStart(message.Span);
                ((ConstantNode)message).Value = new ConstantValue(context.Host.FStringTypeDef);
                ((ConstantNode)message).Value.StringValue = description + ExpressionText.GetExpressionText(context, condition);
            }
            else
            {
                // With a message, the runtime text is description + message, built as an Add node
                // and then bound and resolved.
                concatenation = new BinaryNode();
                concatenation.Right = message;
                concatenation.Operator = BinaryOperator.Add;
                concatenation.Left = new ConstantNode();
                context.Unit.Tokenizer.MarkStart(concatenation.Left.Span);
                ((ConstantNode)concatenation.Left).Value = new ConstantValue(context.Host.FStringTypeDef);
                ((ConstantNode)concatenation.Left).Value.StringValue = description;
                message = concatenation;
                if (!CallBinder.BindExpression(context.Host, context, message) || !ValueResolver.ResolveValueRef(context.Host, context, ref message))
                {
                    return false;
                }
            }
            context.Unit.Tokenizer.MarkEnd(span);
            // Each contract is stored with a span running from the condition to the end of the
            // message, and a semicolon must follow.
            contracts.Add(condition, message, span);
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected))
            {
                return false;
            }
            context.Unit.Tokenizer.Next();
        }
    }

    /// <summary>
    /// This method parses a list of generic parameters (angle-brackets included).
    /// </summary>
    /// <param name="context">A parser context.</param>
    /// <param name="typeParameters">A generic parameters object to place the generic parameters in.</param>
    /// <returns>True if parsing of the construct was successful.</returns>
    internal static bool ParseTypeParameterList(ScopeContext context, ClassContainer typeParameters)
    {
        // Without < there is no list, and true is returned without consuming anything. <T, U> adds
        // T and U to both lists in order and consumes the >.
        if (context.Unit.Tokenizer.Token == TokenKind.Less)
        {
            context.Unit.Tokenizer.Next();
            while (true)
            {
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                {
                    return false;
                }
                typeParameters.UpperNames.Add(context.Unit.Tokenizer.TokenUpper);
                typeParameters.Names.Add(context.Unit.Tokenizer.TokenText);
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token == TokenKind.Greater)
                {
                    context.Unit.Tokenizer.Next();
                    return true;
                }
                // Any token other than , or > after a name ends in GreaterExpected.
                if (context.Unit.Tokenizer.Token != TokenKind.Comma)
                {
                    break;
                }
                context.Unit.Tokenizer.Next();
            }
            context.Host.ReportError(context.Unit, OpCode.GreaterExpected, "");
            return false;
        }
        return true;
    }

    /// <summary>
    /// This method compares the generic parameters of a method with a parsed generic parameters object.
    /// </summary>
    /// <param name="method">The method to compare the generic parameters with.</param>
    /// <param name="typeParameters">The generic parameters to compare with.</param>
    /// <returns>True if the generic params match, else false.</returns>
    internal static bool ParametersMatch(MethodDefinition method, ClassContainer typeParameters)
    {
        // With no parsed parameters, only a non-generic method matches. Otherwise the counts and
        // the upper-case names must agree position by position.
        if (typeParameters == null || typeParameters.UpperNames.Count == 0)
        {
            return method.GenericParameterCount == 0;
        }
        if (method.GenericParameterCount != typeParameters.UpperNames.Count)
        {
            return false;
        }
        for (int i = typeParameters.UpperNames.Count - 1; i >= 0; i--)
        {
            if (method.GetGenericParameter(i).UpperName != typeParameters.UpperNames[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// This method translates a type-reference that refers to generic parameters
    /// (like T) to the matching generic parameters of the given method.
    /// </summary>
    /// <param name="method">The method that owns the generic parameters.</param>
    /// <param name="type">The type-reference to translate.</param>
    /// <returns>The translated type-reference</returns>
    /// <summary>
    /// A declaration read in the interface section keeps its parameter and result types as forward
    /// references until the members are built; an implementation's signature is read with its
    /// types resolved, so the declaration's are resolved (in the declaration's own scope) before
    /// the two are compared. A name that does not resolve stays as it is, for the member builder
    /// to report.
    /// </summary>
    /// <summary>
    /// The same for every source type's methods and fields, before the implementations are read:
    /// their bodies bind calls and assignments against the declared types.
    /// </summary>
    internal static void ResolveDeclaredTypes(ScopeContext context)
    {
        // Takes a snapshot of the host's types. The list grows as nested types are appended, and
        // the loop bound is read on each pass, so nested types, and their own nested types, are
        // visited too.
        List<TypeReference> types = new List<TypeReference>(context.Host.typesByName.Values);
        for (int t = 0; t < types.Count; t++)
        {
            ClassSymbol declared = types[t] as ClassSymbol;
            // Only class symbols with a Session are processed; nested classes are reached through
            // their outer class.
            if (declared == null || declared.Session == null)
            {
                continue;
            }
            types.AddRange(declared.NestedTypes); // each class nested in it too (not among typesByName), before the bodies use their members
            // For each method, in order: resolve the declared types, validate the generic
            // parameters, resolve an operator once, then rewrite an iterator.
            for (int i = 0; i < declared.MethodCount; i++)
            {
                ResolveDeclaredSignature(context, declared.GetMethod(i));
                // a generic method's constraints too (where T is IComparable<T>), which its body calls through
                TypeValidator.ValidateMethodParameters(context.Host, context, declared.GetMethod(i));
                // A declared operator takes its CLR name (op_Addition), or its message, once, by which its
                // implementation (ParseMethodDeclaration maps the written name the same way) is matched.
                if (declared.GetMethod(i).MethodKind == MethodKind2.Operator && !declared.GetMethod(i).IsSpecialName && !declared.GetMethod(i).OperatorReported && !MemberBuilder.ResolveOperatorBody(context.Host, ScopeContext.Resolve(context.Host, declared, declared.GetMethod(i)), declared, declared.GetMethod(i)))
                {
                    context.Host.HasFatalError = true;
                    declared.GetMethod(i).OperatorReported = true;
                }
                // An iterator's declaration becomes its enumerator's MoveNext, which its body goes
                // onto (Implementation), and a new method with its signature builds the enumerator.
                if (declared.GetMethod(i).ClosureClass != null)
                {
                    MethodDefinition iterator = declared.GetMethod(i);
                    IteratorRewriter.RewriteIterator(context.Host, declared, iterator);
                    if (declared.GetMethod(i) != iterator)
                        i--; // it moved into its enumerator (the new method is added last): the method after it now stands at i
                }
            }
            // Field types are resolved the same way, without generic substitution.
            for (int i = 0; i < declared.FieldCount; i++)
            {
                declared.GetField(i).FieldType = ResolveDeclaredType(context, declared.GetField(i).FieldType);
            }
        }
    }

    /// <summary>
    /// Resolves a declaration's result and parameter types, then replaces generic-parameter
    /// placeholders with the declaration's own parameters. It runs for each matching candidate in
    /// ParseMethodDeclaration and for every source method in ResolveDeclaredTypes, so it can be
    /// applied to a declaration that was already processed.
    /// </summary>
    private static void ResolveDeclaredSignature(ScopeContext context, MethodDefinition declaration)
    {
        declaration.Parameters.ReturnType = SubstituteTypeParameters(declaration, ResolveDeclaredType(context, declaration.Parameters.ReturnType));
        for (int i = 0; i < declaration.Parameters.Count; i++)
        {
            declaration.Parameters[i].Type = SubstituteTypeParameters(declaration, ResolveDeclaredType(context, declaration.Parameters[i].Type));
        }
    }

    /// <summary>
    /// Brings one type into resolved form. A forward reference is resolved through the host in the
    /// context's scope, and an unresolved one is returned as it was. Any other type goes through
    /// UnwrapLink.
    /// </summary>
    private static TypeReference ResolveDeclaredType(ScopeContext context, TypeReference type)
    {
        // an array's forward element (a field's array of String, an array of array of Integer's) is bound in place, as ItemList.Bound binds it
        if (type is ArrayTypeBase && (((ArrayTypeBase)type).ElementType is BranoMex.Prirara.Compiler.ForwardTypeSymbol || ((ArrayTypeBase)type).ElementType is ArrayTypeBase))
            ((ArrayTypeBase)type).TargetType = ResolveDeclaredType(context, ((ArrayTypeBase)type).ElementType);
        BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = type as BranoMex.Prirara.Compiler.ForwardTypeSymbol;
        if (reference == null)
        {
            return OverloadResolver.UnwrapLink(type);
        }
        TypeReference resolved = context.Host.ResolveTypeReference(context, reference);
        return resolved == null ? type : OverloadResolver.UnwrapLink(resolved);
    }

    internal static TypeReference SubstituteTypeParameters(MethodDefinition method, TypeReference type)
    {
        // Rewrites the type tree in place (a changed generic instance is a new one) and replaces
        // generic-parameter leaves with the method's parameter at the same index. Types that hold no
        // generic parameter come back unchanged.
        if (type == null)
        {
            return type;
        }
        // Each wrapper kind rewrites its inner type through the recursion. An array whose element
        // is the placeholder with ParamNumber 0 ends up with the method's generic parameter 0 as
        // its element.
        switch (type.Kind)
        {
            case TypeKind.Set:
                ((SetType)type).TargetType = SubstituteTypeParameters(method, ((SetType)type).SubType);
                break;
            case TypeKind.Pointer:
                ((PointerType)type).TargetType = SubstituteTypeParameters(method, ((PointerType)type).SubType);
                break;
            case TypeKind.Array:
                ((ArrayTypeBase)type).TargetType = SubstituteTypeParameters(method, ((ArrayTypeBase)type).ElementType);
                break;
            case TypeKind.Nullable:
            case TypeKind.Sequence:
                ((WrappedType)type).InnerType = SubstituteTypeParameters(method, ((WrappedType)type).InnerType);
                break;
            case TypeKind.GenericInstance:
                // An instance is shared by every declaration naming it (InstantiateInterface), so one
                // whose arguments change is left as it is: the instance of the new arguments is returned.
                GenericInstance instance = (GenericInstance)type;
                TypeReference[] arguments = new TypeReference[instance.TypeArguments.Count];
                bool changed = false;
                for (int i = 0; i < arguments.Length; i++)
                {
                    arguments[i] = SubstituteTypeParameters(method, instance.TypeArguments[i]);
                    // A change is detected by reference inequality, since unchanged arguments come
                    // back as the same object.
                    changed |= arguments[i] != instance.TypeArguments[i];
                }
                // The instance's target is rewritten in place as well, before a new instance is
                // made from the changed arguments.
                instance.TargetType = SubstituteTypeParameters(method, instance.TargetType);
                return changed ? instance.Resolver.InstantiateInterface(instance.TargetType, arguments) : instance;
            case TypeKind.Modified:
                ((ModifiedType)type).BaseType = SubstituteTypeParameters(method, ((ModifiedType)type).BaseType);
                ((ModifiedType)type).ModifierType = SubstituteTypeParameters(method, ((ModifiedType)type).ModifierType);
                break;
            case TypeKind.GenericParameter:
                // Index refers to the method's full generic list, inherited parameters first,
                // which is why those were inserted at the front.
                // Only TypeResolver's placeholder for a name of the list is replaced: a class's
                // parameter, or one already replaced, stays.
                return type is FieldReference ? method.GetGenericParameter(((FieldReference)type).ParamNumber) : type;
        }
        return type;
    }
}

/// <summary>The source text of a parsed expression (DeclarationParser's default precondition message).</summary>
internal static class ExpressionText
{
    /// <summary>
    /// Returns the source slice covered by the expression's Position. Offsets 10 and 15 give the
    /// five characters starting at offset 10.
    /// </summary>
    internal static string GetExpressionText(ScopeContext context, CoreModel.ExpressionNode expression)
    {
        string source = context.Unit.Tokenizer.SourceText;
        CoreModel.SourcePosition span = expression.Position;
        // A missing source or position, offsets out of range, or an empty or reversed range give
        // an empty string instead of an exception.
        if (source == null || span == null || span.StartOffset < 0 || span.EndOffset > source.Length || span.EndOffset <= span.StartOffset)
            return "";
        return source.Substring(span.StartOffset, span.EndOffset - span.StartOffset);
    }
}
