namespace BranoMex.Prirara.VisualStudio.Utilities
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.InteropServices;

	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Design.Serialization;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	using BranoMex.Prirara.VisualStudio.Language;

	// The part of FileUtils that finds a buffer's file name and loads a file's doc data (moved here
	// from FileUtils.cs unchanged): the task list's items and DocumentHolder's buffer lookups use
	// only these members.
    public partial class FileUtils
    {
		static public string FileNameOf(IVsTextLines textLines)
		{
			string filename = "";
			try
			{
				object oObject;
				Guid sourceFilename = new Guid("978A8E17-4DF8-432A-9623-D530A26452BC");
				// Tries, in turn, buffer user data, then IPersistFileFormat, then a scan of the
				// running document table for the same buffer. Any exception ends the search, and
				// whatever was found so far is returned, possibly "".
				int hr = ((IVsUserData)textLines).GetData(ref sourceFilename, out oObject);
				filename = oObject as string;

				// Try casting it to an IPersistFileFormat
				if (filename == null || filename == "") 
				{
					IPersistFileFormat persFile = (IPersistFileFormat)textLines;
					if (persFile != null)
					{
						uint iFormat = 0;
						if (ErrorHandler.Failed(persFile.GetCurFile(out filename, out iFormat)))
							filename = "";
					}
				}

                // Try a looked up fileName from a IVsRunningDocumentTable
                if (filename == null || filename == "")
                {
                    IVsRunningDocumentTable docTable = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
                    IEnumRunningDocuments en;
                    docTable.GetRunningDocumentsEnum(out en);

                    uint[] iDocs = new uint[1];
                    uint iFound = 0;
                    while (true)
                    {
                        en.Next(1, iDocs, out iFound);
                        // Stops when the enumerator returns no more documents.
                        if (iFound != 1)
                            break;
                        uint dwFlags;
                        uint dwCookie;
                        uint dwReadLocks;
                        uint dwEditLocks;
                        string s;
                        IVsHierarchy h;
                        IntPtr docDataPointer = IntPtr.Zero;
                        if ((0 == docTable.GetDocumentInfo(iDocs[0], out dwFlags, out dwReadLocks, out dwEditLocks, out s, out h, out dwCookie, out docDataPointer)) && (docDataPointer != IntPtr.Zero))
                        {
                            IVsPersistDocData d = Marshal.GetObjectForIUnknown(docDataPointer) as IVsPersistDocData;
                            if (d != null)
                            {
                                IVsTextLines lines1 = (IVsTextLines)d;
                                if (lines1 == textLines)
                                {
                                    filename = s;
                                    break;
                                }
                            }
                        }
                    }
                }
			}
			catch (Exception)
			{
			}

			return filename;
		}

        static public string FileNameOf(IVsTextView textView)
        {
            IVsTextLines textBuffer;
            textView.GetBuffer(out textBuffer);
            return FileNameOf(textBuffer);
        }

        public static IVsPersistDocData CreateDesignerDocData(string fileName)
        {
            IVsPersistDocData docData = null;
            try
            {
                ILocalRegistry localRegistry = (ILocalRegistry)Package.GetGlobalService(typeof(ILocalRegistry));
                if (localRegistry == null) throw new InvalidOperationException(MissingServiceMessage(typeof(ILocalRegistry).FullName));

                Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider;
                if (LanguageService.ShellServiceProvider != null)
                    oleServiceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)LanguageService.ShellServiceProvider.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
                else 
                    oleServiceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)Package.GetGlobalService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
                
                Debug.Assert(oleServiceProvider != null, "Expected to get a native service provider from our managed service provider");
                DesignerDocDataService designerDocDataService = (DesignerDocDataService)Package.GetGlobalService(typeof(DesignerDocDataService));
                if (designerDocDataService != null) {
                    // Prefers a designer doc data and falls back to a plain text buffer loaded
                    // from disk. Any failure returns null.
                    DocData data = designerDocDataService.GetFileDocData(fileName, FileAccess.Read, null);
                    // site the doc
                    IObjectWithSite objectWithSite = (IObjectWithSite)data.Buffer;
                    if (objectWithSite != null) 
                        objectWithSite.SetSite(oleServiceProvider);
                    if (data.Buffer is IVsPersistDocData) {
                        docData = (IVsPersistDocData)data.Buffer;
                        return docData;
                    }
                }

                // Try to just load the text buffer
                object o = GetLocalInstance(typeof(VsTextBufferClass).GUID);
                IObjectWithSite ows = (IObjectWithSite)o;
                if (ows != null && oleServiceProvider != null)
                    ows.SetSite(oleServiceProvider);

                IVsPersistDocData ipdd = (IVsPersistDocData)o;
                Debug.Assert(ipdd != null, "Doc Data does not support IVsPersistDocData so we cannot load.");
                if (ipdd != null)
                    ipdd.LoadDocData(fileName);
                docData = ipdd;
			}
			catch (Exception)
			{
			}
            return docData;
        }

        /// <summary>
        /// Create a local instance of the specified com object.
        /// (CoCreateInstance using CLSCTX_INPROC_SERVER)
        /// The instance is created within the current process even if the class
        /// factory is implemented by a local server.
        /// </summary>
        /// <param name="clsid">The classid of the object to create.</param>
        public static object GetLocalInstance(Guid clsid)
        {

            object o = null;
            try
            {
                ILocalRegistry localRegistry = (ILocalRegistry)Package.GetGlobalService(typeof(ILocalRegistry));
                Guid riid = VSConstants.IID_IUnknown;
                IntPtr ptr;
                ErrorHandler.ThrowOnFailure(localRegistry.CreateInstance(clsid, null, ref riid, (uint)CLSCTX.CLSCTX_INPROC_SERVER, out ptr));
                try
                {
                    o = Marshal.GetObjectForIUnknown(ptr);
                }
                finally
                {
                    // Releases the reference from CreateInstance; the managed wrapper holds its
                    // own reference.
                    Marshal.Release(ptr);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return o;

        }
    }
}
