namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Assemblies;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;

    [ComVisible(true), Guid("FC739C09-1B29-4f67-9EBE-D77880DE8B70"), Obfuscation(Exclude=true)]
    public class ProjectCompatibilityProperties : ProjectOptionsPage
    {
        private IContainer components;
        private ToolTip toolTip;
        private CheckBox cbUnsafeCode;
        private CheckBox cbNoRequireOutParam;
        private CheckBox cbAllowLegacyCreate;
        private CheckBox cbAllowLegacyWith;
        private CheckBox cbAllowGlobals;
        private System.Windows.Forms.CheckBox cbDelphiCompatibility;
        private System.Windows.Forms.CheckBox cbDelphiDivide;

        private void OnValueChanged(object sender, EventArgs e)
        {
            if(!binding)
                base.Dirty = true;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override void BindProperties()
        {
            cbAllowGlobals.Checked = projectNode.AllowGlobals;
            cbAllowLegacyCreate.Checked = projectNode.AllowLegacyCreate;
            cbAllowLegacyWith.Checked = projectNode.AllowLegacyWith;
            cbNoRequireOutParam.Checked = projectNode.NoRequireOutParam;
            cbUnsafeCode.Checked = projectNode.UnsafeCode;
            cbDelphiCompatibility.Checked = projectNode.DelphiCompatibility;
            cbDelphiDivide.Checked = projectNode.DelphiDivide;
        }
        protected override void ApplyChanges()
        {
            projectNode.AllowGlobals = cbAllowGlobals.Checked;
            projectNode.AllowLegacyCreate = cbAllowLegacyCreate.Checked;
            projectNode.AllowLegacyWith = cbAllowLegacyWith.Checked;
            projectNode.NoRequireOutParam = cbNoRequireOutParam.Checked;
            projectNode.UnsafeCode = cbUnsafeCode.Checked;
            projectNode.DelphiCompatibility = cbDelphiCompatibility.Checked;
            projectNode.DelphiDivide = cbDelphiDivide.Checked;
        }

        public ProjectCompatibilityProperties()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProjectCompatibilityProperties));
            this.cbAllowGlobals = new CheckBox();
            this.cbAllowLegacyWith = new CheckBox();
            this.cbAllowLegacyCreate = new CheckBox();
            this.cbNoRequireOutParam = new CheckBox();
            this.cbUnsafeCode = new CheckBox();
            this.toolTip = new ToolTip(components);
            this.cbDelphiCompatibility = new System.Windows.Forms.CheckBox();
            this.cbDelphiDivide = new System.Windows.Forms.CheckBox();
            base.SuspendLayout();
            // cbAllowGlobals
            resources.ApplyResources(this.cbAllowGlobals, "cbAllowGlobals");
            this.cbAllowGlobals.Name = "cbAllowGlobals";
            this.toolTip.SetToolTip(this.cbAllowGlobals, resources.GetString("cbAllowGlobals.ToolTip"));
            this.cbAllowGlobals.UseVisualStyleBackColor = true;
            this.cbAllowGlobals.CheckedChanged += new EventHandler(this.OnValueChanged);
            // cbAllowLegacyWith
            resources.ApplyResources(this.cbAllowLegacyWith, "cbAllowLegacyWith");
            this.cbAllowLegacyWith.Name = "cbAllowLegacyWith";
            this.toolTip.SetToolTip(this.cbAllowLegacyWith, resources.GetString("cbAllowLegacyWith.ToolTip"));
            this.cbAllowLegacyWith.UseVisualStyleBackColor = true;
            this.cbAllowLegacyWith.CheckedChanged += new EventHandler(this.OnValueChanged);
            // cbAllowLegacyCreate
            resources.ApplyResources(this.cbAllowLegacyCreate, "cbAllowLegacyCreate");
            this.cbAllowLegacyCreate.Name = "cbAllowLegacyCreate";
            this.toolTip.SetToolTip(this.cbAllowLegacyCreate, resources.GetString("cbAllowLegacyCreate.ToolTip"));
            this.cbAllowLegacyCreate.UseVisualStyleBackColor = true;
            this.cbAllowLegacyCreate.CheckedChanged += new EventHandler(this.OnValueChanged);
            // cbNoRequireOutParam
            resources.ApplyResources(this.cbNoRequireOutParam, "cbNoRequireOutParam");
            this.cbNoRequireOutParam.Name = "cbNoRequireOutParam";
            this.toolTip.SetToolTip(this.cbNoRequireOutParam, resources.GetString("cbNoRequireOutParam.ToolTip"));
            this.cbNoRequireOutParam.UseVisualStyleBackColor = true;
            this.cbNoRequireOutParam.CheckedChanged += new EventHandler(this.OnValueChanged);
            // cbUnsafeCode
            resources.ApplyResources(this.cbUnsafeCode, "cbUnsafeCode");
            this.cbUnsafeCode.Name = "cbUnsafeCode";
            this.toolTip.SetToolTip(this.cbUnsafeCode, resources.GetString("cbUnsafeCode.ToolTip"));
            this.cbUnsafeCode.UseVisualStyleBackColor = true;
            this.cbUnsafeCode.CheckedChanged += new EventHandler(this.OnValueChanged);
            // cbDelphiCompatibility
            resources.ApplyResources(this.cbDelphiCompatibility, "cbDelphiCompatibility");
            this.cbDelphiCompatibility.Name = "cbDelphiCompatibility";
            this.cbDelphiCompatibility.UseVisualStyleBackColor = true;
            this.cbDelphiCompatibility.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // cbDelphiDivide
            resources.ApplyResources(this.cbDelphiDivide, "cbDelphiDivide");
            this.cbDelphiDivide.Name = "cbDelphiDivide";
            this.cbDelphiDivide.UseVisualStyleBackColor = true;
            this.cbDelphiDivide.CheckedChanged += new System.EventHandler(this.OnValueChanged);
            // ProjectCompatibilityProperties
            this.Controls.Add(this.cbDelphiDivide);
            this.Controls.Add(this.cbDelphiCompatibility);
            this.Controls.Add(this.cbUnsafeCode);
            this.Controls.Add(this.cbNoRequireOutParam);
            this.Controls.Add(this.cbAllowLegacyCreate);
            this.Controls.Add(this.cbAllowLegacyWith);
            this.Controls.Add(this.cbAllowGlobals);
            this.Name = "ProjectCompatibilityProperties";
            this.PageSize = new System.Drawing.Size(600, 140);
            resources.ApplyResources(this, "$this");
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
