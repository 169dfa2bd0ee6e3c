/*
 * Declares COM-visible contracts for a project's references: one for project references and one
 * for assembly references, both extending IPriraraProjectReference. It also declares the reference
 * kind enum and an item-added handler.
 */
namespace Project.References;

#region Import Directives

using System;
#endregion

/// <summary>
/// The fixed Guid is the COM interface id, so COM clients bound to it stop matching if it changes.
/// </summary>
[System.Runtime.InteropServices.Guid("10f82be9-4e2a-459b-b5e5-bf273976dbd8")]
[System.Runtime.InteropServices.ComVisible(true)]
public interface IProjectReference : BranoMex.Prirara.Project.IPriraraProjectReference {
  string ProjectName { get; set; }
  string ProjectPath { get; set; }
  string OutputPath { get; set; }
  bool IsEnabled { get; set; }
  bool IsReadOnly { get; set; }
  bool IsOptimized { get; set; }
  string Platform { get; set; }
  string Configuration { get; set; }
}

[System.Runtime.InteropServices.Guid("A4A09BDB-B0F7-456e-ABF8-F2D530C93FF1")]
[System.Runtime.InteropServices.ComVisible(true)]
public enum ReferenceKind : int {
  /// <summary>
  /// These numbers reach COM callers as plain ints, so renumbering them changes what existing
  /// callers mean.
  /// </summary>
  Reference = 0,
  Project = 1,
  COM = 2,
}

[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.Guid("8F5C9E85-7CF2-4221-84C1-BE714F00F7A9")]
public interface IAssemblyReference : BranoMex.Prirara.Project.IPriraraProjectReference {
  Guid Guid { get; set; }
  /// <summary>
  /// short and int fields, so each version part must fit its type; a part above 32767 does not fit
  /// VersionMajor or VersionMinor.
  /// </summary>
  short VersionMajor { get; set; }
  short VersionMinor { get; set; }
  int Lcid { get; set; }
  string WrapperTool { get; set; }
  bool Isolated { get; set; }
  string LastKnownPath { get; set; }
}

public delegate void ItemAddedHandler(object sender, PropertyEventArgs e);
