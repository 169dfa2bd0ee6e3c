/*
 * Turns a field enumeration into debugger property infos, optionally framed by synthetic
 * properties: surrogate properties come first, then one property per field, then result
 * properties. GetNextValue produces the properties in that order and is shared with
 * PropertyInfoEnumerator, which drains it directly. Next formats each property with
 * GetPropertyInfo, using the stored flags and the expression's radix. The three cursors
 * iSurrogateProperty, j and iResultsProperty hold the position, and Skip and Reset move them
 * together.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    internal class DebugPropertyEnumerator : IEnumDebugPropertyInfo2
    {
        ParsedExpression de;
        IEnumDebugFields idfs;
        internal enum_DEBUGPROP_INFO_FLAGS properties;
        /// <summary>
        /// fieldCount is read once from idfs in the constructor and bounds j.
        /// </summary>
        internal uint fieldCount;
        internal PropertyBase parent;
        int iSurrogateProperty = 0;
        int iResultsProperty = 0;
        /// <summary>
        /// j counts the fields fetched from idfs, so it tracks that enumerator's own position.
        /// </summary>
        int j = 0;
        FieldPropertyBase[] surrogateDebugProperties;
        FieldPropertyBase[] resultsProperties;
        internal IDebugField[] fields;

        public DebugPropertyEnumerator(ParsedExpression de, PropertyBase dp,
            IDebugField[] fields, IEnumDebugFields idfs,
            enum_DEBUGPROP_INFO_FLAGS properties)
        {
            this.parent = dp;
            this.fields = fields;
            this.de = de;
            this.idfs = idfs;
            this.properties = properties;
            if (idfs != null)
            {
                idfs.GetCount(out fieldCount);
            }
        }

        public DebugPropertyEnumerator(ParsedExpression de, PropertyBase dp,
            IDebugField[] fields, IEnumDebugFields idfs,
            enum_DEBUGPROP_INFO_FLAGS properties,
            FieldPropertyBase[] surrogateDebugProperties,
            FieldPropertyBase[] resultsProperties
            )
        {
            this.parent = dp;
            this.fields = fields;
            this.de = de;
            this.idfs = idfs;
            this.properties = properties;
            this.surrogateDebugProperties = surrogateDebugProperties;
            this.resultsProperties = resultsProperties;
            if (idfs != null)
            {
                idfs.GetCount(out fieldCount);
            }
        }

        internal PropertyBase GetNextValue()
        {
            int hr;
            uint fetch;

            IDebugField[] pprgfld = new IDebugField[1];
            PropertyBase rtn = null;
            // Surrogates are served first; the field and result sections are reached only once all
            // surrogates are used.
            if (surrogateDebugProperties != null && iSurrogateProperty < surrogateDebugProperties.Length) // synthetic stuff
            {
                rtn = surrogateDebugProperties[iSurrogateProperty];
                fetch = 1;
                hr = 0;
                ++iSurrogateProperty;
            }
            else if (j < fieldCount)
            {
                fetch = 0;
                if (idfs != null)
                {
                    hr = idfs.Next(1, pprgfld, ref fetch);
                }
                else
                {
                    // With no field enumerator the field section fails with E_FAIL, which makes
                    // this call return null.
                    hr = unchecked((int)0x80004005);
                }
                // j advances by what was actually fetched, so an empty fetch does not move it.
                j += (int)fetch;
            }
            else if (resultsProperties != null && iResultsProperty < resultsProperties.Length)
            {
                rtn = resultsProperties[iResultsProperty];
                fetch = 1;
                hr = 0;
                ++iResultsProperty;
            }
            else
            {
                return null;
            }

            // Any failure, a short fetch or a null field ends the enumeration early with null.
            if (hr != 0 || fetch != 1 || (pprgfld[0] == null && rtn == null))
            {
                return null;
            }
            if (rtn == null)
            {
                // Property fields become values: a getter that takes no arguments is invoked and
                // its result is named after the property, otherwise a PlainValueField stands in.
                // Other fields, and property fields without IDebugPropertyField, become
                // InternalDebugProperty.
                if (ParsedExpression.GetFieldCategory(pprgfld[0]) == ValueKind.Property)
                {
                    IDebugPropertyField ipf = pprgfld[0] as IDebugPropertyField;
                    if (ipf == null)
                    {
                        rtn = new InternalDebugProperty(de, pprgfld[0], parent, fields);
                    }
                    else
                    {
                        IDebugMethodField getter;
                        ipf.GetPropertyGetter(out getter);
                        if ((!(de.HasArguments(getter))) && (getter != null))
                        {
                            rtn = de.InvokeMethod(parent, fields, (uint)de.EvalFlags, getter, null);
                            HACK_FIELD_INFO hfi;
                            ((IHACKDebugField)(pprgfld[0])).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME | enum_FIELD_INFO_FIELDS.FIF_MODIFIERS, out hfi);
                            rtn.SetName(hfi.bstrName);
                        }
                        else
                        {
                            rtn = new PlainValueField(de, pprgfld[0], parent, fields);
                        }
                    }
                }
                else
                {
                    rtn = new InternalDebugProperty(de, pprgfld[0], parent, fields);
                }
            }

            return rtn;
        }
        #region IEnumDebugPropertyInfo2 Members

        /// <summary>
        /// Clears each requested slot, then fills them one by one. It returns E_FAIL as soon as
        /// GetNextValue runs dry, with celtFetched holding how many were filled.
        /// </summary>
        public int Next(uint celt, DEBUG_PROPERTY_INFO[] rgelt, out uint celtFetched)
        {
            if (celt > rgelt.Length)
            {
                throw new COMException();
            }
            for (int i = 0; i < celt; i++)
            {
                rgelt[i].bstrFullName = null;
                rgelt[i].bstrName = null;
                rgelt[i].bstrType = null;
                rgelt[i].bstrValue = null;
                rgelt[i].dwAttrib = 0;
                rgelt[i].dwFields = 0;
                rgelt[i].pProperty = null;
            }
            celtFetched = 0;
            while (celtFetched < celt)
            {
                PropertyBase ta = GetNextValue();
                if (ta == null)
                {
                    return unchecked((int)0x80004005);
                }
                DEBUG_PROPERTY_INFO[] outtie = new DEBUG_PROPERTY_INFO[1];
                ta.GetPropertyInfo((uint)properties, de.Radix, 0, null, 0, outtie);
                rgelt[celtFetched++] = outtie[0];
            }

            return 0;
        }

        public int Clone(out IEnumDebugPropertyInfo2 epi)
        {
            IEnumDebugFields idfs = null;
            // The field enumerator is cloned only when one exists.
            if (this.idfs != null)
            {
                this.idfs.Clone(out idfs);
            }
            // The copy starts with all cursors at 0 and shares the surrogate and result arrays.
            epi = new DebugPropertyEnumerator(de, parent, fields, idfs, properties, surrogateDebugProperties, resultsProperties);
            return 0;
        }

        /// <summary>
        /// Counts from idfs afresh rather than using the cached fieldCount, then adds both
        /// synthetic arrays; the result does not depend on the current position.
        /// </summary>
        public int GetCount(out uint celt)
        {
            if (idfs != null)
            {
                idfs.GetCount(out celt);
            }
            else
            {
                celt = 0;
            }
            if (surrogateDebugProperties != null)
            {
                celt += (uint)surrogateDebugProperties.Length;
            }
            if (resultsProperties != null)
            {
                celt += (uint)resultsProperties.Length;
            }
            return 0;
        }

        /// <summary>
        /// Rewinds all three cursors together with idfs.
        /// </summary>
        public int Reset()
        {
            iResultsProperty = 0;
            iSurrogateProperty = 0;
            j = 0;
            if (idfs == null)
            {
                return 0;
            }
            return idfs.Reset();
        }

        /// <summary>
        /// Skips across the sections in the order GetNextValue uses, taking as many as each section
        /// has left. With 1 surrogate unused, 3 fields and celt 5, it skips 1 surrogate, 3 fields
        /// and 1 result; anything left over means E_FAIL.
        /// </summary>
        public int Skip(uint celt)
        {
            if (surrogateDebugProperties != null && celt > 0)
            {
                uint toSkip = (uint)Math.Min(celt, surrogateDebugProperties.Length - iSurrogateProperty);
                iSurrogateProperty += (int)toSkip;
                celt -= toSkip;
            }

            if (j < fieldCount && celt > 0)
            {
                uint toSkip = (uint)Math.Min(celt, fieldCount - j);
                // Fields are skipped inside idfs so its position stays in step with j.
                if (idfs.Skip(toSkip) != 0)
                {
                    return unchecked((int)0x80004005);
                }
                j += (int)toSkip;
                celt -= toSkip;
            }

            if (resultsProperties != null && celt > 0)
            {
                uint toSkip = (uint)Math.Min(celt, resultsProperties.Length - iResultsProperty);
                iResultsProperty += (int)toSkip;
                celt -= toSkip;
            }
            return celt == 0 ? 0 : unchecked((int)0x80004005);
        }
        #endregion
    }
}
