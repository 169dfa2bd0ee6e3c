/*
 * Exposes a compiler class symbol through the Cirrus type-definition interfaces so aspect code can
 * read and change it. Each Add method asks the symbol to create a member, sets its kind, static
 * flag, visibility and types, gives it both name forms, and returns it wrapped by the
 * CompilerHost; incoming IType values go through CompilerHost.UnwrapType. Remove methods take
 * either an index or a wrapper, casting the wrapper to its adapter class to reach the underlying
 * object. Interfaces, implements entries and attributes live on the symbol itself, so changes show
 * in later reads through this adapter.
 */
namespace AspectBinding {
  using System;
  using System.Collections.Generic;
  using BranoMex.Prirara.Compiler.Properties;
  using BranoMex.Prirara.Cirrus;
  using BranoMex.Prirara.Cirrus.Values;

  internal class TypeDefinitionAdapter : ElementBase, IType, IGenericParametersProvider, IElementDefinition, IPosition, IAttributeDefinitionProvider, IAttributesProvider, ITypeDefinition, ITypeReference {
    /// <summary>
    /// The same symbol is also handed to the base constructor; every member below reads and edits
    /// it directly.
    /// </summary>
    internal CoreModel.ClassSymbol definition;
    public BranoMex.Prirara.Cirrus.ElementKind ElementKind { get { return BranoMex.Prirara.Cirrus.ElementKind.Type; } }
    public TypeDefinitionAdapter(CompilerHost host, CoreModel.ClassSymbol classSymbol) : base(host, classSymbol) { definition = classSymbol; }
		/// <summary>
		/// Passing a null method makes the name resolve in the scope of the class alone, with no
		/// method scope.
		/// </summary>
		public IType FindContextType(string name) { return Host.ResolveTypeName(definition, (CoreModel.MethodDefinition)null, name); }
		public IType GetContextType(string name) { return Host.GetType(definition, (CoreModel.MethodDefinition)null, name); }
		public IType GetSelfType() { return Host.WrapType(definition.SelfType); }
		public string GetUniqueIdentifier(string baseName) { if (baseName == null) throw new System.ArgumentNullException(@"aBaseName"); string name = baseName; string upperName = CoreModel.Helpers.ToUpperFast(baseName); if (!name.StartsWith(@"@")) { name = @"@p_" + name; upperName = @"@P_" + upperName; }; if (definition.FindMember(upperName, null, CodeModel.LookupFlags.None, true) == null) return name; int counter = (int)0; for (; ;) { if (definition.FindMember(upperName + counter.ToString(), null, CodeModel.LookupFlags.None, true) == null) return name + counter.ToString(); counter++; }; }
		/// <summary>
		/// Constructors get the fixed name ".ctor" and are public; isStatic picks between an
		/// instance constructor and a class constructor, which GetClassConstructor finds later.
		/// </summary>
		public IMethodDefinition AddConstructor(bool isStatic) { CoreModel.MethodDefinition method = definition.CreateMethod(); method.Kind = CoreModel.MethodKind2.Constructor; method.IsStatic = isStatic; method.Visibility = CoreModel.AccessLevel.Public; method.SetName(@".ctor", @".CTOR"); return Host.WrapMethod(method) as IMethodDefinition; }
		public IEventDefinition AddEvent(string name, IType type, bool isStatic) { if (name == null) throw new System.ArgumentNullException(@"name"); Prirara.Compiler.EventDefinition eventDefinition = definition.CreateEvent(); eventDefinition.SetName(name, CoreModel.Helpers.ToUpperFast(name)); eventDefinition.EventType = CompilerHost.UnwrapType(type); eventDefinition.IsStatic = isStatic; return Host.WrapEvent(eventDefinition) as IEventDefinition; }
		public IFieldDefinition AddField(string name, IType type, bool isStatic) { if (name == null) throw new System.ArgumentNullException(@"name"); CoreModel.FieldSymbol field = definition.CreateField(); field.SetName(name, CoreModel.Helpers.ToUpperFast(name)); field.FieldType = CompilerHost.UnwrapType(type); field.IsStatic = isStatic; return Host.WrapField(field) as IFieldDefinition; }
		/// <summary>
		/// The entry is a ConstantExpression whose Container is the interface method, ValueType the
		/// interface type and Owner the implementing method, the layout ImplementsAdapter reads
		/// back. The casts need a MethodAdapter and a MethodDefinitionAdapter; any other
		/// implementation of the interfaces throws InvalidCastException. The entry is appended to
		/// ImplementsEntries, so ImplementsCount grows by one.
		/// </summary>
		public IImplements AddImplements(IMethodDefinition method, IType interfaceType, IMethod interfaceMethod) { if (interfaceMethod == null) throw new System.ArgumentNullException(@"interfacemethod"); if (interfaceType == null) throw new System.ArgumentNullException(@"interfacetype"); if (method == null) throw new System.ArgumentNullException(@"method"); Prirara.Compiler.ConstantExpression implementation = new Prirara.Compiler.ConstantExpression(); implementation.Container = ((MethodAdapter)interfaceMethod).Method; implementation.ValueType = CompilerHost.UnwrapType(interfaceType); implementation.Owner = ((MethodDefinitionAdapter)method).methodDefinition; definition.ImplementsEntries.Add(implementation); return Host.WrapImplements(implementation); }
		public void AddInterface(IType type) { if (type == null) throw new System.ArgumentNullException(@"value"); definition.AddInterface(CompilerHost.UnwrapType(type)); }
		/// <summary>
		/// New methods are always public and of Normal kind; type becomes the result type and no
		/// parameters are added.
		/// </summary>
		public IMethodDefinition AddMethod(string name, IType type, bool isStatic) { if (name == null) throw new System.ArgumentNullException(@"name"); CoreModel.MethodDefinition method = definition.CreateMethod(); method.Kind = CoreModel.MethodKind2.Normal; method.IsStatic = isStatic; method.Visibility = CoreModel.AccessLevel.Public; method.Parameters.ResultType = CompilerHost.UnwrapType(type); method.SetName(name, CoreModel.Helpers.ToUpperFast(name)); return Host.WrapMethod(method) as IMethodDefinition; }
		/// <summary>
		/// Finalizers are fixed as instance, protected and marked Override, with "~" as both name
		/// forms; no parameters or result type are set.
		/// </summary>
		public IMethodDefinition AddFinalizer() { CoreModel.MethodDefinition finalizer = definition.CreateMethod(); finalizer.Kind = CoreModel.MethodKind2.Finalizer; finalizer.IsStatic = (bool)false; finalizer.Visibility = CoreModel.AccessLevel.Protected; finalizer.Flags = CoreModel.MethodFlags.Override; finalizer.SetName(@"~", @"~"); return Host.WrapMethod(finalizer) as IMethodDefinition; }
		/// <summary>
		/// Builds a public static special-name method with positional parameters param1 and param2
		/// for the left and right types. The switch maps each operator to its op_ name; any value
		/// not listed, including the exclusive-or case, falls to op_ExclusiveOr.
		/// </summary>
		public IMethodDefinition AddOperator(BinaryOperator operatorKind, IType resultType, IType leftType, IType rightType) { if (resultType == null) throw new System.ArgumentNullException(@"result"); if (leftType == null) throw new System.ArgumentNullException(@"parameter1"); if (rightType == null) throw new System.ArgumentNullException(@"parameter2"); CoreModel.MethodDefinition method = definition.CreateMethod(); method.Kind = CoreModel.MethodKind2.Operator; method.IsSpecialName = true; method.IsStatic = (bool)true; method.Visibility = CoreModel.AccessLevel.Public; method.Parameters.ResultType = CompilerHost.UnwrapType(resultType); method.Parameters.AddItem("param1", "PARAM1", CompilerHost.UnwrapType(leftType), CoreModel.ParameterMode.Positional); method.Parameters.AddItem("param2", "PARAM2", CompilerHost.UnwrapType(rightType), CoreModel.ParameterMode.Positional); switch (operatorKind) { case BinaryOperator.Add: method.SetName("op_Addition", @"OP_ADDITION"); break; case BinaryOperator.And: method.SetName("op_BitwiseAnd", @"OP_BITWISEAND"); break; case BinaryOperator.Divide: method.SetName("op_Division", @"OP_DIVISION"); break; case BinaryOperator.Equal: method.SetName("op_Equality", @"OP_EQUALITY"); break; case BinaryOperator.Greater: method.SetName("op_GreaterThan", @"OP_GREATERTHAN"); break; case BinaryOperator.GreaterOrEqual: method.SetName("op_GreaterThanOrEqual", @"OP_GREATERTHANOREQUAL"); break; case BinaryOperator.In: method.SetName("op_In", @"OP_IN"); break; case BinaryOperator.Less: method.SetName("op_LessThan", @"OP_LESSTHAN"); break; case BinaryOperator.LessOrEqual: method.SetName("op_LessThanOrEqual", @"OP_LESSTHANOREQUAL"); break; case BinaryOperator.Modulus: method.SetName("op_Modulus", @"OP_MODULUS"); break; case BinaryOperator.Multiply: method.SetName("op_Multiply", @"OP_MULTIPLY"); break; case BinaryOperator.NotEqual: method.SetName("op_Inequality", @"OP_INEQUALITY"); break; case BinaryOperator.Or: method.SetName("op_BitwiseOr", @"OP_BITWISEOR"); break; case BinaryOperator.ShiftLeft: method.SetName("op_LeftShift", @"OP_LEFTSHIFT"); break; case BinaryOperator.ShiftRight: method.SetName("op_RightShift", @"OP_RIGHTSHIFT"); break; case BinaryOperator.Subtract: method.SetName("op_Subtraction", @"OP_SUBTRACTION"); break; default: method.SetName("op_ExclusiveOr", @"OP_EXCLUSIVEOR"); break; }; return Host.WrapMethod(method) as IMethodDefinition; }
		/// <summary>
		/// Same shape as the binary overload with a single parameter named param; any operator not
		/// listed, such as unary plus, gets op_UnaryPlus.
		/// </summary>
		public IMethodDefinition AddOperator(UnaryOperator operatorKind, IType resultType, IType operandType) { if (resultType == null) throw new System.ArgumentNullException(@"result"); if (operandType == null) throw new System.ArgumentNullException(@"parameter"); CoreModel.MethodDefinition method = definition.CreateMethod(); method.Kind = CoreModel.MethodKind2.Operator; method.IsSpecialName = true; method.IsStatic = (bool)true; method.Visibility = CoreModel.AccessLevel.Public; method.Parameters.ResultType = CompilerHost.UnwrapType(resultType); method.Parameters.AddItem("param", "PARAM", CompilerHost.UnwrapType(operandType), CoreModel.ParameterMode.Positional); switch (operatorKind) { case UnaryOperator.Cast: method.SetName("op_Explicit", @"OP_EXPLICIT"); break; case UnaryOperator.Decrement: method.SetName("op_Decrement", @"OP_DECREMENT"); break; case UnaryOperator.ImplicitCast: method.SetName("op_Implicit", @"OP_IMPLICIT"); break; case UnaryOperator.Increment: method.SetName("op_Increment", @"OP_INCREMENT"); break; case UnaryOperator.Minus: method.SetName("op_UnaryNegation", @"OP_UNARYNEGATION"); break; case UnaryOperator.BitwiseNot: method.SetName("op_OnesComplement", @"OP_ONESCOMPLEMENT"); break; default: method.SetName("op_UnaryPlus", @"OP_UNARYPLUS"); break; }; return Host.WrapMethod(method) as IMethodDefinition; }
		/// <summary>
		/// Properties are created public with type as their result type; no accessors are added
		/// here.
		/// </summary>
		public IPropertyDefinition AddProperty(string name, IType type, bool isStatic) { if (name == null) throw new System.ArgumentNullException(@"name"); Prirara.Compiler.PropertyDefinition property = definition.CreateProperty(); property.IsStatic = isStatic; property.Accessibility = CoreModel.AccessLevel.Public; property.Parameters.ResultType = CompilerHost.UnwrapType(type); property.SetName(name, CoreModel.Helpers.ToUpperFast(name)); return Host.WrapProperty(property) as IPropertyDefinition; }
		public int EventCount { get { return definition.EventCount; } }
		public int FieldCount { get { return definition.FieldCount; } }
		public IEventDefinition GetEvent(int index) { return Host.WrapEvent(definition.GetEvent(index)) as IEventDefinition; }
		public IFieldDefinition GetField(int index) { return Host.WrapField(definition.GetField(index)) as IFieldDefinition; }
		public IMethodDefinition GetMethod(int index) { return Host.WrapMethod(definition.GetMethod(index)) as IMethodDefinition; }
		public IPropertyDefinition GetProperty(int index) { return Host.WrapProperty(definition.GetProperty(index)) as IPropertyDefinition; }
		public int MethodCount { get { return definition.MethodCount; } }
		public int PropertyCount { get { return definition.PropertyCount; } }
		public void RemoveEvent(int index) { definition.RemoveEvent(index); }
		/// <summary>
		/// Searches from the last event backwards and removes only the first match found; an event
		/// not in this class is ignored without error.
		/// </summary>
		public void RemoveEvent(IEventDefinition eventDefinition) { if (eventDefinition == null) throw new System.ArgumentNullException(@"event"); Prirara.Compiler.EventDefinition target = ((EventAdapter)eventDefinition).eventDefinition; for (int index = (int)definition.EventCount - 1; index >= 0; index--) { if (definition.GetEvent(index) == target) { definition.RemoveEvent(index); return; }; }; }
		public void RemoveField(int index) { definition.RemoveField(index); }
		/// <summary>
		/// The wrapper is cast to MemberBase and its field read with "as", so a wrapper for another
		/// kind of member gives a null target that matches no field.
		/// </summary>
		public void RemoveField(IFieldDefinition field) { if (field == null) throw new System.ArgumentNullException(@"field"); CoreModel.FieldSymbol target = ((MemberBase)field).field as CoreModel.FieldSymbol; for (int index = (int)definition.FieldCount - 1; index >= 0; index--) { if (definition.GetField(index) == target) { definition.RemoveField(index); return; }; }; }
		public void RemoveImplements(int index) { definition.ImplementsEntries.RemoveAt(index); }
		/// <summary>
		/// Removes the wrapped entry object itself, so an entry made by AddImplements on this class
		/// can be removed through the adapter it returned.
		/// </summary>
		public void RemoveImplements(IImplements value) { if (value == null) throw new System.ArgumentNullException(@"value"); definition.ImplementsEntries.Remove(((ImplementsAdapter)value).implementation); }
		public void RemoveInterface(int index) { definition.RemoveInterface(index); }
		/// <summary>
		/// Array.IndexOf compares the unwrapped reference with Equals on the current interface
		/// array; if no match is found nothing is removed.
		/// </summary>
		public void RemoveInterface(IType type) { if (type == null) throw new System.ArgumentNullException(@"value"); CoreModel.TypeReference[] interfaces = definition.Interfaces; int index = System.Array.IndexOf(interfaces, CompilerHost.UnwrapType(type)); if (index != -1) { definition.RemoveInterface(index); } }
		public void RemoveMethod(int index) { definition.RemoveMethod(index); }
		public void RemoveMethod(IMethodDefinition method) { if (method == null) throw new System.ArgumentNullException(@"method"); definition.RemoveMethod(((MethodDefinitionAdapter)method).methodDefinition); }
		public void RemoveProperty(int index) { definition.RemoveProperty(index); }
		/// <summary>
		/// Backward scan like RemoveEvent: removes the first match from the end and returns, and
		/// ignores a property not found.
		/// </summary>
		public void RemoveProperty(IPropertyDefinition property) { if (property == null) throw new System.ArgumentNullException(@"field"); Prirara.Compiler.PropertyDefinition target = ((PropertyAdapter)property).propertyDefinition; for (int index = (int)definition.PropertyCount - 1; index >= 0; index--) { if (definition.GetProperty(index) == target) { definition.RemoveProperty(index); return; }; }; }
		/// <summary>
		/// Only enums accept a new underlying type, otherwise a CirrusException is thrown before
		/// anything changes. The type is stored by retyping the VALUE__ field; if that field is
		/// missing the setter returns without effect. Reading goes through the base class.
		/// </summary>
		public IType EnumUnderlyingType { get { return base.EnumUnderlyingType; } set { if (value == null) throw new System.ArgumentNullException(@"newvalue"); if (!definition.IsEnum) throw new BranoMex.Prirara.Cirrus.CirrusException(BranoMex.Prirara.Compiler.Properties.Resources.MsgaspectCannotSetEnumUnderlyingType); CoreModel.FieldSymbol valueField = definition.GetVar(CoreModel.TypeFindMethodsMask.All, @"VALUE__"); if (valueField != null) { valueField.FieldType = CompilerHost.UnwrapType(value); }; } }
		/// <summary>
		/// An empty namespace gives just the name, while "A.B" and "C" give "A.B.C"; a null
		/// namespace still throws. Both the full name and its ToUpperFast form are stored.
		/// </summary>
		public void SetName(string namespaceName, string name) { if (namespaceName == null) throw new System.ArgumentNullException(@"namespace"); if (name == null) throw new System.ArgumentNullException(@"name"); string fullName = string.IsNullOrEmpty(namespaceName) ? name : namespaceName + @"." + name; definition.SetNames(fullName, CoreModel.Helpers.ToUpperFast(fullName)); }
		public IType ParentType { get { return base.ParentType; } set { if (value == null) throw new System.ArgumentNullException(@"parenttype"); definition.ParentType = CompilerHost.UnwrapType(value); } }
		public bool Sealed { get { return definition.IsSealed; } set { definition.IsSealed = value; } }
		/// <summary>
		/// For a type not nested in another, only Private, Assembly and Public are accepted:
		/// Private and Assembly clear IsPublic, Public sets it, and any other value throws before
		/// the access level is touched. Then, nested or not, the access level is set, with Public
		/// and any value not listed mapping to Public.
		/// </summary>
		public Visibility Visibility { get { return base.Visibility; } set { if (definition.NestedIn == (CoreModel.ClassSymbol)null) { switch (value) { case Visibility.Private: case Visibility.Assembly: definition.IsPublic = (bool)false; break; case Visibility.Public: definition.IsPublic = (bool)true; break; default: throw new BranoMex.Prirara.Cirrus.CirrusException(BranoMex.Prirara.Compiler.Properties.Resources.MsgAspectOnlyPrivateAndPublicAllowedforNonNestedTypes); }; }; switch (value) { case Visibility.Assembly: definition.Visibility = CoreModel.AccessLevel.Assembly; break; case Visibility.AssemblyAndProtected: definition.Visibility = CoreModel.AccessLevel.AssemblyAndProtected; break; case Visibility.AssemblyOrProtected: definition.Visibility = CoreModel.AccessLevel.AssemblyOrProtected; break; case Visibility.Private: definition.Visibility = CoreModel.AccessLevel.Private; break; case Visibility.Protected: definition.Visibility = CoreModel.AccessLevel.Protected; break; default: definition.Visibility = CoreModel.AccessLevel.Public; break; }; } }
		/// <summary>
		/// Returns the first static constructor in method order, or null when the class has none.
		/// </summary>
		public override IMethod GetClassConstructor() { for (int index = 0; index < definition.MethodCount; index++) { CoreModel.MethodDefinition method = definition.GetMethod(index); if (method.Kind == CoreModel.MethodKind2.Constructor && method.IsStatic) { return Host.WrapMethod(method); } }; return null; }
		public override int AttributeCount { get { if (definition.CustomAttributes == null) { return 0; } else return definition.CustomAttributes.Count; } }
		/// <summary>
		/// The explicit interface form indexes CustomAttributes as it stands and does not create
		/// the list first, unlike the public overload below.
		/// </summary>
		IAttribute IAttributesProvider.GetAttribute(int index) { return Host.WrapAttributeDefinition(null, definition.CustomAttributes[index], Element); }
		/// <summary>
		/// The attribute list is created empty on first use here and in the methods below, so
		/// CustomAttributes is non-null after any of them runs.
		/// </summary>
		public IAttributeDefinition GetAttribute(int index) { if (definition.CustomAttributes == null) definition.CustomAttributes = new CoreModel.AttributeList(); return Host.WrapAttributeDefinition(null, definition.CustomAttributes[index], Element); }
		public IAttributeDefinition AddAttribute() { if (definition.CustomAttributes == null) definition.CustomAttributes = new CoreModel.AttributeList(); return Host.WrapAttributeDefinition(null, definition.CustomAttributes.Add(), Element); }
		/// <summary>
		/// Creates the attribute through AddAttribute, sets its type, then adds the parameters in
		/// order; a null parameters array adds none.
		/// </summary>
		public IAttributeDefinition AddAttribute(IType type, params Value[] parameters) { IAttributeDefinition attribute = (IAttributeDefinition)AddAttribute(); attribute.Type = type; if (parameters != null) { for (int index = 0; index < parameters.Length; index++) { attribute.AddParameter(parameters[index]); }; }; return attribute; }
		public void ClearAttributes() { if (definition.CustomAttributes == null) definition.CustomAttributes = new CoreModel.AttributeList(); definition.CustomAttributes.Clear(); }
		public void RemoveAttribute(int index) { if (definition.CustomAttributes == null) definition.CustomAttributes = new CoreModel.AttributeList(); definition.CustomAttributes.RemoveAt(index); }
		/// <summary>
		/// The position properties forward to the symbol's Location and reflect whatever location
		/// it holds now.
		/// </summary>
		public int EndCol { get { return definition.Location.EndColumn; } }
		public int EndRow { get { return definition.Location.EndLine; } }
		public string File { get { return definition.Location.File; } }
		public int StartCol { get { return definition.Location.StartColumn; } }
		public int StartRow { get { return definition.Location.StartRow; } }
		/// <summary>
		/// Counts and indexes the same ImplementsEntries list that AddImplements appends to and
		/// RemoveImplements edits.
		/// </summary>
		public override int ImplementsCount { get { return definition.ImplementsEntries.Count; } }
		/// <summary>
		/// A new wrapper is made on each call from the stored entry, so the underlying entry, not
		/// the wrapper, carries the data.
		/// </summary>
		public override IImplements GetImplements(int index) { return Host.WrapImplements(definition.ImplementsEntries[index]); }
	}
}
