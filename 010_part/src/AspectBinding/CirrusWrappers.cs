/*
 * Adapts the compiler's type and member symbols to the Cirrus plug-in interfaces, so aspect code
 * can inspect and rewrite the program being compiled. Each adapter holds one model symbol and the
 * CompilerHost that made it. Each call reads that symbol again, and any symbol it returns is
 * wrapped through the host's Wrap methods. Read-only adapters cover types, fields, parameters,
 * methods, properties and events from metadata. Definition adapters for source methods, properties
 * and events also write changes straight into the wrapped member, with shared helpers for
 * attributes, names and parameters. Values passed in the other direction are turned back into
 * symbols through CompilerHost.UnwrapType and the adapters' internal fields.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using BranoMex.Prirara.Cirrus;

using BranoMex.Prirara.Cirrus.Values;
using BranoMex.Prirara.Cirrus.Statements;
using Resources = BranoMex.Prirara.Compiler.Properties.Resources;

namespace AspectBinding
{
	// 008's operator enums (the global aliases of these names are 010's OperatorKind)
	using BinaryOperator = BranoMex.Prirara.Cirrus.Values.BinaryOperator;
	using UnaryOperator = BranoMex.Prirara.Cirrus.Values.UnaryOperator;

	/// <summary>
	/// Common base of every adapter; it only keeps the host that created it. Deriving from
	/// MarshalByRefObject lets callers in another application domain use an adapter through a proxy
	/// rather than a copy.
	/// </summary>
	abstract class TypeWrapperBase : MarshalByRefObject
	{
		CompilerHost host;

		public CompilerHost Host {get{return host; }}

		public TypeWrapperBase(CompilerHost host)
		{
			this.host = host;
		}
	}

    /// <summary>
    /// Wraps any model type reference. Lookups by member name take the model's upper-cased key, and
    /// each found symbol is wrapped through Host before it is returned.
    /// </summary>
    class TypeAdapter : TypeWrapperBase, IType
    {
		/// <summary>
		/// The wrapped model type; other adapters and the host read it back to unwrap an IType.
		/// </summary>
		internal CoreModel.TypeReference Symbol;

        public TypeAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host) {
        	this.Symbol = type;
        }

		/// <summary>
		/// Unwraps the argument first, so an IType the host cannot map gives false rather than an
		/// exception; the compatibility test then runs from this type towards the other one.
		/// </summary>
		public bool IsAssignableFrom(IType type) {
			CoreModel.TypeReference ttype = CompilerHost.UnwrapType(type);
			if (ttype == null) return false;
			return this.Symbol.IsCompatibleWith(ttype, null);
		}

		/// <summary>
		/// The same test with the two types swapped, so the other type's compatibility with this
		/// one decides the answer.
		/// </summary>
		public bool IsAssignableTo(IType type) {
			CoreModel.TypeReference ttype = CompilerHost.UnwrapType(type);
			if (ttype == null) return false;
			return ttype.IsCompatibleWith(this.Symbol, null);
		}

        /// <summary>
        /// A readable type name built by DescribeType, not the model's raw metadata name.
        /// </summary>
        public string Fullname {
            get { 
                return DescribeType(Symbol);
            }
        }

        /// <summary>
        /// Builds the name recursively, so each element or argument type is described the same way
        /// as the outer type.
        /// </summary>
        public static string DescribeType(CoreModel.TypeReference type) {
            // Custom modifiers are peeled off first, so a modified type is described as the type
            // it modifies.
            for(;type != null && type.Kind == CoreModel.TypeKind.Modified;) {
                type = ((CoreModel.ModifiedType)type).ModActualType;
            }
            switch (type.Kind) {
                case CoreModel.TypeKind.Regular:
                    return type.FullName;
                // The sequence, future and nullable forms are tested in this order, and the first
                // match wins; a generic type that matches none of them gets the general Name<args>
                // form below.
                case CoreModel.TypeKind.GenericInstance: {
                    if (type.IsQueryableSequence) {
                        return "queryable sequence of " + DescribeType(type.GetGenInstParam(0));
                    }
                    if (type.IsParallelSequence) {
                        return "parallel sequence of " + DescribeType(type.GetGenInstParam(0));
                    }
                    if (type.IsSequence) {
                        return "sequence of " + DescribeType(type.GetGenInstParam(0));
                    }
                    if (type.IsFuture) {
                        if (type.GenInstParamCount == 0) {
                            return "future";
                        } else {
                            return "future " + DescribeType(type.GetGenInstParam(0));
                        }
                    }
                    if (type.IsNullable) {
                        return "nullable " + DescribeType(((CoreModel.NullableType)type).UnderlyingType);
                    }
                    // The arity suffix is cut at the last backtick: for a generic type whose name
                    // is System.Collections.Generic.List`1 with argument System.Int32, the result
                    // is System.Collections.Generic.List<System.Int32>.
                    string result = DescribeType(type.GenInstType);
                    int i = result.LastIndexOf('`');
                    if (i >= 0) result = result.Substring(0, i);
                    result +="<";
                    for (i = 0; i < type.GenInstParamCount; i++) {
                        if (i != 0) result += ",";
                        result += DescribeType(type.GetGenInstParam(i));
                    }
                    result += ">";
                    return result;
                }
                // A generic parameter is named by its position only, e.g. "method 0" for the first
                // parameter of a generic method or "type 1" for the second parameter of a generic
                // type.
                case CoreModel.TypeKind.GenericParameter: 
                    if (type.GenOwnerMethod != null) 
                        return "method " + type.GenParameterNo;
                    else
                        return "type " + type.GenParameterNo;
                case CoreModel.TypeKind.Pointer:
                    return "^" + DescribeType(type.SubType);
                // One low..high entry per low bound, and the high part is left empty where no high
                // bound exists: lows [0,1] and highs [9] give "array[0..9, 1..] of " plus the
                // element type.
                case CoreModel.TypeKind.MultiDimArray: {
                    int[] lows = type.LowBounds;
                    int[] highs = type.HighBounds;
                    string result = "array[";
                    for (int i = 0; i < lows.Length; i++) {
                        if (i != 0) result += ", ";
                        result += lows[i]+"..";
                        if (i < highs.Length)
                            result += highs[i];
                    }
                    result += "] of "+DescribeType(type.SubType);
                    return result;
                }
                case CoreModel.TypeKind.Array:
                    return "array of " + DescribeType(type.SubType);
                // Renders a by-reference type with the same ^ prefix as a pointer.
                case CoreModel.TypeKind.ByRef:
                    return "^" + DescribeType(type.SubType);
                // Any other kind goes here; a nested type is prefixed with its enclosing type's
                // description, and a null name becomes an empty string.
                default:
                    if (type.Kind == 0 && type is AnonymousType) return "<anonymous type>";
                    if (type.NestedIn != null) return DescribeType(type.NestedIn) + "." + type.Name;
                    return type.Name ?? "";
            }
        }

        /// <summary>
        /// The part after the last dot of the symbol's Name: "A.B.C" gives "C", and a name without
        /// a dot is returned whole.
        /// </summary>
        public virtual string Name {
			get {
				string s = Symbol.Name;
				int pos = s.LastIndexOf('.');
				if (pos == -1) return s;
				return s.Substring(pos+1);
			}
		}

		/// <summary>
		/// Everything before the last dot of the symbol's Name: "A.B.C" gives "A.B", and a name
		/// without a dot gives an empty string.
		/// </summary>
		public string Namespace {
			get {
				string s = Symbol.Name;
				int pos = s.LastIndexOf('.');
				if (pos == -1) return "";
				return s.Substring(0, pos);
			}
		}

		/// <summary>
		/// Maps the plug-in operator to the model's OperatorKind, collects the matching operator
		/// methods declared for this type into a list, then wraps each one; no match yields an
		/// empty array.
		/// </summary>
		public IMethod[] GetBinaryOperators(BinaryOperator op) {
			CoreModel.MethodList list = new CoreModel.MethodList();
			switch(op) {
				case BinaryOperator.Add: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Add, list); break;
				case BinaryOperator.Subtract: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Subtract, list); break;
				case BinaryOperator.Multiply: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Multiply, list); break;
				case BinaryOperator.Divide: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Divide, list); break;
				case BinaryOperator.Modulus: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Modulus, list); break;
				case BinaryOperator.And: this.Symbol.GetBinOperators(CoreModel.OperatorKind.And, list); break;
				case BinaryOperator.Or: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Or, list); break;
				case BinaryOperator.Xor: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Xor, list); break;
				case BinaryOperator.Equal: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Equal, list); break;
				case BinaryOperator.NotEqual: this.Symbol.GetBinOperators(CoreModel.OperatorKind.NotEqual, list); break;
				case BinaryOperator.Greater: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Greater, list); break;
				case BinaryOperator.GreaterOrEqual: this.Symbol.GetBinOperators(CoreModel.OperatorKind.GreaterOrEqual, list); break;
				case BinaryOperator.Less: this.Symbol.GetBinOperators(CoreModel.OperatorKind.Less, list); break;
				case BinaryOperator.LessOrEqual: this.Symbol.GetBinOperators(CoreModel.OperatorKind.LessOrEqual, list); break;
				case BinaryOperator.ShiftLeft: this.Symbol.GetBinOperators(CoreModel.OperatorKind.ShiftLeft, list); break;
				case BinaryOperator.ShiftRight: this.Symbol.GetBinOperators(CoreModel.OperatorKind.ShiftRight, list); break;
				default: this.Symbol.GetBinOperators(CoreModel.OperatorKind.LogicalAnd, list); break;
			}
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		/// <summary>
		/// Looks the constant up by its upper-cased name; the `as` cast returns null when the
		/// wrapped field is not an IConstant.
		/// </summary>
		public IConstant GetConstant(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			return Host.WrapField(this.Symbol.GetConst(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name))) as IConstant;
		}

		/// <summary>
		/// Collects the instance constructors into a MethodList and wraps them in list order.
		/// </summary>
		public IMethod[] GetConstructors() {
			CoreModel.MethodList list = new CoreModel.MethodList();
			this.Symbol.GetConstructors(CoreModel.TypeFindMethodsMask.None, list);
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		/// <summary>
		/// The model returns the event accessor procedures that match the name; each one is mapped
		/// back to its event through GetEventForMethod, then wrapped.
		/// </summary>
		public IEvent[] GetEvents(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			CoreModel.MethodList list = new CoreModel.MethodList();
			this.Symbol.GetEventProcs(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), CoreModel.EventProcKind.Unknown, list);
			IEvent[] result = new IEvent[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapEvent(this.Symbol.GetEventForMethod(list.GetItem(i)));
			}
			return result;
		}

		/// <summary>
		/// Instance field lookup by upper-cased name; what comes back for an unknown name depends
		/// on GetVar and WrapField.
		/// </summary>
		public IField GetField(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			return Host.WrapField(this.Symbol.GetVar(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name)));
		}

		/// <summary>
		/// The base adapter has no implements entries; this matches ImplementsCount returning 0.
		/// </summary>
		public virtual IImplements GetImplements(int i) {
			return null;
		}

		/// <summary>
		/// Indexes the model's Interfaces array directly, so i must be below InterfaceCount.
		/// </summary>
		public IType GetInterface(int i) {
			return Host.WrapType(this.Symbol.Interfaces[i]);
		}

		/// <summary>
		/// GetMembers fills the array through a ref argument; a null result becomes an empty array,
		/// so callers never receive null.
		/// </summary>
		public IMember[] GetMembers() {
			CoreModel.MemberEntry[] list = null;
			this.Symbol.GetMembers(ref list);
			if (list == null) return new IMember[0];
			IMember[] result = new IMember[list.Length];
			for (int i = 0; i < list.Length; i++) {
				result[i] = Host.WrapMember(list[i].Member);
			}
			return result;
		}

		/// <summary>
		/// Instance methods with the given upper-cased name, overloads included, in the order the
		/// model lists them.
		/// </summary>
		public IMethod[] GetMethods(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			CoreModel.MethodList list = new CoreModel.MethodList();
			this.Symbol.GetMethods(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), list);
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		/// <summary>
		/// The wrapped result is cast with `as`, so a type that is not an ITypeReference gives
		/// null.
		/// </summary>
		public ITypeReference GetNestedClass(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			return Host.WrapType(this.Symbol.GetNestedClass(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name))) as ITypeReference;
		}

		/// <summary>
		/// Indexes GetNestedClasses directly; use NestedClassCount for the range.
		/// </summary>
		public ITypeReference GetNestedClass(int i) {
			return Host.WrapType(this.Symbol.GetNestedClasses()[i]) as ITypeReference;
		}

		/// <summary>
		/// Maps the plug-in unary operator to OperatorKind and wraps every matching operator
		/// method, as GetBinaryOperators does for binary ones.
		/// </summary>
		public IMethod[] GetOperators(UnaryOperator op) {
			CoreModel.MethodList list = new CoreModel.MethodList();
			switch(op) {
				case UnaryOperator.BitwiseNot: this.Symbol.GetUnOperators(CoreModel.OperatorKind.BitwiseNot, list); break;
				case UnaryOperator.Dereference: this.Symbol.GetUnOperators(CoreModel.OperatorKind.Dereference, list); break;
				case UnaryOperator.Not: this.Symbol.GetUnOperators(CoreModel.OperatorKind.Not, list); break;
				case UnaryOperator.Minus: this.Symbol.GetUnOperators(CoreModel.OperatorKind.Minus, list); break;
				case UnaryOperator.Plus: this.Symbol.GetUnOperators(CoreModel.OperatorKind.Plus, list); break;
				case UnaryOperator.AddressOf: this.Symbol.GetUnOperators(CoreModel.OperatorKind.AddressOf, list); break;
				default: this.Symbol.GetUnOperators(CoreModel.OperatorKind.Increment, list); break;
			}
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		/// <summary>
		/// Returns the properties that have a read or write accessor with this name.
		/// </summary>
		public IProperty[] GetProperties(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			CoreModel.MethodList list = new CoreModel.MethodList();
			// The two calls fill the same list: the first with the flag false, the second with it
			// true.
			this.Symbol.GetProperties(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), false, list);
			this.Symbol.GetProperties(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), true, list);
			// A property with both accessors arrives once per accessor; Contains compares with
			// Equals, so a duplicate is dropped when WrapProperty gives equal wrappers for the
			// same property.
			System.Collections.Generic.List<IProperty> res = new List<IProperty>();
			for (int i = 0; i < list.Count; i++) {
				IProperty potential = Host.WrapProperty(this.Symbol.GetPropertyForMethod(list.GetItem(i)));
				if (!res.Contains(potential)) res.Add(potential);
			}
			return res.ToArray();
		}

		/// <summary>
		/// Static counterpart of GetEvents: matching static accessor procedures, each mapped to its
		/// event and wrapped.
		/// </summary>
		public IEvent[] GetStaticEvents(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			CoreModel.MethodList list = new CoreModel.MethodList();
			this.Symbol.GetStaticEventProcs(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), CoreModel.EventProcKind.Unknown, list);
			IEvent[] result = new IEvent[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapEvent( this.Symbol.GetEventForMethod(list.GetItem(i)));
			}
			return result;
		}

		/// <summary>
		/// Static counterpart of GetField, again keyed by the upper-cased name.
		/// </summary>
		public IField GetStaticField(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			return Host.WrapField(this.Symbol.GetStaticVar(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name)));
		}

		/// <summary>
		/// Static counterpart of GetMethods.
		/// </summary>
		public IMethod[] GetStaticMethods(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			CoreModel.MethodList list = new CoreModel.MethodList();
			this.Symbol.GetStaticMethods(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), list);
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		/// <summary>
		/// Static counterpart of GetProperties, with the same two accessor passes and the same
		/// duplicate check.
		/// </summary>
		public IProperty[] GetStaticProperties(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			CoreModel.MethodList list = new CoreModel.MethodList();
			this.Symbol.GetStaticProperties(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), false, list);
			this.Symbol.GetStaticProperties(CoreModel.TypeFindMethodsMask.None, CoreModel.Helpers.ToUpperFast(name), true, list);
			System.Collections.Generic.List<IProperty> res = new List<IProperty>();
			for (int i = 0; i < list.Count; i++) {
				IProperty potential = Host.WrapProperty(this.Symbol.GetPropertyForMethod(list.GetItem(i)));
				if (!res.Contains(potential)) res.Add(potential);
			}
			return res.ToArray();
		}
		/// <summary>
		/// Pairs with GetImplements: the base adapter reports no entries.
		/// </summary>
		public virtual int ImplementsCount {
			get { return 0; }
		}

		public int InterfaceCount {
			get { return this.Symbol.Interfaces.Length; }
		}

		/// <summary>
		/// Converts the model's type kind into the plug-in's kind.
		/// </summary>
		public TypeKind Kind {
			get { 
				// Compiler kinds not listed below are all reported as Unresolved.
				switch (this.Symbol.Kind) {
                    // A regular type counts as a definition only when the symbol is a ClassSymbol;
                    // any other regular type counts as a reference.
                    case CoreModel.TypeKind.Regular:
						return this.Symbol is CoreModel.ClassSymbol ? TypeKind.TypeDefinition : TypeKind.TypeReference;
                    case CoreModel.TypeKind.GenericInstance:
						return TypeKind.GenericInstance; 
                    case CoreModel.TypeKind.GenericParameter:
                    case CoreModel.TypeKind.GenericFreeParameter:
						return TypeKind.GenericParameter;
					case CoreModel.TypeKind.ByRef:
						return TypeKind.ManagedReference;
                    case CoreModel.TypeKind.MultiDimArray:
                        return TypeKind.MultiDimArray;
                    case CoreModel.TypeKind.Pointer:
						return TypeKind.Pointer;
                    case CoreModel.TypeKind.Array:
						return TypeKind.SimpleArray;
                    case CoreModel.TypeKind.Modified:
                        return TypeKind.TypeModifier;
					default:
						return TypeKind.Unresolved;
				}
			}
		}

		/// <summary>
		/// GetNestedClasses may return null, which is counted as zero nested types.
		/// </summary>
		public int NestedClassCount {
			get {
				CoreModel.TypeReference[] nests = this.Symbol.GetNestedClasses();
				if (nests != null) return nests.Length;
				return 0;
			}
		}

		/// <summary>
		/// Passes the model's ParentType through WrapType; what a type without a parent gives
		/// depends on the host.
		/// </summary>
		public IType ParentType {
			get { return Host.WrapType(this.Symbol.ParentType); }
		}
	}

	// The adapters below fill the classes CompilerHost constructs for each kind of model element
	// (WrapType, WrapMethod, WrapField, WrapEvent, WrapProperty, WrapParameter). Each reads the
	// wrapped symbol on every call and wraps what it returns through the host.

	/// <summary>Maps the model's access levels onto the plug-in visibilities.</summary>
	static class CirrusVisibility
	{
		/// <summary>
		/// Every value not listed, Public included, maps to Public.
		/// </summary>
		public static Visibility FromAccess(CoreModel.AccessLevel access) {
			switch (access) {
				case CoreModel.AccessLevel.Private: return Visibility.Private;
				case CoreModel.AccessLevel.Protected: return Visibility.Protected;
				case CoreModel.AccessLevel.Assembly: return Visibility.Assembly;
				case CoreModel.AccessLevel.AssemblyOrProtected: return Visibility.AssemblyOrProtected;
				case CoreModel.AccessLevel.AssemblyAndProtected: return Visibility.AssemblyAndProtected;
				default: return Visibility.Public;
			}
		}

		/// <summary>The model's access level for a plug-in visibility (the setters of the definition adapters).</summary>
		public static CoreModel.AccessLevel ToAccess(Visibility visibility) {
			// The inverse of FromAccess: the five listed levels map one to one, and every other
			// value gives Public.
			switch (visibility) {
				case Visibility.Private: return CoreModel.AccessLevel.Private;
				case Visibility.Protected: return CoreModel.AccessLevel.Protected;
				case Visibility.Assembly: return CoreModel.AccessLevel.Assembly;
				case Visibility.AssemblyOrProtected: return CoreModel.AccessLevel.AssemblyOrProtected;
				case Visibility.AssemblyAndProtected: return CoreModel.AccessLevel.AssemblyAndProtected;
				default: return CoreModel.AccessLevel.Public;
			}
		}

		/// <summary>A field's visibility (FieldSymbol.Visibility).</summary>
		public static Visibility FromAccess(CoreModel.MemberVisibility access) {
			// Same mapping for the field-specific MemberVisibility enum; unlisted values give
			// Public.
			switch (access) {
				case CoreModel.MemberVisibility.Private: return Visibility.Private;
				case CoreModel.MemberVisibility.Protected: return Visibility.Protected;
				case CoreModel.MemberVisibility.Assembly: return Visibility.Assembly;
				case CoreModel.MemberVisibility.AssemblyOrProtected: return Visibility.AssemblyOrProtected;
				case CoreModel.MemberVisibility.AssemblyAndProtected: return Visibility.AssemblyAndProtected;
				default: return Visibility.Public;
			}
		}
	}

	/// <summary>
	/// A named type (class, record, interface, enum or value type). TypeDefinitionAdapter derives
	/// from it for the classes declared in source.
	/// </summary>
	class ElementBase : TypeAdapter, ITypeReference
	{
		/// <summary>
		/// The type symbol is kept unchanged; the members below read it on each call.
		/// </summary>
		public ElementBase(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }

		/// <summary>The element the attributes of this type are kept on.</summary>
		internal CodeModel.ModelElement Element { get { return Symbol; } }

		/// <summary>The class constructor (a static constructor, .cctor; GetConstructors gives the instance ones) of a type read from metadata; null when it has none.</summary>
		public virtual IMethod GetClassConstructor() {
			// For a generic instance, the lookup runs on its generic type; a symbol that is not a
			// ClassSymbol gives null.
			CoreModel.ClassSymbol type = (Symbol is CoreModel.GenericInstance ? ((CoreModel.GenericInstance)Symbol).GenericType : Symbol) as CoreModel.ClassSymbol;
			// Searches only this type's own members for ".cctor"; the `as` cast leaves null if the
			// match is not a method.
			return type == null ? null : Host.WrapMethod(type.FindMember(".cctor", null, CodeModel.LookupFlags.DeclaredOnly, true) as CoreModel.MethodSymbol);
		}

		/// <summary>The type of an enum's value__ field; null for any other type.</summary>
		public IType EnumUnderlyingType {
			// Only enums have the field; the lookup uses the upper-cased "VALUE__" with the All
			// mask, so a non-public field is found too.
			get {
				if (!Symbol.IsEnum) return null;
				CoreModel.FieldSymbol valueField = Symbol.GetVar(CoreModel.TypeFindMethodsMask.All, "VALUE__");
				return valueField == null ? null : Host.WrapType(valueField.FieldType);
			}
		}

		public bool Nested { get { return Symbol.NestedIn != null; } }
		public IType NestedIn { get { return Host.WrapType(Symbol.NestedIn); } }
		public bool Sealed { get { return Symbol.IsSealed; } }

		/// <summary>
		/// The checks run in order, and the first match wins: an enum is also a value type and
		/// sealed but reports Enum, and a struct reports ValueType rather than Sealed.
		/// </summary>
		public TypeDefKind TypeKind {
			get {
				if (Symbol.IsInterface) return TypeDefKind.Interface;
				if (Symbol.IsDelegate) return TypeDefKind.Delegate;
				if (Symbol.IsEnum) return TypeDefKind.Enum;
				if (Symbol.IsValueType) return TypeDefKind.ValueType;
				if (Symbol.IsSealed) return TypeDefKind.Sealed;
				return TypeDefKind.Class;
			}
		}

		/// <summary>A nested type answers its declared access; a top-level one is public or assembly.</summary>
		public Visibility Visibility {
			// Only a nested type has its own access level; a top-level type is Public when
			// IsPublic is set and Assembly otherwise.
			get {
				if (Symbol.NestedIn != null) return CirrusVisibility.FromAccess(Symbol.NestedAccess);
				return Symbol.IsPublic ? Visibility.Public : Visibility.Assembly;
			}
		}

		public virtual int AttributeCount { get { return Symbol.CustomAttributeCount; } }

		/// <summary>
		/// The scope at the index is cast to an AspectDeclaration and wrapped together with this
		/// type's element as its owner.
		/// </summary>
		public IAttribute GetAttribute(int index) {
			return Host.WrapAttributeDefinition(null, (CoreModel.AspectDeclaration)Symbol.GetScope(index), Element);
		}

		public IGenericParameterType GetGenericParameter(int index) {
			return Host.WrapType(Symbol.GetGenericParameter(index)) as IGenericParameterType;
		}

		/// <summary>
		/// A type counts as generic exactly when it declares at least one generic parameter.
		/// </summary>
		public int GenericParameterCount { get { return Symbol.GenericParameterCount; } }
		public bool IsGeneric { get { return Symbol.GenericParameterCount > 0; } }
	}

	/// <summary>A generic type with its type arguments put in.</summary>
	class GenericInstanceAdapter : TypeAdapter, IGenericInstantiationType
	{
		/// <summary>
		/// Arguments are read by index from the instance, and GenericType is the open type it was
		/// made from.
		/// </summary>
		public GenericInstanceAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }
		public IType GetParameter(int index) { return Host.WrapType(Symbol.GetGenInstParam(index)); }
		public IType GenericType { get { return Host.WrapType(Symbol.GenInstType); } }
		public int ParameterCount { get { return Symbol.GenInstParamCount; } }
	}

	/// <summary>A generic parameter of a type or method read from metadata.</summary>
	class TypeParameterAdapter : TypeAdapter, IGenericParameterType
	{
		public TypeParameterAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }

		/// <summary>
		/// Covariant maps to Out, Contravariant to In, and anything else to None.
		/// </summary>
		public GenericParameterVariance Variance {
			get {
				switch (Symbol.GenParameterVariance) {
					case CoreModel.GenericVariance.Covariant: return GenericParameterVariance.Out;
					case CoreModel.GenericVariance.Contravariant: return GenericParameterVariance.In;
					default: return GenericParameterVariance.None;
				}
			}
		}

		/// <summary>
		/// Reports only the reference-type constraint flag.
		/// </summary>
		public bool IsReferenceType { get { return Symbol.HasIsReferenceConstraint; } }
		public bool IsValueType { get { return Symbol.IsValueType; } }
		/// <summary>
		/// Metadata parameters never report the parameterless-constructor constraint; the source
		/// subclass overrides this.
		/// </summary>
		public virtual bool HasEmptyConstructor { get { return false; } }

		/// <summary>The constraints; a metadata parameter answers its class constraint only.</summary>
		public virtual IType GetConstraint(int index) { return Host.WrapType(Symbol.SubType); }
		/// <summary>
		/// The single class constraint is kept in SubType, so the count is 0 or 1.
		/// </summary>
		public virtual int ConstraintCount { get { return Symbol.SubType == null ? 0 : 1; } }
	}

	/// <summary>A generic parameter declared in source, with all its constraints.</summary>
	class GenericParameterAdapter : TypeParameterAdapter
	{
		/// <summary>
		/// The source parameter object; it supplies the full constraint list and the constructor
		/// constraint.
		/// </summary>
		internal BranoMex.Prirara.Compiler.GenericParam parameter;
		public GenericParameterAdapter(CompilerHost host, BranoMex.Prirara.Compiler.GenericParam type) : base(host, type) { parameter = type; }
		public override bool HasEmptyConstructor { get { return parameter.EmptyPublicCtors; } }
		public override IType GetConstraint(int index) { return Host.WrapType(parameter.GetConstraint(index)); }
		public override int ConstraintCount { get { return parameter.ConstraintCount; } }
	}

	/// <summary>array of T.</summary>
	class ArrayTypeAdapter : TypeAdapter, ISimpleArrayType
	{
		public ArrayTypeAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }
		public IType SubType { get { return Host.WrapType(Symbol.SubType); } }
	}

	/// <summary>array[low..high, ...] of T: one low bound per dimension, a high bound where one is given.</summary>
	class MultiDimArrayTypeAdapter : TypeAdapter, IMultiDimArrayType
	{
		public MultiDimArrayTypeAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }
		public IType SubType { get { return Host.WrapType(Symbol.SubType); } }
		/// <summary>
		/// GetHigh and GetLow index the bound arrays directly, so the dimension must be in range
		/// for that array; HighCount can be smaller than DimCount.
		/// </summary>
		public int GetHigh(int dimension) { return Symbol.HighBounds[dimension]; }
		public int GetLow(int dimension) { return Symbol.LowBounds[dimension]; }
		/// <summary>
		/// Without low bounds, the dimension count comes from ArrayDim.
		/// </summary>
		public int DimCount { get { return Symbol.LowBounds == null ? Symbol.ArrayDim : Symbol.LowBounds.Length; } }
		public int HighCount { get { return Symbol.HighBounds == null ? 0 : Symbol.HighBounds.Length; } }
	}

	/// <summary>^T.</summary>
	class PointerTypeAdapter : TypeAdapter, IPointerType
	{
		public PointerTypeAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }
		public IType SubType { get { return Host.WrapType(Symbol.SubType); } }
	}

	/// <summary>A by-reference type (a var or out parameter's type).</summary>
	class ReferenceTypeAdapter : TypeAdapter, IManagedReferenceType
	{
		public ReferenceTypeAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }
		public IType SubType { get { return Host.WrapType(Symbol.SubType); } }
	}

	/// <summary>A type with a custom modifier.</summary>
	class ModifiedTypeAdapter : TypeAdapter, IModifiedType
	{
		public ModifiedTypeAdapter(CompilerHost host, CoreModel.TypeReference type) : base(host, type) { }
		public IType ModifiedType { get { return Host.WrapType(Symbol.ModActualType); } }
		public IType ModifierType { get { return Host.WrapType(Symbol.ModModifierType); } }
	}

	/// <summary>
	/// A field (or constant) of a type. FieldDefinition and ConstantDefinition derive from it; a
	/// field read from metadata is wrapped by this class itself.
	/// </summary>
	class MemberBase : TypeWrapperBase, IMember, IField
	{
		internal CoreModel.FieldSymbol field;
		/// <summary>
		/// Wraps a model field; all answers come from the field symbol at the time of the call.
		/// </summary>
		public MemberBase(CompilerHost host, CoreModel.FieldSymbol field) : base(host) { this.field = field; }
		public string Name { get { return this.field.Name; } }
		IType IMember.Owner { get { return Host.WrapType(this.field.DeclaringType); } }
		public bool Static { get { return this.field.IsStatic; } }
		public Visibility Visibility { get { return CirrusVisibility.FromAccess(this.field.Visibility); } }
		public IType Type { get { return Host.WrapType(this.field.FieldType); } }
		public bool ReadOnly { get { return this.field.IsInitOnly; } }
		public bool Volatile { get { return this.field.IsVolatile; } }
	}

	/// <summary>A parameter of a method or indexed property. ParameterDefinition derives from it for source parameters.</summary>
	class ParameterReference : TypeWrapperBase, IParameter
	{
		internal CoreModel.ParameterSymbol Symbol;
		public ParameterReference(CompilerHost host, CoreModel.ParameterSymbol symbol) : base(host) { Symbol = symbol; }

		/// <summary>The default's constant value; null when the parameter has no constant default.</summary>
		public object Default {
			// A default that is not a ConstantInitializer, or one with no value, gives null, so
			// HasDefault can be true while Default is null.
			get {
				CodeModel.ConstantInitializer initializer = Symbol.DefaultValue as CodeModel.ConstantInitializer;
				return initializer == null || initializer.Value == null ? null : initializer.Value.Value;
			}
		}

		/// <summary>
		/// True for any default initializer, constant or not.
		/// </summary>
		public bool HasDefault { get { return Symbol.DefaultValue != null; } }

		/// <summary>
		/// A params parameter reports Params whatever its mode; var maps to Ref and out to Out; any
		/// other parameter is Const when read-only or a locked SymbolDefinition, and In otherwise.
		/// </summary>
		public ParameterModifier Mode {
			get {
				if (Symbol.IsParams) return ParameterModifier.Params;
				switch (Symbol.Modifier) {
					case CoreModel.ParameterMode.Var: return ParameterModifier.Ref;
					case CoreModel.ParameterMode.Out: return ParameterModifier.Out;
					default: return Symbol.IsReadOnly || Symbol is CodeModel.SymbolDefinition { IsLocked: true } ? ParameterModifier.Const : ParameterModifier.In;
				}
			}
		}

		public string Name { get { return Symbol.Name; } }
		public IType Type { get { return Host.WrapType(Symbol.Type); } }
		public ElementKind ElementKind { get { return ElementKind.Parameter; } }
		/// <summary>
		/// A wrapped parameter has no source position, so every coordinate is 0 and File is null.
		/// </summary>
		public int EndCol { get { return 0; } }
		public int EndRow { get { return 0; } }
		public string File { get { return null; } }
		public int StartCol { get { return 0; } }
		public int StartRow { get { return 0; } }
	}

	/// <summary>A method of a type read from metadata; MethodDefinitionAdapter derives from it for source methods.</summary>
	class MethodAdapter : TypeWrapperBase, IMethod
	{
		internal CoreModel.MethodSymbol Method;
		public MethodAdapter(CompilerHost host, CoreModel.MethodSymbol method) : base(host) { Method = method; }
		public string Name { get { return Method.Name; } }
		public IType Owner { get { return Host.WrapType(Method.DeclaringType); } }
		public bool Static { get { return Method.IsStatic; } }
		public Visibility Visibility { get { return CirrusVisibility.FromAccess(Method.Visibility); } }
		public IParameter GetParameter(int index) { return Host.WrapParameter(Method.GetParameter(index)); }
		public bool Final { get { return Method.IsFinal; } }
		public int ParameterCount { get { return Method.ParameterCount; } }
		public IType Result { get { return Method.Result == null ? null : Host.WrapType(Method.Result.Type); } }
		public bool SpecialName { get { return Method.IsSpecialName; } }

		public VirtualMode Virtual {
			get {
				// Only a Flags value equal to exactly one of the three listed members is matched;
				// any other value falls back to IsAbstract, giving Abstract or None.
				switch (Method.Flags) {
					case CoreModel.MethodFlags.Virtual: return VirtualMode.Virtual;
					case CoreModel.MethodFlags.Abstract: return VirtualMode.Abstract;
					case CoreModel.MethodFlags.Override: return VirtualMode.Override;
					default: return Method.IsAbstract ? VirtualMode.Abstract : VirtualMode.None;
				}
			}
		}

		public IGenericParameterType GetGenericParameter(int index) { return Host.WrapType(Method.GetGenericParameter(index)) as IGenericParameterType; }
		public int GenericParameterCount { get { return Method.GenericParameterCount; } }
		public bool IsGeneric { get { return Method.GenericParameterCount > 0; } }
	}

	/// <summary>A property read from metadata, through its accessors.</summary>
	class PropertySymbolAdapter : TypeWrapperBase, IProperty
	{
		internal CoreModel.IProperty property;
		public PropertySymbolAdapter(CompilerHost host, CoreModel.IProperty property) : base(host) { this.property = property; }
		CoreModel.MemberDefinition Member { get { return (CoreModel.MemberDefinition)property; } }
		public string Name { get { return Member.Name; } }
		public IType Owner { get { return Host.WrapType(Member.DeclaringType); } }
		public bool Static { get { return Member.IsStatic; } }
		/// <summary>
		/// The visibility of the read accessor; a property without one reports Public.
		/// </summary>
		public Visibility Visibility { get { return property.ReadMethod != null ? Host.WrapMethod(property.ReadMethod).Visibility : Visibility.Public; } }

		/// <summary>The index parameters, read from the read accessor.</summary>
		public IParameter GetParameter(int index) { return Host.WrapParameter(property.ReadMethod.GetParameter(index)); }
		/// <summary>
		/// Index parameters come from the read accessor, so without one the count is 0 and
		/// GetParameter cannot be used.
		/// </summary>
		public int ParameterCount { get { return property.ReadMethod == null ? 0 : property.ReadMethod.ParameterCount; } }
		public IMethod ReadMethod { get { return Host.WrapMethod(property.ReadMethod); } }
		/// <summary>
		/// The property type is the read accessor's result type; it is null when there is no read
		/// accessor or no result.
		/// </summary>
		public IType Type { get { return property.ReadMethod == null || property.ReadMethod.Result == null ? null : Host.WrapType(property.ReadMethod.Result.Type); } }
		public IMethod WriteMethod { get { return Host.WrapMethod(property.ImplementedAccessor); } }
	}

	/// <summary>An event read from metadata, through its accessors.</summary>
	class EventSymbolAdapter : TypeWrapperBase, IEvent
	{
		internal CoreModel.IEvent @event;
		public EventSymbolAdapter(CompilerHost host, CoreModel.IEvent @event) : base(host) { this.@event = @event; }
		CoreModel.MemberDefinition Member { get { return (CoreModel.MemberDefinition)@event; } }
		public string Name { get { return Member.Name; } }
		public IType Owner { get { return Host.WrapType(Member.DeclaringType); } }
		public bool Static { get { return Member.IsStatic; } }
		/// <summary>
		/// The add accessor's visibility; an event without one reports Public.
		/// </summary>
		public Visibility Visibility { get { return @event.AddMethod != null ? Host.WrapMethod(@event.AddMethod).Visibility : Visibility.Public; } }

		/// <summary>The delegate type: the type of the add accessor's one parameter.</summary>
		public IType Type { get { return @event.AddMethod == null || @event.AddMethod.ParameterCount == 0 ? null : Host.WrapType(@event.AddMethod.GetParameter(0).Type); } }
		/// <summary>
		/// The wrapped accessors, taken from the model's AddMethod, SetMethod and GetMethod.
		/// </summary>
		public IMethod AddMethod { get { return Host.WrapMethod(@event.AddMethod); } }
		public IMethod RemoveMethod { get { return Host.WrapMethod(@event.SetMethod); } }
		public IMethod RaiseMethod { get { return Host.WrapMethod(@event.GetMethod); } }
	}

	// The adapters CompilerHost makes for the methods, properties and events declared in source
	// (WrapMethod, WrapProperty, WrapEvent) and TypeDefinitionAdapter unwraps again
	// (methodDefinition, propertyDefinition, eventDefinition). Every change is written straight
	// into the wrapped member, as FieldDefinition does for fields.

	/// <summary>The attribute list and place of a member declared in source, shared by the three adapters.</summary>
	static class MemberDefinitionParts
	{
		/// <summary>
		/// Creates the attribute list on first access, so that Get, Add, Clear and Remove always
		/// have a list to work on.
		/// </summary>
		static CoreModel.AttributeList List(CoreModel.MemberDefinition member) {
			// Created on first use, as FieldDefinition does.
			if (member.CustomAttributes == null) member.CustomAttributes = new CoreModel.AttributeList();
			return member.CustomAttributes;
		}

		/// <summary>
		/// The attribute is wrapped with the member as its owner, so changes to it land on this
		/// member.
		/// </summary>
		public static IAttributeDefinition GetAttribute(CompilerHost host, CoreModel.MemberDefinition member, int index) {
			return host.WrapAttributeDefinition(null, List(member)[index], member);
		}

		/// <summary>
		/// Appends a new empty entry to the member's list and returns it for the caller to fill.
		/// </summary>
		public static IAttributeDefinition AddAttribute(CompilerHost host, CoreModel.MemberDefinition member) {
			return host.WrapAttributeDefinition(null, List(member).Add(), member);
		}

		/// <summary>
		/// The type is set before any arguments are added; a null values array adds no arguments.
		/// </summary>
		public static IAttributeDefinition AddAttribute(CompilerHost host, CoreModel.MemberDefinition member, IType type, Value[] values) {
			IAttributeDefinition attribute = AddAttribute(host, member);
			attribute.Type = type;
			if (values != null)
				for (int i = 0; i < values.Length; i++) attribute.AddParameter(values[i]);
			return attribute;
		}

		public static void ClearAttributes(CoreModel.MemberDefinition member) { List(member).Clear(); }
		public static void RemoveAttribute(CoreModel.MemberDefinition member, int index) { List(member).RemoveAt(index); }
		/// <summary>
		/// Reads the count without creating the list, so a member with no attributes stays without
		/// one.
		/// </summary>
		public static int AttributeCount(CoreModel.MemberDefinition member) { return member.CustomAttributes == null ? 0 : member.CustomAttributes.Count; }

		/// <summary>
		/// Both name keys are set together; the upper-cased key is the one name lookups compare
		/// against.
		/// </summary>
		public static void SetName(CoreModel.MemberDefinition member, string name) { member.SetName(name, CoreModel.Helpers.ToUpperFast(name)); }

		/// <summary>Adds a parameter to a source parameter list and gives it the plug-in's mode (ParameterDefinition.Mode).</summary>
		public static IParameterDefinition AddParameter(CompilerHost host, ItemList parameters, string name, ParameterModifier mode, IType type) {
			// The parameter is always created Positional, and its real mode is then set through
			// the wrapper's Mode.
			CodeModel.SymbolDefinition parameter = parameters.AddItem(name, CoreModel.Helpers.ToUpperFast(name), CompilerHost.UnwrapType(type), CoreModel.ParameterMode.Positional);
			IParameterDefinition result = host.WrapParameter(parameter) as IParameterDefinition;
			// Setting Mode on the wrapper maps the plug-in modifier onto the new symbol.
			result.Mode = mode;
			return result;
		}

		/// <summary>The index of a source parameter or local by name (case-insensitive, as the language compares names); -1 when there is none.</summary>
		public static int IndexOf(ItemList items, string name) {
			// The first match wins: in a list with "x" and "X", looking up "X" returns the index
			// of "x".
			for (int i = 0; i < items.Count; i++)
				if (string.Equals(items[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}

		public static ITypeDefinition Owner(CompilerHost host, CoreModel.MemberDefinition member) {
			return host.WrapType(member.DeclaringType) as ITypeDefinition;
		}
	}

	/// <summary>A method declared in source (or made by an aspect through TypeDefinitionAdapter.AddMethod).</summary>
	class MethodDefinitionAdapter : MethodAdapter, IMethodDefinition
	{
		internal CoreModel.MethodDefinition methodDefinition;

		public MethodDefinitionAdapter(CompilerHost host, CoreModel.MethodDefinition method) : base(host, method) { methodDefinition = method; }

		public ElementKind ElementKind { get { return ElementKind.Method; } }

		/// <summary>
		/// Type names are resolved in the scope of the declaring class and this method;
		/// GetContextType and FindContextType go to different host resolvers.
		/// </summary>
		public IType GetContextType(string typeName) { return Host.GetType(methodDefinition.DeclaringType as CoreModel.ClassSymbol, methodDefinition, typeName); }
		public IType FindContextType(string typeName) { return Host.ResolveTypeName(methodDefinition.DeclaringType as CoreModel.ClassSymbol, methodDefinition, typeName); }
		public string GetOwnerTypeName() { return methodDefinition.DeclaringType.FullName; }

		/// <summary>
		/// Renaming also updates the upper-cased key through SetName.
		/// </summary>
		public new string Name { get { return methodDefinition.Name; } set { MemberDefinitionParts.SetName(methodDefinition, value); } }
		public new bool Static { get { return methodDefinition.IsStatic; } set { methodDefinition.IsStatic = value; } }
		public new Visibility Visibility { get { return CirrusVisibility.FromAccess(methodDefinition.Visibility); } set { methodDefinition.Visibility = CirrusVisibility.ToAccess(value); } }
		public new ITypeDefinition Owner { get { return MemberDefinitionParts.Owner(Host, methodDefinition); } }

		public new bool Final { get { return methodDefinition.IsFinal; } set { methodDefinition.IsFinal = value; } }
		/// <summary>
		/// Reads and writes the result type on the parameter list, unwrapping the given IType on
		/// set.
		/// </summary>
		public new IType Result { get { return Host.WrapType(methodDefinition.Parameters.ResultType); } set { methodDefinition.Parameters.ResultType = CompilerHost.UnwrapType(value); } }
		public new bool SpecialName { get { return methodDefinition.IsSpecialName; } set { methodDefinition.IsSpecialName = value; } }
		public bool External { get { return methodDefinition.IsExternalMethod; } set { methodDefinition.IsExternalMethod = value; } }
		public bool Empty { get { return methodDefinition.IsEmptyBody; } set { methodDefinition.IsEmptyBody = value; } }

		public new VirtualMode Virtual {
			get { return base.Virtual; }
			// Flags and IsAbstract are set together so the getter's Flags test and its IsAbstract
			// fallback agree: setting Abstract gives Flags Abstract and IsAbstract true, and
			// setting None clears both.
			set {
				switch (value) {
					case VirtualMode.Virtual: methodDefinition.Flags = CoreModel.MethodFlags.Virtual; break;
					case VirtualMode.Abstract: methodDefinition.Flags = CoreModel.MethodFlags.Abstract; break;
					case VirtualMode.Override: methodDefinition.Flags = CoreModel.MethodFlags.Override; break;
					default: methodDefinition.Flags = CoreModel.MethodFlags.None; break;
				}
				methodDefinition.IsAbstract = value == VirtualMode.Abstract;
			}
		}

		public IParameterDefinition AddParameter(string name, ParameterModifier mode, IType type) {
			if (name == null) throw new ArgumentNullException("name");
			return MemberDefinitionParts.AddParameter(Host, methodDefinition.Parameters, name, mode, type);
		}

		/// <summary>
		/// Compares symbols by reference and removes only the first match; a parameter not in the
		/// list is ignored. The argument must be a ParameterReference, or the cast fails.
		/// </summary>
		public void RemoveParameter(IParameterDefinition parameter) {
			if (parameter == null) throw new ArgumentNullException("parameter");
			for (int i = 0; i < methodDefinition.Parameters.Count; i++)
				if (methodDefinition.Parameters[i] == ((ParameterReference)parameter).Symbol) { methodDefinition.Parameters.RemoveItem(i); return; }
		}

		public void RemoveParameter(int no) { methodDefinition.Parameters.RemoveItem(no); }

		/// <summary>A local of the method by name; an unknown name is an error (as an unknown named local is in CompilerHost.BuildValue).</summary>
		public Value GetLocal(string aName) {
			// The result is a LocalValue holding the local's index in Locals, so removing or
			// reordering locals later changes what it refers to.
			int index = MemberDefinitionParts.IndexOf(methodDefinition.Locals, aName);
			if (index < 0) throw new CirrusException(Resources.FormatResource05(aName));
			return new LocalValue(index);
		}

		/// <summary>A local of the method by name, declared with the given type when the method has none of that name.</summary>
		public Value GetLocal(string aName, IType aType) {
			// A missing local is appended, so its index is the last one: with two locals, a new
			// third one gets index 2.
			int index = MemberDefinitionParts.IndexOf(methodDefinition.Locals, aName);
			if (index < 0) {
				methodDefinition.Locals.AddItem(aName, CoreModel.Helpers.ToUpperFast(aName), CompilerHost.UnwrapType(aType), CoreModel.ParameterMode.Positional);
				index = methodDefinition.Locals.Count - 1;
			}
			return new LocalValue(index);
		}

		/// <summary>
		/// Works like GetLocal: it returns the parameter's index as a ParamValue and raises a
		/// CirrusException for an unknown name.
		/// </summary>
		public Value GetParameter(string aName) {
			int index = MemberDefinitionParts.IndexOf(methodDefinition.Parameters, aName);
			if (index < 0) throw new CirrusException(Resources.FormatResource05(aName));
			return new ParamValue(index);
		}

		/// <summary>A parameter seen as the given type (a cast of its value).</summary>
		public Value GetParameter(string aName, IType aType) { return new UnaryValue(GetParameter(aName), UnaryOperator.Cast, aType); }

		/// <summary>Every parameter in order, as one array value.</summary>
		public ArrayValue GetParameterArrayValue() {
			// One ParamValue per parameter, in order: three parameters give [ParamValue(0),
			// ParamValue(1), ParamValue(2)].
			Value[] items = new Value[methodDefinition.Parameters.Count];
			for (int i = 0; i < items.Length; i++) items[i] = new ParamValue(i);
			return new ArrayValue(items);
		}

		/// <summary>
		/// The typed form wraps the same ResultValue in a cast.
		/// </summary>
		public Value GetResult() { return new ResultValue(); }
		public Value GetResult(IType aType) { return new UnaryValue(new ResultValue(), UnaryOperator.Cast, aType); }

		public void ReplaceMethodBody(Statement Code) {
			// Non-constructors, and constructors given null code, get the built statement as their
			// whole body.
			if (methodDefinition.Kind != CoreModel.MethodKind2.Constructor || Code == null) { methodDefinition.Body = Host.BuildStatement(null, methodDefinition, Code, null); return; }
			// a constructor's body is a parsed one's block, as one declared without inherited: the parent's constructor, the fields' initializers (TypeValidator), then the code
			global::ScopeBlock2 block = new global::ScopeBlock2(null);
			// The built code goes into a fresh ScopeBlock2 that the new body consists of.
			block.Add(Host.BuildStatement(block, methodDefinition, Code, null));
			methodDefinition.Body = block;
			// Only instance constructors go through CheckObjectCreation; a static constructor
			// keeps just the block.
			if (!methodDefinition.IsStatic) global::ExpressionVerifier.CheckObjectCreation(Host.Context, block, (CoreModel.ClassSymbol)methodDefinition.DeclaringType, methodDefinition);
		}

		/// <summary>
		/// Puts before and after around the current body (the placeholder of the statement built here):
		/// in sequence (Never), after in a finally part (Always), or after in an except part that
		/// raises the exception again (Exception).
		/// </summary>
		public void SurroundMethodBody(Statement before, Statement after, SurroundMethod callwhen) {
			// Always starts with before when given; the rest depends on after and callwhen.
			List<Statement> items = new List<Statement>();
			if (before != null) items.Add(before);
			// With no after, or with Never, the body runs plainly and after (if any) runs next;
			// Always puts after in a finally part; any other value takes the except path, which
			// runs after and then raises again.
			if (after == null || callwhen == SurroundMethod.Never) {
				items.Add(new PlaceHolderStatement());
				if (after != null) items.Add(after);
			}
			else if (callwhen == SurroundMethod.Always)
				items.Add(new TryStatement(new PlaceHolderStatement(), after));
			else
				items.Add(new TryStatement(new PlaceHolderStatement(), null, new ExceptStatement(new BeginStatement(after, new RaiseStatement()))));
			// The current body is read before the new one is assigned, so it can be given to
			// BuildStatement to fill the placeholder.
			CodeModel.ElementBase2 body = methodDefinition.Body;
			methodDefinition.Body = Host.BuildStatement(null, methodDefinition, new BeginStatement(items.ToArray()), body);
		}

		/// <summary>
		/// The body as code that builds it again: a StatementDelegate over a new method of the owner,
		/// @b_<name>(aServices, aMethod), which returns the body's statement (its block declares the
		/// method's locals); null for a method without a body.
		/// </summary>
		public Value MethodBodyToStatementAnonymous() {
			if (methodDefinition.Body == null) return null;
			// The builder method is named "@b_" plus the method name, e.g. "@b_Foo" for Foo, and
			// returns a Statement.
			IMethodDefinition builder = Owner.AddMethod("@b_" + Name, (IType)Host.GetType("BranoMex.Prirara.Cirrus.Statements.Statement"), false);
			builder.AddParameter("aServices", ParameterModifier.In, (IType)Host.GetType("BranoMex.Prirara.Cirrus.IServices"));
			builder.AddParameter("aMethod", ParameterModifier.In, (IType)Host.GetType("BranoMex.Prirara.Cirrus.IMethodDefinition"));
			// The body is converted with parameter 0 (aServices) standing for the services, and
			// with the method's locals; the result is cast to a BeginStatement, so the conversion
			// has to produce one.
			BeginStatement body = (BeginStatement)Host.ToCirrusStatement(methodDefinition.Body, new ParamValue(0), methodDefinition.Locals);
			// The locals are copied in order, so each local index in the converted body points at
			// the same local.
			for (int i = 0; i < methodDefinition.Locals.Count; i++) body.Locals.Add(new LocalVariable(methodDefinition.Locals[i].Name, Host.WrapType(methodDefinition.Locals[i].Type)));
			// The builder's body returns the code that rebuilds the statement, with aServices
			// again as the services value.
			builder.ReplaceMethodBody(new ExitStatement(body.ToValue(new ParamValue(0), Host)));
			// The delegate is made from a pointer to the builder on the current instance.
			return new NewValue((IType)Host.GetType("BranoMex.Prirara.Cirrus.StatementDelegate"), new ProcPtrValue(new SelfValue(), builder));
		}

		public int EndCol { get { return methodDefinition.Position.EndColumn; } }
		public int EndRow { get { return methodDefinition.Position.EndLine; } }
		public string File { get { return methodDefinition.Position.File; } }
		public int StartCol { get { return methodDefinition.Position.StartColumn; } }
		public int StartRow { get { return methodDefinition.Position.StartRow; } }

		public IAttributeDefinition GetAttribute(int no) { return MemberDefinitionParts.GetAttribute(Host, methodDefinition, no); }
		IAttribute IAttributesProvider.GetAttribute(int no) { return GetAttribute(no); }
		public IAttributeDefinition AddAttribute() { return MemberDefinitionParts.AddAttribute(Host, methodDefinition); }
		public IAttributeDefinition AddAttribute(IType aType, params Value[] aValues) { return MemberDefinitionParts.AddAttribute(Host, methodDefinition, aType, aValues); }
		public void ClearAttributes() { MemberDefinitionParts.ClearAttributes(methodDefinition); }
		public void RemoveAttribute(int no) { MemberDefinitionParts.RemoveAttribute(methodDefinition, no); }
		public int AttributeCount { get { return MemberDefinitionParts.AttributeCount(methodDefinition); } }
	}

	/// <summary>A property declared in source: its read method is ContainingType, its write method ExplicitOwner.</summary>
	class PropertyAdapter : TypeWrapperBase, IPropertyDefinition
	{
		/// <summary>
		/// The source property; every getter and setter below reads or writes it directly.
		/// </summary>
		internal Prirara.Compiler.PropertyDefinition propertyDefinition;

		public PropertyAdapter(CompilerHost host, Prirara.Compiler.PropertyDefinition property) : base(host) { propertyDefinition = property; }

		public ElementKind ElementKind { get { return ElementKind.Property; } }
		/// <summary>
		/// Type names are resolved in the declaring class only; unlike a method, a property passes
		/// no member scope.
		/// </summary>
		public IType GetContextType(string typeName) { return Host.GetType(propertyDefinition.DeclaringType as CoreModel.ClassSymbol, null, typeName); }
		public IType FindContextType(string typeName) { return Host.ResolveTypeName(propertyDefinition.DeclaringType as CoreModel.ClassSymbol, null, typeName); }
		public string GetOwnerTypeName() { return propertyDefinition.DeclaringType.FullName; }

		public string Name { get { return propertyDefinition.Name; } set { MemberDefinitionParts.SetName(propertyDefinition, value); } }
		public bool Static { get { return propertyDefinition.IsStatic; } set { propertyDefinition.IsStatic = value; } }
		public Visibility Visibility { get { return CirrusVisibility.FromAccess(propertyDefinition.Accessibility); } set { propertyDefinition.Accessibility = CirrusVisibility.ToAccess(value); } }
		public ITypeDefinition Owner { get { return MemberDefinitionParts.Owner(Host, propertyDefinition); } }
		IType IMember.Owner { get { return Owner; } }

		/// <summary>
		/// Reads and writes the property type as the result type of its parameter list.
		/// </summary>
		public IType Type { get { return Host.WrapType(propertyDefinition.Parameters.ResultType); } set { propertyDefinition.Parameters.ResultType = CompilerHost.UnwrapType(value); } }
		public int ParameterCount { get { return propertyDefinition.ParameterCount; } }
		public IParameterDefinition GetParameter(int no) { return Host.WrapParameter(propertyDefinition.Parameters[no]) as IParameterDefinition; }
		IParameter IProperty.GetParameter(int no) { return GetParameter(no); }

		public IParameterDefinition AddParameter(string name, ParameterModifier mode, IType type) {
			if (name == null) throw new ArgumentNullException("name");
			return MemberDefinitionParts.AddParameter(Host, propertyDefinition.Parameters, name, mode, type);
		}

		public void RemoveParameter(int no) { propertyDefinition.Parameters.RemoveItem(no); }

		public IMethodDefinition ReadMethod {
			get { return Host.WrapMethod(propertyDefinition.ContainingType) as IMethodDefinition; }
			// Only adapters from this file can be assigned, because the setter casts to
			// MethodDefinitionAdapter; null clears the accessor.
			set { propertyDefinition.ContainingType = value == null ? null : ((MethodDefinitionAdapter)value).methodDefinition; }
		}

		public IMethodDefinition WriteMethod {
			get { return Host.WrapMethod(propertyDefinition.ExplicitOwner) as IMethodDefinition; }
			// Same casting rule as ReadMethod, applied to the write accessor.
			set { propertyDefinition.ExplicitOwner = value == null ? null : ((MethodDefinitionAdapter)value).methodDefinition; }
		}

		IMethod IProperty.ReadMethod { get { return ReadMethod; } }
		IMethod IProperty.WriteMethod { get { return WriteMethod; } }

		/// <summary>A property without a write method.</summary>
		public bool ReadOnly {
			// Setting true removes the write method; setting false changes nothing, so a write
			// method has to be assigned through WriteMethod.
			get { return propertyDefinition.ExplicitOwner == null; }
			set { if (value) propertyDefinition.ExplicitOwner = null; }
		}

		// The read and write clauses as the parser keeps them (DeclaringScope, ImplementedScope): an
		// expression is a ValueHolderNode; with neither clause MemberBuilder gives the property its
		// implicit field @p_<name>, which the clauses then read and write.
		public Value ReadExpression { get { return Expression(propertyDefinition.DeclaringScope); } set { propertyDefinition.DeclaringScope = Holder(value); } }
		public Value WriteExpression { get { return Expression(propertyDefinition.ImplementedScope); } set { propertyDefinition.ImplementedScope = Holder(value); } }
		public bool ImplicitField {
			// True when the @P_ field already exists, or when neither clause is set and so one
			// will be generated.
			get { return GetImplicitField() != null || propertyDefinition.DeclaringScope == null && propertyDefinition.ImplementedScope == null; }
			// Setting true clears both clauses; setting false changes nothing.
			set { if (value) { propertyDefinition.DeclaringScope = null; propertyDefinition.ImplementedScope = null; } }
		}
		public IFieldDefinition GetImplicitField() { return Host.WrapField(propertyDefinition.DeclaringType.GetVar(CoreModel.TypeFindMethodsMask.All, "@P_" + propertyDefinition.UpperName)) as IFieldDefinition; }
		/// <summary>
		/// A clause that is not a ValueHolderNode, such as a missing one, reads as a null value.
		/// </summary>
		Value Expression(Prirara.Compiler.ElementBase clause) { return clause is ValueHolderNode ? Host.ToCirrusValue(((ValueHolderNode)clause).Value) : null; }
		/// <summary>
		/// A null value clears the clause; otherwise the value is built in the property's context
		/// and stored in a new holder.
		/// </summary>
		ValueHolderNode Holder(Value value) {
			if (value == null) return null;
			ValueHolderNode holder = new ValueHolderNode();
			holder.Value = Host.BuildValue(propertyDefinition, null, value);
			return holder;
		}

		/// <summary>
		/// The source position of the property declaration.
		/// </summary>
		public int EndCol { get { return propertyDefinition.Position.EndColumn; } }
		public int EndRow { get { return propertyDefinition.Position.EndLine; } }
		public string File { get { return propertyDefinition.Position.File; } }
		public int StartCol { get { return propertyDefinition.Position.StartColumn; } }
		public int StartRow { get { return propertyDefinition.Position.StartRow; } }

		public IAttributeDefinition GetAttribute(int no) { return MemberDefinitionParts.GetAttribute(Host, propertyDefinition, no); }
		IAttribute IAttributesProvider.GetAttribute(int no) { return GetAttribute(no); }
		public IAttributeDefinition AddAttribute() { return MemberDefinitionParts.AddAttribute(Host, propertyDefinition); }
		public IAttributeDefinition AddAttribute(IType aType, params Value[] aValues) { return MemberDefinitionParts.AddAttribute(Host, propertyDefinition, aType, aValues); }
		public void ClearAttributes() { MemberDefinitionParts.ClearAttributes(propertyDefinition); }
		public void RemoveAttribute(int no) { MemberDefinitionParts.RemoveAttribute(propertyDefinition, no); }
		public int AttributeCount { get { return MemberDefinitionParts.AttributeCount(propertyDefinition); } }
	}

	/// <summary>An event declared in source: Getter is its add method, Adder its remove method, Setter its raise method (as MemberBuilder builds them).</summary>
	class EventAdapter : TypeWrapperBase, IEventDefinition
	{
		/// <summary>
		/// The source event; the accessor properties below map onto its Getter, Adder and Setter
		/// slots as the type summary gives.
		/// </summary>
		internal Prirara.Compiler.EventDefinition eventDefinition;

		public EventAdapter(CompilerHost host, Prirara.Compiler.EventDefinition @event) : base(host) { eventDefinition = @event; }

		public ElementKind ElementKind { get { return ElementKind.Event; } }
		public IType GetContextType(string typeName) { return Host.GetType(eventDefinition.DeclaringType as CoreModel.ClassSymbol, null, typeName); }
		public IType FindContextType(string typeName) { return Host.ResolveTypeName(eventDefinition.DeclaringType as CoreModel.ClassSymbol, null, typeName); }
		public string GetOwnerTypeName() { return eventDefinition.DeclaringType.FullName; }

		public string Name { get { return eventDefinition.Name; } set { MemberDefinitionParts.SetName(eventDefinition, value); } }
		public bool Static { get { return eventDefinition.IsStatic; } set { eventDefinition.IsStatic = value; } }
		public Visibility Visibility { get { return CirrusVisibility.FromAccess(eventDefinition.Visibility); } set { eventDefinition.Visibility = CirrusVisibility.ToAccess(value); } }
		public ITypeDefinition Owner { get { return MemberDefinitionParts.Owner(Host, eventDefinition); } }
		IType IMember.Owner { get { return Owner; } }

		public IType Type { get { return Host.WrapType(eventDefinition.EventType); } set { eventDefinition.EventType = CompilerHost.UnwrapType(value); } }

		/// <summary>
		/// Like PropertyAdapter, each setter takes only a MethodDefinitionAdapter or null.
		/// </summary>
		public IMethodDefinition AddMethod {
			get { return Host.WrapMethod(eventDefinition.Getter) as IMethodDefinition; }
			set { eventDefinition.Getter = value == null ? null : ((MethodDefinitionAdapter)value).methodDefinition; }
		}

		public IMethodDefinition RemoveMethod {
			get { return Host.WrapMethod(eventDefinition.Adder) as IMethodDefinition; }
			set { eventDefinition.Adder = value == null ? null : ((MethodDefinitionAdapter)value).methodDefinition; }
		}

		public IMethodDefinition RaiseMethod {
			get { return Host.WrapMethod(eventDefinition.Setter) as IMethodDefinition; }
			set { eventDefinition.Setter = value == null ? null : ((MethodDefinitionAdapter)value).methodDefinition; }
		}

		IMethod IEvent.AddMethod { get { return AddMethod; } }
		IMethod IEvent.RemoveMethod { get { return RemoveMethod; } }
		IMethod IEvent.RaiseMethod { get { return RaiseMethod; } }

		// The event's storage as the parser keeps it (EventBody): none (or only a raise visibility)
		// gets the implicit field @e_<name> from MemberBuilder; a field named as its storage is a
		// NamedTypedNode, whose Flag asks for a raise method.
		public bool ImplicitField { get { return GetImplicitField() != null || eventDefinition.EventBody == null || eventDefinition.EventBody is KindedNode; } }
		public IFieldDefinition GetImplicitField() { return Host.WrapField(eventDefinition.DeclaringType.GetVar(CoreModel.TypeFindMethodsMask.All, "@E_" + eventDefinition.UpperName)) as IFieldDefinition; }
		/// <summary>
		/// Replaces whatever storage the event had with a node naming the given field; aRaise goes
		/// into the node's Flag to ask for a raise method.
		/// </summary>
		public void SetMember(IFieldDefinition field, bool aRaise) {
			NamedTypedNode storage = new NamedTypedNode();
			// The field must be a MemberBase, which FieldDefinition derives from; afterwards
			// ImplicitField is false unless an @E_ field already exists.
			storage.Target = ((MemberBase)field).field;
			storage.Flag = aRaise;
			eventDefinition.EventBody = storage;
		}

		public int EndCol { get { return eventDefinition.Position.EndColumn; } }
		public int EndRow { get { return eventDefinition.Position.EndLine; } }
		public string File { get { return eventDefinition.Position.File; } }
		public int StartCol { get { return eventDefinition.Position.StartColumn; } }
		public int StartRow { get { return eventDefinition.Position.StartRow; } }

		public IAttributeDefinition GetAttribute(int no) { return MemberDefinitionParts.GetAttribute(Host, eventDefinition, no); }
		IAttribute IAttributesProvider.GetAttribute(int no) { return GetAttribute(no); }
		public IAttributeDefinition AddAttribute() { return MemberDefinitionParts.AddAttribute(Host, eventDefinition); }
		public IAttributeDefinition AddAttribute(IType aType, params Value[] aValues) { return MemberDefinitionParts.AddAttribute(Host, eventDefinition, aType, aValues); }
		public void ClearAttributes() { MemberDefinitionParts.ClearAttributes(eventDefinition); }
		public void RemoveAttribute(int no) { MemberDefinitionParts.RemoveAttribute(eventDefinition, no); }
		public int AttributeCount { get { return MemberDefinitionParts.AttributeCount(eventDefinition); } }
	}
}
