using System.Collections.Generic;

/// <summary>
/// A type reference projected from an underlying type.
/// </summary>
public class ProjectedType : NamespaceTypeRef
{
	private TypeRef underlyingType;
	private ContainerSymbol container;
	private bool isComplete;
	private TypeRef owner;
	private List<TypeRef> members = new List<TypeRef>();

	public ProjectedType( object source, OverloadResolver resolver )
		: base( source, resolver )
	{
	}

	public override string FullName
	{
		get { return Name; }
	}

	public TypeRef UnderlyingType
	{
		get { return underlyingType; }
		set { underlyingType = value; }
	}

	public List<TypeRef> Members
	{
		get { return members; }
	}

	public ContainerSymbol Container
	{
		get { return container; }
		set { container = value; }
	}

	public bool IsComplete
	{
		get { return isComplete; }
		set { isComplete = value; }
	}

	public TypeRef Owner
	{
		get { return owner; }
		set { owner = value; }
	}
}
