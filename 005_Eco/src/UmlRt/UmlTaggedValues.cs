using System;
using System.Collections.Generic;
using System.Text;
using Eco.Support;
using Eco.UmlRt;
using Eco.Interfaces;

namespace Eco.UmlRt
{
  /// <summary> Support for handling Uml tagged values. </summary>
  public abstract class UmlTaggedValues
  {
    /// <summary> textual representation of boolean value (true as true) </summary>
    public const string TrueString = "True";

    /// <summary> textual representation of boolean value (false as false) </summary>
    public const string FalseString = "False";

    /// <summary> Abstract class for implementing the various tagged values found. </summary>
    public abstract class TaggedValue
    {
      /// <summary> Gets the actual textual tag. </summary>
      public abstract string Tag { get; }
    };

    /// <summary> Class for handling a tagged value of boolean type. </summary>
    public class BooleanTV : TaggedValue
    {
      /// <summary>
      /// Stored as given; a null or empty tag is not rejected here, so lookups simply use whatever
      /// string was passed in.
      /// </summary>
      private readonly string m_Tag;
      /// <summary>  Tag of the tagged value </summary>
      public override string Tag { get { return m_Tag; } }

      /// <summary> Creates a Boolean Tagged Value </summary>
      /// <param name="tag"> tag of the tagged value </param>
      public BooleanTV(string tag)
      {
        m_Tag = tag;
      }

      /// <summary> Gets the value as bool </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <param name="defaultValue"> default value if the tag was not present </param>
      /// <returns> boolean value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, the default value is returned. </returns>
      public bool GetValue(ITaggedValueCollection taggedValues, bool defaultValue)
      {
        // The default is used only when the tag is absent. A tag that is present but holds neither
        // "True" nor "False" still throws from AsBool.
        return AsBool(taggedValues, Tag, defaultValue);
      }

      /// <summary> Gets the value as a boolean value. </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <returns> boolean value corresponding to the tag </returns>
      public bool GetValue(ITaggedValueCollection taggedValues)
      {
        // With no default, a missing tag throws ArgumentOutOfRangeException from AsBool rather
        // than returning false.
        return AsBool(taggedValues, Tag);
      }
    }

    /// <summary> Class for representing a tagged value of integer type. </summary>
    public class IntTV : TaggedValue
    {
      private readonly string m_Tag;
      /// <summary>
      /// Applied by the single-argument GetValue when the tag is missing; the two-argument overload
      /// ignores it in favour of its caller's value.
      /// </summary>
      private readonly int m_defaultValue;

      /// <summary> Tag of the tagged value </summary>
      public override string Tag { get { return m_Tag; } }

      /// <summary> Default value of the tagged value </summary>
      public int DefaultValue { get { return m_defaultValue; } }

      /// <summary> Creates an integer tagged value </summary>
      /// <param name="tag"> tag of the tagged value </param>
      /// <param name="defaultValue"> default value of the tagged value </param>
      public IntTV(string tag, int defaultValue)
      {
        m_Tag = tag;
        m_defaultValue = defaultValue;
      }

      /// <summary> Gets the value of the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values that may contain the tag </param>
      /// <param name="defaultValue"> value to return if tag is not present in the tagged values </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, the default value for the tagged value is returned. </returns>
      public int GetValue(ITaggedValueCollection taggedValues, int defaultValue)
      {
        // The caller's default overrides DefaultValue here. A present but non-numeric value still
        // throws from AsInt.
        return AsInt(taggedValues, Tag, defaultValue);
      }

      /// <summary> Gets the value of tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <returns> the value corresponding to the tag
      ///<p> If the tag is not present in the tagged values, the default value of the tagged value is returned.</returns>
      public int GetValue(ITaggedValueCollection taggedValues)
      {
        // For example, Precision is built with -1, so a missing "Eco.Precision" tag yields -1.
        return AsInt(taggedValues, Tag, DefaultValue);
      }
    }

    /// <summary> Class for representing tagged values of type string. </summary>
    public class StringTV : TaggedValue
    {
      private readonly string m_Tag;
      /// <summary> tag of the tagged value </summary>
      public override string Tag { get { return m_Tag; } }

      /// <summary> Creates a string tagged value </summary>
      /// <param name="tag"> tag of the tagged value </param>
      public StringTV(string tag)
      {
        m_Tag = tag;
      }

