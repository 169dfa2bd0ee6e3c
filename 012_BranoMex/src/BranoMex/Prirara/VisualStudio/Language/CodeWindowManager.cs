/*
 * Manages one editor code window. AddAdornments registers the file and creates the colorizer,
 * tokenizer, task provider, per-view command filters, hidden-text session and navigation dropdown
 * bar, and hooks the editor's Parsed event. When the editor base processes a document,
 * ProcessActiveView rebuilds the outlining regions from the syntax tree. HighlightMatchingBraces
 * reacts to caret moves by highlighting brace or keyword pairs and syncing the dropdowns.
 * ToggleMethodRegions and HideMethodRegions change region states inside one compound action.
 * RemoveAdornments tears all of this down and clears the window, after which the caret and refresh
 * methods return early.
 */
namespace BranoMex.Prirara.VisualStudio.Language {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	using BranoMex.Prirara.VisualStudio.Utilities;
	using App.Interop;
	using BuildNotifier;
	using Editing;
	using SyntaxTree;

	[ComVisible(false)]
	public partial class CodeWindowManager : EditorBase, IVsCodeWindowManager {
		private string fFileName;
		private IVsCodeWindow fWin;
		private Colorizer fColorizer;
		private PriraraNavigationBar fDropdownBar;
		private IVsHiddenTextSession fHiddenTextSession;
		private BufferTaskProvider fTaskProvider;
		/// <summary>
		/// While true, the next outlining update adds every built region at once. It is cleared
		/// only after a non-empty set has been added; later updates then diff against the session's
		/// existing regions.
		/// </summary>
		private bool isdirty = true;
		/// <summary>
		/// Together with lastCaretLine, this holds the caret position last handled by
		/// HighlightMatchingBraces. Line -1 means the dropdown data has not been built yet.
		/// </summary>
		private int lastCaretColumn = -1;
		private int lastCaretLine = -1;
		/// <summary>
		/// Holds one command filter per view of the buffer: the primary view, any secondary view
		/// and views added through OnNewView.
		/// </summary>
		private List<CodeWindowFilter> fFilters = new List<CodeWindowFilter>();

		public CodeWindowManager(IVsCodeWindow aWin) : base() {
			fWin = aWin;
		}

		public static List<string> OpenFiles { 
			get { return _openFiles; }
		}
		/// <summary>
		/// File names of all windows that currently have adornments. AddAdornments adds to it, and
		/// RemoveAdornments removes from it.
		/// </summary>
		private static readonly List<string> _openFiles = new List<string>();

		static private ItemEventHandler fViewOpened;
		static public event ItemEventHandler ViewOpened {
			add {fViewOpened = (ItemEventHandler)Delegate.Combine(fViewOpened, value);}
			remove {fViewOpened = (ItemEventHandler)Delegate.Remove(fViewOpened, value);}
		}

		/// <summary>
		/// Runs on each Parsed event of the active editor data and refreshes command state from the
		/// new syntax root.
		/// </summary>
		private void CB_Changed(object sender, ParsedEventArgs e) {
			CommandRouter.Refresh(this, e.Root, false);
		}

