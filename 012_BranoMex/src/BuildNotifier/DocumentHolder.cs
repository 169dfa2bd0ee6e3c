/*
 * Wraps one Visual Studio text buffer so the extension can read, replace and pad its text, group
 * edits into undoable compound actions, and jump from a type or member reference to its source.
 * The buffer is reached either directly from an open `IVsTextLines` or through an invisible editor
 * registered for a file name; the `TextLines` property hides which one is used. `FileName` and
 * `Hierarchy` are filled lazily from the buffer and the running document table. Each constructor
 * then picks the item settings for the file. `Attach` first raises the shared static
 * `ActionRequested` event and, when no handler claims it, searches the owning project's references
 * for one to navigate into.
 */
namespace BuildNotifier {
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.Collections.Generic;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.TextManager.Interop;
	using Microsoft.VisualStudio.Shell.Interop;
	using System.Windows.Forms;
	using VSLangProj;

	using BranoMex.Prirara.VisualStudio;
	using BranoMex.Prirara.VisualStudio.Utilities;
    using BranoMex.Prirara.VisualStudio.Language;

	#region DocumentHolder Class

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto )]
	public partial class DocumentHolder : IDesignModel, IVsDocumentLockHolder, IVsRunningDocTableEvents { 
		/// <summary>
		/// Null when the buffer came from an open `IVsTextLines`; in that case `FileName` derives
		/// it from the buffer on first use.
		/// </summary>
		private string filename = null;
		private IVsInvisibleEditor vsInvisibleEditor = null;
		private IVsTextLines vsTextLines = null;
		private IVsHierarchy hierarchy = null;

		#region Event -- ActionRequested

		/// <summary>
		/// Static backing delegate, so every handler hears requests from all `DocumentHolder`
		/// instances.
		/// </summary>
		private static StatusCallback EVENT_CODEWINDOW_CREATE = null;
		public static event StatusCallback ActionRequested {
			add {
				EVENT_CODEWINDOW_CREATE = (StatusCallback)System.Delegate.Combine(EVENT_CODEWINDOW_CREATE, value);
			}
			remove {
				EVENT_CODEWINDOW_CREATE = (StatusCallback)System.Delegate.Remove(EVENT_CODEWINDOW_CREATE, value);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// `vsTextLines` must be set before `determineParseState`, which reaches `FileName` and
		/// `Hierarchy`, and both of those read the buffer or its file name.
		/// </summary>
		public DocumentHolder( IVsTextLines textLines) {

			this.vsTextLines = textLines;

			this.determineParseState();
		}

		public DocumentHolder( string canonicalName, IVsHierarchy hier ) {
		
			this.filename = canonicalName;
			this.hierarchy = hier;

			// Registering an invisible editor with caching enabled gives this holder a buffer for
			// a file with no open window; `TextLines` later pulls it from `vsInvisibleEditor`.
			IVsInvisibleEditorManager invisEditorMgr =
                Package.GetGlobalService( typeof( SVsInvisibleEditorManager ) ) as IVsInvisibleEditorManager;

			uint flag = (uint) _EDITORREGFLAGS.RIEF_ENABLECACHING;
			invisEditorMgr.RegisterInvisibleEditor( canonicalName, hier as IVsProject, flag, null, out this.vsInvisibleEditor );

			this.determineParseState();
		}

		#endregion

		#region private void determineParseState() {

		/// <summary>
		/// Looks up settings for this file. If the owning project is known, it tries that project's
		/// items, then the default settings, and creates a default item if neither has one. If the
		/// project is unknown, the first project in `AllProjects` that lists the file wins and the
		/// method returns early.
		/// </summary>
		private void determineParseState() {
			ProjectInfo projectInfo = null;
			string canonicalName = null;
			if( this.Hierarchy != null )
				this.Hierarchy.GetCanonicalName( VSConstants.VSITEMID_ROOT, out canonicalName );

			// Project keys are matched in lower case; if the owning project does not list this
			// file, the default settings are used.
			if( canonicalName != null && ProjectInfo.AllProjects.TryGetValue( canonicalName.ToLower(), out projectInfo ) ) {
				if( !projectInfo.Project.Items.TryGetValue( this.FileName, out this.projectDocuments )
					&& !SettingsHolder.Default.Items.TryGetValue( this.FileName, out this.projectDocuments ) )
					this.projectDocuments = SettingsHolder.Default.CreateItem( this.FileName, true );
			} else {
				foreach( ProjectInfo info in ProjectInfo.AllProjects.Values ) {
					if( info.Project.Items.TryGetValue( this.FileName, out this.projectDocuments ) )
						return;
				}
				if( !SettingsHolder.Default.Items.TryGetValue( this.FileName, out this.projectDocuments ) )
					this.projectDocuments = SettingsHolder.Default.CreateItem( this.FileName, true );
			}
		}
		#endregion

		#region private EnvDTE.EditPoint createEditPoint( TextPosition position ) {

		/// <summary>
		/// Throws on a failing HRESULT; returns null if the returned object is not an
		/// `EnvDTE.EditPoint`.
		/// </summary>
		private EnvDTE.EditPoint createEditPoint( TextPosition position ) {
			object editPoint;
			ErrorHandler.ThrowOnFailure( this.TextLines.CreateEditPoint( position.line, position.lnCharIndex, out editPoint ) );
			return editPoint as EnvDTE.EditPoint;
		}
		#endregion
	
		#region Static Methods -- "Factory""

		#region public static DocumentHolder Open( string canonicalFilename ) {

		/// <summary>
		/// Returns null when no running text lines are found for the name, so callers must check
		/// before use.
		/// </summary>
		public static DocumentHolder Open( string canonicalFilename ) {

			DocumentHolder textBuffer = null;
			IVsTextLines textLines = GetRunningTextLines( canonicalFilename );
			if( textLines != null )
				textBuffer = new DocumentHolder( textLines );
			return textBuffer;
		}
		#endregion

		#region public void OnCursorMoved( int oldTextSpan, int newTextSpan ) {

		public void OnCursorMoved( int oldTextSpan, int newTextSpan ) {
		}
		#endregion

		#endregion		

		#region IVsDocumentLockHolder Members
		/// <summary>
		/// These interface members do no work and just return S_OK.
		/// </summary>
		public int ShowDocumentHolder() {
			return VSConstants.S_OK;
		}
		#endregion
		#region IVsRunningDocTableEvents Members

		#region public int CloseDocumentHolder( uint cookie ) {

		public int CloseDocumentHolder( uint cookie ) {
			return VSConstants.S_OK;
		}
		#endregion		
		#region public int OnBeforeLastDocumentUnlock( uint docCookie, uint f, uint fd, uint fds ) {

		public int OnBeforeLastDocumentUnlock( uint docCookie, uint f, uint fd, uint fds ) {
			return VSConstants.S_OK;
		}
		#endregion
		#region public int OnBeforeDocumentWindowShow( uint cookie, int show, IVsWindowFrame windowFrame ) { 

		public int OnBeforeDocumentWindowShow( uint cookie, int show, IVsWindowFrame windowFrame ) { 
			return VSConstants.S_OK;
		}
		#endregion
		#region public int OnAfterSave( uint cookie ) 

		public int OnAfterSave( uint cookie ) 
		{
			return VSConstants.S_OK;
		}
		#endregion
		#region public int OnAfterFirstDocumentLock( uint cookie, uint fd, uint fds, uint fdsd  ) {

		public int OnAfterFirstDocumentLock( uint cookie, uint fd, uint fds, uint fdsd  ) {
			return VSConstants.S_OK;
		}
		#endregion
		#region public int OnAfterDocumentWindowHide( uint cookie, IVsWindowFrame windowFrame ) {

		public int OnAfterDocumentWindowHide( uint cookie, IVsWindowFrame windowFrame ) {
			return VSConstants.S_OK;
		}
		#endregion
		#region public int OnAfterAttributeChange( uint cookie, uint attrib ) {

		public int OnAfterAttributeChange( uint cookie, uint attrib ) {
			return VSConstants.S_OK;
		}
		#endregion
		#endregion

		#region Methods 

		#region Getting lengths of lines
		#region int GetIndex( int lineNumber )

		/// <summary>
		/// Returns the character length of line 'lineNumber'.
		/// </summary>
		public int GetIndex( int lineNumber ) {
			// The HRESULT is ignored, so on failure the returned length is whatever the call left
			// in `lineLength`.
			int lineLength;
			this.TextLines.GetLengthOfLine( lineNumber, out lineLength );
			return lineLength;
		}
		#endregion
		#endregion

		#region Reading


		#region public string GetName() {

		public string GetName() {
			string text;
			int maxLine = lineCount;
			int lineLength = GetIndex( maxLine - 1 );
			this.TextLines.GetLineText( /* start */ 0, 0, /* end */ maxLine-1, lineLength, out text );
			return text;
		}
		#endregion
		#region public string GetNameAt( int lineNumber ) {

		/// <summary>
		/// A null result is turned into an empty string so callers never see null.
		/// </summary>
		public string GetNameAt( int lineNumber ) {
			string text;		
			this.TextLines.GetLineText( lineNumber, 0, lineNumber, this.GetIndex( lineNumber ), out text );
			if( text == null )
				text = "";
			return text;
		}
		#endregion
		#region public string GetNameOf( TextRange textRange ) {

		public string GetNameOf( TextRange textRange ) {
			string text;		
			// The carriage-return pair is used as the start and the line-feed pair as the end of
			// the read.
			this.TextLines.GetLineText( textRange.carriageReturnLine, textRange.carriageReturnIndex, textRange.lineFeedLine, textRange.lineFeedIndex, out text );
			if( text == null )
				text = "";
			return text;
		}
		#endregion
		#endregion

		#region Compound actions

		/// <summary>
		/// Opens a compound action on the buffer, so edits made until `Save` or `Validate` form one
		/// undo unit.
		/// </summary>
		public void Load() {
			((IVsCompoundAction)this.TextLines).OpenCompoundAction( "" );
		}

		/// <summary>
		/// Commits the open compound action as one undo step.
		/// </summary>
		public void Save() {
			((IVsCompoundAction)this.TextLines).CloseCompoundAction();
		}

		/// <summary>
		/// Abandons the open compound action.
		/// </summary>
		public void Validate() {
			((IVsCompoundAction)this.TextLines).AbortCompoundAction();
		}
		#endregion

		#region Output

		/// <summary>
		/// Sends the text to the output window and leaves the buffer untouched.
		/// </summary>
		public void Rename( string text ) {
			ShellServices.WriteOutput( text );
		}
		#endregion

		#region Navigation

		#region public void Attach( object element ) {

		/// <summary>
		/// The element may be a `TypeReference`, a `ComWrapper` whose wrapped object is cast to
		/// `TypeReference` (this throws if it is another type), or a `MemberReference`, which
		/// supplies its declaring type and member name. Without an assembly name nothing happens.
		/// </summary>
		public void Attach( object element ) {
			string symbol = "";
			string memberName = "";
			string typeName = null;
			string assemblyName = null;

			TypeReference typeReference = element as TypeReference;
			if( typeReference == null ) {
				ComWrapper wrapper = element as ComWrapper;
				if( wrapper != null )
					typeReference = (TypeReference)wrapper.Wrapped;
				else {
					MemberReference member = element as MemberReference;
					if( member != null ) {
						typeReference = member.DeclaringType as TypeReference;
						memberName = member.Name;
					}
				}
			}

			if( typeReference != null ) {
				assemblyName = typeReference.AssemblyName;
				typeName = ((TypeElement)typeReference).FullName;
			}

			if( assemblyName != null ) {
				// `symbol` is still empty here, so handlers get the assembly, type and member
				// only; setting `Handled` skips the reference search below.
				if( EVENT_CODEWINDOW_CREATE != null ) {
					DocumentActionEventArgs args = new DocumentActionEventArgs( assemblyName, typeName, memberName, symbol );
					EVENT_CODEWINDOW_CREATE( args );
					if( args.Handled )
						return;
				}

				object extObject;
				this.Hierarchy.GetProperty( VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject );
				EnvDTE.Project project = extObject as EnvDTE.Project;
				if( project != null ) {
					VSProject vsProject = project.Object as VSProject;
					if( vsProject != null ) {
						References references = vsProject.References;
						if( references != null ) {
							foreach( Reference reference in references ) {
								// Matching is by file name without extension and ignores case;
								// e.g. a reference to "Foo.Bar.dll" matches assembly name
								// "foo.bar".
								string referenceName = System.IO.Path.GetFileNameWithoutExtension( reference.Path );
								if( String.Compare( referenceName, assemblyName, true ) == 0 ) {
									EnvDTE.Project sourceProject = reference.SourceProject;
									// Only references whose source project is an Prirara project
									// can be navigated into; others are skipped.
									if( sourceProject is IPriraraAutomationProject ) {
										ElementKey key = element as ElementKey;
										// A symbol name is only resolved for `ElementKey` elements
										// when settings were found; otherwise navigation gets an
										// empty symbol.
										if( key != null && this.projectDocuments != null )
											symbol = this.projectDocuments.Resolver.GetSymbolName( key );
										IProjectInfo projectInfo = ((IPriraraAutomationProject)sourceProject).GetProjectInfo();
										((ProjectInfo)projectInfo).NavigateToSymbol( typeName, memberName, symbol );
										return;
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#endregion

		#region Writing
		#region private object getTextBuffer() { return this.TextLines; }

		private object getTextBuffer() { return this.TextLines; }
		#endregion
		#region private void trace( string title, TextRange range ) {

		/// <summary>
		/// Calls are compiled only when the DebugUpdater symbol is defined.
		/// </summary>
		[Conditional("DebugUpdater")]
		private void trace( string title, TextRange range ) {
		}
		#endregion

		#endregion

		#region Adjusting TextRanges
		#region void adjustTextPoint( ref TextRange ) {

		/// <summary>
		/// Clamps both character indexes to their lines' lengths; e.g. index 15 on a 10-character
		/// line becomes 10. This keeps edit points inside the line.
		/// </summary>
		void adjustTextPoint( ref TextRange point ) {
			int lineNumber = point.carriageReturnLine;
			int lineLength = this.GetIndex( lineNumber );
			if( lineLength < point.carriageReturnIndex )
				point.carriageReturnIndex = lineLength;
			this.TextLines.GetLengthOfLine( point.lineFeedLine, out lineLength );
			if( lineLength < point.lineFeedIndex )
				point.lineFeedIndex = lineLength;
		}
		#endregion
		#endregion

		#region Perform a FIND

		#region TextRange findText( string pattern ) {

		/// <summary>
		/// Builds a range over the whole buffer, from (0,0) to the position `GetLastLineIndex`
		/// reports.
		/// </summary>
		public TextRange findText( string pattern ) {

		    int lastLine, endIndex;
		    ErrorHandler.ThrowOnFailure(this.TextLines.GetLastLineIndex(out lastLine, out endIndex));

		        TextRange textRange = new TextRange(0, 0, lastLine, endIndex );
		    return this.findText( pattern, textRange );
		}
		#endregion
		#region TextRange findText( string pattern, TextPosition point ) {

		/// <summary>
		/// An empty range at `point` makes the call below insert `pattern` there.
		/// </summary>
		public TextRange findText( string pattern, TextPosition point ) {
			TextRange result = this.findText( pattern, new TextRange( point, point ) );
			return result;
		}
		#endregion
		#region public TextRange findText( string pattern, TextRange range ) {

		/// <summary>
		/// Replaces the clamped range with `pattern` using replace flags 0. It returns the clamped
		/// range as passed in, not one adjusted for the new text length.
		/// </summary>
		public TextRange findText( string pattern, TextRange range ) {

            IntPtr pObject = Marshal.StringToCoTaskMemAuto( pattern );
            this.adjustTextPoint( ref range );
			try {
				try {
					EnvDTE.EditPoint startPoint = this.createEditPoint( range.startPoint );
					EnvDTE.EditPoint endPoint = this.createEditPoint( range.endPoint );
					startPoint.ReplaceText( endPoint, pattern, 0 );
				} catch( Exception ) {
					throw;
				}
				return range;
			} finally {
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem( pObject );
			}
		}
		#endregion

		#endregion

		#region Perform a REPLACE

		#region public void Add( TextRange textRange ) {

		/// <summary>
		/// Replacing with an empty string deletes the text in the range.
		/// </summary>
		public void Add( TextRange textRange ) {
			this.findText( "", textRange );
		}
		#endregion
		#region void PadToColumn( TextPosition textPoint, int column ) {

		public void PadToColumn( TextPosition textPoint, int column ) {
			object editPointObject;
			this.TextLines.CreateEditPoint( textPoint.line, textPoint.lnCharIndex, out editPointObject );
			EnvDTE.EditPoint editPoint = (EnvDTE.EditPoint)editPointObject;
			// `column` is treated as zero-based and shifted by one for the edit point's one-based
			// columns.
			editPoint.PadToColumn( column+1 );			
		}
		#endregion
		#endregion

		#region String Resources

        #region public String Resolve( String constantName ) {
    
        /// <summary>
        /// Uses the resource that `StringResourceCreator` finds. When none is found, it asks
        /// through a dialog, and only an OK result rereads the value. Otherwise the empty or null
        /// value is returned.
        /// </summary>
        public String Resolve( String constantName ) {
			StringResourceCreator stringResourceCreator = new StringResourceCreator( this.Hierarchy, this.FileName, constantName );
			String symbol = stringResourceCreator.stringResource;
			if( String.IsNullOrEmpty( symbol ) ) { 
				if( stringResourceCreator.ShowDialog() == DialogResult.OK ) {
					symbol = stringResourceCreator.stringResource;
				}
			}
			return symbol;
		}
		#endregion
		#endregion
		#endregion

		#region Properties
		#region public IVsTextLines TextLines {

		/// <summary>
		/// Not cached: when there is no direct buffer, each access asks the invisible editor again,
		/// and it returns null if neither source exists.
		/// </summary>
		public IVsTextLines TextLines {
			get {
				if( this.vsTextLines != null )
					return this.vsTextLines;

				IVsTextLines textLines = null;
				if( this.vsInvisibleEditor != null ) {
					IntPtr docData = IntPtr.Zero;
					try {
						Guid textLinesGuid = typeof( IVsTextLines ).GUID;
						// `GetMarshalObjectForIUnknown` gives a wrapper holding its own reference,
						// so the raw pointer from `GetDocData` is released in `finally`.
						this.vsInvisibleEditor.GetDocData( 1, ref textLinesGuid, out docData );
						if( docData != IntPtr.Zero )
							textLines = (IVsTextLines)Marshal.GetObjectForIUnknown( docData );
					} finally {
						if( docData != IntPtr.Zero )
							Marshal.Release( docData );
					}
				}
				return textLines;
			}
		}
		#endregion
		#region public IVsHierarchy Hierarchy {

		public IVsHierarchy Hierarchy {
			get { 
				if( this.hierarchy == null ) {
					// Fills `hierarchy` from the running document table, using the file name, when
					// no hierarchy was supplied. The returned doc-data pointer is released at once
					// because only the hierarchy is kept.
					IVsRunningDocumentTable runningDocTable = 
                        Package.GetGlobalService( typeof( SVsRunningDocumentTable ) ) as IVsRunningDocumentTable;
					uint dwReadLocksOut;
				    IntPtr zero = System.IntPtr.Zero;
					uint dwReadLocksAndCookie;
					int hr = runningDocTable.FindAndLockDocument( 0 , this.FileName, out this.hierarchy, out dwReadLocksOut, out zero, out dwReadLocksAndCookie );
					if( zero != IntPtr.Zero )
						Marshal.Release( zero );
                }
				return this.hierarchy;
			}
		}
		#endregion

		#region public object Buffer {

		public object Buffer {
			get {
				return this.getTextBuffer();
			}
		}
		#endregion
		#region public int lineCount {
	
		public int lineCount {
			get {
				int lineCount;
				// Throws on a failing HRESULT instead of returning a bad count.
				ErrorHandler.ThrowOnFailure(
				this.TextLines.GetLineCount( out lineCount ) );
				return lineCount;
			}
		}
		#endregion
		#region public string FileName {

		public string FileName {
			get {
				// Cached after the first lookup, and derived from the buffer.
				if (this.filename == null )
					this.filename = FileUtils.FileNameOf( this.TextLines );
				return this.filename;
			}
		}
		#endregion
		#region public ItemKind ProjectDocuments {

		public ItemKind ProjectDocuments {
			get { 
				return this.projectDocuments;		
			}
		}
		#endregion

		#region public bool IsInCodeWindow {

		public bool IsInCodeWindow {
			get { 
				// True only while the file name is in `CodeWindowManager.OpenFiles`.
				return CodeWindowManager.OpenFiles.Contains( this.FileName );
			}
		}
		#endregion
		#endregion
	}

	#endregion
}
