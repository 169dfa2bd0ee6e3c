/*
 * Implements a LicenseProvider that finds, checks and caches licenses for component types.
 * GetLicense first asks a cache lookup. On a miss it searches a series of sources in a fixed
 * order: license indexes embedded in loaded assemblies, license files in probe directories, the
 * license file embedded in the type's own assembly and, at design time only, license servers. Each
 * candidate passes through SearchLicenseLocations, which verifies it with the assembly's
 * LicenseSigner and holds back trial and low-priority entries for a later pass.
 * GenerateValidLicense then validates the candidate, trying wildcard and fallback licenses when
 * validation fails, and LoadLicense stores the result in static tables shared by all instances.
 * File-based results are watched so that edits to the file evict them. Failure reasons gather in a
 * StringBuilder that ends up in the thrown exception or the debug dialog.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Net;
using System.Web;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Security.Permissions;
using System.Security.Policy;
using System.Security.Cryptography;
using System.Security;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

internal partial class CachingLicenseProvider : LicenseProvider
{
	/// <summary>
	/// Maps a cache key to a validated AppResources. The key is an isolation key followed by either
	/// the type's full name or the assembly's full name plus a suffix. LoadLicense writes entries,
	/// and RemoveCachedLicense, RemoveEquivalentLicenses and ClearAssemblyCache delete them.
	/// </summary>
	private static Hashtable s_validatedLicenses;
	/// <summary>
	/// Holds one LicenseSigner per assembly full name, filled by LoadLicenseStore so each
	/// assembly's signer resource is read once.
	/// </summary>
	private static Hashtable s_ProvidedLicCache;
	private static Hashtable s_eisHelpers;
	/// <summary>
	/// Maps a watched license file path to the cache key loaded from it. Track writes entries and
	/// ClearAssemblyCache reads and removes them.
	/// </summary>
	private static NameValueCollection s_lFilesWatched;
	/// <summary>
	/// Holds one FileSystemWatcher per directory, so a directory is not watched twice and its
	/// watcher stays referenced while events are raised.
	/// </summary>
	private static Hashtable s_FileWatchers;
	/// <summary>
	/// Maps an assembly CodeBase to its deserialized index, which maps type assembly-qualified
	/// names to license XML. GetCachedLicenseFile fills it.
	/// </summary>
	private static Hashtable s_cachedIndex_AssBlobMap;

	/// <summary>
	/// Creates every shared table before any static member can touch them, then initializes
	/// AppResources.
	/// </summary>
	static CachingLicenseProvider()
	{
		 s_validatedLicenses = new Hashtable();
		 s_ProvidedLicCache = new Hashtable();
		 s_eisHelpers = new Hashtable();
		 s_lFilesWatched = new NameValueCollection();
		 s_FileWatchers = new Hashtable();
		 s_cachedIndex_AssBlobMap = new Hashtable();
		
		AppResources.Initialize();
	}

	/// <summary>
	/// Revokes the cached licenses for this type.
	/// </summary>
	/// <param name="type"></param>
	internal static void RemoveCachedLicense(Type type)
	{
		string assemblyName = type.Assembly.FullName;
		// The bare type name is the key LoadLicense builds when no isolation key was found.
		string lic_key = type.FullName;

		// Locking on the provider type serializes these edits with ClearAssemblyCache and
		// RemoveEquivalentLicenses, which take the same lock.
		lock (typeof(CachingLicenseProvider))
		{
			if ( s_validatedLicenses[lic_key] != null ) 
			{
				s_validatedLicenses.Remove(lic_key);
			}

			// This key form uses the type's own assembly name as the isolation key. Entries stored
			// under any other isolation key are not removed here.
			lic_key = assemblyName + type.FullName; 
			if ( s_validatedLicenses[lic_key] != null ) 
			{
				s_validatedLicenses.Remove(lic_key);
			}
			
			// This matches LoadLicense's assembly-wide key form, which combines an isolation key,
			// the assembly full name and the same suffix.
			lic_key = assemblyName + type.Assembly.FullName + ResourceStrings.Get("ᒗᒓ");
			
			if ( s_validatedLicenses[lic_key] != null )
			{
				s_validatedLicenses.Remove(lic_key);
			}
		}

	}

	/// <summary>
	/// Revokes the cached licenses that are equivalent to the given license.
	/// </summary>
	/// <param name="dLicense"></param>
	internal static void RemoveEquivalentLicenses( AppResources dLicense )
	{
		lock (typeof(CachingLicenseProvider))
		{
			// The keys are copied into an ArrayList first, because removing from a Hashtable while
			// enumerating its live key collection throws.
			foreach ( object key in new ArrayList(s_validatedLicenses.Keys) )
			{
				AppResources dLic = (AppResources)s_validatedLicenses[key];
				// Two licenses count as equivalent when they share both a serial number and the
				// file path of their collection.
				if ( dLic.GetSerialNumber() == dLicense.GetSerialNumber() && dLic.GetCollection().GetFilePath() == dLicense.GetCollection().GetFilePath() )
				{
					s_validatedLicenses.Remove(key);
				}
			}
		}
	}

	/// <summary>
	/// Gets a license from the LicenseProvider.
	/// </summary>
	/// <param name="context"></param>
	/// <param name="type"></param>
	/// <param name="instance"></param>
	/// <param name="allowExceptions"></param>
	/// <returns></returns>
	[DebuggerHidden]
	public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
	{
		if ( type == null )
		{
			throw new ArgumentNullException(ResourceStrings.Get("ᓝᓢᓙᓎ"));
		}

		// Every failed location appends a reason here. At the end the text becomes part of the
		// LicenseException message or the debug dialog.
		StringBuilder errorBuilder = new StringBuilder();
		CultureInfo ic = null;

		LicenseContextWrapper currentContext = new LicenseContextWrapper(context);
		try
		{

			// The UI culture is switched here and restored in the finally block at the end of the
			// method, whichever path returns or throws.
			ic = LicenseBase.ChangeLicensedUICulture(); 

			LicenseSigner lic_ass = null;

			// A cache hit returns before any lock, file access or signature check.
			AppResources l = CacheLookUp(currentContext, type, instance);
			if ( l != null )
			{
				return l;
			}

			// Locking on the Type object serializes searches for the same type, while searches for
			// different types can run at the same time.
			lock (type)
			{

				// LoadLicenseStore throws when the assembly has no signer resource. The outer
				// catch then turns that into the allowExceptions handling.
				lic_ass = LoadLicenseStore(type);

				// SearchLicenseLocations adds deferred trial and low-priority candidates to blist
				// while isMostSpecific is false. They are tried after every probe file has been
				// searched.
				ArrayList blist = new ArrayList();

				// The first source is the license indexes embedded in every loaded assembly.
				AppResources license = GetCachedLicenseFile(currentContext, type, instance, lic_ass, blist, errorBuilder);
				if ( license != null )
				{
					return license;
				}


				StringEnumerator enumerator = GetBlobLocations(currentContext, type).GetEnumerator();
				
				while (enumerator.MoveNext())
				{
					string s = enumerator.Current;
					
					StringCollection resources = null;
					try
					{
						// Directory.GetFiles throws when a directory cannot be listed. That
						// directory is reported and skipped instead of ending the search.
						resources = GetResourceNames(s);
					}
					catch ( Exception e )
					{
						errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓎᓊᓛᓌᓑᒹᓊᓝᓑ"), new object[] { s, AboutDialog.GetErrorMessage(e) }));
						errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
						continue;
					}

					if ( resources.Count == 0 )
					{
						errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒷᓘᒵᓒᓌᓎᓗᓜᓎᓜᒯᓘᓞᓗᓍ"), new object[] { s }));
						errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
						continue;
					}

                    
					foreach (string resName in resources)
					{

						ConfigCollection bl = null;

						try
						{
							bl = new ConfigCollection(resName, true);
						}
						catch ( Exception e )
						{
							errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒮᓛᓛᓘᓛᒵᓘᓊᓍᓒᓗᓐᒹᓊᓌᓔ"), new object[] { resName, AboutDialog.GetErrorMessage(e) }));
							errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
							continue;
						}

						license = SearchLicenseLocations(currentContext, type, instance, bl, lic_ass, false, blist, errorBuilder);
						
						if (license != null)
						{
							return license;
						}
					}
				}

				// This second pass gives the deferred candidates their chance, with isMostSpecific
				// true so that locked trials still go last.
				license = SearchLicenseLocations(currentContext, type, instance, blist, lic_ass, true, null, errorBuilder);
				if ( license != null )
				{
					return license;
				}
				
				//search the licenses embedded in the assembly.
				ConfigCollection s_obj = LoadLicenseFile(type);
				blist.Clear();
				if ( s_obj != null )
				{
					license = SearchLicenseLocations(currentContext, type, instance, s_obj, lic_ass, false, blist, errorBuilder);
					if ( license != null )
					{
						return license;
					}
					license = SearchLicenseLocations(currentContext, type, instance, blist, lic_ass, true, null, errorBuilder);
					if ( license != null )
					{
						return license;
					}
				}
				
				// License servers are contacted only at design time and only when not unattended,
				// because that path may ask the user about retrying.
				if ( !currentContext.IsRuntime() && !AppResources.IsUnattended())
				{

					foreach ( string blobUri in GetLicenseServers(currentContext, type) )
					{
							try 
							{
								string verificationResult = null;

								// Entries come from GetLicenseServers as "U" or "U,K". For "U,K",
								// Url becomes U and K is passed as the first argument of Verify.
								int cmaIndex = blobUri.IndexOf(',');

								string culture = (cmaIndex == -1) ? null : blobUri.Substring(cmaIndex + 1);

                
								LicenseServerProxy ls = new LicenseServerProxy();
								ls.Url = (cmaIndex == -1) ? blobUri : blobUri.Substring(0, cmaIndex);
								ls.Proxy = AppResources.GetProxy();
                
								ls.licenseCultureSoapHeaderValue = new Elrora.Licensing.ExternalLicenseServer.LicenseCultureSoapHeader();
								ls.licenseCultureSoapHeaderValue.CultureName = CultureInfo.CurrentUICulture.Name;
                
								bool isRetry = false;
                
								do
								{
									isRetry = false;
									try 
									{
										try 
										{
											// Verify receives the key text, the simple name of the
											// type's assembly and the system id, and returns
											// license XML.
											verificationResult = ls.Verify(culture,
								                                            type.Assembly.GetName().Name, BuildInfo.GetInstance().GetSystemId());
										}
										catch ( SoapException )
										{
											ls.Proxy = GlobalProxySelection.GetEmptyWebProxy();

											verificationResult = ls.Verify(culture,
                                                                    type.Assembly.GetName().Name, BuildInfo.GetInstance().GetSystemId());

										}
									}
									catch ( Exception e)
									{
										// When the user chooses to retry, the do loop repeats the
										// whole Verify attempt with the current proxy setting.
										isRetry = ErrorReporter.AskRetry(null, e, ls.Url );
										if ( !isRetry )
										{
                                            errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒰᓎᓝᒽᓛᓒᓊᓕᒯᓊᓒᓕᓞᓛᓎ"), new object[] { AboutDialog.GetErrorMessage(e) }));
											errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
											continue;
										}
									}
								} while ( isRetry );

								ConfigCollection bl = new ConfigCollection();
								bl.LoadFromXml(verificationResult);

								//keep a local copy of the downloaded licenses
								try 
								{
									string localUri = ResourceStrings.Get("ᒪᓞᓝᓘᒽᓛᓒᓊᓕᒵᓒᓌᓎᓗᓜᓎᒗᓕᓒᓌ");

									// A location named by the server takes precedence. Otherwise
									// an exported collection is placed under the application data
									// directory.
									if ( bl.GetExtra()[ResourceStrings.Get("ᒼᓞᓐᓐᓎᓜᓝᓎᓍᒼᓊᓟᓎᒵᓘᓌᓊᓝᓒᓘᓗ")] != null )
									{
										localUri = bl.GetExtra()[ResourceStrings.Get("ᒼᓞᓐᓐᓎᓜᓝᓎᓍᒼᓊᓟᓎᒵᓘᓌᓊᓝᓒᓘᓗ")];
									}
									else if ( bl.IsExported() )
									{
										localUri = Path.Combine(AppResources.GetApplicationDataDirectory(), localUri);
									}
									
									// Path.Combine keeps a rooted localUri unchanged and resolves
									// a relative one against the application base directory.
									string cacheLocation = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, localUri));
									// The file is written only inside the base directory or the
									// application data directory. For example, a location of
									// "..\x" resolves outside both and is not saved.
									if ( IsUnderDirectory(cacheLocation, AppDomain.CurrentDomain.BaseDirectory) 
										|| IsUnderDirectory(cacheLocation, AppResources.GetApplicationDataDirectory()) )
									{
										bl.filePath = cacheLocation;
										bl.SaveToFileWithFallback(cacheLocation, true);
									}
								}
								catch { }
								license = SearchLicenseLocations(currentContext, type, instance, bl, lic_ass, true, null, errorBuilder);
								if ( license != null ) 
								{
									// The returned instance goes through LoadLicense again, so it
									// is cached, tracked and initialized under this type's key.
									return LoadLicense( currentContext, type, instance, license );
								}
							}
							catch ( Exception e )
							{
                                // The inner exception is reported when present, because a proxy
                                // call often wraps the real cause.
                                errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒰᓎᓝᒽᓛᓒᓊᓕᒾᓗᓎᓡᓙᓎᓌᓝᓎᓍᒯᓊᓒᓕᓞᓛᓎ"), new object[] { AboutDialog.GetErrorMessage(e.InnerException == null ? e : e.InnerException) }));
								errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
							}
					}

				}
			}
		}
		catch ( Exception e )
		{
			// With allowExceptions false, any failure in the search becomes a null return.
			// Otherwise a debug-mode dialog may appear before the LicenseException is thrown.
			if ( allowExceptions )
			{
				AboutInfo dLic = SupportInfoAttribute.GetSupportInfo(type);
				if ( dLic.DebugMode && !AppResources.IsWebApplication() && !AboutDialog.SuppressDialog() )
				{
					AboutDialog.ShowLicensedAbout(currentContext, type, instance, Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒾᓗᓎᓡᓙᓎᓌᓝᓎᓍᒿᓊᓕᓒᓍᓊᓝᓎ"), new object[] { e.Message, errorBuilder.ToString() }));
				}

				throw new LicenseException(type, instance, Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒾᓗᓎᓡᓙᓎᓌᓝᓎᓍᒮᓛᓛᓘᓛᒿᓊᓕᓒᓍᓊᓝᓎ"), new object[] { type.Name, dLic.ProductName, dLic.Company, dLic.Phone, dLic.Website, e.Message }), e);
			}
			else
			{
				return null;
			}
		}
		finally
		{
			LicenseBase.RestoreLicensedCulture(ic);
		}

		// This is reached only when every source was exhausted without a license and no exception
		// escaped.
		if ( allowExceptions )
		{
			AboutInfo dLic = SupportInfoAttribute.GetSupportInfo(type);
			// Unlike the exception path, this dialog is also suppressed at runtime.
			if ( dLic.DebugMode && !AppResources.IsWebApplication() && !AboutDialog.SuppressDialog() && !currentContext.IsRuntime() )
			{
				AboutDialog.ShowLicensedAbout(currentContext, type, instance, errorBuilder.ToString());
			}
			throw new LicenseException(type, instance, Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒷᓘᒵᓒᓌᓎᓗᓜᓎᒮᓡ"), new object[] { type.Name, dLic.ProductName, dLic.Company, dLic.Phone, dLic.Website, errorBuilder.ToString() }));
		}
		return null;
	}

	
	/// <summary>
	/// Tells whether fullPath lies strictly inside directory, comparing case-insensitively. Adding
	/// the trailing separator stops C:\App from matching C:\AppData\x. A null or empty directory
	/// gives false.
	/// </summary>
	private static bool IsUnderDirectory(string fullPath, string directory)
	{
		if ( String.IsNullOrEmpty(directory) )
		{
			return false;
		}
		string root = Path.GetFullPath(directory);
		if ( !root.EndsWith(Path.DirectorySeparatorChar.ToString()) )
		{
			root = root + Path.DirectorySeparatorChar;
		}
		return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// licenseLocations is either a ConfigCollection, which is filtered to the entries tagged with
	/// the type's full name, or a plain list of AppResources deferred by an earlier pass. With
	/// isMostSpecific false and a list supplied, trial or low-priority entries that are not
	/// unlocked are deferred to lowerPriorityLocations. With isMostSpecific true, locked trials are
	/// held in tmp and tried only after every other entry. The first license that
	/// GenerateValidLicense accepts is returned.
	/// </summary>
	private AppResources SearchLicenseLocations( LicenseContext currentContext, Type type, object instance, ICollection licenseLocations, LicenseSigner signer, bool isMostSpecific, ArrayList lowerPriorityLocations, StringBuilder errorBuilder)
	{
		if ( licenseLocations is ConfigCollection )
		{
			// When the collection carries this extra entry, its value is checked with File.Exists,
			// and the whole collection is skipped if that file is gone.
			if ( ((ConfigCollection)licenseLocations).GetExtra()[ ResourceStrings.Get("ᒸᓛᓒᓐᓒᓗᓊᓕᒵᓘᓌᓊᓝᓒᓘᓗ") ] != null )
			{
				try
				{
					if ( ! File.Exists(((ConfigCollection)licenseLocations).GetExtra()[ ResourceStrings.Get("ᒸᓛᓒᓐᓒᓗᓊᓕᒵᓘᓌᓊᓝᓒᓘᓗ") ]) )
					{
						return null;
					}
				} 
				catch { }
			}
		}

		ArrayList tmp = new ArrayList();

		if ( licenseLocations is ConfigCollection )
		{
			string collectionPath = ((ConfigCollection)licenseLocations).GetFilePath();
			// From here on licenseLocations holds only the entries tagged for this type. An empty
			// result is recorded as an error.
			licenseLocations = ((ConfigCollection)licenseLocations).FindItemsByTag(type.FullName);
			if ( licenseLocations.Count == 0 )
			{
				errorBuilder.Append( Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒷᓘᒬᓘᓖᓙᓘᓗᓎᓗᓝᒲᓗᒵᓒᓌᓎᓗᓜᓎ"), new object[] { type.FullName, collectionPath }) );
				errorBuilder.Append( ResourceStrings.Get("ᑶᑳᑶᑳ") );
				return null;
			}

		}

		foreach ( AppResources dl in licenseLocations )
		{
			// Entries whose signature the assembly's signer rejects are reported and never
			// validated.
			if ( signer.VerifyLicense(dl) )
			{
				// Trial licenses are refused when unattended, so a silent run cannot start a
				// trial.
				if ( dl.IsTrial() && AppResources.IsUnattended() )
				{
                    errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒼᓔᓒᓙᒽᓛᓒᓊᓕ"), new object[] { dl.GetCollection().GetFilePath() }));
					errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
                    continue;
				}

				if ( (dl.IsLowPriority() && !isMostSpecific) || dl.IsTrial() )
				{
					if ( lowerPriorityLocations != null && ! dl.IsUnlocked() )
					{
						if ( isMostSpecific && dl.IsTrial() )
						{
							tmp.Add( dl );
							continue;
						} 
						if ( lowerPriorityLocations == null )
						{
							continue;
						}
						lowerPriorityLocations.Add( dl );
						continue;
					}
				}

				// This branch is reached when no deferral list was given. With isMostSpecific
				// true, a locked trial is still held back until the non-trial entries have been
				// tried.
				if ( dl.IsTrial() )
				{
					if ( isMostSpecific && ! dl.IsUnlocked() )
					{
						tmp.Add( dl );
						continue;
					}
				}

				AppResources license = GenerateValidLicense(dl, currentContext, type, instance, signer, errorBuilder);

				if ( license != null )
				{
					return license;
				}
			}
			else
			{
				errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓊᓝᓞᓛᓎᒲᓗ"), new object[] { dl.GetCollection().GetFilePath() }));
				errorBuilder.Append( ResourceStrings.Get("ᑶᑳᑶᑳ") );
			}
		}

		// Trying locked trials last means a full or unlocked license in the same set always wins.
		if ( ( isMostSpecific ) && ( tmp.Count > 0 ) )
		{
			foreach ( AppResources dl in tmp )
			{
				AppResources license = GenerateValidLicense(dl, currentContext, type, instance, signer, errorBuilder);

				if ( license != null )
				{
					return license;
				}
			}
		}

		return null;		//Did not find a valid license for this location
	}

	/// <summary>
	/// The signer is attached to the license and its collection before Validate, which may need it.
	/// On failure, the wildcard path is tried first and then the fallback chain. Each fallback is
	/// verified by the signer and recursed into.
	/// </summary>
	private AppResources GenerateValidLicense( AppResources dl, LicenseContext currentContext, Type type, object instance, LicenseSigner signer, StringBuilder errorBuilder)
	{
		dl.Signer = signer;
        dl.GetCollection().owner = signer;

		if ( dl.Validate( currentContext, type, instance, true ) )
		{
			return ( LoadLicense( currentContext, type, instance, dl ) as AppResources );
		}
		else
		{
			AppResources license = GetWildCardLicense(dl, signer, currentContext, type, instance, errorBuilder);
			if ( license != null )
			{
				return license;
			}

			if ( dl.GetFallback() != null )
			{
				if ( signer.VerifyLicense(dl.GetFallback()) )
				{
					AppResources wc = GenerateValidLicense( dl.GetFallback(), currentContext, type, instance, signer, errorBuilder);
					if ( wc != null )
					{
						return wc;
					}
				}
				else
				{
					errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒲᓗᓟᓊᓕᓒᓍᒼᓒᓐᓗᓊᓝᓞᓛᓎᒲᓗ"), new object[] { dl.GetCollection().GetFilePath() }));
					errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
				}
			}
			else
			{
				// This message is written only when validation, the wildcard and the fallback all
				// had nothing to offer because no fallback exists.
				errorBuilder.Append(Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒬᓘᓞᓕᓍᒷᓘᓝᒿᓊᓕᓒᓍᓊᓝᓎ"), new object[] { dl.GetCollection().GetFilePath(), dl.GetProductName(), dl.GetEdition() }));
				errorBuilder.Append(ResourceStrings.Get("ᑶᑳᑶᑳ"));
			}
		}
		return null;
	}


	/// <summary>
	/// Loads the collection named by the wildcard path with dl's own signer and searches it in two
	/// passes, exactly like GetLicense does. The first pass defers entries, and the second tries
	/// the deferred ones as most specific.
	/// </summary>
	private AppResources GetWildCardLicense(AppResources dl, LicenseSigner signer, LicenseContext currentContext, Type type, object instance, StringBuilder errorBuilder)
	{
		if ( dl.GetWildcardPath() != null )
		{
			ConfigCollection wildCard = new ConfigCollection(dl.GetWildcardPath(),true);
			wildCard.owner = dl.GetSigner();

			ArrayList lowerPriority = new ArrayList();
			AppResources license = SearchLicenseLocations(currentContext, type, instance, wildCard, dl.GetSigner(), false, lowerPriority, errorBuilder);
			if ( license != null )
			{
				return license;
			}
			return SearchLicenseLocations(currentContext, type, instance, lowerPriority, dl.GetSigner(), true, null, errorBuilder);
		}
		return null;
	}


	

	/// <summary>
	/// Builds the cache key, stores the license, watches its file, and saves the key at design
	/// time. It then runs the license's load and initializer hooks and returns GetLicenseInstance.
	/// </summary>
	private License LoadLicense(LicenseContext dsignTimeContext, Type type, object instance, AppResources licenseToValidate)
	{
		SupportInfoProvider assemblyLoadedFrom = SupportInfoProvider.CreateProvider(type.Assembly);

		string isolationKey = null;
		string cKey = null;

		if ( assemblyLoadedFrom != null )
		{
			if ( assemblyLoadedFrom.ProvidesIsolationHelp )
			{
				isolationKey = assemblyLoadedFrom.GetIsolationKey( type, instance );
			}
		}

		// Without a helper-provided key, the instance's assembly name isolates the cache entry. A
		// null instance gives a null key, and the concatenation then starts with the type name
		// alone.
		if ( isolationKey == null )
		{
			isolationKey = ( instance == null ) ? null : instance.GetType().Assembly.FullName;
		}

		// Licenses carrying this property are cached once per assembly rather than per type. The
		// same key shape is cleared in RemoveCachedLicense.
		if ( licenseToValidate.GetProperties().Contains(ResourceStrings.Get("ᒓ")) )
		{
			cKey = isolationKey + type.Assembly.FullName + ResourceStrings.Get("ᒗᒓ");
		}
		else
		{
			cKey = isolationKey + type.FullName; 
		}
	
		s_validatedLicenses[cKey] = licenseToValidate;

		// Embedded licenses and entries whose path starts with the prefix GetResourceNames adds to
		// isolated-storage items have no watchable file, so only plain disk files are tracked.
		if ( ! licenseToValidate.IsEmbedded() && ( licenseToValidate.GetCollection().GetFilePath() != null && ! licenseToValidate.GetCollection().GetFilePath().StartsWith(ResourceStrings.Get("ᓒᓜᓘᓕᓊᓝᓎᓍᒣ"))) )
		{
			Track(cKey,licenseToValidate.GetCollection().GetFilePath());
		}

		if ( dsignTimeContext.UsageMode == LicenseUsageMode.Designtime && !licenseToValidate.IsTrial() )
		{
			// Trial keys are never saved into the design-time context, so only a full license key
			// is carried forward.
			dsignTimeContext.SetSavedLicenseKey( type, licenseToValidate.LicenseKey);
		}

		licenseToValidate.OnLoaded();

		licenseToValidate.GetInitializer().Initialize(dsignTimeContext,type,instance);

		AppResources returnLicense = licenseToValidate.GetLicenseInstance();	

		return returnLicense;
	}

	/// <summary>
	/// Reads the license signer embedded with this type's assembly.
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	internal static LicenseSigner LoadLicenseStore(Type type)
	{
		LicenseSigner resultLicense = null; 

		// A signer already built for this assembly is reused without another resource read.
		resultLicense = s_ProvidedLicCache[type.Assembly.FullName] as LicenseSigner;

		if ( resultLicense != null  )
		{
			return resultLicense;
		}

		string resName = null;

		// The stream is disposed when the using block ends, so LicenseSigner must read everything
		// it needs inside its constructor.
		using (Stream resourceIn = GetResourceStream(type, type.Assembly.GetName().Name + ResourceStrings.Get("ᒗᓙᓕᓜᓔ"), out resName))
		{
			try
			{
				if ( resourceIn != null )
				{
					resultLicense = new LicenseSigner(resourceIn);
				}
			}
			catch { /* Thrown after the internal catch */}
		}
		
		if ( resultLicense == null )
		{
			throw new LicenseException(type, null, Localizer.GetDefault().FormatString(ResourceStrings.Get("ᒮᓈᒷᓘᒹᓞᓋᓕᓒᓌᒴᓎᓢ"), new object[] { type.Assembly.GetName().Name, type.Namespace, type.Assembly.GetName().Name }) );
		}

		s_ProvidedLicCache[type.Assembly.FullName] = resultLicense;

		return resultLicense;
	}

	/// <summary>
	/// Probes manifest resource names built from namespace prefixes. For namespace A.B.C and blob X
	/// it tries A.B.C.X and then A.X, and the bare X is tried when the prefix becomes empty. If all
	/// fail, it scans every resource name. The first name ending with blobName is returned;
	/// otherwise the last name ending with the same extension is returned. fullQualifiedName
	/// receives the name used.
	/// </summary>
	private static Stream GetResourceStream(Type type, string blobName, out string fullQualifiedName)
	{
		string fqn = type.Namespace;
		string fqName = blobName;
		fullQualifiedName = null;

		if ( fqn == null )
		{
			fqn = ResourceStrings.Get("");
		}

		while ( true )
		{
			if ( fqn.Length > 0 )
			{
				fqName = fqn + '.' + blobName;
			}
			else
			{
				fqName = blobName;
			}

			Stream attempt = type.Assembly.GetManifestResourceStream(fqName);
			
			if ( attempt != null )
			{
				fullQualifiedName = fqName;
				return attempt;
			}
			
			if ( fqn.Length == 0 )
			{
				break;
			}

			// Cutting at the first dot jumps straight from the full namespace to its first
			// segment, skipping the middle prefixes.
			int dotIndex = fqn.IndexOf('.');
			if ( dotIndex > -1 )
			{
				fqn = fqn.Substring(0, dotIndex ); 
			} 
			else 
			{
				fqn = ResourceStrings.Get("");
			}
			
		}

		Stream resourduceIn = null;
		Stream blobStream = null;

		string targetExt = Path.GetExtension(blobName);

		try
		{
			foreach ( string resName in type.Assembly.GetManifestResourceNames() )
			{
				if ( resName.EndsWith(blobName) )
				{
					blobStream = type.Assembly.GetManifestResourceStream(resName);
					fullQualifiedName = resName;
					return blobStream;
				} 
				else if ( resName.EndsWith(targetExt) )
				{
					resourduceIn =  type.Assembly.GetManifestResourceStream(resName);
					blobStream = resourduceIn;
					fullQualifiedName = resName;
				}
			}
		}
		finally
		{
			// When an exact match is returned, any earlier extension-only match is closed here.
			if ( resourduceIn != null )
			{
				if ( resourduceIn != blobStream )
				{
					resourduceIn.Close();
				}
			}		
		}
		
		return resourduceIn;
	}

	
	/// <summary>
	/// Reads the license file embedded in the type's assembly.
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	internal static ConfigCollection LoadLicenseFile(Type type)
	{
		string indexName;
		// The embedded license file is located through the same namespace probing used for the
		// signer.
		using (Stream indexIn = GetResourceStream(type, ResourceStrings.Get("ᓛᓞᓗᓝᓒᓖᓎᒗᓕᓒᓌ"), out indexName ) )
		{

			if ( indexIn != null )
			{
				StreamReader idxReader = new StreamReader(indexIn);
				string dIdx = idxReader.ReadToEnd();
				idxReader.Close();

				ConfigCollection nLic = new ConfigCollection();
				nLic.LoadFromXml(dIdx);
				// The collection is marked read-only and each entry embedded, so LoadLicense will
				// not set up a file watch for them.
				nLic.readOnly = true;

				foreach ( AppResources license in nLic )
				{
					license.SetEmbedded(true);
				}

				// The override path sits next to the assembly file and ends with a hash derived
				// from the namespace. A file placed there, or at that path in isolated storage, is
				// loaded into the same collection.
				nLic.filePath = 
						new Uri(type.Assembly.CodeBase).LocalPath + 
						ResourceStrings.Get("ᒗᓕᓒᓌᓎᓗᓜᓎᓜᒗ") +
						LicenseBase.UnsignedHash( type.Namespace).GetHashCode().ToString(ResourceStrings.Get("ᓁ"), CultureInfo.InvariantCulture);

				if ( File.Exists(nLic.filePath) || ConfigCollection.StorageFileExists(nLic.filePath) )
				{
					nLic.LoadWithFallback( nLic.filePath, true);
				}

				return nLic;
			}
		}

		return null;
	}



	/// <summary>
	/// Gets the license server addresses declared by attributes and in the registry.
	/// </summary>
	/// <param name="currentContext"></param>
	/// <param name="type"></param>
	/// <returns></returns>
	internal StringCollection GetLicenseServers(LicenseContext currentContext, Type type)
	{
		StringCollection blobLocations = new StringCollection();

		// Attribute entries come first, as "Uri,Key" when a key is given. After them come registry
		// entries from the current user hive and then the local machine hive.
		LicenseSearchAttribute[] blobList = Attribute.GetCustomAttributes(type.Assembly, typeof(LicenseSearchAttribute),true) as LicenseSearchAttribute[];

		foreach ( LicenseSearchAttribute blb in blobList )
		{
			if ( blb.Key != null && blb.Key.Length > 0 )
			{
				blobLocations.Add(blb.Uri + ',' + blb.Key);
			}
			else
			{
				blobLocations.Add(blb.Uri);
			}
		}
        
		RegistryKey softwareKey = null;
        
		try 
		{
			string product = ResourceStrings.Get("");

			AssemblyProductAttribute p = Attribute.GetCustomAttribute( type.Assembly, typeof(System.Reflection.AssemblyProductAttribute), true) as System.Reflection.AssemblyProductAttribute;
					
			if ( p != null )
			{
				product = p.Product;
			}
			else
			{
				product = type.Assembly.GetName().Name;
			}
					
			// The subkey path ends with the product name from AssemblyProductAttribute or, lacking
			// one, the assembly's simple name.
			softwareKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.Get("ᒼᓘᓏᓝᓠᓊᓛᓎᓅᓁᓑᓎᓘᓅᒵᓒᓌᓎᓗᓜᓒᓗᓐᓅ") + product);

			if ( softwareKey != null )
			{

				foreach ( string ssKeyName in softwareKey.GetSubKeyNames() )
				{
					if ( ssKeyName.StartsWith(ResourceStrings.Get("ᒽᓛᓒᓊᓕᒼᓎᓛᓟᓎᓛ")) )
					{
						RegistryKey licKey = softwareKey.OpenSubKey(ssKeyName);
						try
						{
							// The default value holds the address. A named value, when present, is
							// appended after a comma in the same form the attributes use.
							string blobUri = licKey.GetValue(null) as string;
							if ( licKey.GetValue(ResourceStrings.Get("ᒮᓡᓝᓛᓊ")) != null )
							{
								blobUri = blobUri + ',' + ( licKey.GetValue(ResourceStrings.Get("ᒮᓡᓝᓛᓊ")) as string );
							}
							blobLocations.Add(blobUri);
						}
						finally
						{
							if ( licKey != null )
							{
								licKey.Dispose();
							}
						}
					}
				}

				softwareKey.Close();
				softwareKey = null;
			}


			softwareKey = Registry.LocalMachine.OpenSubKey(ResourceStrings.Get("ᒼᓘᓏᓝᓠᓊᓛᓎᓅᓁᓑᓎᓘᓅᒵᓒᓌᓎᓗᓜᓒᓗᓐᓅ") + product);

			if ( softwareKey != null )
			{

				foreach ( string ssKeyName in softwareKey.GetSubKeyNames() )
				{
					if ( ssKeyName.StartsWith(ResourceStrings.Get("ᒽᓛᓒᓊᓕᒼᓎᓛᓟᓎᓛ")) )
					{
						RegistryKey licKey = softwareKey.OpenSubKey(ssKeyName);
						try
						{
							string blobUri = licKey.GetValue(null) as string;
							if ( licKey.GetValue(ResourceStrings.Get("ᒮᓡᓝᓛᓊ")) != null )
							{
								blobUri = blobUri + ',' + ( licKey.GetValue(ResourceStrings.Get("ᒮᓡᓝᓛᓊ")) as string );
							}
							blobLocations.Add(blobUri);
						}
						finally
						{
							if ( licKey != null )
							{
								licKey.Dispose();
							}
						}
					}
				}

				softwareKey.Close();
				softwareKey = null;
			}
		}
		catch { }
		finally
		{
			if ( softwareKey != null )
			{
				softwareKey.Close();
			}
		}
        
		return blobLocations;
	}



	/// <summary>
	/// Lists license files in a directory. Matching disk files are found first. Entries of the same
	/// name in isolated storage, under a hashed form of the parent path, are moved to the front
	/// with a prefix. Anything without an accepted extension is then dropped. Directory.GetFiles
	/// throws for a missing directory, and the caller catches that.
	/// </summary>
	private StringCollection GetResourceNames(string directory)
	{
		StringCollection reses = new StringCollection();
        
		reses.AddRange( Directory.GetFiles(directory, ResourceStrings.Get("ᒓᒗᒵᒲᒬ")) );

		try
		{
			IsolatedStorageFile iStore = ConfigCollection.GetStorage();
			string strandingPath = Path.Combine(ConfigCollection.HashPath(Path.GetDirectoryName(directory)),ResourceStrings.Get("ᒓᒗᒵᒲᒬ"));
			if (ConfigCollection.StorageDirectoryExists(Path.GetDirectoryName(directory)) )
			{
				foreach ( string blbUri in iStore.GetFileNames(strandingPath) )
				{
					string storageStub = Path.Combine(directory, blbUri );
					// A file that exists both on disk and in storage appears once, as the prefixed
					// storage entry at the front, so the storage copy is searched first.
					if ( reses.Contains(storageStub) ) reses.Remove(storageStub);
					reses.Insert(0, ResourceStrings.Get("ᓒᓜᓘᓕᓊᓝᓎᓍᒣ") + storageStub );
				}
			}
		} 
		catch {}

        

		for ( int i = 0; i < reses.Count; i++ )
		{
			if ( ! reses[i].ToLower(CultureInfo.InvariantCulture).EndsWith(ResourceStrings.Get("ᒗᓕᓒᓌ")) 
				&& ! reses[i].ToLower(CultureInfo.InstalledUICulture).EndsWith(ResourceStrings.Get("ᒗᓕᓒᓌᒗᓡᓖᓕ")) )
			{
				reses.RemoveAt(i);
				// Stepping i back after RemoveAt keeps the loop on the element that slid into the
				// removed slot.
				i--;
			}
		}

		
		return reses;
	}


	/// <summary>
	/// Returns the probe directories in search order. AddLocation drops duplicates, null values and
	/// directories that do not exist, so earlier sources keep their priority.
	/// </summary>
	private StringCollection GetBlobLocations(LicenseContext currentContext, Type type)
	{
		StringCollection blobLocations = new StringCollection();

		if (currentContext == null)
			return null;
		if (type == null)
			return null;

		// add the dynamic base
		AddLocation(blobLocations, AppDomain.CurrentDomain.SetupInformation.DynamicBase);

		// if we are IDE, then we need to add the project directory as well
		if (currentContext.UsageMode == LicenseUsageMode.Designtime)
		{
			// to get the project directory, we need to use ITypeResolutionService and give it our
			// type to get the assembly path.
			ITypeResolutionService iTr;
			
			iTr = currentContext.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
			if (iTr != null)
			{
				// add assembly path
				AddLocation(blobLocations, Path.GetDirectoryName(iTr.GetPathOfAssembly(type.Assembly.GetName())));
				// now entry assembly
				if (Assembly.GetEntryAssembly() != null)
					AddLocation(blobLocations, Path.GetDirectoryName(iTr.GetPathOfAssembly(Assembly.GetEntryAssembly().GetName())));
				// and lastly calling.
				if (Assembly.GetCallingAssembly() != null)
					AddLocation(blobLocations, Path.GetDirectoryName(iTr.GetPathOfAssembly(Assembly.GetCallingAssembly().GetName())));
			}
		}

		// try base assembly directory
		if (!(type.Assembly is AssemblyBuilder))
			AddLocation(blobLocations, Path.GetDirectoryName(new Uri(type.Assembly.CodeBase).LocalPath));

		// add entry assembly
		if (Assembly.GetEntryAssembly() != null)
			AddLocation(blobLocations, Path.GetDirectoryName(new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath));
		
		// calling
		if (Assembly.GetCallingAssembly() != null && !(Assembly.GetCallingAssembly() is AssemblyBuilder))
			AddLocation(blobLocations, Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath));
		
		// add assembly resolve path
		AddLocation(blobLocations, AppDomain.CurrentDomain.BaseDirectory);
		AddLocation(blobLocations, AppDomain.CurrentDomain.RelativeSearchPath);
		AddLocation(blobLocations, AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
		AddLocation(blobLocations, AppDomain.CurrentDomain.SetupInformation.CachePath);
		
		// web application?
		try 
		{
			if (AppResources.IsWebApplication())
			{
                // HttpContext.Current can be null outside a request. The catch then skips both web
                // entries.
                AddLocation(blobLocations, HttpContext.Current.Request.PhysicalApplicationPath);
                AddLocation(blobLocations, HttpContext.Current.Request.PhysicalApplicationPath + ResourceStrings.Get("ᓅᓋᓒᓗ"));
			}
		}
		catch {}

		// check for private bin paths...
		if (AppDomain.CurrentDomain.SetupInformation.PrivateBinPath != null)
		{
			// PrivateBinPath is a semicolon-separated list. Relative entries are resolved by
			// GetFullPath in AddLocation.
			foreach(string sPath in AppDomain.CurrentDomain.SetupInformation.PrivateBinPath.Split(new char[] {';'}))
				AddLocation(blobLocations, sPath.Trim());
		}

		if (AppDomain.CurrentDomain.SetupInformation.PrivateBinPathProbe != null)
		{
			foreach(string sPath in AppDomain.CurrentDomain.SetupInformation.PrivateBinPathProbe.Split(new char[] {';'}))
			{
				// Probe entries containing a wildcard are not directories and are skipped.
				if (sPath.IndexOf('*') == -1)
					AddLocation(blobLocations, sPath.Trim());
			}
		}

        foreach (string prefLoc in AppResources.GetAdditionalSearchPaths())
        {
            AddLocation(blobLocations, prefLoc);
        }

        AddLocation(blobLocations, AppResources.GetApplicationDataDirectory());
        
		return blobLocations;
	}


	/// <summary>
	/// Adds specified path to the list of locations to search for licenses, if the directory exists.
	/// </summary>
	/// <param name="arLocations"></param>
	/// <param name="sLocation"></param>
	private void AddLocation(StringCollection arLocations, string sLocation)
	{
		try 
		{
			if (sLocation == null)
				return;

			// For ordinary paths sLower keeps the lower-cased text, so C:\App and c:\app collapse
			// to one entry.
			string sLower = sLocation.ToLower(CultureInfo.InvariantCulture);
			// For locations with this prefix, everything up to the marker character and one
			// following slash or backslash is cut off. The remainder keeps its original casing.
			if (sLocation.StartsWith(ResourceStrings.Get("ᓏᓒᓕᓎᒣ"))) 
			{
				int iStart = sLocation.IndexOf(ResourceStrings.Get("ᒘ"));
				if (iStart == -1)
					iStart = sLocation.IndexOf(ResourceStrings.Get("ᓅ"));
				if (sLocation[iStart + 1] == '/' || sLocation[iStart + 1] == '\\')
					iStart ++;
				
				sLower = sLocation.Substring(iStart + 1);
			}

			// Normalizing and forcing a trailing backslash lets Contains compare entries written
			// in different forms.
			string  path = Path.GetFullPath(sLower);
			if (!path.EndsWith(ResourceStrings.Get("ᓅ")))
				path = path + '\\';

			if (!Directory.Exists(path))
				return;

			if (!arLocations.Contains(path))
				arLocations.Add(path);
		}
		catch { }
	}

	#region Caching support...

	/// <summary>
	/// Handles notifications of file creations or modifications.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	private static void OnNotifyOfFileCreatedOrUpdated(object sender, FileSystemEventArgs args)
	{
		// Any change the watcher reports in a watched directory is passed on. ClearAssemblyCache
		// ignores paths it is not tracking.
		ClearAssemblyCache(args.FullPath);
	}


	/// <summary>
	/// Handles notifications of file name changes.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	private static void OnNotifyOfFileRenamed(object sender, RenamedEventArgs args)
	{
		ClearAssemblyCache(args.FullPath);
	}


	/// <summary>
	/// Clears the cached licenses loaded from this file.
	/// </summary>
	/// <param name="s"></param>
	private static void ClearAssemblyCache(string s)
	{
		// The check outside the lock skips locking for files that were never tracked. The check is
		// repeated under the lock before anything is removed.
		if (s_lFilesWatched[s] == null)
			return; 

		lock (typeof(CachingLicenseProvider))
		{
			if (s_lFilesWatched[s] != null)
			{

				foreach ( string val in s_lFilesWatched.GetValues(s) )
				{
					License exLic = s_validatedLicenses[val] as License;
					if ( exLic != null )
					{
						// Cached licenses are disposed before eviction, and the next GetLicense
						// rebuilds them from the changed file.
						exLic.Dispose();
					}
					s_validatedLicenses.Remove(val);
				}

				s_lFilesWatched.Remove(s);
			}
		}
	}



	/// <summary>
	/// Indicates that the license file has been accessed recently, so the license file should be watched for future updates.
	/// </summary>
	/// <param name="v"></param>
	/// <param name="s"></param>
	static void Track(string v, string s)
	{
		// Watches are set up only on NT platforms. Elsewhere, file-based cache entries are not
		// evicted when the file changes.
		if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
			return;

		lock (typeof(CachingLicenseProvider))
		{

			FileSystemWatcher watcher = s_FileWatchers[Path.GetDirectoryName(s)] as FileSystemWatcher;

			if (watcher == null)
			{
				// A watcher covers only files matching this pattern, in this directory and not its
				// subdirectories.
				watcher = new FileSystemWatcher(Path.GetDirectoryName(s), ResourceStrings.Get("ᒓᒗᓕᓒᓌᒓ"));
				watcher.IncludeSubdirectories = false;
				watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite;
				watcher.Changed += new FileSystemEventHandler(OnNotifyOfFileCreatedOrUpdated);
				watcher.Renamed += new RenamedEventHandler(OnNotifyOfFileRenamed);
				watcher.EnableRaisingEvents = true;
				s_FileWatchers[Path.GetDirectoryName(s)] = watcher;
			}
		}

		// The NameValueCollection indexer replaces any earlier value, so only the most recently
		// tracked key for this file is evicted on change.
		s_lFilesWatched[s] = v;

	}
	
	#endregion


	/// <summary>
	/// Searches license indexes embedded in every loaded, non-dynamic assembly. Each index is
	/// deserialized once per CodeBase and cached. The type is looked up by its assembly-qualified
	/// name, with a version-insensitive match as fallback. A match becomes a collection that is
	/// searched without most-specific priority, deferring entries into the caller's list.
	/// </summary>
	private AppResources GetCachedLicenseFile(LicenseContext currentContext, Type type, object instance, LicenseSigner signer, ArrayList lowerPriorityLocations, StringBuilder errorBuilder)
	{
		foreach ( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
		{
			if ( assembly is AssemblyBuilder )
			{
				continue;
			}

			Hashtable index = null;
			// The last CodeBase segment is URL-decoded, so …/My%20Lib.dll becomes My Lib.dll,
			// which is the base of the index resource name.
			string assemblyFile = HttpUtility.UrlDecode(assembly.CodeBase.Substring(assembly.CodeBase.LastIndexOf('/') + 1));
			index = s_cachedIndex_AssBlobMap[assembly.CodeBase] as Hashtable;

			if ( index == null )
			{
				lock (typeof(CachingLicenseProvider))
				{
					if ( index == null )
					{
						Stream indexStream = assembly.GetManifestResourceStream(assemblyFile + ResourceStrings.Get("ᒗᓕᓒᓌᓎᓗᓜᓎᓜ"));
						if ( indexStream == null )
						{
							// When the exact name is missing, any resource whose name ends with
							// it, compared case-insensitively, is used.
							indexStream = GetResourceByBaseName(assembly, assemblyFile + ResourceStrings.Get("ᒗᓕᓒᓌᓎᓗᓜᓎᓜ"));
						}
						if ( indexStream == null )
						{
							continue;
						}
						try
						{
							// The index must carry the upper-cased file name as its header, or it
							// is ignored. A deserialization error propagates to GetLicense's
							// catch.
							index = LoadDemeanorIndexForAssembly(indexStream, assemblyFile.ToUpper(CultureInfo.InvariantCulture));
							if ( index == null )
							{
								continue;
							}
							s_cachedIndex_AssBlobMap[assembly.CodeBase] = index;
						}
						finally
						{
							indexStream.Close();
						}
					}
				}
			}

			string licenseXml = index[type.AssemblyQualifiedName] as string;
			if ( licenseXml == null )
			{
				licenseXml = FuzzyMatchResource(index, type.AssemblyQualifiedName);
			}

			if ( licenseXml != null )
			{
				ConfigCollection licenses = new ConfigCollection();
				licenses.LoadFromXml(licenseXml);
				// The override path is the assembly file plus a suffix and a hash of the type's
				// assembly-qualified name, formatted with a resource format string.
				licenses.filePath = new Uri(assembly.CodeBase).LocalPath + 
						ResourceStrings.Get("ᒗᓕᓒᓌᓎᓗᓜᓎᓜᒗ") + 
						LicenseBase.UnsignedHash(type.AssemblyQualifiedName).ToString(ResourceStrings.Get("ᓁ"), CultureInfo.InvariantCulture);

				if ( File.Exists(licenses.GetFilePath()) || ConfigCollection.StorageFileExists(licenses.GetFilePath()) )
				{
					// When no override file exists, every entry is marked embedded, so LoadLicense
					// sets up no file watch.
					licenses.LoadWithFallback(licenses.GetFilePath(), true);
				}
				else
				{
					foreach ( AppResources embedded in licenses )
					{
						embedded.SetEmbedded(true);
					}
				}

				AppResources license = SearchLicenseLocations(currentContext, type, instance, licenses, signer, false, lowerPriorityLocations, errorBuilder);
				if ( license != null )
				{
					return license;
				}
			}
		}

		return null;
	}


	/// <summary>
	/// Returns the value of the first key equal to targ after both pass through AmbiguateTypename,
	/// ignoring case. The Hashtable's enumeration order decides between several matches.
	/// </summary>
	private string FuzzyMatchResource(Hashtable resources, string targ)
	{
		targ = AmbiguateTypename(targ);

		foreach(string k in resources.Keys)
		{
			if (String.Compare(AmbiguateTypename(k),targ, true, CultureInfo.InvariantCulture) == 0)
			{
				return resources[k] as string;
			}
		}
	
		return null;
	}
	


	/// <summary>
	/// Cuts one marked segment out of a type name. When the marker sits at index 10 and the next
	/// comma at 20, Remove(8, 12) deletes characters 8 to 19, from two characters before the marker
	/// up to the comma. Without a later comma, everything from two characters before the marker is
	/// dropped.
	/// </summary>
	private string AmbiguateTypename(string s)
	{
		int gInd = s.IndexOf(ResourceStrings.Get("ᒿᓎᓛᓜᓒᓘᓗᒦ"));
		if ( gInd == -1)
		{
			return s;
		}
		int gEndInd = s.IndexOf(',', gInd );

		if ( gEndInd == -1 )
		{
			return s.Substring(0,gInd - 2);
		}

		return s.Remove(gInd - 2, gEndInd - gInd + 2);
		
	}

	/// <summary>
	/// Returns the first manifest resource whose lower-cased name ends with the lower-cased target,
	/// or null when none does.
	/// </summary>
	private Stream GetResourceByBaseName(Assembly ass, string targetResourceName )
	{
		string tRes = targetResourceName.ToLower(CultureInfo.InvariantCulture);

		foreach ( string resName in ass.GetManifestResourceNames() )
		{
			if (resName.ToLower(CultureInfo.InvariantCulture).EndsWith(tRes))
			{
				return ass.GetManifestResourceStream(resName);
			} 
		}
		return null;
	}


	/// <summary>
	/// Expects an object array whose first element is a string equal to assemName and whose second
	/// element is the index Hashtable. Any other shape gives null.
	/// </summary>
	private Hashtable LoadDemeanorIndexForAssembly(Stream s, string assemName)
	{
		IFormatter dFormatter = new BinaryFormatter();
		dFormatter.Binder = new IndexSerializationBinder();
		object obj = dFormatter.Deserialize(s);
		if ( obj is object[] )
		{
			object[] objects = (object[])obj;
			if ( objects[0] is string )
			{
				if ( (string)(objects[0]) == assemName )
				{
					return objects[1] as Hashtable;
				}
			}
		}
		return null;
	}


	/// <summary>
	/// Restricts the license index to the types it is made of.
	/// </summary>
	private sealed class IndexSerializationBinder : SerializationBinder
	{
		/// <summary>
		/// Only Hashtable, object[] and string are resolved, by full type name, whatever assembly
		/// is named. Any other type throws SerializationException and aborts the whole Deserialize
		/// call.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName)
		{
			if ( typeName == typeof(Hashtable).FullName )
			{
				return typeof(Hashtable);
			}
			if ( typeName == typeof(object[]).FullName )
			{
				return typeof(object[]);
			}
			if ( typeName == typeof(string).FullName )
			{
				return typeof(string);
			}
			throw new SerializationException(typeName);
		}
	}


}
