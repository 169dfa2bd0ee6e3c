/*
 * Event data for ViewOpened, pairing a text view with its file name. Both values are given at
 * construction and can be replaced through the setters.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;

public class ViewEventArgs : EventArgs {
	private IVsTextView fTextView;
	private string fFileName;

	public ViewEventArgs(IVsTextView aView, string aFileName) {
		fTextView = aView;
		fFileName = aFileName;
	}

	public IVsTextView TextView {
		get { return fTextView; }
		set { fTextView = value; }
	}

	public string FileName {
		get { return fFileName; }
		set { fFileName = value; }
	}
}
