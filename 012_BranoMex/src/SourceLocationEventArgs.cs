/*
 * Event arguments holding a file name, a line and a column. The constructor sets all three, and
 * public setters allow later changes. The values are stored without range checks.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
public class SourceLocationEventArgs : EventArgs
{
	public int Column
	{
		get
		{
			return column;
		}
		set
		{
			column = value;
		}
	}
	public string FileName
	{
		get
		{
			return fileName;
		}
		set
		{
			fileName = value;
		}
	}
	public int Line
	{
		get
		{
			return line;
		}
		set
		{
			line = value;
		}
	}

	private int column;
	private string fileName;
	private int line;

	public SourceLocationEventArgs(string fileName, int line, int column)
	{
		this.fileName = fileName;
		this.line = line;
		this.column = column;
	}
}
