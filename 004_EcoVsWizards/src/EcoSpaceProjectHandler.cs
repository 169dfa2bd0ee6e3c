/*
 * Creates the project that holds the EcoSpace class and, optionally, a persistence mapper
 * provider, with both class names built from one base name. SetVariables publishes the full
 * EcoSpace type name. AddItems sets the namespace, file names and a persistence mode that depends
 * on the transient and PMP flags. It then expands the EcoSpace module, readme, assembly info (not
 * for VB) and, when hasPMP is set, the persistence assemblies and PMP module. It removes four of
 * its keys before it expands licenses.licx.
 */
using EnvDTE;
using System.Collections.Generic;
namespace Eco.VsWizards
{
    internal class EcoSpaceProjectHandler : ProjectHandler
    {
        readonly string ecoSpaceClassName;
        readonly string persistenceMapperProviderClassName;
        readonly bool isTransient;
        readonly bool hasPMP;

        public EcoSpaceProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string baseName, string languageExtension,
                    string projectName, string targetDir, bool isTransient, bool hasPMP, string projectExtension) :
            base(solutionHandler, rootNameSpace, projectName, targetDir, languageExtension, projectExtension)
        {
            // Example: baseName "Shop" gives the classes "ShopEcoSpace" and "ShopPMP".
            ecoSpaceClassName = baseName + "EcoSpace";
            this.hasPMP = hasPMP;
            this.isTransient = isTransient;
            persistenceMapperProviderClassName = baseName + "PMP";
        }

        override public void SetVariables(Dictionary<string, string> variables)
        {
            // Example: NameSpace "App" gives "App.ShopEcoSpace". SetVariables does not remove this
            // key.
            variables["FullEcoSpaceTypeName"] = NameSpace + '.' + ecoSpaceClassName;
        }

        override public void AddItems(Dictionary<string, string> variables)
        {
            // Set even when hasPMP is false, so templates can always refer to the PMP type name.
            variables["FullPMPTypeName"] = string.Format("{0}.{1}", this.NameSpace, persistenceMapperProviderClassName);

            variables["rootnamespace"] = this.NameSpace;

            // These two file-name keys are not removed at the end and stay in the dictionary.
            variables["EcoSpaceFileName"] = CodeFileName(ecoSpaceClassName);
            variables["PMPFileName"] = CodeFileName(persistenceMapperProviderClassName);

            variables["ForcePMPEcoSpaceReference"] = "false";

            if (isTransient)
                variables["EcoSpacePersistence"] = "<none>";
            else
                variables["EcoSpacePersistence"] = hasPMP ? "PMSharer" : "PMClient";

            ProjectItem module = CreateCodeModuleFromTemplate(Project.ProjectItems, "EcoSpace", ecoSpaceClassName, true, variables);

            RegisterModuleForOpening(module, "{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
            AddReadMe("EcoSpace", variables);
            // VB projects get no assembly info here.
            if (LanguageExtension != "vb")
                AddAssemblyInfo(variables);
            if (hasPMP)
            {
                AddPersistenceAssemblies(variables, false);
                ProjectItem module2 = CreateCodeModuleFromTemplate(Project.ProjectItems, "PersistenceMapperProvider", persistenceMapperProviderClassName, true, variables);
                RegisterModuleForOpening(module2, "{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
            }
            // These keys are removed before licenses.licx is expanded, so that template sees only
            // the keys that remain, such as EcoSpaceFileName and PMPFileName.
            variables.Remove("rootnamespace");
            variables.Remove("FullPMPTypeName");
            variables.Remove("EcoSpacePersistence");
            variables.Remove("ForcePMPEcoSpaceReference");
            SolutionHandler.CreateModuleFromTemplate(Project.ProjectItems, "licenses.licx", "licenses.licx", variables);
        }

        public override void CreateProject(Dictionary<string, string> variables)
        {
            if (LanguageExtension == "vb")
                AddProperties("EcoSpace", variables);
            CreateProject("EcoSpace", variables);
        }
    }
}
