using System;
using System.Security.Permissions;
using System.Text;
using Xunit;

/// <summary>
/// Declarative security: the permission attributes of one security action are merged into one
/// permission set, written as its XML text in UTF-16.
/// </summary>
public class PermissionSetBuilderTests
{
    [Fact]
    public void AttributesOfOneTypeMergeIntoOneSerializedPermission()
    {
        var set = new PermissionSetBuilder((int) SecurityAction.Demand);
        string type = typeof(SecurityPermissionAttribute).AssemblyQualifiedName;
        PermissionEntry entry = set.GetEntry(type);
        entry.SetProperty("UnmanagedCode", true);
        Assert.Same(entry, set.GetEntry(type));
        set.GetEntry(type).SetProperty("Flags", (long) (SecurityPermissionFlag.UnmanagedCode | SecurityPermissionFlag.Execution));

        string xml = Encoding.Unicode.GetString(set.SerializeToBytes());
        Assert.Equal(1, CountOf(xml, "<IPermission"));
        Assert.Contains("SecurityPermission", xml);
        Assert.Contains("Execution", xml);
        Assert.Contains("UnmanagedCode", xml);
        Assert.Equal((int) SecurityAction.Demand, ((IPermissionSource) set).Id);

        Assert.Throws<TypeLoadException>(() => set.GetEntry("No.Such.PermissionAttribute, mscorlib"));
    }

    static int CountOf(string text, string part)
    {
        return (text.Length - text.Replace(part, "").Length) / part.Length;
    }
}
