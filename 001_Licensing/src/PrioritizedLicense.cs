/*
 * Composite license that grants to every child and validates children in three passes, stopping at
 * the first failure. The first pass covers children that are neither GUI nor remote, the second
 * remote ones, and the third GUI ones. Its details text joins each child's name, description and
 * details.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;

internal class PrioritizedLicense : CompositeLicense
{
    public override string Description
    {
        get { return Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒶᒪᒷᒭᒵᓈᒭᓎᓜᓌᓛᓒᓙᓝᓒᓘᓗ")); }
    }

    public override string Name
    {
        get { return ResourceStrings.a("ᒪᓗᓍ"); }
    }

    /// <summary>
    /// Passes the grant to each child in list order without checking any result.
    /// </summary>
    public override void Granted(LicenseContext context, Type type, object instance)
    {
        foreach (LicenseBase child in Children)
        {
            child.Granted(context, type, instance);
        }
    }

    public override bool Validate(LicenseContext context, Type type, object instance)
    {
        // Example: for children [GUI A, plain B, remote C], B is validated first, then C, then A;
        // if B fails, C and A are never validated.
        ArrayList gui = new ArrayList();
        ArrayList remote = new ArrayList();
        foreach (LicenseBase child in Children)
        {
            // Children without an owner inherit this license's owner before any flag or validation
            // is read.
            if (child.GetLicense() == null)
            {
                child.SetLicense(GetLicense());
            }
            // A child flagged as both GUI and remote is sorted into gui here.
            if (child.IsGui)
            {
                gui.Add(child);
            }
            else if (child.IsRemote)
            {
                remote.Add(child);
            }
            else if (!child.Validate(context, type, instance))
            {
                return false;
            }
        }
        foreach (LicenseBase child in remote)
        {
            if (child.IsGui)
            {
                gui.Add(child);
            }
            else if (!child.Validate(context, type, instance))
            {
                return false;
            }
        }
        foreach (LicenseBase child in gui)
        {
            if (!child.Validate(context, type, instance))
            {
                return false;
            }
        }
        return true;
    }

    public override string GetDetailsDescription()
    {
        StringBuilder result = new StringBuilder();
        foreach (LicenseBase child in Children)
        {
            // The separator goes before every entry except the first.
            if (result.Length > 0)
            {
                result.Append(ResourceStrings.a("ᒕᒉ"));
            }
            result.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, ResourceStrings.a("ᓤᓤᓤᒙᓦᒉᒖᒉᓤᒚᓦᒉᒑᓤᒛᓦᒒᓦᓦ"), child.Name, child.Description, child.GetDetailsDescription());
        }
        return result.ToString();
    }
}
