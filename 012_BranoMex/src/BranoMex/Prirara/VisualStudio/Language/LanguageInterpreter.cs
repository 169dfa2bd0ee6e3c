namespace BranoMex.Prirara.VisualStudio.Language {
    /// <summary>
    /// The language service's interpreter, made and started (oo) once in the LanguageService
    /// constructor, after the settings holders are set. Its callers ask nothing else of it and
    /// show no work for it, so starting it holds no state yet.
    /// </summary>
    public class LanguageInterpreter {
        public void oo() {
        }
    }
}
