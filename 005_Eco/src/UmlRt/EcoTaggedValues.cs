using System;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Interfaces;

namespace Eco.UmlRt
{
  /// <summary> Support for handling tagged values that are defined in Framework. </summary>
  /// <remarks>
  /// Note that the tags described here are internal to the Framework. When creating a uml model, tagged values are specified using UmlTaggedValueAttribute.
  /// </remarks>
  public abstract class EcoTaggedValues : UmlTaggedValues
  {
    /// <summary> Special textual representation that represents a default value </summary>
    public const string Name = "<Name>";

    /// <summary> Tagged value prefix. </summary>
    public const string EcoPrefix = "Eco.";

    /// <summary> Textual representation indicating a default value. </summary>
    public const string Default_Value = "<Default>";

    /// <summary> Modeled name of an element - the element will have this value after deserialization. </summary>
    public static readonly StringTV ModeledName = new StringTV("Eco.ModeledName");

    /// <summary> The table name corresponding to a persistent class. </summary>
    public static readonly StringTV TableName = new StringTV("Eco.TableName");

    /// <summary> The PMapper corresponding to a persistence class. </summary>
    public static readonly StringTV PMapperName = new StringTV("Eco.PMapper");

    /// <summary> The primary key of a persistent object. </summary>
    public static readonly StringTV PrimaryKey = new StringTV("Eco.PrimaryKey");

    /// <summary> The primary key of an abstract class </summary>
    public static readonly StringTV PrimaryKeyMapper = new StringTV("Eco.PrimaryKeyMapper");

    /// <summary> The discriminator name corresponding to a persistent class hierarchy storage. </summary>
    public static readonly StringTV Discriminator = new StringTV("Eco.Discriminator");

    /// <summary> Discriminator implementation type name. </summary>
    public static readonly StringTV DiscriminatorImpl = new StringTV("Eco.DiscriminatorImpl");

    /// <summary> Discriminator value of a persistence class. </summary>
    public static readonly StringTV DiscriminatorValue = new StringTV("Eco.DiscriminatorValue");

    /// <summary> Default string representation of a persistent object. </summary>
    public static readonly StringTV DefaultStringRepresentation = new StringTV("Eco.DefaultStringRepresentation");

    /// <summary> Derivation expressions of a persistence class. </summary>
    /// <remarks> separated by newline. </remarks>
    public static readonly StringTV DerivationExpressions = new StringTV("Eco.DerivationExpressions");

    /// <summary> Former names of a persistence class </summary>
    /// <remarks> comma separated. </remarks>
    public static readonly StringTV FormerNames = new StringTV("Eco.FormerNames");

    /// <summary> Region definitions of an association end. </summary>
    /// <remarks> comma separated. </remarks>
    public static readonly StringTV RegionDefinitions = new StringTV("Eco.RegionDefinitions");

    /// <summary> Length to be applied to a string attribute. </summary>
    public static readonly LengthTV Length = new LengthTV("Eco.Length");

    /// <summary> Precision to be applied to a decimal attribute. </summary>
    public static readonly IntTV Precision = new IntTV("Eco.Precision", -1);

    /// <summary> Scale to be applied to a decimal attribute. </summary>
    public static readonly IntTV Scale = new IntTV("Eco.Scale", -1);

    /// <summary> Textual representation of optimistic lock mode of a persistent class. </summary>
    public static readonly OptimisticLockingTV OptimisticLocking = new OptimisticLockingTV();

    /// <summary> Textual representation of delete action of an association end. </summary>
    public static readonly DeleteActionTV DeleteAction = new DeleteActionTV();

    /// <summary> SaveAction of an attribute (if DBAssignable) or association end. </summary>
    public static readonly SaveActionTV SaveAction = new SaveActionTV();

    /// <summary> Define how default association end regions are expanded. </summary>
    public static readonly DefaultRegionModeTV DefaultRegionMode = new DefaultRegionModeTV();

    /// <summary> Define how inheritance should be mapped to table for persistent class. </summary>
    public static readonly TableMappingTV TableMapping = new TableMappingTV();

