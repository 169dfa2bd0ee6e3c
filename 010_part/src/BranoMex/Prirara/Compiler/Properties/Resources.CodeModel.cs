#pragma warning disable 1591

namespace BranoMex.Prirara.Compiler.Properties {
    /// <summary>
    /// The messages the IDE code model (009) reads from the compiler's resources; the hidden
    /// keys stand as the callers write them, with placeholder text in Resources.resx.
    /// </summary>
    public partial class Resources {
        public static string AttributeNotAllowed {
            get {
                return ResourceManagerInstance.GetString("AttributeNotAllowed", resourceCulture);
            }
        }
        public static string IdentifierExpected {
            get {
                return ResourceManagerInstance.GetString("IdentifierExpected", resourceCulture);
            }
        }
        public static string InternalIndexError {
            get {
                return ResourceManagerInstance.GetString("InternalIndexError", resourceCulture);
            }
        }
        public static string InvalidQualifiedName {
            get {
                return ResourceManagerInstance.GetString("InvalidQualifiedName", resourceCulture);
            }
        }
        public static string InvalidTypeReference {
            get {
                return ResourceManagerInstance.GetString("InvalidTypeReference", resourceCulture);
            }
        }
        public static string MethodExpected {
            get {
                return ResourceManagerInstance.GetString("MethodExpected", resourceCulture);
            }
        }
        public static string NamespaceExpected {
            get {
                return ResourceManagerInstance.GetString("NamespaceExpected", resourceCulture);
            }
        }
        public static string StringConstantExpected {
            get {
                return ResourceManagerInstance.GetString("StringConstantExpected", resourceCulture);
            }
        }
        public static string Token12Expected {
            get {
                return ResourceManagerInstance.GetString("Token12Expected", resourceCulture);
            }
        }
        public static string Token39Expected {
            get {
                return ResourceManagerInstance.GetString("Token39Expected", resourceCulture);
            }
        }
        public static string Token40Expected {
            get {
                return ResourceManagerInstance.GetString("Token40Expected", resourceCulture);
            }
        }
        public static string UnexpectedToken {
            get {
                return ResourceManagerInstance.GetString("UnexpectedToken", resourceCulture);
            }
        }
        public static string UnknownCompilerError {
            get {
                return ResourceManagerInstance.GetString("UnknownCompilerError", resourceCulture);
            }
        }
        public static string UnnamedMethod {
            get {
                return ResourceManagerInstance.GetString("UnnamedMethod", resourceCulture);
            }
        }
        public static string UnterminatedList {
            get {
                return ResourceManagerInstance.GetString("UnterminatedList", resourceCulture);
            }
        }
        public static string __n01e33155d0cdb76935d473df {
            get {
                return ResourceManagerInstance.GetString("__n01e33155d0cdb76935d473df", resourceCulture);
            }
        }
        public static string __n03a96af8a0ecc5df3d1bb2fd {
            get {
                return ResourceManagerInstance.GetString("__n03a96af8a0ecc5df3d1bb2fd", resourceCulture);
            }
        }
        public static string __n0914e813ce02d1bdd74b69e2 {
            get {
                return ResourceManagerInstance.GetString("__n0914e813ce02d1bdd74b69e2", resourceCulture);
            }
        }
        public static string __n10346fb75c2c2ef3c34769cb {
            get {
                return ResourceManagerInstance.GetString("__n10346fb75c2c2ef3c34769cb", resourceCulture);
            }
        }
        public static string __n15f7bc604f70e3d49e8e055d {
            get {
                return ResourceManagerInstance.GetString("__n15f7bc604f70e3d49e8e055d", resourceCulture);
            }
        }
        public static string __n2a6d1f457de8e577f897bf6d {
            get {
                return ResourceManagerInstance.GetString("__n2a6d1f457de8e577f897bf6d", resourceCulture);
            }
        }
        public static string __n544c3a0f69dba0ecff86a597 {
            get {
                return ResourceManagerInstance.GetString("__n544c3a0f69dba0ecff86a597", resourceCulture);
            }
        }
        public static string __n54a735ad11e4d046b7a28d00 {
            get {
                return ResourceManagerInstance.GetString("__n54a735ad11e4d046b7a28d00", resourceCulture);
            }
        }
        public static string __n55cb439adcc4f93b6e08bfc1 {
            get {
                return ResourceManagerInstance.GetString("__n55cb439adcc4f93b6e08bfc1", resourceCulture);
            }
        }
        public static string __n584b8051c3c323596531e196 {
            get {
                return ResourceManagerInstance.GetString("__n584b8051c3c323596531e196", resourceCulture);
            }
        }
        public static string __n77adafa3c417606db17952aa {
            get {
                return ResourceManagerInstance.GetString("__n77adafa3c417606db17952aa", resourceCulture);
            }
        }
        public static string __n7fa1233f4f84f10caebaa277 {
            get {
                return ResourceManagerInstance.GetString("__n7fa1233f4f84f10caebaa277", resourceCulture);
            }
        }
        public static string __n81b4e79f44288b0cdecc9b91 {
            get {
                return ResourceManagerInstance.GetString("__n81b4e79f44288b0cdecc9b91", resourceCulture);
            }
        }
        public static string __n8ecbaef4e0113d5a86e5dd31 {
            get {
                return ResourceManagerInstance.GetString("__n8ecbaef4e0113d5a86e5dd31", resourceCulture);
            }
        }
        public static string __na21d2473193f49519b18278b {
            get {
                return ResourceManagerInstance.GetString("__na21d2473193f49519b18278b", resourceCulture);
            }
        }
        public static string __nac1e8c99a8fa32309d29846f {
            get {
                return ResourceManagerInstance.GetString("__nac1e8c99a8fa32309d29846f", resourceCulture);
            }
        }
        public static string __nb10c1bc80daf3a3d6343c72b {
            get {
                return ResourceManagerInstance.GetString("__nb10c1bc80daf3a3d6343c72b", resourceCulture);
            }
        }
        public static string __nbe954ed05e3c139dffdfd868 {
            get {
                return ResourceManagerInstance.GetString("__nbe954ed05e3c139dffdfd868", resourceCulture);
            }
        }
        public static string __ncc8ebea828b3b1eeaa2a3d71 {
            get {
                return ResourceManagerInstance.GetString("__ncc8ebea828b3b1eeaa2a3d71", resourceCulture);
            }
        }
        public static string __nd1f77d68cb2220d3878efbc7 {
            get {
                return ResourceManagerInstance.GetString("__nd1f77d68cb2220d3878efbc7", resourceCulture);
            }
        }
        public static string __nd39823bf60b65bdfc6774063 {
            get {
                return ResourceManagerInstance.GetString("__nd39823bf60b65bdfc6774063", resourceCulture);
            }
        }
        public static string __ndf38b468a83e4ac67206bb8e {
            get {
                return ResourceManagerInstance.GetString("__ndf38b468a83e4ac67206bb8e", resourceCulture);
            }
        }
        public static string __neb9f57b6625e29d91560938d {
            get {
                return ResourceManagerInstance.GetString("__neb9f57b6625e29d91560938d", resourceCulture);
            }
        }
        public static string __nf12bc578c78dc56950f784a5 {
            get {
                return ResourceManagerInstance.GetString("__nf12bc578c78dc56950f784a5", resourceCulture);
            }
        }
        public static string __nfdafc0dc772da2c0b6a69899 {
            get {
                return ResourceManagerInstance.GetString("__nfdafc0dc772da2c0b6a69899", resourceCulture);
            }
        }
        public static string ᧈ {
            get {
                return ResourceManagerInstance.GetString("ᧈ", resourceCulture);
            }
        }
        public static string ᧉ {
            get {
                return ResourceManagerInstance.GetString("ᧉ", resourceCulture);
            }
        }
        public static string ᨀ {
            get {
                return ResourceManagerInstance.GetString("ᨀ", resourceCulture);
            }
        }
        public static string ᨍ {
            get {
                return ResourceManagerInstance.GetString("ᨍ", resourceCulture);
            }
        }
        public static string ᨎ {
            get {
                return ResourceManagerInstance.GetString("ᨎ", resourceCulture);
            }
        }
        public static string ᨠ {
            get {
                return ResourceManagerInstance.GetString("ᨠ", resourceCulture);
            }
        }
        public static string ᨢ {
            get {
                return ResourceManagerInstance.GetString("ᨢ", resourceCulture);
            }
        }
        public static string ᨧ {
            get {
                return ResourceManagerInstance.GetString("ᨧ", resourceCulture);
            }
        }
        public static string ᨮ {
            get {
                return ResourceManagerInstance.GetString("ᨮ", resourceCulture);
            }
        }
        public static string ᨱ {
            get {
                return ResourceManagerInstance.GetString("ᨱ", resourceCulture);
            }
        }
        public static string ᨲ {
            get {
                return ResourceManagerInstance.GetString("ᨲ", resourceCulture);
            }
        }
        public static string ᨸ {
            get {
                return ResourceManagerInstance.GetString("ᨸ", resourceCulture);
            }
        }
        public static string ᩁ {
            get {
                return ResourceManagerInstance.GetString("ᩁ", resourceCulture);
            }
        }
        public static string ᩔ {
            get {
                return ResourceManagerInstance.GetString("ᩔ", resourceCulture);
            }
        }
        public static string ᪧ {
            get {
                return ResourceManagerInstance.GetString("ᪧ", resourceCulture);
            }
        }
        public static string FormatInvalidConstant(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("FormatInvalidConstant", resourceCulture), arg0);
        }
        public static string ᯢ(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("ᯢ", resourceCulture), arg0);
        }
        public static string ᰁ(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("ᰁ", resourceCulture), arg0);
        }
    }
}
