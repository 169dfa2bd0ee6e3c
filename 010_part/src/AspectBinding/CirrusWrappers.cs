using System;
using System.Collections.Generic;

using System.Windows.Forms;

using BranoMex.Prirara.Cirrus;

using BranoMex.Prirara.Cirrus.Values;

namespace AspectBinding
{
	/// <summary>
	/// Deriving from MarshalByRefObject means a plugin in another AppDomain gets a proxy to this
	/// wrapper rather than a serialized copy.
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
    /// Adapts a compiler type symbol to the plugin IType interface. Every returned symbol is
    /// wrapped through the host.
    /// </summary>
    class TypeAdapter : TypeWrapperBase, IType
    {
		internal Rock.Type Symbol;

        public TypeAdapter(CompilerHost host, Rock.Type type) : base(host) {
        	this.Symbol = type;
        }

		public bool IsAssignableFrom(IType type) {
			// An argument that does not unwrap to a compiler type is reported as incompatible
			// rather than raising an error.
			Rock.Type ttype = CompilerHost.UnwrapType(type);
			if (ttype == null) return false;
			return this.Symbol.IsCompatibleWith(ttype, null);
		}

		public bool IsAssignableTo(IType type) {
			Rock.Type ttype = CompilerHost.UnwrapType(type);
			if (ttype == null) return false;
			// The roles are swapped relative to IsAssignableFrom: here the argument is checked
			// against this symbol.
			return ttype.IsCompatibleWith(this.Symbol, null);
		}

        public string Fullname {
            get { 
                return DescribeType(Symbol);
            }
        }