    /// <summary> Define how the links of an association end are fetched. </summary>
    public static readonly LinkFetchStrategyTV LinkFetchStrategy = new LinkFetchStrategyTV();

    /// <summary> Explicit database column name. </summary>
    public static readonly StringTV ColumnName = new StringTV("Eco.ColumnName");

    /// <summary> Database signature (for an attribute). </summary>
    public static readonly StringTV DbSignature = new StringTV("Eco.DbSignature");

    /// <summary> OCL expression for a derived attribute. </summary>
    public static readonly StringTV DerivationOCL = new StringTV("Eco.DerivationOCL");

    /// <summary> Default database value expression for an attribute. </summary>
    public static readonly StringTV DefaultDBValue = new StringTV("Eco.DefaultDBValue");

    /// <summary> Deprecated. OCL expression for a state attribute. </summary>
    public static readonly StringTV StateAttributeDeprecated = new StringTV("Eco.StateAttribute");

    /// <summary> Representation of type instance. </summary>
    public static readonly StringTV Representation = new StringTV("Eco.Representation");

    /// <summary> Presentation of type instance. </summary>
    public static readonly StringTV Presentation = new StringTV("Eco.Presentation");

    /// <summary> Presentation of a link role. </summary>
    public static readonly StringTV PresentationLinkRole = new StringTV("Eco.PresentationLinkRole");

    /// <summary> Presentation of inner link. </summary>
    public static readonly StringTV PresentationInnerLink = new StringTV("Eco.PresentationInnerLink");

    /// <summary> specifies whether the Versioned of a class, if it is not default Generalization Options are used. </summary>
    public static readonly BooleanTV Versioned = new BooleanTV("Eco.Versioned");

    /// <summary> Specifies whether to generate default regions for an classifier. </summary>
    public static readonly BooleanTV GenerateDefaultRegions = new BooleanTV("Eco.GenerateDefaultRegions");

    /// <summary> Specifies whether to generate the default (unnamed) region for an association end. </summary>
    public static readonly BooleanTV GenerateDefaultRegion = new BooleanTV("Eco.GenerateDefaultRegion");

    /// <summary> Specifies whether upper (and lower for Aggregation) bounds can be violated. If violated, it is reported on transaction, not during assignment. </summary>
    public static readonly BooleanTV GenerateMultiplicityConstraints = new BooleanTV("Eco.GenerateMultiplicityConstraints");

    /// <summary> Specifies if null assignment is permissible to a DB assignable attribute. </summary>
    public static readonly BooleanTV AllowNULL = new BooleanTV("Eco.AllowNULL");

    /// <summary> Specifies if the remote reference of an unidirectional role can be fetched. </summary>
    public static readonly BooleanTV DelayedFetch = new BooleanTV("Eco.DelayedFetch");

    /// <summary> Allow derived attributes to be assigned or not. </summary>
    public static readonly BooleanTV DerivedSettable = new BooleanTV("Eco.DerivedSettable");

    /// <summary> Allow local assignment of remote reference, for the classifier owning the remote reference. </summary>
    public static readonly BooleanTV Embed = new BooleanTV("Eco.Embed");

    /// <summary> Is this a state attribute. </summary>
    public static readonly BooleanTV IsStateAttribute = new BooleanTV("Eco.IsStateAttribute");

    /// <summary> Is the operation a trigger operation </summary>
    public static readonly BooleanTV IsTrigger = new BooleanTV("Eco.IsTrigger");

    /// <summary> Textual representation of ordering of attributes and association ends of an EcoClassifier. </summary>
    public static readonly BooleanTV Ordered = new BooleanTV("Eco.Ordered");

    /// <summary> Textual representation of indication if class or operation has user code. </summary>
    public static readonly BooleanTV HasUserCode = new BooleanTV("Eco.HasUserCode");

    /// <summary> Textual representation of indication if operation is constrained </summary>
    public static readonly BooleanTV IsConstrained = new BooleanTV("Eco.IsConstrained");

    /// <summary> Database name. </summary>
    public static readonly StringTV DatabaseName = new StringTV("Eco.Database");