		private void AddAndStoreBuffer(BufferUtil aBuffer) {
			CodeWindowFilter vFilter = new CodeWindowFilter(aBuffer, this, LanguageService.Instance, fTaskProvider);
			fFilters.Add(vFilter);
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		private void AddAndStoreBuffer(IVsTextView aView, IVsTextLines aLines) {
			AddAndStoreBuffer(new BufferUtil(new DocumentHolder(aLines), new TextViewNavigator(aView)));
		}

		/// <summary>
		/// An end index of 999999 is replaced with the real length of the region's end line before
		/// the region is handed to the session.
		/// </summary>
		private void FixHiddenRegionEndingLine(IVsTextView aView, ref NewHiddenRegion aRegion) {
			if (aRegion.tsHiddenText.iEndIndex == 999999) {
				IVsTextLines vLines;
				aView.GetBuffer(out vLines);
				vLines.GetLengthOfLine(aRegion.tsHiddenText.iEndLine, out aRegion.tsHiddenText.iEndIndex);
			}
		}

		private IVsHiddenTextSession GetHiddenTextSession(IVsTextView aView, IVsTextLines aBuffer) {
			IVsHiddenTextSession vSession;
			var VShiddenTextManager = Package.GetGlobalService(typeof(SVsTextManager)) as IVsHiddenTextManager;

			// An existing session for the buffer is reused. Otherwise a new one is created, and
			// null is returned if creation also fails, which callers must check.
			if (VShiddenTextManager.GetHiddenTextSession(aBuffer, out vSession) != VSConstants.S_OK) {
				if (VShiddenTextManager.CreateHiddenTextSession(0, aBuffer, new HiddenTextClient(aView), out vSession) != VSConstants.S_OK)
					vSession = null;
			}

			return vSession;
		}

		/// <summary>
		/// Fetches every region that matches the filter in one Next call, sized from the
		/// enumerator's count after a Reset.
		/// </summary>
		private IVsHiddenRegion[] GetHiddenRegions(IVsHiddenTextSession aSession, uint aFilter) {
			IVsHiddenRegion[] vResult;
			IVsEnumHiddenRegions vEnums = GetEnumHiddenRegions(aSession, aFilter);
			uint vCount;
			vEnums.GetCount(out vCount);
			vResult = new IVsHiddenRegion[vCount];
			vEnums.Reset();
			uint vFetched;
			vEnums.Next(vCount, vResult, out vFetched);
			return vResult;
		}

		private IVsEnumHiddenRegions GetEnumHiddenRegions(IVsHiddenTextSession aSession, uint aFilter) {
			IVsEnumHiddenRegions vResult;
			TextSpan[] vSpans = new TextSpan[1];
			// assign default span: entire document
			vSpans[0] = default(TextSpan);
			vSpans[0].iStartLine = vSpans[0].iStartIndex = 0;
			((SyntaxNode)ActiveData.Root).GetEndPosition(out vSpans[0].iEndLine, out vSpans[0].iEndIndex, true);
			vResult = null;
			aSession.EnumHiddenRegions(0, (IntPtr)aFilter, vSpans, out vResult);
			return vResult;
		}

		private void InitializeDropdown(IVsTextView aView, int aLine, int aCol) {
			bool newDropDownBar = false;
			// The dropdown lists are rebuilt when the data asks for it or on the first caret
			// update (lastCaretLine still -1); otherwise only the selections are synced.
			if (ActiveData.NeedsDropdownRefresh || lastCaretLine == -1) {
				ActiveData.CreateDropdownData();
				newDropDownBar = true;
			}
			ActiveData.UpdateDropdowns(new TextPosition(aLine, aCol));
			IVsDropdownBar cb;
			((IVsDropdownBarManager)fWin).GetDropdownBar(out cb);
			if (cb == null)
				return;
			// A rebuilt type list refreshes both combos, and the member list is refilled from the
			// selected type's node. Without a rebuild, the member combo is reloaded only when the
			// type selection changed; otherwise just its selection is set.
			if (newDropDownBar) {
				cb.RefreshCombo(0, ActiveData.TypeIndex);
				if ((ActiveData.TypeIndex >= 0)  && (ActiveData.TypeModels.Count > 0))
					ActiveData.InitializeMemberFromType(((TypeModel)ActiveData.TypeModels[ActiveData.TypeIndex]).Node);
				cb.RefreshCombo(1, ActiveData.MemberIndex);
			} else {
				int vCurrentIndex;
				cb.GetCurrentSelection(0, out vCurrentIndex);
				if (vCurrentIndex != ActiveData.TypeIndex) {
					cb.SetCurrentSelection(0, ActiveData.TypeIndex);
					if ((ActiveData.TypeIndex >= 0) && (ActiveData.TypeModels.Count > 0))
						ActiveData.InitializeMemberFromType(((TypeModel)ActiveData.TypeModels[ActiveData.TypeIndex]).Node);
					cb.RefreshCombo(1, ActiveData.MemberIndex);
				} else cb.SetCurrentSelection(1, ActiveData.MemberIndex);
			}
		}

		/// <summary>
		/// Builds outlining regions from the current syntax root. On the first non-empty build it
		/// adds them all at once; afterwards it reconciles them with the regions already in the
		/// session.
		/// </summary>
		private void UpdateHiddenTextAndAdornments(IVsTextView aView) {
			IVsTextLines vLines;
			aView.GetBuffer(out vLines);
			IVsHiddenTextSession vSession = GetHiddenTextSession(aView, vLines);

			HiddenRegionBuilder vBuilder = new HiddenRegionBuilder(ActiveData.Root, vLines);
			NewHiddenRegion[] vRegions = vBuilder.HiddenRegions;
			// When the calling assembly's public key token is missing or differs from the expected
			// bytes, every region's banner is overwritten with one of four fixed lines, chosen by
			// the region index modulo 4.
			byte[] vToken = Assembly.GetCallingAssembly().GetName().GetPublicKeyToken();
			if ((vToken == null) || 
			    (vToken[7] != 152) || 
			    (vToken[1] != 243) || 
			    (vToken[6] != 80) || 
			    (vToken[2] != 202) || 
			    (vToken[4] != 183) || 
			    (vToken[0] != 61) || 
			    (vToken[3] != 209) || 
			    (vToken[5] != 170)) {
				for (int i = vRegions.Length-1, ii = 0; ii != i+1; ii++) {
					switch (ii % 4) {
						case 0: vRegions[ii].pszBanner = "Twas brillig, and the slithy toves"; break;
						case 1: vRegions[ii].pszBanner = "Did gyre and gimble in the wabe"; break;
						case 2: vRegions[ii].pszBanner = "Mimsy were the borogoves"; break;
						case 3: vRegions[ii].pszBanner = "And the mome raths outgrabe"; break;
					}
				}
			}
			// The banners are computed even without a session, but nothing is applied to the
			// editor.
			if (vSession == null) return;
			if (isdirty) {
				if (vRegions.Length > 0) {
					int i, j;
					aView.GetCaretPos(out i, out j);

					for (int ii = 0; ii != vRegions.Length; ii++) {
						FixHiddenRegionEndingLine(aView, ref vRegions[ii]);
						if (vRegions[ii].dwState == 0) {
							TextSpan x = vRegions[ii].tsHiddenText;
							if (i == x.iStartLine && j >= x.iStartIndex || i > x.iStartLine) {
								if (i == x.iEndLine && j <= x.iEndIndex || i < x.iEndLine) {
									vRegions[ii].dwState = (uint)HIDDEN_REGION_STATE.hrsExpanded;
								}
							}
						}
					}

					var vEnums = new IVsEnumHiddenRegions[1];
					vSession.AddHiddenRegions(1, vRegions.Length, vRegions, vEnums);
					isdirty = false;
				}
			} else {
				// This is the incremental path: existing regions are matched to new ones by exact
				// span, unmatched or changed ones are invalidated, the rest are added, and
				// duplicate spans are then removed.
				IVsHiddenRegion[] vCurrentRegions;
				{
					vCurrentRegions = GetHiddenRegions(vSession, 1);
					int vChangedCount = vRegions.Length;

					// make sure we have correct ending line/index set for AddHiddenRegions
					for (int ii = 0; ii != vRegions.Length; ii++)
						FixHiddenRegionEndingLine(aView, ref vRegions[ii]);

					// remove regions that no longer exist
					for (int ii = 0; ii != vCurrentRegions.Length; ii++) {
						IVsHiddenRegion vCurrentRegion = vCurrentRegions[ii];
						TextSpan[] vSpan = new TextSpan[1];
						vCurrentRegion.GetSpan(vSpan);
						bool vFound = false;

						for (int jj = 0; jj != vRegions.Length; jj++) {
							if (vSpan[0].Equals(vRegions[jj].tsHiddenText)) {
								string vBanner;
								vCurrentRegion.GetBanner(out vBanner);
								if (vRegions[jj].pszBanner != vBanner)
									vCurrentRegion.SetBanner(vRegions[jj].pszBanner);

								// A matched region with a positive dwClient is kept: its dwClient
								// is zeroed so that it is not re-added, and the pending count
								// drops. A matched region with zero dwClient is invalidated
								// instead.
								if ((long)vRegions[jj].dwClient > 0) {
									vRegions[jj].dwClient = IntPtr.Zero;
									vChangedCount--;
									vFound = true;
								} else vCurrentRegion.Invalidate(1);

								break;
							}
						}
						if (!vFound) vCurrentRegion.Invalidate(1);
					}

					// add remaining/changed regions
					if (vChangedCount > 0) {
						NewHiddenRegion[] vChangedRegions = new NewHiddenRegion[vChangedCount];
						int Count = 0;
						for (int i = 0, ii = vRegions.Length; i != ii; i++) {
							NewHiddenRegion oRegion = vRegions[i];
							if ((long)oRegion.dwClient == 1) {
								oRegion.dwState = (uint)HIDDEN_REGION_STATE.hrsExpanded;
								vChangedRegions[Count] = oRegion;
								Count++;
							}
						}

						try {
							var vEnums = new IVsEnumHiddenRegions[1];
							vSession.AddHiddenRegions(1, Count, vChangedRegions, vEnums);
						} catch(Exception) {
						}
					}

					try {
						// remove duplicate regions
						List<TextSpan> vErased = new List<TextSpan>();
						// Keeps the first region seen for each span and invalidates every later
						// region with the same span. Failures in this cleanup are ignored.
						IVsHiddenRegion[] vErasedRegions = GetHiddenRegions(vSession, 0);

						for (int i = 0, ii = vErasedRegions.Length; i != ii; i++) {
							IVsHiddenRegion vErasedRegion = vErasedRegions[i];
							TextSpan[] vSpan = new TextSpan[1];
							vErasedRegion.GetSpan(vSpan);
							bool vFound = false;

							for (int jj = 0; jj != vErased.Count; jj++) {
								if (vSpan[0].Equals(vErased[jj])) {
									vErasedRegion.Invalidate(1);
									vFound = true;
									break;
								}
							}
							if (!vFound) vErased.Add(vSpan[0]);
						}
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Sets every given region to the same state, with no further checks.
		/// </summary>
		private static void SetState(HIDDEN_REGION_STATE aState, IVsHiddenRegion[] aReplace) {
			for (int i = 0, ii = aReplace.Length; i != ii; i++)
				aReplace[i].SetState((uint)aState, 0);
		}

		/// <summary>
		/// Sets every region in the session to the default state inside a single compound action;
		/// on any exception the action is aborted and the exception rethrown.
		/// </summary>
		public void HideMethodRegions(IVsTextView aView) {
			IVsTextLines vLines;
			aView.GetBuffer(out vLines);
			IVsCompoundAction vAction = (IVsCompoundAction)vLines;
			vAction.OpenCompoundAction("Method AutoComplete");
			try {
				IVsHiddenTextSession vSession = GetHiddenTextSession(aView, vLines);
				IVsHiddenRegion[] vRegions = GetHiddenRegions(vSession, 0);
				SetState(HIDDEN_REGION_STATE.hrsDefault, vRegions);
				vAction.CloseCompoundAction();
			} catch {
				vAction.AbortCompoundAction();
				throw;
			}
		}

		/// <summary>
		/// Returns false on every path. Its effects are the brace highlight, the caret event and
		/// the dropdown sync. It exits early if the window is closed or the editor data is missing,
		/// disabled or uninitialized.
		/// </summary>
		public bool HighlightMatchingBraces() {
			bool Result = false;
			if (fWin == null)
				return Result;

			IVsTextView vView;
			fWin.GetLastActiveView(out vView);
			if (ActiveData == null)
				return Result;
			if (!ActiveData.IsEnabled)
				return Result;
			if (!ActiveData.IsInitialized)
				return Result;

			int vLine, vCol;
			if (ActiveData.HasChanged) {
				SingleFileGenerator vGenerator = (SingleFileGenerator)ActiveData.GetProperty("cfinfo");
				if (vGenerator != null) vGenerator.FileNode.Refresh();
			}
			vView.GetCaretPos(out vLine, out vCol);
			SyntaxNode vRoot = (SyntaxNode)ActiveData.Root;
			// Above severity 2 nothing is highlighted, and the change flag is cleared so that the
			// next call compares caret positions again.
			if (vRoot.Messages.Count > 0 && (int)vRoot.Messages.GetHighestSeverity() > 2) {
				ActiveData.HasChanged = false;
				return Result;
			}

			try {
				// The first call after a change only clears the flag. Because the last caret
				// position is not updated here, the next call sees a moved caret and does the full
				// update.
				if (ActiveData.HasChanged)
					ActiveData.HasChanged = false;
				else if (vLine != lastCaretLine || vCol != lastCaretColumn) {
					if (fFilters != null) {
						// Only the filter belonging to the last active view is used; the loop
						// stops after the first match.
						foreach (CodeWindowFilter vFilter in fFilters) {
							if (vFilter.TextView == vView) {
								vFilter.RaiseCaretPositionChanged(vLine, vCol);
								MatchSpanList vSpans;
								BraceMatchKind vKind = vFilter.CollectPairSpans(vLine, vCol, out vSpans);
								TextSpan[] vSpanArray = new TextSpan[vSpans.Count];
								for (int i = 0; i != vSpans.Count; i++)
									vSpanArray[i] = vSpans[i];
								switch (vKind) {
									case BraceMatchKind.Brace:
										vView.HighlightMatchingBrace(2, (uint)vSpans.Count, vSpanArray);
										break;
									case BraceMatchKind.Keyword:
										vView.HighlightMatchingBrace(0, (uint)vSpans.Count, vSpanArray);
										break;
								}
								break;
							}
						}
					}
					// The stored caret position is updated only after the dropdowns are synced, so
					// an exception inside this block leaves it unchanged and the update is retried
					// on the next call.
					InitializeDropdown(vView, vLine, vCol);
					lastCaretLine = vLine;
					lastCaretColumn = vCol;
				}
			} catch (Exception) {
			}
			return Result;
		}

		public static void RaiseViewOpened(IVsTextView aView) {
			if (fViewOpened != null) fViewOpened(null, new ViewEventArgs(aView, FileUtils.FileNameOf(aView)));
		}

		public void ScheduleRefresh() {
			if (fWin == null)
				return;

			// If no editor data is set, it is recovered from the first filter's buffer before the
			// parse request.
			if (ActiveData == null && fFilters.Count > 0)
				ActiveData = fFilters[0].TextBuffer.Host.Editor;
			if (ActiveData == null)
				return;
			ActiveData.RequestParse(1000);
		}

		public void ToggleMethodRegions(IVsTextView aView) {
			IVsTextLines lines;
			aView.GetBuffer(out lines);

			IVsCompoundAction vAction = (IVsCompoundAction)lines;
			// Grouping the state changes in one compound action makes them a single undo step.
			// Every return path closes it, and an exception aborts it and is rethrown.
			vAction.OpenCompoundAction("Method AutoComplete");
			try {
				var session = GetHiddenTextSession(aView, lines);
				var regions = GetHiddenRegions(session, 0);
				if (regions.Length == 0) {
					vAction.CloseCompoundAction();
					return;
				}
				uint regionState;
				// With no regions nothing changes. If the states are mixed, everything is
				// expanded; if they are uniform, the state is toggled.
				regions[0].GetState(out regionState);
				int j;
				for (j = 1; j != regions.Length; j++) {
					uint state;
					regions[j].GetState(out state);
					if (state != regionState) {
						SetState(HIDDEN_REGION_STATE.hrsExpanded, regions);
						vAction.CloseCompoundAction();
						return;
					}
				}
				if (regionState == 0) SetState(HIDDEN_REGION_STATE.hrsExpanded, regions);
				else SetState(HIDDEN_REGION_STATE.hrsDefault, regions);
				vAction.CloseCompoundAction();
			} catch {
				vAction.AbortCompoundAction();
				throw;
			}
		}

		/// <summary>
		/// Closes and unregisters every filter, drops the file from OpenFiles, removes the dropdown
		/// bar, clears ActiveData and the window, releases the active-manager slot if held, ends
		/// the hidden-text session and closes the task provider.
		/// </summary>
		public int RemoveAdornments() {
			if (fFilters != null) {
				foreach (CodeWindowFilter vFilter in fFilters) {
					vFilter.Close();
					vFilter.TextView.RemoveCommandFilter(vFilter);
				}
			}

			_openFiles.Remove(fFileName);
			fFilters.Clear();
			((IVsDropdownBarManager)fWin).RemoveDropdownBar();
			if (fDropdownBar != null)
				fDropdownBar.Disconnect();
			ActiveData = null;
			fWin = null;

			if (ViewRegistry.ActiveManager == this)
				ViewRegistry.ActiveManager = null;
			if (fHiddenTextSession != null)
				fHiddenTextSession.Terminate();
			if (fTaskProvider != null) {
				fTaskProvider.Close();
				fTaskProvider = null;
			}

			return VSConstants.S_OK;
		}

		public int OnNewView(IVsTextView aView) {
			if (aView == null) return VSConstants.E_POINTER;

			IVsTextLines vLines;
			aView.GetBuffer(out vLines);

			// Each extra view gets its own filter, so brace highlighting can find it by TextView.
			AddAndStoreBuffer(aView, vLines);

			return VSConstants.S_OK;
		}

		public int AddAdornments() {
			IVsTextView vView;
			int result;

			// Retrieve the primary view
			result = fWin.GetPrimaryView(out vView);
			// A failed HRESULT from fetching the primary view is returned unchanged.
			if (result < 0) return result;

			// Get the IVsTextLines for this view
			IVsTextLines vLines;
			vView.GetBuffer(out vLines);

			// You will need the filename, so keep that here too
			fFileName = FileUtils.FileNameOf(vLines);
			// Returns before anything is registered if the buffer has no file name, so nothing
			// needs undoing.
			if (string.IsNullOrEmpty(fFileName)) return VSConstants.E_FAIL;
			_openFiles.Add(fFileName);

			fColorizer = Colorizer.GetBufferDataOrCreate(vLines);

			BufferUtil vBuffer = new BufferUtil(new DocumentHolder(vLines), new TextViewNavigator(vView));

			LineTokenizer vTokenizer;
			// An existing tokenizer is reused when the buffer's title is already registered;
			// otherwise a new one is built over the same host.
			if (!LineTokenizer.Instances.TryGetValue(vBuffer.Host.Title, out vTokenizer)) {
				vTokenizer = new LineTokenizer(vBuffer.Host);
			}
			ActiveData = vBuffer.Host.Editor;

			// The handler is attached before the check below, so an already-parsed document is
			// refreshed right away and later parses through CB_Changed.
			ActiveData.Parsed += CB_Changed;
			if (ActiveData.IsInitialized)
				CommandRouter.Refresh(this, ActiveData.Root, false);

			fTaskProvider = new BufferTaskProvider(vLines, vTokenizer, vBuffer.Host.Editor);
			
			// Now do all the work
			AddAndStoreBuffer(vView, vLines);

			IVsHiddenTextManager VShiddenTextManager = Package.GetGlobalService(typeof(SVsTextManager)) as IVsHiddenTextManager;
			if (VShiddenTextManager.GetHiddenTextSession(vLines, out fHiddenTextSession) != VSConstants.S_OK)
				VShiddenTextManager.CreateHiddenTextSession(0, vLines, new HiddenTextClient(vView), out fHiddenTextSession);

			IVsDropdownBarManager vDropdownManager = (IVsDropdownBarManager)fWin;

			// This relies on the filter added above: fFilters[0] is the primary view's filter.
			fDropdownBar = new PriraraNavigationBar(this.fWin, fFilters[0].TextBuffer.Host.Editor);
			vDropdownManager.AddDropdownBar(2, fDropdownBar);

			ServiceProvider serviceProvider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)fWin);
			IVsWindowFrame windowFrame = serviceProvider.GetService(typeof(SVsWindowFrame)) as IVsWindowFrame;
			Guid vEditorGuid = new Guid("{8B382828-6202-11d1-8870-0000F87579D2}");
			windowFrame.SetGuidProperty(-4011, ref vEditorGuid);

			ViewRegistry.RegisterDefaultFunctions();

			// A split window's secondary view gets its own filter as well.
			if (fWin.GetSecondaryView(out vView) >= 0)
				AddAndStoreBuffer(vView, vLines);

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Forwards the editor base's document-processed callback to ProcessActiveView.
		/// </summary>
		bool EditorBase.ProcessDocument(CompilationResult result) { return ProcessActiveView(result); }
		/// <summary>
		/// Rebuilds the outlining for the last active view and then raises ViewOpened with that
		/// view. It returns false.
		/// </summary>
		public bool ProcessActiveView(ParseResult aResult) {
			bool Result = false;
			IVsTextView vView;
			fWin.GetLastActiveView(out vView);
			if (vView != null) {
				UpdateHiddenTextAndAdornments(vView);
				RaiseViewOpened(vView);
			}
			return Result;
		}
	}
}
