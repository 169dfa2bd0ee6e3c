// Stand-in for WPF (PresentationFramework), which Mono does not have: only what the Visual Studio
// shell framework asks of it when it runs in the host stand-in (stubs/VsHost). There is no WPF
// application in that host, so Application.Current is null and the shell framework takes the
// thread it was sited on as its main thread.
namespace System.Windows
{
    public class Application
    {
        public static Application Current
        {
            get { return null; }
        }
    }

    public enum ResourceDictionaryLocation
    {
        None,
        SourceAssembly,
        ExternalAssembly
    }

    /// <summary>Where an assembly's theme resources are; the shell framework's assembly carries one.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
            ThemeDictionaryLocation = themeDictionaryLocation;
            GenericDictionaryLocation = genericDictionaryLocation;
        }

        public ResourceDictionaryLocation ThemeDictionaryLocation { get; private set; }
        public ResourceDictionaryLocation GenericDictionaryLocation { get; private set; }
    }
}
