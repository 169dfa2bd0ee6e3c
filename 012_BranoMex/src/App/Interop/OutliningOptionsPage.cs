/*
 * Shows eight outlining collapse flags as check boxes on an options page and writes them back. The
 * constructor builds the controls, then copies each CollapseSettings flag into its check box.
 * DoSave copies each check box back to the same flag. Text and layout come from the resource set,
 * keyed by the literal names passed to ApplyResources, so a new option needs a resource entry, a
 * field, a line in the constructor and a line in DoSave.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BuildNotifier;

namespace App.Interop
{
	[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	[Guid("9495B4CC-59EE-4d0e-9CB0-C43263AF965D"), ComVisible(true)]
	[Obfuscation(Exclude = true)]
	public class OutliningOptionsPage : OptionsPageBase
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private Container components;
		private Label label1 = null;
		private System.Windows.Forms.CheckBox cbInterface;
		private System.Windows.Forms.CheckBox cbImplementation;
		private CheckBox cbDeclarations;
		private CheckBox cbMethodBodies;
		private CheckBox cbRequireBlocks;
		private CheckBox cbEnsureBlocks;
		private CheckBox cbRegions;
		private CheckBox cbUndefinedBlocks;

		public OutliningOptionsPage()
		{
			components = null;
			// InitializeComponent creates the check boxes, so it has to run before the assignments
			// below, which would otherwise throw NullReferenceException.
			InitializeComponent();
			cbInterface.Checked = CollapseSettings.Interface;
			cbImplementation.Checked = CollapseSettings.Implementation;
			cbDeclarations.Checked = CollapseSettings.Declarations;
			cbMethodBodies.Checked = CollapseSettings.MethodBodies;
			cbRequireBlocks.Checked = CollapseSettings.RequireBlocks;
			cbEnsureBlocks.Checked = CollapseSettings.EnsureBlocks;
			cbRegions.Checked = CollapseSettings.Regions;
			cbUndefinedBlocks.Checked = CollapseSettings.UndefinedBlocks;
			this.Location = new Point(0, 0);
		}

		/// <summary>
		/// Writes the flags in the same order the constructor reads them, so each flag maps to
		/// exactly one check box.
		/// </summary>
		protected override void DoSave()
		{
			CollapseSettings.Interface = cbInterface.Checked;
			CollapseSettings.Implementation = cbImplementation.Checked;
			CollapseSettings.Declarations = cbDeclarations.Checked;
			CollapseSettings.MethodBodies = cbMethodBodies.Checked;
			CollapseSettings.RequireBlocks = cbRequireBlocks.Checked;
			CollapseSettings.EnsureBlocks = cbEnsureBlocks.Checked;
			CollapseSettings.Regions = cbRegions.Checked;
			CollapseSettings.UndefinedBlocks = cbUndefinedBlocks.Checked;
		}

		/// <summary>
		/// Layout is suspended while the resources are applied and the controls are added, then it
		/// is resumed and performed once at the end.
		/// </summary>
		private void InitializeComponent()
		{
			var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(OutliningOptionsPage));
			this.label1 = new System.Windows.Forms.Label();
			this.cbInterface = new System.Windows.Forms.CheckBox();
			this.cbImplementation = new System.Windows.Forms.CheckBox();
			this.cbDeclarations = new System.Windows.Forms.CheckBox();
			this.cbMethodBodies = new System.Windows.Forms.CheckBox();
			this.cbRequireBlocks = new System.Windows.Forms.CheckBox();
			this.cbEnsureBlocks = new System.Windows.Forms.CheckBox();
			this.cbRegions = new System.Windows.Forms.CheckBox();
			this.cbUndefinedBlocks = new System.Windows.Forms.CheckBox();

			this.SuspendLayout();

			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

			componentResourceManager.ApplyResources(this.cbInterface, "cbInterface");
			this.cbInterface.Name = "cbInterface";
			this.cbInterface.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbImplementation, "cbImplementation");
			this.cbImplementation.Name = "cbImplementation";
			this.cbImplementation.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbDeclarations, "cbDeclarations");
			this.cbDeclarations.Name = "cbDeclarations";
			this.cbDeclarations.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbMethodBodies, "cbMethodBodies");
			this.cbMethodBodies.Name = "cbMethodBodies";
			this.cbMethodBodies.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbRequireBlocks, "cbRequireBlocks");
			this.cbRequireBlocks.Name = "cbRequireBlocks";
			this.cbRequireBlocks.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbEnsureBlocks, "cbEnsureBlocks");
			this.cbEnsureBlocks.Name = "cbEnsureBlocks";
			this.cbEnsureBlocks.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbRegions, "cbRegions");
			this.cbRegions.Name = "cbRegions";
			this.cbRegions.UseVisualStyleBackColor = true;

			componentResourceManager.ApplyResources(this.cbUndefinedBlocks, "cbUndefinedBlocks");
			this.cbUndefinedBlocks.Name = "cbUndefinedBlocks";
			this.cbUndefinedBlocks.UseVisualStyleBackColor = true;

			this.Controls.Add(this.cbUndefinedBlocks);
			this.Controls.Add(this.cbRegions);
			this.Controls.Add(this.cbEnsureBlocks);
			this.Controls.Add(this.cbRequireBlocks);
			this.Controls.Add(this.cbMethodBodies);
			this.Controls.Add(this.cbDeclarations);
			this.Controls.Add(this.cbImplementation);
			this.Controls.Add(this.cbInterface);
			this.Controls.Add(this.label1);
			this.Name = "OptionsOutlining";
			componentResourceManager.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
