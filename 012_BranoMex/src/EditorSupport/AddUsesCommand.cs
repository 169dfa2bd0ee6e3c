namespace EditorSupport
{
  using System;
  using BuildNotifier;
  using BranoMex.Prirara.VisualStudio.Utilities;

  /// <summary>
  /// Adds a namespace to a uses clause once the completion window has committed a type of that
  /// namespace (CompletionSet): to the interface section's clause when interfaceUses is set, else
  /// to the implementation section's. An existing clause gets ", Name" before its ';'; a section
  /// without one gets a new "uses Name;" after its keyword. It runs when the editor is idle, like
  /// the window's other commands.
  /// </summary>
  public class AddUsesCommand : SelectionFormBase
  {
    private readonly ParseTree.CompilationUnit unit;
    private readonly string namespaceName;
    private readonly bool interfaceUses;

    public AddUsesCommand(BufferUtil buffer, ParseTree.CompilationUnit unit, EditContext context, string namespaceName, bool interfaceUses)
    {
      Buffer = buffer;
      Context = context;
      this.unit = unit;
      this.namespaceName = namespaceName;
      this.interfaceUses = interfaceUses;
    }

    protected override void Execute()
    {
      ParseTree.NamespaceDeclaration declaration = unit.Namespace;
      if (declaration == null)
        return;
      ParseTree.SectionNode section = interfaceUses ? (ParseTree.SectionNode)declaration.InterfaceSection : declaration.Implementation;
      if (section == null)
        return;
      Buffer.Host.Load();
      try {
        ParseTree.NameListNode uses = section.Uses;
        if (uses != null && uses.Terminator != null)
          Buffer.Host.Insert(", " + namespaceName, uses.Terminator.GetStartPoint());
        else if (section.HeaderNode != null)
          Buffer.Host.Insert("\r\n\r\nuses " + namespaceName + ";", section.HeaderNode.GetEndPoint(false));
        Buffer.Host.Save();
      } catch (Exception) {
        Buffer.Host.Validate();
      }
    }
  }
}
