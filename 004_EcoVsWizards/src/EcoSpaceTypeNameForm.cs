/*
 * A modal dialog that lists the EcoSpace type names found in the active project and lets the user
 * pick one. When no type is found, the list falls back to the full name of DefaultEcoSpace. The OK
 * and Cancel buttons set DialogResult, and the caller reads EcoSpaceTypeName for the choice.
 * Layout and texts come from the form's resources in InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Eco.Handles;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;


namespace Eco.VsWizards
{
    public class EcoSpaceTypeNameForm : System.Windows.Forms.Form
    {
        private Panel panel1;
        private PictureBox pictureBox1;
        private Button btnCancel;
        private Button btnOK;
        private Label label1;
        private ComboBox cmbEcoSpaceTypeName;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Fills the combo box in the order the names are returned, then selects the first entry so
        /// the dialog always opens with a value chosen.
        /// </summary>
        public EcoSpaceTypeNameForm(string caption, DTE2 dte2)
        {
            InitializeComponent();
            this.Text = caption;
            IEnumerable<string> typeNames = VsIdeUtils.GetEcospaceTypeNames(dte2);
            foreach (string s in typeNames)
                cmbEcoSpaceTypeName.Items.Add(s);
            if (cmbEcoSpaceTypeName.Items.Count == 0)
                cmbEcoSpaceTypeName.Items.Add(typeof(DefaultEcoSpace).FullName);
            if (cmbEcoSpaceTypeName.Items.Count > 0)
                cmbEcoSpaceTypeName.SelectedIndex = 0;
        }

        /// <summary>
        /// The combo box uses DropDownList style, so this text is always one of the listed names.
        /// </summary>
        public string EcoSpaceTypeName
        {
            get { return cmbEcoSpaceTypeName.Text; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example");
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Disposes the designer-created components container when one exists, then the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and applies sizes, positions and texts from the form's resource
        /// file. OK and Cancel are set as the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EcoSpaceTypeNameForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbEcoSpaceTypeName = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOK);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseCompatibleTextRendering = true;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseCompatibleTextRendering = true;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.UseCompatibleTextRendering = true;
            // 
            // cmbEcoSpaceTypeName
            // 
            this.cmbEcoSpaceTypeName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEcoSpaceTypeName.FormattingEnabled = true;
            resources.ApplyResources(this.cmbEcoSpaceTypeName, "cmbEcoSpaceTypeName");
            this.cmbEcoSpaceTypeName.Name = "cmbEcoSpaceTypeName";
            // 
            // EcoSpaceTypeNameForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.cmbEcoSpaceTypeName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EcoSpaceTypeNameForm";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
