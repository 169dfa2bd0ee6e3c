namespace BranoMex.Prirara.VisualStudio.Language
{
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using App.Interop;

    /// <summary>
    /// Options page for new type declarations: which visibility sections a new class body gets
    /// (SettingsHolder.VisibilityOptions' Show... settings, read by VisibilityKeywordState).
    /// LanguageService.GetPropertyPage hands it out under its GUID; the GUID is this build's own.
    /// </summary>
    [Guid( "696c8e4d-e8a8-4565-9183-2f118e5a2673" )]
    [Obfuscation( Exclude = true )]
    [ComVisible( true )]
    public class OptionsTypeDecl : OptionsPageBase
    {
        private CheckBox cbPrivate;
        private CheckBox cbProtected;
        private CheckBox cbAssembly;
        private CheckBox cbAssemblyAndProtected;
        private CheckBox cbAssemblyOrProtected;
        private CheckBox cbPublic;

        public OptionsTypeDecl()
        {
            InitializeComponent();

            cbPrivate.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ShowPrivate;
            cbProtected.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ShowProtected;
            cbAssembly.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ShowAssembly;
            cbAssemblyAndProtected.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ShowAssemblyAndProtected;
            cbAssemblyOrProtected.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ShowAssemblyOrProtected;
            cbPublic.Checked = SyntaxTree.SettingsHolder.VisibilityOptions.ShowPublic;
            this.Location = new Point( 0, 0 );
        }

        protected override void DoSave()
        {
            SyntaxTree.SettingsHolder.VisibilityOptions.ShowPrivate = cbPrivate.Checked;
            SyntaxTree.SettingsHolder.VisibilityOptions.ShowProtected = cbProtected.Checked;
            SyntaxTree.SettingsHolder.VisibilityOptions.ShowAssembly = cbAssembly.Checked;
            SyntaxTree.SettingsHolder.VisibilityOptions.ShowAssemblyAndProtected = cbAssemblyAndProtected.Checked;
            SyntaxTree.SettingsHolder.VisibilityOptions.ShowAssemblyOrProtected = cbAssemblyOrProtected.Checked;
            SyntaxTree.SettingsHolder.VisibilityOptions.ShowPublic = cbPublic.Checked;
        }

        private CheckBox AddCheckBox( string name, string text, int top )
        {
            CheckBox box = new CheckBox();
            box.Name = name;
            box.Text = text;
            box.AutoSize = true;
            box.Location = new Point( 8, top );
            this.Controls.Add( box );
            return box;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            Label caption = new Label();
            caption.Text = "Sections of a new class:";
            caption.AutoSize = true;
            caption.Location = new Point( 8, 8 );
            this.Controls.Add( caption );
            cbPrivate = AddCheckBox( "cbPrivate", "private", 32 );
            cbProtected = AddCheckBox( "cbProtected", "protected", 56 );
            cbAssembly = AddCheckBox( "cbAssembly", "assembly", 80 );
            cbAssemblyAndProtected = AddCheckBox( "cbAssemblyAndProtected", "assembly and protected", 104 );
            cbAssemblyOrProtected = AddCheckBox( "cbAssemblyOrProtected", "assembly or protected", 128 );
            cbPublic = AddCheckBox( "cbPublic", "public", 152 );
            this.Name = "OptionsTypeDecl";
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
