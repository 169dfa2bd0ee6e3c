/*
 * A fixed snapshot of property infos. The constructor drains a DebugPropertyEnumerator once and
 * keeps either only the instance members or only the static members. Next, Skip and Reset then
 * move an index over that array.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    internal class PropertyInfoEnumerator : IEnumDebugPropertyInfo2
    {
        PropertyBase[] dbg;
        int i;
        int nVal;
        enum_DEBUGPROP_INFO_FLAGS properties;
        ParsedExpression de;

        private PropertyInfoEnumerator(ParsedExpression de)
        {
            this.de = de;
        }

        /// <summary>
        /// Sizes dbg by the full count but stores only the kept entries, so nVal, not dbg.Length,
        /// is the number of valid slots; PlainValueField entries are always dropped.
        /// </summary>
        public PropertyInfoEnumerator(ParsedExpression de, DebugPropertyEnumerator epi, bool staticMembers)
        {
            this.de = de;

            uint num;
            epi.GetCount(out num);
            dbg = new PropertyBase[num];

            int k = 0;
            for (int j = 0; j < num; j++)
            {
                PropertyBase dp = epi.GetNextValue();
                if ((!(dp is PlainValueField)) && (dp.IsStatic == staticMembers))
                {
                    dbg[k++] = dp;
                }
            }
            nVal = k;

            properties = epi.properties;
        }

        #region IEnumDebugPropertyInfo2 Members

        public int Clone(out IEnumDebugPropertyInfo2 epi)
        {
            // The clone shares the dbg array and starts at index 0, since i is not copied.
            epi = new PropertyInfoEnumerator(de);
            ((PropertyInfoEnumerator)epi).nVal = nVal;
            ((PropertyInfoEnumerator)epi).dbg = dbg;
            ((PropertyInfoEnumerator)epi).properties = properties;

            return 0;
        }

        public int GetCount(out uint celt)
        {
            celt = (uint)nVal;
            return 0;
        }

        public int Next(uint celt, DEBUG_PROPERTY_INFO[] rgelt, out uint celtFetched)
        {
            celtFetched = 0;
            // Next never fails for running out; it clamps celt to what remains, so with 2 left and
            // celt 5 it fetches 2 and returns S_OK.
            if (i + celt > nVal) // We went too far out
                celt = (uint)(nVal - i);

            for (int way = 0; way < celt; way++)
            {
                DEBUG_PROPERTY_INFO[] outtie = new DEBUG_PROPERTY_INFO[1];
                dbg[i + way].GetPropertyInfo((uint)properties, de.Radix, 0, null, 0, outtie);
                rgelt[way] = outtie[0];
            }
            i += (int)celt;
            celtFetched = celt;

            return 0;
        }

        public int Reset()
        {
            i = 0;
            return 0;
        }

        public int Skip(uint celt)
        {
            // Skip is all or nothing: if fewer than celt entries remain, i does not move and
            // E_FAIL is returned.
            if (i + celt > nVal)
            {
                return unchecked((int)0x80004005);
            }
            else
            {
                i = i + (int)celt;
                return 0;
            }
        }
        #endregion
        /// <summary>
        /// Changes the flags used by later Next calls; entries already returned are not affected.
        /// </summary>
        internal void SetInfoFlags(uint refreshPropertyFlags)
        {
            properties = (enum_DEBUGPROP_INFO_FLAGS)refreshPropertyFlags;
        }
    }
}
