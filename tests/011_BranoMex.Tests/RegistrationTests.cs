using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
using Microsoft.Win32;
using Xunit;

namespace BranoMex.Tests
{
    /// <summary>COM registration writes and removes the AD7Metrics keys (Mono keeps its own registry).</summary>
    public class RegistrationTests
    {
        private const string Key = @"SOFTWARE\Microsoft\VisualStudio\{0}\AD7Metrics\ExpressionEvaluator\{{3a176f54-4595-432a-93bb-341bfbd6859c}}";

        [Fact]
        public void RegisterWritesBothHivesAndUnRegisterRemovesThem()
        {
            PriraraExpressionEvaluator.Register(typeof(PriraraExpressionEvaluator));
            foreach (string hive in new[] { "8.0", "9.0" }) {
                using (RegistryKey vendor = Registry.LocalMachine.OpenSubKey(string.Format(Key, hive) + @"\{5133A728-E83E-4C0D-BCB9-AB02B9C172C0}")) {
                    Assert.Equal("{3a176f54-4595-432a-93bb-341bfbd6859c}", vendor.GetValue("CLSID"));
                    Assert.Equal("Prirara", vendor.GetValue("Language"));
                    using (RegistryKey engines = vendor.OpenSubKey("Engine"))
                        Assert.Equal("{449ec4cc-30d2-4032-9256-ee18eb41b62b}", engines.GetValue("0"));
                }
            }
            PriraraExpressionEvaluator.UnRegister(typeof(PriraraExpressionEvaluator));
            foreach (string hive in new[] { "8.0", "9.0" })
                Assert.Null(Registry.LocalMachine.OpenSubKey(string.Format(Key, hive)));
        }
    }
}
