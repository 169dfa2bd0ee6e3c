/*
 * Declares a type name resolver that may rewrite path and version by ref.
 */
namespace Metadata;

public delegate bool ResolveTypeHandler(FrontEnd.CompilerProject project, string name, ref string path, ref string version);



