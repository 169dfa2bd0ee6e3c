using System;
using System.Drawing;
using System.Windows.Forms;

namespace Eco.VsWizards
{
  /// <summary>
  /// The solution wizard's dialog: package name, storage, where persistence runs, the model
  /// project, and which user-interface projects to make.
  /// </summary>
  public class SolutionWizardForm : Form
  {
    readonly string languageExtension;
    readonly TextBox txtPackageName = new TextBox();
    readonly ComboBox cmbStorage = new ComboBox();
    readonly ComboBox cmbPersistence = new ComboBox();
    readonly ComboBox cmbModelProjectKind = new ComboBox();
    readonly CheckBox chkWinform = new CheckBox();
    readonly CheckBox chkASP = new CheckBox();
    readonly CheckBox chkMvc = new CheckBox();
    readonly CheckBox chkGlobalAsax = new CheckBox();
    readonly CheckBox chkEDSWebForm = new CheckBox();
    readonly CheckBox chkWebService = new CheckBox();

    public SolutionWizardForm(string languageExtension)
    {
      this.languageExtension = languageExtension;
      Text = "ECO solution wizard (" + languageExtension + ")";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size(380, 330);

      int y = 12;
      AddRow("Package name", txtPackageName, ref y);
      AddRow("Storage", Fill(cmbStorage, typeof(Storage), Storage.Xml), ref y);
      AddRow("Persistence", Fill(cmbPersistence, typeof(Persistence), Persistence.Local), ref y);
      AddRow("Model project", Fill(cmbModelProjectKind, typeof(ModelProjectKind), ModelProjectKind.Modlr), ref y);
      AddCheck(chkWinform, "Windows Forms project", true, ref y);
      AddCheck(chkASP, "ASP.NET project", false, ref y);
      AddCheck(chkGlobalAsax, "    with Global.asax", true, ref y);
      AddCheck(chkEDSWebForm, "    with data-source web forms", true, ref y);
      AddCheck(chkWebService, "    with a web service", false, ref y);
      AddCheck(chkMvc, "MVC project", false, ref y);

      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      ok.SetBounds(208, y + 8, 80, 26);
      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      cancel.SetBounds(292, y + 8, 80, 26);
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    static ComboBox Fill(ComboBox combo, Type enumType, object selected)
    {
      combo.DropDownStyle = ComboBoxStyle.DropDownList;
      foreach (object value in Enum.GetValues(enumType))
        combo.Items.Add(value);
      combo.SelectedItem = selected;
      return combo;
    }

    void AddRow(string caption, Control control, ref int y)
    {
      Label label = new Label();
      label.Text = caption;
      label.SetBounds(12, y + 3, 110, 20);
      control.SetBounds(128, y, 240, 22);
      Controls.Add(label);
      Controls.Add(control);
      y += 28;
    }

    void AddCheck(CheckBox check, string caption, bool isChecked, ref int y)
    {
      check.Text = caption;
      check.Checked = isChecked;
      check.SetBounds(12, y, 356, 20);
      Controls.Add(check);
      y += 22;
    }

    public string LanguageExtension { get { return languageExtension; } }

    public string PackageName
    {
      get { return txtPackageName.Text; }
      set { txtPackageName.Text = value; }
    }

    public Storage Storage
    {
      get { return (Storage)cmbStorage.SelectedItem; }
      set { cmbStorage.SelectedItem = value; }
    }

    public Persistence Persistence
    {
      get { return (Persistence)cmbPersistence.SelectedItem; }
      set { cmbPersistence.SelectedItem = value; }
    }

    public ModelProjectKind ModelProjectKind
    {
      get { return (ModelProjectKind)cmbModelProjectKind.SelectedItem; }
      set { cmbModelProjectKind.SelectedItem = value; }
    }

    public bool UseWinform { get { return chkWinform.Checked; } set { chkWinform.Checked = value; } }
    public bool UseASP { get { return chkASP.Checked; } set { chkASP.Checked = value; } }
    public bool UseMvc { get { return chkMvc.Checked; } set { chkMvc.Checked = value; } }
    /// <summary>Global.asax, data-source forms and web service only count with the ASP.NET project.</summary>
    public bool UseGlobalAsax { get { return UseASP && chkGlobalAsax.Checked; } set { chkGlobalAsax.Checked = value; } }
    public bool UseEDSWebForm { get { return UseASP && chkEDSWebForm.Checked; } set { chkEDSWebForm.Checked = value; } }
    public bool UseWebService { get { return UseASP && chkWebService.Checked; } set { chkWebService.Checked = value; } }

    /// <summary>How many user-interface projects are chosen; with more than one each gets a suffix.</summary>
    public int UITargetCount
    {
      get { return (UseWinform ? 1 : 0) + (UseASP ? 1 : 0) + (UseMvc ? 1 : 0); }
    }
  }
}
