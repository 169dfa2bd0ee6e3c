// Moved out of Prirara/Compiler/AddMetaClass.cs (which does not compile yet) into the global
// namespace beside BlockNode2: the statement checks, parsers and rewriters build method bodies as
// ScopeBlock2 without naming a namespace, and a namespace Prirara.CodeModel would hide CodeModel
// from every file in namespace Prirara.
using CodeModel;
using CoreModel;

/// <summary>
/// A block that also records the element that owns it.
/// </summary>
public class ScopeBlock2 : BlockNode2
{
	private ElementBase2 owner;
	public ElementBase2 Owner { get { return owner; } set { owner = value; } }
	public ScopeBlock2(ElementBase2 parent) : base(parent)
	{ }
	public ScopeBlock2(ElementBase2 parent, SourceLocation location) : this(parent)
	{ this.Position.Assign(location); }
}
