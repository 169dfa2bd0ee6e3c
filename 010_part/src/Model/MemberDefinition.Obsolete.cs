namespace CoreModel
{
    /// <summary>
    /// A member's [Obsolete] mark as the member resolvers read it (MemberResolver2, MemberResolver3:
    /// method.Obsolete, field.Obsolete; a mark with IsError stops the build).
    /// </summary>
    public abstract partial class MemberDefinition
    {
        /// <summary>The member's System.ObsoleteAttribute (message, is-error) when it carries one; otherwise null.</summary>
        public System.ObsoleteAttribute Obsolete
        {
            get
            {
                for (int i = 0; i < AttributeCount; i++)
                {
                    CustomAttribute attribute = GetScope(i);
                    TypeReference type = attribute.GetAttributeType();
                    if (type == null || type.FullName != "System.ObsoleteAttribute")
                        continue;
                    string message = attribute.ArgumentCount > 0 ? ConstantOf(attribute.GetArgument(0)) as string : null;
                    object error = attribute.ArgumentCount > 1 ? ConstantOf(attribute.GetArgument(1)) : null;
                    return new System.ObsoleteAttribute(message, error is bool && (bool)error);
                }
                return null;
            }
        }

        static object ConstantOf(ExpressionNode argument)
        {
            CodeModel.ConstantInitializer constant = argument as CodeModel.ConstantInitializer;
            return constant == null || constant.Value == null ? null : constant.Value.Value;
        }
    }
}
