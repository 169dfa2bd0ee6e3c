/*
 * Connects the compiler's code model to the aspect API in both directions. Model elements are
 * handed to aspects as adapter objects, kept one per element in a shared cache. ToCirrusValue and
 * ToCirrusStatement turn bound compiler expressions and statements into aspect values and
 * statements, and QuoteValue turns those values into code that rebuilds them. BuildValue,
 * BuildStatement and the Build helpers go the other way, producing bound and checked compiler
 * nodes that use the last resolved scope and CurrentPosition. The IServices members report
 * diagnostics, create and look up types, parse type names and manage assembly references.
 */
namespace AspectBinding
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using BranoMex.Prirara.Cirrus;
    using BranoMex.Prirara.Cirrus.Values;
    using BranoMex.Prirara.Cirrus.Statements;
    using Resources = BranoMex.Prirara.Compiler.Properties.Resources;

    /// <summary>
    /// Implements IEqualityComparer so that the adapter cache can treat structurally equal types as
    /// one key. Derives from MarshalByRefObject, so a reference to the host, not a copy, crosses an
    /// application domain boundary.
    /// </summary>
    internal class CompilerHost : MarshalByRefObject, IEqualityComparer<CodeModel.ModelElement>, IServices
    {
        ///////////////////////////////////////////////////////////////////////
        // Fields

        internal FrontEnd.CompilerProject Context;
        /// <summary>
        /// Backing store of the Scope property; nothing else in this class reads or writes it.
        /// </summary>
        private AttributeApplier scope;
        /// <summary>
        /// Cache from model element to its adapter, filled by the Wrap methods. Its comparer is
        /// this host, so the Equals and GetHashCode overloads below decide which elements share one
        /// adapter.
        /// </summary>
        private Dictionary<CodeModel.ModelElement, TypeWrapperBase> wrappers; // element mapping
        /// <summary>
        /// Scope last resolved by GetScope or by the IIf case of BuildValue. The Build helpers hand
        /// it to CallBinder.Check right after a GetScope call has refreshed it. BuildRaise,
        /// BuildAssignment and BuildExit fill it only when it is still null.
        /// </summary>
        private ScopeContext currentScope;
        /// <summary>
        /// Source position copied onto the expressions BuildValue returns and onto the loop, with,
        /// using and locking variables the Build helpers create. It also selects the source file in
        /// CreateTypeDefinition, and the Emit methods use it when no location is given.
        /// </summary>
        private CoreModel.SourceLocation currentPosition;
        /// <summary>
        /// Tokenizer for ResolveTypeName, created on first use and then reused. Each call replaces
        /// its Source, so one parse must finish before the next one starts.
        /// </summary>
        private CoreModel.Engine typeParser;

        ///////////////////////////////////////////////////////////////////////
        // ctor

        public CompilerHost(FrontEnd.CompilerProject project)
        {
            Context = project;

            // Starts with room for 512 entries. Passing this host as the comparer sends every key
            // through the Equals and GetHashCode overloads below.
            wrappers = new Dictionary<CodeModel.ModelElement, TypeWrapperBase>(512, this);
        }

        public AttributeApplier Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        /// <summary>
        /// Two nulls are equal, and a null never equals a non-null. When both elements are types,
        /// OverloadResolver.TypesEqual compares them, so two distinct reference objects for the
        /// same type count as one key. In every other case, including a type against a non-type,
        /// the == operator decides.
        /// </summary>
        public bool Equals(CodeModel.ModelElement x, CodeModel.ModelElement y)
        {
            if (x == null)
            {
                if (y == null)
                    return true;
                else
                    return false;
            }
            if (y == null)
                return false;

            if (x.ElementKind == CoreModel.MemberKind.Type && y.ElementKind == CoreModel.MemberKind.Type)
                return CoreModel.OverloadResolver.TypesEqual(x as CoreModel.TypeReference, y as CoreModel.TypeReference, false, null, false);
            else
                return x == y;
        }

        /// <summary>
        /// Must agree with Equals. Types hash by display name, so types that TypesEqual calls equal
        /// need the same display name, or the cache holds two adapters for them. Members hash by
        /// declaring type and name. Parameters and implements clauses hash by recursing into this
        /// method for the elements they point to.
        /// </summary>
        public int GetHashCode(CodeModel.ModelElement element)
        {
            if (element == null)
                return 0;

            switch (element.ElementKind)
            {
                case CoreModel.MemberKind.Type:
                    // Uses the display name rather than the object's own hash, so two
                    // TypeReference objects for the same type land in the same bucket, where
                    // Equals then compares them.
                    return CoreModel.Helpers.GetDisplayTypeName((CoreModel.TypeReference)element).GetHashCode();
                case CoreModel.MemberKind.Parameter:
                    CoreModel.ParameterSymbol parameter = element as CoreModel.ParameterSymbol;
                    // A null name contributes 0. The declaring member is hashed by calling this
                    // overload again, so a parameter of method Foo on type T mixes in the hashes
                    // of T's full name and of Foo.
                    return (parameter.Name != null ? parameter.Name.GetHashCode() : 0) ^ GetHashCode(parameter.DeclaringMember);
                case CoreModel.MemberKind.Field:
                case CoreModel.MemberKind.Constant:
                case CoreModel.MemberKind.Event:
                case CoreModel.MemberKind.Property:
                case CoreModel.MemberKind.Method:
                    CoreModel.MemberDefinition member = element as CoreModel.MemberDefinition;
                    // An element of a member kind that is not a MemberDefinition falls back to its
                    // object hash, mixed with a fixed constant.
                    if (member == null)
                        return element.GetHashCode() ^ 1231261;
                    // Overloads share declaring type and name, so they share this hash and are
                    // told apart only by Equals.
                    return member.DeclaringType.FullName.GetHashCode() ^ (member.Name != null ? member.Name.GetHashCode() : 0);
                case CoreModel.MemberKind.Attribute:
                    // Depends only on Index, so attribute declarations with equal Index share a
                    // bucket and Equals separates them.
                    return 87654 + ((CoreModel.AspectDeclaration)element).Index;
                case CoreModel.MemberKind.AttributeList:
                    // Depends only on Count, so lists of the same length collide and Equals
                    // separates them.
                    return 12345678 + ((CoreModel.AttributeList)element).Count;
                case CoreModel.MemberKind.Implements:
                    Prirara.Compiler.ConstantExpression implements = (Prirara.Compiler.ConstantExpression)element;
                    // Combines the modifiers with the hashes of container, value type and owner,
                    // each obtained through this overload.
                    return (int)implements.Modifiers ^ GetHashCode(implements.Container) ^ GetHashCode(implements.ValueType) ^ GetHashCode(implements.Owner);

                // and now as a last resort
                default:
                    // Any other kind uses the object's own hash.
                    return element.GetHashCode();
            }
        }

        /// <summary>
        /// Returns the cached adapter for a type and creates one on the first request, picking the
        /// adapter class from the type's Kind; null gives null. The cache compares types
        /// structurally, so a later request for an equal type returns the adapter made for the
        /// first one.
        /// </summary>
        public TypeAdapter WrapType(CoreModel.TypeReference type)
        {
            if (type == null)
                return null;

            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue(type, out wrapper))
            {
                switch (type.Kind)
                {
                    // A regular type is either a class symbol from source or some other named
                    // type.
                    case CoreModel.TypeKind.Regular:
                        // A class declared in source gets the definition adapter, any other named
                        // type the plain one.
                        if (type is CoreModel.ClassSymbol)
                            wrapper = new TypeDefinitionAdapter(this, (CoreModel.ClassSymbol)type);
                        else
                            wrapper = new ElementBase(this, type);
                        break;
                    case CoreModel.TypeKind.GenericInstance:
                        wrapper = new GenericInstanceAdapter(this, type);
                        break;
                    // Generic parameters represented by the compiler's GenericParam class get
                    // GenericParameterAdapter; other types of these two kinds get
                    // TypeParameterAdapter.
                    case CoreModel.TypeKind.GenericParameter:
                    case CoreModel.TypeKind.GenericFreeParameter:
                        if (type is BranoMex.Prirara.Compiler.GenericParam)
                            wrapper = new GenericParameterAdapter(this, (BranoMex.Prirara.Compiler.GenericParam)type);
                        else
                            wrapper = new TypeParameterAdapter(this, type);
                        break;
                    case CoreModel.TypeKind.Array:
                        wrapper = new ArrayTypeAdapter(this, type);
                        break;
                    case CoreModel.TypeKind.MultiDimArray:
                        wrapper = new MultiDimArrayTypeAdapter(this, type);
                        break;
                    case CoreModel.TypeKind.Pointer:
                        wrapper = new PointerTypeAdapter(this, type);
                        break;
                    case CoreModel.TypeKind.ByRef:
                        wrapper = new ReferenceTypeAdapter(this, type);
                        break;
                    case CoreModel.TypeKind.Modified:
                        wrapper = new ModifiedTypeAdapter(this, type);
                        break;
                    // Any kind not listed gets the base TypeAdapter.
                    default:
                        wrapper = new TypeAdapter(this, type);
                        break;
                }
                wrappers.Add(type, wrapper);
            }
            // On later calls the stored wrapper is returned as it is, whatever object was passed
            // in for an equal type.
            return (TypeAdapter)wrapper;
        }

        /// <summary>
        /// Caches in the same way as WrapType: method definitions get MethodDefinitionAdapter and
        /// other method symbols get MethodAdapter; null gives null. BuildValue later casts these
        /// adapters to MethodAdapter to take the symbol back out.
        /// </summary>
        internal IMethod WrapMethod(CoreModel.MethodSymbol method)
        {
            if (method == null)
                return null;

            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue(method, out wrapper))
            {
                if (method is CoreModel.MethodDefinition)
                    wrapper = new MethodDefinitionAdapter(this, (CoreModel.MethodDefinition)method);
                else
                    wrapper = new MethodAdapter(this, method);
                wrappers.Add(method, wrapper);
            }
            return (IMethod)wrapper;
        }

        /// <summary>
        /// Caches one field adapter per field symbol, choosing the class by the tests below in
        /// order; null gives null. BuildValue reads the symbol back through MemberBase.field.
        /// </summary>
        internal IField WrapField(CoreModel.FieldSymbol field)
        {
            if (field == null)
                return null;

            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue(field, out wrapper))
            {
                if (field is CoreModel.FieldSymbol)
                    wrapper = new FieldDefinition(this, (CoreModel.FieldSymbol)field);
                else if (field.ElementKind == CoreModel.MemberKind.Constant)
                    wrapper = new ConstantDefinition(this, field);
                else
                    wrapper = new MemberBase(this, field);
                wrappers.Add(field, wrapper);
            }
            return (IField)wrapper;
        }

        /// <summary>
        /// Events arrive as the CoreModel.IEvent interface and are cast to ModelElement to serve as
        /// the cache key. An EventDefinition gets EventAdapter; any other event gets
        /// EventSymbolAdapter.
        /// </summary>
        internal IEvent WrapEvent(CoreModel.IEvent @event)
        {
            if (@event == null)
                return null;

            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue((CodeModel.ModelElement)@event, out wrapper))
            {
                if (@event is Prirara.Compiler.EventDefinition)
                    wrapper = new EventAdapter(this, (Prirara.Compiler.EventDefinition)@event);
                else
                    wrapper = new EventSymbolAdapter(this, @event);
                wrappers.Add((CodeModel.ModelElement)@event, wrapper);
            }
            return (IEvent)wrapper;
        }

        /// <summary>
        /// Dispatches on ElementKind to the matching Wrap method, so the adapter comes from, and
        /// goes into, the same cache. A member of any other kind yields null.
        /// </summary>
        internal IMember WrapMember(CoreModel.MemberDefinition member)
        {
            if (member == null)
                return null;

            switch (member.ElementKind)
            {
                case CoreModel.MemberKind.Field:
                case CoreModel.MemberKind.Constant:
                    return WrapField((CoreModel.FieldSymbol)member);
                case CoreModel.MemberKind.Event:
                    return WrapEvent((CoreModel.IEvent)member);
                case CoreModel.MemberKind.Method:
                    return WrapMethod((CoreModel.MethodSymbol)member);
                case CoreModel.MemberKind.Property:
                    return WrapProperty((CoreModel.IProperty)member);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Expects a non-null property, because Dictionary lookups throw ArgumentNullException for
        /// a null key. The same holds for the parameter, implements and attribute wrappers below.
        /// Property definitions get PropertyAdapter and other properties get PropertySymbolAdapter.
        /// </summary>
        internal IProperty WrapProperty(CoreModel.IProperty property)
        {
            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue((CodeModel.ModelElement)property, out wrapper))
            {
                if (property is Prirara.Compiler.PropertyDefinition)
                    wrapper = new PropertyAdapter(this, (Prirara.Compiler.PropertyDefinition)property);
                else
                    wrapper = new PropertySymbolAdapter(this, property);
                wrappers.Add((CodeModel.ModelElement)property, wrapper);
            }
            return (IProperty)wrapper;
        }

        /// <summary>
        /// Parameters that are also SymbolDefinition objects get ParameterDefinition; other
        /// parameters get ParameterReference.
        /// </summary>
        internal IParameter WrapParameter(CoreModel.ParameterSymbol parameter)
        {
            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue(parameter, out wrapper))
            {
                if (parameter is CodeModel.SymbolDefinition)
                    wrapper = new ParameterDefinition(this, (CodeModel.SymbolDefinition)parameter);
                else
                    wrapper = new ParameterReference(this, parameter);
                wrappers.Add(parameter, wrapper);
            }
            return (IParameter)wrapper;
        }

        /// <summary>
        /// Every implements clause gets an ImplementsAdapter, created once per key.
        /// </summary>
        internal IImplements WrapImplements(Prirara.Compiler.ConstantExpression implements)
        {
            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue(implements, out wrapper))
            {
                wrapper = new ImplementsAdapter(this, implements);
                wrappers.Add(implements, wrapper);
            }
            return (IImplements)wrapper;
        }

        /// <summary>
        /// The display context and owner are used only when the adapter is first created. A later
        /// call for the same declaration returns the cached adapter, whatever context and owner it
        /// passes.
        /// </summary>
        internal IAttributeDefinition WrapAttributeDefinition(CoreModel.DisplayContext displayContext, CoreModel.AspectDeclaration declaration, CodeModel.ModelElement owner)
        {
            TypeWrapperBase wrapper;
            if (!wrappers.TryGetValue(declaration, out wrapper))
            {
                wrapper = new AttributeWrapper(this, displayContext, declaration, owner);
                wrappers.Add(declaration, wrapper);
            }
            return (IAttributeDefinition)wrapper;
        }

        /// <summary>
        /// Turns a bound compiler expression into the matching aspect value tree, recursing into
        /// operands and wrapping types, methods and fields through the cache; null gives null. It
        /// is the inverse of BuildValue case by case: a ReturnExpression becomes a SizeOfValue,
        /// which BuildValue turns back into a ReturnExpression, and a CastExpression pairs with
        /// LengthValue in the same way. A kind with no case is reported as
        /// ValueNotSupportedInAspect, fails the project and becomes an UndefinedValue, so the
        /// caller still gets a complete tree.
        /// </summary>
        internal Value ToCirrusValue(CoreModel.ExpressionNode expression)
        {
            if (expression == null)
                return null;

            switch (expression.ValueKind)
            {
                case CoreModel.ValueKind.Return:
                    // Pairs with the SizeOf case of BuildValue.
                    return new SizeOfValue(WrapType(((Prirara.Compiler.ReturnExpression)expression).Type));

                case CoreModel.ValueKind.Binary:
                    // Each operator kind maps to the aspect operator with the same meaning. Any
                    // kind not listed falls to the default and becomes Xor.
                    switch (((CoreModel.BinaryNode)expression).Operator)
                    {
                        case CoreModel.OperatorKind.Add:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Add);
                        case CoreModel.OperatorKind.And:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.And);
                        case CoreModel.OperatorKind.As:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.As);
                        // Integer division and ordinary division both become Divide.
                        case CoreModel.OperatorKind.IntegerDivide:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Divide);
                        case CoreModel.OperatorKind.Equal:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Equal);
                        case CoreModel.OperatorKind.Greater:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Greater);
                        case CoreModel.OperatorKind.GreaterOrEqual:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.GreaterOrEqual);
                        case CoreModel.OperatorKind.IsNot:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.IsNot);
                        case CoreModel.OperatorKind.Implies:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Implies);
                        case CoreModel.OperatorKind.Divide:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Divide);
                        case CoreModel.OperatorKind.NotIn:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.NotIn);
                        case CoreModel.OperatorKind.Is:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Is);
                        case CoreModel.OperatorKind.Less:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Less);
                        case CoreModel.OperatorKind.LessOrEqual:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.LessOrEqual);
                        case CoreModel.OperatorKind.Modulo:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Modulus);
                        case CoreModel.OperatorKind.Multiply:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Multiply);
                        case CoreModel.OperatorKind.NotEqual:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.NotEqual);
                        case CoreModel.OperatorKind.In:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.In);
                        case CoreModel.OperatorKind.Or:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Or);
                        case CoreModel.OperatorKind.Subtract:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Subtract);
                        case CoreModel.OperatorKind.ShiftLeft:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.ShiftLeft);
                        case CoreModel.OperatorKind.ShiftRight:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.ShiftRight);
                        default:
                            return new BinaryValue(ToCirrusValue(((CoreModel.BinaryNode)expression).Left), ToCirrusValue(((CoreModel.BinaryNode)expression).Right), BinaryOperator.Xor);
                    }

                // Keeps the operand and the node's result type. Any operator not listed becomes a
                // Cast to that type.
                case CoreModel.ValueKind.Unary:
                    switch (((CoreModel.UnaryNode)expression).Operator)
                    {
                        case CoreModel.OperatorKind.Minus:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.Minus, WrapType(((CoreModel.UnaryNode)expression).Type));
                        case CoreModel.OperatorKind.Plus:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.Plus, WrapType(((CoreModel.UnaryNode)expression).Type));
                        case CoreModel.OperatorKind.BitwiseNot:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.BitwiseNot, WrapType(((CoreModel.UnaryNode)expression).Type));
                        case CoreModel.OperatorKind.Not:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.Not, WrapType(((CoreModel.UnaryNode)expression).Type));
                        case CoreModel.OperatorKind.Dereference:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.Dereference, WrapType(((CoreModel.UnaryNode)expression).Type));
                        case CoreModel.OperatorKind.AddressOf:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.AddressOf, WrapType(((CoreModel.UnaryNode)expression).Type));
                        case CoreModel.OperatorKind.Assigned: // assigned(x) is x <> nil (the resolver makes a nullable's <> nil this check)
                            return new BinaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), new NilValue(), BinaryOperator.NotEqual);
                        default:
                            return new UnaryValue(ToCirrusValue(((CoreModel.UnaryNode)expression).Operand), UnaryOperator.Cast, WrapType(((CoreModel.UnaryNode)expression).Type));
                    }

                // A between expression keeps its three operands and two comparisons, taken from
                // TrueType and FalseType. A comparison other than the four listed is read as Less.
                // BuildValue rebuilds a ConditionalExpression2 from the result.
                case CoreModel.ValueKind.Between:
                    BinaryOperator left;
                    switch (((Prirara.Compiler.ConditionalExpression2)expression).TrueType)
                    {
                        case CoreModel.OperatorKind.Less:
                            left = BinaryOperator.Less;
                            break;
                        case CoreModel.OperatorKind.LessOrEqual:
                            left = BinaryOperator.LessOrEqual;
                            break;
                        case CoreModel.OperatorKind.Greater:
                            left = BinaryOperator.Greater;
                            break;
                        case CoreModel.OperatorKind.GreaterOrEqual:
                            left = BinaryOperator.GreaterOrEqual;
                            break;
                        default:
                            left = BinaryOperator.Less;
                            break;
                    }

                    BinaryOperator right;
                    switch (((Prirara.Compiler.ConditionalExpression2)expression).FalseType)
                    {
                        case CoreModel.OperatorKind.Less:
                            right = BinaryOperator.Less;
                            break;
                        case CoreModel.OperatorKind.LessOrEqual:
                            right = BinaryOperator.LessOrEqual;
                            break;
                        case CoreModel.OperatorKind.Greater:
                            right = BinaryOperator.Greater;
                            break;
                        case CoreModel.OperatorKind.GreaterOrEqual:
                            right = BinaryOperator.GreaterOrEqual;
                            break;
                        default:
                            right = BinaryOperator.Less;
                            break;
                    }
                    return new BetweenValue(ToCirrusValue(((Prirara.Compiler.ConditionalExpression2)expression).Condition), ToCirrusValue(((Prirara.Compiler.ConditionalExpression2)expression).WhenTrue), ToCirrusValue(((Prirara.Compiler.ConditionalExpression2)expression).WhenFalse), left, right);

                // A range keeps its two bounds; BuildValue makes a BinaryExpression of them again,
                // and BuildCase splits that into Low and High.
                case CoreModel.ValueKind.Range:
                    return new RangeValue(ToCirrusValue(((CoreModel.BinaryExpression)expression).Left), ToCirrusValue(((CoreModel.BinaryExpression)expression).Right));

                // i counts down only so the loop runs Count times; count indexes the items from 0
                // upward. An array of three items is therefore read at 0, 1 and 2 and keeps its
                // order.
                case CoreModel.ValueKind.InlineArray:
                    ArrayValue val = new ArrayValue();
                    int count = 0;
                    for (int i = ((CoreModel.ArrayExpression)expression).Count - 1; i >= 0; i--)
                    {
                        val.Add(ToCirrusValue(((CoreModel.ArrayExpression)expression)[count]));
                        count++;
                    }
                    return val;

                // The element type is wrapped and cast with as, so an adapter that is not an
                // IArrayType gives a null type. Dimension arguments are read in order, counted the
                // same way as the inline array above.
                case CoreModel.ValueKind.NewArray:
                    ArrayCtorCallValue arrayCtorCallValue = new ArrayCtorCallValue(WrapType(((CoreModel.ArrayAccessNode)expression).ArrayType) as IArrayType, new Value[0]);
                    count = 0;
                    for (int i = ((CoreModel.ArrayAccessNode)expression).Arguments.Count - 1; i >= 0; i--)
                    {
                        arrayCtorCallValue.Parameters.Add(ToCirrusValue(((CoreModel.ArrayAccessNode)expression).Arguments[count].Value));
                        count++;
                    }
                    return arrayCtorCallValue;

                // Keeps the constant's declared type and raw value; BuildValue's Data case puts
                // them back into a ConstantInitializer.
                case CoreModel.ValueKind.Constant:
                    return new DataValue(WrapType(((CodeModel.ConstantInitializer)expression).Value.DeclaredType), ((CodeModel.ConstantInitializer)expression).Value.Value);

                case CoreModel.ValueKind.Nil:
                    return new NilValue();

                // A NullableExpr is read as the default value of its type; BuildValue's Default
                // case makes one again.
                case CoreModel.ValueKind.NullableValue:
                    return new DefaultValue(WrapType(((CoreModel.NullableExpr)expression).Type));

                // Parameters and locals are kept by index. A local therefore needs the method's
                // locals list before QuoteValue can give it a name.
                case CoreModel.ValueKind.Argument:
                    return new ParamValue(((CoreModel.ArgumentLoad)expression).ParameterIndex);

                case CoreModel.ValueKind.Local:
                    return new LocalValue(((CoreModel.ConstantHandle)expression).LocalIndex);

                // An out argument is read through to its inner expression; the out marker itself
                // is not kept.
                case CoreModel.ValueKind.OutArgument:
                    return ToCirrusValue(((CoreModel.ByRefArgument)expression).Inner);

                // A type used as a value pairs with BuildValue's Type case, which makes a
                // LocalVariableExpression with no name.
                case CoreModel.ValueKind.TypeReference:
                    return new TypeValue(WrapType(((CoreModel.LocalVariableExpression)expression).Type));

                case CoreModel.ValueKind.Parameter: // typeOf(T), as BuildValue makes it
                    return new TypeOfValue(WrapType(((Prirara.Compiler.ParameterExpression)expression).Type));

                // A conditional keeps its condition and its first and second values in that order.
                case CoreModel.ValueKind.Conditional:
                    return new IIfValue(ToCirrusValue(((CoreModel.ConditionalExpression)expression).Condition), ToCirrusValue(((CoreModel.ConditionalExpression)expression).FirstValue), ToCirrusValue(((CoreModel.ConditionalExpression)expression).SecondValue));

                case CoreModel.ValueKind.Result:
                    return new ResultValue();

                case CoreModel.ValueKind.Self:
                    return new SelfValue();

                // Generic arguments are kept only when the call node has an argument list. Without
                // one, genericTypes stays null and MethodOfValue receives null.
                case CoreModel.ValueKind.MethodOf:
                    List<IType> genericTypes = null;
                    if (((Prirara.Compiler.CallExpression)expression).Arguments != null)
                    {
                        genericTypes = new List<IType>();
                        for (int i = 0; i < ((Prirara.Compiler.CallExpression)expression).Arguments.Count; i++)
                        {
                            genericTypes.Add(WrapType(((Prirara.Compiler.CallExpression)expression).Arguments[i]));
                        }
                    }

                    return new MethodOfValue(WrapMethod(((Prirara.Compiler.CallExpression)expression).Callee), WrapType(((Prirara.Compiler.CallExpression)expression).Receiver), genericTypes);

                // Pairs with BuildValue's FieldOf case, which builds an AssignmentExpression from
                // the type and the field symbol.
                case CoreModel.ValueKind.FieldOf:
                    return new FieldOfValue(WrapField(((Prirara.Compiler.AssignmentExpression)expression).Value), WrapType(((Prirara.Compiler.AssignmentExpression)expression).Target));

                // Pairs with BuildValue's ConstructorOf case.
                case CoreModel.ValueKind.Index:
                    return new ConstructorOfValue(WrapMethod(((Prirara.Compiler.IndexExpression)expression).Target), WrapType(((Prirara.Compiler.IndexExpression)expression).Index));

                // A static field access keeps its type and field; an instance access below keeps
                // its instance expression instead.
                case CoreModel.ValueKind.FieldAccess:
                    return new StaticValue(WrapType(((CoreModel.FieldAccessExpression)expression).Type), WrapField(((CoreModel.FieldAccessExpression)expression).Field));

                case CoreModel.ValueKind.MemberAccess:
                    return new FieldValue(ToCirrusValue(((CoreModel.ParamRefNode)expression).Instance), WrapField(((CoreModel.ParamRefNode)expression).Field));

                // Pairs with BuildValue's Length case, which builds a CastExpression around the
                // operand.
                case CoreModel.ValueKind.Cast:
                    return new LengthValue(ToCirrusValue(((Prirara.Compiler.CastExpression)expression).Operand));

                // A method address with no receiver, or with a nil receiver, is a static method
                // pointer, so its receiver becomes a TypeValue of SelfType. BuildValue's ProcPtr
                // case turns a nil Self back into no receiver.
                case CoreModel.ValueKind.MethodAddress:
                    if (((CoreModel.MethodCallNode)expression).Self == null || ((CoreModel.MethodCallNode)expression).Self.ValueKind == CoreModel.ValueKind.Nil)
                        return new ProcPtrValue(new TypeValue(WrapType(((CoreModel.MethodCallNode)expression).SelfType)), WrapMethod(((CoreModel.MethodCallNode)expression).Method));
                    return new ProcPtrValue(ToCirrusValue(((CoreModel.MethodCallNode)expression).Self), WrapMethod(((CoreModel.MethodCallNode)expression).Method));

                // Pairs with BuildValue's NotNil case, which builds an AssignmentTarget.
                case CoreModel.ValueKind.Assignment:
                    return new NotNilValue(ToCirrusValue(((CoreModel.AssignmentTarget)expression).Operand));

                // Arguments are converted in order. Generic arguments become an array of wrapped
                // types, empty when the call has none.
                case CoreModel.ValueKind.Call:
                    CoreModel.CallNode call = (CoreModel.CallNode)expression;
                    Value[] parameters = new Value[call.Parameters.Count];
                    IType[] genericParameters = new IType[call.Parameters.GenericArguments == null ? 0 : call.Parameters.GenericArguments.Count];
                    for (int i = 0; i < call.Parameters.Count; i++) parameters[i] = ToCirrusValue(call.Parameters[i].Value);
                    if (call.Parameters.GenericArguments != null) for (int i = 0; i < call.Parameters.GenericArguments.Count; i++) genericParameters[i] = WrapType(call.Parameters.GenericArguments[i]);
                    // Object initializer calls and delegate creations become NewValue. Every other call becomes a
                    // ProcValue with its receiver, method, generic arguments and inherited flag.
                    if (call.CallKind == CoreModel.CallKind.ObjectInitializer || call.CallKind == CoreModel.CallKind.DelegateConstruction)
                    {
                        // Reads as (the method's declaring type is a delegate) or (SelfType is a
                        // delegate and there are exactly two arguments), because && binds tighter
                        // than ||. In that case the arguments are receiver then method pointer.
                        // Creating a delegate from obj and a pointer to M sets the pointer's Self
                        // to obj, unless obj is nil, and the argument list shrinks to that single
                        // pointer.
                        if (call.Method != null && call.Method.DeclaringType.IsDelegate || (call.SelfType != null && call.SelfType.IsDelegate && parameters.Length == 2))
                        {
                            // invoke constructor case -> first param into self.
                            if (parameters[1].Kind == ValueKind.ProcPtr && parameters[0].Kind != ValueKind.Nil)
                                ((ProcPtrValue)parameters[1]).Self = parameters[0];
                            parameters = new Value[] { parameters[1] };
                        }
                        // The created type comes from SelfType first, then from a receiver that is
                        // a type reference, and last from the method's declaring type.
                        IType parentType;
                        if (call.SelfType != null)
                            parentType = WrapType(call.SelfType);
                        else if (call.Self != null && call.Self.ValueKind == CoreModel.ValueKind.TypeReference)
                            parentType = WrapType(((CoreModel.LocalVariableExpression)call.Self).Type);
                        else
                            parentType = WrapType(call.Method.DeclaringType);
                        return new NewValue(parentType, parameters);
                    }
                    // A static call keeps its type in SelfType (BuildValue clears Self), as a proc pointer does.
                    return new ProcValue(call.Self == null ? new TypeValue(WrapType(call.SelfType)) : ToCirrusValue(call.Self), WrapMethod(call.Method), genericParameters, call.IsInherited, parameters);

                // Each argument of the composite becomes one operand of a CoalesceValue, in order;
                // BuildValue's Coalesce case builds a CompositeValue from them again.
                case CoreModel.ValueKind.CollectionLiteral:
                    CoreModel.CompositeValue coalesce = (CoreModel.CompositeValue)expression;
                    Value[] coalesceParameters = new Value[coalesce.Arguments.Count];
                    for (int i = 0; i < coalesce.Arguments.Count; i++)
                        coalesceParameters[i] = ToCirrusValue(coalesce.Arguments[i].Value);

                    return new CoalesceValue(coalesceParameters);

                // A slice keeps its target and each index, in order.
                case CoreModel.ValueKind.ArrayIndex:
                    CoreModel.ArgumentsNode slice = (CoreModel.ArgumentsNode)expression;
                    Value[] sliceParameters = new Value[slice.Count];
                    for (int i = 0; i < slice.Count; i++)
                        sliceParameters[i] = ToCirrusValue(slice[i]);
                    return new SubArrayValue(ToCirrusValue(slice.Target), sliceParameters);

                // Applies only when the wrapper has a target with a name; a wrapped expression
                // without one falls to the default report.
                case CoreModel.ValueKind.Wrapped when ((CoreModel.ExpressionWrapper)expression).Target != null && ((CoreModel.ExpressionWrapper)expression).Target.Name != null:
                    // a variable a statement declares, by its name (BuildValue finds a NamedLocalValue among the statements around it)
                    return new NamedLocalValue(((CoreModel.ExpressionWrapper)expression).Target.Name);

                // Reports at the expression itself and fails the project.
                default:
                    Context.ReportError(expression, Metadata.OpCode.ValueNotSupportedInAspect, "");
                    Context.HasFatalError = true;
                    return new UndefinedValue();
            }
        }

        /// <summary>
        /// The reverse of BuildStatement, for MethodBodyToStatementAnonymous: a compiled statement as
        /// the aspect statement whose values are quoted (QuoteValue), so that its ToValue is code that
        /// builds the statement again. A statement kind not turned here is reported, as ToCirrusValue
        /// reports a value, and stands as an empty block.
        /// </summary>
        internal Statement ToCirrusStatement(CodeModel.ElementBase2 node, Value services, ItemList locals)
        {
            // Each branch handles one node class that a Build helper creates, for example
            // ExprNodeC from BuildIf and PairNode from BuildTry, and returns the matching aspect
            // statement. Expressions inside go through Quote, and nested statements through this
            // method.
            if (node is global::BlockNode2)
            {
                BeginStatement begin = new BeginStatement();
                for (int i = 0; i < ((global::BlockNode2)node).Locals.Count; i++) begin.Locals.Add(new LocalVariable(((global::BlockNode2)node).Locals[i].Name, WrapType(((global::BlockNode2)node).Locals[i].DeclaredType))); // as BuildBegin declares them
                for (int i = 0; i < ((global::BlockNode2)node).Count; i++) begin.Add(ToCirrusStatement(((global::BlockNode2)node)[i], services, locals));
                return begin;
            }
            // The target is quoted before the value, the order AssignmentStatement takes them in.
            if (node is global::AssignNode) return new AssignmentStatement(Quote(((global::AssignNode)node).Target, services, locals), Quote(((global::AssignNode)node).Value, services, locals));
            if (node is global::ReferenceTemp) return new ExitStatement(Quote(((global::ReferenceTemp)node).Value, services, locals));
            if (node is global::ExprNodeD) return new RaiseStatement(Quote(((global::ExprNodeD)node).Exception, services, locals));
            // ThenStatement and ElseStatement come back as the two branches; a missing one becomes
            // null.
            if (node is global::ExprNodeC) return new IfStatement(Quote(((global::ExprNodeC)node).Condition, services, locals), ToCirrusStatement(((global::ExprNodeC)node).ThenStatement, services, locals), ToCirrusStatement(((global::ExprNodeC)node).ElseStatement, services, locals));
            if (node is WrappedOperand) return new WhileStatement(Quote(((WrappedOperand)node).Value, services, locals), ToCirrusStatement(((WrappedOperand)node).Code, services, locals));
            if (node is StateExpression) return new RepeatStatement(Quote(((StateExpression)node).Value, services, locals), ToCirrusStatement(((StateExpression)node).Code, services, locals));
            // Body is the loop variable and Tail the optional index variable, and Guard is the
            // enumerated source, as BuildForIn fills them.
            if (node is NegatedConditional)
            {
                NegatedConditional forIn = (NegatedConditional)node;
                return new ForInStatement(forIn.Body.Name, WrapType(forIn.Body.Type), forIn.IsNegated, Quote(forIn.Guard, services, locals), ToCirrusStatement(forIn.Code, services, locals), forIn.Tail == null ? null : forIn.Tail.Name, forIn.Tail == null ? null : WrapType(forIn.Tail.Type));
            }
            // The counter is computed only for a for loop without its own variable, whose Right
            // then names the variable it counts with. For a loop over method local 2 named i,
            // Right is ConstantHandle 2, which becomes LocalValue 2, so the statement takes its
            // name and type from locals[2]. A counter of any other kind skips this branch and the
            // node ends in the unsupported report below.
            Value counter = node is ConditionalNode && ((ConditionalNode)node).Body == null ? ToCirrusValue(((ConditionalNode)node).Right) : null;
            if (node is ConditionalNode && (counter == null || counter is LocalValue)) // the loop's own variable, or a local of the method under its name
            {
                ConditionalNode loop = (ConditionalNode)node;
                // Condition holds the start, Left the end and Result the optional step, the layout
                // BuildFor uses. A missing step becomes a NilValue, and IsSimple carries the
                // downto flag.
                return new ForStatement(loop.Body != null ? loop.Body.Name : locals[((LocalValue)counter).LocalNo].Name, WrapType(loop.Body != null ? loop.Body.Type : locals[((LocalValue)counter).LocalNo].Type), Quote(loop.Condition, services, locals), Quote(loop.Left, services, locals), loop.Result == null ? new NilValue() : Quote(loop.Result, services, locals), ToCirrusStatement(loop.Code, services, locals), loop.IsSimple);
            }
            if (node is global::ExprNodeF)
            {
                global::ExprNodeF caseNode = (global::ExprNodeF)node;
                CaseStatement caseStatement = new CaseStatement(Quote(caseNode.Selector, services, locals), ToCirrusStatement(caseNode.ElseCode, services, locals));
                // Each branch becomes one CaseItem with its code and its list of values.
                for (int i = 0; i < caseNode.Count; i++)
                {
                    CaseItem item = new CaseItem(ToCirrusStatement(caseNode[i].Code, services, locals));
                    for (int j = 0; j < caseNode[i].Count; j++)
                    {
                        // Set here because a range is quoted through QuoteValue directly,
                        // bypassing Quote. A range that cannot be quoted is then reported at its
                        // low value.
                        quoted = caseNode[i][j].Low;
                        // A single value has no High and is quoted alone. A range from low to high
                        // is quoted as one RangeValue, which BuildCase splits back into Low and
                        // High.
                        item.Values.Add(caseNode[i][j].High == null ? Quote(caseNode[i][j].Low, services, locals) : QuoteValue(new RangeValue(ToCirrusValue(caseNode[i][j].Low), ToCirrusValue(caseNode[i][j].High)), services, locals));
                    }
                    caseStatement.Items.Add(item);
                }
                return caseStatement;
            }
            if (node is PairNode)
            {
                PairNode tryNode = (PairNode)node;
                ExceptStatement except = null;
                // Handlers exist only when the node has a Symbol list; a try with only finally
                // parts gets a null except statement.
                if (tryNode.Symbol != null)
                {
                    except = new ExceptStatement();
                    for (int i = 0; i < tryNode.Symbol.Count; i++)
                    {
                        global::ExceptItem handler = tryNode.Symbol[i];
                        except.Add(new ExceptStatementItem(ToCirrusStatement(handler.Code, services, locals), Quote(handler.Condition, services, locals), handler.ExceptionVariable == null ? null : handler.ExceptionVariable.Variable.Name, WrapType(handler.ExceptionType)));
                    }
                }
                // Second and First are the two finally parts BuildTry fills from Finally and
                // FinallyAfter; they are passed back in that order.
                return new TryStatement(ToCirrusStatement(tryNode.Code, services, locals), ToCirrusStatement(tryNode.Second, services, locals), except, ToCirrusStatement(tryNode.First, services, locals));
            }
            if (node is StatementBlock) // with; using and locking are with blocks whose body was lowered (LowerSpecialCall)
            {
                StatementBlock with = (StatementBlock)node;
                WithStatement withStatement = new WithStatement(ToCirrusStatement(with.Code, services, locals));
                // Each with item keeps its name, type and quoted value.
                for (int i = 0; i < with.Count; i++) withStatement.Items.Add(new WithItem(with[i].Name, WrapType(with[i].Type), Quote(with[i].Value, services, locals)));
                return withStatement;
            }
            if (node is global::BreakStatement) return new BreakStatement();
            if (node is global::ContinueStatement) return new ContinueStatement();
            // Reached only after every is test above has failed, which a null node always does, so
            // null gives null rather than an error.
            if (node == null) return null;
            // Any other node class is reported, fails the project and becomes an empty block.
            Context.ReportError(node, Metadata.OpCode.NotSupportedInAspect, "");
            Context.HasFatalError = true;
            return new BeginStatement();
        }

        private CoreModel.ExpressionNode quoted; // the expression QuoteValue turns, where a value it cannot turn is reported
        /// <summary>
        /// Records the expression before converting it, so that a failure deep inside QuoteValue is
        /// reported at this expression. Null gives null, not a quoted nil.
        /// </summary>
        private Value Quote(CoreModel.ExpressionNode expression, Value services, ItemList locals) { quoted = expression; return expression == null ? null : QuoteValue(ToCirrusValue(expression), services, locals); }

        /// <summary>
        /// A value as the code that makes it (a new of its own class), types looked up by name through
        /// the services, a call's method by name on its receiver, a local of the method by its name.
        /// </summary>
        internal Value QuoteValue(Value value, Value services, ItemList locals)
        {
            // A missing value quotes as a nil literal.
            if (value == null) return new NilValue();
            // The value's own run-time class, looked up by its full CLR name among the types the
            // project can see. GetType throws CirrusException when that class is not found.
            IType type = (IType)GetType(value.GetType().FullName);
            switch (value.Kind)
            {
                // Values without a payload are recreated with a parameterless constructor.
                case ValueKind.Nil:
                case ValueKind.Self:
                case ValueKind.Result:
                    return new NewValue(type);
                case ValueKind.ParamVar:
                    // A parameter is recreated from its number as a data value.
                    return new NewValue(type, new DataValue(((ParamValue)value).ParamNo));
                case ValueKind.LocalVar: // by its name, among the locals of the block that holds the body
                    return new NewValue((IType)GetType(typeof(NamedLocalValue).FullName), new DataValue(locals[((LocalValue)value).LocalNo].Name));
                case ValueKind.Type:
                    // Types are quoted through Statement.TypeToValue with the services value, as
                    // QuoteType does everywhere.
                    return new NewValue(type, QuoteType(((TypeValue)value).Type, services));
                case ValueKind.Data:
                    // A constant is recreated from its quoted type and its raw value.
                    return new NewValue(type, QuoteType(((DataValue)value).Type, services), new DataValue(((DataValue)value).Value));
                case ValueKind.NamedLocalValue: // a variable a statement declares (for, for each, with, on), by its name
                    return new NewValue(type, new DataValue(((NamedLocalValue)value).Name));
                case ValueKind.UnValueOp:
                    UnaryValue unary = (UnaryValue)value;
                    // Arguments follow the constructor order: operand, then the operator as a data
                    // value of the UnaryOperator enum carrying its integer value, then the result
                    // type.
                    return new NewValue(type, QuoteValue(unary.SubValue, services, locals), new DataValue((IType)GetType(typeof(UnaryOperator).FullName), (int)unary.Operator), QuoteType(unary.Type, services));
                case ValueKind.FieldVar: // the field by its name on its owner
                    return new NewValue(type, QuoteValue(((FieldValue)value).Instance, services, locals), new ProcValue(QuoteType(((FieldValue)value).Field.Owner, services), "GetField", new DataValue(((FieldValue)value).Field.Name)));
                case ValueKind.StaticVar:
                    // A static field is fetched with GetStaticField on its quoted owner at run
                    // time, after the quoted declaring type.
                    return new NewValue(type, QuoteType(((StaticValue)value).Type, services), new ProcValue(QuoteType(((StaticValue)value).Field.Owner, services), "GetStaticField", new DataValue(((StaticValue)value).Field.Name)));
                case ValueKind.Range:
                    return new NewValue(type, QuoteValue(((RangeValue)value).Left, services, locals), QuoteValue(((RangeValue)value).Right, services, locals));
                case ValueKind.SubArray:
                    // The sliced value comes first, then each index in order.
                    List<Value> indexes = new List<Value> { QuoteValue(((SubArrayValue)value).Self, services, locals) };
                    foreach (Value index in ((SubArrayValue)value).Parameters) indexes.Add(QuoteValue(index, services, locals));
                    return new NewValue(type, indexes.ToArray());
                case ValueKind.BinValueOp:
                    BinaryValue binary = (BinaryValue)value;
                    // Left, right, then the operator as a BinaryOperator data value.
                    return new NewValue(type, QuoteValue(binary.Left, services, locals), QuoteValue(binary.Right, services, locals), new DataValue((IType)GetType(typeof(BinaryOperator).FullName), (int)binary.Operator));
                case ValueKind.Proc:
                case ValueKind.New:
                    ProcValue proc = value as ProcValue;
                    // A call quotes its receiver and then its method's name, or the stored name
                    // when no method was bound; a new quotes the created type instead. Both then
                    // append their arguments; only calls add generic arguments first.
                    List<Value> parameters = proc != null ? new List<Value> { QuoteValue(proc.Self, services, locals), new DataValue(proc.Method == null ? proc.Name : proc.Method.Name) } : new List<Value> { QuoteType(((NewValue)value).Type, services) };
                    if (proc != null && proc.GenericParameters != null && proc.GenericParameters.Length != 0) parameters.Add(QuoteTypes(proc.GenericParameters, services)); // a generic method's type arguments (Expression.Lambda<T>)
                    foreach (Value parameter in ((ParameterizedValue)value).Parameters) parameters.Add(QuoteValue(parameter, services, locals));
                    return new NewValue(type, parameters.ToArray());
                case ValueKind.ArrayCtorCall: // new T[n]: the array type, then its dimension sizes
                case ValueKind.Coalesce:
                case ValueKind.Array:
                    // All three become a constructor call with their items in order. An array
                    // constructor call puts its array type first.
                    List<Value> items = new List<Value>();
                    if (value.Kind == ValueKind.ArrayCtorCall) items.Add(QuoteType(((ArrayCtorCallValue)value).Array, services));
                    // An ArrayValue is read by index; the other two are read through their
                    // Parameters list.
                    if (value.Kind == ValueKind.Array) for (int i = 0; i < ((ArrayValue)value).Count; i++) items.Add(QuoteValue(((ArrayValue)value)[i], services, locals));
                    else foreach (Value item in ((ParameterizedValue)value).Parameters) items.Add(QuoteValue(item, services, locals));
                    return new NewValue(type, items.ToArray());
                case ValueKind.IIf:
                    return new NewValue(type, QuoteValue(((IIfValue)value).Condition, services, locals), QuoteValue(((IIfValue)value).True, services, locals), QuoteValue(((IIfValue)value).False, services, locals));
                case ValueKind.Between:
                    BetweenValue between = (BetweenValue)value;
                    IType op = (IType)GetType(typeof(BinaryOperator).FullName);
                    // Both comparisons are quoted as BinaryOperator data, the left one first.
                    return new NewValue(type, QuoteValue(between.Left, services, locals), QuoteValue(between.Middle, services, locals), QuoteValue(between.Right, services, locals), new DataValue(op, (int)between.LeftOp), new DataValue(op, (int)between.RightOp));
                case ValueKind.Length:
                    return new NewValue(type, QuoteValue(((LengthValue)value).SubValue, services, locals));
                case ValueKind.NotNil:
                    return new NewValue(type, QuoteValue(((NotNilValue)value).SubValue, services, locals));
                case ValueKind.TypeOf:
                    return new NewValue(type, QuoteType(((TypeOfValue)value).Type, services));
                case ValueKind.SizeOf:
                    return new NewValue(type, QuoteType(((SizeOfValue)value).Type, services));
                case ValueKind.Default:
                    return new NewValue(type, QuoteType(((DefaultValue)value).Type, services));
                case ValueKind.MethodOf: // the method by its name and place among its owner's overloads of that name
                    IMethod method = ((MethodOfValue)value).Method;
                    Value methods = new ProcValue(QuoteType(method.Owner, services), method.Static ? "GetStaticMethods" : "GetMethods", new DataValue(method.Name));
                    // The method is found at run time by name and by its index among the overloads
                    // of that name on its owner, using the static or instance list to match the
                    // method. The second of three methods named Foo quotes as
                    // GetMethods("Foo")[1]. Array.IndexOf gives -1 when the method is not in that
                    // list.
                    return new NewValue(type, new SubArrayValue(methods, new DataValue(System.Array.IndexOf(method.Static ? method.Owner.GetStaticMethods(method.Name) : method.Owner.GetMethods(method.Name), method))), QuoteType(((MethodOfValue)value).Type, services), QuoteTypes(((MethodOfValue)value).GenericParameters, services));
                case ValueKind.ConstructorOf: // the constructor by its place among its owner's
                    IMethod constructor = ((ConstructorOfValue)value).Constructor;
                    // The constructor is found by its index in GetConstructors on its quoted
                    // owner.
                    return new NewValue(type, new SubArrayValue(new ProcValue(QuoteType(constructor.Owner, services), "GetConstructors"), new DataValue(System.Array.IndexOf(constructor.Owner.GetConstructors(), constructor))), QuoteType(((ConstructorOfValue)value).Type, services));
                case ValueKind.FieldOf: // the field by its name on its owner, as a field's value
                    return new NewValue(type, new ProcValue(QuoteType(((FieldOfValue)value).Field.Owner, services), "GetField", new DataValue(((FieldOfValue)value).Field.Name)), QuoteType(((FieldOfValue)value).Type, services));
                case ValueKind.ProcPtr: // the method by its name on its receiver, as a call's
                    return new NewValue(type, QuoteValue(((ProcPtrValue)value).Self, services, locals), new DataValue(((ProcPtrValue)value).Method == null ? ((ProcPtrValue)value).Name : ((ProcPtrValue)value).Method.Name));
            }
            // Kinds without a case are reported at the expression last recorded by Quote or by the
            // case loop of ToCirrusStatement.
            Context.ReportError(quoted, Metadata.OpCode.ValueNotSupportedInAspect, "");
            Context.HasFatalError = true;
            return new UndefinedValue();
        }

        private Value QuoteType(IType type, Value services) { return Statement.TypeToValue(services, type); }
        /// <summary>
        /// A null sequence quotes as nil; otherwise it becomes an array of quoted types in the same
        /// order.
        /// </summary>
        private Value QuoteTypes(IEnumerable<IType> types, Value services) { return types == null ? (Value)new NilValue() : new ArrayValue(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(types, t => QuoteType(t, services)))); }

        /// <summary>
        /// Gives back the compiler type inside an adapter. A type from another IType class, or
        /// null, yields null, which then flows into the nodes BuildValue creates.
        /// </summary>
        internal static CoreModel.TypeReference UnwrapType(IType type) { return (type is TypeAdapter ? ((TypeAdapter)type).Symbol : null); }

        /// <summary>
        /// Builds a bound compiler expression from an aspect value, the inverse of ToCirrusValue.
        /// element is the statement node under construction; variables declared by enclosing
        /// statements are found by walking its Parent chain. Most problems throw CirrusException,
        /// while a failed binder or resolver check returns null, in some cases after setting
        /// HasFatalError.
        /// </summary>
        internal CoreModel.ExpressionNode BuildValue(CoreModel.DisplayContext displayContext, CodeModel.ElementBase2 element, Value value)
        {
            if (value == null)
                return null;

            CoreModel.ExpressionNode result;
            switch (value.Kind)
            {
                case ValueKind.NamedLocalValue:
                    // The name is normalized and compared with each declaration's NormalizedName,
                    // climbing from element outward, so the nearest declaring statement wins.
                    // Begin locals, an except variable, with items, a for variable and a for-in
                    // index or loop variable are searched; no match throws.
                    string name1 = CoreModel.Helpers.NormalizeTypeName(((NamedLocalValue)value).Name);
                    for (CodeModel.ElementBase2 currItem0 = element; currItem0 != null; currItem0 = currItem0.Parent)
                        switch (currItem0.Kind)
                        {
                            case CodeModel.NodeKind2.Begin:
                                global::BlockNode2 currBeginItem = (global::BlockNode2)currItem0;
                                for (int i = 0; i < currBeginItem.Locals.Count; i++)
                                    if (currBeginItem.Locals[i].Declaration.Variable.NormalizedName == name1)
                                        return currBeginItem.Locals[i].Declaration;
                                break;
                            case CodeModel.NodeKind2.Except:
                                global::ExceptItem currExceptItem = (global::ExceptItem)currItem0;
                                if (currExceptItem.ExceptionVariable != null && currExceptItem.ExceptionVariable.Variable.NormalizedName == name1)
                                    return currExceptItem.ExceptionVariable;
                                break;
                            case CodeModel.NodeKind2.With:
                                StatementBlock currWithItem = (StatementBlock)currItem0;
                                for (int i = 0; i < currWithItem.Count; i++)
                                    if (currWithItem[i].NormalizedName == name1)
                                        return new CoreModel.ExpressionWrapper(currWithItem[i]);
                                break;
                            case CodeModel.NodeKind2.For:
                                ConditionalNode currForItem = (ConditionalNode)currItem0;
                                if (currForItem.Body != null && name1 == currForItem.Body.NormalizedName)
                                    return currForItem.Right;
                                break;
                            case CodeModel.NodeKind2.ForIn:
                                NegatedConditional currForInItem = (NegatedConditional)currItem0;
                                // The index variable is checked before the loop variable, so when
                                // both share a name the index wins.
                                if (currForInItem.Tail != null && name1 == currForInItem.Tail.NormalizedName)
                                    return currForInItem.Alternative;
                                if (currForInItem.Body != null && name1 == currForInItem.Body.NormalizedName)
                                    return currForInItem.Right;
                                break;
                        }
                    throw new CirrusException(Resources.FormatResource05(((NamedLocalValue)value).Name));

                // The inner statement is built without a placeholder, so a PlaceHolder inside it
                // yields null.
                case ValueKind.Statement:
                    CoreModel.BlockNode stmtValue = new CoreModel.BlockNode();
                    stmtValue.PushValue = BuildValue(displayContext, element, ((StatementValue)value).PushValue);
                    stmtValue.Statement = BuildStatement(element, displayContext, ((StatementValue)value).Statement, null);
                    result = stmtValue;
                    break;

                case ValueKind.Nil:
                    result = new CoreModel.LiteralNode();
                    break;

                case ValueKind.Default:
                    result = new CoreModel.NullableExpr(UnwrapType(((DefaultValue)value).Type));
                    break;

                // The operand's type is unwrapped to its first generic argument when it is
                // nullable. An operand of Nullable of Int32 therefore gives an AssignmentTarget
                // typed Int32.
                case ValueKind.NotNil:
                    CoreModel.ExpressionNode term0 = BuildValue(displayContext, element, ((NotNilValue)value).SubValue);
                    CoreModel.TypeReference type0 = Context.GetArgumentType(displayContext, term0);
                    if (type0 != null && type0.IsNullable) type0 = type0.GetGenInstParam(0);
                    result = new CoreModel.AssignmentTarget(term0, type0);
                    break;

                case ValueKind.Self:
                    // Self needs an instance method as context; a static method or a context that
                    // is not a method throws.
                    if (!(displayContext is CoreModel.MethodDefinition) || ((CoreModel.MethodDefinition)displayContext).IsStatic)
                        throw new CirrusException(Resources.MsgAspectSelfNotAvailableHere);
                    result = new Prirara.Compiler.NullExpression();
                    break;

                case ValueKind.Type:
                    result = new CoreModel.LocalVariableExpression(null, UnwrapType(((TypeValue)value).Type));
                    break;

                case ValueKind.LocalVar:
                    // The index must lie within the method's locals: with three locals, 0 to 2
                    // pass and 3 throws.
                    if (!(displayContext is CoreModel.MethodDefinition) || ((LocalValue)value).LocalNo < 0 || ((LocalValue)value).LocalNo >= ((CoreModel.MethodDefinition)displayContext).Locals.Count)
                        throw new CirrusException(Resources.FormatResource06(((LocalValue)value).LocalNo.ToString()));
                    result = new CoreModel.ConstantHandle(((LocalValue)value).LocalNo);
                    break;

                case ValueKind.BeginLocalVar:
                    CoreModel.ExpressionNode beginItemValue = null;
                    for (CodeModel.ElementBase2 value0 = element; value0 != null; value0 = value0.Parent)
                        if (value0.Data is BeginStatement)
                        {
                            // The position of LocalNo in the Begin statement's Locals matches the
                            // position of its declaration in the built block, because BuildBegin
                            // adds declarations in the same order. A Begin that does not declare
                            // it is passed and the walk continues outward.
                            int num0 = ((BeginStatement)value0.Data).Locals.IndexOf(((BeginLocalValue)value).LocalNo);
                            if (num0 != -1)
                            {
                                beginItemValue = ((global::BlockNode2)value0).Locals[num0].Declaration;
                                break;
                            }
                        }
                    if (beginItemValue == null)
                        throw new CirrusException(Resources.MsgAspectNoBeginStatementForLocal);
                    result = beginItemValue;
                    break;

                // Matched by reference: BuildTry stores each handler's statement in its
                // ExceptItem's Data.
                case ValueKind.ExceptLocalVar:
                    CoreModel.ExpressionNode exceptItemValue = null;
                    for (CodeModel.ElementBase2 value1 = element; value1 != null; value1 = value1.Parent)
                        if (value1.Data == ((ExceptLocalValue)value).Statement)
                        {
                            exceptItemValue = ((global::ExceptItem)value1).ExceptionVariable;
                            break;
                        }
                    if (exceptItemValue == null)
                        throw new CirrusException(Resources.MsgAspectNoExceptStatementForLocal);
                    result = exceptItemValue;
                    break;

                // BuildUsing adds exactly one item, so the variable is item 0 of the block whose
                // Data is this statement.
                case ValueKind.UsingLocalVar:
                    CoreModel.ExpressionNode usingItemValue = null;
                    for (CodeModel.ElementBase2 value2 = element; value2 != null; value2 = value2.Parent)
                        if (value2.Data == ((UsingLocalValue)value).Statement)
                        {
                            usingItemValue = new CoreModel.ExpressionWrapper(((StatementBlock)value2)[0]);
                            break;
                        }
                    if (usingItemValue == null)
                        throw new CirrusException(Resources.MsgAspectNoUsingStatementForLocal);
                    result = usingItemValue;
                    break;

                // BuildLocking also adds exactly one item, so item 0 is the locked variable.
                case ValueKind.LockingLocalVar:
                    CoreModel.ExpressionNode lockingItemValue = null;
                    for (CodeModel.ElementBase2 value3 = element; value3 != null; value3 = value3.Parent)
                        if (value3.Data == ((LockingLocalValue)value).Statement)
                        {
                            lockingItemValue = new CoreModel.ExpressionWrapper(((StatementBlock)value3)[0]);
                            break;
                        }
                    if (lockingItemValue == null)
                        throw new CirrusException(Resources.MsgAspectNoLockingStatementForLocal);
                    result = lockingItemValue;
                    break;

                // Only the nearest With block is searched; the loop breaks after the first one,
                // matched or not. BuildWith clears each item's Data once the body is built and
                // lowered, so this match succeeds only while that body is being built.
                case ValueKind.WithLocalVar:
                    for (CodeModel.ElementBase2 value4 = element; value4 != null; value4 = value4.Parent)
                        if (value4.Kind == CodeModel.NodeKind2.With)
                        {
                            StatementBlock currWithItem = (StatementBlock)value4;
                            for (int i = 0; i < currWithItem.Count; i++)
                                if (currWithItem[i].Data == ((WithLocalValue)value).Item)
                                    return new CoreModel.ExpressionWrapper(currWithItem[i]);
                            break;
                        }
                    throw new CirrusException(Resources.FormatResource05(((WithLocalValue)value).Item.Name));

                // Matched by the statement BuildFor stored in Data; Right wraps the loop variable.
                case ValueKind.ForLocalVar:
                    CoreModel.ExpressionNode forItemValue = null;
                    for (CodeModel.ElementBase2 value5 = element; value5 != null; value5 = value5.Parent)
                        if (value5.Data == ((ForLocalValue)value).Statement)
                        {
                            forItemValue = ((ConditionalNode)value5).Right;
                            break;
                        }
                    if (forItemValue == null)
                        throw new CirrusException(Resources.MsgAspectNoForStatementForLocal);
                    result = forItemValue;
                    break;

                case ValueKind.ForInLocalVar:
                    CoreModel.ExpressionNode forInItemValue = null;
                    for (CodeModel.ElementBase2 value6 = element; value6 != null; value6 = value6.Parent)
                        if (value6.Data == ((ForInLocalValue)value).Statement)
                        {
                            // Index picks the index variable (Alternative) instead of the loop
                            // variable (Right).
                            forInItemValue = ((ForInLocalValue)value).Index ? ((NegatedConditional)value6).Alternative : ((NegatedConditional)value6).Right;
                            break;
                        }
                    if (forInItemValue == null)
                        throw new CirrusException(Resources.MsgAspectNoForInStatementForLocal);
                    result = forInItemValue;
                    break;

                case ValueKind.ParamVar:
                    // Bounds come from the display context's ParameterCount: for a method with two
                    // parameters, 0 and 1 pass and 2 throws.
                    if (displayContext == null || ((ParamValue)value).ParamNo < 0 || ((ParamValue)value).ParamNo >= ((CoreModel.IParameterizedMember)displayContext).ParameterCount)
                        throw new CirrusException(Resources.FormatResource07(((ParamValue)value).ParamNo.ToString()));
                    result = new CoreModel.ArgumentLoad(((ParamValue)value).ParamNo);
                    break;

                case ValueKind.Result:
                    result = new CoreModel.DefaultValueNode();
                    break;

                case ValueKind.Range:
                    result = new CoreModel.BinaryExpression(BuildValue(displayContext, element, ((RangeValue)value).Left), BuildValue(displayContext, element, ((RangeValue)value).Right));
                    break;

                // Only the four ordering comparisons are accepted on either side; any other
                // operator throws with the value in the message.
                case ValueKind.Between:
                    CoreModel.OperatorKind op1;
                    switch (((BetweenValue)value).LeftOp)
                    {
                        case BinaryOperator.Greater:
                            op1 = CoreModel.OperatorKind.Greater;
                            break;
                        case BinaryOperator.GreaterOrEqual:
                            op1 = CoreModel.OperatorKind.GreaterOrEqual;
                            break;
                        case BinaryOperator.Less:
                            op1 = CoreModel.OperatorKind.Less;
                            break;
                        case BinaryOperator.LessOrEqual:
                            op1 = CoreModel.OperatorKind.LessOrEqual;
                            break;
                        default:
                            throw new CirrusException(Resources.FormatTwoArgMessage121(((BetweenValue)value).LeftOp.ToString(), value));
                    }
                    CoreModel.OperatorKind op2;
                    switch (((BetweenValue)value).RightOp)
                    {
                        case BinaryOperator.Greater:
                            op2 = CoreModel.OperatorKind.Greater;
                            break;
                        case BinaryOperator.GreaterOrEqual:
                            op2 = CoreModel.OperatorKind.GreaterOrEqual;
                            break;
                        case BinaryOperator.Less:
                            op2 = CoreModel.OperatorKind.Less;
                            break;
                        case BinaryOperator.LessOrEqual:
                            op2 = CoreModel.OperatorKind.LessOrEqual;
                            break;
                        default:
                            throw new CirrusException(Resources.FormatTwoArgMessage121(((BetweenValue)value).RightOp.ToString(), value));
                    }
                    result = new Prirara.Compiler.ConditionalExpression2(BuildValue(displayContext, element, ((BetweenValue)value).Left), BuildValue(displayContext, element, ((BetweenValue)value).Middle), BuildValue(displayContext, element, ((BetweenValue)value).Right), op1, op2);
                    break;

                case ValueKind.TypeOf:
                    Prirara.Compiler.ParameterExpression typeOf1 = new Prirara.Compiler.ParameterExpression(UnwrapType(((TypeOfValue)value).Type));
                    result = typeOf1;
                    // A TypeOfValue without a type means the type of the current context. In an
                    // instance method that is the run-time type of self, resolved as a typeOf of
                    // self would be; in a static method it is the owner type; elsewhere it is the
                    // display context when that is a type.
                    if (typeOf1.Type == null)
                    {
                        if (displayContext is CoreModel.MethodDefinition)
                        {
                            if (!((CoreModel.MethodDefinition)displayContext).IsStatic)
                                result = FrontEnd.SpecialFunctions.ResolveTypeOfOperand(GetScope(displayContext), new Prirara.Compiler.NullExpression());
                            else
                                typeOf1.Type = ((CoreModel.MethodDefinition)displayContext).OwnerType;
                        }
                        else
                            typeOf1.Type = displayContext as CoreModel.TypeReference;
                    }
                    break;

                case ValueKind.ConstructorOf:
                    // The adapter is cast to MethodAdapter to take the symbol back out; an adapter
                    // of another class throws InvalidCastException.
                    result = new Prirara.Compiler.IndexExpression(UnwrapType(((ConstructorOfValue)value).Type), ((MethodAdapter)((ConstructorOfValue)value).Constructor).Method);
                    break;

                case ValueKind.MethodOf:
                    Prirara.Compiler.CallExpression methodOfValue = new Prirara.Compiler.CallExpression();
                    methodOfValue.Callee = ((MethodAdapter)((MethodOfValue)value).Method).Method;
                    methodOfValue.Receiver = UnwrapType(((MethodOfValue)value).Type);
                    if (((MethodOfValue)value).GenericParameters != null && ((MethodOfValue)value).GenericParameters.Count != 0)
                    {
                        methodOfValue.Arguments = new List<CoreModel.TypeReference>();
                        for (int i = 0; i < ((MethodOfValue)value).GenericParameters.Count; i++)
                        {
                            methodOfValue.Arguments.Add(UnwrapType(((MethodOfValue)value).GenericParameters[i]));
                        }
                    }
                    result = methodOfValue;
                    break;

                case ValueKind.FieldOf:
                    // The field adapter is cast to MemberBase to read its symbol back.
                    result = new Prirara.Compiler.AssignmentExpression(UnwrapType(((FieldOfValue)value).Type), ((MemberBase)((FieldOfValue)value).Field).field);
                    break;

                case ValueKind.Length:
                    CoreModel.ExpressionNode length0 = BuildValue(displayContext, element, ((LengthValue)value).SubValue);
                    // The operand's type is computed first and the cast node is then checked by
                    // the binder; a failed check returns null.
                    CoreModel.TypeReference type1 = Context.GetArgumentType(displayContext, length0);
                    Prirara.Compiler.CastExpression result0 = new Prirara.Compiler.CastExpression(length0, type1);
                    if (!FrontEnd.CallBinder.Check(Context, GetScope(displayContext), result0))
                        return null;
                    result = result0;
                    break;

                case ValueKind.SizeOf:
                    result = new Prirara.Compiler.ReturnExpression(UnwrapType(((SizeOfValue)value).Type));
                    break;

                case ValueKind.StaticVar:
                    result = new CoreModel.FieldAccessExpression(((MemberBase)((StaticValue)value).Field).field, UnwrapType(((StaticValue)value).Type));
                    break;

                case ValueKind.FieldVar:
                    result = new CoreModel.ParamRefNode(((MemberBase)((FieldValue)value).Field).field, BuildValue(displayContext, element, ((FieldValue)value).Instance));
                    break;

                case ValueKind.IIf:
                    CoreModel.ConditionalExpression result1 = new CoreModel.ConditionalExpression(BuildValue(displayContext, element, ((IIfValue)value).Condition), BuildValue(displayContext, element, ((IIfValue)value).False), BuildValue(displayContext, element, ((IIfValue)value).True), null);
                    // The scope comes from the display context's own scope and is stored in
                    // currentScope before the binder check.
                    currentScope = ScopeContext.Resolve(currentScope, (displayContext != null) ? displayContext.Scope : null, displayContext);
                    FrontEnd.CallBinder.Check(Context, currentScope, result1);
                    result = result1;
                    break;

                case ValueKind.Data:
                    CodeModel.ConstantInitializer result2;
                    try
                    {
                        result2 = new CodeModel.ConstantInitializer();
                        result2.Value = new CoreModel.ConstantValue();
                        // With a type, the value is taken as it is. Without one, the value is set
                        // first so that its Kind can pick the primitive type through
                        // GetPrimitiveType.
                        if (((DataValue)value).Type != null)
                        {
                            result2.Value.DeclaredType = UnwrapType(((DataValue)value).Type);
                            result2.Value.Value = ((DataValue)value).Value;
                        }
                        else
                        {
                            result2.Value.Value = ((DataValue)value).Value;
                            result2.Value.DeclaredType = Context.GetPrimitiveType((byte)result2.Value.Kind);
                        }
                    }
                    catch (CoreModel.EvaluationException)
                    {
                        // A value that cannot be evaluated is reported as ConstantExpected, fails
                        // the project and gives null.
                        EmitError(Resources.ConstantExpected);
                        Context.HasFatalError = true;
                        return null;
                    }
                    result = result2;
                    break;

                case ValueKind.BinValueOp:
                    CoreModel.OperatorKind op;
                    // Operators map back one to one; anything not listed, Xor included, becomes
                    // Xor.
                    switch (((BinaryValue)value).Operator)
                    {
                        case BinaryOperator.Add:
                            op = CoreModel.OperatorKind.Add;
                            break;
                        case BinaryOperator.And:
                            op = CoreModel.OperatorKind.And;
                            break;
                        // Divide is the language's /, as BinaryValue prints it (on two integers it
                        // divides as integers); the reverse mapping does not restore a div.
                        case BinaryOperator.Divide:
                            op = CoreModel.OperatorKind.Divide;
                            break;
                        case BinaryOperator.Equal:
                            op = CoreModel.OperatorKind.Equal;
                            break;
                        case BinaryOperator.Greater:
                            op = CoreModel.OperatorKind.Greater;
                            break;
                        case BinaryOperator.GreaterOrEqual:
                            op = CoreModel.OperatorKind.GreaterOrEqual;
                            break;
                        case BinaryOperator.Implies:
                            op = CoreModel.OperatorKind.Implies;
                            break;
                        case BinaryOperator.Less:
                            op = CoreModel.OperatorKind.Less;
                            break;
                        case BinaryOperator.LessOrEqual:
                            op = CoreModel.OperatorKind.LessOrEqual;
                            break;
                        case BinaryOperator.Modulus:
                            op = CoreModel.OperatorKind.Modulo;
                            break;
                        case BinaryOperator.Multiply:
                            op = CoreModel.OperatorKind.Multiply;
                            break;
                        case BinaryOperator.NotEqual:
                            op = CoreModel.OperatorKind.NotEqual;
                            break;
                        case BinaryOperator.Or:
                            op = CoreModel.OperatorKind.Or;
                            break;
                        case BinaryOperator.ShiftLeft:
                            op = CoreModel.OperatorKind.ShiftLeft;
                            break;
                        case BinaryOperator.ShiftRight:
                            op = CoreModel.OperatorKind.ShiftRight;
                            break;
                        case BinaryOperator.Subtract:
                            op = CoreModel.OperatorKind.Subtract;
                            break;
                        case BinaryOperator.In:
                            op = CoreModel.OperatorKind.In;
                            break;
                        case BinaryOperator.NotIn:
                            op = CoreModel.OperatorKind.NotIn;
                            break;
                        case BinaryOperator.Is:
                            op = CoreModel.OperatorKind.Is;
                            break;
                        case BinaryOperator.IsNot:
                            op = CoreModel.OperatorKind.IsNot;
                            break;
                        case BinaryOperator.As:
                            op = CoreModel.OperatorKind.As;
                            break;
                        default:
                            op = CoreModel.OperatorKind.Xor;
                            break;
                    }
                    // Both operands are built before the node, and a null Left or Right on the
                    // value then throws. The node is resolved in the display context's scope; if
                    // it does not resolve, the project fails and null is returned.
                    CoreModel.ExpressionNode binResult = new CoreModel.BinaryNode(BuildValue(displayContext, element, ((BinaryValue)value).Left), BuildValue(displayContext, element, ((BinaryValue)value).Right), UnwrapType(((BinaryValue)value).Type), op);
                    if (((BinaryValue)value).Left == null) throw new CirrusException(Resources.FormatResource03("nil", value.ToString()));
                    if (((BinaryValue)value).Right == null) throw new CirrusException(Resources.FormatResource03("nil", value.ToString()));
                    if (!FrontEnd.ExpressionResolver2.ResolveExpression(Context, GetScope(displayContext), ref binResult, null))
                    {
                        Context.HasFatalError = true;
                        return null;
                    }
                    result = binResult;
                    break;

                case ValueKind.UnValueOp:
                    CoreModel.OperatorKind opk;
                    // Any operator not listed becomes a Cast to the value's type.
                    switch (((UnaryValue)value).Operator)
                    {
                        case UnaryOperator.Minus:
                            opk = CoreModel.OperatorKind.Minus;
                            break;
                        case UnaryOperator.BitwiseNot:
                            opk = CoreModel.OperatorKind.Not;
                            break;
                        case UnaryOperator.Plus:
                            opk = CoreModel.OperatorKind.Plus;
                            break;
                        case UnaryOperator.Not:
                            opk = CoreModel.OperatorKind.Not;
                            break;
                        case UnaryOperator.Dereference:
                            opk = CoreModel.OperatorKind.Dereference;
                            break;
                        case UnaryOperator.AddressOf:
                            opk = CoreModel.OperatorKind.AddressOf;
                            break;
                        default:
                            opk = CoreModel.OperatorKind.Cast;
                            break;
                    }
                    // A missing operand throws before the node is built.
                    if (((UnaryValue)value).SubValue == null) throw new CirrusException(Resources.FormatResource03("null", "null"));

                    CoreModel.ExpressionNode unResult = new CoreModel.UnaryNode(BuildValue(displayContext, element, ((UnaryValue)value).SubValue), UnwrapType(((UnaryValue)value).Type), opk);
                    if (!FrontEnd.ExpressionResolver2.ResolveExpression(Context, GetScope(displayContext), ref unResult, null))
                    {
                        Context.HasFatalError = true;
                        return null;
                    }
                    result = unResult;
                    break;

                case ValueKind.Array:
                    // Each item is built in order into an ArrayExpression.
                    CoreModel.ArrayExpression arrayValue = new CoreModel.ArrayExpression();
                    for (int i = 0; i < ((ArrayValue)value).Count; i++)
                    {
                        arrayValue.Add(BuildValue(displayContext, element, ((ArrayValue)value)[i]));
                    }
                    result = arrayValue;
                    break;

                case ValueKind.ProcPtr:
                    CoreModel.MethodCallNode procPointer = new CoreModel.MethodCallNode();
                    // The bound method is used when the adapter has one; otherwise the name,
                    // normalized for lookup.
                    if (((ProcPtrValue)value).Method != null)
                        procPointer.Method = ((MethodAdapter)((ProcPtrValue)value).Method).Method;
                    else
                        procPointer.SetName(((ProcPtrValue)value).Name, CoreModel.Helpers.NormalizeTypeName(((ProcPtrValue)value).Name));
                    procPointer.Self = BuildValue(displayContext, element, ((ProcPtrValue)value).Self);
                    // A nil receiver is dropped, which makes a static pointer. SelfType then comes
                    // from a type-reference receiver or from the receiver's computed type.
                    if (procPointer.Self != null && procPointer.Self.ValueKind == CoreModel.ValueKind.Nil)
                        procPointer.Self = null;
                    if (procPointer.Self != null && procPointer.Self.ValueKind == CoreModel.ValueKind.TypeReference)
                        procPointer.SelfType = ((CoreModel.LocalVariableExpression)procPointer.Self).Type;
                    else
                        procPointer.SelfType = Context.GetArgumentType(displayContext, procPointer.Self);
                    result = procPointer;
                    break;

                case ValueKind.ArrayCtorCall:
                    CoreModel.ArrayAccessNode newWithType = new CoreModel.ArrayAccessNode();
                    // The array type, then one positional argument per dimension size.
                    newWithType.ArrayType = UnwrapType(((ArrayCtorCallValue)value).Array);
                    for (int i = 0; i < ((ArrayCtorCallValue)value).Parameters.Count; i++)
                    {
                        newWithType.Arguments.Add(BuildValue(displayContext, element, ((ArrayCtorCallValue)value).Parameters[i]), null, CoreModel.ParameterMode.Positional);
                    }
                    result = newWithType;
                    break;

                case ValueKind.SubArray:
                    CoreModel.ArgumentsNode slice = new CoreModel.ArgumentsNode();
                    // The sliced target, then each index in order.
                    slice.Target = BuildValue(displayContext, element, ((SubArrayValue)value).Self);
                    for (int i = 0; i < ((SubArrayValue)value).Parameters.Count; i++)
                    {
                        slice.Add(BuildValue(displayContext, element, ((SubArrayValue)value).Parameters[i]));
                    }
                    result = slice;
                    break;

                case ValueKind.Coalesce:
                    CoreModel.CompositeValue coalesceValue = new CoreModel.CompositeValue();
                    for (int i = 0; i < ((CoalesceValue)value).Parameters.Count; i++)
                    {
                        coalesceValue.Arguments.Add(BuildValue(displayContext, element, ((CoalesceValue)value).Parameters[i]), null, CoreModel.ParameterMode.Positional);
                    }
                    // The operands are resolved together in the display context's scope; a failure
                    // returns null.
                    if (!Context.ResolveCoalesce(GetScope(displayContext), coalesceValue))
                        return null;
                    result = coalesceValue;
                    break;

                case ValueKind.New:
                    // A new becomes an object-initializer call whose Self is the bare type.
                    // Positional arguments are added first, then named ones.
                    CoreModel.CallNode newProcCtorResult = new CoreModel.CallNode();
                    newProcCtorResult.CallKind = CoreModel.CallKind.ObjectInitializer;
                    CoreModel.TypeReference type2 = UnwrapType(((NewValue)value).Type);
                    newProcCtorResult.Self = new CoreModel.LocalVariableExpression(null, type2);
                    for (int i = 0; i < ((NewValue)value).Parameters.Count; i++)
                    {
                        newProcCtorResult.Parameters.Add(BuildValue(displayContext, element, ((NewValue)value).Parameters[i]), null, CoreModel.ParameterMode.Positional);
                    }
                    if (((NewValue)value).NamedArguments != null && ((NewValue)value).NamedArguments.Length > 0)
                    {
                        newProcCtorResult.NamedArguments = new CoreModel.NamedArgumentList();
                        for (int i = 0; i < ((NewValue)value).NamedArguments.Length; i++)
                        {
                            CoreModel.NamedArgument argument = newProcCtorResult.NamedArguments.Add();
                            argument.Initialize(((NewValue)value).NamedArguments[i].Key, null);
                            argument.Value = BuildValue(displayContext, element, ((NewValue)value).NamedArguments[i].Value);
                        }
                    }
                    // Delegate types go through CheckDelegateCreation and others through
                    // CheckCall; a failed check returns null.
                    if (type2 != null && type2.IsDelegate)
                    {
                        if (!FrontEnd.CallBinder.CheckDelegateCreation(Context, GetScope(displayContext), newProcCtorResult))
                            return null;
                    }
                    else if (!FrontEnd.CallBinder.CheckCall(Context, GetScope(displayContext), newProcCtorResult))
                        return null;
                    result = newProcCtorResult;
                    break;

                case ValueKind.Proc:
                    CoreModel.CallNode procResult = new CoreModel.CallNode();
                    procResult.CallKind = CoreModel.CallKind.Procedure;
                    procResult.Self = BuildValue(displayContext, element, ((ProcValue)value).Self);
                    // The name is kept even when a method is bound, so an unbound call can be
                    // resolved by name.
                    procResult.SetName(((ProcValue)value).Name, null);
                    if (((ProcValue)value).Method != null)
                        procResult.Method = ((MethodAdapter)((ProcValue)value).Method).Method;
                    for (int i = 0; i < ((ProcValue)value).Parameters.Count; i++)
                    {
                        // A missing argument becomes a nil literal. Each argument is resolved in
                        // the display context's scope before it is added, and a failure returns
                        // null.
                        CoreModel.ExpressionNode param = BuildValue(displayContext, element, ((ProcValue)value).Parameters[i]);
                        if (param == null) param = new CoreModel.LiteralNode();
                        if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref param))
                            return null;
                        procResult.Parameters.Add(param, null, CoreModel.ParameterMode.Positional);
                    }
                    // With a bound method the argument count must equal its parameter count
                    // exactly: for a method with three parameters, two arguments throw.
                    if (procResult.Method != null && procResult.Parameters.Count != procResult.Method.ParameterCount)
                        throw new CirrusException(Resources.EcNoOverloadedWithTheseParameters1);
                    if (((ProcValue)value).GenericParameters != null && ((ProcValue)value).GenericParameters.Length > 0)
                    {
                        procResult.Parameters.GenericArguments = new List<CoreModel.TypeReference>();
                        for (int i = 0; i < ((ProcValue)value).GenericParameters.Length; i++)
                        {
                            procResult.Parameters.GenericArguments.Add(UnwrapType(((ProcValue)value).GenericParameters[i]));
                        }
                    }
                    if (procResult.Method != null)
                    {
                        // SelfType comes from a type-reference receiver or from the receiver's
                        // type. A static method then drops the receiver, and the result type is
                        // the return type with the call's generic arguments substituted.
                        if (procResult.Self != null)
                            procResult.SelfType = procResult.Self.ValueKind == CoreModel.ValueKind.TypeReference ? ((CoreModel.LocalVariableExpression)procResult.Self).Type : Context.GetArgumentType(displayContext, procResult.Self);
                        if (procResult.Method.IsStatic)
                            procResult.Self = null;
                        procResult.ResultType = Context.SubstituteGenericParameters(procResult.SelfType, procResult.Parameters.GenericArguments, procResult.Method.ReturnParameter.Type);
                    }
                    if (((ProcValue)value).Inherited)
                    {
                        // An inherited call without a bound method is resolved later by name, on
                        // the parent of the receiver's type.
                        if (procResult.Method == null)
                        {
                            procResult.SelfType = (procResult.Self.ValueKind == CoreModel.ValueKind.TypeReference) ? ((CoreModel.LocalVariableExpression)procResult.Self).Type : Context.GetArgumentType(displayContext, procResult.Self);
                            if (procResult.SelfType != null)
                                procResult.SelfType = procResult.SelfType.ParentType;
                        }
                        procResult.IsExplicitCall = true;
                        procResult.IsInherited = true; /* mark value as being retrieved is an explicit inherited call */
                        if (procResult.Method != null)
                        {
                            // if self is used, look the method up in the parent type
                            CoreModel.TypeReference parentType = procResult.Method.DeclaringType.ParentType;
                            if (parentType != null && procResult.Self != null && procResult.Self.ValueKind == CoreModel.ValueKind.Self)
                            {
                                // Inherited members are searched, including non-public ones when
                                // the parent is a class. Constructors and methods are collected by
                                // separate calls, methods by the bound method's UpperName. The
                                // candidates are filtered by type arguments, and the first
                                // remaining one replaces the method; with none left, the method
                                // stays as it was.
                                CoreModel.MethodList candidates = new CoreModel.MethodList();
                                CoreModel.TypeFindMethodsMask filter = CoreModel.TypeFindMethodsMask.Inherited;
                                if (parentType.Kind == CoreModel.TypeKind.Class)
                                    filter |= CoreModel.TypeFindMethodsMask.NonPublic;
                                if (procResult.Method.MethodKind == CoreModel.MethodKind2.Constructor)
                                    parentType.GetConstructors(filter, candidates);
                                else
                                    parentType.GetMethods(filter, procResult.Method.UpperName, candidates);
                                Context.FilterByTypeArguments(null, procResult.Method.DeclaringType.SelfType, candidates, procResult.Method, null);
                                if (candidates.Count != 0)
                                    procResult.Method = candidates.GetItem(0);
                            }
                        }
                    }
                    // The finished call is checked in the display context's scope; a failure
                    // returns null.
                    if (!FrontEnd.CallBinder.CheckCall(Context, GetScope(displayContext), procResult))
                        return null;
                    // Taken on a nil-safe receiver (x:M), a value type's result is nullable, as the parser types it.
                    if (procResult.Self is CoreModel.AssignmentTarget && procResult.ResultType != null && procResult.ResultType.IsValueType && !procResult.ResultType.IsNullable)
                        ((CoreModel.AssignmentTarget)procResult.Self).NullableResultType = new CoreModel.NullableType(Context, Context.NullableTypeMarker, procResult.ResultType);
                    result = procResult;
                    break;

                default:
                    throw new CirrusException(Resources.FormatResource03(value.Kind.ToString(), value));
            }
            // Every case that breaks out of the switch gets CurrentPosition as its position; the
            // cases that return from inside the switch do not.
            result.Position.Assign(currentPosition);
            return result;
        }

        /// <summary>
        /// Builds the compiler node for an aspect statement under parent, dispatching on Kind.
        /// placeholder is the node a PlaceHolder statement is replaced with, and it is handed down
        /// to every nested statement. The statement's overflow-check flag is copied onto the node
        /// it produced.
        /// </summary>
        internal CodeModel.ElementBase2 BuildStatement(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, Statement statement, CodeModel.ElementBase2 placeholder)
        {
            if (statement == null)
                return null;

            CodeModel.ElementBase2 element;
            switch (statement.Kind)
            {
                case StatementKind.PlaceHolder:
                    // The placeholder node itself is returned. With a null placeholder the result
                    // is null, which BuildBegin skips.
                    element = placeholder;
                    break;
                case StatementKind.Begin:
                    element = BuildBegin(parent, displayContext, (BeginStatement)statement, placeholder);
                    break;
                case StatementKind.Break:
                    element = new global::BreakStatement(parent);
                    break;
                case StatementKind.Continue:
                    element = new global::ContinueStatement(parent);
                    break;
                case StatementKind.Exit:
                    element = BuildExit(parent, displayContext, (ExitStatement)statement);
                    break;
                case StatementKind.Assignment:
                    element = BuildAssignment(parent, displayContext, (AssignmentStatement)statement);
                    break;
                case StatementKind.Raise:
                    element = BuildRaise(parent, displayContext, (RaiseStatement)statement);
                    break;
                case StatementKind.If:
                    element = BuildIf(parent, displayContext, (IfStatement)statement, placeholder);
                    break;
                case StatementKind.Repeat:
                    element = BuildRepeat(parent, displayContext, (RepeatStatement)statement, placeholder);
                    break;
                case StatementKind.While:
                    element = BuildWhile(parent, displayContext, (WhileStatement)statement, placeholder);
                    break;
                case StatementKind.Try:
                    element = BuildTry(parent, displayContext, (TryStatement)statement, placeholder);
                    break;
                case StatementKind.Case:
                    element = BuildCase(parent, displayContext, (CaseStatement)statement, placeholder);
                    break;
                case StatementKind.Locking:
                    element = BuildLocking(parent, displayContext, (LockingStatement)statement, placeholder);
                    break;
                case StatementKind.Using:
                    element = BuildUsing(parent, displayContext, (UsingStatement)statement, placeholder);
                    break;
                case StatementKind.With:
                    element = BuildWith(parent, displayContext, (WithStatement)statement, placeholder);
                    break;
                case StatementKind.For:
                    element = BuildFor(parent, displayContext, (ForStatement)statement, placeholder);
                    break;
                case StatementKind.ForIn:
                    element = BuildForIn(parent, displayContext, (ForInStatement)statement, placeholder);
                    break;
                default:
                    throw new CirrusException(Resources.FormatResource13(statement.Kind, statement));
            }
            // A null element, such as a missing placeholder, gets no flag.
            if (element != null)
                element.OverflowChecks = statement.OverflowCheck ? 1u : 0u;
            return element;
        }

        /// <summary>
        /// Builds a for-in loop node. Data is set to the statement and the loop variable is
        /// attached before any value or body is built, so BuildValue calls from inside find it by
        /// walking Parent. A source that fails to resolve or check throws with the source value in
        /// the message.
        /// </summary>
        private CodeModel.ElementBase2 BuildForIn(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, ForInStatement statement, CodeModel.ElementBase2 placeholder)
        {
            NegatedConditional fiiItem = new NegatedConditional(parent);
            fiiItem.Data = statement;

            CodeModel.ArgumentItem cbIn1 = new CodeModel.ArgumentItem(); // iterator variable
            cbIn1.Position.Assign(currentPosition);
            cbIn1.Type = UnwrapType(statement.Type);
            cbIn1.Name = statement.Name;
            cbIn1.NormalizedName = CoreModel.Helpers.NormalizeTypeName(statement.Name);
            fiiItem.Body = cbIn1;

            // Matching is stored as IsNegated, which ToCirrusStatement passes back in the same
            // position of ForInStatement.
            fiiItem.IsNegated = statement.Matching;

            CoreModel.ExpressionNode in1 = BuildValue(displayContext, fiiItem, statement.Source);   // list or enumerator
            // ResolveValueRef's GetScope call refreshes currentScope, which Check then uses. Every
            // Build helper below runs the two steps in this order.
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref in1))
                throw new CirrusException(Resources.FormatResource04(statement.Source));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, in1))
                throw new CirrusException(Resources.FormatResource04(statement.Source));

            fiiItem.Guard = in1;
            // Right wraps the loop variable; the ForInLocalVar and NamedLocalValue lookups of
            // BuildValue return it.
            fiiItem.Right = new CoreModel.ExpressionWrapper(cbIn1);

            // The optional index variable becomes Tail, and Alternative wraps it for lookups.
            if (statement.IndexName != null)
            {
                cbIn1 = new CodeModel.ArgumentItem();
                cbIn1.Position.Assign(currentPosition);
                cbIn1.Type = UnwrapType(statement.IndexType);
                cbIn1.Name = statement.IndexName;
                cbIn1.NormalizedName = CoreModel.Helpers.NormalizeTypeName(statement.IndexName);
                fiiItem.Tail = cbIn1;

                fiiItem.Alternative = new CoreModel.ExpressionWrapper(cbIn1); // loop-local index variable
            }
            // The body is built last, once every variable it may refer to is in place.
            fiiItem.Code = BuildStatement(fiiItem, displayContext, statement.Body, placeholder);
            return fiiItem;
        }

        /// <summary>
        /// Builds a counting for loop: Condition holds the start value, Left the end value, Result
        /// the optional step and IsSimple the downto flag, the layout ToCirrusStatement reads back.
        /// The loop variable is attached before any value is built, so references to it resolve
        /// through the For case of BuildValue.
        /// </summary>
        private CodeModel.ElementBase2 BuildFor(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, ForStatement statement, CodeModel.ElementBase2 placeholder)
        {
            ConditionalNode forItem = new ConditionalNode(parent);
            forItem.Data = statement;

            CodeModel.ArgumentItem cb1 = new CodeModel.ArgumentItem(); // iterator variable
            cb1.Position.Assign(currentPosition);
            cb1.Type = UnwrapType(statement.Type);
            cb1.Name = statement.Name;
            cb1.NormalizedName = CoreModel.Helpers.NormalizeTypeName(statement.Name);
            forItem.Body = cb1;
            forItem.Right = new CoreModel.ExpressionWrapper(cb1); // loop-local iterator variable

            CoreModel.ExpressionNode start = BuildValue(displayContext, forItem, statement.Start);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref start))
                throw new CirrusException(Resources.FormatResource04(statement.Start));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, start))
                throw new CirrusException(Resources.FormatResource04(statement.Start));
            forItem.Condition = start;
            CoreModel.ExpressionNode end = BuildValue(displayContext, forItem, statement.End);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref end))
                throw new CirrusException(Resources.FormatResource04(statement.End));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, end))
                throw new CirrusException(Resources.FormatResource04(statement.End));
            forItem.Left = end;
            // With no step, Result stays unset, and ToCirrusStatement turns that into a nil step.
            if (statement.Step != null)
            {
                CoreModel.ExpressionNode step = BuildValue(displayContext, forItem, statement.Step);
                if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref step))
                    throw new CirrusException(Resources.FormatResource04(statement.Step));
                if (!FrontEnd.CallBinder.Check(Context, currentScope, step))
                    throw new CirrusException(Resources.FormatResource04(statement.Step));
                forItem.Result = step;
            }
            forItem.IsSimple = statement.Downto;
            forItem.Code = BuildStatement(forItem, displayContext, statement.Body, placeholder);
            return forItem;
        }

        /// <summary>
        /// Each item's value is built and checked in order, and the item is added as a variable of
        /// the block. An item's Data lets WithLocalVar values in the body find it. After the body
        /// is built, the block is lowered with the With token and the Data links are cleared.
        /// </summary>
        private CodeModel.ElementBase2 BuildWith(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, WithStatement statement, CodeModel.ElementBase2 placeholder)
        {
            StatementBlock withItem = new StatementBlock(parent);
            withItem.Data = statement;

            for (int i = 0; i < statement.Items.Count; i++)
            {
                WithItem item = statement.Items[i];
                CodeModel.ArgumentItem cb1 = new CodeModel.ArgumentItem();
                cb1.Position.Assign(currentPosition);
                cb1.Type = UnwrapType(item.Type);
                cb1.Name = item.Name;
                cb1.NormalizedName = CoreModel.Helpers.NormalizeTypeName(item.Name);
                cb1.Data = item;
                CoreModel.ExpressionNode val = BuildValue(displayContext, withItem, item.Value);
                if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref val))
                    throw new CirrusException(Resources.FormatResource04(item.Value));
                if (!FrontEnd.CallBinder.Check(Context, currentScope, val))
                    throw new CirrusException(Resources.FormatResource04(item.Value));
                cb1.Value = val;
                withItem.Add(cb1);
            }
            withItem.Code = BuildStatement(withItem, displayContext, statement.Body, placeholder);
            ExpressionVerifier.LowerSpecialCall(Context, GetScope(displayContext), Tokens.TokenKind.With, withItem);
            // Cleared only after lowering; from here on, WithLocalVar lookups into this block
            // fail.
            for (int i = 0; i < statement.Items.Count; i++)
                withItem[i].Data = null;
            return withItem;
        }

        /// <summary>
        /// The selector is built first and the else branch before the items. A value that resolves
        /// to a range is stored as Low and High; any other value is stored as Low alone.
        /// </summary>
        private CodeModel.ElementBase2 BuildCase(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, CaseStatement statement, CodeModel.ElementBase2 placeholder)
        {
            global::ExprNodeF caseItem = new global::ExprNodeF(parent);
            caseItem.Data = statement;
            CoreModel.ExpressionNode what = BuildValue(displayContext, caseItem, statement.What);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref what))
                throw new CirrusException(Resources.FormatResource04(statement.What));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, what))
                throw new CirrusException(Resources.FormatResource04(statement.What));
            caseItem.Selector = what;
            caseItem.CaseMode = Core.Visibility2.Both;
            caseItem.ElseCode = BuildStatement(caseItem, displayContext, statement.Else, placeholder);
            for (int i = 0; i < statement.Items.Count; i++)
            {
                global::CaseBranch item = caseItem.Add();
                CaseItem ci = statement.Items[i];
                item.Code = BuildStatement(caseItem, displayContext, ci.Body, placeholder);
                for (int j = 0; j < ci.Values.Count; j++)
                {
                    global::CaseClause literal = item.Add();
                    what = BuildValue(displayContext, caseItem, ci.Values[j]);
                    if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref what))
                        throw new CirrusException(Resources.FormatResource04(ci.Values[j]));
                    if (!FrontEnd.CallBinder.Check(Context, currentScope, what))
                        throw new CirrusException(Resources.FormatResource04(ci.Values[j]));
                    if (what != null && what.ValueKind == CoreModel.ValueKind.Range)
                    {
                        literal.Low = ((CoreModel.BinaryExpression)what).Left;
                        literal.High = ((CoreModel.BinaryExpression)what).Right;
                    }
                    else
                        literal.Low = what;
                }
            }
            return caseItem;
        }

        /// <summary>
        /// A using block holds exactly one variable, item 0, which UsingLocalVar lookups rely on.
        /// After the body is built, the block is lowered with the Using token.
        /// </summary>
        private CodeModel.ElementBase2 BuildUsing(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, UsingStatement statement, CodeModel.ElementBase2 placeholder)
        {
            StatementBlock usingItem = new StatementBlock(parent);
            usingItem.Data = statement;
            CodeModel.ArgumentItem cb1 = new CodeModel.ArgumentItem();
            cb1.Position.Assign(currentPosition);
            cb1.Type = UnwrapType(statement.Type);
            cb1.Name = statement.Name;
            cb1.NormalizedName = CoreModel.Helpers.NormalizeTypeName(statement.Name);
            CoreModel.ExpressionNode val = BuildValue(displayContext, usingItem, statement.Value);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref val))
                throw new CirrusException(Resources.FormatResource04(statement.Value));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, val))
                throw new CirrusException(Resources.FormatResource04(statement.Value));
            cb1.Value = val;
            usingItem.Add(cb1);

            usingItem.Code = BuildStatement(usingItem, displayContext, statement.Body, placeholder);
            ExpressionVerifier.LowerSpecialCall(Context, GetScope(displayContext), Tokens.TokenKind.Using, usingItem);
            return usingItem;
        }

        /// <summary>
        /// Built like a using block, with one variable at item 0 for LockingLocalVar lookups, and
        /// lowered with the Locking token.
        /// </summary>
        private CodeModel.ElementBase2 BuildLocking(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, LockingStatement statement, CodeModel.ElementBase2 placeholder)
        {
            StatementBlock lockingItem = new StatementBlock(parent);
            lockingItem.Data = statement;
            CodeModel.ArgumentItem cb1 = new CodeModel.ArgumentItem();
            cb1.Position.Assign(currentPosition);
            cb1.Type = UnwrapType(statement.Type);
            cb1.Name = statement.Name;
            cb1.NormalizedName = CoreModel.Helpers.NormalizeTypeName(statement.Name);
            CoreModel.ExpressionNode val = BuildValue(displayContext, lockingItem, statement.Value);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref val))
                throw new CirrusException(Resources.FormatResource04(statement.Value));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, val))
                throw new CirrusException(Resources.FormatResource04(statement.Value));
            cb1.Value = val;
            lockingItem.Add(cb1);

            lockingItem.Code = BuildStatement(lockingItem, displayContext, statement.Body, placeholder);
            ExpressionVerifier.LowerSpecialCall(Context, GetScope(displayContext), Tokens.TokenKind.Locking, lockingItem);
            return lockingItem;
        }

        /// <summary>
        /// Body, Finally and FinallyAfter go to Code, Second and First. Each except handler gets
        /// its own ExceptItem whose Data is the handler statement, for ExceptLocalVar lookups. Its
        /// condition is built with that ExceptItem as element.
        /// </summary>
        private CodeModel.ElementBase2 BuildTry(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, TryStatement statement, CodeModel.ElementBase2 placeholder)
        {
            PairNode tryItem = new PairNode(parent);
            tryItem.Data = statement;

            tryItem.Code = BuildStatement(tryItem, displayContext, statement.Body, placeholder);
            tryItem.Second = BuildStatement(tryItem, displayContext, statement.Finally, placeholder);
            tryItem.First = BuildStatement(tryItem, displayContext, statement.FinallyAfter, placeholder);
            // First's parent is set explicitly, so a walk upward from inside it reaches the try
            // node.
            if (tryItem.First != null)
                tryItem.First.Parent = tryItem;

            if (statement.Except != null)
            {
                tryItem.Symbol = new global::Symbol2(tryItem);
                for (int i = 0; i < statement.Except.Count; i++)
                {
                    global::ExceptItem exceptItem = tryItem.Symbol.Add();
                    exceptItem.Data = statement.Except[i];
                    CoreModel.ExpressionNode condition = BuildValue(displayContext, exceptItem, statement.Except[i].Condition);
                    if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref condition))
                        throw new CirrusException(Resources.FormatResource04(statement.Except[i].Condition));
                    if (!FrontEnd.CallBinder.Check(Context, currentScope, condition))
                        throw new CirrusException(Resources.FormatResource04(statement.Except[i].Condition));
                    exceptItem.Condition = condition;
                    exceptItem.ExceptionType = UnwrapType(statement.Except[i].Type);
                    // A named exception variable is declared before the handler body is built and
                    // takes the handler's exception type, so NamedLocalValue and ExceptLocalVar
                    // lookups from the body find it.
                    if (statement.Except[i].Name != null)
                    {
                        CodeModel.ArgumentItem name = new CodeModel.ArgumentItem();
                        exceptItem.ExceptionVariable = new CoreModel.ExpressionWrapper(name);
                        name.Name = statement.Except[i].Name;
                        name.NormalizedName = CoreModel.Helpers.NormalizeTypeName(name.Name);
                        name.Type = exceptItem.ExceptionType;
                    }
                    exceptItem.Code = BuildStatement(exceptItem, displayContext, statement.Except[i].Body, placeholder);
                    // Each handler copies the try statement's overflow flag, because
                    // BuildStatement sets the flag only on the try node it returns.
                    exceptItem.OverflowChecks = statement.OverflowCheck ? 1u : 0u;
                }
            }

            return tryItem;
        }

        /// <summary>
        /// The condition is built and checked before the body; the body's parent is then set
        /// explicitly to the loop node.
        /// </summary>
        private CodeModel.ElementBase2 BuildWhile(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, WhileStatement statement, CodeModel.ElementBase2 placeholder)
        {
            WrappedOperand whileItem = new WrappedOperand(parent);
            whileItem.Data = statement;
            CoreModel.ExpressionNode condition = BuildValue(displayContext, whileItem, statement.Condition);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref condition))
                throw new CirrusException(Resources.FormatResource04(statement.Condition));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, condition))
                throw new CirrusException(Resources.FormatResource04(statement.Condition));
            whileItem.Value = condition;
            whileItem.Code = BuildStatement(whileItem, displayContext, statement.Body, placeholder);
            if (whileItem.Code != null) whileItem.Code.Parent = whileItem;
            return whileItem;
        }

        /// <summary>
        /// The condition is built and checked before the body, as in BuildWhile.
        /// </summary>
        private CodeModel.ElementBase2 BuildRepeat(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, RepeatStatement statement, CodeModel.ElementBase2 placeholder)
        {
            StateExpression repeatItem = new StateExpression(parent);
            repeatItem.Data = statement;
            CoreModel.ExpressionNode condition = BuildValue(displayContext, repeatItem, statement.Condition);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref condition))
                throw new CirrusException(Resources.FormatResource04(statement.Condition));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, condition))
                throw new CirrusException(Resources.FormatResource04(statement.Condition));
            repeatItem.Value = condition;
            repeatItem.Code = BuildStatement(repeatItem, displayContext, statement.Body, placeholder);
            return repeatItem;
        }

        /// <summary>
        /// The condition is built and checked first; either branch may be missing and then stays
        /// null.
        /// </summary>
        private CodeModel.ElementBase2 BuildIf(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, IfStatement statement, CodeModel.ElementBase2 placeholder)
        {
            global::ExprNodeC ifItem = new global::ExprNodeC(parent);
            ifItem.Data = statement;
            CoreModel.ExpressionNode condition = BuildValue(displayContext, ifItem, statement.Condition);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref condition))
                throw new CirrusException(Resources.FormatResource04(statement.Condition));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, condition))
                throw new CirrusException(Resources.FormatResource04(statement.Condition));
            ifItem.Condition = condition;
            ifItem.TrueCode = BuildStatement(ifItem, displayContext, statement.TrueCode, placeholder);
            ifItem.FalseCode = BuildStatement(ifItem, displayContext, statement.FalseCode, placeholder);
            return ifItem;
        }

        /// <summary>
        /// The raised value is optional, and a null value leaves Exception null. Otherwise it is
        /// resolved, checked and coerced to the display context's result type, as BuildExit does
        /// with the exit value.
        /// </summary>
        private CodeModel.ElementBase2 BuildRaise(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, RaiseStatement statement)
        {
            global::ExprNodeD raiseItem = new global::ExprNodeD(parent);
            raiseItem.Data = statement;
            // Filled only when nothing has set it yet, so a scope left from earlier building is
            // kept until GetScope runs again.
            if (currentScope == null) currentScope = GetScope(displayContext);
            CoreModel.ExpressionNode exception = BuildValue(displayContext, raiseItem, statement.RaiseValue);
            if (exception != null)
            {
                if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref exception))
                    throw new CirrusException(Resources.FormatResource04(statement.RaiseValue));
                if (!FrontEnd.CallBinder.Check(Context, currentScope, exception))
                    throw new CirrusException(Resources.FormatResource04(statement.RaiseValue));
                if (!Context.CoerceExpression(currentScope, displayContext.GetResultType(), ref exception))
                    throw new CirrusException(Resources.FormatResource04(statement.RaiseValue));
            }
            raiseItem.Exception = exception;
            return raiseItem;
        }

        /// <summary>
        /// The target is built first, then the source. The source is coerced to the target's type
        /// when there is a target, and a null source throws even after every check passed.
        /// </summary>
        private CodeModel.ElementBase2 BuildAssignment(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, AssignmentStatement statement)
        {
            global::AssignNode assItem = new global::AssignNode(parent);
            assItem.Data = statement;
            if (currentScope == null) currentScope = GetScope(displayContext);
            CoreModel.ExpressionNode source = BuildValue(displayContext, assItem, statement.Dest);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref source))
                throw new CirrusException(Resources.FormatResource04(statement.Dest));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, source))
                throw new CirrusException(Resources.FormatResource04(statement.Dest));
            assItem.Target = source;

            source = BuildValue(displayContext, assItem, statement.Source);
            if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref source))
                throw new CirrusException(Resources.FormatResource04(statement.Source));
            if (!FrontEnd.CallBinder.Check(Context, currentScope, source))
                throw new CirrusException(Resources.FormatResource04(statement.Source));
            if (assItem.Target != null && !Context.CoerceExpression(currentScope, Context.GetArgumentType(displayContext, assItem.Target), ref source))
                throw new CirrusException(Resources.FormatResource04(statement.Source));
            if (source == null)
                throw new CirrusException("Invalid value in assignment");
            assItem.Source = source;
            return assItem;
        }

        /// <summary>
        /// Without an exit value the node carries none. Otherwise the value is resolved, checked
        /// and coerced to the display context's result type.
        /// </summary>
        private CodeModel.ElementBase2 BuildExit(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, ExitStatement statement)
        {
            global::ReferenceTemp exitItem = new global::ReferenceTemp(parent);
            exitItem.Data = statement;
            if (currentScope == null) currentScope = GetScope(displayContext);
            if (statement.ExitValue != null)
            {
                CoreModel.ExpressionNode exception = BuildValue(displayContext, exitItem, statement.ExitValue);
                if (!FrontEnd.ValueResolver.ResolveValueRef(Context, GetScope(displayContext), ref exception))
                    throw new CirrusException(Resources.FormatResource04(statement.ExitValue));
                if (!FrontEnd.CallBinder.Check(Context, currentScope, exception))
                    throw new CirrusException(Resources.FormatResource04(statement.ExitValue));
                if (!Context.CoerceExpression(currentScope, displayContext.GetResultType(), ref exception))
                    throw new CirrusException(Resources.FormatResource04(statement.ExitValue));
                exitItem.Value = exception;
            }
            return exitItem;
        }

        /// <summary>
        /// Locals are declared on the block before any statement is built, so BeginLocalVar and
        /// NamedLocalValue lookups from those statements find them. Each declaration gets its own
        /// ArgumentItem carrying name, type and normalized name.
        /// </summary>
        private CodeModel.ElementBase2 BuildBegin(CodeModel.ElementBase2 parent, CoreModel.DisplayContext displayContext, BeginStatement statement, CodeModel.ElementBase2 placeholder)
        {
            global::BlockNode2 beginItem = new global::BlockNode2(parent);
            beginItem.Data = statement;
            if (statement.Locals != null)
            {
                for (int i = 0; i < statement.Locals.Count; i++)
                {
                    global::LocalDeclaration beginItemValue = beginItem.Locals.Add();
                    beginItemValue.Name = statement.Locals[i].Name;
                    beginItemValue.DeclaredType = UnwrapType(statement.Locals[i].Type);
                    beginItemValue.Declaration = new CoreModel.ExpressionWrapper();
                    beginItemValue.Declaration.Variable = new CodeModel.ArgumentItem();
                    beginItemValue.Declaration.Variable.Type = beginItemValue.DeclaredType;
                    beginItemValue.Declaration.Variable.Name = beginItemValue.Name;
                    beginItemValue.Declaration.Variable.NormalizedName = CoreModel.Helpers.NormalizeTypeName(beginItemValue.Name);
                }
            }
            for (int i = 0; i < statement.Count; i++)
            {
                CodeModel.ElementBase2 seq = BuildStatement(beginItem, displayContext, statement[i], placeholder);
                // A null result is skipped only for a PlaceHolder; any other null aborts the whole
                // block, and the caller receives null.
                if (seq == null)
                {
                    if (statement[i] != null && statement[i].Kind == StatementKind.PlaceHolder)
                        continue;
                    else
                        return null;
                }
                // Each built statement is reparented to the block before it is added.
                seq.Parent = beginItem;
                beginItem.Add(seq);
            }
            return beginItem;
        }

        /// <summary>
        /// Resolves the scope of a class with no member context and keeps it as currentScope.
        /// </summary>
        internal ScopeContext GetScope(CoreModel.ClassSymbol type)
        {
            currentScope = ScopeContext.Resolve(Context, type, null);
            return currentScope;
        }

        /// <summary>
        /// Resolves the scope of the display context and keeps it as currentScope, which the Build
        /// helpers hand to CallBinder.Check right after.
        /// </summary>
        private ScopeContext GetScope(CoreModel.DisplayContext displayContext)
        {
            currentScope = ScopeContext.Resolve(Context, displayContext.Scope, displayContext);
            return currentScope;
        }

        ///////////////////////////////////////////////////////////////////////
        // IServices interface impl

        public CoreModel.SourceLocation CurrentPosition
        {
            get
            {
                return currentPosition;
            }
            // Set by the caller before building; later BuildValue results, loop variables and
            // created types take their position from it.
            set
            {
                currentPosition = value;
            }
        }

        /// <summary>
        /// The one-argument overloads report at CurrentPosition by passing a null location.
        /// </summary>
        public void EmitError(string message)
        {
            EmitError(null, message);
        }

        public void EmitWarning(string message)
        {
            EmitWarning(null, message);
        }

        public void EmitHint(string message)
        {
            EmitHint(null, message);
        }

        /// <summary>
        /// The location's file and start and end row and column are copied into a fresh position;
        /// without a location, CurrentPosition is copied. An error also sets HasFatalError, which
        /// warnings and hints below do not. A null message throws ArgumentNullException.
        /// </summary>
        public void EmitError(IPosition location, string message)
        {
            if (message == null) throw new ArgumentNullException("Message");
            CoreModel.SourcePosition position = new CoreModel.SourcePosition();
            if (location != null)
            {
                position.File = location.File;
                position.StartColumn = location.StartCol;
                position.StartRow = location.StartRow;
                position.EndColumn = location.EndCol;
                position.EndLine = location.EndRow;
            }
            else
                position.Assign(CurrentPosition);
            Context.ReportError(position, Metadata.OpCode.AspectError, message);
            Context.HasFatalError = true;
        }

        /// <summary>
        /// Positioned like EmitError, reported as an aspect warning; the project does not fail.
        /// </summary>
        public void EmitWarning(IPosition location, string message)
        {
            if (message == null) throw new ArgumentNullException("Message");
            CoreModel.SourcePosition position = new CoreModel.SourcePosition();
            if (location != null)
            {
                position.File = location.File;
                position.StartColumn = location.StartCol;
                position.StartRow = location.StartRow;
                position.EndColumn = location.EndCol;
                position.EndLine = location.EndRow;
            }
            else
                position.Assign(CurrentPosition);
            Context.ReportIssue(position, Metadata.ElementType.AspWarning, message);
        }

        /// <summary>
        /// Positioned like EmitError, reported as an aspect hint; the project does not fail.
        /// </summary>
        public void EmitHint(IPosition location, string message)
        {
            if (message == null) throw new ArgumentNullException("Message");
            CoreModel.SourcePosition position = new CoreModel.SourcePosition();
            if (location != null)
            {
                position.File = location.File;
                position.StartColumn = location.StartCol;
                position.StartRow = location.StartRow;
                position.EndColumn = location.EndCol;
                position.EndLine = location.EndRow;
            }
            else
                position.Assign(CurrentPosition);
            Context.ReportNotice(position, Metadata.SignatureFlags.AspectHint, message);
        }

        /// <summary>
        /// Creates a top-level type in the source file of the current position, or in the project's
        /// first source file when the position names no file or that file is not found. The type is
        /// registered as deferred, which throws when DeferredTypes is null. Kind sets value-type,
        /// sealed or interface flags and the parent type, and every accepted kind marks the type as
        /// generated.
        /// </summary>
        public ITypeDefinition CreateTypeDefinition(String @namespace, String name, TypeDefKind kind)
        {
            if (@namespace == null) throw new ArgumentNullException("namespace");
            if (name == null) throw new ArgumentNullException("name");

            CoreModel.ClassSymbol base0;
            object presentation = null;
            CoreModel.SourcePosition currentSpan = new CoreModel.SourcePosition();
            if (currentPosition != null) currentSpan.Assign(currentPosition);
            if (currentPosition != null && currentSpan.File != null)
            {
                Session unit = null;
                Context.SourceFilesByName.TryGetValue(currentSpan.File, out unit);
                presentation = unit;
            }
            if (presentation == null)
                presentation = Context.SourceFiles[0];

            if (kind == TypeDefKind.Enum)
                base0 = new CoreModel.EnumTypeElement(presentation, Context);
            else
                base0 = new CoreModel.ClassSymbol(presentation, Context);

            // A non-empty namespace is normalized and registered in ProjectsByNamespace, so
            // ParseTypeName later treats it as a namespace. Namespace A.B and name C give full
            // name A.B.C; an empty namespace leaves just the name.
            if (!"".Equals(@namespace))
            {
                string normalizedNamespace = CoreModel.Helpers.NormalizeTypeName(@namespace);
                if (!Context.ProjectsByNamespace.ContainsKey(normalizedNamespace))
                    Context.ProjectsByNamespace.Add(normalizedNamespace, Context);
                base0.SetNames(@namespace + "." + name, null);
            }
            else
                base0.SetNames(name, null);

            // Registration happens before the kind is checked, so a kind that throws below leaves
            // the type in DeferredTypes.
            RegisterDeferredType(base0);
            switch (kind)
            {
                case TypeDefKind.Class:
                    base0.IsValueType = false;
                    base0.IsGenerated = true;
                    base0.ParentType = Context.FObjectTypeDef;
                    break;
                case TypeDefKind.Sealed:
                    base0.IsSealed = true;
                    base0.IsGenerated = true;
                    base0.ParentType = Context.FObjectTypeDef;
                    break;
                case TypeDefKind.ValueType:
                    base0.IsValueType = true;
                    base0.IsGenerated = true;
                    base0.ParentType = Context.FValueTypeDef;
                    break;
                case TypeDefKind.Interface:
                    base0.IsInterface = true;
                    base0.IsGenerated = true;
                    base0.ParentType = Context.FMulticastDelegateTypeDef;
                    break;
                case TypeDefKind.Enum:
                    base0.IsValueType = true;
                    base0.IsGenerated = true;
                    base0.ParentType = Context.Resolver.FindType("SYSTEM.ENUM");
                    break;
                default:
                    throw new CirrusException(Resources.FormatResource02(kind.ToString()));
            }
            return WrapType(base0) as ITypeDefinition;
        }

        private void RegisterDeferredType(CoreModel.TypeReference type)
        {
            if (Context.DeferredTypes == null)
                throw new CirrusException(Resources.MsgAspectCannotCreateNewTypesHere);

            Context.DeferredTypes.Add(type);
        }

        /// <summary>
        /// Creates a type nested in a type whose adapter is a TypeDefinitionAdapter. The new type
        /// has no source file, is added to the outer type's NestedTypes and is not registered as
        /// deferred. Flags and parent type are set per kind, as for top-level types.
        /// </summary>
        public ITypeDefinition CreateTypeDefinition(ITypeDefinition nestedIn, String name, TypeDefKind kind)
        {
            if (nestedIn == null) throw new ArgumentNullException("nestedin");
            if (name == null) throw new ArgumentNullException("name");

            CoreModel.ClassSymbol nested;
            if (kind == TypeDefKind.Enum)
                nested = new CoreModel.EnumTypeElement(null, Context);
            else
                nested = new CoreModel.ClassSymbol(null, Context);

            nested.SetNames(name, null);
            nested.NestedIn = ((TypeDefinitionAdapter)nestedIn).definition;
            ((TypeDefinitionAdapter)nestedIn).definition.NestedTypes.Add(nested);
            switch (kind)
            {
                case TypeDefKind.Class:
                    nested.IsValueType = false;
                    nested.IsGenerated = true;
                    nested.ParentType = Context.FObjectTypeDef;
                    break;
                case TypeDefKind.Sealed:
                    nested.IsSealed = true;
                    nested.IsGenerated = true;
                    nested.ParentType = Context.FObjectTypeDef;
                    break;
                case TypeDefKind.ValueType:
                    nested.IsValueType = true;
                    nested.IsGenerated = true;
                    nested.ParentType = Context.FValueTypeDef;
                    break;
                case TypeDefKind.Interface:
                    nested.IsInterface = true;
                    nested.IsGenerated = true;
                    nested.ParentType = Context.FMulticastDelegateTypeDef;
                    break;
                case TypeDefKind.Enum:
                    nested.IsValueType = true;
                    nested.IsGenerated = true;
                    nested.ParentType = Context.Resolver.FindType("SYSTEM.ENUM");
                    break;
                default:
                    throw new CirrusException(Resources.FormatResource02(kind.ToString()));
            }
            return WrapType(nested) as ITypeDefinition;
        }

        /// <summary>
        /// The bound arrays are stored as given, and the array is registered as deferred before it
        /// is wrapped.
        /// </summary>
        public IMultiDimArrayType CreateArray(IType subType, int[] lowBounds, int[] highBounds)
        {
            if (subType == null) throw new ArgumentNullException("subtype");
            if (lowBounds == null) throw new ArgumentNullException("lowbounds");
            if (highBounds == null) throw new ArgumentNullException("highbounds");

            CoreModel.ArrayType array = new CoreModel.ArrayType(null, Context, Context.FTArrayTypeDef, UnwrapType(subType));
            array.LowBounds = lowBounds;
            array.HighBounds = highBounds;
            RegisterDeferredType(array);
            return WrapType(array) as MultiDimArrayTypeAdapter;
        }

        public ISimpleArrayType CreateArray(IType subType)
        {
            if (subType == null)
                throw new ArgumentNullException("subtype");

            // once the types are resolved (a body rebuilt in the implementation pass), the element
            // type's own array, as the binder takes it for "array of T" in a body (ParseTypeName)
            if (Context.DeferredTypes == null) return WrapType(UnwrapType(subType).GetAsSimpleArray()) as ISimpleArrayType;
            // Before that point, a new array type is created and registered as deferred.
            CoreModel.TypeReference array = new CoreModel.ArrayType(null, Context, Context.FTArrayTypeDef, UnwrapType(subType));
            RegisterDeferredType(array);
            return WrapType(array) as ISimpleArrayType;
        }

        /// <summary>
        /// The number of type arguments must equal the generic type's parameter count: a type with
        /// two parameters given one argument throws. The instance comes from
        /// Context.InstantiateGeneric and is not registered as deferred.
        /// </summary>
        public IGenericInstantiationType CreateGenericInstance(IType genericType, params IType[] parameters)
        {

            if (genericType == null) throw new ArgumentNullException("generictype");
            if (parameters == null) throw new ArgumentNullException("parameters");

            CoreModel.TypeReference generic = UnwrapType(genericType);
            if (generic == null || generic.GenericParameterCount != parameters.Length)
                throw new CirrusException(Resources.FormatThreeArgMessage117(CoreModel.Helpers.GetDisplayTypeName(generic), parameters.Length, generic.GenericParameterCount));

            List<CoreModel.TypeReference> arguments = new List<CoreModel.TypeReference>();
            for (int i = 0; i < parameters.Length; i++)
                arguments.Add(UnwrapType(parameters[i]));
            return WrapType(Context.InstantiateGeneric(generic, arguments)) as IGenericInstantiationType;
        }

        /// <summary>
        /// Creates the wrapper type, registers it as deferred and returns its adapter; the pointer
        /// and reference factories below work the same way.
        /// </summary>
        public IModifiedType CreateModifiedType(IType modified, IType modifier)
        {
            if (modified == null) throw new ArgumentNullException("modified");
            if (modifier == null) throw new ArgumentNullException("modifier");

            CoreModel.ModifiedType modifiedType = new CoreModel.ModifiedType(Context, UnwrapType(modified));
            modifiedType.Modifier = UnwrapType(modifier);
            RegisterDeferredType(modifiedType);
            return WrapType(modifiedType) as IModifiedType;
        }

        public IPointerType CreatePointer(IType subType)
        {
            if (subType == null) throw new ArgumentNullException("subtype");

            CoreModel.UnmanagedPointer pointer = new CoreModel.UnmanagedPointer(UnwrapType(subType), null, Context);
            RegisterDeferredType(pointer);
            return WrapType(pointer) as IPointerType;
        }

        public IManagedReferenceType CreateReference(IType subType)
        {
            if (subType == null) throw new ArgumentNullException("subtype");

            CoreModel.ManagedPointer reference = new CoreModel.ManagedPointer(null, Context, UnwrapType(subType));
            RegisterDeferredType(reference);
            return WrapType(reference) as IManagedReferenceType;
        }

        /// <summary>
        /// Like FindType, but a name that is not found throws instead of giving null.
        /// </summary>
        public ITypeReference GetType(String fullName)
        {
            ITypeReference type = this.FindType(fullName);
            if (type == null)
                throw new CirrusException(Resources.FormatOneArgMessage062(fullName));
            return type;
        }

        /// <summary>
        /// The name is normalized, and the project's own types in typesByName are searched before
        /// the resolver's. A name found nowhere gives null, since WrapType returns null for null.
        /// </summary>
        public ITypeReference FindType(String fullName)
        {
            if (fullName == null) throw new ArgumentNullException("fullname");

            fullName = CoreModel.Helpers.NormalizeTypeName(fullName);
            CoreModel.TypeReference type;
            if (!Context.typesByName.TryGetValue(fullName, out type))
                type = Context.Resolver.FindType(fullName);
            return WrapType(type) as ITypeReference;
        }

        /// <summary>
        /// Like ResolveTypeName, but a name that cannot be resolved throws.
        /// </summary>
        public IType GetType(CoreModel.ClassSymbol type, CoreModel.MethodDefinition method, string typeName)
        {
            IType result = this.ResolveTypeName(type, method, typeName);
            if (result == null)
                throw new CirrusException(Resources.FormatOneArgMessage062(typeName));
            return result;
        }

        /// <summary>
        /// Tokenizes typeName with directives, error reporting, Unicode, extended syntax and
        /// tracking turned off, then parses one type from it. type and method supply the generic
        /// parameters referred to by number.
        /// </summary>
        public IType ResolveTypeName(CoreModel.ClassSymbol type, CoreModel.MethodDefinition method, string typeName)
        {
            if (this.typeParser == null)
            {
                this.typeParser = new CoreModel.Engine();
                this.typeParser.ParseDirectives = false;
                this.typeParser.ReportErrors = false;
                this.typeParser.AllowUnicode = false;
                this.typeParser.AllowExtendedSyntax = false;
                this.typeParser.IsTracking = false;
            }
            this.typeParser.Source = typeName;
            this.typeParser.Start();
            return WrapType(ParseTypeName(type, method));
        }

        /// <summary>
        /// Recursive parser over the shared tokenizer: a prefix token or soft keyword chooses a
        /// wrapper type around a recursively parsed inner type; otherwise a dotted name is read as
        /// namespace, type and nested types. Malformed input throws CirrusException.
        /// </summary>
        private CoreModel.TypeReference ParseTypeName(CoreModel.ClassSymbol type, CoreModel.MethodDefinition method)
        {
            switch (typeParser.Token)
            {
                // A TypeParameterRef token followed by a number n names the class's n-th generic
                // parameter, counting from 1. For a class with two parameters, 1 and 2 map to
                // indexes 0 and 1, and 0 or 3 throws IndexOutOfRangeException.
                case Tokens.TokenKind.TypeParameterRef:
                    typeParser.Next();
                    if (typeParser.Token != Tokens.TokenKind.Number)
                        throw new CirrusException(Resources.EcOrdinalTypeExpected);
                    int id;
                    if (!int.TryParse(typeParser.Key, out id))
                        throw new CirrusException(Resources.EcOrdinalTypeExpected);
                    if (id < 1 || id > type.GenericParameterCount)
                        throw new IndexOutOfRangeException();
                    return type.GetGenericParameter(id - 1);
                // The same rule against the method's generic parameters.
                case Tokens.TokenKind.MethodTypeParameterRef:
                    typeParser.Next();
                    if (typeParser.Token != Tokens.TokenKind.Number)
                        throw new CirrusException(Resources.EcOrdinalTypeExpected);

                    if (!int.TryParse(typeParser.Key, out id))
                        throw new CirrusException(Resources.EcOrdinalTypeExpected);
                    if (id < 1 || id > method.GenericParameterCount)
                        throw new IndexOutOfRangeException();
                    return method.GetGenericParameter(id - 1);
                // A caret makes an unmanaged pointer to the type that follows.
                case Tokens.TokenKind.Caret:
                    typeParser.Next();
                    CoreModel.TypeReference pointee = ParseTypeName(type, method);
                    return pointee.GetAsUnmanagedPointer();
                // Needs the project's nullable marker type; without it the parse throws.
                case Tokens.TokenKind.Nullable:
                    typeParser.Next();
                    CoreModel.TypeReference underlying = ParseTypeName(type, method);
                    if (Context.NullableTypeMarker == null)
                        throw new CirrusException(Resources.FormatOneArgMessage065("System.Nullable<T>"));
                    return new CoreModel.NullableType(Context, Context.NullableTypeMarker, underlying);
                case Tokens.TokenKind.Identifier:
                    // array of T: the soft keyword counts only when of follows, so a type named
                    // array still parses as a name.
                    if (typeParser.SoftToken == Tokens.TokenKind.Array)
                        if (typeParser.Peek(Tokens.TokenKind.Of))
                        {
                            typeParser.Next();
                            typeParser.Next();
                            return ParseTypeName(type, method).GetAsSimpleArray();
                        }
                    // sequence of T is an instance of the project's enumerable class, which must
                    // be present.
                    if (typeParser.SoftToken == Tokens.TokenKind.Sequence)
                        if (typeParser.Peek(Tokens.TokenKind.Of))
                        {
                            typeParser.Next();
                            typeParser.Next();
                            if (Context.FLinqEnumerableClass == null)
                                throw new CirrusException(Resources.FormatOneArgMessage065("System.Collections.Generic.IEnumerable<T>"));
                            return Context.InstantiateGeneric(Context.FLinqEnumerableClass, new CoreModel.TypeReference[] { ParseTypeName(type, method) });
                        }
                    // parallel sequence of T, with sequence optional: Peek accepts sequence or of
                    // next, the optional sequence is consumed, and of is required.
                    if (typeParser.SoftToken == Tokens.TokenKind.Parallel)
                        if (typeParser.Peek(Tokens.TokenKind.Sequence, Tokens.TokenKind.Of))
                        {
                            typeParser.Next();
                            if (typeParser.SoftToken == Tokens.TokenKind.Sequence)
                                typeParser.Next();
                            if (typeParser.Token != Tokens.TokenKind.Of)
                                throw new CirrusException(Resources.EcOfExpected);
                            typeParser.Next();
                            if (Context.FLinqParallelEnumerableClass == null)
                                throw new CirrusException(Resources.FormatOneArgMessage065("System.Parallel.IParallelEnumerable<T>"));
                            return Context.InstantiateGeneric(Context.FLinqParallelEnumerableClass, new CoreModel.TypeReference[] { ParseTypeName(type, method) });
                        }
                    // queryable sequence of T follows the same pattern with the queryable class.
                    if (typeParser.SoftToken == Tokens.TokenKind.Queryable)
                        if (typeParser.Peek(Tokens.TokenKind.Sequence, Tokens.TokenKind.Of))
                        {
                            typeParser.Next();
                            if (typeParser.SoftToken == Tokens.TokenKind.Sequence)
                                typeParser.Next();
                            if (typeParser.Token != Tokens.TokenKind.Of)
                                throw new CirrusException(Resources.EcOfExpected);
                            typeParser.Next();
                            if (Context.FLinqQueryableClass == null)
                                throw new CirrusException(Resources.FormatOneArgMessage065("System.Linq.IQueryable<T>"));
                            return Context.InstantiateGeneric(Context.FLinqQueryableClass, new CoreModel.TypeReference[] { ParseTypeName(type, method) });
                        }
                    // Parts are joined while the prefix is a known namespace, either from
                    // referenced assemblies or registered by this project; the first prefix that
                    // is not a namespace is the type name.
                    string fullName = "";
                    string displayName = "";
                    CoreModel.TypeReference result;
                    while (true)
                    {
                        string part = typeParser.Key;
                        if (fullName == "")
                        {
                            fullName = part;
                            displayName = typeParser.Key;
                        }
                        else
                        {
                            fullName = fullName + "." + part;
                            displayName = displayName + "." + typeParser.Key;
                        }
                        if (!Context.Resolver.IsKnownNamespace(fullName) && !Context.ProjectsByNamespace.ContainsKey(fullName))
                        {
                            typeParser.Next();
                            List<CoreModel.TypeReference> genericArguments = null;
                            if (typeParser.Token == Tokens.TokenKind.LessThan)
                            {
                                genericArguments = new List<CoreModel.TypeReference>();
                                typeParser.Next();
                                while (true)
                                {
                                    genericArguments.Add(ParseTypeName(type, method));
                                    if (typeParser.Token == Tokens.TokenKind.EndOfFile)
                                        throw new CirrusException(Resources.EcTypeExpected);
                                    if (typeParser.Token == Tokens.TokenKind.GreaterThan)
                                    {
                                        typeParser.Next();
                                        break;
                                    }
                                    else if (typeParser.Token != Tokens.TokenKind.Comma)
                                        throw new CirrusException(Resources.CommaExpected);
                                    typeParser.Next();
                                }
                                // The generic arity is appended as a backtick and count: List with
                                // one argument is looked up as List`1.
                                fullName = fullName + "`" + genericArguments.Count.ToString();
                            }
                            // The project's own types are preferred over the resolver's when both
                            // exist.
                            if (!Context.Resolver.TypeExists(fullName) && !Context.typesByName.ContainsKey(fullName))
                                throw new CirrusException(Resources.FormatOneArgMessage065(displayName));
                            if (!Context.typesByName.TryGetValue(fullName, out result))
                                result = Context.Resolver.FindType(fullName);
                            if (genericArguments != null)
                                result = Context.InstantiateGeneric(result, genericArguments);

                            break;
                        }
                        else
                        {
                            // Inside a namespace, a dot and another identifier must follow.
                            typeParser.Next();
                            if (typeParser.Token == Tokens.TokenKind.Dot)
                                typeParser.Next();
                            else
                                throw new CirrusException(Resources.EcTypeExpected);
                            if (typeParser.Token != Tokens.TokenKind.Identifier)
                                throw new CirrusException(Resources.EcSyntaxError);
                        }
                    }
                    // Remaining dotted parts are nested types. For Outer<Int32>.Inner, Outer is a
                    // generic instance, so Int32 is put before any of Inner's own arguments and
                    // Inner is instantiated with it; Inner<String> would be looked up as Inner`1
                    // and instantiated with Int32, then String.
                    while (typeParser.Token == Tokens.TokenKind.Dot)
                    {
                        typeParser.Next();
                        if (typeParser.Token != Tokens.TokenKind.Identifier)
                            throw new CirrusException(Resources.EcIdentifierExpected);
                        fullName = typeParser.Key;
                        displayName = typeParser.Key;
                        typeParser.Next();
                        List<CoreModel.TypeReference> nestedArguments = null;
                        if (typeParser.Token == Tokens.TokenKind.LessThan)
                        {
                            nestedArguments = new List<CoreModel.TypeReference>();
                            typeParser.Next();
                            while (true)
                            {
                                nestedArguments.Add(ParseTypeName(type, method));
                                if (typeParser.Token == Tokens.TokenKind.EndOfFile)
                                    throw new CirrusException(Resources.EcTypeExpected);
                                if (typeParser.Token == Tokens.TokenKind.GreaterThan)
                                {
                                    typeParser.Next();
                                    break;
                                }
                                else if (typeParser.Token != Tokens.TokenKind.Comma)
                                    throw new CirrusException(Resources.CommaExpected);
                                typeParser.Next();
                            }
                            fullName = fullName + "`" + nestedArguments.Count.ToString();
                        }
                        // The nested type is searched with every visibility mask; a missing one
                        // throws with the written name.
                        CoreModel.TypeReference nested = result.GetNestedClass(CoreModel.TypeFindMethodsMask.All, fullName);
                        if (nested == null)
                            throw new CirrusException(Resources.FormatOneArgMessage065(displayName));
                        if (result.Kind == CoreModel.TypeKind.GenericInstance)
                        {
                            if (nestedArguments == null)
                                nestedArguments = new List<CoreModel.TypeReference>();
                            nestedArguments.InsertRange(0, ((CoreModel.GenericInstance)result).GenericArguments);
                        }
                        if (nestedArguments != null)
                            result = Context.InstantiateGeneric(nested, nestedArguments);
                        else
                            result = nested;
                    }
                    return result;
                default:
                    // Any other leading token is a syntax error.
                    throw new CirrusException(Resources.EcSyntaxError);
            }
        }

        public int ReferenceCount
        {
            get
            {
                // Counts the assemblies the resolver has loaded; GetReference takes an index into
                // the same list.
                return this.Context.Resolver.AssemblyCount;
            }
        }

        public AssemblyName GetReference(int index)
        {
            return this.Context.Resolver.GetAssemblyName(index);
        }

        /// <summary>
        /// The file must exist. The resolver loads it, and a non-null assembly name is appended to
        /// the project's references, whose list is created on the first addition; a null name
        /// records nothing.
        /// </summary>
        public void AddReference(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException();

            AssemblyName assemblyName = this.Context.Resolver.LoadAssembly(fileName, false, null);
            if (assemblyName != null)
            {
                if (this.Context.ReferencedAssemblies == null)
                    this.Context.ReferencedAssemblies = new List<AssemblyName>();
                this.Context.ReferencedAssemblies.Add(assemblyName);
            }
        }

        public string ExpandPathVariables(string path)
        {
            // Options must be a ProjectCompiler, whose framework, CLR and project folders feed the
            // macro expansion.
            Build.ProjectCompiler compiler = this.Context.Options as Build.ProjectCompiler;
            return Build.PathMacroExpander.Expand(path, compiler.FrameworkFolder, compiler.FrameworkRoot, compiler.ClrDirectory, compiler.ProjectDirectory);
        }
    }
}
