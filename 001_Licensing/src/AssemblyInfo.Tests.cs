using System.Runtime.CompilerServices;

// The library's classes are internal; its tests reach them directly.
[assembly: InternalsVisibleTo("001_Licensing.Tests")]
