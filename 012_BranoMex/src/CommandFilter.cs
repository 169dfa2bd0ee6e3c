/*
 * Sits in a text view's command chain in front of nextTarget. Exec watches editing commands and
 * asks the contained language to refresh, then forwards them so the editor still performs the
 * edit. In the VSStd2K set it consumes comment, uncomment and quick-info commands, returning
 * success without forwarding. Commands from its own two command sets, and anything it does not
 * recognise, go straight to nextTarget, as do commands that raise an exception. QueryStatus marks
 * nine VSStd2K commands as supported and enabled, answers its own command set without setting
 * flags, and forwards everything else. The IVsTextViewFilter members report E_NOTIMPL.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using App.Interop;

[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
public class CommandFilter : IVsTextViewFilter, IOleCommandTarget
{
	/// <summary>
	/// These are command ids within the VSStd2K set, compared against the raw cmdId.
	/// </summary>
	private const uint GotoBraceCommand = 53;
	private const uint CommentSelectionCommand = 98;
	private const uint UncommentSelectionCommand = 99;
	private const uint ParamInfoCommand = 104;
	private const uint CompleteWordCommand = 107;
	private const uint ShowMemberListCommand = 108;
	private const uint QuickInfoCommand = 112;
	private const uint CommentBlockCommand = 136;
	private const uint UncommentBlockCommand = 137;

	/// <summary>
	/// The next filter in the chain. Every command not consumed here goes to it, so it must be
	/// non-null.
	/// </summary>
	private IOleCommandTarget nextTarget;
	private ContainedLanguage language;

	private void ScheduleRefresh()
	{
		language.ScheduleRefresh();
	}

	public CommandFilter(ContainedLanguage language, IOleCommandTarget nextTarget)
	{
		this.language = language;
		this.nextTarget = nextTarget;
	}

	public int Exec(ref Guid cmdGroup, uint cmdId, uint cmdExecOpt, IntPtr pvaIn, IntPtr pvaOut)
	{
		bool handled = false;
		int result = 0;
		try
		{
			ShellServices.ClearErrorInfo();
			// Commands from either own command set skip both branches below and are forwarded
			// unchanged.
			bool ownGroup = cmdGroup == CodeWindowFilter.CodeWindowCommandSetGuid || cmdGroup == CodeWindowFilter.PriraraCommandSetGuid;
			if (!ownGroup && cmdGroup == CodeWindowFilter.StandardCommandSet97Guid)
			{
				var command = (VSConstants.VSStd97CmdID) cmdId;
				// A refresh is only scheduled here, and handled stays false, so the command is
				// still forwarded and the editor performs it.
				if (command == VSConstants.VSStd97CmdID.Cut || command == VSConstants.VSStd97CmdID.Delete || command == VSConstants.VSStd97CmdID.Paste)
					ScheduleRefresh();
			}
			else if (!ownGroup && cmdGroup == CodeWindowFilter.StandardCommandSet2KGuid)
			{
				switch ((VSConstants.VSStd2KCmdID) cmdId)
				{
					case VSConstants.VSStd2KCmdID.TYPECHAR:
					case VSConstants.VSStd2KCmdID.BACKSPACE:
					case VSConstants.VSStd2KCmdID.RETURN:
					case VSConstants.VSStd2KCmdID.TAB:
					case VSConstants.VSStd2KCmdID.DELETE:
					case VSConstants.VSStd2KCmdID.UNDO:
					case VSConstants.VSStd2KCmdID.REDO:
						// These typing and edit commands also go on to nextTarget after the
						// refresh is scheduled.
						ScheduleRefresh();
						break;
					default:
						// Only these five ids set handled, so Exec returns without calling
						// nextTarget and the command is swallowed.
						if (cmdId == CommentBlockCommand || cmdId == CommentSelectionCommand
							|| cmdId == UncommentBlockCommand || cmdId == UncommentSelectionCommand
							|| cmdId == QuickInfoCommand)
							handled = true;
						break;
				}
			}

			if (handled)
			{
				if (result < 0)
				{
					ShellServices.ReportError(result);
					return 0;
				}
				return result;
			}
			return nextTarget.Exec(ref cmdGroup, cmdId, cmdExecOpt, pvaIn, pvaOut);
		}
		catch (Exception)
		{
			// If an exception occurs, the command is forwarded so the editor still gets a chance
			// to run it.
			return nextTarget.Exec(ref cmdGroup, cmdId, cmdExecOpt, pvaIn, pvaOut);
		}
	}

	public int QueryStatus(ref Guid cmdGroup, uint cmdCount, OLECMD[] commands, IntPtr cmdText)
	{
		// Comparing upper-cased GUID strings gives the same result as comparing the Guid values.
		string group = cmdGroup.ToString().ToUpper();
		// For the own command set, returns S_OK without touching the cmdf flags.
		if (group == CodeWindowFilter.PriraraCommandSetGuid.ToString().ToUpper())
			return 0;

		if (group == typeof(VSConstants.VSStd2KCmdID).GUID.ToString().ToUpper())
		{
			// Only the first entry is examined, even when cmdCount is greater than one.
			uint command = commands[0].cmdID;
			if (command == QuickInfoCommand || command == ParamInfoCommand || command == GotoBraceCommand
				|| command == ShowMemberListCommand || command == CompleteWordCommand
				|| command == CommentSelectionCommand || command == UncommentSelectionCommand
				|| command == CommentBlockCommand || command == UncommentBlockCommand)
			{
				// OLECMDF_SUPPORTED (1) combined with OLECMDF_ENABLED (2) gives 3.
				commands[0].cmdf = (uint) (OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
				return 0;
			}
		}
		return nextTarget.QueryStatus(ref cmdGroup, cmdCount, commands, cmdText);
	}

	public int GetDataTipText(TextSpan[] span, out string text)
	{
		// The out parameter must be assigned, so the text is set to empty.
		text = "";
		return VSConstants.E_NOTIMPL;
	}

	public int GetPairExtents(int line, int index, TextSpan[] span)
	{
		return VSConstants.E_NOTIMPL;
	}

	public int GetWordExtent(int line, int index, uint flags, TextSpan[] span)
	{
		return VSConstants.E_NOTIMPL;
	}
}
