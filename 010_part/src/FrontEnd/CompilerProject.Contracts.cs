namespace FrontEnd {
    // The contracts' pass of ValidateProject (InvariantRewriter, which nothing started): once the
    // bodies are parsed and the signatures resolved, each source class's invariants become their
    // checking methods, then each method's preconditions, postconditions and invariant calls are
    // woven into its body.
    public partial class CompilerProject {
        internal bool RewriteContracts() {
            System.Collections.Generic.List<CoreModel.ClassSymbol> types = new System.Collections.Generic.List<CoreModel.ClassSymbol>();
            foreach (System.Collections.Generic.KeyValuePair<string, CoreModel.TypeReference> entry in typesByName) {
                CoreModel.ClassSymbol type = entry.Value as CoreModel.ClassSymbol;
                if (type != null && type.Kind == CoreModel.TypeKind.Regular && type.Session != null && !types.Contains(type))
                    types.Add(type);
            }
            bool result = true;
            foreach (CoreModel.ClassSymbol type in types)
                result &= InvariantRewriter.RewriteTypeInvariants(this, type);
            foreach (CoreModel.ClassSymbol type in types) {
                for (int i = 0; i < type.MethodCount; i++) {
                    CoreModel.MethodDefinition method = type.GetMethod(i);
                    result &= InvariantRewriter.RewriteMethodInvariants(this, ScopeContext.Resolve(this, type, method), type, method);
                }
            }
            return result;
        }
    }
}
