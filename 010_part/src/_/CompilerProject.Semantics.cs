namespace ᅂ {
    // CompilerProject's members under the names TypeSynthesizer and the resolvers call them by.
    public partial class CompilerProject {
        /// <summary>The same as CreateMethod: a new method of owner with the given names, kind, static flag and access.</summary>
        internal static ڄ.MethodDefinition AddMethod(ڄ.ClassSymbol owner, string name, string upperName, ڄ.MethodKind2 kind, bool isStatic, ڄ.AccessLevel visibility) {
            return CreateMethod(owner, name, upperName, kind, isStatic, visibility);
        }
    }
}
