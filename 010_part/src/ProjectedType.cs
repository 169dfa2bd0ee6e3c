/*
 * Stores the data for a type taken from another type: the underlying type, a resolution context,
 * an owner, a completeness flag and a list of member types, each set and read by callers, with
 * Name also serving as FullName.
 */
using FrontEnd;
using CodeModel;
using Metadata;
using System.Collections.Generic;
using CoreModel;

/// <summary>
/// A type reference projected from an underlying type.
/// </summary>
public class ProjectedType : TypeLinkDefinition
{
	private TypeReference underlyingType;
	private ResolutionContext container;
	private bool isComplete;
	private TypeReference owner;
	/// <summary>
	/// Created once with the object and never replaced, so callers add to it in place through
	/// Members.
	/// </summary>
	private List<TypeReference> members = new List<TypeReference>();

	public ProjectedType( object source, OverloadResolver resolver )
		: base( source, resolver )
	{
	}

	public override string FullName
	{
		get { return Name; }
	}

	public TypeReference UnderlyingType
	{
		get { return underlyingType; }
		set { underlyingType = value; }
	}

	public List<TypeReference> Members
	{
		get { return members; }
	}

	public ResolutionContext Container
	{
		get { return container; }
		set { container = value; }
	}

	public bool IsComplete
	{
		get { return isComplete; }
		set { isComplete = value; }
	}

	public TypeReference Owner
	{
		get { return owner; }
		set { owner = value; }
	}
}
