// The buffer editor's names for the code model's (009) parse-tree declarations: the type
// declaration a node lies in (ContainerNode: what SyntaxNode.EnclosingContainer, the code model's
// FindName, answers; a class block, an enum, an alias or a delegate) is b.NamedSymbol; a class,
// record or interface declaration with a member body, into which members are inserted
// (MarkerItem), is b.Scope.
global using ContainerNode = b.NamedSymbol;
global using MarkerItem = b.Scope;
global using ContainerKind = b.ContainerKind;
// A member with a declaring type and a type of its own (MetaTypedMember: field, method, property,
// event; DeclaringType, MemberType) is ڄ.MemberDefinition; a property (MetaProperty: ReadMethod,
// WriteMethod) ڄ.IProperty.
global using MetaTypedMember = ڄ.MemberDefinition;
global using MetaProperty = ڄ.IProperty;
