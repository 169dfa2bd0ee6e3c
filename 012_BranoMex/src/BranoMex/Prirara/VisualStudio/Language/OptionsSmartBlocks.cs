/*
 * Shows the smart block and smart case options. The constructor loads them from SettingsStore and
 * DoSave writes them back. The case block style combo maps to SwitchState by position, so the item
 * order in the combo must match the enum values.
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
    using Microsoft.VisualStudio;

    [SuppressMessage( "Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "0" )]
    [Guid( "64DB2368-DB06-47cb-95C4-944A8236E6BB" )]
    [Obfuscation( Exclude = true )]
    [ComVisible( true )]
    public class OptionsSmartBlocks : OptionsPageBase
    {
        private CheckBox cbSmartBlock;
        private CheckBox cbSmartCase;
        private CheckBox cbWrapRemainder;
        private System.ComponentModel.Container components = null;
        private Label label1;
        private ComboBox cbCaseBlockStyle;

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        public OptionsSmartBlocks()
        {
            components = null;
            InitializeComponent();

            cbSmartBlock.Checked = SettingsStore.UseSmartBegin;
            cbWrapRemainder.Checked = SettingsStore.WrapRemainingLine;
            cbSmartCase.Checked = SettingsStore.UseSmartCase;
            // The combo holds two items, so the stored style must cast to 0 or 1. Any other index
            // makes the SelectedIndex setter throw.
            cbCaseBlockStyle.SelectedIndex = (int)SettingsStore.CaseBlockStyle;
            this.Location = new System.Drawing.Point( 0, 0 );
        }

        protected override void DoSave()
        {
            SettingsStore.UseSmartBegin = this.cbSmartBlock.Checked;
            SettingsStore.WrapRemainingLine = this.cbWrapRemainder.Checked;
            SettingsStore.UseSmartCase = this.cbSmartCase.Checked;
            // The position is cast straight to SwitchState. The combo keeps its default editable
            // style, so typed text that matches no item leaves an index of -1, which is cast as
            // is.
            SettingsStore.CaseBlockStyle = (SwitchState)this.cbCaseBlockStyle.SelectedIndex;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( OptionsSmartBlocks ) );
            this.cbSmartBlock = new System.Windows.Forms.CheckBox();
            this.cbCaseBlockStyle = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbWrapRemainder = new System.Windows.Forms.CheckBox();
            this.cbSmartCase = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // cbSmartBlock
            // 
            resources.ApplyResources( this.cbSmartBlock, "cbUseSmartBegin" );
            this.cbSmartBlock.Name = "cbUseSmartBegin";
            // 
            // cbCaseBlockStyle
            // 
            this.cbCaseBlockStyle.FormattingEnabled = true;
            this.cbCaseBlockStyle.Items.AddRange( new object[] {
            resources.GetString("cbCaseBlockStyle.Items"),
            resources.GetString("cbCaseBlockStyle.Items1")} );
            resources.ApplyResources( this.cbCaseBlockStyle, "cbCaseBlockStyle" );
            this.cbCaseBlockStyle.Name = "cbCaseBlockStyle";
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label4" );
            this.label1.Name = "label4";
            // 
            // cbWrapRemainder
            // 
            resources.ApplyResources( this.cbWrapRemainder, "cbWrapRemainder" );
            this.cbWrapRemainder.Name = "cbWrapRemainder";
            // 
            // cbSmartCase
            // 
            resources.ApplyResources( this.cbSmartCase, "cbSmartCase" );
            this.cbSmartCase.Name = "cbSmartCase";
            // 
            // OptionsSmartBlocks
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.cbCaseBlockStyle );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.cbSmartBlock );
            this.Controls.Add( this.cbSmartCase );
            this.Controls.Add( this.cbWrapRemainder );
            this.Name = "OptionsSmartBlocks";
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion

    }
}
