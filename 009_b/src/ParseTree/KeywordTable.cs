namespace ParseTree
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// What a keyword is used for (KeywordRegistry's table). A keyword may be several at once
  /// ("as" is an operator and starts a statement), so the kinds are flags.
  /// </summary>
  [Flags]
  public enum KeywordKind
  {
    None = 0,
    Modifier = 0x1,
    EventAccessor = 0x2,
    PropertyAccessor = 0x4,
    Operator = 0x8,
    Statement = 0x10,
    Declaration = 0x20,
    Literal = 0x40,
    CaseOf = 0x80,
    ExceptionHandler = 0x100,
    ForEach = 0x200,
    ForIndex = 0x400,
    ForRange = 0x800,
    IfElse = 0x1000,
    IfThen = 0x2000,
    LoopBody = 0x4000,
  }

  /// <summary>Which signature hint a keyword shows: none, or the enclosing method's result for exit and yield.</summary>
  public enum KeywordSignatureKind
  {
    None,
    Exit,
    Yield,
  }

  /// <summary>
  /// The language's keywords, by name. The words are entered in upper case; lookups ignore case,
  /// as the language does, so an identifier spelled like a keyword in any case is found (and is
  /// escaped with '&amp;' by the callers).
  /// </summary>
  public class KeywordTable
  {
    private readonly Dictionary<string, ImportDescriptor> entries = new Dictionary<string, ImportDescriptor>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Enters a keyword as an ImportDescriptor: its kinds are the Flags, its signature kind the
    /// Source, its hint strings the Entries.
    /// </summary>
    public void Add(string name, KeywordKind kind, Operator image, KeywordSignatureKind signatureKind, string[] hints)
    {
      ImportDescriptor entry = new ImportDescriptor();
      entry.Name = name;
      entry.Flags = kind;
      entry.Image = image;
      entry.Source = signatureKind;
      entry.Entries.AddRange(hints);
      entries[name] = entry;
    }

    public bool ContainsKey(string name)
    {
      return name != null && entries.ContainsKey(name);
    }
  }
}
