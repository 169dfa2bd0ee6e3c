/*
 * Two singleton converters that list fixed display names for CodeDom member access and type
 * visibility, each paired by position with its enum value, plus a default value. The provider
 * returns them from GetConverter; each instance and its arrays are built on first use and then
 * shared.
 */
using System.CodeDom;
using System.Reflection;

namespace ParseTree
{
  public class MemberAttributesConverter : StandardValueConverter
  {
    private static MemberAttributesConverter mInstance;
    private static string[] mNames;
    private static object[] mValues;

    private static MemberAttributesConverter GetInstance()
    {
      // Created on first request; because the constructor is private, Instance is the only way to
      // obtain one.
      if (mInstance == null)
        mInstance = new MemberAttributesConverter();

      return mInstance;
    }

    /// <summary>
    /// Index i here pairs with index i of GetNames, so both arrays must keep the same order and
    /// length; for example, index 1 is Family, shown as "Protected".
    /// </summary>
    protected override object[] GetValues()
    {
      if (mValues == null)
        mValues = new object[]
          {
            MemberAttributes.Public,
            MemberAttributes.Family,
            MemberAttributes.FamilyOrAssembly,
            MemberAttributes.Assembly,
            MemberAttributes.Private
          };

      return mValues;
    }

    protected override string[] GetNames()
    {
      if (mNames == null)
        mNames = new string[] { "Public", "Protected", "Protected or Assembly", "Assembly", "Private" };

      return mNames;
    }

    protected override object GetDefaultValue()
    {
      return MemberAttributes.Private;
    }

    public static MemberAttributesConverter Instance
    {
      get { return GetInstance(); }
    }

    private MemberAttributesConverter()
    {
    }
  }

  public class TypeAttributesConverter : StandardValueConverter
  {
    private static TypeAttributesConverter mInstance;
    private static string[] mNames;
    private static object[] mValues;

    private static TypeAttributesConverter GetInstance()
    {
      if (mInstance == null)
        mInstance = new TypeAttributesConverter();

      return mInstance;
    }

    protected override object[] GetValues()
    {
      // NotPublic is shown as "Assembly", the same name the member converter uses for
      // assembly-only access.
      if (mValues == null)
        mValues = new object[] { TypeAttributes.Public, TypeAttributes.NotPublic };

      return mValues;
    }

    protected override string[] GetNames()
    {
      if (mNames == null)
        mNames = new string[] { "Public", "Assembly" };

      return mNames;
    }

    protected override object GetDefaultValue()
    {
      return TypeAttributes.NotPublic;
    }

    public static TypeAttributesConverter Instance
    {
      get { return GetInstance(); }
    }

    private TypeAttributesConverter()
    {
    }
  }
}
