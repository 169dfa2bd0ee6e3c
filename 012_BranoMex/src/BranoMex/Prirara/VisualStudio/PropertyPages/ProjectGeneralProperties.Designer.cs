namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration.Assemblies;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;

    [ComVisible(true), Guid("7A199BCD-0E06-4906-976D-33A15A4A2355"), Obfuscation(Exclude=true)]
    public class ProjectGeneralProperties : ProjectOptionsPage
    {
        private ArrayList outputTypes;
        private OpenFileDialog dlgChooseAppIcon;
        private IContainer components;
        private ToolTip toolTip;
        private ComboBox cbOutputType;
        private System.Windows.Forms.Button btnChooseIcon;
        private System.Windows.Forms.TextBox edDefaultUses;
         private System.Windows.Forms.TextBox edInternalAssemblyName;
        private System.Windows.Forms.PictureBox pbAppIcon;
        private System.Windows.Forms.TextBox edAppIcon;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox edStartupObject;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox edAssemblyName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox edDefaultNamespace;

        private void dlgChooseAppIcon_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            edAppIcon.Text = BranoMex.Prirara.VisualStudio.Utilities.FileUtils.MakeRelativeIfRooted(dlgChooseAppIcon.FileName, projectNode.FullName, 3);
            UpdateIconPreview();
            OnValueChanged(sender, e);
        }

        private void btnChooseIcon_Click(object sender, EventArgs e)
        {
            if (edAppIcon.Text != "")
            {
                string path = edAppIcon.Text;
                if (!Path.IsPathRooted(path))
                    path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(projectNode.FullName), path));
                dlgChooseAppIcon.FileName = path;
                dlgChooseAppIcon.InitialDirectory = Path.GetDirectoryName(path);
            }
            dlgChooseAppIcon.ShowDialog();
        }

        private void UpdateIconPreview()
        {
            Icon icon = new Icon(BranoMex.Prirara.VisualStudio.Properties.Resources.Project_WindowsForms_2005, 32, 32);
            if (edAppIcon.Text != "")
            {
                string iconFile = edAppIcon.Text;
                if (!Path.IsPathRooted(iconFile))
                    iconFile = Path.Combine(Path.GetDirectoryName(projectNode.FullName), iconFile);
                if (File.Exists(iconFile))
                {
                    try
                    {
                        Icon fileIcon = new Icon(iconFile);
                        icon = new Icon(fileIcon, 32, 32);
                    }
                    catch
                    {
                    }
                }
            }
            pbAppIcon.Image = icon.ToBitmap();
        }

        private void edAppIcon_TextChanged(object sender, EventArgs e)
        {
            OnValueChanged(sender, e);
            UpdateIconPreview();
        }

        private void ProjectGeneralProperties_Load(object sender, EventArgs e)
        {
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (!binding)
                base.Dirty = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void BindProperties()
        {
            edAssemblyName.Text = projectNode.AssemblyName;
            edInternalAssemblyName.Text = projectNode.InternalAssemblyName;
            edDefaultNamespace.Text = projectNode.DefaultNamespace;
            cbOutputType.SelectedValue = (BranoMex.Prirara.Project.ProjectType)(projectNode.OutputType);
            edStartupObject.Text = projectNode.StartupObject;
            edDefaultUses.Text = projectNode.DefaultUses;
            edAppIcon.Text = projectNode.ApplicationIcon;
            UpdateIconPreview();
        }

        protected override void ApplyChanges()
        {
            projectNode.AssemblyName = edAssemblyName.Text;
            projectNode.InternalAssemblyName = edInternalAssemblyName.Text;
            projectNode.DefaultNamespace = edDefaultNamespace.Text;
            projectNode.OutputType = (int)cbOutputType.SelectedValue;
            projectNode.StartupObject = edStartupObject.Text;
            projectNode.DefaultUses = edDefaultUses.Text;
            projectNode.ApplicationIcon = edAppIcon.Text;
        }

        public ProjectGeneralProperties()
        {
            outputTypes = new ArrayList();
            InitializeComponent();
            base.binding = true;
            try
            {
                outputTypes.Add(new ComboEnum<BranoMex.Prirara.Project.ProjectType>(BranoMex.Prirara.Project.ProjectType.Exe, BranoMex.Prirara.VisualStudio.Properties.Resources.strConsole_Application));
                outputTypes.Add(new ComboEnum<BranoMex.Prirara.Project.ProjectType>(BranoMex.Prirara.Project.ProjectType.WinExe, BranoMex.Prirara.VisualStudio.Properties.Resources.strWindows_Application));
                outputTypes.Add(new ComboEnum<BranoMex.Prirara.Project.ProjectType>(BranoMex.Prirara.Project.ProjectType.Library, BranoMex.Prirara.VisualStudio.Properties.Resources.strClass_Library));
                cbOutputType.DataSource = outputTypes;
                cbOutputType.ValueMember = "Value";
                cbOutputType.DisplayMember = "Name";
            }
            finally
            {
                base.binding = false;
            }
        }
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProjectGeneralProperties));
            this.cbOutputType = new ComboBox();
            this.edDefaultNamespace = new TextBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.edAssemblyName = new TextBox();
            this.label1 = new Label();
            this.label4 = new Label();
            this.edStartupObject = new TextBox();
            this.label5 = new Label();
            this.edInternalAssemblyName = new TextBox();
            this.pbAppIcon = new PictureBox();
            this.label6 = new Label();
            this.label7 = new Label();
            this.edAppIcon = new TextBox();
            this.edDefaultUses = new TextBox();
            this.btnChooseIcon = new Button();
            this.toolTip = new ToolTip(components);
            this.dlgChooseAppIcon = new OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pbAppIcon)).BeginInit();
            base.SuspendLayout();
            // cbOutputType
            this.cbOutputType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOutputType.FormattingEnabled = true;
            resources.ApplyResources(this.cbOutputType, "cbOutputType");
            this.cbOutputType.Name = "cbOutputType";
            this.toolTip.SetToolTip(this.cbOutputType, resources.GetString("cbOutputType.ToolTip"));
            this.cbOutputType.SelectedIndexChanged += new EventHandler(this.OnValueChanged);
            // edDefaultNamespace
            resources.ApplyResources(this.edDefaultNamespace, "edDefaultNamespace");
            this.edDefaultNamespace.Name = "edDefaultNamespace";
            this.toolTip.SetToolTip(this.edDefaultNamespace, resources.GetString("edDefaultNamespace.ToolTip"));
            this.edDefaultNamespace.TextChanged += new EventHandler(this.OnValueChanged);
            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // edAssemblyName
            resources.ApplyResources(this.edAssemblyName, "edAssemblyName");
            this.edAssemblyName.Name = "edAssemblyName";
            this.toolTip.SetToolTip(this.edAssemblyName, resources.GetString("edAssemblyName.ToolTip"));
            this.edAssemblyName.TextChanged += new EventHandler(this.OnValueChanged);
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // edStartupObject
            resources.ApplyResources(this.edStartupObject, "edStartupObject");
            this.edStartupObject.Name = "edStartupObject";
            this.toolTip.SetToolTip(this.edStartupObject, resources.GetString("edStartupObject.ToolTip"));
            this.edStartupObject.TextChanged += new EventHandler(this.OnValueChanged);
            // label5
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // edInternalAssemblyName
            resources.ApplyResources(this.edInternalAssemblyName, "edInternalAssemblyName");
            this.edInternalAssemblyName.Name = "edInternalAssemblyName";
            this.toolTip.SetToolTip(this.edInternalAssemblyName, resources.GetString("edInternalAssemblyName.ToolTip"));
            this.edInternalAssemblyName.TextChanged += new EventHandler(this.OnValueChanged);
            // pbAppIcon
            resources.ApplyResources(this.pbAppIcon, "pbAppIcon");
            this.pbAppIcon.Name = "pbAppIcon";
            this.pbAppIcon.TabStop = false;
            // label6
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // label7
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // edAppIcon
            resources.ApplyResources(this.edAppIcon, "edAppIcon");
            this.edAppIcon.Name = "edAppIcon";
            this.toolTip.SetToolTip(this.edAppIcon, resources.GetString("edAppIcon.ToolTip"));
            this.edAppIcon.TextChanged += new EventHandler(this.edAppIcon_TextChanged);
            // edDefaultUses
            resources.ApplyResources(this.edDefaultUses, "edDefaultUses");
            this.edDefaultUses.Name = "edDefaultUses";
            this.toolTip.SetToolTip(this.edDefaultUses, resources.GetString("edDefaultUses.ToolTip"));
            this.edDefaultUses.TextChanged += new EventHandler(this.OnValueChanged);
            // btnChooseIcon
            resources.ApplyResources(this.btnChooseIcon, "btnChooseIcon");
            this.btnChooseIcon.Name = "btnChooseIcon";
            this.btnChooseIcon.UseVisualStyleBackColor = true;
            this.btnChooseIcon.Click += new EventHandler(this.btnChooseIcon_Click);
            // dlgChooseAppIcon
            this.dlgChooseAppIcon.DefaultExt = "ico";
            resources.ApplyResources(this.dlgChooseAppIcon, "dlgChooseAppIcon");
            this.dlgChooseAppIcon.FileOk += new CancelEventHandler(this.dlgChooseAppIcon_FileOk);
            // ProjectGeneralProperties
            this.Controls.Add(this.btnChooseIcon);
            this.Controls.Add(this.pbAppIcon);
            this.Controls.Add(this.cbOutputType);
            this.Controls.Add(this.edDefaultNamespace);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.edAppIcon);
            this.Controls.Add(this.edDefaultUses);
            this.Controls.Add(this.edStartupObject);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.edInternalAssemblyName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.edAssemblyName);
            this.Controls.Add(this.label1);
            this.Name = "ProjectGeneralProperties";
            this.PageSize = new System.Drawing.Size(640, 229);
            resources.ApplyResources(this, "$this");
            this.Load += new EventHandler(this.ProjectGeneralProperties_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbAppIcon)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
