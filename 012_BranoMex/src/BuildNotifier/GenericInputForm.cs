/*
 * A modal prompt for one line of text. ShowInputDialog creates the form, fills in the caption,
 * prompt and default value, and shows it. It returns the edited text only when the dialog closes
 * with OK.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace BuildNotifier
{
  partial class GenericInputForm : Form
  {
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox tbName;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Protected, so outside code gets input through ShowInputDialog.
    /// </summary>
    protected GenericInputForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Any other result, such as Cancel or Escape, returns default_name: with default "Build1",
    /// typing "Nightly" and pressing Escape still returns "Build1".
    /// </summary>
    public static string ShowInputDialog(string Caption, string Text, string default_name)
    {
      string result = default_name;
      GenericInputForm form = new GenericInputForm();
      form.Text = Caption;
      form.label3.Text = Text;
      form.tbName.Text = default_name;
      result = default_name;
      if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        result = form.tbName.Text;
      return result;
    }
    /// <summary>
    /// Setting AcceptButton and CancelButton lets Enter and Escape close the dialog with OK and
    /// Cancel.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericInputForm));
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.tbName = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.SuspendLayout();
            // 
            // btnCancel
            // 
      this.btnCancel.CausesValidation = false;
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.Name = "btnCancel";
            // 
            // btnOK
            // 
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.Name = "btnOK";
            // 
            // tbName
            // 
      resources.ApplyResources(this.tbName, "tbName");
      this.tbName.Name = "tbName";
            // 
            // label3
            // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
            // 
            // GenericInputForm
            // 
      this.AcceptButton = this.btnOK;
      this.CancelButton = this.btnCancel;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.tbName);
      this.Controls.Add(this.label3);
      this.Name = "GenericInputForm";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
