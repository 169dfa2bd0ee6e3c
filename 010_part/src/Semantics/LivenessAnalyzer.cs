namespace CoreModel
{
    /// <summary>
    /// The code-flow analysis a project carries while HasExtension is on (the build's
    /// CodeFlowAnalysis option; CompilerProject.Compile turns it on with UseExtensionHost and sets
    /// ReportDiagnostics from it). It holds the project it analyses and whether its findings are
    /// reported as diagnostics; the first commit starts no analysis pass through it.
    /// </summary>
    public class LivenessAnalyzer
    {
        private readonly ValidatorBase project;

        public LivenessAnalyzer(ValidatorBase project)
        {
            this.project = project;
        }

        /// <summary>The project (a FrontEnd.CompilerProject) the analysis belongs to.</summary>
        public ValidatorBase Project { get { return project; } }

        /// <summary>Whether the analysis reports what it finds as the project's diagnostics.</summary>
        public bool ReportDiagnostics { get; set; }
    }
}
