// FileDocData's DataChanged is its build source's Changed (ParseTree.IBuildSource), one handler type.
global using CodeModelInitializedEventHandler = ParseTree.ItemEventHandler;

using System;
using DesignerCore;

namespace BranoMex.Prirara.VisualStudio.Language
{
	/// <summary>
	/// FileDocData's DataChanged notice: the buffer editor it has just made over its file.
	/// </summary>
	public class CodeModelInitializedEventArgs : ParseTree.ItemEventArgs
	{
		private readonly CodeEditorBase updater;

		public CodeModelInitializedEventArgs(CodeEditorBase updater)
		{
			this.updater = updater;
		}

		public CodeEditorBase Updater
		{
			get { return updater; }
		}
	}
}
