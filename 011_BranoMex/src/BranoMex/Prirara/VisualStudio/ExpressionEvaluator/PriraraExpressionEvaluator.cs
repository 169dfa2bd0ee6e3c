/*
 * COM-visible expression evaluator for the Prirara language that the Visual Studio debugger finds
 * through its AD7 registry metrics. Parse and Parse2 wrap the source text in a ParsedExpression.
 * GetMethodProperty builds a DebugTypeObject over the method at an address so the debugger can
 * list its locals. Register and UnRegister write or remove the registry entries for two hives.
 * Several of the other interface members are no-ops that return S_OK, or return E_NOTIMPL.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;
namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator


{
    /// <summary>
    /// The class GUID is the same value as the lang field, so the CLSID written at registration for
    /// this class matches the language key.
    /// </summary>
    [Guid("3a176f54-4595-432a-93bb-341bfbd6859c")]
    public class PriraraExpressionEvaluator : IDebugExpressionEvaluator3, IDebugExpressionEvaluator2, IDebugExpressionEvaluator
    {
        #region Methods
        /// <summary>
        /// Returns E_NOTIMPL with no property.
        /// </summary>
        public int GetMethodLocationProperty(string methodPlusOffset, IDebugSymbolProvider provider, IDebugAddress address, IDebugBinder binder, out IDebugProperty2 op)
        {
            op = null;
            return unchecked((int)0x80004001);
        }
        /// <summary>
        /// Builds the method property for the frame at the address; the container found there is
        /// cast to a method field, which throws InvalidCastException if it is not one.
        /// </summary>
        public int GetMethodProperty(IDebugSymbolProvider provider, IDebugAddress address, IDebugBinder binder, int includeHiddenLocals, out IDebugProperty2 op)
        {
            IDebugContainerField c = null;
            IDebugMethodField m = null;
            op = null;
            provider.GetContainerField(address, out c);
            m = (IDebugMethodField)c;
            // The visualizer service is requested only through IDebugBinder3; without it the
            // ParsedExpression gets a null service provider.
            IDebugBinder3 b3 = binder as IDebugBinder3;
            object @object;
            if (b3 != null)
            {
                b3.GetEEService(Guid.Empty, Guid.Empty, new Guid("A2F2C782-F929-4FFA-8699-88D4C4C07B17"), out @object);
            }
            else
            {
                @object = null;
            }
            ParsedExpression de = new ParsedExpression(address, binder, provider, b3, (IEEVisualizerServiceProvider)@object);
            // includeHiddenLocals is stored on the property as ShowInheritedFlag.
            op = new DebugTypeObject(de, m, null);
            ((DebugTypeObject)op).ShowInheritedFlag = (includeHiddenLocals != 0);
            return 0;
        }
        #endregion
        #region IDebugExpressionEvaluator3 Members
        /// <summary>
        /// Parses without a symbol provider or address; Parse2 does the work.
        /// </summary>
        public int Parse(string code, enum_PARSEFLAGS flags, uint radix, out string error, out uint errorPosition, out IDebugParsedExpression result)
        {
            return Parse2(code, flags, radix, null, null, out error, out errorPosition, out result);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Implemented to differentiate the languages. There is no real implementation needed.
        /// </summary>
        public int SetLocale(ushort languageId)
        {
            return unchecked((int)0x80004001);
        }
        /// <summary>
        /// Returns E_NOTIMPL, like SetLocale.
        /// </summary>
        public int SetRegistryRoot(string registryRoot)
        {
            return unchecked((int)0x80004001);
        }
        #endregion
        #region Class Methods
        /// <summary>
        /// Writes
        /// HKLM\SOFTWARE\Microsoft\VisualStudio\&lt;hive&gt;\AD7Metrics\ExpressionEvaluator\{lang}\{vendor}
        /// with the CLSID, the language name, the friendly name and two engine GUIDs. When
        /// overridehive is not null, it replaces the EnvSdk_RegKey value as the hive.
        /// </summary>
        [ComRegisterFunction()]
        public static void Register(Type type_t)
        {
            string registry_key = System.Environment.GetEnvironmentVariable("EnvSdk_RegKey");
            if (overridehive != null)
                registry_key = overridehive;
            string rs = @"SOFTWARE\Microsoft\VisualStudio\" + registry_key + @"\AD7Metrics\ExpressionEvaluator";
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(rs);
            if (rk == null)
            {
                // Installation error!
                return;
            }
            // Registration for the Language.
            rk = rk.CreateSubKey(lang.ToString("B"));
            // Registration for the vendor.
            rk = rk.CreateSubKey(vendor.ToString("B"));
            // type_t.GUID is the class GUID registered with COM, so the debugger can create this
            // evaluator from the CLSID value.
            rk.SetValue("CLSID", type_t.GUID.ToString("B"));
            // Name of the Language.
            rk.SetValue("Language", languageName);
            // Friendly name of the engine.
            rk.SetValue("Name", eeName);
            // Registration for the Engines.
            rk = rk.CreateSubKey("Engine");
            // Engine entries are numbered string values, one per debug engine GUID.
            rk.SetValue("0", guidCOMPlusOnlyEng.ToString("B"));
            rk.SetValue("1", guidCOMPlusNativeEng.ToString("B"));

            // Recursion registers a second hive: the first call writes the "8.0" hive, sets "9.0"
            // and calls itself once; the second call sees "9.0" and stops. overridehive is then
            // "8.0" again, so a later call in the same process handles both hives too.
            if (overridehive != "9.0")
            {
                overridehive = "9.0";
                Register(type_t);
                overridehive = "8.0";
            }
        }
        /// <summary>
        /// Deletes the whole {lang} key, and with it every vendor under it, for both hives, using
        /// the same recursion on overridehive as Register.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnRegister(Type type_t)
        {
            string registry_key = System.Environment.GetEnvironmentVariable("EnvSdk_RegKey");
            if (overridehive != null)
                registry_key = overridehive;
            string rs = @"SOFTWARE\Microsoft\VisualStudio\" + registry_key + @"\AD7Metrics\ExpressionEvaluator\" + lang.ToString("B");

            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rs);
            if (rk != null)
            {
                // The opened key is closed before the tree is deleted; the open only checks that
                // the key exists.
                rk.Close();
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(rs);
            }

            if (overridehive != "9.0")
            {
                overridehive = "9.0";
                UnRegister(type_t);
                overridehive = "8.0";
            }
        }
        #endregion
        #region IDebugExpressionEvaluator Members
        /// <summary>
        /// Offers no services: returns S_FALSE with a null object.
        /// </summary>
        public int GetService(Guid guid, out object o)
        {
            o = null;
            return 1;
        }

        public int Parse2(String pszCode, enum_PARSEFLAGS dwFlags, UInt32 dwRadix, IDebugSymbolProvider provider, IDebugAddress address, out String pbstrError, out UInt32 pichError, out IDebugParsedExpression ppResult)
        {
            // Parse errors return E_FAIL with a null result, the exception text and position 1.
            try
            {
                // Any exception from constructing the ParsedExpression is caught below and turned
                // into the error result.
                ParsedExpression de = new ParsedExpression((enum_PARSEFLAGS)dwFlags, dwRadix, pszCode);
                de.Address = address;
                de.SymbolProvider = provider;
                ppResult = de;
                pichError = 0;
                pbstrError = null;
            }
            catch (Exception ex)
            {
                ppResult = null;
                pichError = 1;
                pbstrError = ex.ToString();
                return unchecked((int)0x80004005);
            }

            return 0;
        }

        public int PreloadModules(IDebugSymbolProvider provider)
        {
            return 0;
        }

        public int SetCallback(IDebugSettingsCallback2 pCallbackIn)
        {
            return 0;
        }

        public int SetCorPath(String pszCorPath)
        {
            return 0;
        }

        public int SetIDebugIDECallback(IDebugIDECallback pIDebugIDECallback)
        {
            return 0;
        }

        /// <summary>
        /// Runs three collect-and-finalize rounds, so objects released by finalizers in one round
        /// can be reclaimed in the next.
        /// </summary>
        public int Terminate()
        {
            for (int i = 0; i < 3; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            return 0;
        }
        #endregion

        #region Fields
        private static Guid vendor = new Guid("5133A728-E83E-4C0D-BCB9-AB02B9C172C0");
        private static Guid lang = new Guid("3a176f54-4595-432a-93bb-341bfbd6859c");
        private static string languageName = "Prirara";
        private static string eeName = "Prirara Expression Evaluator";
        private static Guid guidCOMPlusOnlyEng = new Guid("449EC4CC-30D2-4032-9256-EE18EB41B62B");
        private static Guid guidCOMPlusNativeEng = new Guid("92EF0900-2251-11D2-B72E-0000F87572EF");
        /// <summary>
        /// Starts as "8.0" and is switched to "9.0" only during the recursive call in Register and
        /// UnRegister.
        /// </summary>
        private static string overridehive = "8.0";
        #endregion
    }
}
