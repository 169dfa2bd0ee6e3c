/*
 * Provides type and assembly helpers: reading a key from an assembly's full name, resolving and
 * instantiating types by name, sorting assemblies into two queues by public key token, and
 * recognising and unwrapping Nullable<T>. Resolving a type by name always throws here, so
 * instantiation succeeds only for types found in the given assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using System.ComponentModel.Design;

namespace Eco.Support {
	public static class TypeSupport {

        public static bool IsRunningInIDE = false;

        public static TimeSpan elapsedTime = default(TimeSpan);
		
		public static string GetAssemblyNameValue(string fullName, string name) {
            // Example: for a full name containing Culture=neutral, asking for Culture returns
            // neutral; a missing key returns an empty string.
            string[] arr1 = fullName.Split(',');
			foreach (string s in arr1) {
				string temp = s.Trim();
				string[] arr2 = temp.Split('=');
				if (arr2.Length == 2 && arr2[0].Trim() == name)
					return arr2[1].Trim();
			}
			return "";
		}

		public static string GetAssemblyNameValue(Assembly assembly, string name) {
			return GetAssemblyNameValue(assembly.FullName, name);
		}

		private static Dictionary<Assembly, Assembly> likelyAssemblies = new Dictionary<Assembly, Assembly>();
		
		public static Type ResolveType(string typeName, ISite site, Type requiredSuperclass) {
            ITypeResolutionService trs = null;
            if (site != null)
                trs = site.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
            // The service is looked up only when a site is given, but the overload called here
            // always throws NotSupportedException.
            return ResolveType(typeName, trs, requiredSuperclass);
		}

		public static Type ResolveType(string typeName, ITypeResolutionService trs, Type requiredSuperclass) {
            throw new NotSupportedException("Can't resolve types in Silverlight");
		}

		public static object GetObjectFromType(Assembly checkFirst, string assemblyName, string typeName, ISite site) {
			Type type = null;
			// Only a type found in checkFirst can be created, because the fallback reaches
			// ResolveType, which throws. Activator.CreateInstance needs a public parameterless
			// constructor.
			type = checkFirst.GetType(typeName);
			if (type == null)
				type = ResolveType(typeName, site, null);
			if (type != null)
				return Activator.CreateInstance(type);
			else {
				throw new NotSupportedException("Activator.CreateInstance(a not available in Can't resolve types in Silverlight");
			}
		}

		private static void EnqueueAssembly(Assembly assembly, Queue<Assembly> queue, Queue<Assembly> ecoQueue, Dictionary<string, Assembly> queuedAssemblies) {
			// Assemblies are deduplicated by full name, so each one lands in only one of the two
			// queues, and only once.
			if (queuedAssemblies.ContainsKey(assembly.FullName))
				return;
			if (GetAssemblyNameValue(assembly, "PublicKeyToken") == "46a833be9e90de8c") // "ECO"
				ecoQueue.Enqueue(assembly);
			else
				queue.Enqueue(assembly);
			queuedAssemblies.Add(assembly.FullName, assembly);
		}

		public static bool IsNullable(this Type type) {
			// Matches by generic type name: int? is Nullable`1 and yields true, while List<int>
			// yields false.
			return type != null && type.IsGenericType && type.Name == "Nullable`1";
		}

		public static Type GetNullableParameterType(this Type type) {
			// Callers must pass a generic type; StripNullable checks this before calling.
			return type.GetGenericArguments()[0];
		}

		public static Type StripNullable(this Type type) {
			if (IsNullable(type))
				return GetNullableParameterType(type);
			else
				return type;
		}
	}
}
