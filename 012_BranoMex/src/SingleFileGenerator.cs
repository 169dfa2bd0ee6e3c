/*
 * Connects one source file of a project to its compilation document. It watches the file on disk,
 * reacts to each finished compile, and serves the code model, CodeDom providers, custom-tool runs
 * and build action names for that file. Each finished compile hands its result to a per-file
 * comment task provider and to this object, and ProcessDocument records the designer subtype on
 * the file node and, for AssemblyInfo.pas, the project's assembly version. When the project or
 * type information is not ready, the object waits in the static FileRegistry until RevalidateFiles
 * retries it and removes it on success. Passing a null node to SetNodeInterface detaches events
 * and drops references.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.Project;
using BranoMex.Prirara.VisualStudio.Utilities;
using BranoMex.Prirara.VisualStudio.Language;
using BranoMex.Prirara.VisualStudio.Properties;
using App.Interop;

public partial class SingleFileGenerator : EditorBase, IPriraraFileInfo
{
    #region Fields

    /// <summary>
    /// Watches only this file's name in its directory; Changed events run OnFileChange until
    /// SetNodeInterface detaches the handler.
    /// </summary>
    private FileSystemWatcher m_watcher;
    /// <summary>
    /// Build action names, filled by LoadBuildActions, extended by AddBuildAction and read by index
    /// through GetBuildAction.
    /// </summary>
    private StringCollection m_stringcollection = new StringCollection();

    private string m_filename = "";
    private ProjectInfo m_projectInfo = null;
    /// <summary>
    /// Holds the comment tasks for this file; SetNodeInterface unregisters it and sets it to null
    /// on teardown.
    /// </summary>
    private CommentTaskProvider m_commentTasks = new CommentTaskProvider();
    private IPriraraFileNode m_node;
    #endregion

    #region Properties

    /// <summary>
    /// Exposes the compilation document so GetCodeDomProvider can reach another generator's
    /// document.
    /// </summary>
    protected global::ParseTree.CodeDocument Hierarchy
    {
        get { return CompilationEnvironment; }
    }

    public IPriraraFileNode FileNode
    {
        get
        {
            return m_node;
        }
        set
        {
            m_node = value;
        }
    }

    #endregion

    #region static stuff

    /// <summary>
    /// Generators whose code-model update could not finish yet. DoFireCodeModelChange adds entries
    /// without duplicates, and RevalidateFiles retries and removes them.
    /// </summary>
    public static List<SingleFileGenerator> FileRegistry = new List<SingleFileGenerator>();

    #endregion

    #region Constructor

    /// <summary>
    /// Subscribes to the document's finished compiles and registers this object as its "cfinfo"
    /// service. If a compile result already exists, it is handed over at once in the same way
    /// OnSettingsChanged does later, so tasks and subtype do not wait for the next compile. A null
    /// document skips all of this, but the file watcher is still created.
    /// </summary>
    public SingleFileGenerator( ProjectInfo projinfo, string fn, global::ParseTree.CodeDocument ce)
    {
        m_filename = fn;
        m_projectInfo = projinfo;
        CompilationEnvironment = ce;
        if (CompilationEnvironment != null)
        {
            CompilationEnvironment.CompilationFinished += OnSettingsChanged;
            CompilationEnvironment.SetService("cfinfo", this);
            if (CompilationEnvironment.HasCompileResult)
            {
                CommandRouter.SetParentsForCodeModel(m_commentTasks, CompilationEnvironment.LatestCompileResult, true);
                CommandRouter.SetParentsForCodeModel(this, CompilationEnvironment.LatestCompileResult, false);
            }
        }
        m_watcher = new FileSystemWatcher( Path.GetDirectoryName(fn), Path.GetFileName(fn));
        m_watcher.EnableRaisingEvents = true;
        m_watcher.Changed += new FileSystemEventHandler(OnFileChange);
    }

    #endregion

    #region file stuff

    /// <summary>
    /// Creates a fresh FileDocData on each call and keeps the latest one in m_fileDocData; m_node
    /// must be set, or reading FileHierarchy throws.
    /// </summary>
    protected FileDocData CreateSiteProvider()
    {
        m_fileDocData = new FileDocData(m_filename, m_node.FileHierarchy);
        return m_fileDocData;
    }

    /// <summary>
    /// Reads a file's current text from the open editor buffer when the running document table has
    /// the document, and otherwise from doc data created for the file on disk. Throws when no text
    /// could be read.
    /// </summary>
    static internal string ReadFileText(string filename)
    {
        string result = null;
        IVsRunningDocumentTable pIVsRunningDocumentTable = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
        uint documentCookie;
        IntPtr documentPointer = IntPtr.Zero;

        IVsHierarchy hierarchy;
        uint itemId;
        // The read lock is released below only on the path where the document was found open.
        pIVsRunningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, filename, out hierarchy, out itemId, out documentPointer, out documentCookie);

        bool isOpened = false;
        IVsPersistDocData persistData;
        if (documentPointer == IntPtr.Zero)
        {
            // The document is not open yet.
            documentCookie = 0;

            // Get persist data:
            persistData = FileUtils.CreateDesignerDocData(filename);
        }
        else
        {
            isOpened = true;
            persistData = (IVsPersistDocData)Marshal.GetObjectForIUnknown(documentPointer);
        }

        if (persistData != null)
        {
            result = ReadDocumentText(persistData);
        }

        // unlock the document again
        if (isOpened && pIVsRunningDocumentTable != null)
            pIVsRunningDocumentTable.UnlockDocument((uint)(_VSRDTFLAGS.RDT_ReadLock | _VSRDTFLAGS.RDT_Unlock_NoSave), documentCookie);

        if (result == null)
            throw new Exception( Resources.strCant_read_binary_file_for_generator_input);
        return result;
    }

    /// <summary>
    /// Returns null when the doc data neither is a text buffer nor provides one.
    /// </summary>
    static internal string ReadDocumentText(IVsPersistDocData persistData)
    {
        string result = null;
        IVsTextLines lines = persistData as IVsTextLines;
        if (lines == null)
        {
            IVsTextBufferProvider provider = persistData as IVsTextBufferProvider;
            if (provider != null)
                provider.GetTextBuffer(out lines);
        }

        if (lines != null)
        {
            //Flush the data if we have a text stream
            IVsTextStream textStream = lines as IVsTextStream;
            if (textStream != null)
            {
                IVsBatchUpdate batchUpdate = textStream as IVsBatchUpdate;
                if (batchUpdate != null)
                {
                    // Pending batched edits are flushed first so the text read includes them.
                    batchUpdate.FlushPendingUpdates(0);
                }
            }

            // retrieve the size of the binary array
            int numLines, length;
            lines.GetLineCount(out numLines);
            lines.GetLengthOfLine(numLines - 1, out length);

            lines.GetLineText(0, 0, numLines - 1, length, out result);
        }
        return result;
    }

    /// <summary>
    /// Replaces a file's content with str. If the edit query or the save query does not come back
    /// OK, it returns without writing and without reporting it. An open document gets its whole
    /// buffer replaced in the editor; a closed one is overwritten on disk as UTF-8.
    /// </summary>
    static internal void WriteFileText(string filename, string str)
    {
        //Check out the file if necessary.
        IVsQueryEditQuerySave2 queryEditQuerySave = Package.GetGlobalService(typeof(SVsQueryEditQuerySave)) as IVsQueryEditQuerySave2;

        const uint qef = 65;

        uint receivedResult, receivedFlags;
        // The file must be cleared for editing (for example checked out) first. Any result other
        // than S_OK, or an edit that is not allowed, stops the write.
        if (queryEditQuerySave.QueryEditFiles(qef, 1, new string[] { filename }, null, null, out receivedResult, out receivedFlags) != VSConstants.S_OK
            || receivedResult != (uint)tagVSQueryEditResult.QER_EditOK)
        {
            return;
        }

        // check if the file is opened through GUI
        IVsRunningDocumentTable pIVsRunningDocumentTable = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
        uint documentCookie;
        IntPtr documentPointer = IntPtr.Zero;
        uint itemId;

        IVsHierarchy hierarchy;
        // Locks the document for edit while its buffer is replaced. The unlock below passes
        // edit-lock flags.
        pIVsRunningDocumentTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_EditLock, filename, out hierarchy, out itemId, out documentPointer, out documentCookie);

        if (documentPointer == IntPtr.Zero)
        {
            // it is not yet opened
            // request a save into that file
            uint saveResult;
            VSQEQS_FILE_ATTRIBUTE_DATA[] fileAttrs = new VSQEQS_FILE_ATTRIBUTE_DATA[1];
            if (queryEditQuerySave.QuerySaveFile(filename, 0, fileAttrs, out saveResult) != VSConstants.S_OK
                || saveResult != (uint)tagVSQuerySaveResult.QSR_SaveOK)
                return;

            // The false argument makes the writer overwrite rather than append.
            using (StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8))
            {
                sw.Write(str);
            }
        }
        else
        {
            // it is opened by the gui
            IVsPersistDocData persistDocData = Marshal.GetObjectForIUnknown(documentPointer) as IVsPersistDocData;
            if (persistDocData != null)
            {
                IVsTextLines textLines = persistDocData as IVsTextLines;
                if (textLines == null)
                {
                    IVsTextBufferProvider textProvider = persistDocData as IVsTextBufferProvider;
                    if (textProvider != null)
                        textProvider.GetTextBuffer(out textLines);
                }

                if (textLines != null)
                {
                    int lineCount;
                    textLines.GetLineCount(out lineCount);
                    int lengthOfLine;
                    textLines.GetLengthOfLine(lineCount - 1, out lengthOfLine);
                    // str is copied to unmanaged memory for ReplaceLines, which is told it holds
                    // str.Length characters.
                    IntPtr text = Marshal.StringToCoTaskMemAuto(str);
                    Microsoft.VisualStudio.TextManager.Interop.TextSpan[] changes = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
                    lineCount--;
                    textLines.ReplaceLines(0, 0, lineCount, lengthOfLine, text, str.Length, changes);
                }
            }
            // Releases the edit lock taken by FindAndLockDocument above.
            pIVsRunningDocumentTable.UnlockDocument((uint)(_VSRDTFLAGS.RDT_EditLock | _VSRDTFLAGS.RDT_Unlock_NoSave), documentCookie);
        }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs on a thread-pool thread when the watched file changes. A file not open in an editor is
    /// refreshed from disk before the generator runs. Any exception is discarded here, so a failure
    /// only skips this run.
    /// </summary>
    private void OnFileChange(object source, FileSystemEventArgs e)
    {
        // A null node means the object is not attached or has been torn down.
        if (m_node == null)
            return;
        try
        {
            if (!CodeWindowManager.OpenFiles.Contains(m_filename) && CompilationEnvironment != null)
                CompilationEnvironment.Refresh();
            
            m_node.RunGenerator();
        }
        catch (Exception )
        { }
    }

    /// <summary>
    /// Called for each finished compile through ProcessDocument; the assemblyinfo.pas name check
    /// ignores case.
    /// </summary>
    private void FireCodeModelChangeEvents(CompilationResult result)
    {
        try
        {
            if (Path.GetFileName(m_filename).ToLower() == "assemblyinfo.pas") // special case for assemblyinfo
                DoFireCodeModelChangeAssemblyInfo(result);
            DoFireCodeModelChange(result);
            // Retries waiting generators only when the registry holds another one: with [this]
            // alone nothing runs, while with [other] or two or more entries RevalidateFiles runs.
            // The check comes after DoFireCodeModelChange, which may just have added this object.
            if ((SingleFileGenerator.FileRegistry.Count == 1 && SingleFileGenerator.FileRegistry[0] != this) || SingleFileGenerator.FileRegistry.Count > 1)
                RevalidateFiles();
        }
        catch (Exception )
        {
        }
    }

    private void DoFireCodeModelChangeAssemblyInfo(CompilationResult result)
    {
        global::ParseTree.CompilationUnit cmodel = result.File;
        if ((cmodel != null) && (cmodel.TopNode != null))
        {
            IPriraraProjectNode projectNode = m_projectInfo.ProjectNode;
            EnvDTE.Project prj = projectNode != null ? projectNode.GetDTEProject() : null;
            if (prj == null)
                return;
            foreach (object node in cmodel.TopNode)
            {
                if (node is global::ParseTree.NamespaceDeclaration)
                {
                    global::ParseTree.NamespaceDeclaration nsp = (global::ParseTree.NamespaceDeclaration)node;
                    foreach (object cn in nsp)
                    {
                        if (cn is global::ParseTree.AttributeNode)
                        {
                            if ((((global::ParseTree.AttributeNode)cn).Arguments != null) && (((global::ParseTree.AttributeNode)cn).Arguments.Items.Count == 1))
                            {
                                string type = ((global::ParseTree.AttributeNode)cn).Name.GetString(false);
                                string data = ((global::ParseTree.SyntaxNode)((global::ParseTree.AttributeNode)cn).Arguments.Items[0].Value).GetString(false).Replace("'", "");
                                if (type.ToLower()== "assemblyversion")
                                    prj.Properties.Item("AssemblyVersion").Value = data;
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the node's designer subtype and designable class name from the first type declaration
    /// in the result. It returns true when done. It returns false after adding itself to
    /// FileRegistry when the project is missing, loading or uninitialized, the node or document is
    /// gone, the type can't be found yet, or compilation was aborted. Other exceptions are ignored
    /// and still return true, so RevalidateFiles drops the entry.
    /// </summary>
    private bool DoFireCodeModelChange(CompilationResult result)
    {
        if (m_projectInfo.Project == null || m_projectInfo.Loading || !m_projectInfo.Project.Initialized || m_node == null || CompilationEnvironment == null)
        {
            if (!FileRegistry.Contains(this))
                FileRegistry.Add(this);
            return false;
        }

        try
        {
            // Only the first type declaration decides; a file without one ends up as plain code
            // with an empty class name.
            global::ParseTree.Scope decl = (global::ParseTree.Scope)result.FindDescendant(global::ParseTree.MessageCode.TypeDeclaration);

            var subType = FileSubType.Code;

            if (decl != null)
            {
                string type = decl.Name;
                CoreModel.TypeReference typeInfo = CompilationEnvironment.Project.FindType(null, null, CompilationEnvironment, type);
                if (typeInfo != null)
                {
                    string category = typeInfo.DesignableCategory;
                    if (category == null)
                        category = "";
                    // A missing category counts as code. An unknown category stays Code unless the
                    // base class list contains system.web.httpapplication in that lowercase
                    // spelling, which makes the file GlobalAsax.
                    switch (category.ToLower())
                    {
                        case "":
                        case "code":
                            subType = FileSubType.Code;
                            break;
                        case "form":
                            subType = FileSubType.Form;
                            break;
                        case "usercontrol":
                            subType = FileSubType.UserControl;
                            break;
                        case "component":
                            subType = FileSubType.Component;
                            break;
                        case "aspxcodebehind":
                            subType = FileSubType.AspNet;
                            break;
                        default:
                            if (decl.BaseClasses != null && decl.BaseClasses.Contains("system.web.httpapplication"))
                                subType = FileSubType.GlobalAsax;
                            break;
                    }
                }
                else
                {
                    if (!FileRegistry.Contains(this))
                        FileRegistry.Add(this);
                    return false;
                }
            }

            m_node.DesignerSubType = subType;
            if (subType != FileSubType.Code)
                m_node.DesignableClassName = decl.Name;
            else
                m_node.DesignableClassName = "";
        }
        catch (SyntaxTree.CompilationAbortedException)
        {
            if (!FileRegistry.Contains(this))
                FileRegistry.Add(this);
            return false;
        }
        catch ( Exception)
        {
        }

        return true;
    } 
    #endregion

    #region Afterburners
    /// <summary>
    /// Rewrites the refType attribute value in the first page directive of fn to fn's file name
    /// plus .pas. With refType Codebehind the pattern is
    /// &lt;%@.*Codebehind="(?&lt;cbname&gt;.*?)".*%&gt;, and Default.aspx then points to
    /// Default.aspx.pas.
    /// </summary>
    private void ReplaceReferenceInFile(string fn, string refType)
    {
        string nn = Path.GetFileName(fn) + ".pas";
        string exp = string.Format("<%@.*{0}=\"(?<cbname>.*?)\".*%>", refType);
        BuildNotifier.DocumentHolder doc = BuildNotifier.DocumentHolder.Open(fn);
        if (doc == null)
        {
            // Reads m_filename, which Rename has already set to fn before calling here; the result
            // is written back to fn.
            string whole = ReadFileText(m_filename);
            Match mm = Regex.Match(whole, exp, RegexOptions.IgnoreCase);
            if (mm != null && mm.Success)
            {
                Group gg = mm.Groups["cbname"];
                if (gg != null)
                {
                    whole = whole.Remove(gg.Index, gg.Length).Insert(gg.Index, nn);
                    using (StreamWriter ww = new StreamWriter(fn))
                        ww.Write(whole);
                }
            }
        }
        else
        {
            // The text to search comes from GetName of the open document; match offsets are turned
            // into line and column for the in-editor replace.
            string whole = doc.GetName();
            Match mm = Regex.Match(whole, exp, RegexOptions.IgnoreCase);
            if (mm != null && mm.Success)
            {
                Group gg = mm.Groups["cbname"];
                if (gg != null)
                {
                    TextRange rr = new TextRange();
                    int line, col;
                    doc.TextLines.GetLineIndexOfPosition(gg.Index, out line, out col);
                    rr.StartLine = line;
                    rr.StartColumn = col;
                    doc.TextLines.GetLineIndexOfPosition(gg.Index + gg.Length, out line, out col);
                    rr.EndLine = line;
                    rr.EndColumn = col;
                    doc.Replace(nn, rr);
                }
            }
        }
    }
    #endregion

    #region QueueGeneration

    /// <summary>
    /// Retries each waiting generator. One whose document is gone, or whose latest compile now
    /// succeeds, is removed, and the scan restarts at index 0, since ix = -1 becomes 0 after the
    /// increment. With [A,B,C] where only B succeeds, B goes and A and C are checked again; entries
    /// that still fail stay. Each restart removes one entry, so the loop ends.
    /// </summary>
    public static void RevalidateFiles()
    {
        for (int ix = 0; ix < SingleFileGenerator.FileRegistry.Count; ix++)
        {
            SingleFileGenerator efnp = SingleFileGenerator.FileRegistry[ix];
            if (efnp.CompilationEnvironment == null
            || (efnp.CompilationEnvironment.Compiled && efnp.CompilationEnvironment.HasCompileResult && efnp.DoFireCodeModelChange(efnp.CompilationEnvironment.LatestCompileResult)))
            {
                ix = -1;
                SingleFileGenerator.FileRegistry.Remove(efnp);
            }
        }
    }

    #endregion

    #region Rest of IPriraraFileInfo stuff

    /// <summary>
    /// Attaches the file node. A null node tears the object down: comment tasks are unregistered,
    /// compile and watcher events unhooked, and the document, doc data and project references
    /// dropped. Later calls that use those fields then meet null.
    /// </summary>
    public void SetNodeInterface(IPriraraFileNode node)
    {
        m_node = node;
        if (m_node == null)
        {
            m_commentTasks.Unregister();
            m_commentTasks = null;
            if (CompilationEnvironment != null)
            {
                CompilationEnvironment.CompilationFinished -= OnSettingsChanged;
                CompilationEnvironment.SetService("cfinfo", null);
            }
            // Removing a newly created delegate works because delegates compare by target and
            // method.
            m_watcher.Changed -= new FileSystemEventHandler(OnFileChange);
            m_watcher = null;
            CompilationEnvironment = null;
            m_fileDocData = null;
            m_projectInfo = null;
        }
    }

    /// <summary>
    /// Runs the single-file generator registered under strProgID on this file. The output path is
    /// the input path with the generator's default extension, and the file is created empty if
    /// missing. The input text comes from ReadFileText, so an open editor's content is used.
    /// bstrInputFileContents is passed in the position Generate uses for the default namespace.
    /// </summary>
    public void RunCustomTool2(string strProgID, string bstrInputFileContents, Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider, object projectItemObj, uint itemId, out string outputFileName)
    {
        Guid clsid = FileUtils.GetGeneratorClsid(strProgID);
        IVsSingleFileGenerator gen = m_projectInfo.GetGenerator(clsid);

        GeneratorServiceProvider2005 gsp = new GeneratorServiceProvider2005(serviceProvider, projectItemObj);
        gsp.ProjectItemId = itemId;

        IObjectWithSite site = (IObjectWithSite)gen;

        // The generator gets this provider, carrying the project item and its id, as its site
        // before any other call.
        site.SetSite(gsp);

        string extension = "";
        ErrorHandler.ThrowOnFailure(gen.DefaultExtension(out extension));
        string outputfile = Path.ChangeExtension(m_filename, extension);

        if (!System.IO.File.Exists(outputfile))
            FileUtils.CreateEmptyFileOnDisk(outputfile);

        string data;

        data = ReadFileText(m_filename);

        IntPtr[] inoutArray = new IntPtr[1];

        uint dataOut;
        // On success the generator returns a COM-allocated buffer of dataOut bytes in
        // inoutArray[0], freed here after the text is written.
        int result = gen.Generate(m_filename, data, bstrInputFileContents, inoutArray, out dataOut, null);
        if (result >= 0)
        {
            // the returned pointer is a UTF-8 encoded string. To properly convert that to .NET, we first need to marshal it as a byte array:
            byte[] arr = new byte[dataOut];
            Marshal.Copy(inoutArray[0], arr, 0, (int)dataOut);
            MemoryStream ms = new MemoryStream(arr);
            // and then we can read that byte array using a UTF8 reader to get our properly decoded string:
            string nsrc;
            using (StreamReader sr = new StreamReader(ms)) // by default, it's set up to read UTF8
                nsrc = sr.ReadToEnd();

            WriteFileText(outputfile, nsrc);
            Marshal.FreeCoTaskMem(inoutArray[0]);
        }
        else
        {
            try
            {
                // A failing result is turned into an exception and discarded, so the caller still
                // gets outputFileName while the output file keeps its earlier content.
                ErrorHandler.ThrowOnFailure(result);
            }
            catch (System.Exception)
            {
            }
        }
        outputFileName = outputfile;
    }


    /// <summary>
    /// Updates every place that holds the file name. For .pas files, the doc data path, the CodeDom
    /// service and the compilation document learn the new name, and the source is reloaded from the
    /// open editor or from disk. For the four page extensions, both Codebehind and CodeFile
    /// directives are pointed at the new name plus .pas.
    /// </summary>
    public void Rename(string strFileName)
    {
        string ext = Path.GetExtension(strFileName).ToLower();
        if (ext == ".pas")
        {
            if (m_fileDocData != null)
                m_fileDocData.FilePath = strFileName;
            CompilationEnvironment.Project.CodeDomService.FileRenamed(m_filename, strFileName);
            CompilationEnvironment.Filename = strFileName;
            BuildNotifier.DocumentHolder ocf = BuildNotifier.DocumentHolder.Open(strFileName);
            if (ocf != null)
                CompilationEnvironment.Source = ocf.GetName();
            else
                CompilationEnvironment.ReloadSource(1000);
        }
        // Must be set before ReplaceReferenceInFile, which reads m_filename when the page is not
        // open.
        m_filename = strFileName;
        if (Array.IndexOf(new string[] { ".asax", ".ascx", ".asmx", ".aspx" }, ext) != -1)
        {
            ReplaceReferenceInFile(strFileName, "Codebehind");
            ReplaceReferenceInFile(strFileName, "CodeFile");
        }
    }

    /// <summary>
    /// True when no compile has happened yet, or when the latest result has no error messages;
    /// warnings alone still count, e.g. 3 messages with 0 errors. False with no document, no
    /// result, any error, or an exception while reading.
    /// </summary>
    public bool ModelOK()
    {
        bool result = false;
        if (CompilationEnvironment != null)
        {
            if (!CompilationEnvironment.Compiled)
                return true;
            try
            {
                CompilationResult oc = CompilationEnvironment.LatestCompileResult;
                if (oc != null && !(oc.Messages.Count > 0 && oc.Messages.ErrorCount() >= 1))
                    result = true;
            }
            catch
            { result = false; }
        }
        return result;
    }

    /// <summary>
    /// Rebuilds the build action list from the names the compiler supplies for the include file. It
    /// then adds each value name under the current user's BuildActions key that is not already
    /// present, compared with case.
    /// </summary>
    public void LoadBuildActions(string cp_str_includefile)
    {
        m_stringcollection.Clear();

        var fac = new VSPriraraCompilerFactory();
        IVSPriraraCompiler comp = fac.GetCompiler();
        comp.SetReferences(cp_str_includefile, m_stringcollection);
        RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BranoMex\Prirara\BuildActions");
        string[] options = key.GetValueNames();
        for (int ix = 0; ix < options.Length; ix++)
            if (!m_stringcollection.Contains(options[ix]))
                m_stringcollection.Add(options[ix]);
    }

    /// <summary>
    /// Builds a code model only for .pas files with active text lines; otherwise it returns null.
    /// </summary>
    public EnvDTE.FileCodeModel GetFileCodeModel(EnvDTE.ProjectItem pi)
    {
        EnvDTE.FileCodeModel codeModel = null;
        string ext = Path.GetExtension(m_filename).ToLower();
        if (ext == ".pas")
        {
            IVsTextLines textLines = BuildNotifier.DocumentHolder.GetActiveTextLines(m_filename);
            if (textLines != null)
            {
                try
                {
                    codeModel = new BranoMex.Prirara.VisualStudio.Language.FileCodeModel(CompilationEnvironment, ShellServices.Dte, pi, textLines);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        return codeModel;
    }

    /// <summary>
    /// Scans the DTE's 1-based document collection. Names compare case-sensitively, the last match
    /// wins, and null is returned when none matches.
    /// </summary>
    public EnvDTE.Document GetDocument(string filename)
    {
        EnvDTE.Document doc = null;
        int num = ((EnvDTE._DTE)ShellServices.Dte).Documents.Count;
        for (int ix = 1; ix <= num; ix++)
        {
            EnvDTE.Document d = ((EnvDTE._DTE)ShellServices.Dte).Documents.Item(ix);
            if (String.Compare(d.FullName, filename) == 0)
                doc = d;
        }
        return doc;
    }

    /// <summary>
    /// Without a compilation document, a plain provider is returned. Otherwise a design-time
    /// provider is built from this file's and info's documents and fresh site providers, so info
    /// must be a SingleFileGenerator with its node set.
    /// </summary>
    public object GetCodeDomProvider(IPriraraFileInfo info)
    {
        BranoMex.Prirara.CodeDom.PriraraCodeProvider provider;
        if (this.CompilationEnvironment == null)
            provider = new BranoMex.Prirara.CodeDom.PriraraCodeProvider();
        else
            provider = new global::DesignTime.DesignTimeCodeProvider(CompilationEnvironment, (info as SingleFileGenerator).Hierarchy, (global::ParseTree.IBuildSource)CreateSiteProvider(), (global::ParseTree.IBuildSource)(info as SingleFileGenerator).CreateSiteProvider());

        return new App.Levels.CodeDomProviderWrapper(provider);
    }

    public object GetCodeDomProvider()
    {
        if (this.CompilationEnvironment == null)
            return new App.Levels.CodeDomProviderWrapper(new BranoMex.Prirara.CodeDom.PriraraCodeProvider());
        else
        {
            global::DesignTime.DesignTimeCodeProvider cpp = new global::DesignTime.DesignTimeCodeProvider(CompilationEnvironment, (global::ParseTree.IBuildSource)CreateSiteProvider());
            return new App.Levels.CodeDomProviderWrapper(cpp);
        }
    }

    public int GetBuildActionCount()
    {
        return m_stringcollection.Count;
    }

    public string GetBuildAction(int index)
    {
        return m_stringcollection[index];
    }

    /// <summary>
    /// Returns the index of an existing name, compared ignoring case. Otherwise it appends the name
    /// and writes a zero value for every listed name missing from the registry key, so
    /// LoadBuildActions finds them next time.
    /// </summary>
    public void AddBuildAction(String strNewItem, out int itemIndex)
    {
        for (Int32 i = 0; i < m_stringcollection.Count; i++)
        {
            if (string.Compare(m_stringcollection[i], strNewItem, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                itemIndex = i;
                return;
            }
        }
        itemIndex = m_stringcollection.Add(strNewItem);
        RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BranoMex\Prirara\BuildActions");
        for (Int32 i = 0; i < m_stringcollection.Count; i++)
        {
            Object o = key.GetValue(m_stringcollection[i]);
            if (o == null)
                key.SetValue(m_stringcollection[i], 0);
        }
    }

    /// <summary>
    /// Entry point for a finished compile; it returns false in every case.
    /// </summary>
    public bool ProcessDocument(CompilationResult result)
    {
        FireCodeModelChangeEvents(result);
        return false;
    }

    #endregion

    #region compileFinished
    /// <summary>
    /// Handles the document's CompilationFinished event. It hands the new result first to the
    /// comment task provider, with true, and then to this object, with false.
    /// </summary>
    public void OnSettingsChanged(object sender, CompilationFinishedEventArgs ce)
    {
        CommandRouter.SetParentsForCodeModel(m_commentTasks, ce.Result, true);
        CommandRouter.SetParentsForCodeModel(this, ce.Result, false);
    }
    #endregion
}
