/*
 * Shows the property access options held in SyntaxTree.SettingsHolder.VisibilityOptions, loading
 * them in the constructor and writing them in DoSave. The read and write choices each sit in their
 * own panel, so each pair of radio buttons acts as a separate group and one choice can be made per
 * access kind.
 */
namespace BranoMex.Prirara.VisualStudio.Language
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Shell.Interop;

    using BranoMex.Prirara.CodeModel;
    using App.Interop;

    [SuppressMessage( "Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "0" )]
    [Guid( "58E49E74-9EE5-4d46-A42B-7D4E92D433B7" )]
    [Obfuscation( Exclude = true )]
    [ComVisible( true )]
    public class OptionsProperties : OptionsPageBase
    {
        private CheckBox cbEliminateReadWrite;
        private Label label1;
        private Label label2;
        private Panel panel1;
        private Panel panel2;
        private RadioButton rbReadField;
        private RadioButton rbReadMethod;
        private RadioButton rbWriteField;
        private RadioButton rbWriteMethod;
        private System.ComponentModel.Container components = null;
        private Label label3;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        public OptionsProperties()
        {
            components = null;
            InitializeComponent();

            cbEliminateReadWrite.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.EliminateReadWrite;
            // Each radio is checked only when the stored value equals its kind. If a stored value
            // matches neither Field nor Method, that pair starts with nothing checked.
            rbReadField.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ReadAccess == PropertyAccess.Field;
            rbReadMethod.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ReadAccess == PropertyAccess.Method;
            rbWriteField.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.WriteAccess == PropertyAccess.Field;
            rbWriteMethod.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.WriteAccess == PropertyAccess.Method;
            this.Location = new System.Drawing.Point( 0,0);
        }
        protected override void DoSave()
        {
            SyntaxTree.SettingsHolder.VisibilityOptions.EliminateReadWrite = cbEliminateReadWrite.Checked;
            // Only the Field button is read when saving. Anything other than Field being checked
            // saves Method, so a pair with neither button checked is saved as Method.
            SyntaxTree.SettingsHolder.VisibilityOptions.ReadAccess = (rbReadField.Checked ? PropertyAccess.Field : PropertyAccess.Method);
            SyntaxTree.SettingsHolder.VisibilityOptions.WriteAccess = (rbWriteField.Checked ? PropertyAccess.Field : PropertyAccess.Method);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( OptionsProperties ) );
            this.panel2 = new System.Windows.Forms.Panel();
            this.rbReadMethod = new System.Windows.Forms.RadioButton();
            this.rbReadField = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rbWriteField = new System.Windows.Forms.RadioButton();
            this.rbWriteMethod = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.cbEliminateReadWrite = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add( this.rbReadMethod );
            this.panel2.Controls.Add( this.rbReadField );
            resources.ApplyResources( this.panel2, "panel2" );
            this.panel2.Name = "panel2";
            this.panel2.TabStop = true;
            // 
            // rbReadMethod
            // 
            resources.ApplyResources( this.rbReadMethod, "rbReadMethod" );
            this.rbReadMethod.Name = "rbReadMethod";
            // 
            // rbReadField
            // 
            resources.ApplyResources( this.rbReadField, "rbReadField" );
            this.rbReadField.Name = "rbReadField";
            // 
            // panel1
            // 
            this.panel1.Controls.Add( this.rbWriteField );
            this.panel1.Controls.Add( this.rbWriteMethod );
            resources.ApplyResources( this.panel1, "panel1" );
            this.panel1.Name = "panel1";
            this.panel1.TabStop = true;
            // 
            // rbWriteField
            // 
            resources.ApplyResources( this.rbWriteField, "rbWriteField" );
            this.rbWriteField.Name = "rbWriteField";
            // 
            // rbWriteMethod
            // 
            resources.ApplyResources( this.rbWriteMethod, "rbWriteMethod" );
            this.rbWriteMethod.Name = "rbWriteMethod";
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // cbEliminateReadWrite
            // 
            resources.ApplyResources( this.cbEliminateReadWrite, "cbEliminateReadWrite" );
            this.cbEliminateReadWrite.Name = "cbEliminateReadWrite";
            // 
            // label2
            // 
            resources.ApplyResources( this.label2, "label2" );
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources( this.label3, "label3" );
            this.label3.Name = "label3";
            // 
            // OptionsProperties
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.panel2 );
            this.Controls.Add( this.panel1 );
            this.Controls.Add( this.cbEliminateReadWrite );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.label2 );
            this.Name = "OptionsProperties";
            this.panel2.ResumeLayout( false );
            this.panel1.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion

    }
}
