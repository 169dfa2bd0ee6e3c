namespace BackEnd
{
    using System;
    using System.Reflection;
    using CoreModel;

    /// <summary>
    /// The app domain in which the permission sets of declarative security attributes are built
    /// and serialized (for runtimes older than 2.0, which take the XML form). The permission
    /// classes are loaded there, not into the compiler's domain.
    /// </summary>
    public class AppDomainHolder : IDisposable
    {
        private AppDomain domain;

        public AppDomainHolder()
        {
            this.domain = AppDomain.CreateDomain("SecurityAttributes");
        }

        /// <summary>A new, empty permission set for one security action.</summary>
        public PermissionSetBuilder CreatePermissionSet(int action)
        {
            return (PermissionSetBuilder)this.domain.CreateInstanceAndUnwrap(typeof(PermissionSetBuilder).Assembly.FullName, typeof(PermissionSetBuilder).FullName, false, BindingFlags.Public | BindingFlags.Instance, null, new object[] { action }, null, null);
        }

        /// <summary>The set's entry for the permission attribute type (by its assembly-qualified name).</summary>
        public PermissionEntry AddPermission(PermissionSetBuilder set, TypeReference type)
        {
            string name = type.FullName;
            if (type.Module != "")
            {
                name = name + ", " + type.Module;
            }
            return set.GetEntry(name);
        }

        public void Dispose()
        {
            if (this.domain != null)
            {
                AppDomain.Unload(this.domain);
                this.domain = null;
            }
        }
    }
}
