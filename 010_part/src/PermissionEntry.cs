using System;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;

/// <summary>
/// A permission set that the generator attaches to a target under its security action (Id).
/// </summary>
public interface IPermissionSource
{
    int Id { get; }
    byte[] SerializeToBytes();
}

/// <summary>
/// One permission attribute of a permission set: an instance of the attribute type made for the
/// set's security action, whose named arguments are set as its properties or fields.
/// </summary>
public class PermissionEntry : MarshalByRefObject
{
    private Type permissionType;
    private SecurityAttribute securityAttribute;

    public PermissionEntry(Type type, int action)
    {
        permissionType = type;
        securityAttribute = (SecurityAttribute) Activator.CreateInstance(type, (SecurityAction) action);
    }

    public Type PermissionType
    {
        get
        {
            return permissionType;
        }
    }

    public SecurityAttribute SecurityAttribute
    {
        get
        {
            return securityAttribute;
        }
    }

    /// <summary>
    /// The value is converted to the member's type; an enum member takes its underlying number.
    /// </summary>
    public void SetProperty(string name, object value)
    {
        PropertyInfo property = permissionType.GetProperty(name);
        FieldInfo field = property == null ? permissionType.GetField(name) : null;
        if (property == null && field == null)
        {
            throw new MissingMemberException(permissionType.FullName, name);
        }
        Type target = property != null ? property.PropertyType : field.FieldType;
        object converted = target.IsEnum ? Enum.ToObject(target, value) : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        if (property != null)
        {
            property.SetValue(securityAttribute, converted, null);
        }
        else
        {
            field.SetValue(securityAttribute, converted);
        }
    }
}
