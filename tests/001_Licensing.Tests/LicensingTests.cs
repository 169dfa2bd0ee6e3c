using System;
using System.ComponentModel;
using System.IO;
using Xunit;

[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

namespace Licensing.Tests
{
    /// <summary>A component protected the way a caller of the library protects one.</summary>
    [LicenseProvider(typeof(CachingLicenseProvider))]
    public class ProtectedComponent : Component
    {
        public ProtectedComponent()
        {
            LicenseManager.Validate(typeof(ProtectedComponent), this);
        }
    }

    public class ProviderTests
    {
        [Fact]
        public void ComponentWithoutLicenceIsRefused()
        {
            Assert.Throws<LicenseException>(() => new ProtectedComponent());
        }
    }

    public class SignerTests
    {
        static AppResources NewLicence()
        {
            AppResources licence = new AppResources();
            licence.SetId("TestLicence");
            licence.SetSerialNumber("SN-1");
            licence.k().Add(typeof(ProtectedComponent).FullName);
            licence.GetLicenses().e(new VersionLicense(new Version(1, 0), new Version(1, 5)));
            return licence;
        }

        [Fact]
        public void SignedDataVerifiesAndTamperedDataIsRefused()
        {
            using (LicenseSigner signer = new LicenseSigner())
            using (LicenseSigner other = new LicenseSigner())
            {
                string signature = signer.SignData("licence SN-1, valid to 1.5");
                Assert.True(signer.VerifyBase64Signature("licence SN-1, valid to 1.5", signature));
                Assert.False(signer.VerifyBase64Signature("licence SN-1, valid to 9.9", signature));
                Assert.False(other.VerifyBase64Signature("licence SN-1, valid to 1.5", signature));
            }
        }

        [Fact]
        public void UnsignedLicenceIsRefused()
        {
            using (LicenseSigner signer = new LicenseSigner())
            {
                Assert.False(signer.VerifyLicense(NewLicence()));
            }
        }

        [Fact]
        public void ActivationKeysThatWereNeverIssuedAreRefused()
        {
            using (LicenseSigner signer = new LicenseSigner())
            {
                AppResources licence = NewLicence();
                Assert.False(signer.ValidateKey(licence, "AB-CDE-FGHJ-KLMN-PQRS-TUVW-XYZ2-3456"));
                Assert.False(signer.ValidateKey(licence, "B-CDE-FGHJ-KLMN-PQRS-TUVW-XYZ2-3456"));
                Assert.False(signer.ValidateKey(licence, ""));
            }
        }
    }

    public class ConditionTests
    {
        static T Owned<T>(T limit) where T : LicenseBase
        {
            AppResources licence = new AppResources();
            licence.GetLicenses().e(limit);
            return limit;
        }

        [Fact]
        public void TrialHoldsUntilItsExpiryOnly()
        {
            LicenseContext context = new LicenseContext();
            TrialLicense running = Owned(new TrialLicense("http://localhost/buy", DateTime.UtcNow.AddDays(1)));
            Assert.True(running.Validate(context, typeof(ProtectedComponent), null));

            TrialLicense over = Owned(new TrialLicense("http://localhost/buy", DateTime.UtcNow.AddDays(-1)));
            over.SetRequiresActivation(false);
            Assert.False(over.Validate(context, typeof(ProtectedComponent), null));
            Assert.NotEqual("", over.GetLicense().GetError());
            Assert.True(over.GetLicense().IsTrial());
        }

        [Fact]
        public void ExpiredTrialNeedsTheUserWhenItWarns()
        {
            TrialLicense over = Owned(new TrialLicense("http://localhost/buy", DateTime.UtcNow.AddDays(-1)));
            Assert.Equal(PeekResult.NeedsUser, over.Peek(new LicenseContext(), typeof(ProtectedComponent), null));
            over.SetRequiresActivation(false);
            Assert.Equal(PeekResult.Invalid, over.Peek(new LicenseContext(), typeof(ProtectedComponent), null));
        }

        [Fact]
        public void VersionRangeIsChecked()
        {
            LicenseContext context = new LicenseContext();
            Assert.True(Owned(new VersionLicense(new Version(1, 0), new Version(1, 5))).Validate(context, typeof(ProtectedComponent), null));
            Assert.False(Owned(new VersionLicense(new Version(2, 0), new Version(3, 0))).Validate(context, typeof(ProtectedComponent), null));
            Assert.Throws<InvalidOperationException>(() => new VersionLicense(new Version(3, 0), new Version(2, 0)));
        }

        [Fact]
        public void DesignTimeOnlyLicenceRefusesAtRunTime()
        {
            StandardLicense limit = Owned(new StandardLicense());
            Assert.False(limit.Validate(new LicenseContext(), typeof(ProtectedComponent), null));
        }

        [Fact]
        public void PrioritizedLicenceFailsWhenAnyChildFails()
        {
            LicenseContext context = new LicenseContext();
            PrioritizedLicense all = Owned(new PrioritizedLicense());
            all.Children.e(new VersionLicense(new Version(1, 0), new Version(1, 5)));
            Assert.True(all.Validate(context, typeof(ProtectedComponent), null));
            all.Children.e(new VersionLicense(new Version(2, 0), new Version(3, 0)));
            Assert.False(all.Validate(context, typeof(ProtectedComponent), null));
        }

        [Fact]
        public void LicenceWithAFailingConditionIsInvalid()
        {
            AppResources licence = new AppResources();
            licence.GetLicenses().e(new VersionLicense(new Version(1, 0), new Version(1, 5)));
            Assert.True(licence.Validate(new LicenseContext(), typeof(ProtectedComponent), null, true));
            licence.GetLicenses().e(new StandardLicense());
            Assert.False(licence.Validate(new LicenseContext(), typeof(ProtectedComponent), null, true));
        }

        [Fact]
        public void GrantedLicenceCannotBeChanged()
        {
            AppResources licence = new AppResources();
            VersionLicense limit = new VersionLicense(new Version(1, 0), new Version(1, 5));
            licence.GetLicenses().e(limit);
            licence.OnLoaded();
            Assert.Throws<ConfigException>(() => limit.SetMaxVersion(new Version(9, 0)));
            Assert.Throws<ConfigException>(() => licence.GetLicenses().e(new StandardLicense()));
        }

        [Fact]
        public void WebRequestFromAnotherHostIsRefused()
        {
            LicenseContext context = new LicenseContext();
            HostLicenseProvider limit = Owned(new HostLicenseProvider("allowed.example"));
            try
            {
                System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://allowed.example/page", ""), new System.Web.HttpResponse(TextWriter.Null));
                Assert.True(limit.Validate(context, typeof(ProtectedComponent), null));
                System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://other.example/page", ""), new System.Web.HttpResponse(TextWriter.Null));
                Assert.False(limit.Validate(context, typeof(ProtectedComponent), null));
                Assert.Throws<LicenseException>(() => limit.Granted(context, typeof(ProtectedComponent), null));
            }
            finally
            {
                System.Web.HttpContext.Current = null;
            }
        }

        [Fact]
        public void ConcurrentUseIsRefusedWithoutATokenFromTheTokenServer()
        {
            RemoteLicenseProvider limit = Owned(new RemoteLicenseProvider(7));
            Assert.False(limit.Validate(new LicenseContext(), typeof(ProtectedComponent), null));
            Assert.NotEqual("", limit.GetLicense().GetError());
        }

        [Fact]
        public void LicenceCheckedWithoutUserInterfaceRefusesAnAgreementStillToBeShown()
        {
            AppResources licence = new AppResources();
            licence.GetLicenses().e(new VersionLicense(new Version(1, 0), new Version(1, 5)));
            Assert.True(licence.Validate(new LicenseContext(), typeof(ProtectedComponent), null, false));
            licence.GetLicenses().e(new ExternalResource("Agreement"));
            Assert.False(licence.Validate(new LicenseContext(), typeof(ProtectedComponent), null, false));
        }

        [Fact]
        public void UsageLimitCountsContextChanges()
        {
            LicenseUsageLimiter limiter = new LicenseUsageLimiter();
            LicenseContext a = new LicenseContext(), b = new LicenseContext(), c = new LicenseContext();
            Assert.False(limiter.ExceedsUsageLimit(a, typeof(ProtectedComponent), 2));
            Assert.False(limiter.ExceedsUsageLimit(a, typeof(ProtectedComponent), 2));
            Assert.False(limiter.ExceedsUsageLimit(b, typeof(ProtectedComponent), 2));
            Assert.True(limiter.ExceedsUsageLimit(c, typeof(ProtectedComponent), 2));
        }
    }

    public class LicenceFileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lic" + Guid.NewGuid().ToString("N"));

        public LicenceFileTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void CollectionFindsLicencesByKeyAndType()
        {
            ConfigCollection collection = new ConfigCollection();
            AppResources licence = new AppResources();
            licence.SetId("L1");
            licence.SetSerialNumber("SN-7");
            licence.k().Add(typeof(ProtectedComponent).FullName);
            collection.AddItem(licence);

            Assert.Same(licence, collection.GetItemByKey("SN-7"));
            Assert.Same(licence, collection.GetItemByKey("L1"));
            Assert.Same(collection, licence.GetCollection());
            Assert.Equal(-1, collection.IndexOfKey("none"));
            Assert.Equal(1, collection.FindItemsByTag(typeof(ProtectedComponent).FullName).Count);
            Assert.Equal(0, collection.FindItemsByTag("Other.Type").Count);
            Assert.Throws<ConfigException>(() => collection.SetItemByKey("other", licence));
            collection.RemoveByKey("L1");
            Assert.Equal(0, collection.Count);
        }

        [Fact]
        public void MissingLicenceFileGivesConfigException()
        {
            Assert.Throws<ConfigException>(() => new ConfigCollection(Path.Combine(dir, "none.lic")));
        }
    }
}
