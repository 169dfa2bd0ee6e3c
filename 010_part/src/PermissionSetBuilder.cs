/*
 * Gathers one permission entry per permission type, creating each entry on first request. It then
 * serializes them all as a PermissionSet, XML encoded as UTF-16 bytes.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;

public class PermissionSetBuilder : MarshalByRefObject, IPermissionSource
{
    private int id;
    private ArrayList entries = new ArrayList();

    public PermissionSetBuilder(int id)
    {
        this.id = id;
    }

    public int Id
    {
        get
        {
            return id;
        }
    }

    /// <summary>
    /// The linear search means repeated requests for one type share a single entry. A new entry is
    /// tagged with this builder's Id.
    /// </summary>
    private PermissionEntry GetEntry(Type type)
    {
        PermissionEntry newEntry;

        foreach (PermissionEntry entry in entries)
        {
            if (entry.PermissionType == type)
            {
                return entry;
            }
        }
        newEntry = new PermissionEntry(type, Id); 
        entries.Add(newEntry);
        return newEntry;
    }

    public PermissionEntry GetEntry(string typeName)
    {
        // With throwOnError true, a name that cannot be resolved throws instead of returning null.
        return GetEntry(Type.GetType(typeName, true));
    }
	
    public byte[] SerializeToBytes()
    {
        // The set starts with no permissions, so it holds only what the entries add. With no
        // entries, it serializes as an empty set.
        PermissionSet permissionSet = new PermissionSet(PermissionState.None);
        IPermission permission;

        foreach (PermissionEntry entry in entries)
        {
            permission = entry.SecurityAttribute.CreatePermission();
            permissionSet.AddPermission(permission);
        }

        return System.Text.Encoding.Unicode.GetBytes(permissionSet.ToXml().ToString());
    }
}
