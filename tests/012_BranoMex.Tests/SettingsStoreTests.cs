using System;
using Microsoft.Win32;
using Xunit;

namespace BranoMex.Prirara.VisualStudio.Tests
{
	// SettingsStore is process-wide static state: its tests run one after another.
	[Collection("SettingsStore")]
	public class SettingsStoreTests : IDisposable
	{
		readonly string keyPath = @"Software\BranoMexTests\Editor" + Guid.NewGuid().ToString("N");

		public void Dispose()
		{
			Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
		}

		[Fact]
		public void OptionsWrittenThroughTheSettersComeBackWhenTheKeyIsLoadedAgain()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
			{
				SettingsStore.Registry = key;
				SettingsStore.AutoCc = true;
				SettingsStore.UseSmartCase = false;
				SettingsStore.DontPreSelect = true;
				SettingsStore.CaseBlockStyle = SwitchState.On;
				SettingsStore.NamespaceSorting = ViewMode.Unsorted;
				SettingsStore.LimitCmErrors = 25;
				SettingsStore.StringResourceNameMask = "res{0}";
				SettingsStore.SystemNamespaces.Clear();
				SettingsStore.SystemNamespaces.Add("Gtk");
				SettingsStore.SystemNamespaces.Add("system");
				SettingsStore.SaveSystemNamespaces();

				SettingsStore.SystemNamespaces.Clear();
				SettingsStore.AutoCc = false;
				using (RegistryKey again = Registry.CurrentUser.OpenSubKey(keyPath, true))
				{
					again.SetValue("AutoCC", true);
					SettingsStore.Registry = again;
				}
			}

			Assert.True(SettingsStore.AutoCc);
			Assert.False(SettingsStore.UseSmartCase);
			Assert.True(SettingsStore.DontPreSelect);
			Assert.Equal(SwitchState.On, SettingsStore.CaseBlockStyle);
			Assert.Equal(ViewMode.Unsorted, SettingsStore.NamespaceSorting);
			Assert.Equal(25, SettingsStore.LimitCmErrors);
			Assert.Equal("res{0}", SettingsStore.StringResourceNameMask);
			Assert.Equal(new[] { "gtk", "system" }, SettingsStore.SystemNamespaces.ToArray());
		}

		[Fact]
		public void AnEmptyKeyGivesTheDefaultsAndAnUnknownEnumNameFallsBack()
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
			{
				key.SetValue("CaseBlockStyle", "Sometimes");
				key.SetValue("NamespaceSorting", "Backwards");
				SettingsStore.SystemNamespaces.Clear();
				SettingsStore.Registry = key;
			}

			Assert.True(SettingsStore.UseSmartCase);
			Assert.False(SettingsStore.AutoCc);
			Assert.True(SettingsStore.AutoCcFull);
			Assert.True(SettingsStore.ShowAllTypes);
			Assert.Equal(SwitchState.Off, SettingsStore.CaseBlockStyle);
			Assert.Equal(ViewMode.Alphabetical, SettingsStore.NamespaceSorting);
			Assert.Equal("str{0}", SettingsStore.StringResourceNameMask);
			Assert.Equal(0, SettingsStore.LimitCmErrors);
			Assert.Equal(new[] { "system", "microsoft", "mono" }, SettingsStore.SystemNamespaces.ToArray());
		}
	}
}
