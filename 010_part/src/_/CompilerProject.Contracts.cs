namespace ᅂ {
    // The contracts' pass of ValidateProject (InvariantRewriter, which nothing started): once the
    // bodies are parsed and the signatures resolved, each source class's invariants become their
    // checking methods, then each method's preconditions, postconditions and invariant calls are
    // woven into its body.
    public partial class CompilerProject {
        internal bool RewriteContracts() {
            System.Collections.Generic.List<ڄ.ClassSymbol> types = new System.Collections.Generic.List<ڄ.ClassSymbol>();
            foreach (System.Collections.Generic.KeyValuePair<string, ڄ.TypeReference> entry in typesByName) {
                ڄ.ClassSymbol type = entry.Value as ڄ.ClassSymbol;
                if (type != null && type.Kind == ڄ.TypeKind.Regular && type.Session != null && !types.Contains(type))
                    types.Add(type);
            }
            bool result = true;
            foreach (ڄ.ClassSymbol type in types)
                result &= InvariantRewriter.RewriteTypeInvariants(this, type);
            foreach (ڄ.ClassSymbol type in types) {
                for (int i = 0; i < type.MethodCount; i++) {
                    ڄ.MethodDefinition method = type.GetMethod(i);
                    result &= InvariantRewriter.RewriteMethodInvariants(this, ScopeContext.Resolve(this, type, method), type, method);
                }
            }
            return result;
        }
    }
}
