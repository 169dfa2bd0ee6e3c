namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Assemblies;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Windows.Forms;

    [ComVisible(true), Guid("846FB7FD-5071-4eae-8F8D-4C7B5928572E"), Obfuscation(Exclude=true)]
    public class ConfigDebugProperties : Controls.ProjectConfigPropertyPage
    {
        private FolderBrowserDialog dlgWorkingDirectory;
        private OpenFileDialog dlgStartApp;
        private IContainer components;
        private ToolTip toolTip;
        private Label label4;
        private TextBox edDebugMethod;
        private Label label3;
        private TextBox edDebugClass;
        private Controls.LineLabel lineLabel4;
        private CheckBox cbCaptureConsole;
        private CheckBox cbEnableUnmanaged;
        private Controls.LineLabel lineLabel3;
        private Button btnBrowseWorkingDirectory;
        private Label label2;
        private TextBox edWorkingDirectory;
        private Label label1;
        private TextBox edCommandLineArgs;
        private Controls.LineLabel lineLabel2;
        private TextBox edStartApplication;
        private Button btnBrowseStartApp;
        private RadioButton rbStartApplication;
        private RadioButton rbStartProject;
        private Controls.LineLabel lineLabel1;
        private TextBox edUseRemoteMachine;
        private System.Windows.Forms.CheckBox cbUseRemoteMachine;

        private void btnBrowseWorkingDirectory_Click(object sender, EventArgs e)
        {
            if (edWorkingDirectory.Text != "")
            {
                string path = edWorkingDirectory.Text;
                if (!Path.IsPathRooted(path))
                    path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configProperties.ProjectFullName), path));
                dlgWorkingDirectory.SelectedPath = path;
            }
            if (dlgWorkingDirectory.ShowDialog() == DialogResult.OK)
            {
                edWorkingDirectory.Text = BranoMex.Prirara.VisualStudio.Utilities.FileUtils.MakeRelativeIfRooted(dlgWorkingDirectory.SelectedPath, configProperties.ProjectFullName, 3);
                OnValueChanged(sender, e);
            }
        }

        private void dlgStartApp_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            edStartApplication.Text = dlgStartApp.FileName;
            OnValueChanged(sender, e);
        }

        private void btnBrowseStartApp_Click(object sender, EventArgs e)
        {
            if (edStartApplication.Text != "")
            {
                dlgStartApp.FileName = edStartApplication.Text;
                dlgStartApp.InitialDirectory = Path.GetDirectoryName(edStartApplication.Text);
            }
            dlgStartApp.ShowDialog();
        }

        private void UpdateEnabledStates()
        {
            edStartApplication.Enabled = rbStartApplication.Checked;
            edUseRemoteMachine.Enabled = cbUseRemoteMachine.Checked;
        }

        private void rbStart_CheckedChanged(object sender, EventArgs e)
        {
            OnValueChanged(sender, e);
            UpdateEnabledStates();
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (!binding)
                base.Dirty = true;
        }

        private void cbUseRemoteMachine_CheckedChanged(object sender, EventArgs e)
        {
            OnValueChanged(sender, e);
            UpdateEnabledStates();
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
            switch (((BranoMex.Prirara.Project.DebugStartMode)configProperties.StartAction))
            {
                case BranoMex.Prirara.Project.DebugStartMode.Program:
                    rbStartApplication.Checked = true;
                    break;

                case BranoMex.Prirara.Project.DebugStartMode.Project:
                case BranoMex.Prirara.Project.DebugStartMode.URL:
                    rbStartProject.Checked = true;
                    break;
            }
            UpdateEnabledStates();
            edStartApplication.Text = configProperties.StartProgram;
            edCommandLineArgs.Text = configProperties.StartArguments;
            edWorkingDirectory.Text = configProperties.StartWorkingDirectory;
            cbCaptureConsole.Checked = configProperties.CaptureConsoleOutput;
            cbEnableUnmanaged.Checked = configProperties.EnableUnmanagedDebugging;
            edDebugClass.Text = configProperties.DebugClass;
            edDebugMethod.Text = configProperties.DebugMethodName;
            cbUseRemoteMachine.Checked = configProperties.RemoteDebugEnabled;
            edUseRemoteMachine.Text = configProperties.RemoteDebugMachine;
        }

        protected override void ApplyChanges()
        {
            if (rbStartApplication.Checked)
                configProperties.StartAction = 0x01;
            else
                configProperties.StartAction = 0x00;
            configProperties.StartProgram = edStartApplication.Text;
            configProperties.StartArguments = edCommandLineArgs.Text;
            configProperties.StartWorkingDirectory = edWorkingDirectory.Text;
            configProperties.CaptureConsoleOutput = cbCaptureConsole.Checked;
            configProperties.EnableUnmanagedDebugging = cbEnableUnmanaged.Checked;
            configProperties.DebugClass = edDebugClass.Text;
            configProperties.DebugMethodName = edDebugMethod.Text;
            configProperties.RemoteDebugMachine = edUseRemoteMachine.Text;
            configProperties.RemoteDebugEnabled = cbUseRemoteMachine.Checked;
        }

        public ConfigDebugProperties()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigDebugProperties));
            lineLabel1 = new Controls.LineLabel();
            this.rbStartProject = new RadioButton();
            this.rbStartApplication = new RadioButton();
            this.btnBrowseStartApp = new Button();
            this.edStartApplication = new TextBox();
            lineLabel2 = new Controls.LineLabel();
            this.edCommandLineArgs = new TextBox();
            this.label1 = new Label();
            this.edWorkingDirectory = new TextBox();
            this.label2 = new Label();
            this.btnBrowseWorkingDirectory = new Button();
            lineLabel3 = new Controls.LineLabel();
            this.cbEnableUnmanaged = new CheckBox();
            this.cbCaptureConsole = new CheckBox();
            lineLabel4 = new Controls.LineLabel();
            this.edDebugClass = new TextBox();
            this.label3 = new Label();
            this.edDebugMethod = new TextBox();
            this.label4 = new Label();
            toolTip = new ToolTip(components);
            this.dlgStartApp = new OpenFileDialog();
            this.dlgWorkingDirectory = new FolderBrowserDialog();
            this.cbUseRemoteMachine = new System.Windows.Forms.CheckBox();
            this.edUseRemoteMachine = new System.Windows.Forms.TextBox();
            base.SuspendLayout();
            this.lineLabel1.Offset = 10;
            resources.ApplyResources(this.lineLabel1, "lineLabel1");
            this.lineLabel1.Name = "lineLabel1";
            resources.ApplyResources(this.rbStartProject, "rbStartProject");
            this.rbStartProject.Name = "rbStartProject";
            this.rbStartProject.TabStop = true;
            this.rbStartProject.UseVisualStyleBackColor = true;
            this.rbStartProject.CheckedChanged += new EventHandler(this.rbStart_CheckedChanged);
            resources.ApplyResources(this.rbStartApplication, "rbStartApplication");
            this.rbStartApplication.Name = "rbStartApplication";
            this.rbStartApplication.TabStop = true;
            this.rbStartApplication.UseVisualStyleBackColor = true;
            this.rbStartApplication.CheckedChanged += new EventHandler(this.rbStart_CheckedChanged);
            resources.ApplyResources(this.btnBrowseStartApp, "btnBrowseStartApp");
            this.btnBrowseStartApp.Name = "btnBrowseStartApp";
            this.btnBrowseStartApp.UseVisualStyleBackColor = true;
            this.btnBrowseStartApp.Click += new EventHandler(this.btnBrowseStartApp_Click);
            resources.ApplyResources(this.edStartApplication, "edStartApplication");
            this.edStartApplication.Name = "edStartApplication";
            this.toolTip.SetToolTip(this.edStartApplication, resources.GetString("edStartApplication.ToolTip"));
            this.edStartApplication.TextChanged += new EventHandler(this.OnValueChanged);
            this.lineLabel2.Offset = 10;
            resources.ApplyResources(this.lineLabel2, "lineLabel2");
            this.lineLabel2.Name = "lineLabel2";
            resources.ApplyResources(this.edCommandLineArgs, "edCommandLineArgs");
            this.edCommandLineArgs.Name = "edCommandLineArgs";
            this.toolTip.SetToolTip(this.edCommandLineArgs, resources.GetString("edCommandLineArgs.ToolTip"));
            this.edCommandLineArgs.TextChanged += new EventHandler(this.OnValueChanged);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.edWorkingDirectory, "edWorkingDirectory");
            this.edWorkingDirectory.Name = "edWorkingDirectory";
            this.toolTip.SetToolTip(this.edWorkingDirectory, resources.GetString("edWorkingDirectory.ToolTip"));
            this.edWorkingDirectory.TextChanged += new EventHandler(this.OnValueChanged);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.btnBrowseWorkingDirectory, "btnBrowseWorkingDirectory");
            this.btnBrowseWorkingDirectory.Name = "btnBrowseWorkingDirectory";
            this.btnBrowseWorkingDirectory.UseVisualStyleBackColor = true;
            this.btnBrowseWorkingDirectory.Click += new EventHandler(this.btnBrowseWorkingDirectory_Click);
            this.lineLabel3.Offset = 10;
            resources.ApplyResources(this.lineLabel3, "lineLabel3");
            this.lineLabel3.Name = "lineLabel3";
            resources.ApplyResources(this.cbEnableUnmanaged, "cbEnableUnmanaged");
            this.cbEnableUnmanaged.Name = "cbEnableUnmanaged";
            this.toolTip.SetToolTip(this.cbEnableUnmanaged, resources.GetString("cbEnableUnmanaged.ToolTip"));
            this.cbEnableUnmanaged.UseVisualStyleBackColor = true;
            this.cbEnableUnmanaged.CheckedChanged += new EventHandler(this.OnValueChanged);
            resources.ApplyResources(this.cbCaptureConsole, "cbCaptureConsole");
            this.cbCaptureConsole.Name = "cbCaptureConsole";
            this.toolTip.SetToolTip(this.cbCaptureConsole, resources.GetString("cbCaptureConsole.ToolTip"));
            this.cbCaptureConsole.UseVisualStyleBackColor = true;
            this.cbCaptureConsole.CheckedChanged += new EventHandler(this.OnValueChanged);
            this.lineLabel4.Offset = 10;
            resources.ApplyResources(this.lineLabel4, "lineLabel4");
            this.lineLabel4.Name = "lineLabel4";
            resources.ApplyResources(this.edDebugClass, "edDebugClass");
            this.edDebugClass.Name = "edDebugClass";
            this.toolTip.SetToolTip(this.edDebugClass, resources.GetString("edDebugClass.ToolTip"));
            this.edDebugClass.TextChanged += new EventHandler(this.OnValueChanged);
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.edDebugMethod, "edDebugMethod");
            this.edDebugMethod.Name = "edDebugMethod";
            this.toolTip.SetToolTip(this.edDebugMethod, resources.GetString("edDebugMethod.ToolTip"));
            this.edDebugMethod.TextChanged += new EventHandler(this.OnValueChanged);
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.dlgStartApp, "dlgStartApp");
            this.dlgStartApp.FileOk += new System.ComponentModel.CancelEventHandler(this.dlgStartApp_FileOk);
            // cbUseRemoteMachine
            resources.ApplyResources(this.cbUseRemoteMachine, "cbUseRemoteMachine");
            this.cbUseRemoteMachine.Name = "cbUseRemoteMachine";
            this.cbUseRemoteMachine.UseVisualStyleBackColor = true;
            this.cbUseRemoteMachine.CheckedChanged += new System.EventHandler(this.cbUseRemoteMachine_CheckedChanged);
            // edUseRemoteMachine
            resources.ApplyResources(this.edUseRemoteMachine, "edUseRemoteMachine");
            this.edUseRemoteMachine.Name = "edUseRemoteMachine";
            this.edUseRemoteMachine.TextChanged += new System.EventHandler(this.OnValueChanged);
            // ConfigDebugProperties
            this.Controls.Add(this.edUseRemoteMachine);
            this.Controls.Add(this.cbUseRemoteMachine);
            this.Controls.Add(this.cbCaptureConsole);
            this.Controls.Add(this.cbEnableUnmanaged);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnBrowseWorkingDirectory);
            this.Controls.Add(this.btnBrowseStartApp);
            this.Controls.Add(this.edWorkingDirectory);
            this.Controls.Add(this.edDebugMethod);
            this.Controls.Add(this.edDebugClass);
            this.Controls.Add(this.edCommandLineArgs);
            this.Controls.Add(this.edStartApplication);
            this.Controls.Add(this.rbStartApplication);
            this.Controls.Add(this.rbStartProject);
            this.Controls.Add(this.lineLabel4);
            this.Controls.Add(this.lineLabel3);
            this.Controls.Add(this.lineLabel2);
            this.Controls.Add(this.lineLabel1);
            this.Name = "ConfigDebugProperties";
            resources.ApplyResources(this, "$this");
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
