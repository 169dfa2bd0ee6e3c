/*
 * Supplies the default colors, font flags and display name that the editor shows for one kind of
 * token, through the IVsColorableItem interface. An item is built either from a token type, which
 * picks a fixed scheme, or from explicit values. The three Get methods hand back whatever the
 * fields hold and always return S_OK. The properties write those same fields, so a change made
 * through them shows up in every later Get call.
 */
namespace App.Interop
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using System.Diagnostics.CodeAnalysis;


    using TokenType = BranoMex.Prirara.TokenWrapper.TokenType;

    [SuppressMessage( "Microsoft.Security", "CA2118:ReviewSuppressUnmanagedCodeSecurityUsage" )]
    [SuppressMessage( "Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "0" )]
    [ComVisible( false )]
    public class ColorableItem : IVsColorableItem
    {
        private COLORINDEX bgIndex;
        private string name;
        private uint flags;
        private COLORINDEX fgIndex;

        /// <summary>
        /// Only seven token types have a case. Any other value matches none of them, so every field
        /// keeps its default value and the display name stays null.
        /// </summary>
        public ColorableItem( TokenType tok )
        {
            switch( tok )
            {
                case TokenType.Keyword:
                    {
                        fgIndex = COLORINDEX.CI_BLUE;
                        // Every branch uses the user text background and zero font flags, so only
                        // the foreground and name differ. For example, Comment and DocComment
                        // share dark green and differ only in name.
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "Keyword";
                        break;
                    }
                case TokenType.Comment:
                    {
                        fgIndex = COLORINDEX.CI_DARKGREEN;
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "Comment";
                        break;
                    }
                case TokenType.DocComment:
                    {
                        fgIndex = COLORINDEX.CI_DARKGREEN;
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "XML Doc Comment";
                        break;
                    }
                case TokenType.Identifier:
                    {
                        fgIndex = COLORINDEX.CI_USERTEXT_FG;
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "Identifier";
                        break;
                    }
                case TokenType.String:
                    {
                        fgIndex = COLORINDEX.CI_MAROON;
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "String";
                        break;
                    }
                case TokenType.Number:
                    {
                        fgIndex = COLORINDEX.CI_USERTEXT_FG;
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "Number";
                        break;
                    }
                case TokenType.Operator:
                    {
                        fgIndex = COLORINDEX.CI_USERTEXT_FG;
                        bgIndex = COLORINDEX.CI_USERTEXT_BK; flags = 0;
                        name = "Operator";
                        break;
                    }
            }
        }

        public ColorableItem( COLORINDEX fg, COLORINDEX bg, uint flags, string name)
        {
            this.fgIndex = fg;
            this.bgIndex = bg;
            this.flags = flags;
            this.name = name;
        }

        /// <summary>
        /// Each array receives at most one value, in its first slot. An empty array is skipped
        /// rather than written, so it causes no index error.
        /// </summary>
        public int GetDefaultColors( COLORINDEX[] piForeground, COLORINDEX[] piBackground )
        {
            if( piForeground.Length > 0 ) piForeground[0] = fgIndex;
            if( piBackground.Length > 0 ) piBackground[0] = bgIndex;

            return VSConstants.S_OK;
        }

        public int GetDefaultFontFlags( out uint pdwFontFlags )
        {
            pdwFontFlags = flags;
            return VSConstants.S_OK;
        }

        public int GetDisplayName( out string pbstrName )
        {
            pbstrName = name;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// These properties read and write the fields that GetDefaultColors, GetDefaultFontFlags
        /// and GetDisplayName report.
        /// </summary>
        public COLORINDEX Background
        {
            get { return bgIndex; }
            set { bgIndex = value; }
        }

        public string DisplayName
        {
            get { return name; }
            set { name = value; }
        }

        public uint FontFlags
        {
            get { return flags; }
            set { flags = value; }
        }

        public COLORINDEX Foreground
        {
            get { return fgIndex; }
            set { fgIndex = value; }
        }
    }
}