        public static string DescribeType(Rock.Type type) {
            // Rename (Local) kinds can be stacked, so unwrap every layer until the underlying type
            // is reached before describing it.
            for(;type != null && type.Kind == Rock.TypeKinds.Local;) {
                type = ((Rock.ModifiedType)type).ModActualType;
            }
            switch (type.Kind) {
                case Rock.TypeKinds.Named:
                    return type.FullName;
                case Rock.TypeKinds.Instance: {
                    // These checks run in this order and the first match wins, so the queryable
                    // and parallel wordings take priority over the plain "sequence of" text.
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
                        // A future with no type argument has no element to describe, so it is
                        // shown as the bare word.
                        if (type.GenInstParamCount == 0) {
                            return "future";
                        } else {
                            return "future " + DescribeType(type.GetGenInstParam(0));
                        }
                    }
                    if (type.IsNullable) {
                        return "nullable " + DescribeType(((Rock.NullableType)type).PrimaryType);
                    }
                    // A generic instance is shown as its definition plus arguments. The arity
                    // suffix is cut off first, so "List`1" over Int32 becomes
                    // "System.Collections.Generic.List<System.Int32>".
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
                // Generic parameters are described only by owner and position, for example "method
                // 0" or "type 1", never by their declared name.
                case Rock.TypeKinds.GenParam: 
                    if (type.GenOwnerMethod != null) 
                        return "method " + type.GenParameterNo;
                    else
                        return "type " + type.GenParameterNo;
                case Rock.TypeKinds.PriraraStandardMod:
                    return "^" + DescribeType(type.SubType);
                // Each dimension prints as low..high. A missing high bound leaves the range open,
                // so lows [0,1] with highs [9] give "array[0..9, 1..] of X".
                case Rock.TypeKinds.ByteArray: {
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
                case Rock.TypeKinds.Array:
                    return "array of " + DescribeType(type.SubType);
                case Rock.TypeKinds.PriraraStdByRefMod:
                    return "^" + DescribeType(type.SubType);
                default:
                    // Anonymous types are recognised by a zero kind together with the
                    // AnonymousType class, before any name is used.
                    if (type.Kind == 0 && type is Rock.AnonymousType) return "<anonymous type>";
                    // Nested types are prefixed with the recursive description of their outer
                    // type, for example "Outer.Inner".
                    if (type.NestedIn != null) return DescribeType(type.NestedIn) + "." + type.Name;
                    // An unnamed type is described as an empty string rather than null.
                    return type.Name ?? "";
            }
        }

        public virtual string Name {
			get {
				// Only the last dot splits the name, so "A.B.C" gives Name "C" and Namespace
				// "A.B".
				string s = Symbol.Name;
				int pos = s.LastIndexOf('.');
				if (pos == -1) return s;
				return s.Substring(pos+1);
			}
		}

		public string Namespace {
			get {
				string s = Symbol.Name;
				int pos = s.LastIndexOf('.');
				// A name without a dot has an empty namespace, and Name returns the whole string.
				if (pos == -1) return "";
				return s.Substring(0, pos);
			}
		}

		public IMethod[] GetBinaryOperators(BinaryOperator op) {
			Rock.MethodList list = new Rock.MethodList();
			switch(op) {
				case BinaryOperator.Add: this.Symbol.GetBinOperators(Rock.BinOpKinds.Add, list); break;
				case BinaryOperator.Subtract: this.Symbol.GetBinOperators(Rock.BinOpKinds.Sub, list); break;
				case BinaryOperator.Multiply: this.Symbol.GetBinOperators(Rock.BinOpKinds.Mul, list); break;
				case BinaryOperator.Divide: this.Symbol.GetBinOperators(Rock.BinOpKinds.Div, list); break;
				case BinaryOperator.Modulus: this.Symbol.GetBinOperators(Rock.BinOpKinds.Rem, list); break;
				case BinaryOperator.BitwiseAnd: this.Symbol.GetBinOperators(Rock.BinOpKinds.BitAnd, list); break;
				case BinaryOperator.BitwiseOr: this.Symbol.GetBinOperators(Rock.BinOpKinds.BitOr, list); break;
				case BinaryOperator.BitwiseXor: this.Symbol.GetBinOperators(Rock.BinOpKinds.BitXOr, list); break;
				case BinaryOperator.Equals: this.Symbol.GetBinOperators(Rock.BinOpKinds.Eq, list); break;
				case BinaryOperator.NotEquals: this.Symbol.GetBinOperators(Rock.BinOpKinds.Neq, list); break;
				case BinaryOperator.Greater: this.Symbol.GetBinOperators(Rock.BinOpKinds.Greater, list); break;
				case BinaryOperator.GreaterOrEquals: this.Symbol.GetBinOperators(Rock.BinOpKinds.GreaterOrEq, list); break;
				case BinaryOperator.Less: this.Symbol.GetBinOperators(Rock.BinOpKinds.Less, list); break;
				case BinaryOperator.LessOrEquals: this.Symbol.GetBinOperators(Rock.BinOpKinds.LessOrEq, list); break;
				case BinaryOperator.ShiftLeft: this.Symbol.GetBinOperators(Rock.BinOpKinds.Shl, list); break;
				case BinaryOperator.ShiftRight: this.Symbol.GetBinOperators(Rock.BinOpKinds.Shr, list); break;
				default: this.Symbol.GetBinOperators(Rock.BinOpKinds.LogAnd, list); break;
			}
			// The result array is sized to the number of matching operator methods and is empty
			// when none exist.
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		public IConstant GetConstant(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			// The cast yields null when the wrapped field does not implement IConstant.
			return Host.WrapField(this.Symbol.GetConst(Rock.LookupOpts.Default, Rock.StringEntry.Get(name))) as IConstant;
		}

		public IMethod[] GetConstructors() {
			Rock.MethodList list = new Rock.MethodList();
			this.Symbol.GetConstructors(Rock.LookupOpts.Default, list);
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		public IEvent[] GetEvents(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Rock.MethodList list = new Rock.MethodList();
			// Every accessor found is mapped back to its owning event. Unlike the property
			// lookups, no deduplication happens here, so one event may appear once per accessor.
			this.Symbol.GetEventProcs(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), Rock.EventAspect.Unknown, list);
			IEvent[] result = new IEvent[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapEvent(this.Symbol.GetEventForMethod(list.GetItem(i)));
			}
			return result;
		}

		public IField GetField(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			return Host.WrapField(this.Symbol.GetVar(Rock.LookupOpts.Default, Rock.StringEntry.Get(name)));
		}

		/// <summary>
		/// The base adapter reports no implements entries, matching the zero ImplementsCount.
		/// Subclasses may override both together.
		/// </summary>
		public virtual IImplements GetImplements(int i) {
			return null;
		}

		public IType GetInterface(int i) {
			// The index must be below InterfaceCount.
			return Host.WrapType(this.Symbol.Interfaces[i]);
		}

		public IMember[] GetMembers() {
			Rock.MemberSignature[] list = null;
			this.Symbol.GetMembers(ref list);
			// The compiler leaves the list null when there are no members, so return an empty
			// array instead.
			if (list == null) return new IMember[0];
			IMember[] result = new IMember[list.Length];
			for (int i = 0; i < list.Length; i++) {
				result[i] = Host.WrapMember(list[i].Mbr);
			}
			return result;
		}

		public IMethod[] GetMethods(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Rock.MethodList list = new Rock.MethodList();
			this.Symbol.GetMethods(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), list);
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		public ITypeReference GetNestedClass(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			// The cast yields null when the wrapped result does not implement ITypeReference.
			return Host.WrapType(this.Symbol.GetNestedClass(Rock.LookupOpts.Default, Rock.StringEntry.Get(name))) as ITypeReference;
		}

		public ITypeReference GetNestedClass(int i) {
			// The index must be below NestedClassCount.
			return Host.WrapType(this.Symbol.GetNestedClasses()[i]) as ITypeReference;
		}

		public IMethod[] GetOperators(UnaryOperator op) {
			Rock.MethodList list = new Rock.MethodList();
			switch(op) {
				case UnaryOperator.BitwiseNot: this.Symbol.GetUnOperators(Rock.UnOpKinds.BitNot, list); break;
				case UnaryOperator.Dereference: this.Symbol.GetUnOperators(Rock.UnOpKinds.Deref, list); break;
				case UnaryOperator.LogicalNot: this.Symbol.GetUnOperators(Rock.UnOpKinds.LogNot, list); break;
				case UnaryOperator.Minus: this.Symbol.GetUnOperators(Rock.UnOpKinds.Neg, list); break;
				case UnaryOperator.Plus: this.Symbol.GetUnOperators(Rock.UnOpKinds.Plus, list); break;
				case UnaryOperator.PointerTo: this.Symbol.GetUnOperators(Rock.UnOpKinds.PtrOf, list); break;
				default: this.Symbol.GetUnOperators(Rock.UnOpKinds.Inc, list); break;
			}
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		public IProperty[] GetProperties(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Rock.MethodList list = new Rock.MethodList();
			// Both passes of the lookup (false, then true) append to the same list. Several
			// accessor methods can map back to one property, so wrapped results are deduplicated
			// with List.Contains, which relies on the wrapper's equality.
			this.Symbol.GetProperties(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), false, list);
			this.Symbol.GetProperties(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), true, list);
			System.Collections.Generic.List<IProperty> res = new List<IProperty>();
			for (int i = 0; i < list.Count; i++) {
				IProperty potential = Host.WrapProperty(this.Symbol.GetPropertyForMethod(list.GetItem(i)));
				if (!res.Contains(potential)) res.Add(potential);
			}
			return res.ToArray();
		}

		public IEvent[] GetStaticEvents(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Rock.MethodList list = new Rock.MethodList();
			// Same accessor-to-event mapping as GetEvents, for static events.
			this.Symbol.GetStaticEventProcs(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), Rock.EventAspect.Unknown, list);
			IEvent[] result = new IEvent[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapEvent( this.Symbol.GetEventForMethod(list.GetItem(i)));
			}
			return result;
		}

