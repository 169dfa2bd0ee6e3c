/*
 * Creates a console persistence-server project and fills it from templates. SetVariables publishes
 * the server URL built from the fixed port and the server name. AddItems sets seven template keys,
 * adds the persistence assemblies and expands the program, readme and assembly info. It then adds
 * the persistence mapper provider class and registers it for opening, and removes all seven keys
 * before returning. CreateProject uses the "ConsolePServer" template, and for VB it calls
 * AddProperties first.
 */
using System.Collections.Generic;
namespace Eco.VsWizards
{
    internal class ConsolePSProjectHandler : PersistenceServerProjectHandler
    {
        /// <summary>
        /// The same port value goes into both ServerUrl and the Port template variable, so changing
        /// it moves both together.
        /// </summary>
        const string port = "4242";
        readonly string serverName;
        public ConsolePSProjectHandler(SolutionHandler solutionHandler, string rootNameSpace, string languageExtension, string serverName, string pmpClassName, 
            string projectName, string targetDir, string projectExtension) :
            base(solutionHandler, rootNameSpace, languageExtension, pmpClassName, projectName, targetDir, projectExtension)
        {
            this.serverName = serverName;
        }

        override public void SetVariables(Dictionary<string, string> variables)
        {
            variables["ServerUrl"] = string.Format("tcp://localhost:{0}/{1}", port, serverName);
        }


        override public void AddItems(Dictionary<string, string> variables)
        {
            variables["rootnamespace"] = NameSpace;
            variables["safeprojectname"] = Project.Name;
            // Example: NameSpace "App" with PmpClassName "AppPMP" gives "App.AppPMP".
            variables["FullPMPTypeName"] = NameSpace + "." + PmpClassName;
            variables["PersistenceServerName"] = serverName;
            // The string "true" goes to the templates here; the EcoSpace project handler sets the
            // same key to "false".
            variables["ForcePMPEcoSpaceReference"] = "true";
            variables["ServerName"] = serverName;
            variables["Port"] = port;
            AddPersistenceAssemblies(variables, false);
            CreateCodeModuleFromTemplate(Project.ProjectItems, "ConsolePServerProgram", "Program",false, variables);
            AddReadMe("ConsolePServer", variables);
            AddAssemblyInfo(variables);
            // Only the mapper provider module is registered for opening; the Program module is
            // added but not opened.
            EnvDTE.ProjectItem module = CreateCodeModuleFromTemplate(Project.ProjectItems, "PersistenceMapperProvider", PmpClassName, true, variables);
            RegisterModuleForOpening(module);
            // Removes exactly the seven keys set above, so later handlers do not see this
            // project's values.
            variables.Remove("rootnamespace");
            variables.Remove("safeprojectname");
            variables.Remove("FullPMPTypeName");
            variables.Remove("PersistenceServerName");
            variables.Remove("Port");
            variables.Remove("ForcePMPEcoSpaceReference");
            variables.Remove("ServerName");
        }

        public override void CreateProject(Dictionary<string, string> variables)
        {
            if (LanguageExtension == "vb")
                AddProperties("ConsolePServer", variables);
            CreateProject("ConsolePServer", variables);
        }

    }
}
