/*
 * Exposes one source file to Visual Studio automation as an EnvDTE FileCodeModel. It wraps the
 * file's parse item, its project item and its text buffer, and builds code elements from the
 * parsed unit on demand: a NamespaceCollection for CodeElements and an ImplementationCodeElement
 * for the implementation block. The editing members only report through NotSupportedError, and the
 * batch calls just toggle a flag. FindElement maps another file of the same project to its own
 * FileCodeModel, caching it by normalized path in the inherited mExtraCodeModels.
 */
#pragma warning disable 1591

using System;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.FileCodeModel;
using BuildNotifier;
using Metadata;
using Semantics;
using SyntaxTree;

namespace BranoMex.Prirara.VisualStudio.Language
{
    public class FileCodeModel
        : CodeModelBase, EnvDTE.FileCodeModel, EnvDTE80.FileCodeModel2, IPriraraFileCodeModel
    {
        private EnvDTE.ProjectItem mProjectItem;
        private ItemKind mFile;
        private IVsTextLines mVsTextLines;
        /// <summary>
        /// Caches the collection returned by GetCodeElements; ImplementationSection does not use
        /// it.
        /// </summary>
        private EnvDTE.CodeElements implementationSection;
        /// <summary>
        /// Set by BeginBatch and cleared by EndBatch; within this class only IsBatchOpen reads it.
        /// </summary>
        private bool batchStarted;

        public FileCodeModel(ItemKind file, EnvDTE.DTE dte, EnvDTE.ProjectItem projectItem, IVsTextLines vsTextLines)
            : base(dte)
        {
            mProjectItem = projectItem;
            mFile = file;
            mVsTextLines = vsTextLines;

            // Reads Root and discards the value, so whatever its getter does runs at construction
            // rather than on first use.
            _ = mFile.Root;
        }

        #region EnvDTE.FileCodeModel

        public EnvDTE.ProjectItem ProjectItem { get { return mProjectItem; } }

        public EnvDTE.ProjectItem Parent { get { return mProjectItem; } }

        public EnvDTE.CodeElement ImplementationSection
        {
            get { return GetImplementationSection(); }
        }

        public bool IsBatchOpen
        {
            get { return batchStarted; }
        }

        /// <summary>
        /// The collection is created on the first call, and the same instance is returned
        /// afterwards.
        /// </summary>
        protected override EnvDTE.CodeElements GetCodeElements()
        {
            if (implementationSection == null)
                implementationSection = new NamespaceCollection(this, this);

            return implementationSection;
        }

        /// <summary>
        /// Builds a new element on each call. Returns null when the file has no unit or the unit
        /// has no implementation block.
        /// </summary>
        private EnvDTE.CodeElement GetImplementationSection()
        {
            EnvDTE.CodeElement result = null;
            if ((mFile.Root.Unit != null) && (mFile.Root.Unit.ImplementationBlock != null))
                result = new ImplementationCodeElement(this, null, mFile.Root.Unit.ImplementationBlock);
            return result;
        }

        /// <summary>
        /// A node belongs to this file when it shares the file's root. A null node counts as
        /// outside whenever the file has a root.
        /// </summary>
        internal bool IsOutsideFile(SyntaxNode node)
        {
            if (node == null)
                return mFile.Root != null;
            return node.Root != mFile.Root;
        }

        /// <summary>
        /// Each Add method of this region, like CodeElementFromPoint, Remove, ElementFromID and
        /// Synchronize, only calls NotSupportedError; if that call returns, the caller gets null.
        /// </summary>
        public EnvDTE.CodeAttribute AddAttribute(string name, string value, object Position)
        {
            NotSupportedError("FileCodeModel2005.AddAttribute");

            EnvDTE.CodeAttribute result = default(EnvDTE.CodeAttribute);
            return result;
        }

        public EnvDTE.CodeClass AddClass(string name, object Position, object Bases, object Implements, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddClass");

            EnvDTE.CodeClass result = default(EnvDTE.CodeClass);
            return result;
        }

        public EnvDTE.CodeDelegate AddDelegate(string name, object Type, object Position, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddDelegate");

            EnvDTE.CodeDelegate result = default(EnvDTE.CodeDelegate);
            return result;
        }

        public EnvDTE.CodeEnum AddEnum(string name, object Position, object Bases, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddEnum");

            EnvDTE.CodeEnum result = default(EnvDTE.CodeEnum);
            return result;
        }

        public EnvDTE.CodeFunction AddFunction(string name, EnvDTE.vsCMFunction Kind, object Type, object Position, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddFunction");

            EnvDTE.CodeFunction result = default(EnvDTE.CodeFunction);
            return result;
        }

        public EnvDTE.CodeInterface AddInterface(string name, object Position, object Bases, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddInterface");

            EnvDTE.CodeInterface result = default(EnvDTE.CodeInterface);
            return result;
        }

        public EnvDTE.CodeNamespace AddNamespace(string name, object Position)
        {
            NotSupportedError("FileCodeModel2005.AddNamespace");

            EnvDTE.CodeNamespace result = default(EnvDTE.CodeNamespace);
            return result;
        }

        public EnvDTE.CodeStruct AddStruct(string name, object Position, object Bases, object Implements, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddStruct");

            EnvDTE.CodeStruct result = default(EnvDTE.CodeStruct);
            return result;
        }

        public EnvDTE.CodeVariable AddVariable(string name, object Type, object Position, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("FileCodeModel2005.AddVariable");

            EnvDTE.CodeVariable result = default(EnvDTE.CodeVariable);
            return result;
        }

        public EnvDTE.CodeElement CodeElementFromPoint(EnvDTE.TextPoint Point, EnvDTE.vsCMElement Scope)
        {
            NotSupportedError("FileCodeModel2005.CodeElementFromPoint");

            EnvDTE.CodeElement result = default(EnvDTE.CodeElement);
            return result;
        }

        public void Remove(object Element)
        {
            NotSupportedError("FileCodeModel2005.Remove");
        }

        #endregion

        #region EnvDTE80.FileCodeModel2

        public EnvDTE80.CodeImport AddImport(string name, object position, string alias)
        {
            EnvDTE80.CodeImport result = default(EnvDTE80.CodeImport);
            return result;
        }

        /// <summary>
        /// Calls are not counted, so two BeginBatch calls are closed by a single EndBatch.
        /// </summary>
        public void BeginBatch()
        {
            batchStarted = true;
        }

        public void EndBatch()
        {
            batchStarted = false;
        }

        public EnvDTE.CodeElement ElementFromID(string ID)
        {
            NotSupportedError("FileCodeModel2005.ElementFromID");

            EnvDTE.CodeElement result = default(EnvDTE.CodeElement);
            return result;
        }

        public EnvDTE80.vsCMParseStatus ParseStatus 
        { 
            get { 
                return (EnvDTE80.vsCMParseStatus)2; 
            } 
        }

        public void Synchronize()
        {
            NotSupportedError("FileCodeModel2005.Synchronize");
        }

        #endregion

        #region IPriraraFileCodeModel         
        internal IVsTextLines TextLines
        {
            get { return this.mVsTextLines; }
        }

        internal ItemKind DocData
        {
            get
            {
                return mFile;
            }
        }

        /// <summary>
        /// Metadata comes from the project the file belongs to, not from the file itself.
        /// </summary>
        internal override MonoPathProvider MetadataModel
        {
            get
            {
                return this.mFile.Project;
            }
        }

        /// <summary>
        /// The file's own path returns this without touching the cache. Any other path is looked up
        /// by its normalized form. On a miss, a FileCodeModel is built from the project's file
        /// entry, the matching item of the containing project and that file's text lines, then
        /// stored, so later calls for the same file get the same instance.
        /// </summary>
        internal override FileCodeModel FindElement(string filePath)
        {
            filePath = Names.Normalize(filePath);
            if (filePath == Names.Normalize(DocData.Path))
                return this; //shortcut
            FileCodeModel result;
            if (!mExtraCodeModels.TryGetValue(filePath, out result))
            {
                EnvDTE.Project currentProject = this.mProjectItem.ContainingProject;
                EnvDTE.ProjectItem projectItem = currentProject.ProjectItems.Item(filePath);
                result = new FileCodeModel(this.DocData.Project.Files[filePath], this.DTE, projectItem, DocumentHolder.GetTextLinesHack(filePath));
                this.mExtraCodeModels[filePath] = result;
            }
            return result;
        }

        #endregion

    }
}
