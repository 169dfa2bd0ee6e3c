/*
 * Shows the build settings of one project configuration as WinForms controls. BindProperties
 * copies values from configProperties into the controls, and ApplyChanges writes them back. Each
 * edit event goes through OnControlChanged, which sets Dirty only while the binding flag is clear;
 * the constructor raises that flag while it fills the combo boxes. The two browse buttons share
 * one folder dialog. The dialog opens at the current text resolved against the project folder, and
 * the chosen folder is stored after passing through MakeRelativeIfRooted. ComboEnum pairs an enum
 * value with a display name so the combo boxes can bind to Value and Name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
 
using System.Text;
 
using EnvDTE;
using VSLangProj;
 
using BranoMex.Prirara.Project;
using BranoMex.Prirara.CodeModel;
using Controls;

namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
	[Guid("2C8E1698-033B-4376-9679-3D432CA19FB3")]
	[System.Reflection.Obfuscation(Exclude = true)]
	[ComVisible(true)]
	public class ConfigBuildProperties : ProjectConfigPropertyPage
	{
		/// <summary>
		/// Data sources for the two drop-down lists; the order items are added is the order they
		/// are shown.
		/// </summary>
		private ArrayList cpuTypes = new ArrayList(), xmlDocWarning = new ArrayList();
		
		#region Controls
		private CheckBox cbRunCodeAnalysis;
		private FolderBrowserDialog folderBrowserDialog;
		private CheckBox cbWarnOnCaseMismatch;
		private Label lblXmlDocWarningLevel;
		private IContainer components;
		private ToolTip toolTip;
		private ComboBox cbCpuType;
		private CheckBox cbEnableCodeFlowAnalysis;
		private CheckBox cbXmlUndocumented;
		private TextBox edSupressWarnings;
		private Label label7;
		private Label label6;
		private ComboBox cbXmlDocWarningLevel;
		private TextBox edXMLDocFile;
		private CheckBox cbXmlDoc;
		private CheckBox cbRegisterComInterop;
		private LineLabel lineLabel4;
		private CheckBox cbTreatWarningsAsErrors;
		private LineLabel lineLabel3;
		private CheckBox cbEnableAsserts;
		private CheckBox cbGenerateMDB;
		private CheckBox cbGeneratePDB;
		private LineLabel lineLabel2;
		private Button btnBrowseFramework;
		private TextBox edFrameworkFolder;
		private Label label1;
		private LineLabel lineLabel1;
		private Button btnBrowseOutput;
		private TextBox edOutputPath;
		private Label label4;
		private TextBox edConditionals;
		private Label label2;
		private CheckBox cbRequireLocalInit;
		private TextBox edFutureHelperClass;
		private Label label3;
		private CheckBox cbOptimize;
		#endregion
		
		/// <summary>
		/// Assigning a DataSource can raise SelectedIndexChanged, which reaches OnControlChanged,
		/// so binding stays set until both lists are filled; the finally block clears it even if
		/// filling throws.
		/// </summary>
		public ConfigBuildProperties()
		{
			InitializeComponent();
			binding = true;
			try {
				cpuTypes.Add(new ComboEnum<DotNetMode>(DotNetMode.anycpu, Prirara.VisualStudio.Properties.Resources.strAny_CPU));
				cpuTypes.Add(new ComboEnum<DotNetMode>(DotNetMode.x86, "x86"));
				cpuTypes.Add(new ComboEnum<DotNetMode>(DotNetMode.x64, "x64"));
				cpuTypes.Add(new ComboEnum<DotNetMode>(DotNetMode.ia64, "ia64"));
				cbCpuType.DataSource = cpuTypes;
				// These strings must match the ComboEnum property names, or the list cannot read
				// values and display text.
				cbCpuType.ValueMember = "Value";
				cbCpuType.DisplayMember = "Name";
				
				xmlDocWarning.Add(new ComboEnum<XmlDocWarningLevel>(XmlDocWarningLevel.DontWarn, Prirara.VisualStudio.Properties.Resources.strNone));
				xmlDocWarning.Add(new ComboEnum<XmlDocWarningLevel>(XmlDocWarningLevel.WarningOnPublicMembers, "Public"));
				xmlDocWarning.Add(new ComboEnum<XmlDocWarningLevel>(XmlDocWarningLevel.WarningOnProtectedMembers, "Protected"));
				xmlDocWarning.Add(new ComboEnum<XmlDocWarningLevel>(XmlDocWarningLevel.WarningOnPrivateMembers, "Private"));
				cbXmlDocWarningLevel.DataSource = xmlDocWarning;
				cbXmlDocWarningLevel.ValueMember = "Value";
				cbXmlDocWarningLevel.DisplayMember = "Name";
				
			} finally {
				binding = false;
			}
		}
		
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigBuildProperties));
			label2 = new Label();
			edConditionals = new TextBox();
			lblXmlDocWarningLevel = new Label();
			cbXmlDocWarningLevel = new ComboBox();
			label4 = new Label();
			edOutputPath = new TextBox();
			btnBrowseOutput = new Button();
			lineLabel1 = new LineLabel();
			label1 = new Label();
			edFrameworkFolder = new TextBox();
			btnBrowseFramework = new Button();
			lineLabel2 = new LineLabel();
			cbGeneratePDB = new CheckBox();
			cbGenerateMDB = new CheckBox();
			cbEnableAsserts = new CheckBox();
			lineLabel3 = new LineLabel();
			cbTreatWarningsAsErrors = new CheckBox();
			lineLabel4 = new LineLabel();
			cbRegisterComInterop = new CheckBox();
			cbXmlDoc = new CheckBox();
			edXMLDocFile = new TextBox();
			cbXmlUndocumented = new CheckBox();
			cbEnableCodeFlowAnalysis = new CheckBox();
			label6 = new Label();
			cbCpuType = new ComboBox();
			label7 = new Label();
			edSupressWarnings = new TextBox();
			toolTip = new ToolTip(components);
			edFutureHelperClass = new TextBox();
			cbWarnOnCaseMismatch = new CheckBox();
			folderBrowserDialog = new FolderBrowserDialog();
			cbRunCodeAnalysis = new CheckBox();
			cbRequireLocalInit = new CheckBox();
			label3 = new Label();
			cbOptimize = new CheckBox();
			this.SuspendLayout();
			// label2
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// edConditionals
			resources.ApplyResources(edConditionals, "edConditionals");
			edConditionals.Name = "edConditionals";
			toolTip.SetToolTip(edConditionals, resources.GetString("edConditionals.ToolTip"));
			edConditionals.TextChanged += new EventHandler(OnControlChanged);
			// lblXmlDocWarningLevel
			resources.ApplyResources(lblXmlDocWarningLevel, "lblXmlDocWarningLevel");
			lblXmlDocWarningLevel.Name = "lblXmlDocWarningLevel";
			// cbXmlDocWarningLevel
			cbXmlDocWarningLevel.DropDownStyle = ComboBoxStyle.DropDownList;
			cbXmlDocWarningLevel.FormattingEnabled = true;
			resources.ApplyResources(cbXmlDocWarningLevel, "cbXmlDocWarningLevel");
			cbXmlDocWarningLevel.Name = "cbXmlDocWarningLevel";
			toolTip.SetToolTip(cbXmlDocWarningLevel, resources.GetString("cbXmlDocWarningLevel.ToolTip"));
			cbXmlDocWarningLevel.SelectedIndexChanged += new EventHandler(OnControlChanged);
			// label4
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// edOutputPath
			resources.ApplyResources(edOutputPath, "edOutputPath");
			edOutputPath.Name = "edOutputPath";
			toolTip.SetToolTip(edOutputPath, resources.GetString("edOutputPath.ToolTip"));
			edOutputPath.TextChanged += new EventHandler(OnControlChanged);
			// btnBrowseOutput
			resources.ApplyResources(btnBrowseOutput, "btnBrowseOutput");
			btnBrowseOutput.Name = "btnBrowseOutput";
			btnBrowseOutput.UseVisualStyleBackColor = true;
			btnBrowseOutput.Click += new EventHandler(btnBrowseOutput_Click);
			// lineLabel1
			lineLabel1.Offset = 10;
			resources.ApplyResources(lineLabel1, "lineLabel1");
			lineLabel1.Name = "lineLabel1";
			// label1
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// edFrameworkFolder
			resources.ApplyResources(edFrameworkFolder, "edFrameworkFolder");
			edFrameworkFolder.Name = "edFrameworkFolder";
			toolTip.SetToolTip(edFrameworkFolder, resources.GetString("edFrameworkFolder.ToolTip"));
			edFrameworkFolder.TextChanged += new EventHandler(edFramework_TextChanged);
			// btnBrowseFramework
			resources.ApplyResources(btnBrowseFramework, "btnBrowseFramework");
			btnBrowseFramework.Name = "btnBrowseFramework";
			btnBrowseFramework.UseVisualStyleBackColor = true;
			btnBrowseFramework.Click += new EventHandler(btnBrowseFramework_Click);
			// lineLabel2
			lineLabel2.Offset = 10;
			resources.ApplyResources(lineLabel2, "lineLabel2");
			lineLabel2.Name = "lineLabel2";
			// cbGeneratePDB
			resources.ApplyResources(cbGeneratePDB, "cbGeneratePDB");
			cbGeneratePDB.Name = "cbGeneratePDB";
			toolTip.SetToolTip(cbGeneratePDB, resources.GetString("cbGeneratePDB.ToolTip"));
			cbGeneratePDB.UseVisualStyleBackColor = true;
			cbGeneratePDB.CheckedChanged += new EventHandler(OnControlChanged);
			// cbGenerateMDB
			resources.ApplyResources(cbGenerateMDB, "cbGenerateMDB");
			cbGenerateMDB.Name = "cbGenerateMDB";
			toolTip.SetToolTip(cbGenerateMDB, resources.GetString("cbGenerateMDB.ToolTip"));
			cbGenerateMDB.UseVisualStyleBackColor = true;
			cbGenerateMDB.CheckedChanged += new EventHandler(OnControlChanged);
			// cbEnableAsserts
			resources.ApplyResources(cbEnableAsserts, "cbEnableAsserts");
			cbEnableAsserts.Name = "cbEnableAsserts";
			toolTip.SetToolTip(cbEnableAsserts, resources.GetString("cbEnableAsserts.ToolTip"));
			cbEnableAsserts.UseVisualStyleBackColor = true;
			cbEnableAsserts.CheckedChanged += new EventHandler(OnControlChanged);
			// lineLabel3
			lineLabel3.Offset = 10;
			resources.ApplyResources(lineLabel3, "lineLabel3");
			lineLabel3.Name = "lineLabel3";
			// cbTreatWarningsAsErrors
			resources.ApplyResources(cbTreatWarningsAsErrors, "cbTreatWarningsAsErrors");
			cbTreatWarningsAsErrors.Name = "cbTreatWarningsAsErrors";
			toolTip.SetToolTip(cbTreatWarningsAsErrors, resources.GetString("cbTreatWarningsAsErrors.ToolTip"));
			cbTreatWarningsAsErrors.UseVisualStyleBackColor = true;
			cbTreatWarningsAsErrors.CheckedChanged += new EventHandler(OnControlChanged);
			// lineLabel4
			lineLabel4.Offset = 10;
			resources.ApplyResources(lineLabel4, "lineLabel4");
			lineLabel4.Name = "lineLabel4";
			// cbRegisterComInterop
			resources.ApplyResources(cbRegisterComInterop, "cbRegisterComInterop");
			cbRegisterComInterop.Name = "cbRegisterComInterop";
			toolTip.SetToolTip(cbRegisterComInterop, resources.GetString("cbRegisterComInterop.ToolTip"));
			cbRegisterComInterop.UseVisualStyleBackColor = true;
			cbRegisterComInterop.CheckedChanged += new EventHandler(OnControlChanged);
			// cbXmlDoc
			resources.ApplyResources(cbXmlDoc, "cbXmlDoc");
			cbXmlDoc.Name = "cbXmlDoc";
			toolTip.SetToolTip(cbXmlDoc, resources.GetString("cbXmlDoc.ToolTip"));
			cbXmlDoc.UseVisualStyleBackColor = true;
			cbXmlDoc.CheckedChanged += new EventHandler(cbXmlDoc_CheckedChanged);
			// edXMLDocFile
			resources.ApplyResources(edXMLDocFile, "edXMLDocFile");
			edXMLDocFile.Name = "edXMLDocFile";
			edXMLDocFile.TextChanged += new EventHandler(OnControlChanged);
			// cbXmlUndocumented
			resources.ApplyResources(cbXmlUndocumented, "cbXmlUndocumented");
			cbXmlUndocumented.Name = "cbXmlUndocumented";
			cbXmlUndocumented.UseVisualStyleBackColor = true;
			cbXmlUndocumented.CheckedChanged += new EventHandler(OnControlChanged);
			// cbEnableCodeFlowAnalysis
			resources.ApplyResources(cbEnableCodeFlowAnalysis, "cbEnableCodeFlowAnalysis");
			cbEnableCodeFlowAnalysis.Name = "cbEnableCodeFlowAnalysis";
			toolTip.SetToolTip(cbEnableCodeFlowAnalysis, resources.GetString("cbEnableCodeFlowAnalysis.ToolTip"));
			cbEnableCodeFlowAnalysis.UseVisualStyleBackColor = true;
			cbEnableCodeFlowAnalysis.CheckedChanged += new EventHandler(OnControlChanged);
			// label6
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// cbCpuType
			cbCpuType.DropDownStyle = ComboBoxStyle.DropDownList;
			cbCpuType.FormattingEnabled = true;
			resources.ApplyResources(cbCpuType, "cbCpuType");
			cbCpuType.Name = "cbCpuType";
			toolTip.SetToolTip(cbCpuType, resources.GetString("cbCpuType.ToolTip"));
			cbCpuType.SelectedIndexChanged += new EventHandler(OnControlChanged);
			// label7
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			// edSupressWarnings
			resources.ApplyResources(edSupressWarnings, "edSupressWarnings");
			edSupressWarnings.Name = "edSupressWarnings";
			toolTip.SetToolTip(edSupressWarnings, resources.GetString("edSupressWarnings.ToolTip"));
			edSupressWarnings.TextChanged += new EventHandler(OnControlChanged);
			// edFutureHelperClass
			resources.ApplyResources(edFutureHelperClass, "edFutureHelperClass");
			edFutureHelperClass.Name = "edFutureHelperClass";
			toolTip.SetToolTip(edFutureHelperClass, resources.GetString("edFutureHelperClass.ToolTip"));
			edFutureHelperClass.TextChanged += new EventHandler(OnControlChanged);
			// cbWarnOnCaseMismatch
			resources.ApplyResources(cbWarnOnCaseMismatch, "cbWarnOnCaseMismatch");
			cbWarnOnCaseMismatch.Name = "cbWarnOnCaseMismatch";
			cbWarnOnCaseMismatch.UseVisualStyleBackColor = true;
			cbWarnOnCaseMismatch.CheckedChanged += new EventHandler(OnControlChanged);
			// cbRunCodeAnalysis
			resources.ApplyResources(cbRunCodeAnalysis, "cbRunCodeAnalysis");
			cbRunCodeAnalysis.Name = "cbRunCodeAnalysis";
			cbRunCodeAnalysis.UseVisualStyleBackColor = true;
			cbRunCodeAnalysis.CheckedChanged += new EventHandler(OnControlChanged);
			// cbRequireLocalInit
			resources.ApplyResources(cbRequireLocalInit, "cbRequireLocalInit");
			cbRequireLocalInit.Name = "cbRequireLocalInit";
			cbRequireLocalInit.UseVisualStyleBackColor = true;
			cbRequireLocalInit.CheckedChanged += new EventHandler(OnControlChanged);
			// label3
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// cbOptimize
			resources.ApplyResources(cbOptimize, "cbOptimize");
			cbOptimize.Name = "cbOptimize";
			cbOptimize.UseVisualStyleBackColor = true;
			cbOptimize.CheckedChanged += new EventHandler(OnControlChanged);
			// ConfigBuildProperties
			this.Controls.Add(cbGenerateMDB);
			this.Controls.Add(cbTreatWarningsAsErrors);
			this.Controls.Add(cbXmlUndocumented);
			this.Controls.Add(cbXmlDoc);
			this.Controls.Add(cbRegisterComInterop);
			this.Controls.Add(cbRequireLocalInit);
			this.Controls.Add(cbOptimize);
			this.Controls.Add(cbRunCodeAnalysis);
			this.Controls.Add(cbWarnOnCaseMismatch);
			this.Controls.Add(cbEnableCodeFlowAnalysis);
			this.Controls.Add(cbEnableAsserts);
			this.Controls.Add(cbGeneratePDB);
			this.Controls.Add(lineLabel4);
			this.Controls.Add(lineLabel3);
			this.Controls.Add(lineLabel2);
			this.Controls.Add(lineLabel1);
			this.Controls.Add(btnBrowseFramework);
			this.Controls.Add(btnBrowseOutput);
			this.Controls.Add(cbCpuType);
			this.Controls.Add(cbXmlDocWarningLevel);
			this.Controls.Add(edFutureHelperClass);
			this.Controls.Add(edFrameworkFolder);
			this.Controls.Add(edXMLDocFile);
			this.Controls.Add(label3);
			this.Controls.Add(edOutputPath);
			this.Controls.Add(label1);
			this.Controls.Add(edSupressWarnings);
			this.Controls.Add(edConditionals);
			this.Controls.Add(label4);
			this.Controls.Add(label6);
			this.Controls.Add(label7);
			this.Controls.Add(lblXmlDocWarningLevel);
			this.Controls.Add(label2);
			this.Name = "ConfigBuildProperties";
			PageSize = new Size(640, 540);
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// A value starting with a brace after trimming, such as "  {x}", disables browsing; any
		/// other text enables it.
		/// </summary>
		private void edFramework_TextChanged(object sender, EventArgs e)
		{
			btnBrowseFramework.Enabled = !edFrameworkFolder.Text.Trim().StartsWith("{");
			OnControlChanged(sender, e);
		}
		
		private void btnBrowseOutput_Click(object sender, EventArgs e)
		{
			// Empty text opens the dialog at the project's folder. Relative text is resolved
			// against that folder, so "bin\Debug" for project C:\p\a.proj opens C:\p\bin\Debug.
			if (edOutputPath.Text != "") {
				string basePath = edOutputPath.Text;
				if (!Path.IsPathRooted(basePath))
					basePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configProperties.ProjectFullName), basePath));
				folderBrowserDialog.SelectedPath = basePath;
			}else 
				folderBrowserDialog.SelectedPath = Path.GetDirectoryName(configProperties.ProjectFullName);
 
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				// The page is marked dirty only when the dialog returns OK; setting Text also
				// raises TextChanged, which routes to the same handler.
				edOutputPath.Text = Utilities.FileUtils.MakeRelativeIfRooted(folderBrowserDialog.SelectedPath, configProperties.ProjectFullName, 3);
				OnControlChanged(sender, e);
			}
		}
		
		private void btnBrowseFramework_Click(object sender, EventArgs e)
		{
			// With no folder given, the dialog opens in the directory of the assembly that defines
			// String.
			if (edFrameworkFolder.Text == "")
				folderBrowserDialog.SelectedPath = Path.GetDirectoryName(typeof(String).Assembly.Location);
			else {
				string basePath = edFrameworkFolder.Text;
				if (!Path.IsPathRooted(basePath))
					basePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configProperties.ProjectFullName), basePath));
				folderBrowserDialog.SelectedPath = basePath;
			}
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				edFrameworkFolder.Text = Utilities.FileUtils.MakeRelativeIfRooted(folderBrowserDialog.SelectedPath, configProperties.ProjectFullName, 3);
				OnControlChanged(sender, e);
			}
		}
		
		/// <summary>
		/// Keeps the four XML-doc controls enabled exactly when the XML-doc box is checked; called
		/// after binding and on every toggle of that box.
		/// </summary>
		private void UpdateXmlDocControls()
		{
			lblXmlDocWarningLevel.Enabled = cbXmlDoc.Checked;
			edXMLDocFile.Enabled = cbXmlDoc.Checked;
			cbXmlDocWarningLevel.Enabled = cbXmlDoc.Checked;
			cbXmlUndocumented.Enabled = cbXmlDoc.Checked;
		}
		
		void cbXmlDoc_CheckedChanged(object sender, EventArgs e)
		{
			OnControlChanged(sender, e);
			UpdateXmlDocControls();
		}
		
		/// <summary>
		/// Shared by every control's change event, so loading values while binding is set does not
		/// mark the page as modified.
		/// </summary>
		private void OnControlChanged(object sender, EventArgs e)
		{
			if (!binding)
				Dirty = true;
		}
		
		#region Dispose
		//clean up any resources being used
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			
			base.Dispose (disposing);
		}
		#endregion
		
		/// <summary>
		/// Button state and the XML-doc controls are refreshed explicitly because change events do
		/// not fire when the new value equals the current one.
		/// </summary>
		protected override void BindProperties()
		{
			edConditionals.Text = configProperties.DefineConstants;
			edFrameworkFolder.Text = configProperties.FrameworkFolder;
			edSupressWarnings.Text = configProperties.SuppressWarnings;
			btnBrowseFramework.Enabled = !edFrameworkFolder.Text.Trim().StartsWith("{");
			cbEnableAsserts.Checked = configProperties.EnableAssert;
			cbEnableCodeFlowAnalysis.Checked = configProperties.CodeFlowAnalysis;
			// The stored int is cast to DotNetMode so it compares equal with the Value of the
			// ComboEnum items; a plain int would match no item.
			cbCpuType.SelectedValue = (DotNetMode)configProperties.CpuType;
			cbTreatWarningsAsErrors.Checked = configProperties.TreatWarningsAsErrors;
			edOutputPath.Text = configProperties.OutputPath;
			cbRegisterComInterop.Checked = configProperties.RegisterForComInterop;
			cbXmlDoc.Checked = configProperties.UseXmlDoc;
			cbXmlDocWarningLevel.SelectedValue =(XmlDocWarningLevel)configProperties.XmlDocWarning;
			cbXmlUndocumented.Checked = configProperties.XmlAllMembers;
			UpdateXmlDocControls();
			cbOptimize.Checked = configProperties.Optimize;
			cbGeneratePDB.Checked = configProperties.GeneratePDB;
			cbGenerateMDB.Checked = configProperties.GenerateMDB;
			cbWarnOnCaseMismatch.Checked = configProperties.WarnOnCaseMismatch;
			cbRunCodeAnalysis.Checked = configProperties.RunCodeAnalysis;
			
			cbRequireLocalInit.Checked = configProperties.RequireExplicitLocalInitialization;
			edFutureHelperClass.Text = configProperties.FutureHelperClassName;
		}
 
		/// <summary>
		/// Inverse of BindProperties: each control is written back to configProperties, and the
		/// enum selections are cast back to int.
		/// </summary>
		protected override void ApplyChanges()
		{
			configProperties.DefineConstants = edConditionals.Text;
			// An empty framework folder is not written, so the value stored earlier is left
			// unchanged.
			if (edFrameworkFolder.Text != "")
				configProperties.FrameworkFolder = edFrameworkFolder.Text;
			configProperties.SuppressWarnings = edSupressWarnings.Text;
			configProperties.EnableAssert = cbEnableAsserts.Checked;
			configProperties.CodeFlowAnalysis = cbEnableCodeFlowAnalysis.Checked;
			configProperties.CpuType = (int)cbCpuType.SelectedValue;
			configProperties.TreatWarningsAsErrors = cbTreatWarningsAsErrors.Checked;
			configProperties.OutputPath = edOutputPath.Text;
			configProperties.RegisterForComInterop = cbRegisterComInterop.Checked;
			configProperties.UseXmlDoc = cbXmlDoc.Checked;
			configProperties.XmlDocWarning = (int)cbXmlDocWarningLevel.SelectedValue;
			configProperties.XmlAllMembers = cbXmlUndocumented.Checked;
			configProperties.Optimize = cbOptimize.Checked;
			configProperties.GeneratePDB = cbGeneratePDB.Checked;
			configProperties.GenerateMDB = cbGenerateMDB.Checked;
			configProperties.WarnOnCaseMismatch = cbWarnOnCaseMismatch.Checked;
			configProperties.RunCodeAnalysis = cbRunCodeAnalysis.Checked;
			configProperties.RequireExplicitLocalInitialization = cbRequireLocalInit.Checked;
			configProperties.FutureHelperClassName = edFutureHelperClass.Text;
		}
	}
}
 
 
namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
	/// <summary>
	/// Value and display-name pair used as a combo-box item; Value and Name are the members the
	/// lists bind to.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public struct ComboEnum<T>
	{
		#region Constructors
		public ComboEnum(T value, string name)
		{
			this.value = value;
			this.name = name;
		}
		#endregion
		
		#region Locals
		T value;
		string name;
		
		public T Value
		{
			get { return value; }
			set { this.value = value; }
		}
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		#endregion
		
	}
}
