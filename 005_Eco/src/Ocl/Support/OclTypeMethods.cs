/*
 * Exposes the public members of the CLR types behind the model's simple data types as OCL
 * operations. OclTypeMethodInstaller walks each type once and turns declared methods,
 * constructors, readable properties and public fields into operation objects. It resolves every
 * parameter and return type to a classifier, renames reserved or clashing names, and hands each
 * operation to the type service while logging a signature line. The operation classes convert
 * incoming OCL elements to CLR values, call the member through reflection inside an
 * auto-subscription scope, and wrap the result as a constant.
 */
namespace Eco.Ocl.Support 
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using SCG = System.Collections.Generic;
	using System.Reflection;
	using Eco.Support;
	using Eco.UmlRt;

	public class OclTypeMethodInstaller
	{
		/// <summary>
		/// Human-readable log with one line per installed operation, prefixed by tags, plus a
		/// timing line appended by InstallTypeMethods.
		/// </summary>
		private StringBuilder m_Signatures = new StringBuilder();

		private Eco.Services.ITypeService m_TypeService;
		private Eco.UmlRt.IEcoTypeSystem m_TypeSystem;
		/// <summary>
		/// Renames applied before a member is installed; for example, a CLR Substring is exposed as
		/// ClrSubstring.
		/// </summary>
		private Dictionary<string, string> m_DupeNames = new Dictionary<string, string>();
		/// <summary>
		/// Names that are never installed from a method or field, whatever type declares them.
		/// </summary>
		private Dictionary<string, string> m_SystemMethods = new Dictionary<string, string>();

		/// <summary>
		/// Maps CLR operator method names to OCL infix symbols. An op_ name missing from this map
		/// is not installed.
		/// </summary>
		private Dictionary<string, string> m_KnownOperators = new Dictionary<string, string>();

		/// <summary>
		/// Keyed by upper-cased signature. It holds both the type service's prior operations and
		/// everything installed here, and GetUniqueName checks it for a free name.
		/// </summary>
		Dictionary<string, IOclOperation> m_OrgOperations = new Dictionary<string, IOclOperation>();
		/// <summary>
		/// Used as a set. A type found here has already been walked, which also ends recursion when
		/// ResolveType reaches a tuple type again.
		/// </summary>
		private Dictionary<IDataType, IDataType> installedTypes = new Dictionary<IDataType, IDataType>();

		public OclTypeMethodInstaller(Eco.Services.ITypeService typeService, IEcoTypeSystem typeSystem)
		{
			m_Signatures = new StringBuilder();

			m_TypeService = typeService;
			m_TypeSystem = typeSystem;
			// Seeding with the existing operations makes a CLR member with an equal signature take
			// a _dupe suffix instead of reusing that name. The comparison ignores case.
			foreach (IOclOperation op in typeService.InstalledOclOperations)
				m_OrgOperations[GetOpSignature(op).ToUpperInvariant()] = op;

			m_DupeNames["Substring"] = "ClrSubstring";
			m_SystemMethods.Add("ToString", "ToString");
			m_SystemMethods.Add("GetHashCode", "GetHashCode");
			m_SystemMethods.Add("CompareTo", "CompareTo");
			m_SystemMethods.Add("Equals", "Equals");
			
			m_KnownOperators.Add("op_Division", "/");
			m_KnownOperators.Add("op_Addition", "+");
			m_KnownOperators.Add("op_Multiply", "*");
			m_KnownOperators.Add("op_Subtraction", "-");
			m_KnownOperators.Add("op_UnaryNegation", "unary-");
			m_KnownOperators.Add("op_LessThan", "<");
			m_KnownOperators.Add("op_LessThanOrEqual", "<=");
			m_KnownOperators.Add("op_GreaterThan", ">");
			m_KnownOperators.Add("op_GreaterThanOrEqual", ">=");
			m_KnownOperators.Add("op_Equality", "=");
			m_KnownOperators.Add("op_Modulus", "%");
		}

		public string Signatures
		{
			get { return m_Signatures.ToString(); }
		}

		public Eco.Services.ITypeService TypeService
		{
			get { return m_TypeService; }
		}

		public Eco.UmlRt.IEcoTypeSystem TypeSystem
		{
			get { return m_TypeSystem; }
		}

		private void InstallMethodsForType(IDataType type)
		{
			if (type == null)
				throw new ArgumentNullException("umlClass");
			// The type is marked before its members are walked, so a tuple type met again through
			// ResolveType during this walk returns at once.
			if (installedTypes.ContainsKey(type)) return;
			installedTypes[type] = type;
			System.Type clrType = type.ObjectType;

			// DeclaredOnly keeps inherited methods out. Getters are skipped because the property
			// loop installs them under the property name.
			foreach (MethodInfo mi in clrType.GetMethods(BindingFlags.Public | BindingFlags.Instance|BindingFlags.Static | BindingFlags.DeclaredOnly))
			{
				string name = mi.Name;
				if (name.StartsWith("get_")) continue; // hide "get_"-methods
				if (name == "op_Equality") continue; // Hide op_Equality
				InstallMethodInfo(mi.Name, mi, type, false);
			}

			foreach (ConstructorInfo ci in type.ObjectType.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				InstallConstructorInfo(ci, type);
			}

			// No DeclaredOnly here, so inherited properties appear too. Only readable properties
			// are installed, flagged as properties.
			foreach(PropertyInfo pi in type.ObjectType.GetProperties(BindingFlags.Static|BindingFlags.Public|BindingFlags.Instance))
			{
				if (pi.GetGetMethod() != null)
					InstallMethodInfo(pi.Name, pi.GetGetMethod(), type, true);
			}

			// Only public instance fields are exposed; static fields are not.
			foreach(FieldInfo fi in type.ObjectType.GetFields(BindingFlags.Instance|BindingFlags.Public))
			{
				InstallFieldInfo(fi, type);
			}

		}

		public void InstallStaticMethodsForType(System.Type type)
		{
			// Does nothing when the type system is not browsable, as InstallTypeMethods does.
			if (!TypeSystem.IsBrowsable) return;
			foreach (MethodInfo mi in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] paramInfos = mi.GetParameters();
				if (paramInfos.Length == 0) continue; // only operate on methods with args
				if (mi.Name.StartsWith("get_")) continue; //  hide "get_"-methods
				// The first parameter's type decides the owner, so a static Scale(Money m, int n)
				// is offered on the classifier for Money.
				IClassifier parampType = ResolveType(paramInfos[0].ParameterType);

				InstallMethodInfo(mi.Name, mi, parampType, false);
			}
		}

		/// <summary>
		/// Returns null when the type system has no classifier for t, and callers drop any member
		/// with a null type. A tuple type backed by a CLR class is walked on first sight, so its
		/// members are installed too.
		/// </summary>
		private IClassifier ResolveType(System.Type t)
		{
			IClassifier cl = TypeSystem.GetClassifierByType(t);
			if(cl is ITupleType && t.IsClass && !installedTypes.ContainsKey(cl as ITupleType))
				InstallMethodsForType(cl as ITupleType);
			return cl;
		}

		private void InstallConstructorInfo(ConstructorInfo ci, IDataType type)
		{
			bool resolved = true;
			ParameterInfo[] infos = ci.GetParameters();
			// Slot 0 holds the owning type and slots 1 to n hold the constructor parameters, the
			// same layout as for methods. OclConstructorMethod also uses slot 0 as its result
			// type.
			IClassifier[] paramtypes = new IClassifier[infos.Length+1];
			paramtypes[0] = type;
			for (int i = 0; i < infos.Length; i++)
			{
				paramtypes[i+1] = ResolveType(infos[i].ParameterType);
				resolved = resolved && paramtypes[i+1] != null;
			}

			// A single unresolvable parameter drops the whole constructor.
			if (resolved)
				InstallOperation(new OclConstructorMethod(ci, paramtypes));
		}

		private void InstallMethodInfo(string name, MethodInfo mi, IClassifier type, bool isProperty)
		{
			if( m_SystemMethods.ContainsKey(name) )
				return; // name reserved

			bool isInfix = false;
			if (m_DupeNames.ContainsKey(name))
				name = m_DupeNames[name];

			// Example: op_Addition declared on a non-primitive type becomes the infix "+", while
			// op_Implicit is not in the map and is dropped.
			if (name.StartsWith(@"op_"))
			{
				// Operators that newer frameworks declare on primitive types (float, double) are
				// left out: they would make every comparison of two integers ambiguous between
				// them and decimal's operators.
				if (m_KnownOperators.ContainsKey(name) && !mi.DeclaringType.IsPrimitive)
				{
					name = m_KnownOperators[name];
					isInfix = true;
				}
				else
				{
					return;
				}
			}
			if (mi.ReturnType == null && !(TypeService is Eco.Services.IActionLanguageTypeService))
				return;
			
			// The return type and every parameter must resolve; any null drops the member.
			IClassifier retType = ResolveType(mi.ReturnType);
			bool resolved = (retType != null);
			ParameterInfo[] infos = mi.GetParameters();

			IClassifier[] paramtypes = new IClassifier[infos.Length+1];

			paramtypes[0] = type;
			for (int i = 0; i < infos.Length; i++)
			{
				paramtypes[i+1] = ResolveType(infos[i].ParameterType);
				resolved = resolved && paramtypes[i+1] != null;
			}

			if (resolved)
			{
				string uniqueName;
				// A static method whose first parameter is the owning type becomes an instance
				// operation on it, with that argument as receiver. For example, static Add(Money
				// a, Money b) on Money is offered as a.Add(b). Copying from slot 1 drops the owner
				// slot, and the receiver takes its place.
				if (mi.IsStatic && paramtypes.Length > 1 && paramtypes[1].Equals(type))
				{
					uniqueName = GetUniqueName(name, mi, type, false);
					IClassifier[] actualparams = new IClassifier[paramtypes.Length-1];
					for (int i = 1; i < paramtypes.Length; i++)
						actualparams[i-1] = paramtypes[i];
					InstallOperation(new OclStaticInstanceMethod(uniqueName, mi, actualparams, retType, isProperty, isInfix));
				}
				else
				{
					// Any other static method becomes a type operation with a static signature.
					// Instance methods keep slot 0 as receiver.
					uniqueName = GetUniqueName(name, mi, type, mi.IsStatic);
					InstallOperation(new OclInstanceMethod(uniqueName, mi, paramtypes, retType, isProperty, isInfix));
				}
			}
		}

		private void InstallFieldInfo(FieldInfo fi, IClassifier type)
		{
			string name = fi.Name;
			if( m_SystemMethods.ContainsKey(name) )
				return; // name reserved

			if (m_DupeNames.ContainsKey(name))
				name = m_DupeNames[name];

			IClassifier retType = ResolveType(fi.FieldType);
			bool resolved = (retType != null);

			// A field has only the receiver slot, so the operation takes no arguments.
			IClassifier[] paramtypes = new IClassifier[1];
			paramtypes[0] = type;

			if(resolved)
			{
				InstallOperation(new OclInstanceField(name, fi, retType, paramtypes));
			}
		}

		public void InstallOperation(IOclOperation op)
		{
			// The type service receives the operation first; the rest of this method only records
			// it.
			TypeService.InstallOperation(op);

			string signature = GetOpSignature(op);

			// Tags: [C] constructor, [H-Name] static helper declared on a class other than the
			// receiver's CLR type, [SI] static helper on that type itself, [S] other static, [P]
			// property, [INFX] infix.
			if (op is OclConstructorMethod)
				m_Signatures.Append(@"[C]");
			else if (op is OclStaticInstanceMethod)
			{
				// include declaring type
				var infType = op.FormalParameters[0].UMLType.ObjectType;
				if ((op as OclStaticInstanceMethod).MethodInfo.DeclaringType != infType)
					m_Signatures.Append(@"[H-" + (op as OclStaticInstanceMethod).MethodInfo.DeclaringType.Name + "]");
				else
					m_Signatures.Append(@"[SI]");
			}
			else if (op.IsTypeOperation)
				m_Signatures.Append(@"[S]");
			if (op is AbstractOclInstanceMethod)
			{
				if ((op as AbstractOclInstanceMethod).IsProperty)
					m_Signatures.Append(@"[P]");
				if (!op.IsPostFix)
					m_Signatures.Append(@"[INFX]");
			}

				m_Signatures.Append(signature);
			if (op.ResultType != null )
				m_Signatures.Append(": " + op.ResultType.Name());
			m_Signatures.AppendLine();

			// Recorded under the upper-cased signature, so later members with the same name and
			// parameters get a _dupe suffix.
			m_OrgOperations[signature.ToUpperInvariant()] = op;
		}

		/// <summary>
		/// Builds "static Owner.Name(P1, P2)" from the formal parameters, using slot 0 only as
		/// owner and listing slots 1 onward.
		/// </summary>
		public static string GetOpSignature(IOclOperation op)
		{
			StringBuilder buf = new StringBuilder();
			if (op.IsTypeOperation) 
				buf.Append(@"static ");

			buf.Append(op.FormalParameters[0].Name() + ".");

			buf.Append(op.Name);
			buf.Append(@"(");
			for (int i = 1; i < op.FormalParameters.Length; i++)
			{
				if (i != 1) buf.Append(", ");
				buf.Append(op.FormalParameters[i].Name());
			}
			buf.Append(")");
			return buf.ToString();
		}
		
		/// <summary>
		/// Builds the same shape from reflection data before the operation exists, so GetUniqueName
		/// can test a candidate name. Parameters are written as CLR type names.
		/// </summary>
		private string GetOpSignature(string name, System.Reflection.MethodInfo mi, Eco.UmlRt.IClassifier rootType, bool isStatic)
		{
			StringBuilder buf = new StringBuilder();
			if (isStatic) buf.Append(@"static ");
			buf.Append(rootType.Name + ".");
			buf.Append(name);
			buf.Append(@"(");
			ParameterInfo[] infos = mi.GetParameters();
			int offs = 0;
			// When a static CLR method is installed as an instance operation, its first parameter
			// is the receiver and is left out of the list.
			if (isStatic != mi.IsStatic)
				offs = 1;

			for (int i = offs; i < infos.Length; i++)
			{
				if (i > offs) buf.Append(", ");
				buf.Append(infos[i].ParameterType.ToString());
			}
			buf.Append(")");
			return buf.ToString();
		}

		private string GetUniqueName(string orgName, System.Reflection.MethodInfo mi, Eco.UmlRt.IClassifier type, bool isStatic)
		{
			string newName = this.GetOpSignature(orgName, mi, type, isStatic);
			string newOrgName = orgName;

			// Example: if the upper-cased signature for Round is taken, Round_dupe1 and then
			// Round_dupe2 are tried until one is free. Only the chosen name is returned.
			for( int suffix = 1; m_OrgOperations.ContainsKey(newName.ToUpperInvariant());)
			{
				newOrgName = orgName + @"_dupe" + (suffix++).ToString();
				newName = this.GetOpSignature(newOrgName, mi, type, isStatic);
			}

			return newOrgName;
		}

		public void InstallTypeMethods()
		{
			if (!TypeSystem.IsBrowsable) return;
			// Timing is taken only to append it to the signature log.
			DateTime ticks1 = DateTime.Now;
			if (TypeSystem == null)
				throw new ArgumentNullException("typeSystem");
			foreach (IDataType type in TypeSystem.AllDatatypes)
			{
				// Only simple types are walked here; tuple types are reached through ResolveType
				// when a signature uses them.
				if (type is ISimpleType)
					InstallMethodsForType(type as ISimpleType);
			}
			DateTime ticks2 = DateTime.Now;
			long time = ticks2.Ticks - ticks1.Ticks;
			TimeSpan span = ticks2 - ticks1;
			m_Signatures.AppendLine("Time: "+time.ToString()+" ticks - "+span.ToString());
		}
	}

	[EcoOclOperationResourcedHelp("Eco.Interfaces.resources:OclHelpTypeMethod")]
	public abstract class OclTypeMethod : OclOperationBase
	{
		/// <summary>
		/// Install layout: slot 0 holds the receiver or owner, and the arguments follow.
		/// </summary>
		private readonly IClassifier[] m_EcoParameters;
		private readonly IClassifier m_ReturnType;

		protected readonly string m_Name;

		public IClassifier[] EcoParameters
		{
			get { return m_EcoParameters; }
		}

		public OclTypeMethod(string name, IClassifier[] ecoParameters, IClassifier returnType)
		{
			m_Name = name;
			m_EcoParameters = ecoParameters;
			m_ReturnType = returnType;
		}

		protected abstract object Invoke(object root, object[] parameters);

		/// <summary>
		/// Builds a List&lt;T&gt;, where T is the element type's CLR type, and fills it with each
		/// converted element. A null element gives an empty list, not null.
		/// </summary>
		private object ConvertListElement(ICollectionType targetType, Eco.ObjectRepresentation.IElement element)
		{
			IOclType type = Support.GetOclTypeFor(targetType.ElementType);
			
			System.Type generic = System.Type.GetType("System.Collections.Generic.List`1");
			
			System.Type[] param = { targetType.ElementType.ObjectType };
			System.Type constructed = generic.MakeGenericType(param);
            
			System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(constructed);
			// make list
			if (element != null)
			{
				foreach (Eco.ObjectRepresentation.IElement el in element.GetAsCollection())
					list.Add(Support.ConvertElement(type, el));
			}
			return list;
		}

		private object ConvertElement(IOclType targetType, Eco.ObjectRepresentation.IElement el, Type clrTargetType)
		{
			object res;
			if (targetType.UMLType is ICollectionType)
				res = ConvertListElement(targetType.UMLType as ICollectionType, el);
			else
				res = Support.ConvertElement(targetType, el);
			return ConvertNullValues(res, targetType, clrTargetType);
		}

		/// <summary>
		/// A missing value for a simple type becomes that type's default content when the CLR type
		/// cannot hold null. For example, null for an int-backed type becomes its default.
		/// </summary>
		private object ConvertNullValues(object value, IOclType targetType, Type clrTargetType)
		{
			if (value == null && targetType.HasUmlType() && targetType.UMLType is ISimpleType && !Eco.Support.TypeSupport.IsNullable(clrTargetType))
				return (targetType.UMLType as ISimpleType).DefaultContent;
			else
				return value;
		}

		/// <summary>
		/// Converts the receiver and each argument, invokes the member, and stores the result as an
		/// owned constant of ResultType. Type operations skip the receiver and leave root null.
		/// </summary>
		public override void Evaluate(IOclOperationParameters oclParameters)
		{
			if (oclParameters == null) throw new ArgumentNullException("oclParameters");
			object root = null;
			if (!this.IsTypeOperation)
			{
				Eco.ObjectRepresentation.IElement rootElement = oclParameters.Values[0].Element;
				root = ConvertElement(FormalParameters[0], rootElement, GetClrParameterType(0));
			}

			// Holds one CLR argument per classifier after slot 0.
			object[] myParameters = new object[m_EcoParameters.Length-1];
			for (int i = 1; i < FormalParameters.Length; i++)
			{
				myParameters[i-1] = ConvertElement(FormalParameters[i], oclParameters.Values[i].Element, GetClrParameterType(0));
			}

			object res = null;
			// The invocation runs inside an auto-subscription scope tied to the caller's
			// resubscribe subscriber. The scope is disposed when the block exits, even on an
			// exception.
			using (Support.AutoSubscriptionService.StartSubscribe(oclParameters.SubscriberBlock.ResubscribeSubscriber))
			{
				res = Invoke(root, myParameters);
			}
			oclParameters.Result.SetOwnedElement(Support.CreateNewConstant(ResultType, res));
		}

		/// <summary>
		/// Get the Common Language Runtime used to parameter with the given index.
		/// </summary>
		/// <param name="index">Zero based index.</param>
		/// <returns></returns>
		protected abstract System.Type GetClrParameterType(int index);

		/// <summary>
		/// Get the Common Language Runtime used to parameter with the given index for the given mehod.
		/// </summary>
		protected System.Type GetClrParameterType(int index, System.Reflection.MethodBase method)
		{
			// Index 0 is the receiver, so it maps to the declaring type; index n maps to CLR
			// parameter n-1.
			if (index == 0)
				return method.DeclaringType;
			else
				return method.GetParameters()[index - 1].ParameterType;
		}

		/// <summary>
		/// Maps each classifier to an OCL type for InternalInit. Subclasses set IsTypeOperation or
		/// IsInfix before calling this.
		/// </summary>
		protected override void Init()
		{
			IOclType[] types = new IOclType[m_EcoParameters.Length];
			for (int i = 0; i < m_EcoParameters.Length; i++)
				types[i] = Support.GetOclTypeFor(m_EcoParameters[i]);
			InternalInit(m_Name, types, Support.GetOclTypeFor(m_ReturnType));
		}
	}

	internal class OclConstructorMethod : OclTypeMethod
	{
		private readonly ConstructorInfo m_ConstructorInfo;

		public ConstructorInfo ConstructorInfo
		{
			get { return m_ConstructorInfo; }
		}

		/// <summary>
		/// Named Create. The owning type in slot 0 is both its first formal parameter and its
		/// result type.
		/// </summary>
		public OclConstructorMethod(ConstructorInfo constructor, IClassifier[] ecoParameters)
			: base(@"Create", ecoParameters, ecoParameters[0])
		{
			m_ConstructorInfo = constructor;
		}

		protected override object Invoke(object root, object[] parameters)
		{
			// root is not used; the converted arguments go straight to the constructor.
			return this.ConstructorInfo.Invoke(parameters);
		}

		protected override void Init()
		{
			// As a type operation, Evaluate does not convert a receiver.
			IsTypeOperation = true;
			base.Init ();
		}
			
		protected override System.Type GetClrParameterType(int index)
		{
			return GetClrParameterType(index, ConstructorInfo);
		}			
	}

	internal abstract class AbstractOclInstanceMethod : OclTypeMethod
	{
		private readonly bool m_IsInfix;
		private readonly bool m_IsProperty;
		private readonly MethodInfo m_MethodInfo;

		public bool IsProperty
		{
			get { return m_IsProperty; }
		}

		public MethodInfo MethodInfo
		{
			get { return m_MethodInfo; }
		}

		public AbstractOclInstanceMethod(string name, MethodInfo mi, IClassifier[] ecoParameters, IClassifier returnType, bool isProperty, bool isInfix)
			: base(name, ecoParameters, returnType)
		{
			m_MethodInfo = mi;
			m_IsProperty = isProperty;
			m_IsInfix = isInfix;
		}


		protected override System.Type GetClrParameterType(int index)
		{
			return GetClrParameterType(index, MethodInfo);
		}
		
		protected override void Init()
		{
			IsInfix = m_IsInfix;
			base.Init();
		}
	}

	internal class OclInstanceMethod : AbstractOclInstanceMethod
	{
		public OclInstanceMethod(string name, MethodInfo mi, IClassifier[] ecoParameters, IClassifier returnType, bool isProperty, bool isInfix)
			: base(name, mi, ecoParameters, returnType, isProperty, isInfix)
		{

		}

		protected override object Invoke(object root, object[] parameters)
		{
			object res = null;
			// A null receiver on an instance method yields null without invoking anything.
			if (root != null || this.IsTypeOperation)
				res = this.MethodInfo.Invoke(root, parameters);
			if (this.MethodInfo.ReturnType == null)
				res = true;
			return res;
		}

      
		protected override void Init()
		{
			// A static CLR method that was not turned into a receiver-style helper becomes a type
			// operation.
			IsTypeOperation = MethodInfo.IsStatic;
			base.Init();
		}
	}

	internal class OclStaticInstanceMethod : AbstractOclInstanceMethod
	{
		public OclStaticInstanceMethod(string name, MethodInfo mi, IClassifier[] ecoParameters, IClassifier returnType, bool isProperty, bool isInfix)
			: base(name, mi, ecoParameters, returnType, isProperty, isInfix)
		{
		}


		protected override object Invoke(object root, object[] parameters)
		{
			object res = null;
			// Puts the receiver back in front of the arguments, because the CLR method takes it as
			// its first parameter, and invokes the method statically.
			object[] prms = new object[parameters.Length+1];
			prms[0] = root;
			for (int i = 0; i < parameters.Length; i++)
				prms[i+1] = parameters[i];
			res = this.MethodInfo.Invoke(null, prms);
			if (this.MethodInfo.ReturnType == null)
				res = true;
			return res;
		}
        
		protected override void Init()
		{
			// Always an instance operation in OCL, even though the CLR method is static.
			IsTypeOperation = false;
			base.Init();
		}
	}

	internal class OclInstanceField : OclTypeMethod
	{
		private readonly FieldInfo m_FieldInfo;

		public FieldInfo FieldInfo
		{
			get { return m_FieldInfo; }
		}

		public OclInstanceField(string name, FieldInfo fi, IClassifier returnType, IClassifier[] ecoParameters)
			: base(name, ecoParameters, returnType)
		{
			this.m_FieldInfo = fi;
		}

		protected override System.Type GetClrParameterType(int index)
		{
			// Only the receiver slot exists for a field.
			if (index == 0)
				return this.FieldInfo.DeclaringType;
			else 
				throw new InvalidOperationException("Fields don't have parameters");
		}

		protected override void Init()
		{
			IsInfix = false;
			base.Init();
		}
        
		protected override object Invoke(object root, object[] parameters)
		{
			// Reads the public instance field from the converted receiver; the parameters are
			// unused.
			return FieldInfo.GetValue(root);
		}
	}
}
