// The tests drive the back end's own classes (BackEnd.MethodDefinitionNode, BackEnd.AssemblyGenerator), which are internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("010_part.Tests")]
