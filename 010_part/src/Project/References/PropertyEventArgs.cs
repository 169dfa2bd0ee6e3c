/*
 * Carries one property name and value to a Changing handler, which sets Skip to keep it out of the
 * saved XML.
 */
namespace Project.References;

public class PropertyEventArgs
{
    public PropertyEventArgs(string name, string value)
    {
        this.Name = name;
        this.Value = value;
    }

    public string Name;
    public string Value;
    public bool Skip;
}
