namespace BuildNotifier
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Resources;
  
  #region public class CreditsForm : Form
  public class CreditsForm : System.Windows.Forms.Form
  {
	  private System.ComponentModel.Container components;
	  public CreditsView creditsView;
	  #region private void InitializeComponent()
	  private void InitializeComponent()
	  {
		  ResourceManager resources = new ResourceManager(typeof(CreditsForm));
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(720, 320);
		  this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		  this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MinimizeBox = false;
      this.Name = "CreditsForm";
		  this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		  this.Text = "Prirara";
      this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
	  }
	  #endregion
	  #region private void OnKeyPress(object sender, KeyPressEventArgs e)
	  private void OnKeyPress(object sender, KeyPressEventArgs e)
	  {
		  Close();
	  }
	  #endregion
	  #region protected override void Dispose( bool disposing )
	  protected override void Dispose( bool disposing )
	  {
		  if( disposing  &&  components != null ) components.Dispose();
		  base.Dispose (disposing);
	  }
	  #endregion
	  #region public CreditsForm
	  public CreditsForm()
	  {
		  this.components = null;
		  InitializeComponent();
		  this.creditsView = new CreditsView();
		  // 
		  // creditsView
		  // 
		  creditsView.Location = new System.Drawing.Point(10, 10);
		  creditsView.Size = new System.Drawing.Size(700, 300);
		  creditsView.Name = "fCredits";
		  creditsView.TabIndex = 0;
		  creditsView.Text = "fCredits";
      creditsView.BackColor = System.Drawing.Color.Black;
      creditsView.ForeColor = System.Drawing.Color.White;
      creditsView.ScrollFont = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
      creditsView.ScrollText = "i|BranoMex.Prirara.VisualStudio.Helpers.Prirara.png"
        + "\rp|"
        + "\rh|BranoMex Prirara"
        + "\rt|Copyright BranoMex Software, LLC 2003-2008"
        + "\rp|"
        + "\rh|Core Development Team"
        + "\rt|Compiler|Tomas Verbeek"
        + "\rt|Visual Studio Integration|K. Oliver Strand"
        + "\rp|"
        + "\rt|Project Coordination|lena marsh"
        + "\rp|"
        + "\rt|Documentation|Owen Tarrant"
        + "\rp|"
        + "\rs|"
        + "\rp|"
        + "\rh|Thank You"
        + "\rt|Prirara would not have been possible without"
        + "\rt|the support of the following people:"
        + "\rp|"
        + "\rt|at Microsoft|Simon Ashcroft"
        + "\rp|"
        + "\rt|also|Neil Barrow"
        + "\rt||Colin Frey"
        + "\rt||Martin Crowe"
        + "\rp|"
        + "\rt|and|Yuri Danilov"
        + "\rt||Glen Ostrow"
        + "\rt||Kim Loxley"
        + "\rt||Evan Dunmore"
        + "\rt||Ray Tanaka"
        + "\rt||Hugh Pemberton"
        + "\rt||RB \"Full Steam\" Lachance"
        + "\rt||Anil Mehra"
        + "\rt||Tess Volkov"
        + "\rt||Ron Stadler"
        + "\rt||Curtis Wolde"
        + "\rt||Frank Halloran"
        + "\rt||Dirk ter Haar"
        + "\rt||Cody Hartwell"
        + "\rt||Ian Rourke"
        + "\rt||Scott Kearney"
        + "\rt||Marco Vitale"
        + "\rt||Nigel Braddock"
        + "\rt||Kevin Sorel"
        + "\rt||Laura Quintero"
        + "\rt||Suresh Iyengar"
        + "\rt||Bernd Kessel"
        + "\rt||Todd Harlan"
        + "\rt||Gary Nolte"
        + "\rt||Dean Falkner"
        + "\rt||Luke Pardy"
        + "\rt||Nathan Corley"
        + "\rp|"
        + "\rh|Thank You, Guys!!!"
        + "\rp|"
        + "\rs|"
        + "\rp|"
        + "\rh|Third Party Support"
        + "\rt|NexusDB|Jonas Brandl"
        + "\rt||Matthias Ruehl"
        + "\rt||Alan Whitby"
        + "\rt|ModelMaker Tools|Wouter Claes"
        + "\rt|glyFX|Rob Ashdown"
        + "\rt|XenoCode|Hiro Sakamoto"
        + "\rt|Developer Express|Dennis 'DJ' Fairley"
        + "\rt||Eric Lowell"
        + "\rt|D-Pack|Oleg Vasnetsov"
        + "\rp|"
        + "\rs|"
        + "\rp|"
        + "\rh|Products Used"
        + "\rt|Development Tools|Visual Studio .NET 2003"
        + "\rt||Visual Studio 2005"
        + "\rt||Bernd Kessel's Reflector"
        + "\rt||Team Coherence"
        + "\rt||Mantis"
        + "\rt||VMware"
        + "\rt|Documentation|doc-o-matic 5.0"
        + "\rt||Microsoft Office Word '12'"
        + "\rt|Deployment|Final Builder 4.0"
        + "\rt||Wise Installation System"
        + "\rt||XenoCode 2005"
        + "\rp|"
        + "\ri|BranoMex.Prirara.VisualStudio.Helpers.poweredbyPrirara.png"
        + "";
      Controls.Add (creditsView);
		  creditsView.StartScrolling();
	  }
	  #endregion
  }
	#endregion
}
