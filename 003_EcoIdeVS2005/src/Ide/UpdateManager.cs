using System;
using System.Configuration;
using System.Net;
using System.Threading;
using Eco.Ide;

namespace Eco.Design.WebUpdate
{
	/// <summary>
	/// Asks the update server for the newest version, and tells it when a wizard is used. The
	/// server's address is the setting Eco.UpdateUrl (appSettings of the host's .config, or the
	/// environment variable ECO_UPDATE_URL); by default it is this machine.
	/// </summary>
	public static class UpdateManager
	{
		const string DefaultUpdateUrl = "http://localhost/eco/update/";
		const int TimeoutMs = 3000;

		public static string UpdateUrl
		{
			get
			{
				string url = Environment.GetEnvironmentVariable("ECO_UPDATE_URL");
				if (string.IsNullOrEmpty(url))
					url = ConfigurationManager.AppSettings["Eco.UpdateUrl"];
				if (string.IsNullOrEmpty(url))
					url = DefaultUpdateUrl;
				return url.EndsWith("/") ? url : url + "/";
			}
		}

		/// <summary>
		/// Reads version.txt from the update server and reports a newer version through the
		/// message service. An unreachable server is reported only when showAlways is set; so is
		/// the answer that the installed version is the newest.
		/// </summary>
		public static void CheckForUpdates(bool showAlways)
		{
			IMessageService messages = EcoIdeIntegration.GetService(typeof(IMessageService)) as IMessageService;
			string text;
			try
			{
				text = Download(UpdateUrl + "version.txt").Trim();
			}
			catch (Exception e)
			{
				if (showAlways && messages != null)
					messages.AddMessage("Update check failed: " + e.Message);
				return;
			}
			Version newest, installed = new Version(Eco.Ide.VS2005.Constants.ProductVersion);
			if (!Version.TryParse(text, out newest) || messages == null)
				return;
			if (newest > installed)
				messages.AddMessage(string.Format("ECO {0} is available (installed: {1}).", newest, installed));
			else if (showAlways)
				messages.AddMessage("ECO is up to date.");
		}

		/// <summary>
		/// Tells the update server, in the background, that a feature (such as "WIZ") was used;
		/// a failure is dropped, it never reaches the user.
		/// </summary>
		public static void IndicateUsage(string usage)
		{
			string url = UpdateUrl + "usage?kind=" + Uri.EscapeDataString(usage);
			ThreadPool.QueueUserWorkItem(delegate
			{
				try { Download(url); }
				catch (Exception) { }
			});
		}

		static string Download(string url)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Timeout = TimeoutMs;
			using (WebResponse response = request.GetResponse())
			using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}
	}
}
