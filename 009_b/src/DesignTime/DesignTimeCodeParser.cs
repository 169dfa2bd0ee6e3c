namespace DesignTime
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.IO;
    using ParseTree;

    /// <summary>
    /// The design-time provider's parser (DesignTimeCodeProvider.CreateParser): gives the form
    /// designer the CodeDom of the form class of the provider's documents, as the host has parsed
    /// them: the unit's namespace with its first class in the interface, that class's fields and
    /// its methods (name, parameters); members from the second document are tagged
    /// "Prirara_FromSecondaryFile", as the designer's write-back (FirstPassViewSetUpdater) reads.
    /// Method bodies are not turned into CodeDom statements.
    /// </summary>
    public class DesignTimeCodeParser : ICodeParser
    {
        private readonly DesignTimeCodeProvider mProvider;
        private readonly CodeDocument mParserHost;
        private readonly CodeDocument mSecondaryHost;

        public DesignTimeCodeParser(DesignTimeCodeProvider aProvider, CodeDocument aParserHost, CodeDocument aSecondaryHost)
        {
            mProvider = aProvider;
            mParserHost = aParserHost;
            mSecondaryHost = aSecondaryHost;
        }

        /// <summary>The text read is the primary document's; its parsed unit is what is read.</summary>
        public CodeCompileUnit Parse(TextReader aCodeStream)
        {
            CompilationUnit unit = mParserHost.Unit;
            if (unit == null || unit.Namespace == null || unit.Namespace.Interface == null)
                throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__n584b8051c3c323596531e196);

            NamedSymbol classNode = FindClass(unit, null);
            if (classNode == null)
                throw new Exception(BranoMex.Prirara.Compiler.Properties.Resources.__nac1e8c99a8fa32309d29846f);

            var type = new CodeTypeDeclaration(classNode.Name) { IsClass = true };
            AddMembers(type, classNode, false);
            if (mSecondaryHost != null && mSecondaryHost.Unit != null && mSecondaryHost.Unit.Namespace != null && mSecondaryHost.Unit.Namespace.Interface != null)
            {
                NamedSymbol secondary = FindClass(mSecondaryHost.Unit, classNode.Name);
                if (secondary != null) AddMembers(type, secondary, true);
            }

            var nameSpace = new CodeNamespace(unit.Namespace.NameText);
            nameSpace.Types.Add(type);
            var result = new CodeCompileUnit();
            result.Namespaces.Add(nameSpace);
            return result;
        }

        /// <summary>The class of that name in the unit's interface, or its first class when no name is given.</summary>
        private static NamedSymbol FindClass(CompilationUnit aUnit, string aName)
        {
            var sections = aUnit.Namespace.Interface.Declarations;
            if (sections == null) return null;
            foreach (var section in sections)
            {
                if (section == null) continue;
                foreach (object item in section)
                {
                    var candidate = item as NamedSymbol;
                    // A class declared forward ("class;"), one with no members ("class(Exception);") and a class reference have no body; a record or interface is no form class.
                    if ((candidate is Scope && ((Scope)candidate).TypeBody != null && candidate.NodeType == MessageCode.Value112 || candidate is ClassBlockNode) && (aName == null || candidate.Name == aName)) return candidate;
                }
            }
            return null;
        }

        /// <summary>Adds the fields and methods among the node's children, through its visibility sections.</summary>
        private static void AddMembers(CodeTypeDeclaration aType, SyntaxNode aClass, bool aSecondary)
        {
            for (int index = 0; index < aClass.ChildCount; index++)
            {
                object item = aClass[index];
                if (item is FieldNode) AddField(aType, (FieldNode)item, aSecondary);
                else if (item is FieldListNode)
                {
                    foreach (object listItem in (FieldListNode)item)
                        if (listItem is FieldNode) AddField(aType, (FieldNode)listItem, aSecondary);
                }
                else if (item is MethodNode)
                {
                    MethodHeaderNode header = ((MethodNode)item).Header;
                    if (header.Name == null) continue;
                    var method = new CodeMemberMethod { Name = header.Name.Text };
                    var parameters = header.GenericParams;
                    if (parameters != null)
                        for (int i = 0; i < parameters.GetCount(); i++)
                        {
                            var parameter = parameters.GetItem(i);
                            string typeName = parameter.TypeSpec == null ? "System.Object" : parameter.TypeSpec.ToString();
                            foreach (var name in parameter.Names)
                                method.Parameters.Add(new CodeParameterDeclarationExpression(typeName, name.Text));
                        }
                    method.UserData["Prirara_MethodPresentInCM"] = 1;
                    if (aSecondary) method.UserData["Prirara_FromSecondaryFile"] = 1;
                    aType.Members.Add(method);
                }
                else if (item is SyntaxNode && !(item is Scope))
                    AddMembers(aType, (SyntaxNode)item, aSecondary);
            }
        }

        private static void AddField(CodeTypeDeclaration aType, FieldNode aField, bool aSecondary)
        {
            string typeName = aField.FieldType == null ? "System.Object" : aField.FieldType.GetText();
            // The names are the node's name children before its type (the commas between them are children too).
            for (int i = 0; i < aField.ChildCount; i++)
            {
                var name = aField[i] as QualifiedName;
                if (name == null || name == aField.FieldType) continue;
                var field = new CodeMemberField(typeName, name.GetString(false));
                field.UserData["Prirara_FieldPresentInCM"] = 1;
                if (aSecondary) field.UserData["Prirara_FromSecondaryFile"] = 1;
                aType.Members.Add(field);
            }
        }
    }
}
