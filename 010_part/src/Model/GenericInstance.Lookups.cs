namespace CoreModel
{
    /// <summary>
    /// A generic instance's members are its definition's: the lookups go to GenericType, and the
    /// caller puts the instance's arguments into what it reads (OverloadResolver.InstantiateGenerics /
    /// InstantiateType with the instance as owner), as LambdaRewriter does with a delegate's Invoke.
    /// Without these an instance answered nothing (TypeReference's defaults): no Invoke for
    /// Func&lt;Integer&gt;, no Add for List&lt;T&gt;, no members in a completion list.
    /// </summary>
    public partial class GenericInstance
    {
        public override void GetMembers(ref MemberEntry[] result) { result = null; if (genericType != null) genericType.GetMembers(ref result); }
        public override void GetMethods(TypeFindMethodsMask relation, string name, MethodList result) { if (genericType != null) genericType.GetMethods(relation, name, result); }
        public override void GetStaticMethods(TypeFindMethodsMask relation, string name, MethodList result) { if (genericType != null) genericType.GetStaticMethods(relation, name, result); }
        public override void GetConstructors(TypeFindMethodsMask relation, MethodList result) { if (genericType != null) genericType.GetConstructors(relation, result); }
        public override void GetProperties(TypeFindMethodsMask relation, string name, bool includeIndexed, MethodList result) { if (genericType != null) genericType.GetProperties(relation, name, includeIndexed, result); }
        public override void GetStaticProperties(TypeFindMethodsMask relation, string name, bool includeIndexed, MethodList result) { if (genericType != null) genericType.GetStaticProperties(relation, name, includeIndexed, result); }
        public override void GetEventProcs(TypeFindMethodsMask relation, string name, EventProcKind accessor, MethodList result) { if (genericType != null) genericType.GetEventProcs(relation, name, accessor, result); }
        public override void GetStaticEventProcs(TypeFindMethodsMask relation, string name, EventProcKind accessor, MethodList result) { if (genericType != null) genericType.GetStaticEventProcs(relation, name, accessor, result); }
        public override void GetBinOperators(OperatorKind op, MethodList result) { if (genericType != null) genericType.GetBinOperators(op, result); }
        public override void GetUnOperators(OperatorKind op, MethodList result) { if (genericType != null) genericType.GetUnOperators(op, result); }
        public override void GetAbstractMethods(MethodList result) { if (genericType != null) genericType.GetAbstractMethods(result); }
        public override FieldSymbol GetVar(TypeFindMethodsMask relation, string name) { return genericType == null ? null : genericType.GetVar(relation, name); }
        public override FieldSymbol GetStaticVar(TypeFindMethodsMask relation, string name) { return genericType == null ? null : genericType.GetStaticVar(relation, name); }
        public override FieldSymbol GetPropertyField(TypeFindMethodsMask relation, string name, bool isWrite) { return genericType == null ? null : genericType.GetPropertyField(relation, name, isWrite); }
        public override FieldSymbol GetStaticPropertyField(TypeFindMethodsMask relation, string name, bool isWrite) { return genericType == null ? null : genericType.GetStaticPropertyField(relation, name, isWrite); }
        public override ConstantSymbol GetConst(TypeFindMethodsMask relation, string name) { return genericType == null ? null : genericType.GetConst(relation, name); }
        public override ConstantSymbol[] GetConsts(TypeFindMethodsMask relation) { return genericType == null ? null : genericType.GetConsts(relation); }
        public override TypeReference GetNestedClass(TypeFindMethodsMask relation, string name) { return genericType == null ? null : genericType.GetNestedClass(relation, name); }
        public override string GetDefaultPropertyName() { return genericType == null ? null : genericType.GetDefaultPropertyName(); }
        public override bool HasConst(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasConst(relation, name); }
        public override bool HasConstructor(TypeFindMethodsMask relation) { return genericType != null && genericType.HasConstructor(relation); }
        public override bool HasEvent(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasEvent(relation, name); }
        public override bool HasStaticEvent(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasStaticEvent(relation, name); }
        public override bool HasMethod(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasMethod(relation, name); }
        public override bool HasGenericMethod(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasGenericMethod(relation, name); }
        public override bool HasStaticGenericMethod(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasStaticGenericMethod(relation, name); }
        public override bool HasProperty(TypeFindMethodsMask relation, string name, ref bool isIndexed) { return genericType != null && genericType.HasProperty(relation, name, ref isIndexed); }
        public override bool HasStaticMethod(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasStaticMethod(relation, name); }
        public override bool HasStaticProperty(TypeFindMethodsMask relation, string name, ref bool isIndexed) { return genericType != null && genericType.HasStaticProperty(relation, name, ref isIndexed); }
        public override bool HasVar(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasVar(relation, name); }
        public override bool HasStaticVar(TypeFindMethodsMask relation, string name) { return genericType != null && genericType.HasStaticVar(relation, name); }
    }
}