    /// <summary> Specifies the default color used when visualizing an object. </summary>
    public static readonly StringTV DefaultColor = new StringTV("Eco.DefaultColor");

    /// <summary> Specifies the textual representation of operation body. </summary>
    public static readonly StringTV Body = new StringTV("Eco.Body");

    /// <summary> Specifies the textual representation of operation pre-condition. </summary>
    public static readonly StringTV Precondition = new StringTV("Eco.Precondition");


    /// <summary> Class for handling the optimistic locking for a persistence class. </summary>
    public class OptimisticLockingTV : EnumTV
    {
      /// <summary> Textual representation of indicating default optimistic locking mode </summary>
      public const string Default = "<Default>";

      /// <summary> Indication for switching off optimistic locking </summary>
      public const string Off = "Off";

      /// <summary> Indication for restricting collision stamping to modified properties </summary>
      public const string ModifiedMembers = "ModifiedMembers";

      /// <summary> Indication for restricting collision stamping to all properties </summary>
      public const string AllMembers = "AllMembers";

      /// <summary> Indication for restricting collision stamping to a time stamp </summary>
      public const string TimeStamp = "TimeStamp";

      /// <summary> the tag corresponding to the tagged value </summary>
      public override string Tag
      {
        // Tag names are matched as given; this one starts with EcoPrefix the same way the StringTV
        // tags do.
        get { return "Eco.OptimisticLocking"; }
      }

      /// <summary> textual representaion of all supported values </summary>
      public override IEnumerable<string> AllValues
      {
        // Default is listed among the allowed values so it appears in error messages, even though
        // it maps to the caller's default and not to a mode.
        get { return new[] { Default, Off, ModifiedMembers, AllMembers, TimeStamp }; }
      }

