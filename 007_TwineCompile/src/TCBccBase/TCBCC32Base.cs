/*
 * Wraps the bcc32.exe command-line compiler as an MSBuild tool task: a large set of string and
 * boolean parameters are stored as plain field-backed properties, with their defaults set by the
 * field initializers. Only a few of them drive work in this class. AddOptionString appends the
 * source-debugging, inlining and precompiled-header switches after the base class's own switches.
 * BeforeGetCommandLine rewrites properties in place for header injection and for single-file
 * assembly output. GetInputs hands over the Compile items, and ResolveOutputs predicts the output
 * paths into ObjFiles. These hooks overwrite caller-supplied values, so a reused instance carries
 * the rewritten values into later runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.Build.BuildEngine;

namespace TCBccBase {
    /// <summary>
    /// Task to invoke the bcc32.exe tool.
    /// </summary>
    public class TCBCC32Base : TwineCompile.Ref.Common.BaseTask {

        /// <summary>
        /// Public, static and not readonly, so assigning it changes the value for every instance in
        /// the process. None of this class's own methods read it.
        /// </summary>
        public static string MetadataLocation = "bcc32task.xml";
        /// <summary>
        /// Holds the same text that ToolName returns, but ToolName uses its own literal, so
        /// reassigning this static field does not change the tool name or the executable path.
        /// </summary>
        public static string TaskName = "bcc32";

        #region Properties
        /// <summary>
        /// Value of the AutoDepCheck property.
        /// </summary>
        private bool AutoDepCheck_Field = true;

        /// <summary>
        /// Value of the AllCodeguardOptions property.
        /// </summary>
        private bool AllCodeguardOptions_Field;

        /// <summary>
        /// Value of the AllCompatibilityFlags property.
        /// </summary>
        private bool AllCompatibilityFlags_Field;

        /// <summary>
        /// Value of the AllowNonConstCalls property.
        /// </summary>
        private bool AllowNonConstCalls_Field;

        /// <summary>
        /// Value of the AllWarnings property.
        /// </summary>
        private bool AllWarnings_Field;

        /// <summary>
        /// Value of the AsmToObj property.
        /// </summary>
        private bool AsmToObj_Field;

        /// <summary>
        /// Value of the Assembler property.
        /// </summary>
        private string Assembler_Field;

        /// <summary>
        /// Value of the AssemblerOptions property.
        /// </summary>
        private string AssemblerOptions_Field;

        /// <summary>
        /// Value of the BackwardCompatibility property.
        /// </summary>
        private bool BackwardCompatibility_Field;

        /// <summary>
        /// The CallingConvention property.
        /// </summary>
        private string CallingConvention_Field = "C";

        /// <summary>
        /// The CodeguardDebugLevel property.
        /// </summary>
        private string CodeguardDebugLevel_Field = "None";

        /// <summary>
        /// Value of the CodeView4DebugInfo property.
        /// </summary>
        private bool CodeView4DebugInfo_Field;

        /// <summary>
        /// The Compile property.
        /// </summary>
        private ITaskItem[] Compile_Field;

        /// <summary>
        /// Value of the CompileToAssembly property.
        /// </summary>
        private bool CompileToAssembly_Field;

        /// <summary>
        /// Value of the CompileToAssemblyOutputFilename property.
        /// </summary>
        private string CompileToAssemblyOutputFilename_Field;

        /// <summary>
        /// Value of the ConstructorDisplacements property.
        /// </summary>
        private bool ConstructorDisplacements_Field;

        /// <summary>
        /// Value of the CorrectFDIVFlaw property.
        /// </summary>
        private bool CorrectFDIVFlaw_Field;

        /// <summary>
        /// Value of the CPPCompileAlways property.
        /// </summary>
        private bool CPPCompileAlways_Field;

        /// <summary>
        /// The DataAlignment property.
        /// </summary>
        private string DataAlignment_Field = "QWord";

        /// <summary>
        /// Value of the DebugLineNumbers property.
        /// </summary>
        private bool DebugLineNumbers_Field;

        /// <summary>
        /// Value of the DefaultCharUnsigned property.
        /// </summary>
        private bool DefaultCharUnsigned_Field;

        /// <summary>
        /// Value of the Defines property.
        /// </summary>
        private string Defines_Field;

        /// <summary>
        /// Value of the DestructorCleanup property.
        /// </summary>
        private bool DestructorCleanup_Field = true;

        /// <summary>
        /// Value of the DisableDigraphScanner property.
        /// </summary>
        private bool DisableDigraphScanner_Field;

        /// <summary>
        /// Value of the DisableOptimizations property.
        /// </summary>
        private bool DisableOptimizations_Field;

        /// <summary>
        /// Value of the DisableWarnings property.
        /// </summary>
        private bool DisableWarnings_Field;

        /// <summary>
        /// Value of the DontMangleCCInSymbolNames property.
        /// </summary>
        private bool DontMangleCCInSymbolNames_Field;

        /// <summary>
        /// Value of the DontUnderscoreExportedSymbolNames property.
        /// </summary>
        private bool DontUnderscoreExportedSymbolNames_Field;

        /// <summary>
        /// Value of the DOSHeaderSearchAlgorithm property.
        /// </summary>
        private bool DOSHeaderSearchAlgorithm_Field;

        /// <summary>
        /// Value of the EliminateDeadStore property.
        /// </summary>
        private bool EliminateDeadStore_Field;

        /// <summary>
        /// Value of the EliminateDuplicateExpressions property.
        /// </summary>
        private bool EliminateDuplicateExpressions_Field;

        /// <summary>
        /// Value of the EnableBatchCompilation property.
        /// </summary>
        private bool EnableBatchCompilation_Field;

        /// <summary>
        /// Value of the EnableCodePaging property.
        /// </summary>
        private string EnableCodePaging_Field;

        /// <summary>
        /// Value of the EnableExceptionHandling property.
        /// </summary>
        private bool EnableExceptionHandling_Field = true;

        /// <summary>
        /// Value of the EnableRTTI property.
        /// </summary>
        private bool EnableRTTI_Field = true;

        /// <summary>
        /// Value of the ExceptionLocationInfo property.
        /// </summary>
        private bool ExceptionLocationInfo_Field;

        /// <summary>
        /// Value of the ExpandIntrinsics property.
        /// </summary>
        private bool ExpandIntrinsics_Field;

        /// <summary>
        /// Value of the ExplicitSpecializationAsMemberFunc property.
        /// </summary>
        private bool ExplicitSpecializationAsMemberFunc_Field;

        /// <summary>
        /// Value of the ExtendedErrorInfo property.
        /// </summary>
        private bool ExtendedErrorInfo_Field;

        /// <summary>
        /// Value of the FastExceptionPrologs property.
        /// </summary>
        private bool FastExceptionPrologs_Field;

        /// <summary>
        /// Value of the FastFloatingPoint property.
        /// </summary>
        private bool FastFloatingPoint_Field = true;

        /// <summary>
        /// Value of the GenerateConsoleApp property.
        /// </summary>
        private bool GenerateConsoleApp_Field;

        /// <summary>
        /// Value of the GenerateDLL property.
        /// </summary>
        private bool GenerateDLL_Field;

        /// <summary>
        /// Value of the GenerateMultithreaded property.
        /// </summary>
        private bool GenerateMultithreaded_Field;

        /// <summary>
        /// Value of the GenerateUnicode property.
        /// </summary>
        private bool GenerateUnicode_Field;

        /// <summary>
        /// Value of the GenerateWindowsApp property.
        /// </summary>
        private bool GenerateWindowsApp_Field;

        /// <summary>
        /// Value of the GlobalDestructorCount property.
        /// </summary>
        private bool GlobalDestructorCount_Field;

        /// <summary>
        /// Value of the GlobalFuncsInOwnSegment property.
        /// </summary>
        private bool GlobalFuncsInOwnSegment_Field = true;

        /// <summary>
        /// Value of the HideExceptionVars property.
        /// </summary>
        private bool HideExceptionVars_Field;

        /// <summary>
        /// Value of the HonorMemPtrPrecision property.
        /// </summary>
        private bool HonorMemPtrPrecision_Field;

        /// <summary>
        /// Value of the IgnoreSystemHeaders property.
        /// </summary>
        private bool IgnoreSystemHeaders_Field;

        /// <summary>
        /// Value of the IncludeContentsOfHeaders property.
        /// </summary>
        private string IncludeContentsOfHeaders_Field;

        /// <summary>
        /// Value of the IncludePath property.
        /// </summary>
        private string IncludePath_Field;

        /// <summary>
        /// Value of the InlineFunctionExpansion property.
        /// </summary>
        private bool InlineFunctionExpansion_Field = true;

        /// <summary>
        /// The InstructionSet property.
        /// </summary>
        private string InstructionSet_Field = "3";

        /// <summary>
        /// Value of the IntegerSizedEnums property.
        /// </summary>
        private bool IntegerSizedEnums_Field = true;

        /// <summary>
        /// Value of the IntegerTypeEnums property.
        /// </summary>
        private bool IntegerTypeEnums_Field;

        /// <summary>
        /// Value of the InternalDefines property.
        /// </summary>
        private string InternalDefines_Field;

        /// <summary>
        /// The LanguageCompliance property.
        /// </summary>
        private string LanguageCompliance_Field = "Elrevia";

        /// <summary>
        /// Value of the LoopInductionReduction property.
        /// </summary>
        private bool LoopInductionReduction_Field;

        /// <summary>
        /// The MaxIdentifierLength property.
        /// </summary>
        private string MaxIdentifierLength_Field = "250";

        /// <summary>
        /// The MemberPtrKind property.
        /// </summary>
        private string MemberPtrKind_Field = "Default";

        /// <summary>
        /// Value of the MergeDuplicateStrings property.
        /// </summary>
        private bool MergeDuplicateStrings_Field;

        /// <summary>
        /// Value of the MonitorGlobalAndStackData property.
        /// </summary>
        private bool MonitorGlobalAndStackData_Field;

        /// <summary>
        /// Value of the MonitorInlinePtrAccess property.
        /// </summary>
        private bool MonitorInlinePtrAccess_Field;

        /// <summary>
        /// Value of the MonitorThis property.
        /// </summary>
        private bool MonitorThis_Field;

        /// <summary>
        /// Value of the MSHeaderSearchAlgorithm property.
        /// </summary>
        private bool MSHeaderSearchAlgorithm_Field = true;

        /// <summary>
        /// Value of the NativeCodeForMultiByte property.
        /// </summary>
        private bool NativeCodeForMultiByte_Field;

        /// <summary>
        /// Value of the NestedComments property.
        /// </summary>
        private bool NestedComments_Field;

        /// <summary>
        /// Value of the NewOperatorNames property.
        /// </summary>
        private bool NewOperatorNames_Field;

        /// <summary>
        /// Value of the NoAutodependency property.
        /// </summary>
        private bool NoAutodependency_Field;

        /// <summary>
        /// Value of the NoDllOrMTDestructorCleanup property.
        /// </summary>
        private bool NoDllOrMTDestructorCleanup_Field;

        /// <summary>
        /// Value of the NoLink property.
        /// </summary>
        private bool NoLink_Field;

        /// <summary>
        /// Value of the NonConstRefBinding property.
        /// </summary>
        private bool NonConstRefBinding_Field;

        /// <summary>
        /// The ObjFiles property.
        /// </summary>
        private ITaskItem[] ObjFiles_Field;

        /// <summary>
        /// Value of the OldElreviaClassLayout property.
        /// </summary>
        private bool OldElreviaClassLayout_Field;

        /// <summary>
        /// Value of the OldForStatementScoping property.
        /// </summary>
        private bool OldForStatementScoping_Field;

        /// <summary>
        /// Value of the OldOverloadRules property.
        /// </summary>
        private bool OldOverloadRules_Field;

        /// <summary>
        /// Value of the OldRefTypes property.
        /// </summary>
        private bool OldRefTypes_Field;

        /// <summary>
        /// Value of the OldStyleClassArgs property.
        /// </summary>
        private bool OldStyleClassArgs_Field;

        /// <summary>
        /// Value of the OldStyleTemplateSpec property.
        /// </summary>
        private bool OldStyleTemplateSpec_Field;

        /// <summary>
        /// Value of the OldStyleVirdef property.
        /// </summary>
        private bool OldStyleVirdef_Field;

        /// <summary>
        /// Value of the OldTernaryOperators property.
        /// </summary>
        private bool OldTernaryOperators_Field;

        /// <summary>
        /// Value of the OldUsingRules property.
        /// </summary>
        private bool OldUsingRules_Field;

        /// <summary>
        /// Value of the OptimizeForSize property.
        /// </summary>
        private bool OptimizeForSize_Field;

        /// <summary>
        /// Value of the OptimizeForSpeed property.
        /// </summary>
        private bool OptimizeForSpeed_Field;

        /// <summary>
        /// Value of the OptimizeJumps property.
        /// </summary>
        private bool OptimizeJumps_Field;

        /// <summary>
        /// Value of the OptimizeVariables property.
        /// </summary>
        private bool OptimizeVariables_Field;

        /// <summary>
        /// Value of the OutputBrowserInfo property.
        /// </summary>
        private bool OutputBrowserInfo_Field;

        /// <summary>
        /// Value of the OutputDir property.
        /// </summary>
        private string OutputDir_Field;

        /// <summary>
        /// Value of the OutputFilename property.
        /// </summary>
        private string OutputFilename_Field;

        /// <summary>
        /// Value of the PCHCache property.
        /// </summary>
        private bool PCHCache_Field;

        /// <summary>
        /// Value of the PCHInject property.
        /// </summary>
        private string PCHInject_Field;

        /// <summary>
        /// Value of the PCHName property.
        /// </summary>
        private string PCHName_Field;

        /// <summary>
        /// The PCHUsage property.
        /// </summary>
        private string PCHUsage_Field = "GenerateAndUse";

        /// <summary>
        /// Value of the PCHWithExternalTypeFiles property.
        /// </summary>
        private bool PCHWithExternalTypeFiles_Field = true;

        /// <summary>
        /// Value of the PentiumInstructionScheduling property.
        /// </summary>
        private bool PentiumInstructionScheduling_Field;

        /// <summary>
        /// The PrecompiledHeaderFile property.
        /// </summary>
        private ITaskItem[] PrecompiledHeaderFile_Field;

        /// <summary>
        /// Value of the PreventPCHInjection property.
        /// </summary>
        private bool PreventPCHInjection_Field;

        /// <summary>
        /// Value of the PushThisFirst property.
        /// </summary>
        private bool PushThisFirst_Field;

        /// <summary>
        /// Value of the QuietFloatingPoint property.
        /// </summary>
        private bool QuietFloatingPoint_Field = true;

        /// <summary>
        /// Value of the ReplaceHeaderName property.
        /// </summary>
        private string ReplaceHeaderName_Field;

        /// <summary>
        /// Value of the ReverseOrderForMultiCharConst property.
        /// </summary>
        private bool ReverseOrderForMultiCharConst_Field;

        /// <summary>
        /// Value of the SelectedOptimizations property.
        /// </summary>
        private bool SelectedOptimizations_Field;

        /// <summary>
        /// The SelectedWarnings property.
        /// </summary>
        private bool SelectedWarnings_Field = true;

        /// <summary>
        /// Value of the SlowExceptionEpilogues property.
        /// </summary>
        private bool SlowExceptionEpilogues_Field;

        /// <summary>
        /// Value of the SlowVirtualBasePtrs property.
        /// </summary>
        private bool SlowVirtualBasePtrs_Field;

        /// <summary>
        /// The SmartPCHCache property.
        /// </summary>
        private bool SmartPCHCache_Field = true;

        /// <summary>
        /// Value of the SourceDebuggingOn property.
        /// </summary>
        private bool SourceDebuggingOn_Field;

        /// <summary>
        /// Value of the StackFrames property.
        /// </summary>
        private bool StackFrames_Field;

        /// <summary>
        /// Value of the StopBatchAfterErrors property.
        /// </summary>
        private string StopBatchAfterErrors_Field = "1";

        /// <summary>
        /// Value of the StopBatchAfterFirstError property.
        /// </summary>
        private bool StopBatchAfterFirstError_Field;

        /// <summary>
        /// Value of the StopBatchAfterWarnings property.
        /// </summary>
        private string StopBatchAfterWarnings_Field = "255";

        /// <summary>
        /// Value of the StopPCHAfter property.
        /// </summary>
        private string StopPCHAfter_Field;

        /// <summary>
        /// Value of the StringLiteralsNonConst property.
        /// </summary>
        private bool StringLiteralsNonConst_Field;

        /// <summary>
        /// Value of the StringsInReadOnlyDataSeg property.
        /// </summary>
        private bool StringsInReadOnlyDataSeg_Field;

        /// <summary>
        /// Value of the StringsInWriteableDataSeg property.
        /// </summary>
        private bool StringsInWriteableDataSeg_Field;

        /// <summary>
        /// Value of the SuppressBanner property.
        /// </summary>
        private bool SuppressBanner_Field;

        /// <summary>
        /// Value of the TargetOutputDir property.
        /// </summary>
        private string TargetOutputDir_Field;

        /// <summary>
        /// The TemplateGeneration property.
        /// </summary>
        private string TemplateGeneration_Field = "Default";

        /// <summary>
        /// Value of the Undefines property.
        /// </summary>
        private string Undefines_Field;

        /// <summary>
        /// The UnderscoreSymbolNames property.
        /// </summary>
        private bool UnderscoreSymbolNames_Field = true;

        /// <summary>
        /// The UseRegisterVariables property.
        /// </summary>
        private string UseRegisterVariables_Field = "Always";

        /// <summary>
        /// Value of the UserSuppliedOptions property.
        /// </summary>
        private string UserSuppliedOptions_Field;

        /// <summary>
        /// Value of the UTF8Output property.
        /// </summary>
        private bool UTF8Output_Field;

        /// <summary>
        /// Value of the VCCompatibility property.
        /// </summary>
        private bool VCCompatibility_Field;

        /// <summary>
        /// The VirtualTables property.
        /// </summary>
        private string VirtualTables_Field = "Smart";

        /// <summary>
        /// Value of the VTablePtrAtFront property.
        /// </summary>
        private bool VTablePtrAtFront_Field;

        /// <summary>
        /// The wali property.
        /// </summary>
        private bool wali_Field = true;

        /// <summary>
        /// Value of the wamb property.
        /// </summary>
        private bool wamb_Field;

        /// <summary>
        /// Value of the wamp property.
        /// </summary>
        private bool wamp_Field;

        /// <summary>
        /// Value of the WarningIsError property.
        /// </summary>
        private bool WarningIsError_Field;

        /// <summary>
        /// The wasc property.
        /// </summary>
        private bool wasc_Field = true;

        /// <summary>
        /// Value of the wasm property.
        /// </summary>
        private bool wasm_Field;

        /// <summary>
        /// The watr property.
        /// </summary>
        private bool watr_Field = true;

        /// <summary>
        /// The waus property.
        /// </summary>
        private bool waus_Field = true;

        /// <summary>
        /// Value of the wbbf property.
        /// </summary>
        private bool wbbf_Field;

        /// <summary>
        /// The wbei property.
        /// </summary>
        private bool wbei_Field = true;

        /// <summary>
        /// The wbig property.
        /// </summary>
        private bool wbig_Field = true;

        /// <summary>
        /// The wccc property.
        /// </summary>
        private bool wccc_Field = true;

        /// <summary>
        /// Value of the wcln property.
        /// </summary>
        private bool wcln_Field;

        /// <summary>
        /// The wcni property.
        /// </summary>
        private bool wcni_Field = true;

        /// <summary>
        /// The wcod property.
        /// </summary>
        private bool wcod_Field = true;

        /// <summary>
        /// The wcom property.
        /// </summary>
        private bool wcom_Field = true;

        /// <summary>
        /// The wcpt property.
        /// </summary>
        private bool wcpt_Field = true;

        /// <summary>
        /// The wcsu property.
        /// </summary>
        private bool wcsu_Field = true;

        /// <summary>
        /// The wdat property.
        /// </summary>
        private bool wdat_Field = true;

        /// <summary>
        /// Value of the wdef property.
        /// </summary>
        private bool wdef_Field;

        /// <summary>
        /// The wdex property.
        /// </summary>
        private bool wdex_Field = true;

        /// <summary>
        /// The wdig property.
        /// </summary>
        private bool wdig_Field = true;

        /// <summary>
        /// The wdpr property.
        /// </summary>
        private bool wdpr_Field = true;

        /// <summary>
        /// The wdpu property.
        /// </summary>
        private bool wdpu_Field = true;

        /// <summary>
        /// The wdsz property.
        /// </summary>
        private bool wdsz_Field = true;

        /// <summary>
        /// The wdup property.
        /// </summary>
        private bool wdup_Field = true;

        /// <summary>
        /// The weas property.
        /// </summary>
        private bool weas_Field = true;

        /// <summary>
        /// The weff property.
        /// </summary>
        private bool weff_Field = true;

        /// <summary>
        /// Value of the wexc property.
        /// </summary>
        private bool wexc_Field;

        /// <summary>
        /// The wext property.
        /// </summary>
        private bool wext_Field = true;

        /// <summary>
        /// The whch property.
        /// </summary>
        private bool whch_Field = true;

        /// <summary>
        /// The whid property.
        /// </summary>
        private bool whid_Field = true;

        /// <summary>
        /// The wias property.
        /// </summary>
        private bool wias_Field = true;

        /// <summary>
        /// The wibc property.
        /// </summary>
        private bool wibc_Field = true;

        /// <summary>
        /// The wiex property.
        /// </summary>
        private bool wiex_Field = true;

        /// <summary>
        /// The wifr property.
        /// </summary>
        private bool wifr_Field = true;

        /// <summary>
        /// The will property.
        /// </summary>
        private bool will_Field = true;

        /// <summary>
        /// Value of the wimp property.
        /// </summary>
        private bool wimp_Field;

        /// <summary>
        /// The winc property.
        /// </summary>
        private bool winc_Field = true;

        /// <summary>
        /// The WindowsVersionDefines property.
        /// </summary>
        private string WindowsVersionDefines_Field = "Unspecified";

        /// <summary>
        /// Value of the winl property.
        /// </summary>
        private bool winl_Field;

        /// <summary>
        /// The wlin property.
        /// </summary>
        private bool wlin_Field = true;

        /// <summary>
        /// The wlvc property.
        /// </summary>
        private bool wlvc_Field = true;

        /// <summary>
        /// The wmcc property.
        /// </summary>
        private bool wmcc_Field = true;

        /// <summary>
        /// The wmcs property.
        /// </summary>
        private bool wmcs_Field = true;

        /// <summary>
        /// The wmes property.
        /// </summary>
        private bool wmes_Field = true;

        /// <summary>
        /// The wmls property.
        /// </summary>
        private bool wmls_Field = true;

        /// <summary>
        /// The wmnc property.
        /// </summary>
        private bool wmnc_Field = true;

        /// <summary>
        /// The wmpc property.
        /// </summary>
        private bool wmpc_Field = true;

        /// <summary>
        /// The wmpd property.
        /// </summary>
        private bool wmpd_Field = true;

        /// <summary>
        /// The wmsg property.
        /// </summary>
        private bool wmsg_Field = true;

        /// <summary>
        /// Value of the wnak property.
        /// </summary>
        private bool wnak_Field;

        /// <summary>
        /// The wncf property.
        /// </summary>
        private bool wncf_Field = true;

        /// <summary>
        /// The wnci property.
        /// </summary>
        private bool wnci_Field = true;

        /// <summary>
        /// The wncl property.
        /// </summary>
        private bool wncl_Field = true;

        /// <summary>
        /// The wnfd property.
        /// </summary>
        private bool wnfd_Field = true;

        /// <summary>
        /// The wngu property.
        /// </summary>
        private bool wngu_Field = true;

        /// <summary>
        /// The wnin property.
        /// </summary>
        private bool wnin_Field = true;

        /// <summary>
        /// The wnma property.
        /// </summary>
        private bool wnma_Field = true;

        /// <summary>
        /// The wnmu property.
        /// </summary>
        private bool wnmu_Field = true;

        /// <summary>
        /// Value of the wnod property.
        /// </summary>
        private bool wnod_Field;

        /// <summary>
        /// The wnop property.
        /// </summary>
        private bool wnop_Field = true;

        /// <summary>
        /// The wnpp property.
        /// </summary>
        private bool wnpp_Field = true;

        /// <summary>
        /// The wnsf property.
        /// </summary>
        private bool wnsf_Field = true;

        /// <summary>
        /// The wnst property.
        /// </summary>
        private bool wnst_Field = true;

        /// <summary>
        /// The wntd property.
        /// </summary>
        private bool wntd_Field = true;

        /// <summary>
        /// Value of the wntn property.
        /// </summary>
        private bool wntn_Field;

        /// <summary>
        /// The wnto property.
        /// </summary>
        private bool wnto_Field = true;

        /// <summary>
        /// The wnvf property.
        /// </summary>
        private bool wnvf_Field = true;

        /// <summary>
        /// The wobi property.
        /// </summary>
        private bool wobi_Field = true;

        /// <summary>
        /// The wobs property.
        /// </summary>
        private bool wobs_Field = true;

        /// <summary>
        /// The wofp property.
        /// </summary>
        private bool wofp_Field = true;

        /// <summary>
        /// The wonr property.
        /// </summary>
        private bool wonr_Field = true;

        /// <summary>
        /// The wosh property.
        /// </summary>
        private bool wosh_Field = true;

        /// <summary>
        /// The wovf property.
        /// </summary>
        private bool wovf_Field = true;

        /// <summary>
        /// Value of the wpad property.
        /// </summary>
        private bool wpad_Field;

        /// <summary>
        /// The wpar property.
        /// </summary>
        private bool wpar_Field = true;

        /// <summary>
        /// The wpch property.
        /// </summary>
        private bool wpch_Field = true;

        /// <summary>
        /// The wpck property.
        /// </summary>
        private bool wpck_Field = true;

        /// <summary>
        /// The wpcm property.
        /// </summary>
        private bool wpcm_Field = true;

        /// <summary>
        /// The wpia property.
        /// </summary>
        private bool wpia_Field = true;

        /// <summary>
        /// Value of the wpin property.
        /// </summary>
        private bool wpin_Field;

        /// <summary>
        /// The wpow property.
        /// </summary>
        private bool wpow_Field = true;

        /// <summary>
        /// Value of the wprc property.
        /// </summary>
        private bool wprc_Field;

        /// <summary>
        /// The wpre property.
        /// </summary>
        private bool wpre_Field = true;

        /// <summary>
        /// The wpro property.
        /// </summary>
        private bool wpro_Field = true;

        /// <summary>
        /// The wpsb property.
        /// </summary>
        private bool wpsb_Field = true;

        /// <summary>
        /// The wptl property.
        /// </summary>
        private bool wptl_Field = true;

        /// <summary>
        /// The wrch property.
        /// </summary>
        private bool wrch_Field = true;

        /// <summary>
        /// The wret property.
        /// </summary>
        private bool wret_Field = true;

        /// <summary>
        /// The wrng property.
        /// </summary>
        private bool wrng_Field = true;

        /// <summary>
        /// The wrpt property.
        /// </summary>
        private bool wrpt_Field = true;

        /// <summary>
        /// The wrvl property.
        /// </summary>
        private bool wrvl_Field = true;

        /// <summary>
        /// Value of the wsig property.
        /// </summary>
        private bool wsig_Field;

        /// <summary>
        /// The wspa property.
        /// </summary>
        private bool wspa_Field = true;

        /// <summary>
        /// Value of the wstl property.
        /// </summary>
        private bool wstl_Field;

        /// <summary>
        /// Value of the wstu property.
        /// </summary>
        private bool wstu_Field;

        /// <summary>
        /// Value of the wstv property.
        /// </summary>
        private bool wstv_Field;

        /// <summary>
        /// The wsus property.
        /// </summary>
        private bool wsus_Field = true;

        /// <summary>
        /// The wtai property.
        /// </summary>
        private bool wtai_Field = true;

        /// <summary>
        /// The wtes property.
        /// </summary>
        private bool wtes_Field = true;

        /// <summary>
        /// The wthr property.
        /// </summary>
        private bool wthr_Field = true;

        /// <summary>
        /// The wucn property.
        /// </summary>
        private bool wucn_Field = true;

        /// <summary>
        /// Value of the wucp property.
        /// </summary>
        private bool wucp_Field;

        /// <summary>
        /// Value of the wuse property.
        /// </summary>
        private bool wuse_Field;

        /// <summary>
        /// The wvoi property.
        /// </summary>
        private bool wvoi_Field = true;

        /// <summary>
        /// The wzdi property.
        /// </summary>
        private bool wzdi_Field = true;

        /// <summary>
        /// Value of the ZeroLengthEmptyBaseClass property.
        /// </summary>
        private bool ZeroLengthEmptyBaseClass_Field;

        /// <summary>
        /// Value of the ZeroLengthEmptyMemberFuncs property.
        /// </summary>
        private bool ZeroLengthEmptyMemberFuncs_Field;

        /// <summary>
        /// Like every plain property in this region, the getter and setter only read and write the
        /// backing field, with no validation, normalisation or side effects. The starting value
        /// comes from the field initializer, which for this one is the bool default, false.
        /// </summary>
        public bool AllCodeguardOptions {
            get {
                return this.AllCodeguardOptions_Field;
            }
            set {
                this.AllCodeguardOptions_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is stored independently of the individual compatibility flags, so
        /// setting it does not change OldForStatementScoping, OldOverloadRules or the other Old*
        /// properties.
        /// </summary>
        public bool AllCompatibilityFlags {
            get {
                return this.AllCompatibilityFlags_Field;
            }
            set {
                this.AllCompatibilityFlags_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool AllowNonConstCalls {
            get {
                return this.AllowNonConstCalls_Field;
            }
            set {
                this.AllowNonConstCalls_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, while SelectedWarnings defaults to true and DisableWarnings to false.
        /// The three are independent fields, so setting one leaves the others as they were, and all
        /// three can read true at once.
        /// </summary>
        public bool AllWarnings {
            get {
                return this.AllWarnings_Field;
            }
            set {
                this.AllWarnings_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is separate from CompileToAssembly, which is the flag
        /// BeforeGetCommandLine actually checks, so setting AsmToObj alone does not touch
        /// OutputFilename or NoLink.
        /// </summary>
        public bool AsmToObj {
            get {
                return this.AsmToObj_Field;
            }
            set {
                this.AsmToObj_Field = value;
            }
        }

        /// <summary>
        /// A free-form string that is null until set. No path check or quoting is applied when it
        /// is assigned.
        /// </summary>
        public string Assembler {
            get {
                return this.Assembler_Field;
            }
            set {
                this.Assembler_Field = value;
            }
        }

        /// <summary>
        /// A free-form string that is null until set. Whatever text is assigned is kept verbatim,
        /// including spaces and empty strings.
        /// </summary>
        public string AssemblerOptions {
            get {
                return this.AssemblerOptions_Field;
            }
            set {
                this.AssemblerOptions_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer, while NoAutodependency starts as false.
        /// The two are separate fields with no link between them, so a caller can set both to true
        /// and nothing here reconciles them.
        /// </summary>
        public bool AutoDepCheck {
            get {
                return this.AutoDepCheck_Field;
            }
            set {
                this.AutoDepCheck_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of AllCompatibilityFlags and of the Old*
        /// properties.
        /// </summary>
        public bool BackwardCompatibility {
            get {
                return this.BackwardCompatibility_Field;
            }
            set {
                this.BackwardCompatibility_Field = value;
            }
        }

        /// <summary>
        /// A string rather than an enum, defaulting to "C". Any text, null included, is accepted
        /// and kept with its original casing, because the setter does no validation.
        /// </summary>
        public string CallingConvention {
            get {
                return this.CallingConvention_Field;
            }
            set {
                this.CallingConvention_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "None". Within this class, only PCHUsage is ever compared
        /// against the literal "None", so this value carries no behaviour here.
        /// </summary>
        public string CodeguardDebugLevel {
            get {
                return this.CodeguardDebugLevel_Field;
            }
            set {
                this.CodeguardDebugLevel_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is stored separately from SourceDebuggingOn and DebugLineNumbers,
        /// and only SourceDebuggingOn affects the switches appended in AddOptionString.
        /// </summary>
        public bool CodeView4DebugInfo {
            get {
                return this.CodeView4DebugInfo_Field;
            }
            set {
                this.CodeView4DebugInfo_Field = value;
            }
        }

        /// <summary>
        /// Required, so MSBuild reports an error if the project does not supply it. The number of
        /// items decides which branch runs in BeforeGetCommandLine and ResolveOutputs: exactly one
        /// item enables the single-output paths. Each item's ItemSpec, and its optional Suffix
        /// metadata, feed the .obj names in ResolveOutputs.
        /// </summary>
        [Required]
        public ITaskItem[] Compile {
            get {
                return this.Compile_Field;
            }
            set {
                this.Compile_Field = value;
            }
        }

        /// <summary>
        /// Read only by BeforeGetCommandLine. When it is true and Compile holds exactly one item,
        /// OutputFilename is chosen and NoLink is forced to false. With zero or several Compile
        /// items, this flag changes nothing within this class.
        /// </summary>
        public bool CompileToAssembly {
            get {
                return this.CompileToAssembly_Field;
            }
            set {
                this.CompileToAssembly_Field = value;
            }
        }

        /// <summary>
        /// When it is null or exactly empty, BeforeGetCommandLine derives the name from the single
        /// source by swapping its extension to .asm. Any other value, including whitespace only, is
        /// copied unchanged into OutputFilename.
        /// </summary>
        public string CompileToAssemblyOutputFilename {
            get {
                return this.CompileToAssemblyOutputFilename_Field;
            }
            set {
                this.CompileToAssemblyOutputFilename_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ConstructorDisplacements {
            get {
                return this.ConstructorDisplacements_Field;
            }
            set {
                this.ConstructorDisplacements_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool CorrectFDIVFlaw {
            get {
                return this.CorrectFDIVFlaw_Field;
            }
            set {
                this.CorrectFDIVFlaw_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool CPPCompileAlways {
            get {
                return this.CPPCompileAlways_Field;
            }
            set {
                this.CPPCompileAlways_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "QWord". No set of allowed values is enforced, so misspelt
        /// values are stored as they are.
        /// </summary>
        public string DataAlignment {
            get {
                return this.DataAlignment_Field;
            }
            set {
                this.DataAlignment_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is stored independently of the other debugging flags.
        /// </summary>
        public bool DebugLineNumbers {
            get {
                return this.DebugLineNumbers_Field;
            }
            set {
                this.DebugLineNumbers_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool DefaultCharUnsigned {
            get {
                return this.DefaultCharUnsigned_Field;
            }
            set {
                this.DefaultCharUnsigned_Field = value;
            }
        }

        /// <summary>
        /// A single string that is null until set. This class does not split it into separate
        /// symbols.
        /// </summary>
        public string Defines {
            get {
                return this.Defines_Field;
            }
            set {
                this.Defines_Field = value;
            }
        }

        /// <summary>
        /// Starts as true, while NoDllOrMTDestructorCleanup starts as false. The two flags are
        /// stored independently of each other.
        /// </summary>
        public bool DestructorCleanup {
            get {
                return this.DestructorCleanup_Field;
            }
            set {
                this.DestructorCleanup_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool DisableDigraphScanner {
            get {
                return this.DisableDigraphScanner_Field;
            }
            set {
                this.DisableDigraphScanner_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It does not clear OptimizeForSize, OptimizeForSpeed or
        /// SelectedOptimizations when set, and those can still read true alongside it.
        /// </summary>
        public bool DisableOptimizations {
            get {
                return this.DisableOptimizations_Field;
            }
            set {
                this.DisableOptimizations_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It leaves SelectedWarnings, which starts as true, and all the
        /// lowercase w-prefixed flags unchanged.
        /// </summary>
        public bool DisableWarnings {
            get {
                return this.DisableWarnings_Field;
            }
            set {
                this.DisableWarnings_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool DontMangleCCInSymbolNames {
            get {
                return this.DontMangleCCInSymbolNames_Field;
            }
            set {
                this.DontMangleCCInSymbolNames_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, while UnderscoreSymbolNames defaults to true. The two are separate
        /// fields and can both read true.
        /// </summary>
        public bool DontUnderscoreExportedSymbolNames {
            get {
                return this.DontUnderscoreExportedSymbolNames_Field;
            }
            set {
                this.DontUnderscoreExportedSymbolNames_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, while MSHeaderSearchAlgorithm defaults to true. Setting this one does
        /// not turn the other off.
        /// </summary>
        public bool DOSHeaderSearchAlgorithm {
            get {
                return this.DOSHeaderSearchAlgorithm_Field;
            }
            set {
                this.DOSHeaderSearchAlgorithm_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool EliminateDeadStore {
            get {
                return this.EliminateDeadStore_Field;
            }
            set {
                this.EliminateDeadStore_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool EliminateDuplicateExpressions {
            get {
                return this.EliminateDuplicateExpressions_Field;
            }
            set {
                this.EliminateDuplicateExpressions_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. The StopBatchAfterErrors, StopBatchAfterFirstError and
        /// StopBatchAfterWarnings values are stored whether or not this flag is set.
        /// </summary>
        public bool EnableBatchCompilation {
            get {
                return this.EnableBatchCompilation_Field;
            }
            set {
                this.EnableBatchCompilation_Field = value;
            }
        }

        /// <summary>
        /// Typed as a string despite the Enable prefix, and null until set. It is not a bool like
        /// the neighbouring Enable* properties.
        /// </summary>
        public string EnableCodePaging {
            get {
                return this.EnableCodePaging_Field;
            }
            set {
                this.EnableCodePaging_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer.
        /// </summary>
        public bool EnableExceptionHandling {
            get {
                return this.EnableExceptionHandling_Field;
            }
            set {
                this.EnableExceptionHandling_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer.
        /// </summary>
        public bool EnableRTTI {
            get {
                return this.EnableRTTI_Field;
            }
            set {
                this.EnableRTTI_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ExceptionLocationInfo {
            get {
                return this.ExceptionLocationInfo_Field;
            }
            set {
                this.ExceptionLocationInfo_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ExpandIntrinsics {
            get {
                return this.ExpandIntrinsics_Field;
            }
            set {
                this.ExpandIntrinsics_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ExplicitSpecializationAsMemberFunc {
            get {
                return this.ExplicitSpecializationAsMemberFunc_Field;
            }
            set {
                this.ExplicitSpecializationAsMemberFunc_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ExtendedErrorInfo {
            get {
                return this.ExtendedErrorInfo_Field;
            }
            set {
                this.ExtendedErrorInfo_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is stored independently of SlowExceptionEpilogues, so both can
        /// read true.
        /// </summary>
        public bool FastExceptionPrologs {
            get {
                return this.FastExceptionPrologs_Field;
            }
            set {
                this.FastExceptionPrologs_Field = value;
            }
        }

        /// <summary>
        /// Starts as true, as does QuietFloatingPoint. The two are separate fields.
        /// </summary>
        public bool FastFloatingPoint {
            get {
                return this.FastFloatingPoint_Field;
            }
            set {
                this.FastFloatingPoint_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. GenerateConsoleApp, GenerateWindowsApp and GenerateDLL are
        /// independent, so more than one can be true at the same time.
        /// </summary>
        public bool GenerateConsoleApp {
            get {
                return this.GenerateConsoleApp_Field;
            }
            set {
                this.GenerateConsoleApp_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of the other Generate* flags.
        /// </summary>
        public bool GenerateDLL {
            get {
                return this.GenerateDLL_Field;
            }
            set {
                this.GenerateDLL_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool GenerateMultithreaded {
            get {
                return this.GenerateMultithreaded_Field;
            }
            set {
                this.GenerateMultithreaded_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool GenerateUnicode {
            get {
                return this.GenerateUnicode_Field;
            }
            set {
                this.GenerateUnicode_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of GenerateConsoleApp.
        /// </summary>
        public bool GenerateWindowsApp {
            get {
                return this.GenerateWindowsApp_Field;
            }
            set {
                this.GenerateWindowsApp_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool GlobalDestructorCount {
            get {
                return this.GlobalDestructorCount_Field;
            }
            set {
                this.GlobalDestructorCount_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer.
        /// </summary>
        public bool GlobalFuncsInOwnSegment {
            get {
                return this.GlobalFuncsInOwnSegment_Field;
            }
            set {
                this.GlobalFuncsInOwnSegment_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool HideExceptionVars {
            get {
                return this.HideExceptionVars_Field;
            }
            set {
                this.HideExceptionVars_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is stored separately from MemberPtrKind, which is a string
        /// defaulting to "Default".
        /// </summary>
        public bool HonorMemPtrPrecision {
            get {
                return this.HonorMemPtrPrecision_Field;
            }
            set {
                this.HonorMemPtrPrecision_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool IgnoreSystemHeaders {
            get {
                return this.IgnoreSystemHeaders_Field;
            }
            set {
                this.IgnoreSystemHeaders_Field = value;
            }
        }

        /// <summary>
        /// Null until set. BeforeGetCommandLine overwrites it with PCHInject whenever PCHInject is
        /// non-empty and PreventPCHInjection is false, so in that case a value supplied by the
        /// project is lost.
        /// </summary>
        public string IncludeContentsOfHeaders {
            get {
                return this.IncludeContentsOfHeaders_Field;
            }
            set {
                this.IncludeContentsOfHeaders_Field = value;
            }
        }

        /// <summary>
        /// A single string that is null until set. This class does not split it or check that the
        /// paths exist.
        /// </summary>
        public string IncludePath {
            get {
                return this.IncludePath_Field;
            }
            set {
                this.IncludePath_Field = value;
            }
        }

        /// <summary>
        /// Starts as true, so AddOptionString appends "-vi" unless this is set to false, in which
        /// case it appends "-vi-". Exactly one of the two is always emitted.
        /// </summary>
        public bool InlineFunctionExpansion {
            get {
                return this.InlineFunctionExpansion_Field;
            }
            set {
                this.InlineFunctionExpansion_Field = value;
            }
        }

        /// <summary>
        /// Stored as the string "3" rather than as a number. Nothing parses it or checks its range
        /// when it is set.
        /// </summary>
        public string InstructionSet {
            get {
                return this.InstructionSet_Field;
            }
            set {
                this.InstructionSet_Field = value;
            }
        }

        /// <summary>
        /// Starts as true, while IntegerTypeEnums starts as false. The two are independent fields.
        /// </summary>
        public bool IntegerSizedEnums {
            get {
                return this.IntegerSizedEnums_Field;
            }
            set {
                this.IntegerSizedEnums_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of IntegerSizedEnums.
        /// </summary>
        public bool IntegerTypeEnums {
            get {
                return this.IntegerTypeEnums_Field;
            }
            set {
                this.IntegerTypeEnums_Field = value;
            }
        }

        /// <summary>
        /// Null until set, and kept apart from Defines. Neither one is merged into the other by
        /// this class.
        /// </summary>
        public string InternalDefines {
            get {
                return this.InternalDefines_Field;
            }
            set {
                this.InternalDefines_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "Elrevia". No validation is done on set.
        /// </summary>
        public string LanguageCompliance {
            get {
                return this.LanguageCompliance_Field;
            }
            set {
                this.LanguageCompliance_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool LoopInductionReduction {
            get {
                return this.LoopInductionReduction_Field;
            }
            set {
                this.LoopInductionReduction_Field = value;
            }
        }

        /// <summary>
        /// Held as the string "250", not as an integer, so non-numeric text is accepted without
        /// error when it is assigned.
        /// </summary>
        public string MaxIdentifierLength {
            get {
                return this.MaxIdentifierLength_Field;
            }
            set {
                this.MaxIdentifierLength_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "Default". It is stored separately from HonorMemPtrPrecision.
        /// </summary>
        public string MemberPtrKind {
            get {
                return this.MemberPtrKind_Field;
            }
            set {
                this.MemberPtrKind_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool MergeDuplicateStrings {
            get {
                return this.MergeDuplicateStrings_Field;
            }
            set {
                this.MergeDuplicateStrings_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. This and the other Monitor* flags are stored independently of
        /// AllCodeguardOptions.
        /// </summary>
        public bool MonitorGlobalAndStackData {
            get {
                return this.MonitorGlobalAndStackData_Field;
            }
            set {
                this.MonitorGlobalAndStackData_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool MonitorInlinePtrAccess {
            get {
                return this.MonitorInlinePtrAccess_Field;
            }
            set {
                this.MonitorInlinePtrAccess_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool MonitorThis {
            get {
                return this.MonitorThis_Field;
            }
            set {
                this.MonitorThis_Field = value;
            }
        }

        /// <summary>
        /// Starts as true. It is not switched off when DOSHeaderSearchAlgorithm is set.
        /// </summary>
        public bool MSHeaderSearchAlgorithm {
            get {
                return this.MSHeaderSearchAlgorithm_Field;
            }
            set {
                this.MSHeaderSearchAlgorithm_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool NativeCodeForMultiByte {
            get {
                return this.NativeCodeForMultiByte_Field;
            }
            set {
                this.NativeCodeForMultiByte_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool NestedComments {
            get {
                return this.NestedComments_Field;
            }
            set {
                this.NestedComments_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool NewOperatorNames {
            get {
                return this.NewOperatorNames_Field;
            }
            set {
                this.NewOperatorNames_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is the counterpart-sounding but independent field to AutoDepCheck,
        /// which defaults to true.
        /// </summary>
        public bool NoAutodependency {
            get {
                return this.NoAutodependency_Field;
            }
            set {
                this.NoAutodependency_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is stored independently of DestructorCleanup.
        /// </summary>
        public bool NoDllOrMTDestructorCleanup {
            get {
                return this.NoDllOrMTDestructorCleanup_Field;
            }
            set {
                this.NoDllOrMTDestructorCleanup_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. BeforeGetCommandLine writes false here in its single-file assembly
        /// branch, so a true set by the project does not survive that branch.
        /// </summary>
        public bool NoLink {
            get {
                return this.NoLink_Field;
            }
            set {
                this.NoLink_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool NonConstRefBinding {
            get {
                return this.NonConstRefBinding_Field;
            }
            set {
                this.NonConstRefBinding_Field = value;
            }
        }

        /// <summary>
        /// An output parameter that is null until ResolveOutputs runs. That method replaces the
        /// whole array on every call, so any value assigned through the public setter beforehand is
        /// discarded.
        /// </summary>
        [Output]
        public ITaskItem[] ObjFiles {
            get {
                return this.ObjFiles_Field;
            }
            set {
                this.ObjFiles_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldElreviaClassLayout {
            get {
                return this.OldElreviaClassLayout_Field;
            }
            set {
                this.OldElreviaClassLayout_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of AllCompatibilityFlags.
        /// </summary>
        public bool OldForStatementScoping {
            get {
                return this.OldForStatementScoping_Field;
            }
            set {
                this.OldForStatementScoping_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldOverloadRules {
            get {
                return this.OldOverloadRules_Field;
            }
            set {
                this.OldOverloadRules_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldRefTypes {
            get {
                return this.OldRefTypes_Field;
            }
            set {
                this.OldRefTypes_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldStyleClassArgs {
            get {
                return this.OldStyleClassArgs_Field;
            }
            set {
                this.OldStyleClassArgs_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldStyleTemplateSpec {
            get {
                return this.OldStyleTemplateSpec_Field;
            }
            set {
                this.OldStyleTemplateSpec_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldStyleVirdef {
            get {
                return this.OldStyleVirdef_Field;
            }
            set {
                this.OldStyleVirdef_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldTernaryOperators {
            get {
                return this.OldTernaryOperators_Field;
            }
            set {
                this.OldTernaryOperators_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OldUsingRules {
            get {
                return this.OldUsingRules_Field;
            }
            set {
                this.OldUsingRules_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. OptimizeForSize and OptimizeForSpeed are separate fields, so both can
        /// be true and nothing here chooses between them.
        /// </summary>
        public bool OptimizeForSize {
            get {
                return this.OptimizeForSize_Field;
            }
            set {
                this.OptimizeForSize_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of OptimizeForSize and DisableOptimizations.
        /// </summary>
        public bool OptimizeForSpeed {
            get {
                return this.OptimizeForSpeed_Field;
            }
            set {
                this.OptimizeForSpeed_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OptimizeJumps {
            get {
                return this.OptimizeJumps_Field;
            }
            set {
                this.OptimizeJumps_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OptimizeVariables {
            get {
                return this.OptimizeVariables_Field;
            }
            set {
                this.OptimizeVariables_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool OutputBrowserInfo {
            get {
                return this.OutputBrowserInfo_Field;
            }
            set {
                this.OutputBrowserInfo_Field = value;
            }
        }

        /// <summary>
        /// Used only by ResolveOutputs in its per-source branch, as a prefix joined with one
        /// DirectorySeparatorChar. When it is null or empty, bare file names are reported. A value
        /// such as "obj\" keeps its own trailing separator, so two separators end up in a row.
        /// </summary>
        public string OutputDir {
            get {
                return this.OutputDir_Field;
            }
            set {
                this.OutputDir_Field = value;
            }
        }

        /// <summary>
        /// When Compile has exactly one item and this is non-empty, ResolveOutputs reports it as
        /// the only ObjFiles entry, exactly as given, with OutputDir not applied.
        /// BeforeGetCommandLine may replace it in its assembly branch.
        /// </summary>
        public string OutputFilename {
            get {
                return this.OutputFilename_Field;
            }
            set {
                this.OutputFilename_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, while SmartPCHCache defaults to true. The two are stored
        /// independently.
        /// </summary>
        public bool PCHCache {
            get {
                return this.PCHCache_Field;
            }
            set {
                this.PCHCache_Field = value;
            }
        }

        /// <summary>
        /// Acts only when it is non-null, longer than zero and PreventPCHInjection is false. In
        /// that case BeforeGetCommandLine copies the same text into both IncludeContentsOfHeaders
        /// and StopPCHAfter.
        /// </summary>
        public string PCHInject {
            get {
                return this.PCHInject_Field;
            }
            set {
                this.PCHInject_Field = value;
            }
        }

        /// <summary>
        /// AddOptionString appends it after "-H=" whenever PCHUsage is anything but "None". A null
        /// value skips that switch entirely, while an empty string is not null and is still passed
        /// to the builder.
        /// </summary>
        public string PCHName {
            get {
                return this.PCHName_Field;
            }
            set {
                this.PCHName_Field = value;
            }
        }

        /// <summary>
        /// Compared with exact, case-sensitive string equality. "None" emits no precompiled-header
        /// switch. "GenerateAndUse", the default, emits "-H" or "-Hu" depending on Kibitzing().
        /// "UseDontGenerate" emits "-Hu". Any other spelling, such as "none", still gets the "-H="
        /// name switch but neither "-H" nor "-Hu".
        /// </summary>
        public string PCHUsage {
            get {
                return this.PCHUsage_Field;
            }
            set {
                this.PCHUsage_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer.
        /// </summary>
        public bool PCHWithExternalTypeFiles {
            get {
                return this.PCHWithExternalTypeFiles_Field;
            }
            set {
                this.PCHWithExternalTypeFiles_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool PentiumInstructionScheduling {
            get {
                return this.PentiumInstructionScheduling_Field;
            }
            set {
                this.PentiumInstructionScheduling_Field = value;
            }
        }

        /// <summary>
        /// Marked as an output, but no method in this class assigns it, so it returns whatever was
        /// last set through the public setter, or null.
        /// </summary>
        [Output]
        public ITaskItem[] PrecompiledHeaderFile {
            get {
                return this.PrecompiledHeaderFile_Field;
            }
            set {
                this.PrecompiledHeaderFile_Field = value;
            }
        }

        /// <summary>
        /// When true, it stops BeforeGetCommandLine from copying PCHInject into
        /// IncludeContentsOfHeaders and StopPCHAfter, leaving both as the project set them.
        /// </summary>
        public bool PreventPCHInjection {
            get {
                return this.PreventPCHInjection_Field;
            }
            set {
                this.PreventPCHInjection_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool PushThisFirst {
            get {
                return this.PushThisFirst_Field;
            }
            set {
                this.PushThisFirst_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer.
        /// </summary>
        public bool QuietFloatingPoint {
            get {
                return this.QuietFloatingPoint_Field;
            }
            set {
                this.QuietFloatingPoint_Field = value;
            }
        }

        /// <summary>
        /// Null until set. It is not read by any method of this class.
        /// </summary>
        public string ReplaceHeaderName {
            get {
                return this.ReplaceHeaderName_Field;
            }
            set {
                this.ReplaceHeaderName_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ReverseOrderForMultiCharConst {
            get {
                return this.ReverseOrderForMultiCharConst_Field;
            }
            set {
                this.ReverseOrderForMultiCharConst_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of DisableOptimizations and the individual
        /// Optimize* flags.
        /// </summary>
        public bool SelectedOptimizations {
            get {
                return this.SelectedOptimizations_Field;
            }
            set {
                this.SelectedOptimizations_Field = value;
            }
        }

        /// <summary>
        /// Starts as true, unlike AllWarnings and DisableWarnings, which both start as false.
        /// </summary>
        public bool SelectedWarnings {
            get {
                return this.SelectedWarnings_Field;
            }
            set {
                this.SelectedWarnings_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of FastExceptionPrologs.
        /// </summary>
        public bool SlowExceptionEpilogues {
            get {
                return this.SlowExceptionEpilogues_Field;
            }
            set {
                this.SlowExceptionEpilogues_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool SlowVirtualBasePtrs {
            get {
                return this.SlowVirtualBasePtrs_Field;
            }
            set {
                this.SlowVirtualBasePtrs_Field = value;
            }
        }

        /// <summary>
        /// Starts as true. It is independent of PCHCache, which starts as false.
        /// </summary>
        public bool SmartPCHCache {
            get {
                return this.SmartPCHCache_Field;
            }
            set {
                this.SmartPCHCache_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, so AddOptionString appends "-v-" unless this is set to true, in which
        /// case it appends "-v". Exactly one of the two is always present.
        /// </summary>
        public bool SourceDebuggingOn {
            get {
                return this.SourceDebuggingOn_Field;
            }
            set {
                this.SourceDebuggingOn_Field = value;
            }
        }

        public bool StackFrames {
            get {
                return this.StackFrames_Field;
            }
            set {
                this.StackFrames_Field = value;
            }
        }

        /// <summary>
        /// Returns UTF-8 for reading the tool's error stream when UTF8Output is true, and otherwise
        /// defers to the base encoding. Decoding with the wrong encoding garbles non-ASCII
        /// characters in diagnostics.
        /// </summary>
        protected override Encoding StandardErrorEncoding {
            get {
                if (this.UTF8Output) {
                    return Encoding.UTF8;
                }
                return base.StandardErrorEncoding;
            }
        }

        /// <summary>
        /// Mirrors the error-stream override for standard output, so both streams switch encoding
        /// together based on the same UTF8Output flag.
        /// </summary>
        protected override Encoding StandardOutputEncoding {
            get {
                if (this.UTF8Output) {
                    return Encoding.UTF8;
                }
                return base.StandardOutputEncoding;
            }
        }

        /// <summary>
        /// Stored as the string "1". It is kept separately from StopBatchAfterFirstError, and
        /// nothing here checks that it parses as a number.
        /// </summary>
        public string StopBatchAfterErrors {
            get {
                return this.StopBatchAfterErrors_Field;
            }
            set {
                this.StopBatchAfterErrors_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. Setting it does not change StopBatchAfterErrors.
        /// </summary>
        public bool StopBatchAfterFirstError {
            get {
                return this.StopBatchAfterFirstError_Field;
            }
            set {
                this.StopBatchAfterFirstError_Field = value;
            }
        }

        /// <summary>
        /// Stored as the string "255", with no numeric check on set.
        /// </summary>
        public string StopBatchAfterWarnings {
            get {
                return this.StopBatchAfterWarnings_Field;
            }
            set {
                this.StopBatchAfterWarnings_Field = value;
            }
        }

        /// <summary>
        /// Null until set. Header injection in BeforeGetCommandLine overwrites it with PCHInject,
        /// replacing any value the project supplied.
        /// </summary>
        public string StopPCHAfter {
            get {
                return this.StopPCHAfter_Field;
            }
            set {
                this.StopPCHAfter_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool StringLiteralsNonConst {
            get {
                return this.StringLiteralsNonConst_Field;
            }
            set {
                this.StringLiteralsNonConst_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. StringsInReadOnlyDataSeg and StringsInWriteableDataSeg are
        /// independent and can both read true.
        /// </summary>
        public bool StringsInReadOnlyDataSeg {
            get {
                return this.StringsInReadOnlyDataSeg_Field;
            }
            set {
                this.StringsInReadOnlyDataSeg_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of StringsInReadOnlyDataSeg.
        /// </summary>
        public bool StringsInWriteableDataSeg {
            get {
                return this.StringsInWriteableDataSeg_Field;
            }
            set {
                this.StringsInWriteableDataSeg_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool SuppressBanner {
            get {
                return this.SuppressBanner_Field;
            }
            set {
                this.SuppressBanner_Field = value;
            }
        }

        /// <summary>
        /// Null until set. ResolveOutputs uses OutputDir, not this property, to build the predicted
        /// .obj paths.
        /// </summary>
        public string TargetOutputDir {
            get {
                return this.TargetOutputDir_Field;
            }
            set {
                this.TargetOutputDir_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "Default". No validation is done on set.
        /// </summary>
        public string TemplateGeneration {
            get {
                return this.TemplateGeneration_Field;
            }
            set {
                this.TemplateGeneration_Field = value;
            }
        }

        /// <summary>
        /// Always returns the literal "bcc32", without an extension. GenerateFullPathToTool spells
        /// out its own path ending in bcc32.exe rather than building it from this value.
        /// </summary>
        protected override string ToolName {
            get {
                return "bcc32";
            }
        }

        /// <summary>
        /// Null until set, and kept apart from Defines.
        /// </summary>
        public string Undefines {
            get {
                return this.Undefines_Field;
            }
            set {
                this.Undefines_Field = value;
            }
        }

        /// <summary>
        /// Starts as true. It is independent of DontUnderscoreExportedSymbolNames, which starts as
        /// false.
        /// </summary>
        public bool UnderscoreSymbolNames {
            get {
                return this.UnderscoreSymbolNames_Field;
            }
            set {
                this.UnderscoreSymbolNames_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "Always". No validation is done on set.
        /// </summary>
        public string UseRegisterVariables {
            get {
                return this.UseRegisterVariables_Field;
            }
            set {
                this.UseRegisterVariables_Field = value;
            }
        }

        /// <summary>
        /// Free text that is null until set. It is not read by any method of this class.
        /// </summary>
        public string UserSuppliedOptions {
            get {
                return this.UserSuppliedOptions_Field;
            }
            set {
                this.UserSuppliedOptions_Field = value;
            }
        }

        /// <summary>
        /// Read by both encoding overrides. Whatever value it holds at the moment those encodings
        /// are requested decides between UTF-8 and the base encoding.
        /// </summary>
        public bool UTF8Output {
            get {
                return this.UTF8Output_Field;
            }
            set {
                this.UTF8Output_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool VCCompatibility {
            get {
                return this.VCCompatibility_Field;
            }
            set {
                this.VCCompatibility_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "Smart". No validation is done on set.
        /// </summary>
        public string VirtualTables {
            get {
                return this.VirtualTables_Field;
            }
            set {
                this.VirtualTables_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool VTablePtrAtFront {
            get {
                return this.VTablePtrAtFront_Field;
            }
            set {
                this.VTablePtrAtFront_Field = value;
            }
        }

        /// <summary>
        /// Starts the lowercase w-prefixed group of boolean flags, which runs through wzdi. Each
        /// default comes from its field initializer, and most of them, this one included, start as
        /// true. None of them is read by any method of this class.
        /// </summary>
        public bool wali {
            get {
                return this.wali_Field;
            }
            set {
                this.wali_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, unlike most of its w-prefixed neighbours, which start as true.
        /// </summary>
        public bool wamb {
            get {
                return this.wamb_Field;
            }
            set {
                this.wamb_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool wamp {
            get {
                return this.wamp_Field;
            }
            set {
                this.wamp_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. Setting it does not change any of the w-prefixed flags or
        /// DisableWarnings.
        /// </summary>
        public bool WarningIsError {
            get {
                return this.WarningIsError_Field;
            }
            set {
                this.WarningIsError_Field = value;
            }
        }

        /// <summary>
        /// Starts as true through its field initializer.
        /// </summary>
        public bool wasc {
            get {
                return this.wasc_Field;
            }
            set {
                this.wasc_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wasm {
            get {
                return this.wasm_Field;
            }
            set {
                this.wasm_Field = value;
            }
        }

        public bool watr {
            get {
                return this.watr_Field;
            }
            set {
                this.watr_Field = value;
            }
        }

        public bool waus {
            get {
                return this.waus_Field;
            }
            set {
                this.waus_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wbbf {
            get {
                return this.wbbf_Field;
            }
            set {
                this.wbbf_Field = value;
            }
        }

        public bool wbei {
            get {
                return this.wbei_Field;
            }
            set {
                this.wbei_Field = value;
            }
        }

        public bool wbig {
            get {
                return this.wbig_Field;
            }
            set {
                this.wbig_Field = value;
            }
        }

        public bool wccc {
            get {
                return this.wccc_Field;
            }
            set {
                this.wccc_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wcln {
            get {
                return this.wcln_Field;
            }
            set {
                this.wcln_Field = value;
            }
        }

        public bool wcni {
            get {
                return this.wcni_Field;
            }
            set {
                this.wcni_Field = value;
            }
        }

        public bool wcod {
            get {
                return this.wcod_Field;
            }
            set {
                this.wcod_Field = value;
            }
        }

        public bool wcom {
            get {
                return this.wcom_Field;
            }
            set {
                this.wcom_Field = value;
            }
        }

        public bool wcpt {
            get {
                return this.wcpt_Field;
            }
            set {
                this.wcpt_Field = value;
            }
        }

        public bool wcsu {
            get {
                return this.wcsu_Field;
            }
            set {
                this.wcsu_Field = value;
            }
        }

        public bool wdat {
            get {
                return this.wdat_Field;
            }
            set {
                this.wdat_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wdef {
            get {
                return this.wdef_Field;
            }
            set {
                this.wdef_Field = value;
            }
        }

        public bool wdex {
            get {
                return this.wdex_Field;
            }
            set {
                this.wdex_Field = value;
            }
        }

        public bool wdig {
            get {
                return this.wdig_Field;
            }
            set {
                this.wdig_Field = value;
            }
        }

        public bool wdpr {
            get {
                return this.wdpr_Field;
            }
            set {
                this.wdpr_Field = value;
            }
        }

        public bool wdpu {
            get {
                return this.wdpu_Field;
            }
            set {
                this.wdpu_Field = value;
            }
        }

        public bool wdsz {
            get {
                return this.wdsz_Field;
            }
            set {
                this.wdsz_Field = value;
            }
        }

        public bool wdup {
            get {
                return this.wdup_Field;
            }
            set {
                this.wdup_Field = value;
            }
        }

        public bool weas {
            get {
                return this.weas_Field;
            }
            set {
                this.weas_Field = value;
            }
        }

        public bool weff {
            get {
                return this.weff_Field;
            }
            set {
                this.weff_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wexc {
            get {
                return this.wexc_Field;
            }
            set {
                this.wexc_Field = value;
            }
        }

        public bool wext {
            get {
                return this.wext_Field;
            }
            set {
                this.wext_Field = value;
            }
        }

        public bool whch {
            get {
                return this.whch_Field;
            }
            set {
                this.whch_Field = value;
            }
        }

        public bool whid {
            get {
                return this.whid_Field;
            }
            set {
                this.whid_Field = value;
            }
        }

        public bool wias {
            get {
                return this.wias_Field;
            }
            set {
                this.wias_Field = value;
            }
        }

        public bool wibc {
            get {
                return this.wibc_Field;
            }
            set {
                this.wibc_Field = value;
            }
        }

        public bool wiex {
            get {
                return this.wiex_Field;
            }
            set {
                this.wiex_Field = value;
            }
        }

        public bool wifr {
            get {
                return this.wifr_Field;
            }
            set {
                this.wifr_Field = value;
            }
        }

        public bool will {
            get {
                return this.will_Field;
            }
            set {
                this.will_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wimp {
            get {
                return this.wimp_Field;
            }
            set {
                this.wimp_Field = value;
            }
        }

        public bool winc {
            get {
                return this.winc_Field;
            }
            set {
                this.winc_Field = value;
            }
        }

        /// <summary>
        /// A string that defaults to "Unspecified". It is not read by any method of this class.
        /// </summary>
        public string WindowsVersionDefines {
            get {
                return this.WindowsVersionDefines_Field;
            }
            set {
                this.WindowsVersionDefines_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool winl {
            get {
                return this.winl_Field;
            }
            set {
                this.winl_Field = value;
            }
        }

        public bool wlin {
            get {
                return this.wlin_Field;
            }
            set {
                this.wlin_Field = value;
            }
        }

        public bool wlvc {
            get {
                return this.wlvc_Field;
            }
            set {
                this.wlvc_Field = value;
            }
        }

        public bool wmcc {
            get {
                return this.wmcc_Field;
            }
            set {
                this.wmcc_Field = value;
            }
        }

        public bool wmcs {
            get {
                return this.wmcs_Field;
            }
            set {
                this.wmcs_Field = value;
            }
        }

        public bool wmes {
            get {
                return this.wmes_Field;
            }
            set {
                this.wmes_Field = value;
            }
        }

        public bool wmls {
            get {
                return this.wmls_Field;
            }
            set {
                this.wmls_Field = value;
            }
        }

        public bool wmnc {
            get {
                return this.wmnc_Field;
            }
            set {
                this.wmnc_Field = value;
            }
        }

        public bool wmpc {
            get {
                return this.wmpc_Field;
            }
            set {
                this.wmpc_Field = value;
            }
        }

        public bool wmpd {
            get {
                return this.wmpd_Field;
            }
            set {
                this.wmpd_Field = value;
            }
        }

        public bool wmsg {
            get {
                return this.wmsg_Field;
            }
            set {
                this.wmsg_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wnak {
            get {
                return this.wnak_Field;
            }
            set {
                this.wnak_Field = value;
            }
        }

        public bool wncf {
            get {
                return this.wncf_Field;
            }
            set {
                this.wncf_Field = value;
            }
        }

        public bool wnci {
            get {
                return this.wnci_Field;
            }
            set {
                this.wnci_Field = value;
            }
        }

        public bool wncl {
            get {
                return this.wncl_Field;
            }
            set {
                this.wncl_Field = value;
            }
        }

        public bool wnfd {
            get {
                return this.wnfd_Field;
            }
            set {
                this.wnfd_Field = value;
            }
        }

        public bool wngu {
            get {
                return this.wngu_Field;
            }
            set {
                this.wngu_Field = value;
            }
        }

        public bool wnin {
            get {
                return this.wnin_Field;
            }
            set {
                this.wnin_Field = value;
            }
        }

        public bool wnma {
            get {
                return this.wnma_Field;
            }
            set {
                this.wnma_Field = value;
            }
        }

        public bool wnmu {
            get {
                return this.wnmu_Field;
            }
            set {
                this.wnmu_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wnod {
            get {
                return this.wnod_Field;
            }
            set {
                this.wnod_Field = value;
            }
        }

        public bool wnop {
            get {
                return this.wnop_Field;
            }
            set {
                this.wnop_Field = value;
            }
        }

        public bool wnpp {
            get {
                return this.wnpp_Field;
            }
            set {
                this.wnpp_Field = value;
            }
        }

        public bool wnsf {
            get {
                return this.wnsf_Field;
            }
            set {
                this.wnsf_Field = value;
            }
        }

        public bool wnst {
            get {
                return this.wnst_Field;
            }
            set {
                this.wnst_Field = value;
            }
        }

        public bool wntd {
            get {
                return this.wntd_Field;
            }
            set {
                this.wntd_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wntn {
            get {
                return this.wntn_Field;
            }
            set {
                this.wntn_Field = value;
            }
        }

        public bool wnto {
            get {
                return this.wnto_Field;
            }
            set {
                this.wnto_Field = value;
            }
        }

        public bool wnvf {
            get {
                return this.wnvf_Field;
            }
            set {
                this.wnvf_Field = value;
            }
        }

        public bool wobi {
            get {
                return this.wobi_Field;
            }
            set {
                this.wobi_Field = value;
            }
        }

        public bool wobs {
            get {
                return this.wobs_Field;
            }
            set {
                this.wobs_Field = value;
            }
        }

        public bool wofp {
            get {
                return this.wofp_Field;
            }
            set {
                this.wofp_Field = value;
            }
        }

        public bool wonr {
            get {
                return this.wonr_Field;
            }
            set {
                this.wonr_Field = value;
            }
        }

        public bool wosh {
            get {
                return this.wosh_Field;
            }
            set {
                this.wosh_Field = value;
            }
        }

        public bool wovf {
            get {
                return this.wovf_Field;
            }
            set {
                this.wovf_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wpad {
            get {
                return this.wpad_Field;
            }
            set {
                this.wpad_Field = value;
            }
        }

        public bool wpar {
            get {
                return this.wpar_Field;
            }
            set {
                this.wpar_Field = value;
            }
        }

        public bool wpch {
            get {
                return this.wpch_Field;
            }
            set {
                this.wpch_Field = value;
            }
        }

        public bool wpck {
            get {
                return this.wpck_Field;
            }
            set {
                this.wpck_Field = value;
            }
        }

        public bool wpcm {
            get {
                return this.wpcm_Field;
            }
            set {
                this.wpcm_Field = value;
            }
        }

        public bool wpia {
            get {
                return this.wpia_Field;
            }
            set {
                this.wpia_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wpin {
            get {
                return this.wpin_Field;
            }
            set {
                this.wpin_Field = value;
            }
        }

        public bool wpow {
            get {
                return this.wpow_Field;
            }
            set {
                this.wpow_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wprc {
            get {
                return this.wprc_Field;
            }
            set {
                this.wprc_Field = value;
            }
        }

        public bool wpre {
            get {
                return this.wpre_Field;
            }
            set {
                this.wpre_Field = value;
            }
        }

        public bool wpro {
            get {
                return this.wpro_Field;
            }
            set {
                this.wpro_Field = value;
            }
        }

        public bool wpsb {
            get {
                return this.wpsb_Field;
            }
            set {
                this.wpsb_Field = value;
            }
        }

        public bool wptl {
            get {
                return this.wptl_Field;
            }
            set {
                this.wptl_Field = value;
            }
        }

        public bool wrch {
            get {
                return this.wrch_Field;
            }
            set {
                this.wrch_Field = value;
            }
        }

        public bool wret {
            get {
                return this.wret_Field;
            }
            set {
                this.wret_Field = value;
            }
        }

        public bool wrng {
            get {
                return this.wrng_Field;
            }
            set {
                this.wrng_Field = value;
            }
        }

        public bool wrpt {
            get {
                return this.wrpt_Field;
            }
            set {
                this.wrpt_Field = value;
            }
        }

        public bool wrvl {
            get {
                return this.wrvl_Field;
            }
            set {
                this.wrvl_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, one of the minority in this group.
        /// </summary>
        public bool wsig {
            get {
                return this.wsig_Field;
            }
            set {
                this.wsig_Field = value;
            }
        }

        public bool wspa {
            get {
                return this.wspa_Field;
            }
            set {
                this.wspa_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, as do wstu and wstv right after it.
        /// </summary>
        public bool wstl {
            get {
                return this.wstl_Field;
            }
            set {
                this.wstl_Field = value;
            }
        }

        public bool wstu {
            get {
                return this.wstu_Field;
            }
            set {
                this.wstu_Field = value;
            }
        }

        public bool wstv {
            get {
                return this.wstv_Field;
            }
            set {
                this.wstv_Field = value;
            }
        }

        public bool wsus {
            get {
                return this.wsus_Field;
            }
            set {
                this.wsus_Field = value;
            }
        }

        public bool wtai {
            get {
                return this.wtai_Field;
            }
            set {
                this.wtai_Field = value;
            }
        }

        public bool wtes {
            get {
                return this.wtes_Field;
            }
            set {
                this.wtes_Field = value;
            }
        }

        public bool wthr {
            get {
                return this.wthr_Field;
            }
            set {
                this.wthr_Field = value;
            }
        }

        public bool wucn {
            get {
                return this.wucn_Field;
            }
            set {
                this.wucn_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false, as does wuse after it.
        /// </summary>
        public bool wucp {
            get {
                return this.wucp_Field;
            }
            set {
                this.wucp_Field = value;
            }
        }

        public bool wuse {
            get {
                return this.wuse_Field;
            }
            set {
                this.wuse_Field = value;
            }
        }

        public bool wvoi {
            get {
                return this.wvoi_Field;
            }
            set {
                this.wvoi_Field = value;
            }
        }

        /// <summary>
        /// Closes the w-prefixed group. It starts as true.
        /// </summary>
        public bool wzdi {
            get {
                return this.wzdi_Field;
            }
            set {
                this.wzdi_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is independent of ZeroLengthEmptyMemberFuncs.
        /// </summary>
        public bool ZeroLengthEmptyBaseClass {
            get {
                return this.ZeroLengthEmptyBaseClass_Field;
            }
            set {
                this.ZeroLengthEmptyBaseClass_Field = value;
            }
        }

        /// <summary>
        /// Defaults to false. It is not read by any method of this class.
        /// </summary>
        public bool ZeroLengthEmptyMemberFuncs {
            get {
                return this.ZeroLengthEmptyMemberFuncs_Field;
            }
            set {
                this.ZeroLengthEmptyMemberFuncs_Field = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Extends the base option string with the debugging, inlining and precompiled-header
        /// switches. With every default in place and Kibitzing() false, it adds "-v- -vi -H" after
        /// the base switches, because PCHName is null and so no "-H=" switch appears.
        /// </summary>
        protected override void AddOptionString(CommandLineBuilder b) {
            // The base call comes first, so the base class's switches sit ahead of the ones added
            // here on the command line.
            base.AddOptionString(b);
            // Always appends one of the two forms, so the command line states the setting
            // explicitly even when it is false.
            b.AppendSwitch(this.SourceDebuggingOn ? "-v" : "-v-");
            b.AppendSwitch(this.InlineFunctionExpansion ? "-vi" : "-vi-");

            // Plain string inequality is ordinal and case-sensitive, so only the exact text "None"
            // disables every precompiled-header switch.
            if (this.PCHUsage != "None") {
                // CommandLineBuilder appends "-H=" followed by the name, quoting the name when it
                // contains spaces. For example, "my hdr.csm" becomes -H="my hdr.csm". When the
                // name is null, nothing is appended.
                b.AppendSwitchIfNotNull("-H=", this.PCHName);
                if (this.PCHUsage.Equals("GenerateAndUse")) {
                    // The same "GenerateAndUse" setting yields "-H" when Kibitzing() returns false
                    // and "-Hu" when it returns true, so the result depends on that call at the
                    // moment of building.
                    if (!Kibitzing()) {
                        b.AppendSwitch("-H");
                    } else {
                        b.AppendSwitch("-Hu");
                    }
                } else if (this.PCHUsage.Equals("UseDontGenerate")) {
                    // This branch never emits "-H". Any PCHUsage value that matches neither
                    // literal falls through and gets only the "-H=" name switch.
                    b.AppendSwitch("-Hu");
                }
            }
        }

        /// <summary>
        /// Changes task properties in place rather than appending to the builder it receives. Any
        /// property it rewrites stays rewritten on the instance afterwards.
        /// </summary>
        protected override void BeforeGetCommandLine(CommandLineBuilder b) {
            // The null check comes before Length, so a null PCHInject stops the test without an
            // exception. An empty string also counts as no injection.
            if (this.PCHInject != null && this.PCHInject.Length > 0 && !this.PreventPCHInjection) {
                // Overwrites both properties with the same text. For example, PCHInject "pch.h"
                // leaves IncludeContentsOfHeaders and StopPCHAfter both holding "pch.h", whatever
                // the project set before.
                this.IncludeContentsOfHeaders = this.PCHInject;
                this.StopPCHAfter = this.PCHInject;
            }

            // The && evaluates CompileToAssembly first, so Compile.Length is only read when
            // assembly output is requested. With two or more sources, no output name is chosen
            // here.
            if (this.CompileToAssembly == true && this.Compile.Length == 1) {
                // The non-short-circuit | evaluates both comparisons. This throws nothing on null,
                // because string's == operator accepts null operands.
                if (this.CompileToAssemblyOutputFilename == null | this.CompileToAssemblyOutputFilename == "") {
                    // Swaps only the extension of the full item path. For example, "src\main.cpp"
                    // becomes "src\main.asm", and a source without an extension, such as
                    // "src\main", gains ".asm".
                    this.OutputFilename = System.IO.Path.ChangeExtension(Compile[0].ItemSpec, ".asm");
                } else {
                    // Used verbatim, with no extension added or path joined.
                    this.OutputFilename = CompileToAssemblyOutputFilename;
                }
                // Leaves NoLink false after this branch even if the project set it to true.
                this.NoLink = false;
            }

        }

        /// <summary>
        /// Every request to run through a host object ends in this exception instead of a compile.
        /// </summary>
        protected override bool CallHostObjectToExecute() {
            throw new System.Exception("Cannot call host object for TwineCompile.");
        }

        /// <summary>
        /// Expands the BDS environment variable and appends bin\bcc32.exe. For example, BDS set to
        /// C:\Tools gives C:\Tools\bin\bcc32.exe. If BDS is not defined, ExpandEnvironmentVariables
        /// leaves "%BDS%" in the path unchanged.
        /// </summary>
        protected override string GenerateFullPathToTool() {
            return System.Environment.ExpandEnvironmentVariables(@"%BDS%\bin\bcc32.exe");
        }

        /// <summary>
        /// Builds the input list once and caches it in inputProperties, so later calls return the
        /// same array even if Compile has changed since.
        /// </summary>
        protected override ITaskItem[] GetInputs() {

            // Run only once
            if (this.inputProperties == null) {

                // Get Inputs from overriden method if available
                this.inputProperties = GetInputsOverride();
                // Only a null result falls back to Compile. An empty array from GetInputsOverride
                // is kept as the inputs, and the Compile items are ignored.
                if (this.inputProperties == null) {

                    // Method GetInputsOverride is not Overriden, use default Inputs
                    List<ITaskItem> Inputs = new List<ITaskItem>();
                    // A null Compile produces an empty, non-null array. Because that array is
                    // cached, the fallback is not retried on later calls.
                    if (Compile != null) {
                        foreach (ITaskItem item in Compile) {
                            Inputs.Add(item);
                        }
                    }
                    // The items are copied into a new array, so later changes to the Compile array
                    // do not alter the cached inputs.
                    this.inputProperties = Inputs.ToArray();
                }
            }
            // Returns the shared cached array, not a copy of it.
            return this.inputProperties;
        }

        /// <summary>
        /// Predicts what the compile produces and publishes it through ObjFiles before handing over
        /// to the base implementation.
        /// </summary>
        protected override void ResolveOutputs() {
            List<ITaskItem> outputItems = new List<ITaskItem>();

            // Compile is read here without a null check, unlike in GetInputs. The single-output
            // branch needs exactly one source and a non-empty OutputFilename. If OutputFilename
            // was set earlier, for example by the assembly branch of BeforeGetCommandLine, that
            // .asm path is what gets reported.
            if (this.Compile.Length == 1 && this.OutputFilename != null && this.OutputFilename.Length > 0) {
                // The name is reported exactly as given, so a relative OutputFilename stays
                // relative, and OutputDir is not joined to it.
                ITaskItem outputItem = new TaskItem(this.OutputFilename);
                outputItems.Add(outputItem);
            } else {
                // Produces one output per source, in the same order as Compile. Sources with the
                // same file name in different folders, such as a\foo.cpp and b\foo.cpp, map to the
                // same path unless their Suffix metadata differs.
                foreach (ITaskItem inputSourceFile in Compile) {
                    // Strips the folder and extension, appends the Suffix metadata (empty when the
                    // item has none), and then sets the extension to .obj. For example,
                    // "src\foo.cpp" with Suffix "_d" becomes "foo_d.obj". A Suffix containing a
                    // dot, such as ".x", is itself replaced by ".obj", giving "foo.obj".
                    String fileName = System.IO.Path.ChangeExtension(System.IO.Path.GetFileNameWithoutExtension(inputSourceFile.ItemSpec) + inputSourceFile.GetMetadata("Suffix"), ".obj");
                    // Null and empty are treated the same, and both leave the bare file name.
                    if (this.OutputDir != null && this.OutputDir.Length > 0) {
                        // Plain concatenation: "obj" and "foo.obj" give "obj\foo.obj" on Windows.
                        // A trailing separator already present in OutputDir is kept.
                        fileName = this.OutputDir + System.IO.Path.DirectorySeparatorChar + fileName;
                    }
                    ITaskItem outputItem = new TaskItem(fileName);
                    outputItems.Add(outputItem);
                }
            }

            // The whole array is replaced on every call, so the outputs never accumulate across
            // runs.
            this.ObjFiles = outputItems.ToArray();
            // The base call runs only after ObjFiles has been filled, so anything it reads from
            // ObjFiles sees this new list.
            base.ResolveOutputs();
        }
        #endregion
    }
}
