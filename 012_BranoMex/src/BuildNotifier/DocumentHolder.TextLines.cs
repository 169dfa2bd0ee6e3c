namespace BuildNotifier {
	using System;
	using System.Runtime.InteropServices;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.TextManager.Interop;
	using Microsoft.VisualStudio.Shell.Interop;

	using BranoMex.Prirara.VisualStudio.Utilities;

	// DocumentHolder's static buffer lookups and span conversions (moved here from DocumentHolder.cs
	// unchanged): the task list, the language service and the code model call only these.
	public partial class DocumentHolder {
		#region public static TextSpan ToTextSpan( TextRange textRange ) {

		/// <summary>
		/// Start maps to the carriage-return fields and end to the line-feed fields; FromTextSpan
		/// is the exact inverse.
		/// </summary>
		public static TextSpan ToTextSpan( TextRange textRange ) {
			TextSpan textSpan;
			textSpan.iStartLine = textRange.carriageReturnLine;
			textSpan.iStartIndex = textRange.carriageReturnIndex;
			textSpan.iEndLine = textRange.lineFeedLine;
			textSpan.iEndIndex = textRange.lineFeedIndex;
			return textSpan;
		}
		#endregion

		#region public static TextRange FromTextSpan( TextSpan textSpan ) {

		public static TextRange FromTextSpan( TextSpan textSpan ) {
			TextRange priraraTextRange = new TextRange();
			priraraTextRange.carriageReturnLine = textSpan.iStartLine;
			priraraTextRange.carriageReturnIndex = textSpan.iStartIndex;
			priraraTextRange.lineFeedLine = textSpan.iEndLine;
			priraraTextRange.lineFeedIndex = textSpan.iEndIndex;
			return priraraTextRange;
		}
		#endregion

		#region public static IVsTextLines GetRunningTextLines( string canonicalFilename, _VSRDTFLAGS flags, out uint docCookie ) {

		public static IVsTextLines GetRunningTextLines( string canonicalFilename ) {
			uint cookie;
			return GetRunningTextLines( canonicalFilename, _VSRDTFLAGS.RDT_NoLock, out cookie );
		}
        /// <summary>
        /// The doc data pointer from the table carries a reference, which the finally block
        /// releases on every path, including the early returns.
        /// </summary>
        public static IVsTextLines GetRunningTextLines( string canonicalFilename, _VSRDTFLAGS flags, out uint docCookie )
        {
            IVsRunningDocumentTable rdt =
                Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;

            uint flag;
            IntPtr docData = IntPtr.Zero;
            docCookie = 0;

            try
            {
                IVsHierarchy hier;
                // Throws if the lookup fails; a file that is not open may still succeed with a
                // zero doc data pointer, giving null.
                int hr = rdt.FindAndLockDocument((uint)flags, canonicalFilename, out hier, out flag, out docData, out docCookie);
                ErrorHandler.ThrowOnFailure(hr);

                if (docData != IntPtr.Zero)
                {
                    object docDataObject = Marshal.GetObjectForIUnknown(docData);
                    if (docDataObject is IVsTextLines)
                        return docDataObject as IVsTextLines;

                    // Failed trying asking for IVsTextLines using QI
                    Microsoft.VisualStudio.Shell.Design.Serialization.DocData docNativeData = new Microsoft.VisualStudio.Shell.Design.Serialization.DocData(docDataObject);
                    // Covers doc data that does not expose IVsTextLines itself but owns a text
                    // buffer.
                    if (docNativeData.Buffer is IVsTextLines)
                        return docNativeData.Buffer as IVsTextLines;
                    
                }
                return null;
            }
            finally
            {
                if (docData != IntPtr.Zero)
                    Marshal.Release(docData);
            }
        }
#endregion

        #region public static IVsTextLines GetTextLinesHack( string canonicalFilename )

        /// <summary>
        /// Tries an open document first; only when none exists does it create designer doc data for
        /// the file on disk.
        /// </summary>
        public static IVsTextLines GetTextLinesHack(string canonicalFilename)
        {
            IVsTextLines textLines;
            uint docCookie;
            textLines = GetRunningTextLines(canonicalFilename, _VSRDTFLAGS.RDT_NoLock, out docCookie);
            if (textLines != null)
                return textLines;

            IVsPersistDocData docData = FileUtils.CreateDesignerDocData(canonicalFilename);

            IVsTextLines textLines2;
            // Doc data that provides a buffer is asked for it; otherwise the doc data itself must
            // be the text lines.
            IVsTextBufferProvider bufferProvider = docData as IVsTextBufferProvider;
            if (bufferProvider != null)
                bufferProvider.GetTextBuffer(out textLines2);
            else
            {
                textLines2 = (IVsTextLines)docData;
                if (textLines2 == null)
                    throw new System.Exception("Unable to resolve docdata");
            }
            return textLines2;
        }
		#endregion
	}
}
