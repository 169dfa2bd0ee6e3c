using System;

using System.Runtime.InteropServices;

using BranoMex.Prirara.Compiler;
using BranoMex.Prirara.Compiler.Properties;
using System.ComponentModel.Design;

namespace ParseTree
{
    /// <summary>
    /// Carries the compiled unit to event handlers; the setter lets a handler swap in another unit
    /// after construction.
    /// </summary>
    [StructLayout(LayoutKind.Auto,CharSet = CharSet.Auto)]
    public class CompilationUnitEventArgs : EventArgs
    {
        private CompilationUnit compilationUnit;

        public CompilationUnitEventArgs(CompilationUnit compilationUnit)
        {
            this.compilationUnit = compilationUnit;
        }

        public CompilationUnit  CompilationUnit
        {
            get { return compilationUnit; }
            set { compilationUnit = value; }
        }
        /// <summary>The unit (CompilationUnit), as the editor's parse handlers read it.</summary>
        public CompilationUnit Root
        {
            get { return compilationUnit; }
        }
        /// <summary>The unit (CompilationUnit), as a finished compile's handlers read it.</summary>
        public CompilationUnit Result
        {
            get { return compilationUnit; }
        }
    }
}