		public IField GetStaticField(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			return Host.WrapField(this.Symbol.GetStaticVar(Rock.LookupOpts.Default, Rock.StringEntry.Get(name)));
		}

		public IMethod[] GetStaticMethods(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Rock.MethodList list = new Rock.MethodList();
			this.Symbol.GetStaticMethods(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), list);
			IMethod[] result = new IMethod[list.Count];
			for (int i = 0; i < result.Length; i++) {
				result[i] = Host.WrapMethod(list.GetItem(i));
			}
			return result;
		}

		public IProperty[] GetStaticProperties(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Rock.MethodList list = new Rock.MethodList();
			// Same two-pass lookup and deduplication as GetProperties, for static members.
			this.Symbol.GetStaticProperties(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), false, list);
			this.Symbol.GetStaticProperties(Rock.LookupOpts.Default, Rock.StringEntry.Get(name), true, list);
			System.Collections.Generic.List<IProperty> res = new List<IProperty>();
			for (int i = 0; i < list.Count; i++) {
				IProperty potential = Host.WrapProperty(this.Symbol.GetPropertyForMethod(list.GetItem(i)));
				if (!res.Contains(potential)) res.Add(potential);
			}
			return res.ToArray();
		}
		public virtual int ImplementsCount {
			get { return 0; }
		}

		public int InterfaceCount {
			get { return this.Symbol.Interfaces.Length; }
		}

		public TypeKind Kind {
			get { 
				// Compiler kinds not listed below are all reported as Anonymous.
				switch (this.Symbol.Kind) {
                    case Rock.TypeKinds.Struct:
						return TypeKind.Value;
                    case Rock.TypeKinds.Instance:
						return TypeKind.Generic; 
                    case Rock.TypeKinds.GenParam:
                    case Rock.TypeKinds.GenMethodParam:
                    case Rock.TypeKinds.GenParamRef:
						return TypeKind.GenericParameter;
                    case Rock.TypeKinds.Class:
						return TypeKind.Class;
					case Rock.TypeKinds.PriraraStdByRefMod:
						return TypeKind.Reference;
                    case Rock.TypeKinds.ByteArray:
                        return TypeKind.ByteArray;
                    case Rock.TypeKinds.PriraraStandardMod:
						return TypeKind.Pointer;
                    case Rock.TypeKinds.Array:
						return TypeKind.Array;
                    case Rock.TypeKinds.Local:
                        return TypeKind.Rename;
					default:
						return TypeKind.Anonymous;
				}
			}
		}

		public int NestedClassCount {
			get {
				Rock.Type[] nests = this.Symbol.GetNestedClasses();
				// A null nested-class array counts as zero.
				if (nests != null) return nests.Length;
				return 0;
			}
		}

		public IType ParentType {
			get { return Host.WrapType(this.Symbol.ParentType); }
		}
	}
}
