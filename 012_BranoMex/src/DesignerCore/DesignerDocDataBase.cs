// A document a designer works on (DocumentCommonDesigner: Language.FileDocData, a file of the
// designer's hierarchy that hands out the buffer editor the designer's code is written through) is
// the code model's build source, ParseTree.IBuildSource; that buffer editor (CodeEditorBase:
// Utilities.BufferUtil) is its unit builder, ParseTree.IUnitBuilder.
global using DocumentCommonDesigner = ParseTree.IBuildSource;
global using CodeEditorBase = ParseTree.IUnitBuilder;

namespace DesignerCore
{
    using System;
    using Microsoft.VisualStudio.OLE.Interop;
    using BranoMex.Prirara.VisualStudio.Language;
    using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

    /// <summary>
    /// The doc data of a designer over a form's two files (Language.DesignerDocData): the code
    /// file and its child (designer) file, each as a document and as its code model, whether the
    /// designer's data changed since it was loaded, and the service provider Visual Studio sites it
    /// with (SetSite, which SetServiceProvider receives). The updaters are the buffer editors the
    /// designer writes through: by default those of the two documents.
    /// </summary>
    public abstract class DesignerDocDataBase : IObjectWithSite, IDisposable
    {
        private readonly ItemKind fileModel;
        private readonly ItemKind childModel;
        private readonly DocumentCommonDesigner fileDocument;
        private readonly DocumentCommonDesigner childDocument;
        private object site;

        protected DesignerDocDataBase(ItemKind fileModel, ItemKind childModel, DocumentCommonDesigner fileDocument, DocumentCommonDesigner childDocument)
        {
            this.fileModel = fileModel;
            this.childModel = childModel;
            this.fileDocument = fileDocument;
            this.childDocument = childDocument;
        }

        public ItemKind FileModel
        {
            get { return fileModel; }
        }

        public ItemKind ChildModel
        {
            get { return childModel; }
        }

        public DocumentCommonDesigner FileDocument
        {
            get { return fileDocument; }
        }

        public DocumentCommonDesigner ChildDocument
        {
            get { return childDocument; }
        }

        public bool DataIsDirty { get; set; }

        public System.IServiceProvider ServiceProvider { get; private set; }

        protected virtual void SetServiceProvider(System.IServiceProvider site)
        {
            ServiceProvider = site;
        }

        protected virtual CodeEditorBase GetDesignerUpdater()
        {
            FileDocData document = childDocument as FileDocData;
            return document != null ? document.CreateBufferUtil() : null;
        }

        protected virtual CodeEditorBase GetUpdater()
        {
            FileDocData document = fileDocument as FileDocData;
            return document != null ? document.CreateBufferUtil() : null;
        }

        public abstract object GetDocDataObject();

        public void SetSite(object pUnkSite)
        {
            site = pUnkSite;
            IOleServiceProvider provider = pUnkSite as IOleServiceProvider;
            SetServiceProvider(provider != null ? new Microsoft.VisualStudio.Shell.ServiceProvider(provider) : null);
        }

        public void GetSite(ref Guid riid, out IntPtr ppvSite)
        {
            ppvSite = IntPtr.Zero;
            if (site == null)
                return;
            IntPtr unknown = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(site);
            try
            {
                System.Runtime.InteropServices.Marshal.QueryInterface(unknown, ref riid, out ppvSite);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.Release(unknown);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