      /// <summary> Gets the value of the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <param name="defaultValue"> default value returned if tag is not present in the tagged values </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, the default value supplied is returned. </returns>
      public string GetValue(ITaggedValueCollection taggedValues, string defaultValue)
      {
        // The null check comes first, so the collection is never dereferenced when it is null.
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // What counts as absent, and what is returned then, is decided by ValueForTag; this
        // overload only supplies the fallback.
        return taggedValues.ValueForTag(Tag, defaultValue);
      }

      /// <summary> Gets the value of the tagged value. </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tagk is not present in the tagged values, an exception is raised. </returns>
      public string GetValue(ITaggedValueCollection taggedValues)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // This overload passes no fallback, so the outcome for a missing tag rests on ValueForTag
        // with one argument.
        return taggedValues.ValueForTag(Tag);
      }
    }

    /// <summary> Abstract class for representing a tagged value that has a set of values assigned to it. </summary>
    public abstract class EnumTV : TaggedValue
    {
      /// <summary> Gets the list of all values. </summary>
      public abstract IEnumerable<string> AllValues { get; }

      /// <summary> Gets all possible values of tagged values as string. </summary>
      /// <returns> all possible values as string </returns>
      public string FormatAllValues()
      {
        // The flag makes sure the separator goes only between items. For example, { "a", "b" }
        // gives "[a, b]", and an empty sequence gives "[]".
        bool first = true;
        StringBuilder result = new StringBuilder();
        result.Append("[");
        foreach (string s in AllValues)
        {
          if (!first) result.Append(", ");
          first = false;
          result.Append(s);
        }
        result.Append("]");
        return result.ToString();
      }
    }

    /// <summary> Tagged value for handling the persistence property of an EcoClassifier. </summary>
    public class PersistenceTV : EnumTV
    {
      /// <summary> Tag of the tagged value </summary>
      public override string Tag
      {
        get { return "persistence"; }
      }

      /// <summary> Textual representation of Persistent value </summary>
      public static string Persistent
      {
        get { return "persistent"; }
      }

      /// <summary> Textual representation of Transient value </summary>
      public static string Transient
      {
        get { return "transient"; }
      }


      /// <summary> Gets the persistence value as boolean. </summary>
      /// <param name="taggedValues"> set of tagged values </param>
      /// <returns> value corresponding to the tag
      /// <p> If the tag is not present in the tagged values, an exception is raised. </returns>
      public bool GetIsPersistent(ITaggedValueCollection taggedValues)
      {
        if (taggedValues == null) throw new ArgumentNullException("taggedValues");
        // GetItemByTag is not checked for null before tag.Value is read, unlike in AsInt and
        // AsBool.
        ITaggedValue tag = taggedValues.GetItemByTag(Tag);
        // The comparison ignores case, so "Persistent" and "PERSISTENT" both count as persistent.
        if (StrEqual(tag.Value, Persistent)) return true;
        if (StrEqual(tag.Value, Transient)) return false;
        // Any value other than the two accepted ones throws, and the message lists every allowed
        // value through FormatAllValues.
        throw new ArgumentOutOfRangeException("value",
                                              InterfacesStringRes.sEnumValueNotInRange(Tag, FormatAllValues(),
                                                                                       tag.Value));
      }

      public override IEnumerable<string> AllValues
      {
        // A new array is built on every call, so callers cannot change the set of allowed values.
        get { return new string[] { Persistent, Transient }; }
      }
    }

    /// <summary> Common utility method for comparing case insensitive textual strings. </summary>
    /// <param name="s1"> string 1 to compare </param>
    /// <param name="s2"> string 2 to compare </param>
    /// <returns> true if the strings are equal irrespective of character case, false otherwise </returns>
    /// <p> Note this returns true also if both s1 and s2 are null! </returns>
    protected static bool StrEqual(string s1, string s2)
    {
      // Reference or ordinal equality is checked first, so two nulls or two identical strings
      // match without the case-independent comparison being called.
      if (s1 == s2) return true;
      return EcoSupport.CaseIndependentEqual(s1, s2);
    }

    /// <summary> The predefined documentation tagged value. </summary>
    public static readonly StringTV Documentation = new StringTV("documentation");
    /// <summary> The predefined derived tagged value. </summary>
    public static readonly BooleanTV Derived = new BooleanTV("derived");
    /// <summary> The predefined persistence tagged value. </summary>
    public readonly static PersistenceTV Persistence = new PersistenceTV();

