/*
 * Supplies default tagged values for each UML element kind, keyed by the kind's name, such as
 * "Class" or "Attribute". The static constructor fills one collection per kind with
 * tag/default-text pairs and then registers each collection under its kind name.
 * GetDefaultForUmlClassName looks a kind up and returns the registered collection itself, so every
 * caller gets the same shared instance. A name that is not registered gives null.
 */
using System.Collections.Generic;
using System;

namespace Eco.UmlRt.Impl
{
	/// <summary>
	/// Default-tagged values for various uml-classes.
	/// </summary>
public abstract class DefaultTaggedValues
{
	/// <summary>
	/// Maps a kind name to its defaults using the default string comparer, which is case-sensitive,
	/// so "class" finds nothing while "Class" does.
	/// </summary>
	private static readonly Dictionary<string, ITaggedValueCollection> C_Dictionary = new Dictionary<string, ITaggedValueCollection>();

	private static readonly TaggedValueCollectionImpl c_Model = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_Package = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_Class = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_Association = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_Attribute = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_AssociationEnd = new TaggedValueCollectionImpl();
	/// <summary>
	/// Region gets no entries but is still registered, so looking up "Region" returns an empty
	/// collection rather than null.
	/// </summary>
	private static readonly TaggedValueCollectionImpl c_Region = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_State = new TaggedValueCollectionImpl();
	private static readonly TaggedValueCollectionImpl c_Method = new TaggedValueCollectionImpl();


