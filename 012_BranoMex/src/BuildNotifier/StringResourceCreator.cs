// Written here from its caller, DocumentHolder.Resolve (BufferUtil.ResolveString's "move the string
// literal to the resources"): finds the project's string resource holding a literal's text, or asks
// for a name and adds one. The project's resources are Properties\Resources.resx under the
// project's folder, read through Properties.Resources.<name>; a new name starts from
// SettingsStore.StringResourceNameMask ("str{0}") over the text, each other character an '_'.
namespace BuildNotifier {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Resources;
	using System.Text;
	using System.Windows.Forms;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;

	public class StringResourceCreator : Form {
		/// <summary>The expression that reads the resource; null until one is found or added.</summary>
		public string stringResource;

		private readonly string resourceFile;
		private readonly string text;
		private readonly TextBox nameBox = new TextBox();

		public StringResourceCreator( IVsHierarchy hierarchy, string fileName, string text ) {
			this.text = text;
			resourceFile = Path.Combine( GetProjectFolder( hierarchy, fileName ), Path.Combine( "Properties", "Resources.resx" ) );
			foreach( KeyValuePair<string, object> entry in ReadEntries() ) {
				if( ValueOf( (ResXDataNode)entry.Value ) == text ) {
					stringResource = "Properties.Resources." + entry.Key;
					break;
				}
			}

			Text = "New string resource";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ClientSize = new System.Drawing.Size( 360, 90 );
			Label label = new Label { Text = "Resource name:", Left = 10, Top = 12, AutoSize = true };
			nameBox.SetBounds( 110, 10, 240, 20 );
			nameBox.Text = String.Format( SettingsStore.StringResourceNameMask, MakeName( text ) );
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 190, Top = 55 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 275, Top = 55 };
			ok.Click += OnOkClick;
			Controls.AddRange( new Control[] { label, nameBox, ok, cancel } );
			AcceptButton = ok;
			CancelButton = cancel;
		}

		private static string GetProjectFolder( IVsHierarchy hierarchy, string fileName ) {
			object folder = null;
			if( hierarchy != null )
				hierarchy.GetProperty( (uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ProjectDir, out folder );
			return folder as string ?? Path.GetDirectoryName( fileName );
		}

		private static string MakeName( string text ) {
			StringBuilder name = new StringBuilder();
			foreach( char c in text.Trim() )
				name.Append( Char.IsLetterOrDigit( c ) ? c : '_' );
			return name.ToString();
		}

		private List<KeyValuePair<string, object>> ReadEntries() {
			List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();
			if( File.Exists( resourceFile ) ) {
				using( ResXResourceReader reader = new ResXResourceReader( resourceFile ) ) {
					// Kept as data nodes, so file references and comments are written back as they were.
					reader.UseResXDataNodes = true;
					foreach( DictionaryEntry entry in reader )
						entries.Add( new KeyValuePair<string, object>( (string)entry.Key, entry.Value ) );
				}
			}
			return entries;
		}

		private static string ValueOf( ResXDataNode node ) {
			try {
				return node.GetValue( (System.ComponentModel.Design.ITypeResolutionService)null ) as string;
			} catch( Exception ) {
				return null;
			}
		}

		/// <summary>Writes the resources back with the new name; a name already taken keeps the dialog open.</summary>
		private void OnOkClick( object sender, EventArgs e ) {
			string name = nameBox.Text.Trim();
			List<KeyValuePair<string, object>> entries = ReadEntries();
			if( name.Length == 0 || entries.Exists( entry => entry.Key == name ) ) {
				MessageBox.Show( this, "The resource name '" + name + "' is empty or already used." );
				DialogResult = DialogResult.None;
				return;
			}
			Directory.CreateDirectory( Path.GetDirectoryName( resourceFile ) );
			using( ResXResourceWriter writer = new ResXResourceWriter( resourceFile ) ) {
				foreach( KeyValuePair<string, object> entry in entries )
					writer.AddResource( (ResXDataNode)entry.Value );
				writer.AddResource( name, text );
			}
			stringResource = "Properties.Resources." + name;
		}
	}
}
