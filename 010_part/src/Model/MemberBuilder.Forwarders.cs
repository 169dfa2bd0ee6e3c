namespace ڄ
{
    // The names MemberBuilder (and the other builders: AddMetaClass, SetTypeEmitter) read the model
    // under; each forwards to the member the other files name.
    public partial class MethodDefinition
    {
        /// <summary>The method's virtuality (Flags), as the builders copy it from a property or event
        /// (PropertyDefinition/EventDefinition.Attributes); the attribute list is CustomAttributes.</summary>
        public MethodFlags Attributes { get { return Flags; } set { Flags = value; } }

        /// <summary>Declared override: Flags Override (MemberParser sets it so); the builders copy it from a property or event.</summary>
        public bool IsOverride
        {
            get { return Flags == MethodFlags.Override; }
            set
            {
                if (value)
                    Flags = MethodFlags.Override;
                else if (Flags == MethodFlags.Override)
                    Flags = MethodFlags.None;
            }
        }
    }

    public sealed partial class Helpers
    {
        /// <summary>An access level as a field's declared visibility (FieldSymbol.Visibility); the reverse of ToAccessLevel.</summary>
        public static MemberVisibility ToMemberVisibility(AccessLevel access)
        {
            switch (access)
            {
                case AccessLevel.Private: return MemberVisibility.Private;
                case AccessLevel.Protected: return MemberVisibility.Protected;
                case AccessLevel.Assembly: return MemberVisibility.Assembly;
                case AccessLevel.AssemblyAndProtected: return MemberVisibility.AssemblyAndProtected;
                case AccessLevel.AssemblyOrProtected: return MemberVisibility.AssemblyOrProtected;
                case AccessLevel.Public: return MemberVisibility.Public;
                default: return MemberVisibility.None;
            }
        }
    }
}
