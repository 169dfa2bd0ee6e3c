/*
 * Exposes a list of strings through the Visual Studio IVsEnumBSTR interface, with duplicates
 * removed without regard to case. The constructor runs each input string through Add. A cursor
 * then walks the list: Next copies from the cursor forward, Skip moves it, and Reset returns it to
 * 0. Clone yields a second enumerator over the same list, with its own copy of the cursor.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace App.Interop
{
    public class ExpressionEnumerator : IVsEnumBSTR
    {

        /// <summary>
        /// Ignores a string that matches one already held when case is ignored, so "Item" followed
        /// by "ITEM" keeps only "Item". If the cursor has already moved, it is set to -1, which
        /// Skip reports as a modified collection.
        /// </summary>
        private void Add(string rstr)
        {
            // verify uniqueness
            if (strings != null)
            {
                foreach (string s in strings)
                {
                    if (System.String.Compare(s, rstr, true) == 0) return;
                }
            }
            // add it
            strings.Add(rstr);
            // invalidate our enumeration
            if (current > 0) current = -1;
        }

        /// <summary>
        /// Index of the next string Next hands out; -1 marks an enumeration that Add has
        /// invalidated.
        /// </summary>
        private int current = 0;
        private List<string> strings = new List<string>();

        public ExpressionEnumerator(List<string> strs)
        {
            if (strs != null)
            {
                foreach (string s in strs)
                {
                    this.Add(s);
                }
            }
        }

        #region IVsEnumBSTR Members

        /// <summary>
        /// Has no upper bound check: with 3 strings and the cursor at 2, Skip(5) leaves it at 7,
        /// and after that Next fetches nothing.
        /// </summary>
        public int Skip(uint celt)
        {
            if (current < 0)
                throw new InvalidOperationException("Collection was modified");
            // skip number of entries
            current += (int)celt;
            return VSConstants.S_OK;
        }

        public int Reset()
        {
            current = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Copies up to celt strings into rgelt and still returns S_OK when fewer remain; with 3
        /// strings and the cursor at 1, Next(5) fills rgelt[0] and rgelt[1] and sets pceltFetched
        /// to 2.
        /// </summary>
        public int Next(uint celt, string[] rgelt, out uint pceltFetched)
        {
            pceltFetched = 0;
            try
            {
                for (int i = 0; i < celt; i++)
                {
                    if (current >= strings.Count)
                    {
                        pceltFetched = (uint)i;
                        return VSConstants.S_OK;
                    }
                    rgelt[i] = strings[current];
                    current++;
                }
                pceltFetched = celt;
                return VSConstants.S_OK;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int GetCount(out uint pceltCount)
        {
            pceltCount = (uint)strings.Count;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The clone holds the same list object but its own cursor, so moving one enumerator does
        /// not move the other.
        /// </summary>
        public int Clone(out IVsEnumBSTR ppenum)
        {
            ExpressionEnumerator cloned = new ExpressionEnumerator();
            cloned.strings = strings;
            cloned.current = current;
            ppenum = cloned;
            return VSConstants.S_OK;
        }

        #endregion

        private ExpressionEnumerator()
        {
        }
    }
}