      /// <summary> Gets the value corresponding to the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values that may contain the tag</param>
      /// <param name="defaultValue"> the value to use if the tag is not present in the tagged values </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, the default value supplied is returned. </returns>
      public OptimisticLockingMode GetValue(ITaggedValueCollection taggedValues, OptimisticLockingMode defaultValue)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // A missing tag falls back to the "<Default>" text, so a missing tag and an explicit
        // "<Default>" both end up returning defaultValue.
        string value = taggedValues.ValueForTag(Tag, Default);
        // The Default check must stay first, so the "<Default>" marker is never treated as an
        // unknown value.
        if (StrEqual(value, Default)) return defaultValue;
        if (StrEqual(value, Off)) return OptimisticLockingMode.Off;
        if (StrEqual(value, ModifiedMembers)) return OptimisticLockingMode.ModifiedMembers;
        if (StrEqual(value, AllMembers)) return OptimisticLockingMode.AllMembers;
        if (StrEqual(value, TimeStamp)) return OptimisticLockingMode.TimeStamp;
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(), value));
      }
    };

    /// <summary> Class for representing the delete action for an association end. </summary>
    public class DeleteActionTV : EnumTV
    {
      /// <summary> Indicator of default ElementGenerationOptions.DefaultDeleteAction. </summary>
      public const string Default = "<Default>";

      /// <summary> Textual representation of allowing delete </summary>
      public const string Allow = "Allow";

      /// <summary> Textual representation of prohibit delete </summary>
      public const string Prohibit = "Prohibit";

      /// <summary> Textual representation of cascade delete </summary>
      public const string Cascade = "Cascade";

      /// <summary> Tagged value tag </summary>
      public override string Tag
      {
        get { return "Eco.DeleteAction"; }
      }

      /// <summary> textual representation of all supported values </summary>
      public override IEnumerable<string> AllValues
      {
        get { return new[] { Default, Allow, Prohibit, Cascade }; }
      }

      /// <summary> Gets the value corresponding to the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values that may contain the tag </param>
      /// <param name="defaultValue"> the value to use if the tag is not present in the tagged values </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, the default value supplied is returned. </returns>
      public DeleteAction GetValue(ITaggedValueCollection taggedValues, DeleteAction defaultValue)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // As with optimistic locking, a missing tag is read as "<Default>" and so resolves to the
        // caller's default.
        string value = taggedValues.ValueForTag(Tag, Default);
        return StringToDeleteAction(value, defaultValue);
      }

      /// <summary> Converts a string value to corresponding DeleteAction value. </summary>
      /// <param name="value"> value of the delete action </param>
      /// <param name="defaultValue"> the value to use if the value is not in the allowed ranger </param>
      /// <returns> the corresponding DeleteAction </returns>
      public DeleteAction StringToDeleteAction(string value, DeleteAction defaultValue)
      {
        // Despite the parameter description, defaultValue is returned only for "<Default>". Any
        // unrecognised text throws.
        if (StrEqual(value, Default)) return defaultValue;
        if (StrEqual(value, Allow)) return Eco.UmlRt.DeleteAction.Allow;
        if (StrEqual(value, Prohibit)) return Eco.UmlRt.DeleteAction.Prohibit;
        if (StrEqual(value, Cascade)) return Eco.UmlRt.DeleteAction.Cascade;
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(), value));
      }
    };

    /// <summary> Class for representing the save action on an attribute (DbAssignable) or association end. </summary>
    public class SaveActionTV : EnumTV
    {
      /// <summary> Textual representation of SaveAction.Freeze </summary>
      public const string Freeze = "Freeze";
      /// <summary> Textual representation of SaveAction.DbAssign </summary>
      public const string DbAssign = "DbAssign";
      /// <summary> Textual representation of SaveAction.None </summary>
      public const string None = "None";

      /// <summary>
      /// Starts as SaveAction.None and is never reassigned in the code shown, so Instance always
      /// returns None.
      /// </summary>
      private static SaveAction m_Instance = Eco.UmlRt.SaveAction.None;

      /// <summary> Tagged value tag </summary>
      public override string Tag
      {
        get { return "Eco.SaveAction"; }
      }

      /// <summary> textual representation of all supported values </summary>
      public override IEnumerable<string> AllValues
      {
        get { return new[] { Freeze, DbAssign, None }; }
      }

      /// <summary> Gets the value corresponding to the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values that may contain the tag </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, an exception is raised. </returns>
      public SaveAction GetValue(ITaggedValueCollection taggedValues)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // No fallback is passed, unlike the other enum readers, so the result for a missing tag
        // depends on ValueForTag with one argument. "<Default>" is not an accepted value here.
        string value = taggedValues.ValueForTag(Tag);

        if (StrEqual(value, Freeze)) return Eco.UmlRt.SaveAction.Freeze;
        if (StrEqual(value, DbAssign)) return Eco.UmlRt.SaveAction.DbAssign;
        if (StrEqual(value, None)) return Eco.UmlRt.SaveAction.None;
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(), value));
      }

      /// <summary> The singleton instance of SaveAction.None </summary>
      public static SaveAction Instance
      {
        get { return m_Instance; }
      }
    };

    /// <summary> Class for handling the default association region mode. </summary>
    public class DefaultRegionModeTV : EnumTV
    {
      /// <summary> Textual representaion of default </summary>
      public const string Default = "Default";

      /// <summary> Textual representaion of none </summary>
      public const string None = "None";

      /// <summary> Textual representaion of existence </summary>
      public const string Existence = "Existence";

      /// <summary> Textual representaion of IndependetnCascade </summary>
      public const string IndependentCascade = "IndependentCascade";

      /// <summary> Textual representaion of Cascade </summary>
      public const string Cascade = "Cascade";

      /// <summary> Tagged values tag </summary>
      public override string Tag
      {
        get { return "Eco.DefaultRegionMode"; }
      }
      /// <summary> textual representation of all supported values </summary>
      public override IEnumerable<string> AllValues
      {
        get { return new[] { Default, None, Existence, IndependentCascade, Cascade }; }
      }

      /// <summary> Gets the value corresponding to the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values that may contain the tag </param>
      /// <param name="defaultValue"> the value returned if the tag is not present in the tagged values </param>
      /// <returns> corresponding value against the tag
      /// <p> If the tag is not present in the tagged values, the default value supplied is returned. </returns>
      public AssociationEndDefaultRegionMode GetValue(ITaggedValueCollection taggedValues, AssociationEndDefaultRegionMode defaultValue)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // This class's Default is "Default" without angle brackets, unlike the other enum tags. A
        // model value of "<Default>" therefore throws here.
        string value = taggedValues.ValueForTag(Tag, Default);
        if (StrEqual(value, Default)) return defaultValue;
        if (StrEqual(value, None)) return AssociationEndDefaultRegionMode.None;
        if (StrEqual(value, Existence)) return AssociationEndDefaultRegionMode.Existence;
        // The order of checks does not matter, because each comparison is a whole-string match
        // ignoring case.
        if (StrEqual(value, Cascade)) return AssociationEndDefaultRegionMode.Cascade;
        if (StrEqual(value, IndependentCascade)) return AssociationEndDefaultRegionMode.IndependentCascade;
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(), value));
      }
    };

    /// <summary> Class for handling the table mapping tagged value. </summary>
    public class TableMappingTV : EnumTV
    {
      /// <summary> Textual representation of table mapping. </summary>
      public const string Own = "Own";
      /// <summary> Textual representation of table mapping. </summary>
      public const string Parent = "Parent";
      /// <summary> Textual representation of table mapping. </summary>
      public const string Children = "Children";

      /// <summary> Tagged value tag </summary>
      public override string Tag
      {
        get { return "Eco.TableMapping"; }
      }

      /// <summary> textual representation of all supported values </summary>
      public override IEnumerable<string> AllValues
      {
        get { return new[] { Own, Parent, Children }; }
      }

      /// <summary> Gets the value corresponding to the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <returns> corresponding value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, an exception is raised. </returns>
      public TableMapping GetValue(ITaggedValueCollection taggedValues)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // TableMapping has no Default entry, so only Own, Parent and Children are accepted. Any
        // other text throws.
        string value = taggedValues.ValueForTag(Tag);
        if (StrEqual(value, Own)) return Eco.UmlRt.TableMapping.Own;
        if (StrEqual(value, Parent)) return Eco.UmlRt.TableMapping.Parent;
        if (StrEqual(value, Children)) return Eco.UmlRt.TableMapping.Children;
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(), value));
      }
    }

    /// <summary> Class for handling the link fetch strategy tagged value. </summary>
    public class LinkFetchStrategyTV : EnumTV
    {
      /// <summary> Textual representation indicating default link fetch strategy. </summary>
      public const string Default = "<Default>";

      /// <summary> Textual representation of fetching only the ids. </summary>
      public const string IdsOnly = "IdsOnly";

      /// <summary> Textual representation of fetching linked objects. </summary>
      public const string FetchObjects = "FetchObjects";

      /// <summary> Tagged value tag </summary>
      public override string Tag
      {
        get { return "Eco.LinkFetchStrategy"; }
      }
      /// <summary> textual representation of all supported values </summary>
      public override IEnumerable<string> AllValues
      {
        get { return new[] { Default, IdsOnly, FetchObjects }; }
      }

      /// <summary> Gets the value corresponding to the tagged value. </summary>
      /// <param name="taggedValues"> the set of tagged values that may contain the tag </param>
      /// <returns> value corresponding to the tag
      /// </returns>
      public LinkFetchStrategy GetValue(ITaggedValueCollection taggedValues)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        string value = taggedValues.ValueForTag(Tag);
        // "<Default>" maps to LinkFetchStrategy.Default itself, because this overload takes no
        // caller default.
        if (StrEqual(value, Default)) return Eco.UmlRt.LinkFetchStrategy.Default;
        if (StrEqual(value, IdsOnly)) return Eco.UmlRt.LinkFetchStrategy.IdsOnly;
        if (StrEqual(value, FetchObjects)) return Eco.UmlRt.LinkFetchStrategy.FetchObjects;
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(), value));

      }
    }

    /// <summary> Class for handling tagged values of type string which affect attribute lengths. </summary>
    public class LengthTV : StringTV
    {
      /// <summary> the default length is 255 </summary>
      public const int DefaultLength = 255;

      /// <summary> Creates a LengthTV </summary>
      /// <param name="tag"> tag of the tagged value </param>
      public LengthTV(string tag)
        : base(tag)
      { }
    };


  }
}
