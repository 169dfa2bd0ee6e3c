/*
 * Holds the data passed to `DocumentHolder.ActionRequested` handlers: four strings and a `Handled`
 * flag that a handler sets to stop the default navigation.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CodeModel = BranoMex.Prirara.CodeModel;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;
using Microsoft.VisualStudio.OLE.Interop;

using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.VisualStudio;
using BranoMex.Prirara.VisualStudio.Utilities;

    #region DocumentActionEventArgs
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto )]
	public class DocumentActionEventArgs : EventArgs { 
		private string documentName;
		private bool handled;
		private string itemName;
		private string projectName;
		private string propertyName;

		#region Constructor

		/// <summary>
		/// The parameter order differs from the property order. `DocumentHolder.Attach` passes
		/// (assembly, type, member, symbol), so `DocumentName` receives the assembly name,
		/// `PropertyName` the type name, `ItemName` the member name and `ProjectName` the symbol.
		/// </summary>
		public DocumentActionEventArgs(string documentName, string propertyName, string itemName, string projectName) {
				this.documentName = documentName;
				this.propertyName = propertyName;
				this.itemName = itemName;
				this.projectName = projectName;
				handled = false;
			}
		#endregion

		#region Properties
			#region public string DocumentName {

			public string DocumentName {
				get {
					return this.documentName;
				}
				set {
					this.documentName = value;
				}
			}
			#endregion
			#region public bool Handled 

			/// <summary>
			/// Starts false. When a handler sets it true, `Attach` returns without searching
			/// project references.
			/// </summary>
			public bool Handled {
				get {
					return this.handled;
				}
				set {
					this.handled = value;
				}
			}
			#endregion
			#region public string ItemName {

			public string ItemName {
				get {
					return this.itemName ;
				}
				set {
					this.itemName = value;
				}
			}
			#endregion
			#region public string ProjectName {

			public string ProjectName {
				get {
					return this.projectName ;
				}
				set {
					this.projectName = value;
				}
			}
			#endregion
			#region public string PropertyName {

			public string PropertyName {
				get {
					return this.propertyName;
				}
				set {
					this.propertyName = value;
				}
			}
		#endregion
		#endregion
	}
	#endregion
