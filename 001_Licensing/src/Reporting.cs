using System.Collections;
using System.Xml.XPath;

namespace Demeanor.Reporting
{
    /// <summary>
    /// The report of a licensing run: the assemblies it wrote.
    /// </summary>
    internal sealed class Report
    {
        internal ArrayList Assemblies = new ArrayList();
    }

    /// <summary>
    /// One assembly of the report: its full name and the names of its files.
    /// </summary>
    internal sealed class Assembly
    {
        internal string FullName;
        internal ArrayList Modules;
    }
}

/// <summary>
/// The report of the running licensing run (bmx) and its settings document (bmz; null when the run
/// has none).
/// </summary>
internal static class ReportingContext
{
    internal static Demeanor.Reporting.Report bmx = new Demeanor.Reporting.Report();
    internal static IXPathNavigable bmz;
}

internal static class NavigatorFactory
{
    /// <summary>
    /// The element of the settings that holds an assembly's settings (a child of the document
    /// element whose name attribute is the assembly's name), or null.
    /// </summary>
    internal static XPathNavigator a(IXPathNavigable settings, string assemblyName)
    {
        if (settings == null)
        {
            return null;
        }
        XPathNodeIterator children = settings.CreateNavigator().SelectChildren(XPathNodeType.Element);
        if (children.MoveNext())
        {
            XPathNodeIterator assemblies = children.Current.SelectChildren(XPathNodeType.Element);
            while (assemblies.MoveNext())
            {
                if (assemblies.Current.GetAttribute("name", string.Empty) == assemblyName)
                {
                    return assemblies.Current.Clone();
                }
            }
        }
        return null;
    }
}
