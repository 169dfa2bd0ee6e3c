using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TwineCompile.Ref.Common.Metadata
{
	#region ToolInfoManager
	/// <summary>
	/// COM-visible registry of loaded tool metadata, keyed by tool name without regard to case.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("4DAD7710-05B1-40b4-8327-4DC02B42E023")]
	[ComVisible(true)]
	public class ToolInfoManager : IToolInfoManager
	{
		#region IToolInfoManager Members
        private Dictionary<string, IToolMetadata> metadatas =
            new Dictionary<string, IToolMetadata>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public IToolMetadata GetMetadata(string toolKey)
        {
            IToolMetadata metadata = null;
            metadatas.TryGetValue(toolKey, out metadata);
            return metadata;
        }

        public IToolMetadata LoadFromAssembly(string assemblyFilename, string taskClassname)
        {
			//	Load the metadata:
            IToolMetadata result = null;
            // Assembly.LoadFile loads from the exact path given. Loading a second tool with the
            // same name throws from Dictionary.Add after the assembly is already loaded.
            TaskMetadata meta = MetadataManager.LoadFromAssembly(
				System.Reflection.Assembly.LoadFile(assemblyFilename), taskClassname);

			//	If valid metadata...
            if (meta != null)
            {
				//	Build an interop-safe structure:
                result = new ToolMetadataInterop(meta);

				//	Add an entry to the local tool dictionary:
                metadatas.Add(meta.Name, result);
            }

			//	Return the interop structure:
            return result;
        }

        public IToolMetadata LoadFromResource(string assemblyFilename, string resourceName)
        {
			//	Load the metadata:
            IToolMetadata result = null;
            TaskMetadata meta = MetadataManager.LoadFromResource(
				System.Reflection.Assembly.LoadFile(assemblyFilename), resourceName);

			//	If valid metadata...
            if (meta != null && !metadatas.TryGetValue(meta.Name, out result))
            {
				//	Build an interop-safe structure:
                result = new ToolMetadataInterop(meta);

				//	Add an entry to the local tool dictionary:
                metadatas.Add(meta.Name, result);
            }

			//	Return the interop structure:
            return result;
        }

		#endregion
    }
    #endregion
}