	static DefaultTaggedValues()
	{
		// Every value is stored as text. true.ToString() gives "True", and both false.ToString()
		// and bool.FalseString give "False", so the two styles used below produce equal values.
		c_Model.Add(EcoTaggedValues.GenerateMultiplicityConstraints.Tag, true.ToString());
		c_Model.Add(EcoTaggedValues.OptimisticLocking.Tag, "ModifiedMembers");
		c_Model.Add(EcoTaggedValues.RegionDefinitions.Tag, string.Empty);
		c_Model.Add(EcoTaggedValues.GenerateDefaultRegions.Tag, true.ToString());

		c_Package.Add(EcoTaggedValues.OptimisticLocking.Tag, "<Default>");
		
		c_Class.Add(EcoTaggedValues.TableMapping.Tag, "Own");
		// Placeholders such as "<Name>" and "<Default>" are stored as literal text; nothing in
		// this class replaces them.
		c_Class.Add(EcoTaggedValues.TableName.Tag, "<Name>");
		c_Class.Add(EcoTaggedValues.PMapperName.Tag, "<Default>");
		c_Class.Add(EcoTaggedValues.DefaultStringRepresentation.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.DerivationExpressions.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.Versioned.Tag, false.ToString());
		c_Class.Add(EcoTaggedValues.OptimisticLocking.Tag, "<Default>");
		c_Class.Add(EcoTaggedValues.FormerNames.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.GenerateDefaultRegion.Tag, false.ToString());
		c_Class.Add(UmlTaggedValues.Persistence.Tag, UmlTaggedValues.PersistenceTV.Persistent);
		c_Class.Add(EcoTaggedValues.DatabaseName.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.PrimaryKey.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.PrimaryKeyMapper.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.Discriminator.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.DiscriminatorImpl.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.DiscriminatorValue.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.DefaultColor.Tag, string.Empty);
		c_Class.Add(EcoTaggedValues.Presentation.Tag, string.Empty);

		c_Association.Add(EcoTaggedValues.FormerNames.Tag, string.Empty);
		c_Association.Add(UmlTaggedValues.Persistence.Tag, UmlTaggedValues.PersistenceTV.Persistent);
		c_Association.Add(UmlTaggedValues.Derived.Tag, false.ToString());
		c_Association.Add(EcoTaggedValues.DerivedSettable.Tag, bool.FalseString);

		// 255.ToString() stores the text "255". Precision and Scale are stored as the text "-1".
		c_Attribute.Add(EcoTaggedValues.Length.Tag, 255.ToString()); 
		c_Attribute.Add(EcoTaggedValues.Precision.Tag, "-1");
		c_Attribute.Add(EcoTaggedValues.Scale.Tag, "-1");
		c_Attribute.Add(EcoTaggedValues.AllowNULL.Tag, false.ToString());
		c_Attribute.Add(EcoTaggedValues.DelayedFetch.Tag, false.ToString());
		c_Attribute.Add(EcoTaggedValues.ColumnName.Tag, "<Name>");
		c_Attribute.Add(EcoTaggedValues.PMapperName.Tag, "<Default>");
		c_Attribute.Add(EcoTaggedValues.DerivationOCL.Tag, string.Empty);
		c_Attribute.Add(EcoTaggedValues.DerivedSettable.Tag, bool.FalseString);
		c_Attribute.Add(EcoTaggedValues.FormerNames.Tag, string.Empty);
		c_Attribute.Add(EcoTaggedValues.DefaultDBValue.Tag, string.Empty);
		// An enum's ToString() gives its member name, so the stored default is "None".
		c_Attribute.Add(EcoTaggedValues.SaveAction.Tag, SaveAction.None.ToString());
		c_Attribute.Add(EcoTaggedValues.IsStateAttribute.Tag, bool.FalseString);
		c_Attribute.Add(UmlTaggedValues.Derived.Tag, false.ToString());
		c_Attribute.Add(UmlTaggedValues.Persistence.Tag, UmlTaggedValues.PersistenceTV.Persistent);
		c_Attribute.Add(EcoTaggedValues.HasUserCode.Tag, bool.FalseString);
		c_Attribute.Add(EcoTaggedValues.Presentation.Tag, string.Empty);
		
		c_AssociationEnd.Add(EcoTaggedValues.ColumnName.Tag, "<Name>");
		c_AssociationEnd.Add(EcoTaggedValues.Embed.Tag, true.ToString());
		c_AssociationEnd.Add(EcoTaggedValues.DerivationOCL.Tag, string.Empty);
		c_AssociationEnd.Add(EcoTaggedValues.DeleteAction.Tag, "<Default>");
		c_AssociationEnd.Add(EcoTaggedValues.Ordered.Tag, false.ToString());
		c_AssociationEnd.Add(EcoTaggedValues.FormerNames.Tag, string.Empty);
		c_AssociationEnd.Add(EcoTaggedValues.DefaultRegionMode.Tag, "Default");
		c_AssociationEnd.Add(EcoTaggedValues.SaveAction.Tag, SaveAction.None.ToString());
		c_AssociationEnd.Add(EcoTaggedValues.DelayedFetch.Tag, false.ToString());
		c_AssociationEnd.Add(EcoTaggedValues.LinkFetchStrategy.Tag, "<Default>");
		c_AssociationEnd.Add(EcoTaggedValues.IsConstrained.Tag, false.ToString());
		c_AssociationEnd.Add(EcoTaggedValues.DbSignature.Tag, string.Empty);
		c_AssociationEnd.Add(EcoTaggedValues.Presentation.Tag, string.Empty);

		c_State.Add(EcoTaggedValues.Representation.Tag, string.Empty);

		c_Method.Add(EcoTaggedValues.IsTrigger.Tag, false.ToString());		
		c_Method.Add(EcoTaggedValues.Body.Tag, string.Empty);
		c_Method.Add(EcoTaggedValues.Precondition.Tag, string.Empty);
		c_Method.Add(EcoTaggedValues.Presentation.Tag, string.Empty);		
		
		// Dictionary.Add throws on a duplicate key. Inside a static constructor that surfaces as a
		// TypeInitializationException, and the class cannot be used afterwards, so each kind name
		// must appear only once.
		C_Dictionary.Add("Model", c_Model);
		C_Dictionary.Add("Package", c_Package);
		C_Dictionary.Add("Class", c_Class);
		C_Dictionary.Add("Association", c_Association);
		C_Dictionary.Add("Attribute", c_Attribute);
		C_Dictionary.Add("AssociationEnd", c_AssociationEnd);
		C_Dictionary.Add("Region", c_Region);
		C_Dictionary.Add("State", c_State);
		C_Dictionary.Add("Method", c_Method);
	}
	/// <summary>
	/// Retrieves the TaggedValueCollection for the supplied uml-class-name.
	/// </summary>
	/// <param name="name">The name of the uml-class to lookup.</param>
	/// <returns>The TaggedValueCollection for the uml-class.</returns>
	public static ITaggedValueCollection GetDefaultForUmlClassName(string name)
	{
		ITaggedValueCollection collection = null;
		// TryGetValue leaves collection null when the name is missing, so callers must handle
		// null. A null name makes TryGetValue throw ArgumentNullException.
		C_Dictionary.TryGetValue(name, out collection);
		return collection;
	}
}
}
