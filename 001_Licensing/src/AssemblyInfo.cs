using System.Runtime.CompilerServices;

// The library's classes are internal; its tests and the example caller reach them directly.
[assembly: InternalsVisibleTo("001_Licensing.Tests")]
[assembly: InternalsVisibleTo("LicensingExample")]
