using System;
using System.IO;
using Xunit;

[assembly: SupportInfo(Company = "Caller Co", Phone = "555-0100")]
[assembly: System.Reflection.AssemblyProduct("Caller Product")]

namespace Licensing.Tests
{
    public class SupportTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "set" + Guid.NewGuid().ToString("N"));

        public SupportTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void SupportInfoComesFromTheCallersAttributes()
        {
            AboutInfo info = SupportInfoAttribute.GetSupportInfo(typeof(ProtectedComponent));
            Assert.Equal("Caller Co", info.Company);
            Assert.Equal("555-0100", info.Phone);
            Assert.Equal("Caller Product", info.ProductName);
        }

        [Fact]
        public void LocalizerGivesTheKeyBackWhenNoTableHoldsIt()
        {
            Localizer localizer = Localizer.GetDefault();
            Assert.Same(localizer, Localizer.GetLocalizer(typeof(Localizer).Assembly));
            Assert.Equal("No.Such.Key", localizer.GetString("No.Such.Key", false));
            Assert.Equal("No.Such.Key", localizer.GetStringUsingAttribute("No.Such.Key"));
        }

        [Fact]
        public void SettingsStoreWritesAndRemovesValues()
        {
            string file = Path.Combine(dir, "app.config");
            File.WriteAllText(file, "<configuration><appSettings /></configuration>");
            XmlAppSettingsStore store = new XmlAppSettingsStore("appSettings");
            store.ConfigFilePath = file;
            store.SetValue("licenceFolder", "/srv/licences");
            Assert.Equal("/srv/licences", store.GetValue("licenceFolder"));
            Assert.Contains("licenceFolder", File.ReadAllText(file));
            store.SetValue("licenceFolder", null);
            Assert.Null(store.GetValue("licenceFolder"));
        }
    }
}
