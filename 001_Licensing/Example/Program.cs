using System;
using System.ComponentModel;
using System.Windows.Forms;

[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

namespace LicensingExample
{
    /// <summary>A component of the caller, protected by the licensing library.</summary>
    [LicenseProvider(typeof(CachingLicenseProvider))]
    public class ProtectedComponent : Component
    {
        public ProtectedComponent()
        {
            LicenseManager.Validate(typeof(ProtectedComponent), this);
        }
    }

    /// <summary>
    /// Does a caller's part: "check" (default) asks for a licence and runs each condition and the
    /// signer; "dialogs" opens each licensing dialog for a moment (run under xvfb-run), but for the
    /// two whose file filters are hidden literals.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "dialogs")
            {
                return Dialogs();
            }
            return Check();
        }

        static int Check()
        {
            try
            {
                new ProtectedComponent();
                Console.WriteLine("component: licensed");
            }
            catch (LicenseException e)
            {
                Console.WriteLine("component: refused (" + e.GetType().Name + ")");
            }

            LicenseContext context = new LicenseContext();
            AppResources licence = new AppResources();
            licence.SetSerialNumber("SN-1");
            TrialLicense trial = new TrialLicense("http://localhost/buy", DateTime.UtcNow.AddDays(-1));
            trial.SetRequiresActivation(false);
            licence.GetLicenses().e(new VersionLicense(new Version(2, 0), new Version(2, 5)));
            licence.GetLicenses().e(trial);
            Console.WriteLine("component 1.0, licence for 2.0-2.5: " + (licence.GetLicenses()[0].Validate(context, typeof(ProtectedComponent), null) ? "valid" : "refused"));
            Console.WriteLine("trial ended yesterday: " + (trial.Validate(context, typeof(ProtectedComponent), null) ? "valid" : "refused"));
            Console.WriteLine("design-time only, at run time: " + (Own(new StandardLicense()).Validate(context, typeof(ProtectedComponent), null) ? "valid" : "refused"));

            using (LicenseSigner signer = new LicenseSigner())
            {
                string signature = signer.SignData("SN-1");
                Console.WriteLine("signature of SN-1: " + (signer.VerifyBase64Signature("SN-1", signature) ? "verified" : "refused"));
                Console.WriteLine("same signature on SN-2: " + (signer.VerifyBase64Signature("SN-2", signature) ? "verified" : "refused"));
                string key = "AB-CDE-FGHJ-KLMN-PQRS-TUVW-XYZ2-3456";
                Console.WriteLine("activation key " + key + ": " + (signer.ValidateKey(licence, key) ? "valid" : "refused"));
                Console.WriteLine("unsigned licence: " + (signer.VerifyLicense(licence) ? "verified" : "refused"));
            }
            return 0;
        }

        static LicenseBase Own(LicenseBase limit)
        {
            new AppResources().GetLicenses().e(limit);
            return limit;
        }

        static int Dialogs()
        {
            AppResources licence = new AppResources();
            ExternalResource agreement = new ExternalResource("Agreement", "http://localhost/buy");
            licence.GetLicenses().e(agreement);
            int failed = 0;
            failed += Show("HelpDialog", () => new HelpDialog("The trial has ended.", "http://localhost/buy"));
            failed += Show("ExpiryNoticeForm", () => new ExpiryNoticeForm());
            // These two set their file dialogs' filters from hidden literals, which the framework
            // refuses: they cannot be built here, and the example goes on past them.
            Skip("FileImportDialog", () => new FileImportDialog(licence));
            Skip("SetupForm", () => new SetupForm(agreement));
            failed += Show("BrowserForm", () => new BrowserForm("http://localhost/buy", licence));
            failed += Show("AboutDialog", () => new AboutDialog(SupportInfoAttribute.GetSupportInfo(typeof(ProtectedComponent)), "No licence was found."));
            return failed;
        }

        static void Skip(string name, Func<Form> create)
        {
            try
            {
                create().Dispose();
                Console.WriteLine("built " + name);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("cannot build " + name + ": its file filter is a hidden literal (" + e.GetType().Name + ")");
            }
        }

        static int Show(string name, Func<Form> create)
        {
            Form form;
            try
            {
                form = create();
            }
            catch (Exception e)
            {
                Console.WriteLine("could not open " + name + ": " + e.Message);
                return 1;
            }
            Timer close = new Timer();
            close.Interval = 500;
            close.Tick += delegate { close.Stop(); form.Close(); };
            close.Start();
            form.ShowDialog();
            Console.WriteLine("opened " + name);
            form.Dispose();
            return 0;
        }
    }
}
