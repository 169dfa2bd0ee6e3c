using System;
using System.ComponentModel;
using System.Globalization;

namespace ParseTree
{
  /// <summary>
  /// Base of the converters that show a fixed list of values under display names (the code
  /// provider hands them out for MemberAttributes and TypeAttributes). Names and values pair up
  /// by position; the list is exclusive.
  /// </summary>
  public abstract class StandardValueConverter : TypeConverter
  {
    protected abstract object[] GetValues();

    protected abstract string[] GetNames();

    protected abstract object GetDefaultValue();

    public override bool CanConvertFrom(ITypeDescriptorContext aContext, Type aSourceType)
    {
      return aSourceType == typeof(string) || base.CanConvertFrom(aContext, aSourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext aContext, CultureInfo aCulture, object aValue)
    {
      string lName = aValue as string;
      if (lName == null)
        return base.ConvertFrom(aContext, aCulture, aValue);

      string[] lNames = GetNames();
      for (int i = 0; i < lNames.Length; i++)
        if (string.Equals(lNames[i], lName, StringComparison.OrdinalIgnoreCase))
          return GetValues()[i];

      return GetDefaultValue();
    }

    public override object ConvertTo(ITypeDescriptorContext aContext, CultureInfo aCulture, object aValue, Type aDestinationType)
    {
      if (aDestinationType == null)
        throw new ArgumentNullException(nameof(aDestinationType));

      if (aDestinationType == typeof(string))
      {
        object[] lValues = GetValues();
        for (int i = 0; i < lValues.Length; i++)
          if (lValues[i].Equals(aValue))
            return GetNames()[i];

        return GetNames()[Array.IndexOf(lValues, GetDefaultValue())];
      }

      return base.ConvertTo(aContext, aCulture, aValue, aDestinationType);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext aContext)
    {
      return true;
    }

    public override bool GetStandardValuesExclusive(ITypeDescriptorContext aContext)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext aContext)
    {
      return new StandardValuesCollection(GetValues());
    }
  }
}
