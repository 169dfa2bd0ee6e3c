/*
 * Shows the code completion options, loads them from SettingsStore in the constructor and writes
 * them back in DoSave. Enabled states cascade. The auto-completion box gates two boxes under it.
 * Show-all-types gates three radio buttons and, unless prepend is chosen, the newline, sorting and
 * system-at-top controls. System-at-top then gates the customize button. A second form edits the
 * SystemNamespaces list, one namespace per line, and saves it only on OK.
 */
namespace BranoMex.Prirara.VisualStudio.Language
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Shell.Interop;

    using App.Interop;

    [SuppressMessage( "Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "0" )]
    [Guid( "A3A16CB4-C1AD-4f23-8CCE-416C19428EA3" )]
    [ComVisible( true )]
    [Obfuscation( Exclude = true )]
    public class OptionsCC : OptionsPageBase
    {
        private CheckBox cbAutoCC;
        private CheckBox cbAutoSelectFull;
        private CheckBox cbShowAllTypes;
        private Panel panel1;
        private RadioButton rbAllTypesImplUses;
        private RadioButton rbAllTypesIntfUses;
        private RadioButton rbAllTypesPrepend;
        private System.ComponentModel.Container components;
        private CheckBox cbPreSelect;
        private CheckBox cbNamespaceNewline;
        private Label label1;
        private Button btnCustomizeSystemNamespaces;
        private CheckBox cbSystemAtTop;
        private ComboBox cbUsesSorting;

        private void comboBox1_SelectedIndexChanged( object sender, EventArgs e )
        {

        }

        /// <summary>
        /// The dialog is modal, and the using block disposes it once it closes.
        /// </summary>
        private void btnCustomizeSystemNamespaces_Click( object sender, EventArgs e )
        {
            using( var sne = new SystemNamespaceEdit() )
                sne.ShowDialog();
        }

        private void cbSystemAtTop_CheckedChanged( object sender, EventArgs e )
        {
            SetButtonEnable();
        }

        /// <summary>
        /// This checks Enabled as well as Checked because SetAllTypeRBEnable can disable
        /// cbSystemAtTop while it stays checked. SetAllTypeRBEnable must run first so that Enabled
        /// is current, and the callers here keep that order.
        /// </summary>
        private void SetButtonEnable()
        {
            btnCustomizeSystemNamespaces.Enabled = cbSystemAtTop.Checked && cbSystemAtTop.Enabled;
        }
        /// <summary>
        /// All three radio buttons share this handler, because moving to or from prepend changes
        /// which dependent controls are usable.
        /// </summary>
        private void TypeRBCheckedChanged( object sender, EventArgs e )
        {
            SetAllTypeRBEnable();
            SetButtonEnable();
        }

        private void cbAutoCC_CheckedChanged( object sender, EventArgs e )
        {
            SetCBEnable();
        }

        private void cbShowAllTypes_CheckedChanged( object sender, EventArgs e )
        {
            SetAllTypeRBEnable();
            SetButtonEnable();
        }

        private void SetAllTypeRBEnable()
        {
            rbAllTypesPrepend.Enabled = cbShowAllTypes.Checked;
            rbAllTypesIntfUses.Enabled = cbShowAllTypes.Checked;
            rbAllTypesImplUses.Enabled = cbShowAllTypes.Checked;
            // Example: with show-all-types checked and prepend selected, the radios stay enabled,
            // these three controls are disabled, and SetButtonEnable then disables the button as
            // well.
            cbNamespaceNewline.Enabled = cbShowAllTypes.Checked && ! rbAllTypesPrepend.Checked;
            cbUsesSorting.Enabled = cbShowAllTypes.Checked && !rbAllTypesPrepend.Checked;
            cbSystemAtTop.Enabled = cbShowAllTypes.Checked && !rbAllTypesPrepend.Checked;
        }

        public void SetCBEnable()
        {
            cbAutoSelectFull.Enabled = cbAutoCC.Checked;
            cbPreSelect.Enabled = cbAutoCC.Checked;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        public OptionsCC()
        {
            components = null;
            InitializeComponent();

            // These handlers are already wired, so setting Checked can fire them part-way through
            // loading. The explicit calls below then apply the final enable state from the fully
            // loaded values.
            cbAutoCC.Checked = SettingsStore.AutoCc;
            cbAutoSelectFull.Checked = SettingsStore.AutoCcFull;
            // The stored flag is the negation of the box, and DoSave inverts it back.
            cbPreSelect.Checked = !SettingsStore.DontPreSelect;
            cbShowAllTypes.Checked = SettingsStore.ShowAllTypes;
            rbAllTypesPrepend.Checked = SettingsStore.AllTypesPrepend;
            rbAllTypesIntfUses.Checked = SettingsStore.AllTypesIntfUses;
            rbAllTypesImplUses.Checked = SettingsStore.AllTypesImplUses;
            cbNamespaceNewline.Checked = SettingsStore.NamespaceNewLine;
            // The combo holds three items, so the stored sorting value must cast to 0, 1 or 2. Any
            // other index makes the SelectedIndex setter throw.
            cbUsesSorting.SelectedIndex = (int)SettingsStore.NamespaceSorting;
            cbSystemAtTop.Checked = SettingsStore.SystemAtTop;
            SetCBEnable();

            SetAllTypeRBEnable();
            SetButtonEnable();

            this.Location = new System.Drawing.Point( 0, 0 );
        }

        /// <summary>
        /// Every control is saved whatever its enabled state, so values in greyed-out controls are
        /// kept.
        /// </summary>
        protected override void DoSave()
        {
            SettingsStore.AutoCc = cbAutoCC.Checked;
            SettingsStore.AutoCcFull = cbAutoSelectFull.Checked;
            SettingsStore.DontPreSelect = !cbPreSelect.Checked;
            SettingsStore.ShowAllTypes = cbShowAllTypes.Checked;
            SettingsStore.AllTypesPrepend = rbAllTypesPrepend.Checked;
            SettingsStore.AllTypesIntfUses = rbAllTypesIntfUses.Checked;
            SettingsStore.AllTypesImplUses = rbAllTypesImplUses.Checked;
            SettingsStore.NamespaceNewLine = cbNamespaceNewline.Checked;
            SettingsStore.NamespaceSorting = (ViewMode)cbUsesSorting.SelectedIndex;
            SettingsStore.SystemAtTop = cbSystemAtTop.Checked;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( OptionsCC ) );
            this.cbAutoCC = new System.Windows.Forms.CheckBox();
            this.cbAutoSelectFull = new System.Windows.Forms.CheckBox();
            this.cbShowAllTypes = new System.Windows.Forms.CheckBox();
            this.rbAllTypesPrepend = new System.Windows.Forms.RadioButton();
            this.rbAllTypesIntfUses = new System.Windows.Forms.RadioButton();
            this.rbAllTypesImplUses = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbPreSelect = new System.Windows.Forms.CheckBox();
            this.cbNamespaceNewline = new System.Windows.Forms.CheckBox();
            this.cbUsesSorting = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbSystemAtTop = new System.Windows.Forms.CheckBox();
            this.btnCustomizeSystemNamespaces = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbAutoCC
            // 
            resources.ApplyResources( this.cbAutoCC, "cbAutoCC" );
            this.cbAutoCC.Name = "cbAutoCC";
            this.cbAutoCC.CheckedChanged += new System.EventHandler( this.cbAutoCC_CheckedChanged );
            // 
            // cbAutoSelectFull
            // 
            resources.ApplyResources( this.cbAutoSelectFull, "cbAutoSelectFull" );
            this.cbAutoSelectFull.Name = "cbAutoSelectFull";
            // 
            // cbShowAllTypes
            // 
            resources.ApplyResources( this.cbShowAllTypes, "cbShowAllTypes" );
            this.cbShowAllTypes.Name = "cbShowAllTypes";
            this.cbShowAllTypes.CheckedChanged += new System.EventHandler( this.cbShowAllTypes_CheckedChanged );
            // 
            // rbAllTypesPrepend
            // 
            resources.ApplyResources( this.rbAllTypesPrepend, "rbAllTypesPrepend" );
            this.rbAllTypesPrepend.Name = "rbAllTypesPrepend";
            this.rbAllTypesPrepend.CheckedChanged += new System.EventHandler( this.TypeRBCheckedChanged );
            // 
            // rbAllTypesIntfUses
            // 
            resources.ApplyResources( this.rbAllTypesIntfUses, "rbAllTypesIntfUses" );
            this.rbAllTypesIntfUses.Name = "rbAllTypesIntfUses";
            this.rbAllTypesIntfUses.CheckedChanged += new System.EventHandler( this.TypeRBCheckedChanged );
            // 
            // rbAllTypesImplUses
            // 
            resources.ApplyResources( this.rbAllTypesImplUses, "rbAllTypesImplUses" );
            this.rbAllTypesImplUses.Name = "rbAllTypesImplUses";
            this.rbAllTypesImplUses.CheckedChanged += new System.EventHandler( this.TypeRBCheckedChanged );
            // 
            // panel1
            // 
            this.panel1.Controls.Add( this.rbAllTypesImplUses );
            this.panel1.Controls.Add( this.rbAllTypesPrepend );
            this.panel1.Controls.Add( this.rbAllTypesIntfUses );
            resources.ApplyResources( this.panel1, "panel1" );
            this.panel1.Name = "panel1";
            // 
            // cbPreSelect
            // 
            resources.ApplyResources( this.cbPreSelect, "cbPreSelect" );
            this.cbPreSelect.Name = "cbPreSelect";
            // 
            // cbNamespaceNewline
            // 
            resources.ApplyResources( this.cbNamespaceNewline, "cbNamespaceNewline" );
            this.cbNamespaceNewline.Name = "cbNamespaceNewline";
            this.cbNamespaceNewline.UseVisualStyleBackColor = true;
            // 
            // cbUsesSorting
            // 
            this.cbUsesSorting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUsesSorting.FormattingEnabled = true;
            this.cbUsesSorting.Items.AddRange( new object[] {
            resources.GetString("cbUsesSorting.Items"),
            resources.GetString("cbUsesSorting.Items1"),
            resources.GetString("cbUsesSorting.Items2")} );
            resources.ApplyResources( this.cbUsesSorting, "cbUsesSorting" );
            this.cbUsesSorting.Name = "cbUsesSorting";
            this.cbUsesSorting.SelectedIndexChanged += new System.EventHandler( this.comboBox1_SelectedIndexChanged );
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // cbSystemAtTop
            // 
            resources.ApplyResources( this.cbSystemAtTop, "cbSystemAtTop" );
            this.cbSystemAtTop.Name = "cbSystemAtTop";
            this.cbSystemAtTop.UseVisualStyleBackColor = true;
            this.cbSystemAtTop.CheckedChanged += new System.EventHandler( this.cbSystemAtTop_CheckedChanged );
            // 
            // btnCustomizeSystemNamespaces
            // 
            resources.ApplyResources( this.btnCustomizeSystemNamespaces, "btnCustomizeSystemNamespaces" );
            this.btnCustomizeSystemNamespaces.Name = "btnCustomizeSystemNamespaces";
            this.btnCustomizeSystemNamespaces.UseVisualStyleBackColor = true;
            this.btnCustomizeSystemNamespaces.Click += new System.EventHandler( this.btnCustomizeSystemNamespaces_Click );
            // 
            // $this
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.btnCustomizeSystemNamespaces );
            this.Controls.Add( this.cbSystemAtTop );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.cbUsesSorting );
            this.Controls.Add( this.cbNamespaceNewline );
            this.Controls.Add( this.panel1 );
            this.Controls.Add( this.cbShowAllTypes );
            this.Controls.Add( this.cbPreSelect );
            this.Controls.Add( this.cbAutoSelectFull );
            this.Controls.Add( this.cbAutoCC );
            this.Name = "OptionsCC";
            this.panel1.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion

    }

    /// <summary>
    /// A modal editor for the shared SystemNamespaces list, opened from the customize button.
    /// </summary>
    class SystemNamespaceEdit : System.Windows.Forms.Form
    {
        private Label label1;
        private TextBox edNamespaces;
        private Button btnCancel;
        private Button btnOK;

        /// <summary>
        /// The whole list is replaced by the box's lines as they are, with no trimming or
        /// deduplication, and then persisted.
        /// </summary>
        private void btnOK_Click( object sender, EventArgs e )
        {
            SettingsStore.SystemNamespaces.Clear();
            SettingsStore.SystemNamespaces.AddRange( edNamespaces.Lines );
            SettingsStore.SaveSystemNamespaces();
            // close dialog
            Close();
        }

        /// <summary>
        /// Closes without touching SettingsStore, so edits made in the box are discarded.
        /// </summary>
        private void btnCancel_Click( object sender, EventArgs e )
        {
            // close dialog
            Close();
        }

        /// <summary>
        /// Filling the box on Load means each edit starts from the current stored list.
        /// </summary>
        private void SystemNamespaceEdit_Load( object sender, EventArgs e )
        {
            edNamespaces.Lines = SettingsStore.SystemNamespaces.ToArray();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
                components.Dispose();
            base.Dispose( disposing );
        }

        private System.ComponentModel.Container components = null;

        public SystemNamespaceEdit()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SystemNamespaceEdit ) );
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.edNamespaces = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources( this.btnOK, "btnOK" );
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
            // 
            // btnCancel
            // 
            resources.ApplyResources( this.btnCancel, "btnCancel" );
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // edNamespaces
            // 
            this.edNamespaces.AcceptsReturn = true;
            resources.ApplyResources( this.edNamespaces, "edNamespaces" );
            this.edNamespaces.Name = "edNamespaces";
            // 
            // SystemNamespaceEdit
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.edNamespaces );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.btnCancel );
            this.Controls.Add( this.btnOK );
            this.Name = "SystemNamespaceEdit";
            this.Load += new System.EventHandler( this.SystemNamespaceEdit_Load );
            this.ResumeLayout( false );
            this.PerformLayout();

        }
    }
}
