// The design-time provider (DesignTimeCodeProvider) makes its generator over its two documents
// (CreateCompiler/CreateGenerator: new DesignTimeCodeGenerator(this, host, secondary)); that is
// the form designer's write-back generator, FirstPassViewSetUpdater (made from a FileCodeGenerator
// and the two documents), and the FileCodeGenerator it writes through is the provider (its
// AlternateSourceUpdater is the provider's DesignerUpdater).
global using DesignTimeCodeGenerator = FormDesigner.FirstPassViewSetUpdater;
global using FileCodeGenerator = DesignTime.DesignTimeCodeProvider;
// The form designer names the conditional-directive kinds KeywordToken (KeywordToken.Ifdef).
global using KeywordToken = ParseTree.ElementKind;
