namespace ParseTree
{
    // Interfaces the first commit's declaration nodes implement. No caller reads a node through
    // them, so they carry no members.

    /// <summary>A member declared in a section (MethodDeclaration).</summary>
    public interface IMemberNode
    {
    }

    /// <summary>A declaration the editor can describe (MethodDeclaration).</summary>
    public interface IDescribable
    {
    }

    /// <summary>An event declaration (EventDeclaration).</summary>
    public interface IEventDeclaration
    {
    }
}
