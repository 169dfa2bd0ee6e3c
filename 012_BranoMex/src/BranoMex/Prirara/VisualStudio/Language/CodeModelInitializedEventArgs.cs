using System;
using DesignerCore;

namespace BranoMex.Prirara.VisualStudio.Language
{
	/// <summary>
	/// FileDocData's DataChanged notice: the buffer editor it has just made over its file.
	/// </summary>
	public class CodeModelInitializedEventArgs : EventArgs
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

	public delegate void CodeModelInitializedEventHandler(object sender, CodeModelInitializedEventArgs e);
}
