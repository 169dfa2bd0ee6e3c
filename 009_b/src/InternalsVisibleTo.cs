// The Visual Studio package (012, assembly BranoMex.Prirara.VisualStudio) calls the code model's
// internal members (the provider's Reset, ResolveType, project file name), as the first commit's
// callers there do.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BranoMex.Prirara.VisualStudio")]
