using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using TwineCompile.Ref.Common.Metadata;
using System.Xml.Serialization;
using System.IO;

namespace TwineCompile.Ref.Common
{
    /// <summary>
    /// Responsible for managing the loading and caching of metadata.
    /// </summary>
    public static class MetadataManager
    {
        /// <summary>
        /// Tool names match without regard to case, so "Bcc32" and "bcc32" share one entry.
        /// </summary>
        private static Dictionary<string, TaskMetadata> metadatas = new Dictionary<string, TaskMetadata>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Adds the requested metadata.
        /// </summary>
        /// <param name="metadata"></param>
        public static void AddMetadata(TaskMetadata metadata)
        {
            // Dictionary.Add throws on a duplicate name, so loading the same metadata twice fails
            // here.
            metadatas.Add(metadata.Name, metadata);
        }

        /// <summary>
        /// Gets existing merged metadata or attempts to load from the specified assembly.
        /// </summary>
        /// <param name="toolName"></param>
        /// <returns></returns>
        public static TaskMetadata GetMetadata(string toolName)
        {
            TaskMetadata metadata = null;
            metadatas.TryGetValue(toolName, out metadata);
            return metadata;
        }

        /// <summary>
        /// Gets existing metadata or attempts to load it from the specified assembly if not found.
        /// </summary>
        /// <param name="toolName"></param>
        /// <param name="assembly"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static TaskMetadata GetMetadata(string toolName, Assembly assembly)
        {
            TaskMetadata metadata = GetMetadata(toolName);
            if (metadata == null && assembly != null)
            {
                // Every public BaseTask subclass with a static MetadataLocation field has its
                // resource loaded and cached.
                Type[] types = assembly.GetTypes();
                foreach(Type type in types) 
                {
                    // Find all public types that are subclasses
                    if (type.IsClass && type.IsPublic && type.IsSubclassOf(typeof(BaseTask))) 
                    {
                        // Look for a field of type string located via a name: MetadataLocation.
                        FieldInfo field = type.GetField("MetadataLocation");
                        if (field != null && field.IsStatic)
                        {
                            string metadataFile = (string)field.GetValue(null);

                            // The resource is stored by using the projectname.resourcename from the declared assembly in the project
                            AssemblyName assemblyName = new System.Reflection.AssemblyName(assembly.FullName);
                            // The resource name is lower-cased here but not in
                            // LoadFromResource(Type), so the two paths look up different names for
                            // a mixed-case MetadataLocation.
                            metadataFile = string.Format("{0}.{1}", assemblyName.Name, metadataFile.ToLower());
                            LoadFromResource(assembly, metadataFile);
                        }
                    }
                }
            }
            // When loading was needed, the cache is looked up again so the loaded entry is
            // returned.
            return metadata ?? GetMetadata(toolName);
        }

        /// <summary>
        /// This will load the default metadata information from the specified assembly
        /// using the type name and a standard "special property name".
        /// The property will return an array of groups and options.
        /// </summary>
        /// <param name="assembly">The assembly to load from.</param>
        /// <param name="taskTypeName">The type name of the task class to locate.</param>
        /// <returns>Returns a populated metadata object.</returns>
        /// <exception cref="Exception">Throws exceptions such as types not found or metadata not present.</exception>
        public static TaskMetadata LoadFromAssembly(Assembly assembly, string taskTypeName)
        {
            // Locate the class
            Type taskType = assembly.GetType(taskTypeName);
            // GlobalResources returns the key itself, so the format string is the key text
            // "strTypeNotFound".
            if (taskType == null)
            {
                // Could differentiate and include the assebmly name; but it should be OK since
                // we shouldn't really get this far in most practical cases.
                throw new Exception(string.Format(Metadata.GlobalResources.GetString("strTypeNotFound"), taskTypeName, assembly.GetName().FullName));
            }

            // Verify this is a task
            if (!taskType.IsSubclassOf(typeof(Microsoft.Build.Utilities.Task)))
            {
                throw new Exception(string.Format(Metadata.GlobalResources.GetString("strNotATask"), taskTypeName));
            }

            // Just load what we can using reflection and the Task classes 
            PropertyInfo[] properties = taskType.GetProperties(
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            // Reflection yields a single group holding one option per public instance property
            // declared on the type itself, with names only.
            TaskMetadata metadata = new TaskMetadata();
            metadata.Name = taskType.Name;
            metadata.OptionGroup = new OptionGroup[1];
            metadata.OptionGroup[0] = new OptionGroup();

            metadata.OptionGroup[0].Name = Metadata.GlobalResources.GetString("strParameters");
            List<Option> options = new List<Option>();
            foreach (PropertyInfo property in properties)
            {
                Option option = new Option();
                option.Name = property.Name;
                options.Add(option);
            }
            metadata.OptionGroup[0].Option = options.ToArray();

            return metadata;
        }

        /// <summary>
        /// Used to locate the metadata for a specific type.  Attempt to load from
        /// resource requires that the inheriting task class declare a static property named
        /// MetadataLocation.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static TaskMetadata LoadFromResource(Type type)
        {
            // Only BaseTask subclasses with a static MetadataLocation field are looked up;
            // anything else yields null.
            if (type.IsSubclassOf(typeof(BaseTask))) 
            {
                // Look for a field of type string located via a name: MetadataLocation.
                FieldInfo field = type.GetField("MetadataLocation");
                if (field != null && field.IsStatic)
                {
                    string metadataFile = (string)field.GetValue(null);

                    // The resource is stored by using the projectname.resourcename from the declared assembly in the project
                    Assembly assembly = System.Reflection.Assembly.GetAssembly(type);
                    AssemblyName assemblyName = new System.Reflection.AssemblyName(assembly.FullName);
                    metadataFile = assemblyName.Name + '.' + metadataFile;
                        
                    return LoadFromResource(assembly, metadataFile);
                }
            }
            return null;
        }

        /// <summary>
        /// Load metadata from the specified resource in the given assembly.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static TaskMetadata LoadFromResource(Assembly assembly, string resourceName)
        {
            TaskMetadata metadata = null;

            // Locate the resource.
            AssemblyName assemblyName = new AssemblyName(assembly.FullName);
            System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName);
            // A missing resource throws rather than returning null.
            if (stream == null)
            {
                throw new Exception(string.Format(Metadata.GlobalResources.GetString("strNoResource"),
                    resourceName, assembly.FullName));
            }
            try
            {
                XmlSerializer serial = new XmlSerializer(typeof(TaskMetadata));
                metadata = (TaskMetadata)serial.Deserialize(stream);

                // Add to cache, or use the entry already cached under this name
                TaskMetadata cached;
                if (metadatas.TryGetValue(metadata.Name, out cached)) metadata = cached; else AddMetadata(metadata);
            }
            finally
            {
                // The stream is closed even when deserializing or adding to the cache throws.
                stream.Close();
            }

            return metadata;
        }
    }
}
