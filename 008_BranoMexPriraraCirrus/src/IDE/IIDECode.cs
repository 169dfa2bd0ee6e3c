/*
 * Interfaces for an IDE-side view of a project. IIDEServices extends IServices with the project
 * path and file name, and with files looked up by index or by name. It also adds source or content
 * files from bytes or a stream, and creates type definitions tied to a file. An IIDEFile holds a
 * name, text or binary content, a mode, a namespace and two uses lists. IIDEMember and
 * IIDETypeDefinition link code back to files and positions, and a partial type can report several
 * files.
 */
namespace BranoMex.Prirara.Cirrus.IDE
{
    using System;

    public enum IDEFileMode
    {
        None, Source, Resource, Content
    }

    public interface IIDEFile
    {
        string Filename { get; }
        string RelativeFilename { get; }

        string TextContent { get; set; }
        byte[] BinaryContent { get; set; }

        IDEFileMode Mode { get; set; }
        string Namespace { get; set; }

        int InterfaceUsesCount { get; }
        int ImplementationUsesCount { get; }

        /// <summary>
        /// aInterface selects between the two uses lists counted by InterfaceUsesCount and
        /// ImplementationUsesCount. The same flag applies to DeleteUses and GetUses, whose Int32 is
        /// a position in that list.
        /// </summary>
        void AddUses(Boolean aInterface, String aValue);

        void DeleteUses(Boolean aInterface, Int32 aNo);
        void DeleteUses(Boolean aInterface, String aValue);

        String GetUses(Boolean aInterface, Int32 no);

        void BeginUpdate();
        void EndUpdate();
    }

    public interface IIDEMember
    {
        IIDEFile File { get; }
        IPosition Position { get; }
        IPosition ImplementationPosition { get; }
    }

    public interface IIDEServices : IServices
    {
        String ProjectPath { get; }
        String ProjectFileName { get; }

        Int32 FileCount { get; }
        IIDEFile GetFile(Int32 i);
        IIDEFile GetFile(String aName);

        IIDEFile AddSourceFile(String aFilename, String aNamespace);

        IIDEFile AddFile(String aFilename, IDEFileMode aMode, Byte[] aContent);
        IIDEFile AddFile(String aFilename, IDEFileMode aMode, System.IO.Stream aContent);

        ITypeDefinition CreateTypeDefinition(IIDEFile file, ITypeDefinition nestedin, String name, TypeDefKind kind);
        ITypeDefinition CreateTypeDefinition(IIDEFile file, String @namespace, String name, TypeDefKind kind);
        /// <summary>
        /// Creation returns ITypeDefinition, but deletion takes the IIDETypeDefinition view, which
        /// carries file and position data.
        /// </summary>
        void DeleteTypeDefinition(IIDEFile file, IIDETypeDefinition type);
    }

    public interface IIDETypeDefinition : IIDEMember
    {
        Boolean Partial { get; }
        int FileCount { get; }
        IIDEFile GetFile(Int32 no);
    }
}
