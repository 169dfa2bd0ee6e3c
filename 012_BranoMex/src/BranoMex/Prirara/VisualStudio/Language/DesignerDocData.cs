/*
 * Keeps a designer's two models in step with the Visual Studio buffers of their files. Once a
 * service provider is set, it opens doc data for the main file and the child file through
 * DesignerDocDataService, keeps both in one RelatedDocDataCollection and subscribes to their
 * change events. Each change copies the whole buffer text into the matching model and marks the
 * data dirty, unless a code window has that file open. The same buffers back the updaters from
 * GetUpdater and GetDesignerUpdater, and Dispose detaches the handlers.
 */
using System;
using System.IO;

using Microsoft.VisualStudio.Shell.Design.Serialization;
using Microsoft.VisualStudio.TextManager.Interop;

using BranoMex.Prirara.VisualStudio.Utilities;
using BuildNotifier;
using DesignerCore;
using SyntaxTree;

namespace BranoMex.Prirara.VisualStudio.Language
{
    public class DesignerDocData : DesignerDocDataBase, IDisposable
    {
        /// <summary>
        /// Doc data of the child file; its buffer feeds ChildModel and the designer updater.
        /// </summary>
        private DocData dataObject;
        /// <summary>
        /// Doc data of the main file; its buffer feeds FileModel and the plain updater.
        /// </summary>
        private DocData dataObject2;
        private RelatedDocDataCollection relatedDocDataCollection;

        /// <summary>
        /// A file listed in CodeWindowManager.OpenFiles is skipped, so ChildModel is only rewritten
        /// from the buffer while no code window has that file open.
        /// </summary>
        private void OnDocumentChanged(object sender, EventArgs args)
        {
            if (!CodeWindowManager.OpenFiles.Contains(dataObject.Name))
            {
                base.ChildModel.Text = GetCodeText((IVsTextLines)dataObject.Buffer);
                DataChanged();
            }
        }

        private void OnDocument2Changed(object sender, EventArgs args)
        {
            if (!CodeWindowManager.OpenFiles.Contains(dataObject2.Name))
            {
                base.FileModel.Text = GetCodeText((IVsTextLines)dataObject2.Buffer);
                DataChanged();
            }
        }

        private void DataChanged()
        {
            base.DataIsDirty = true;
        }

        private string GetCodeText(IVsTextLines buffer)
        {
            object editPointobj;
            buffer.CreateEditPoint(0, 0, out editPointobj);
            EnvDTE.EditPoint origEditPoint = (EnvDTE.EditPoint)editPointobj;
            EnvDTE.EditPoint bufferEditPoint = origEditPoint.CreateEditPoint();
            bufferEditPoint.EndOfDocument();
            return origEditPoint.GetText(bufferEditPoint);
        }

        /// <summary>
        /// Handlers are removed before the fields are cleared. A new EventHandler for the same
        /// instance method compares equal to the one that was added, so the removal takes effect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                relatedDocDataCollection = null;
                if (dataObject2 != null)
                    dataObject2.DataChanged -= new EventHandler(OnDocument2Changed);
                if (dataObject != null)
                    dataObject.DataChanged -= new EventHandler(OnDocumentChanged);
                dataObject2 = null;
                dataObject = null;
            }
        }

        protected override CodeEditorBase GetDesignerUpdater()
        {
            if (dataObject != null)
                return new BufferUtil(new DocumentHolder((IVsTextLines)dataObject.Buffer));
            return base.GetDesignerUpdater();
        }

        protected override CodeEditorBase GetUpdater()
        {
            if (dataObject2 != null)
                return new BufferUtil(new DocumentHolder((IVsTextLines)dataObject2.Buffer));
            return base.GetUpdater();
        }

        /// <summary>
        /// Runs only when both ServiceProvider and FileDocument are set and the service is found;
        /// FileDocument and ChildDocument are both read through FileDocData casts. The main file is
        /// opened first, so the collection holds it before the child, and a handler is hooked only
        /// for doc data that was returned.
        /// </summary>
        protected override void SetServiceProvider(IServiceProvider site)
        {
            base.SetServiceProvider(site);
            if (base.ServiceProvider != null)
                if (base.FileDocument != null)
                {
                    DesignerDocDataService ddds = (DesignerDocDataService)base.ServiceProvider.GetService(typeof(DesignerDocDataService));
                    if (ddds != null)
                    {
                        relatedDocDataCollection = new RelatedDocDataCollection();
                        dataObject2 = ddds.GetFileDocData((base.FileDocument as FileDocData).FilePath, FileAccess.ReadWrite, "");
                        if (dataObject2 != null)
                        {
                            relatedDocDataCollection.Add(dataObject2);
                            dataObject2.DataChanged += new EventHandler(OnDocument2Changed);
                        }

                        dataObject = ddds.GetChildDocData((base.ChildDocument as FileDocData).FilePath, FileAccess.ReadWrite, "");
                        if (dataObject != null)
                        {
                            relatedDocDataCollection.Add(dataObject);
                            dataObject.DataChanged += new EventHandler(OnDocumentChanged);
                        }
                    }
                }
        }

        #region Constructors
        public DesignerDocData(ItemKind conceptualModelState, ItemKind childState, DocumentCommonDesigner parentBuffer, DocumentCommonDesigner childBuffer)
            : base(conceptualModelState, childState, parentBuffer, childBuffer)
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Null until SetServiceProvider has found the service, and null again after Dispose.
        /// </summary>
        public override object GetDocDataObject()
        {
            return relatedDocDataCollection;
        }
        #endregion

    }
}
