using System.Reflection;

[assembly: AssemblyTitle("$safeprojectname$")]
[assembly: AssemblyVersion("1.0.0.0")]
