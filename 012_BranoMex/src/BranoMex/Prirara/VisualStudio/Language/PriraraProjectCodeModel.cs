/*
 * Presents a whole project to Visual Studio automation as an EnvDTE CodeModel over the project's
 * metadata. CodeElements comes from a NamespaceMemberCollection built with an empty name, and type
 * lookups by full name go to the metadata. FindElement turns a file path into a FileCodeModel for
 * that project item, cached by normalized path. Editing members only report through
 * NotSupportedError, and name conversion between the language and .NET covers a single name.
 */
using System;
using BranoMex.Prirara.VisualStudio.Utilities;
using BuildNotifier;
using Metadata;
using Semantics;

#pragma warning disable 1591

namespace BranoMex.Prirara.VisualStudio.Language
{
    public class PriraraProjectCodeModel
		: CodeModelBase, EnvDTE.CodeModel, EnvDTE80.CodeModel2
	{
        /// <summary>
        /// Project metadata; MetadataModel and ProjectModelData both return it.
        /// </summary>
        private MonoPathProvider mProjectLib;
        private EnvDTE.Project mProject;

        #region Constructors
        public PriraraProjectCodeModel(MonoPathProvider projectLib, EnvDTE.DTE dte, EnvDTE.Project parentProj)
            : base(dte)
        {
            mProjectLib = projectLib;
            mProject = parentProj;
        }
        #endregion

        #region EnvDTE.CodeModel
        /// <summary>
        /// A new collection is created on every call; nothing is cached here.
        /// </summary>
        protected override EnvDTE.CodeElements GetCodeElements()
        {
            return new NamespaceMemberCollection(this, this, "", false);
        }

        /// <summary>
        /// Unlike FileCodeModel.FindElement, there is no shortcut for a current file, so every path
        /// goes through the cache. On a miss, the model is built from the project's file entry,
        /// this project's matching item and text lines from DocumentHolder.GetTextLinesFor, then
        /// stored. Later calls with the same normalized path return the same instance.
        /// </summary>
        internal override FileCodeModel FindElement(string filePath)
        { 
            filePath = Names.Normalize(filePath);
            FileCodeModel result;
            if (!mExtraCodeModels.TryGetValue(filePath, out result))
            {
                EnvDTE.ProjectItem projectItem = this.mProject.ProjectItems.Item(filePath);
                result = new FileCodeModel(this.ProjectModelData.Files[filePath], this.DTE, projectItem, DocumentHolder.GetTextLinesFor(filePath));
                this.mExtraCodeModels[filePath] = result;
            }
            return result;
        }

        /// <summary>
        /// Parent and Project both return the project passed to the constructor.
        /// </summary>
        public EnvDTE.Project Parent
        {
             get { return this.mProject; }
        }

        public EnvDTE.Project Project
        {
             get { return this.mProject; }
        }

        /// <summary>
        /// Each Add method, like CreateCodeTypeRef and Remove, only calls NotSupportedError; if
        /// that call returns, the caller gets null.
        /// </summary>
        public EnvDTE.CodeAttribute AddAttribute(string Name, object Location, string Value, object Position)
        {
            NotSupportedError("ProjectCodeModel2005.AddAttribute");

            EnvDTE.CodeAttribute result = default(EnvDTE.CodeAttribute);
            return result;
        }

        public EnvDTE.CodeClass AddClass(string name, object Location, object Position, object Bases, object ImplementedInterfaces, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("ProjectCodeModel2005.AddClass");

            EnvDTE.CodeClass result = default(EnvDTE.CodeClass);
            return result;
        }

        public EnvDTE.CodeDelegate AddDelegate(string Name, object Location, object Type, object Position, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("ProjectCodeModel2005.AddDelegate");

            EnvDTE.CodeDelegate result = default(EnvDTE.CodeDelegate);
            return result;
        }

        public EnvDTE.CodeEnum AddEnum(string Name, object Location, object Position, object Bases, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("ProjectCodeModel2005.AddEnum");

            EnvDTE.CodeEnum result = default(EnvDTE.CodeEnum);
            return result;
        }

        public EnvDTE.CodeFunction AddFunction(string Name, object Location, EnvDTE.vsCMFunction Kind, object Type, object Position, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("ProjectCodeModel2005.AddFunction");

            EnvDTE.CodeFunction result = default(EnvDTE.CodeFunction);
            return result;
        }

        public EnvDTE.CodeInterface AddInterface(string name, object location, object position, object bases, EnvDTE.vsCMAccess access)
        {
            NotSupportedError("ProjectCodeModel2005.AddInterface");

            EnvDTE.CodeInterface result = default(EnvDTE.CodeInterface);
            return result;
        }

        public EnvDTE.CodeNamespace AddNamespace(string name, object location, object position)
        {
            NotSupportedError("ProjectCodeModel2005.AddNamespace");

            EnvDTE.CodeNamespace result = default(EnvDTE.CodeNamespace);
            return result;
        }

        public EnvDTE.CodeStruct AddStruct(string name, object location, object position, object bases, object implementedInterfaces, EnvDTE.vsCMAccess access)
        {
            NotSupportedError("ProjectCodeModel2005.AddStruct");

            EnvDTE.CodeStruct result = default(EnvDTE.CodeStruct);
            return result;
        }

        public EnvDTE.CodeVariable AddVariable(string Name, object Location, object Type, object Position, EnvDTE.vsCMAccess Access)
        {
            NotSupportedError("ProjectCodeModel2005.AddVariable");

            EnvDTE.CodeVariable result = default(EnvDTE.CodeVariable);
            return result;
        }

        /// <summary>
        /// The name is normalized before the lookup. An unknown type gives null rather than an
        /// error, and a found type is wrapped by CodeTypeElement.CreateElementFor and cast to
        /// CodeType.
        /// </summary>
        public EnvDTE.CodeType CodeTypeFromFullName(string Name)
        {
            TypeSymbol type = mProjectLib.FindType(Names.Normalize(Name));
            if (type == null)
                return null;
            return (EnvDTE.CodeType)CodeTypeElement.CreateElementFor(type, this, false, null);
        }

        public EnvDTE.CodeTypeRef CreateCodeTypeRef(object typeAsObject)
        {
            NotSupportedError("ProjectCodeModel2005.CreateCodeTypeRef");

            EnvDTE.CodeTypeRef result = default(EnvDTE.CodeTypeRef);
            return result;
        }

        public bool IsValidID(string ID)
        {
            return true;
        }

        public void Remove(object Element)
        {
            NotSupportedError("ProjectCodeModel2005.Remove");
        }
        #endregion

        #region EnvDTE80.CodeModel2

        /// <summary>
        /// Only "integer" is translated, in any letter case, so "Integer" gives "Int32" while
        /// "String" comes back unchanged. A null name throws at ToLower.
        /// </summary>
        public string DotNetNameFromLanguageSpecific(string lSpecificName)
        {
            string result = lSpecificName;
            switch (result.ToLower())
            {
                case "integer":
                    { result = "Int32"; break; }
            };

            return result;
        }

        /// <summary>
        /// Returns the name as given, so it does not undo DotNetNameFromLanguageSpecific: "Int32"
        /// stays "Int32".
        /// </summary>
        public string LanguageSpecificNameFromDotNet(string dotNetName)
        {
            return dotNetName;
        }

        public EnvDTE.CodeElement ElementFromID(string ID)
        {
            EnvDTE.CodeElement result = null;
            return result;
        }

        public void Synchronize()
        {

        }

        public bool IsCaseSensitive
        {
            get { return true; }
        }

        #endregion

        #region CodeModelBase
        internal override MonoPathProvider MetadataModel
        {
            get { return mProjectLib; }
        }

        public MonoPathProvider ProjectModelData
        {
            get { return mProjectLib; }
        }
        #endregion
    }
}
