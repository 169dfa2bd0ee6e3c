/*
 * An item wizard that reads the target ProjectItems and the new item's name from contextParams by
 * position. It scans customParams for "key=value" strings and collects the values whose key is
 * "file" or "reference", matching case-insensitively. It then adds one project item per collected
 * file, taking each template from FileUtils.InternalItemsTemplatePath and adding them in the order
 * they were listed.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using EnvDTE;
using BranoMex.Prirara.VisualStudio.Utilities;
using System.IO;

namespace BranoMex.Prirara.VisualStudio
{
	[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	[Guid("70f30602-0871-44ba-b200-e542b3267f96"), ComVisible(true), ProgId("BranoMex.Prirara.VisualStudio.ItemWizard")]
	public class ItemWizard : IDTWizard
	{
		public ItemWizard()
		{
		}

		public void Execute(object application, IntPtr hwndOwner, ref object[] contextParams, ref object[] customParams, ref wizardResult retval)
		{
			// Positions 1 to 5 are read with "as", so a value of the wrong type becomes null
			// rather than throwing here.
			string tempName = contextParams[1] as string;
			ProjectItems targetCollection = contextParams[2] as ProjectItems;
			string projectDirectory = contextParams[3] as string;
			string path = contextParams[4] as string;
			string installationDirectory = contextParams[5] as string;
			var templates = new StringCollection();
			var references = new StringCollection();
			int lastParam = customParams.Length - 1;
			for (int index = 0; index <= lastParam; index++)
			{
				string expression = customParams[index] as string;
				// "File=Unit.pas" splits into ["File", "Unit.pas"] and adds "Unit.pas" to
				// templates. "a=b=c" gives three parts and is skipped, as is any entry with no
				// '='.
				string[] strArray = expression.Split("=".ToCharArray());
				if (strArray.Length == 2)
				{
					string key = strArray[0].ToLower();
					if (key == "file")
					{
						templates.Add(strArray[1]);
					}
					else
					{
						if (key == "reference")
						{
							references.Add(strArray[1]);
						}
					}
				}
			}
			// Template file names are relative to this directory.
			string inline_result = FileUtils.InternalItemsTemplatePath;
			int lastTemplate = templates.Count - 1;
			for (int index = 0; index <= lastTemplate; index++)
			{
				string str =
					Path.Combine(inline_result,
												templates[index]);
					// AddFromTemplate takes contextParams[4] as the name of the new item, so every
					// template in the list gets that same name.
					targetCollection.AddFromTemplate(str, path);
			}
		}
	}
}
