/*
 * Options page with one check box bound to SettingsStore.SubNamespaces: the constructor copies the
 * stored value into the box, and DoSave, run by the base class when it receives its save
 * notification, writes the box state back.
 */
namespace BranoMex.Prirara.VisualStudio.Language
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
    using System.Runtime.InteropServices;

    using App.Interop;
    using EditorSupport;

    [
    ComVisible(true), 
    Guid("1CD0D901-648F-44ab-9C5A-644AA337F222"), 
    System.Reflection.Obfuscation(Exclude = true)
    ]
	public class OptionsProjectPrirara : OptionsPageBase
	{
		private System.ComponentModel.Container components;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code

		public OptionsProjectPrirara()
		{
			components = null;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Must follow InitializeComponent, since the check box does not exist before that
            // call.
            cbSubNamespaces.Checked = SettingsStore.SubNamespaces;

            // Set after the designer layout so the page always sits at the top-left of its host.
            this.Location = new Point(0, 0);
		}

        protected override void DoSave() {
            base.DoSave();

            SettingsStore.SubNamespaces = cbSubNamespaces.Checked;
        }

        private System.Windows.Forms.CheckBox cbSubNamespaces;
        private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsProjectPrirara));
            this.cbSubNamespaces = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbSubNamespaces
            // 
            resources.ApplyResources(this.cbSubNamespaces, "cbSubNamespaces");
            this.cbSubNamespaces.Name = "cbSubNamespaces";
            this.cbSubNamespaces.UseVisualStyleBackColor = true;
            // 
            // OptionsProjectPrirara
            // 
            this.Controls.Add(this.cbSubNamespaces);
            this.Name = "OptionsProjectPrirara";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
