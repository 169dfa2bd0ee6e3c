namespace Binary
{
    using Mono.Cecil;

    /// <summary>
    /// The sort key of a row's owner token: the token as the coded index (ECMA-335 II.24.2.6) its
    /// table column holds — (row number &lt;&lt; tag bits) | the owner table's tag — so rows sort by
    /// owner the way the tables must be ordered. The kinds: Blob = HasFieldMarshal, Property =
    /// HasSemantics, CustomAttribute = HasCustomAttribute, MethodImpl = MemberForwarded, Constant =
    /// HasConstant, Assembly = HasDeclSecurity, GenericParam = TypeOrMethodDef.
    /// </summary>
    public static class RowKeys
    {
        private static readonly TokenType[] HasFieldMarshal = { TokenType.Field, TokenType.Param };
        private static readonly TokenType[] HasSemantics = { TokenType.Event, TokenType.Property };
        private static readonly TokenType[] MemberForwarded = { TokenType.Field, TokenType.Method };
        private static readonly TokenType[] HasConstant = { TokenType.Field, TokenType.Param, TokenType.Property };
        private static readonly TokenType[] HasDeclSecurity = { TokenType.TypeDef, TokenType.Method, TokenType.Assembly };
        private static readonly TokenType[] TypeOrMethodDef = { TokenType.TypeDef, TokenType.Method };
        private static readonly TokenType[] HasCustomAttribute =
        {
            TokenType.Method, TokenType.Field, TokenType.TypeRef, TokenType.TypeDef, TokenType.Param,
            TokenType.InterfaceImpl, TokenType.MemberRef, TokenType.Module, TokenType.Permission,
            TokenType.Property, TokenType.Event, TokenType.Signature, TokenType.ModuleRef,
            TokenType.TypeSpec, TokenType.Assembly, TokenType.AssemblyRef, TokenType.File,
            TokenType.ExportedType, TokenType.ManifestResource, TokenType.GenericParam,
            TokenType.GenericParamConstraint, TokenType.MethodSpec,
        };

        public static uint GetKey(RowKind kind, MetadataToken token)
        {
            switch (kind)
            {
                case RowKind.Blob: return Encode(token, HasFieldMarshal, 1);
                case RowKind.Property: return Encode(token, HasSemantics, 1);
                case RowKind.CustomAttribute: return Encode(token, HasCustomAttribute, 5);
                case RowKind.MethodImpl: return Encode(token, MemberForwarded, 1);
                case RowKind.Constant: return Encode(token, HasConstant, 2);
                case RowKind.Assembly: return Encode(token, HasDeclSecurity, 2);
                default: return Encode(token, TypeOrMethodDef, 1);
            }
        }

        private static uint Encode(MetadataToken token, TokenType[] tables, int bits)
        {
            int tag = System.Array.IndexOf(tables, token.TokenType);
            if (tag < 0)
                throw new System.ArgumentException("A " + token.TokenType + " token has no place in this coded index.");
            return (token.RID << bits) | (uint)tag;
        }
    }
}
