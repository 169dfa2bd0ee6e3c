/*
 * Declares three visibility values numbered 0 to 2, so default(DesignerSerializationVisibility) is
 * Hidden.
 */
namespace System.ComponentModel
{
    public enum DesignerSerializationVisibility
    {
        Hidden,
        Visible,
        Content
    }
}
