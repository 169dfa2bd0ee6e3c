using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

class ExternalResource : LicenseBase
{
	private string myId, myUrl;
	private int myOrder;
	private string myImagePath;
	private bool myIsRequired;
	private bool myIsValidated;

	public ExternalResource() : base()
	{
		myId = null;
	}
	public ExternalResource(string name) : base()
	{
		myId = name;
	}
	public ExternalResource(string name, string basepath)
	{
		myId = name;
		myUrl = new Uri(basepath).ToString();
	}
	public ExternalResource(string name, string basepath, bool required)
	{
		myId = name;
		myUrl = new Uri(basepath).ToString();
		myIsRequired = required;
	}
	public ExternalResource(string name, Uri basepath)
	{
		myId = name;
		myUrl = basepath.ToString();
	}
	public ExternalResource(string name, Uri basepath, bool required)
	{
		myId = name;
		myUrl = basepath.ToString();
		myIsRequired = required;
	}

	public string Id
	{
		get
		{
			return(myId);
		}
		set
		{
			// Every setter calls EnsureNotLocked before changing state, so a locked licence refuses the edit.
			EnsureNotLocked();
			myId = value;
		}
	}
	public string Url
	{
		get
		{
			return(myUrl);
		}
		set
		{
			EnsureNotLocked();
			// Null or empty clears the URL; any other value must parse as an absolute Uri or the
			// constructor throws.
			if (value == null || value.Length == 0)
			{
				myUrl = null;
			}
			else
			{
				myUrl = new Uri(value).ToString();
			}
		}
	}
	public int Order
	{
		get
		{
			return(myOrder);
		}
		set
		{
			EnsureNotLocked();
			myOrder = value;
		}
	}
	public string ImagePath
	{
		get
		{
			return(myImagePath);
		}
		set
		{
			EnsureNotLocked();
			string value2 = (value == null) ? null : value.ToLower(CultureInfo.InvariantCulture);
			if (value != null && (value2.StartsWith("http") || value2.StartsWith("https") || value2.StartsWith("ftp")))
			{
				myImagePath = new Uri(value).ToString();
			}
			else
			{
				myImagePath = value;
			}
		}
	}
	public bool IsRequired
	{
		get
		{
			return(myIsRequired);
		}
		set
		{
			EnsureNotLocked();
			myIsRequired = value;
		}
	}
	public override string Description
	{
		get
		{
			return(Localizer.GetLocalizer().GetStringUsingAttribute("DMRPLUGIN_DESCRIPTION"));
		}
	}
	public override string Name
	{
		get
		{
			return("Demeanor.Plugins.DmrPluginEntry");
		}
	}
	public override bool IsGui
	{
		get
		{
			return(true);
		}
	}
	public bool IsValidated
	{
		get
		{
			return(myIsValidated);
		}
	}

	public override bool Validate(LicenseContext context, Type type, object instance)
	{
		// Once accepted, later validations skip both the dialog and the auto-accept wait.
		if (myIsValidated)
		{
			return(true);
		}
		if (AppResources.LicenseAgree == true)
		{
			//auto-accept
			myIsValidated = true;
			// Auto-accept waits Order seconds on the calling thread, blocking it; Order 3 pauses
			// 3000 ms, and a negative Order makes Thread.Sleep throw.
			Thread.Sleep(Order * 1000);
			return(true);
		}

		SetupForm DialogBox = new SetupForm(this);
		AboutInfo AssemblyData = SupportInfoAttribute.GetSupportInfo(type);
		DialogBox.Text = AssemblyData.ProductName + " License Agreement";
		DialogBox.SetPicture((Image)LicenseBase.LoadImage(ImagePath, this, new string[0]));
		if (DialogBox.ShowDialog() == DialogResult.OK)
		{
			myIsValidated = true;
			return(true);
		}
		// A refused dialog reports the cancellation and leaves the entry unvalidated, so the next
		// call shows the dialog again.
		GetLicense().AddError(Localizer.GetLocalizer().GetStringUsingAttribute("CANCEL_INSTALLATION_MESSAGE"));
		return(false);
	}

	public override bool LoadFromXml(XmlNode node)
	{
		// Verify attributes and/or sub-elements match
		if (String.Compare(node.Attributes["type"].Value, "Demeanor.Plugins.DmrPluginEntry", false, CultureInfo.InvariantCulture) != 0)
		{
			return(false);
		}

	    // A missing Name becomes "N/A", never null.
	    Id = node.Attributes["Name"] == null ? "N/A" : node.Attributes["Name"].Value;

		if (node.Attributes["BasePath"] != null)
		{
			Url = node.Attributes["BasePath"].Value;
		}
		if (node.Attributes["WaitTime"] != null)
		{
			// Throws if WaitTime is not a valid Int32 string.
			Order = XmlConvert.ToInt32(node.Attributes["WaitTime"].Value);
		}
		if (node.Attributes["ValidationPath"] != null)
		{
			ImagePath = node.Attributes["ValidationPath"].Value;
		}
		// LicenseAccepted is read only when there is no owning licence or its file version is at least
		// DmrFixMyPath, matching the condition under which SaveToXml writes it.
		if (GetLicense() == null || GetLicense().getFileVersion() >= AppResources.DmrFixMyPath)
		{
			if (node.Attributes["LicenseAccepted"] != null)
			{
				IsRequired = XmlConvert.ToBoolean(node.Attributes["LicenseAccepted"].Value);
			}
		}
		return(true);
	}

	public override XmlNode SaveToXml(XmlNode node)
	{
		Version FixMyPath = AppResources.DmrFixMyPath;
		XmlNode pnode = node.OwnerDocument.CreateElement("PluginEntry");

		XmlAttribute attr = node.OwnerDocument.CreateAttribute("type");
		attr.Value = "Demeanor.Plugins.DmrPluginEntry";
		pnode.Attributes.Append(attr);

	    attr = node.OwnerDocument.CreateAttribute("Name");
	    attr.Value = this.Id;
	    pnode.Attributes.Append(attr);

	    attr = node.OwnerDocument.CreateAttribute("WaitTime");
		attr.Value = XmlConvert.ToString(this.Order);
		pnode.Attributes.Append(attr);

        // Older file versions always get ValidationPath, even when empty or null; newer ones only
        // get it when a path is set.
        if ((GetLicense() != null && GetLicense().getFileVersion() < FixMyPath) ||
			(myImagePath != null && myImagePath.Length > 0))
		{
			attr = node.OwnerDocument.CreateAttribute("ValidationPath");
			attr.Value = myImagePath;
			pnode.Attributes.Append(attr);
		}
        if ((GetLicense() != null && GetLicense().getFileVersion() < FixMyPath) ||
			(myUrl != null && myUrl.Length > 0))
		{
			attr = node.OwnerDocument.CreateAttribute("BasePath");
			attr.Value = myUrl;
			pnode.Attributes.Append(attr);
		}
		if (GetLicense() == null || GetLicense().getFileVersion() >= FixMyPath)
		{
			// Only true is written, so a missing attribute loads as the default false.
			if (this.IsRequired)
			{
				attr = node.OwnerDocument.CreateAttribute("LicenseAccepted");
				attr.Value = XmlConvert.ToString(this.IsRequired);
				pnode.Attributes.Append(attr);
			}
		}
		
		node.AppendChild(pnode);
		return(pnode);
	}
	public override string GetDetailsDescription()
	{
		return(Localizer.GetLocalizer().FormatString("DMRPLUGININFO", new object[] { this.Id, this.Url }));
	}
}