    /// <summary> Gets the tagged value corresponding to the tag as an integer. </summary>
    /// <param name="taggedValues"> set of tagged values </param>
    /// <param name="tag"> tag for which tagged value is to be found </param>
    /// <param name="defaultValue"> value to return if tag is not present in the tagged values </param>
    /// <returns> value of the tagged value </returns>
    /// <p> If the tag is not present in the set of tagged values, the default value provided is returned. </returns>
    public static int AsInt(ITaggedValueCollection taggedValues, string tag, int defaultValue)
    {
      if (taggedValues == null) throw new ArgumentNullException("taggedValues");
      ITaggedValue tv = taggedValues.GetItemByTag(tag);
      // An absent tag returns the default before any parsing, so the default is never checked for
      // being a valid number.
      if (tv == null) return defaultValue;
      return AsInt(tv.Value);
    }

    /// <summary> Gets the tagged value corresponding to the tags as an integer. </summary>
    /// <param name="taggedValues"> set of tagged values </param>
    /// <param name="tag"> tag for which tagged value is to be found </param>
    /// <returns> value of the tagged value </returns>
    public static int AsInt(ITaggedValueCollection taggedValues, string tag)
    {
      if (taggedValues == null) throw new ArgumentNullException("taggedValues");
      ITaggedValue tv = taggedValues.GetItemByTag(tag);
      // A missing tag is reported with the parameter name "tag" and no message text.
      if (tv == null) throw new ArgumentOutOfRangeException("tag");
      return AsInt(tv.Value);
    }

    /// <summary> Gets the tagged value as an integer. </summary>
    /// <param name="value"> textual value </param>
    /// <returns> value of the tagged value </returns>
    /// <p> If a value cannot be parsed out from the textual representation, an exception is raised. </returns>
    public static int AsInt(string value)
    {
      int result;
      // int.TryParse follows the current culture's number rules. Text that is empty, null or out
      // of Int32 range fails and is turned into ArgumentOutOfRangeException instead of a
      // FormatException.
      if (!int.TryParse(value, out result))
        throw new ArgumentOutOfRangeException(InterfacesStringRes.sInvalidIntegerTVValue(value));
      return result;
    }

    /// <summary> Gets the tagged value corresponding to the tag as a boolean. </summary>
    /// <param name="taggedValues"> collection of tagged values that may contain the tag </param>
    /// <param name="tag"> tag for which the tagged value is found </param>
    /// <param name="defaultValue"> value returned if the tag is not present in the tagged values </param>
    /// <returns> value corresponding to the tag
    /// <p> If the tag is not present in the tagged values, the default value supplied is returned. </returns>
    public static bool AsBool(ITaggedValueCollection taggedValues, string tag, bool defaultValue)
    {
      if (taggedValues == null) throw new ArgumentNullException("taggedValues");
      ITaggedValue tv = taggedValues.GetItemByTag(tag);
      // Only a missing tag gives the default. An entry that exists but holds unexpected text
      // throws instead.
      if (tv == null) return defaultValue;
      return AsBool(tv.Value);
    }

    /// <summary> Gets the tagged value corresponding as a boolean. </summary>
    /// <param name="taggedValues"> collection of tagged values that contain the tag </param>
    /// <param name="tag"> tag for which the tagged value is found </param>
    /// <returns> value corresponding to the tag
    /// <p> If the tag is not present in the tagged values, an exception is raised. </returns>
    public static bool AsBool(ITaggedValueCollection taggedValues, string tag)
    {
      if (taggedValues == null) throw new ArgumentNullException("taggedValues");
      ITaggedValue tv = taggedValues.GetItemByTag(tag);
      if (tv == null) throw new ArgumentOutOfRangeException("tag");
      return AsBool(tv.Value);
    }

    /// <summary> Gets the tagged value as boolean. </summary>
    /// <param name="value"> textual representation as a string </param>
    /// <returns> the boolean value </returns>
    /// <p> If the string cannot be converted to boolean, an exception is raised. </returns>
    public static bool AsBool(string value)
    {
      // Case is ignored, so "true", "TRUE" and "True" all give true. Anything else, including
      // null, throws.
      if (StrEqual(value, TrueString)) return true;
      if (StrEqual(value, FalseString)) return false;
      throw new ArgumentOutOfRangeException(InterfacesStringRes.sBooleanValueMustBe(value, TrueString, FalseString));
    }

    /// <summary> Gets the textual representation of boolean value. </summary>
    /// <param name="value"> boolean value </param>
    /// <returns> textual representation of boolean value </returns>
    public static string BoolAsString(bool value)
    {
      // Writes exactly TrueString or FalseString, so the result always reads back through AsBool.
      return value ? TrueString : FalseString;
    }
  }
}
