using System.Collections.Generic;
using Eco.Ocl.Impl;

namespace Eco.Ocl.ParserCore
{
    /// <summary>
    /// One value on the parser's stack: a token (its lexeme), a built syntax-tree node, a name, a
    /// list of further elements, or a range (Start..Stop). Offset is the position in the
    /// expression.
    /// </summary>
    public class OclStackElement
    {
        private readonly int m_Offset;
        private SSLexLexeme m_Lexeme;

        public OclNode Node;
        public string Name;
        public List<OclStackElement> List;
        public OclNode Start;
        public OclNode Stop;
        public List<OclStackElement> DeclaratorTypeList;
        public bool SimpleTypeSpecifierIsEnum;

        public OclStackElement(int offset)
        {
            m_Offset = offset;
        }

        /// <summary>An element for a token.</summary>
        public OclStackElement(SSLexLexeme lexeme)
            : this(lexeme.index())
        {
            m_Lexeme = lexeme;
        }

        public int Offset
        {
            get { return m_Offset; }
        }

        public SSLexLexeme lexeme()
        {
            return m_Lexeme;
        }

        /// <summary>A copy of this element (the list itself is shared).</summary>
        public OclStackElement Clone()
        {
            OclStackElement result = new OclStackElement(m_Offset);
            result.m_Lexeme = m_Lexeme;
            result.Node = Node;
            result.Name = Name;
            result.List = List;
            result.Start = Start;
            result.Stop = Stop;
            result.DeclaratorTypeList = DeclaratorTypeList;
            result.SimpleTypeSpecifierIsEnum = SimpleTypeSpecifierIsEnum;
            return result;
        }
    }
}
