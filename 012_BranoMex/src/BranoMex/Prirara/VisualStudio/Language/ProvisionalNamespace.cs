/*
 * Shows diagnostics in the Visual Studio Task List and can mark their text ranges with line
 * markers in open buffers. Each TaskProviderBase subclass registers with the global IVsTaskList
 * when it is constructed, joins a static registry, and keeps its tasks in a TaskItemList that the
 * task list reads through EnumTaskItems. Updates use the IsCurrent flag as mark-and-sweep:
 * ResetTaskFlags clears it on every task, AddOrUpdateTask sets it on a match or adds a new task,
 * RemoveStaleTasks drops the unflagged ones with their markers, and TasksRefresh makes the list
 * read the items again. Each TaskItem owns at most one IVsTextLineMarker, and its TaskMarkerClient
 * supplies that marker's tooltip.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using App.Interop;
using BuildNotifier;

namespace BranoMex.Prirara.VisualStudio.Language
{
  public abstract partial class TaskProviderBase : IVsTaskProvider2, IVsTaskProvider3
  {
    /// <summary>
    /// Static registry shared by every provider instance: the constructor adds to it, Unregister
    /// removes from it, and CreateAllMarkers walks it.
    /// </summary>
    private static readonly List<TaskProviderBase> fTaskProviders = new List<TaskProviderBase>();
    private TaskItemList fTasks;
    private IVsTaskList fList;
    /// <summary>
    /// Cookie issued by RegisterTaskProvider; Unregister treats zero as not registered, so
    /// resetting it makes a second Unregister do nothing.
    /// </summary>
    private uint fCookie;

    protected abstract string GetProviderName();
    protected abstract Guid GetProviderGuid();

    public TaskProviderBase()
    {
      fTasks = new TaskItemList();
      fCookie = 0;
      // Registration happens as soon as the object is built, so the IVsTaskList service must
      // already be available at that point.
      fList = Package.GetGlobalService(typeof(IVsTaskList)) as IVsTaskList;
      fList.RegisterTaskProvider(this, out fCookie);
      Providers.Add(this);
    }

    internal static List<TaskProviderBase> Providers
    {
      get { return fTaskProviders; }
    }

    protected TaskItemList Tasks
    {
      get { return fTasks; }
    }

    /// <summary>
    /// Gives every task of every registered provider that still has no marker another try, for
    /// example tasks whose file had no running buffer when they were created.
    /// </summary>
    internal static void CreateAllMarkers()
    {
      foreach (TaskProviderBase provider in Providers)
        provider.CreateMarkers();
    }

    internal void CreateMarkers()
    {
      fTasks.CreateMissingMarkers();
    }

    /// <summary>
    /// Markers are removed before the list is cleared, so no marker remains after its task is gone;
    /// the refresh then makes the task list drop the items.
    /// </summary>
    protected void TasksClear()
    {
      if (fTasks != null)
      {
        foreach (TaskItem task in fTasks)
          task.RemoveMarker();
      }
      fTasks.Clear();
      TasksRefresh();
    }

    protected void TasksRefresh()
    {
      fList.RefreshTasks(fCookie);
    }

    protected void TaskAdd(TaskItem aTask)
    {
      fTasks.Add(aTask);
    }

    protected bool AddOrUpdateTask(IVsTaskProvider3 aProvider, MARKERTYPE aMarkerType, bool aReadOnly, VSTASKPRIORITY aPriority, int aLine, int aStartColumn, int aEndLine, int aEndColumn, string aText, bool aChecked, string aFilename, IVsTextLines aBuffer, VSTASKCATEGORY aCategory, int aSubCategoryIndex, string aHelpKeyword, string aTipText, bool aCreateMarker)
    {
      TaskItem task = fTasks.Find(t =>
        t.MarkerType == aMarkerType &&
        t.Line2 == aLine &&
        t.StartColumn == aStartColumn &&
        t.EndLine == aEndLine &&
        t.EndColumn == aEndColumn &&
        string.Compare(t.Text, aText, StringComparison.InvariantCulture) == 0 &&
        (string.Compare(t.Document2, aFilename, StringComparison.InvariantCultureIgnoreCase) == 0 || t.TextLines == aBuffer));
      bool result = false;
      if (task == null)
      {
        // A new TaskItem starts with IsCurrent true, so the next RemoveStaleTasks keeps it.
        task = new TaskItem(aProvider, aMarkerType, aReadOnly, aPriority, aLine, aStartColumn, aEndLine, aEndColumn, aText, aChecked, aFilename, aBuffer, aCategory, aSubCategoryIndex, aHelpKeyword, aTipText, aCreateMarker);
        TaskAdd(task);
        result = true;
      }
      else
        task.IsCurrent = true;
      return result;
    }

    protected void ResetTaskFlags()
    {
      if (fTasks != null)
      {
        foreach (TaskItem task in fTasks)
          task.IsCurrent = false;
      }
    }

    protected bool RemoveStaleTasks()
    {
      bool result = false;
      // Walks backwards so RemoveAt only moves items already visited. Example: with three tasks
      // and index 1 stale, removing it shifts index 2 down to 1, which has already been checked.
      for (int i = fTasks.Count - 1; i >= 0; i--)
      {
        if (!fTasks[i].IsCurrent)
        {
          result = true;
          fTasks[i].RemoveMarker();
          fTasks.RemoveAt(i);
        }
      }
      return result;
    }

    /// <summary>
    /// Tasks and their markers are cleared while the task list is still reachable, then the
    /// provider unregisters and leaves the static registry.
    /// </summary>
    public void Unregister()
    {
      if (fList != null && fCookie != 0)
      {
        TasksClear();
        fList.UnregisterTaskProvider(fCookie);
        fList = null;
        fCookie = 0;
        Providers.Remove(this);
      }
    }

    public int OnEndTaskEdit(IVsTaskItem TaskItem, int Accept, out int Rejected)
    {
      Rejected = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int OnBeginTaskEdit(IVsTaskItem TaskItem)
    {
      return VSConstants.E_NOTIMPL;
    }

    public int GetSurrogateProviderGuid(out Guid SurrogateProviderGuid)
    {
      SurrogateProviderGuid = Guid.Empty;
      return VSConstants.E_NOTIMPL;
    }

    public int GetProviderToolbar(out Guid ClassGuid, out uint MenuId)
    {
      ClassGuid = Guid.Empty;
      MenuId = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int GetProviderName(out string Name)
    {
      Name = GetProviderName();
      return VSConstants.S_OK;
    }

    public int GetProviderGuid(out Guid Guid)
    {
      Guid = GetProviderGuid();
      return VSConstants.S_OK;
    }

    public int GetProviderFlags(out uint Flags)
    {
      Flags = 0;
      return VSConstants.S_OK;
    }

    public int GetColumnCount(out int ColumnCount)
    {
      ColumnCount = 0;
      return VSConstants.S_OK;
    }

    public int GetColumn(int Column, VSTASKCOLUMN[] Col)
    {
      return VSConstants.E_NOTIMPL;
    }

    /// <summary>
    /// Always reports one subcategory. A size query, either ListSize 0 with a null array or an
    /// empty array, only sets Actual to 1. The name "Error" is written only when ListSize is
    /// exactly 1.
    /// </summary>
    public int SubcategoryList(uint ListSize, string[] SubcategoryNames, out uint Actual)
    {
      Actual = 0;
      if ((ListSize == 0 && SubcategoryNames == null) || SubcategoryNames.Length == 0)
        Actual = 1;
      else
      {
        Actual = 1;
        if (ListSize == 1)
          SubcategoryNames[0] = "Error";
      }
      return VSConstants.S_OK;
    }

    public int ReRegistrationKey(out string Key)
    {
      Key = null;
      return VSConstants.S_OK;
    }

    /// <summary>
    /// When the task list itself is released, the provider unregisters, which also removes it from
    /// the static registry.
    /// </summary>
    public int OnTaskListFinalRelease(IVsTaskList pTaskList)
    {
      Unregister();
      return VSConstants.S_OK;
    }

    public int MaintainInitialTaskOrder(out int OrderBehavior)
    {
      OrderBehavior = 0;
      return VSConstants.S_OK;
    }

    public int ImageList(out IntPtr Hbitmap)
    {
      Hbitmap = IntPtr.Zero;
      return VSConstants.E_NOTIMPL;
    }

    /// <summary>
    /// The task list reads this provider's items through this enumerator built over fTasks.
    /// </summary>
    public int EnumTaskItems(out IVsEnumTaskItems EnumItems)
    {
      EnumItems = new TaskItemEnumerator(fTasks);
      return VSConstants.S_OK;
    }
  }
}

namespace App.Interop
{
  /// <summary>
  /// List of TaskItem objects; the only added behaviour is creating the markers that are still
  /// missing.
  /// </summary>
  public class TaskItemList : List<TaskItem>
  {
    public TaskItemList()
    {
    }

    public TaskItemList(int capacity) : base(capacity)
    {
    }

    public TaskItemList(IEnumerable<TaskItem> collection) : base(collection)
    {
    }

    public void CreateMissingMarkers()
    {
      foreach (TaskItem task in this)
      {
        // A null MarkerHandle means no marker yet; tasks that already have one are skipped, so
        // calling this again does not add duplicate markers.
        if (task.MarkerHandle == null)
          task.CreateMarker();
      }
    }
  }

  /// <summary>
  /// One Task List entry. It holds the data the task list asks for and, when its file is open, a
  /// text marker over the same range.
  /// </summary>
  public class TaskItem : IVsTaskItem, IVsTaskItem3
  {
    private MARKERTYPE fMarkerType;
    private IVsTextLines fBuffer;
    private IVsTaskProvider3 fTaskProvider;
    private VSTASKCATEGORY fCategory;
    private bool fIsChecked;
    private string fFilename;
    private int fEndColumn;
    private string fHelpKeyword;
    private int fLine;
    private int fEndLine;
    private IVsTextLineMarker fMarker;
    private TaskMarkerClient fMarkerCallback;
    private VSTASKPRIORITY fPriority;
    private string fTipText;
    private bool fReadonly;
    private int fColumn;
    private int fSubCategoryIndex;
    private string fText;
    private int fIconIx = -2;
    /// <summary>
    /// Backs IsCurrent; true from creation until ResetTaskFlags clears it.
    /// </summary>
    private bool fExists = true;

    public TaskItem(IVsTaskProvider3 aProvider, MARKERTYPE aMarkerType, bool aReadOnly, VSTASKPRIORITY aPriority, int aLine, int aStartColumn, int aEndLine, int aEndColumn, string aText, bool aChecked, string aFilename, IVsTextLines aBuffer, VSTASKCATEGORY aCategory, int aSubCategoryIndex, string aHelpKeyword, string aTipText, bool aCreateMarker)
    {
      fTaskProvider = aProvider;
      fMarkerType = aMarkerType;
      fReadonly = aReadOnly;
      fPriority = aPriority;
      fColumn = aStartColumn;
      fEndColumn = aEndColumn;
      fLine = aLine;
      fEndLine = aEndLine;
      fText = aText;
      fIsChecked = aChecked;
      fBuffer = aBuffer;
      // Only an empty file name is replaced by the buffer's name; a null name is stored as null,
      // and then CreateMarker and NavigateTo skip the file lookup.
      if (aFilename == "" && aBuffer != null)
        fFilename = BranoMex.Prirara.VisualStudio.Utilities.FileUtils.FileNameOf(aBuffer);
      else
        fFilename = aFilename;
      fCategory = aCategory;
      fSubCategoryIndex = aSubCategoryIndex;
      fHelpKeyword = aHelpKeyword;
      fTipText = aTipText;
      // The marker client is created even when no marker is made now, so a later CreateMarker can
      // pass it to the buffer.
      fMarkerCallback = new TaskMarkerClient(this);
      if (aCreateMarker)
        CreateMarker();
    }

    /// <summary>
    /// Does nothing if a marker already exists or there is no file name. When no running buffer is
    /// returned for the file, fMarker stays null, so CreateMissingMarkers can try again. The stored
    /// range and marker type are passed to CreateLineMarker unchanged.
    /// </summary>
    public void CreateMarker()
    {
      if (fMarker != null || string.IsNullOrEmpty(fFilename))
        return;
      IVsTextLines lines = DocumentHolder.GetRunningTextLines(fFilename);
      if (lines != null)
      {
        IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
        lines.CreateLineMarker((int)fMarkerType, fLine, fColumn, fEndLine, fEndColumn, fMarkerCallback, markers);
        fMarker = markers[0];
      }
    }

    /// <summary>
    /// The marker is invalidated and then its runtime-callable wrapper is released until the count
    /// reaches zero. Setting it to null lets CreateMarker build a new one later.
    /// </summary>
    public void RemoveMarker()
    {
      if (fMarker != null)
      {
        fMarker.Invalidate();
        if (Marshal.IsComObject(fMarker))
        {
          while (Marshal.ReleaseComObject(fMarker) > 0)
          {
          }
        }
        fMarker = null;
      }
    }

    public int SubcategoryIndex(out int Category)
    {
      Category = fSubCategoryIndex;
      return VSConstants.S_OK;
    }

    public int put_Text(string Text)
    {
      fText = Text;
      return VSConstants.S_OK;
    }

    public int put_Priority(VSTASKPRIORITY Priority)
    {
      fPriority = Priority;
      return VSConstants.S_OK;
    }

    public int put_Checked(int Checked)
    {
      fIsChecked = Checked != 0;
      return VSConstants.S_OK;
    }

    public int OnFilterTask(int SubcategoryIndex)
    {
      return VSConstants.E_NOTIMPL;
    }

    public int OnDeleteTask()
    {
      return VSConstants.E_NOTIMPL;
    }

    /// <summary>
    /// Looks up the help service only when the keyword is not the empty string; a missing service
    /// is ignored and the call still returns S_OK.
    /// </summary>
    public int NavigateToHelp()
    {
      if (fHelpKeyword != "")
      {
        Microsoft.VisualStudio.VSHelp.Help help = Package.GetGlobalService(typeof(Microsoft.VisualStudio.VSHelp.SVsHelp)) as Microsoft.VisualStudio.VSHelp.Help;
        if (help != null)
          help.DisplayTopicFromF1Keyword(fHelpKeyword);
      }
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The buffer is looked up from the file name on first use and cached in fBuffer for later
    /// calls. With no buffer, the method returns S_OK without moving the caret.
    /// </summary>
    public int NavigateTo()
    {
      if (fBuffer == null && fFilename != null && fFilename != "")
        fBuffer = DocumentHolder.GetTextLinesHack(fFilename);
      if (fBuffer != null)
      {
        Guid viewGuid = VSConstants.LOGVIEWID_TextView;
        IVsTextManager manager = Package.GetGlobalService(typeof(SVsTextManager)) as IVsTextManager;
        manager.NavigateToLineAndColumn(fBuffer, ref viewGuid, fLine, fColumn, fEndLine, fEndColumn);
      }
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The stored line is written out even when it is zero or negative; only the return code then
    /// changes to E_INVALIDARG.
    /// </summary>
    public int Line(out int Line)
    {
      Line = fLine;
      if (fLine <= 0)
        return VSConstants.E_INVALIDARG;
      return VSConstants.S_OK;
    }

    public int IsReadOnly(VSTASKFIELD Field, out int Value)
    {
      Value = fReadonly ? 1 : 0;
      return VSConstants.S_OK;
    }

    public int ImageListIndex(out int Index)
    {
      Index = fIconIx;
      return VSConstants.S_OK;
    }

    public int HasHelp(out int HasHelp)
    {
      HasHelp = 0;
      return VSConstants.S_OK;
    }

    public int get_Text(out string Text)
    {
      Text = fText;
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Only the first slot is filled; an empty array is left as it is and still gets S_OK.
    /// </summary>
    public int get_Priority(VSTASKPRIORITY[] Priority)
    {
      if (Priority.Length > 0)
        Priority[0] = fPriority;
      return VSConstants.S_OK;
    }

    public int get_Checked(out int Checked)
    {
      Checked = fIsChecked ? 1 : 0;
      return VSConstants.S_OK;
    }

    public int Document(out string PathName)
    {
      PathName = fFilename;
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Like Line: the value is always written out, and a start column of zero or below returns
    /// E_INVALIDARG.
    /// </summary>
    public int Column(out int Column)
    {
      Column = fColumn;
      if (fColumn <= 0)
        return VSConstants.E_INVALIDARG;
      return VSConstants.S_OK;
    }

    public int Category(VSTASKCATEGORY[] Category)
    {
      if (Category.Length > 0)
        Category[0] = fCategory;
      return VSConstants.S_OK;
    }

    public int CanDelete(out int Delete)
    {
      Delete = 0;
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Casting to DisplayMode and comparing with its default checks whether ColumnIx is 0. Column 0
    /// yields the tip text; any other index yields its own number as text, e.g. 3 gives "3".
    /// </summary>
    public int GetColumnValue(int ColumnIx, out uint cs, out uint category, out object oColValue, out string pbstrViewData)
    {
      category = 0;
      pbstrViewData = "";
      if ((DisplayMode)ColumnIx == default(DisplayMode))
      {
        cs = 1;
        oColValue = fTipText;
        return VSConstants.S_OK;
      }
      cs = 1;
      oColValue = ColumnIx.ToString();
      return VSConstants.S_OK;
    }

    public int GetDefaultEditField(out int EditFieldIx)
    {
      EditFieldIx = -1;
      return VSConstants.E_NOTIMPL;
    }

    public int GetEnumCount(int ColumnIx, out int Count)
    {
      Count = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int GetEnumValue(int ColumnIx, int NdxEnum, out object Value, out string ViewData)
    {
      Value = null;
      ViewData = "";
      return VSConstants.E_NOTIMPL;
    }

    public int GetNavigationStatusText(out string StatusText)
    {
      StatusText = fText;
      return VSConstants.S_OK;
    }

    public int GetSurrogateProviderGuid(out Guid SurrogateProviderGuid)
    {
      SurrogateProviderGuid = Guid.Empty;
      return VSConstants.E_NOTIMPL;
    }

    public int GetTaskName(out string TaskName)
    {
      TaskName = fText;
      return VSConstants.S_OK;
    }

    public int GetTaskProvider(out IVsTaskProvider3 TaskProvider)
    {
      TaskProvider = fTaskProvider;
      return VSConstants.E_NOTIMPL;
    }

    /// <summary>
    /// Only column 0, the default DisplayMode value, has a tip; every other column gets the empty
    /// string.
    /// </summary>
    public int GetTipText(int Column, out string Text)
    {
      Text = "";
      if ((DisplayMode)Column == default(DisplayMode))
        Text = fTipText;
      return VSConstants.S_OK;
    }

    public int IsDirty(out int Dirty)
    {
      Dirty = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int OnLinkClicked(int Column, int Button)
    {
      return VSConstants.E_NOTIMPL;
    }

    public int SetColumnValue(int Column, ref object Value)
    {
      return VSConstants.E_NOTIMPL;
    }

    public IVsTaskProvider3 Provider
    {
      get { return fTaskProvider; }
      set { fTaskProvider = value; }
    }

    public VSTASKCATEGORY Category2
    {
      get { return fCategory; }
      set { fCategory = value; }
    }

    public bool IsChecked
    {
      get { return fIsChecked; }
      set { fIsChecked = value; }
    }

    public string Document2
    {
      get { return fFilename; }
      set { fFilename = value; }
    }

    public int EndColumn
    {
      get { return fEndColumn; }
      set { fEndColumn = value; }
    }

    public string HelpKeyword
    {
      get { return fHelpKeyword; }
      set { fHelpKeyword = value; }
    }

    public int ImageListIndex2
    {
      get { return fIconIx; }
      set { fIconIx = value; }
    }

    public int Line2
    {
      get { return fLine; }
      set { fLine = value; }
    }

    public int EndLine
    {
      get { return fEndLine; }
      set { fEndLine = value; }
    }

    public IVsTextLineMarker MarkerHandle
    {
      get { return fMarker; }
      set { fMarker = value; }
    }

    public TaskMarkerClient MarkerClient
    {
      get { return fMarkerCallback; }
      set { fMarkerCallback = value; }
    }

    public VSTASKPRIORITY Priority
    {
      get { return fPriority; }
      set { fPriority = value; }
    }

    public string TipText
    {
      get { return fTipText; }
      set { fTipText = value; }
    }

    public bool ReadOnly
    {
      get { return fReadonly; }
      set { fReadonly = value; }
    }

    public int StartColumn
    {
      get { return fColumn; }
      set { fColumn = value; }
    }

    public int SubcategoryIndex2
    {
      get { return fSubCategoryIndex; }
      set { fSubCategoryIndex = value; }
    }

    public string Text
    {
      get { return fText; }
      set { fText = value; }
    }

    public MARKERTYPE MarkerType
    {
      get { return fMarkerType; }
    }

    public IVsTextLines TextLines
    {
      get { return fBuffer; }
    }

    /// <summary>
    /// Read and written by the provider's mark-and-sweep update; a task that is false when
    /// RemoveStaleTasks runs is removed along with its marker.
    /// </summary>
    public bool IsCurrent
    {
      get { return fExists; }
      set { fExists = value; }
    }
  }

  /// <summary>
  /// The callback object passed to CreateLineMarker. Apart from the tooltip and command queries, it
  /// ignores every marker and buffer event.
  /// </summary>
  public class TaskMarkerClient : IVsTextMarkerClient
  {
    private TaskItem fTask;

    public TaskMarkerClient(TaskItem aTask)
    {
      fTask = aTask;
    }

    public void OnBufferSave(string pszFileName)
    {
    }

    public void OnBeforeBufferClose()
    {
    }

    public void OnAfterSpanReload()
    {
    }

    public int OnAfterMarkerChange(IVsTextMarker pMarker)
    {
      return VSConstants.S_OK;
    }

    public void MarkerInvalidated()
    {
    }

    /// <summary>
    /// The tooltip is the task's current Text. An empty output array returns E_POINTER.
    /// </summary>
    public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
    {
      if (pbstrText.Length > 0)
      {
        pbstrText[0] = fTask.Text;
        return VSConstants.S_OK;
      }
      return VSConstants.E_POINTER;
    }

    /// <summary>
    /// Reports a command with empty text and zero flags. Each array is checked in turn, and the
    /// first empty one returns E_POINTER.
    /// </summary>
    public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
    {
      if (pbstrText.Length > 0)
        pbstrText[0] = "";
      else
        return VSConstants.E_POINTER;
      if (pcmdf.Length > 0)
        pcmdf[0] = 0;
      else
        return VSConstants.E_POINTER;
      return VSConstants.S_OK;
    }

    public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
    {
      return VSConstants.S_OK;
    }
  }
}
