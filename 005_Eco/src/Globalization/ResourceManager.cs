/*
 * Looks up localized strings per assembly. A caller passes an object or a Type, and the assembly
 * that defines that type selects a ResourceManager from which the key is read. ResManager builds
 * one ResourceManager per assembly on first use and keeps it in a static dictionary. It names the
 * resource base by ResourceNameAttribute when the assembly carries one, and by the assembly's
 * simple name otherwise. The two attribute classes pass their key through ResManager lazily, the
 * first time their text is read, and keep the translated text after that.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using System.Globalization;

using System.ComponentModel;

using Eco.Support;
using System.Runtime.CompilerServices;

namespace Eco.Globalization
{

	/// <summary>
	/// Gives an assembly an alternative resource name 
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceNameAttribute : Attribute
	{
		string resourceName;

		/// <summary>
		/// Applied at assembly level. The value replaces the assembly name as the base name given
		/// to ResourceManager, so it has to name the embedded resources without culture or
		/// extension.
		/// </summary>
		public ResourceNameAttribute(string resourceName)
		{
			this.resourceName = resourceName;
		}

		public string ResourceName
		{
			get { return resourceName; }
		}

	}

	/// <summary>
	/// Internal class, use <code>ResManager.GetString()</code> instead.
	/// </summary>
	/// <remarks>
	/// The ResManager is a store of all resource managers created in the application domain.
	/// <para>The resource managers are stored using the requesting assemblies as keys</para> 
	/// </remarks> 
	public sealed class ResManager
	{
		/// <summary>
		/// Entries are only ever added here, never removed, so each assembly keeps one
		/// ResourceManager for the life of the application domain.
		/// </summary>
		private static readonly Dictionary<Assembly, ResourceManager> assemblyDictionary = new Dictionary<Assembly, ResourceManager>();
		
		private ResManager()
		{
		}

		
		/// <summary>
		/// Returns the cached manager for asm, or creates and caches it on the first request for
		/// that assembly.
		/// </summary>
		private static ResourceManager EnsuredResMgr(Assembly asm)
		{
			ResourceManager resMgr;
			if (!assemblyDictionary.TryGetValue(asm, out resMgr))
			{
				// Look for resource name attribute
				string resourceName = null;
				// Only the first attribute is read; inherited attributes are not searched, and
				// AllowMultiple defaults to false, so at most one can be applied.
				object[] customAttributes = asm.GetCustomAttributes(typeof(ResourceNameAttribute), false);
				if (customAttributes.Length > 0)
					resourceName = ((ResourceNameAttribute)customAttributes[0]).ResourceName;

				// Example: an assembly named Eco.Core without the attribute gets the base name
				// "Eco.Core".
				if (resourceName == null)
					resourceName = asm.GetName().Name;

				// Construction loads nothing. A resource set that does not exist only shows up
				// later, as MissingManifestResourceException from GetString.
				resMgr = new ResourceManager(resourceName, asm);
				assemblyDictionary.Add(asm, resMgr);
			}
			return resMgr;
		}

		/// <summary>
		/// Fetches a resource string either by the key and requsting object
		/// The requesting object is used to find the Assembly and thus the Resource Manager.
		/// The key is used to fetch a string using the resource managers fetching method 
		/// ResourceManager.GetString(key)
		/// </summary>
		/// <param name="requestingObject">An object invoking the resource manager, typically 'this'</param>		///
		/// <param name="key">The requested resource key, eg 'sMyErrorMessage'</param>
		/// <returns>The localized resource string for the given <code>key</code>. If the <code>key</code> does
		/// not map to a resource string then a noticeable replacement string will be returned.</returns>
		public static string GetString(object requestingObject, string key)
		{
			#region Check the parameters for null values...

			if (requestingObject == null)
				throw new ArgumentNullException("requestingObject");

			#endregion

			// A requesting object can sometimes be a type object ...
			Assembly requestingAssembly;
			// A Type picks its own assembly; any other object picks the assembly of its runtime
			// type. So GetString(typeof(Foo), k) and GetString(new Foo(), k) read the same
			// resources.
			Type requestingType = requestingObject as Type;
			if (requestingType != null)
				requestingAssembly = requestingType.Assembly;
			else
				requestingAssembly = requestingObject.GetType().Assembly;

			ResourceManager resMgr = EnsuredResMgr(requestingAssembly);
			// Missing resource manager, this is an internal error in the system ...
			if (resMgr == null)
				return "Resource missing. Cannot translate [" + key + "]";

			string result = null;

			try
			{
				// Uses the current UI culture with fallback to neutral resources. A key found in
				// none of them gives null rather than an exception.
				result = resMgr.GetString(key);
				if (result == null)
				{
					// Example: a missing key "sMissing" in assembly Eco.Core gives "[sMissing -
					// Eco.Core]", a visible marker instead of an empty string.
					result = "[" + key + " - " + requestingAssembly.GetName().Name + "]";
				}
			}
			catch (MissingManifestResourceException)
			{
				// Thrown when no resource set with the base name is embedded for any culture in
				// the fallback chain. The key is still shown so the gap is visible.
				result = "[Missing manifest resource: \"" + key + "\"]";
			}
			// Every path assigns a string, so callers never receive null from this overload.
			return result;
		}

		/// <summary>
		/// Fetches a resource string either by the key and requsting object
		/// The requesting object is used to find the Assembly and thus the Resource Manager.
		/// The key is used to fetch a string using the resource managers fetching method 
		/// ResourceManager.GetString(key)
		/// </summary>
		/// <param name="requestingObject">An object invoking the resource manager, 
		///		typically 'this' or SomeObject.GetType()</param>
		/// <param name="key">The requested resource key, eg 'sMyErrorMessage'</param>
		/// <param name="args">A vararg collection of arguments applied in the resource string
		///	transformation</param>
		/// <returns>The localized resource string for the given <code>key</code> with the
		/// placeholder, "{0} {1} ...", replaced with arguments in the <code>args</code>. 
		/// If the <code>key</code> does not map to a resource string then a noticeable 
		/// replacement string will be returned.</returns>
		public static string GetString(object requestingObject, string key, params object[] args)
		{
			// The lookup runs first; a bracketed marker from a missing key is also passed through
			// formatting.
			string res = GetString(requestingObject, key);
			// Without args the text is returned raw, so braces in it are not treated as
			// placeholders. With args, String.Format throws FormatException when the text names an
			// index past the arguments, for example "{1}" with one argument.
			if (args != null && args.Length > 0)
				return String.Format(CultureInfo.CurrentCulture, res, args);
			return res;
		}

	} // ResManager Singleton class.

	/// <summary>
	/// A <code>LocalizableDescriptionAttribute</code> enables 
	/// attribute localization using a passed in Type to derive 
	/// the actual assembly on which the resources for localization resides.
	/// </summary> 
	///
	/// <remarks>
	/// The passed in Type could be an instance of 'System.Type' or of any other type.
	/// <p>If the paramter is a Type object then this type is used. Otherwise, the
	/// Type of the actual instance is used to derive the assembly.
	/// </remarks> 
	///
	[AttributeUsage( AttributeTargets.All )]
	public class LocalizableDescriptionAttribute : DescriptionAttribute 
	{
		/// <summary>
		/// False until Description is first read; it guards the one-time translation.
		/// </summary>
		private bool localized = false;
		private object m_classType;

		/// <summary>
		/// description is a resource key, not display text. The base class stores it in
		/// DescriptionValue until the first read replaces it.
		/// </summary>
		public LocalizableDescriptionAttribute( Type classType, string description )
			: base(description)
		{
			m_classType = classType;
		}

		public override string Description 
		{
			get 
			{
				if (!localized) 
				{
  		  		// Without a class type, the attribute itself is the requesting object, so the key
  		  		// is looked up in the assembly that defines this attribute class.
  		  		object dummy = m_classType != null?m_classType:this;
					// DescriptionValue is overwritten with the translation. Without the flag, a
					// second read would use the translated text as a key.
					DescriptionValue = ResManager.GetString(dummy, DescriptionValue);
					localized = true;
				}
				return DescriptionValue;
			}
		}

		public object ClassType 
		{
			get { return (m_classType); }
		}

	}

  /// <summary>
  /// A <code>LocalizableCategoryAttribute</code> enables 
  /// attribute localization using a passed in Type to derive 
  /// the actual assembly on which the resources for localization resides.
  /// </summary> 
  ///
  /// <remarks>
  /// The passed in Type could be an instance of 'System.Type' or of any other type.
  /// <p>If the paramter is a Type object then this type is used. Otherwise, the
  /// Type of the actual instance is used to derive the assembly.
  /// </remarks> 
  ///
  [AttributeUsage ( AttributeTargets.All )]
  public class LocalizableCategoryAttribute : CategoryAttribute
  {
    private readonly string m_key;
    /// <summary>
    /// Caches the translation; null means not yet looked up. ResManager.GetString always returns a
    /// string, so the lookup runs once per instance.
    /// </summary>
    private string m_description = null;
		private readonly object m_classType;

    /// <summary>
    /// Uses the parameterless CategoryAttribute constructor. The key is kept separately and looked
    /// up when the base class asks for the localized category.
    /// </summary>
    public LocalizableCategoryAttribute( Type classType, string key )
    {
      m_key = key;
			m_classType = classType;
    }

    /// <summary>
    /// The value passed in by the base class is ignored; the result always comes from m_key.
    /// </summary>
    protected override string GetLocalizedString( string value )
    {
      if( m_description == null )
      {
				object dummy = m_classType != null?m_classType:this;
        m_description = ResManager.GetString( dummy, m_key );
      }
      return m_description;
    }

		public object ClassType 
		{
			get { return (m_classType); }
		}

  }
}
