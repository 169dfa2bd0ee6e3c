using System;
using Eco.UmlCodeAttributes;
using Eco.UmlRt.Impl;
using Eco.UmlRt;
using Eco.ObjectRepresentation;

namespace Eco.ReflectionReader
{
  /// <summary>
  /// This class represents an unresolved association link (AssociationEnd). It links the association to a name. 
  /// </summary>
  public class AssociationLink
  {
    /// <summary>
    /// The name of the association.
    /// </summary>
    public readonly string Association;
    /// <summary>
    /// The AssociationEnd.
    /// </summary>
    public readonly AssociationEndNormal AssociationEnd;
    /// <summary>
    /// The index of this element in the collection.
    /// </summary>
    public readonly int Index;

    /// <summary>
    /// Creates a new AssociationLink between <em>association</em> and <em>associationEnd</em>.
    /// </summary>
    public AssociationLink(string association, AssociationEndNormal associationEnd, int index)
    {
      // Kept until association ends are resolved by name, after all classes have been read.
      this.Association = association;
      this.AssociationEnd = associationEnd;
      // Index orders this end among the ends of its association.
      this.Index = index;
    }
  }

  /// <summary>
  /// This class represents an unresolved link (Class == AssociationClass)
  /// </summary>
  public class AssociationClassLink
  {
    /// <summary>
    /// The name of the association class.
    /// </summary>
    public readonly string Association;
    /// <summary>
    /// The class.
    /// </summary>
    public readonly UmlClass Class_;

    /// <summary>
    /// Creates a new AssociationClassLink between <em>association</em> and <em>class_</em>.
    /// </summary>
    public AssociationClassLink(string association, UmlClass class_)
    {
      // Pairs a class with the association name it is the class of, to be resolved once that
      // association exists.
      this.Association = association;
      this.Class_ = class_;
    }
  }

  /// <summary>
  /// An association end with no navigability, i.e. query.
  /// </summary>
  public class NonNavigableAssociationEndData
  {
    /// <summary>
    /// The class of this end.
    /// </summary>
    public readonly Type Type_;
    /// <summary>
    /// The custom attributes associated with this end.
    /// </summary>
    public CustomAttributeCracker EndAttributes;
    /// <summary>
    /// The association with this end.
    /// </summary>
    public UmlAssociation Association;

    /// <summary>
    /// Creates an AssociationEnd read from code.
    /// </summary>
    public NonNavigableAssociationEndData(Type t, CustomAttributeCracker endAttributes, UmlAssociation association)
    {
      // EndAttributes and Association stay writable, so they can be set after construction.
      this.Type_ = t;
      this.EndAttributes = endAttributes;
      this.Association = association;
    }
  }
}
