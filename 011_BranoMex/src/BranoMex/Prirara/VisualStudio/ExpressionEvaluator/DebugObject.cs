/*
 * Supplies debugger properties for array elements and for a method's frame. DebugArrayIndexObject
 * stands for one element, found by flat index through a shared ArrayBounds and named by its
 * bracketed index. DebugTypeObject.EnumChildren chooses a field source by the GUID it is asked
 * for, merging this, parameters and locals through CCombinedEnumMethod when needed. It then passes
 * that source to DebugPropertyEnumerator, with the current exception as an extra leading property.
 * CCombinedEnumMethod keeps one position counter across its three parts and delegates to the inner
 * enumerators.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    /// <summary>
    /// Property for one array element, located by its flat index into the shared ArrayBounds; its
    /// display name is the bracketed index text.
    /// </summary>
    internal class DebugArrayIndexObject : InternalDebugProperty
    {
        private ArrayBounds bounds;
        private uint idx;

        public override bool IsType { get { return false; } }

        /// <summary>
        /// Asks the array object for the element at the flat index and throws a COMException when
        /// none comes back.
        /// </summary>
        public override IDebugObject GetObject()
        {
            IDebugObject o;
            bounds.arrayObject.GetElement(idx, out o);
            if (o == null)
            {
                throw new COMException();
            }
            return o;
        }

        public override ValueKind Type
        {
            get { return ValueKind.Variable; }
        }


        public override bool IsStatic
        {
            get { return false; }
        }

        public override PropertyBase Clone()
        {
            return new DebugArrayIndexObject(Context, bounds, idx);
        }
        /// <summary>
        /// Passes the array's field and parent value to the base and names the element with
        /// FormatIndex, so flat index 5 of a zero-based 2x3 array becomes "[1,2]".
        /// </summary>
        public DebugArrayIndexObject(ParsedExpression debugEngine, ArrayBounds bounds, uint idx)
            : base(debugEngine, bounds.arrayField, bounds.parentValue, null)
        {
            this.idx = idx;
            this.bounds = bounds;
            string indexCsv = this.bounds.FormatIndex(idx);
            SetName(indexCsv);
        }
        /// <summary>
        /// Uses OverrideType when it is set, else the array's field, and lets the context
        /// substitute generic arguments from GenericFields.
        /// </summary>
        public override IDebugField GetMyType()
        {
            IDebugField overrideType;
            if (OverrideType != null)
            {
                overrideType = OverrideType;
            }
            else
            {
                overrideType = bounds.arrayField;
            }
            return Context.SubstituteGenericType(GenericFields, overrideType);
        }
    }

    /// <summary>
    /// Property standing for a method frame; its children are the method's parameters, locals and
    /// this, chosen by the GUID passed to EnumChildren.
    /// </summary>
    internal class DebugTypeObject : FieldPropertyBase
    {
        public DebugTypeObject(ParsedExpression de, IDebugField idf, PropertyBase dp) : base(de, idf, null, null)
        {

        }

        public override PropertyBase Clone()
        {
            return new DebugTypeObject(Context, DebugField, Owner);
        }

        public override bool IsArray
        {
            get { return false; }
        }

        public override bool IsNull
        {
            get { return false; }
        }

        public override bool IsValueType
        {
            get { return false; }
        }

        /// <summary>
        /// Picks a field enumerator for refiid by comparing it with the SymbolTypeGuids values and
        /// wraps it in a DebugPropertyEnumerator. Each branch reads DebugField as a method field,
        /// and an unknown GUID throws a COMException.
        /// </summary>
        public override int EnumChildren(uint dwFields, uint dwRadix, ref Guid refiid, ulong dwAttribFilter, string names, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum)
        {
            ppEnum = null;
            IEnumDebugFields idfs = null;
            List<FieldPropertyBase> additional = null;
            if (refiid == SymbolTypeGuids.SymbolType_Parameter)
            {
                IDebugMethodField methodIDF = DebugField as IDebugMethodField;
                methodIDF.EnumParameters(out idfs);
            }
            else if (refiid == SymbolTypeGuids.SymbolType_Variable)
            {
                IDebugMethodField methodIDF = DebugField as IDebugMethodField;
                methodIDF.EnumLocals(Context.Address, out idfs);
            }
            else if (refiid == SymbolTypeGuids.SymbolType_VariableWithFrameFallback)
            {
                IDebugMethodField methodIDF = DebugField as IDebugMethodField;
                methodIDF.EnumAllLocals(Context.Address, out idfs);
            }
            else if (refiid == SymbolTypeGuids.SymbolType_KnownProperties)
            {
                // KnownProperties combines this, parameters and locals, and puts the current
                // exception ahead of them when the binder supports IDebugBinder3 and reports one.
                IDebugClassField clazz = null;
                IDebugMethodField methodIDF = DebugField as IDebugMethodField;
                IEnumDebugFields ipFields = null;
                IEnumDebugFields locFields = null;
                if (Context.Binder3 != null)
                {
                    IDebugObject exceptionObj;
                    IDebugField exceptionType;
                    Context.Binder3.GetExceptionObjectAndType(out exceptionObj, out exceptionType);
                    if (exceptionObj != null)
                    {
                        if (additional == null)
                        {
                            additional = new List<FieldPropertyBase>(1);
                        }
                        // The runtime type replaces the type from GetExceptionObjectAndType, so
                        // the exception shows as its actual class.
                        Context.Binder.ResolveRuntimeType(exceptionObj, out exceptionType);
                        ObjectFieldProperty exprT = new ObjectFieldProperty(Context, exceptionType, this, exceptionObj, exceptionType, Context.GetGenericContext());
                        exprT.SetName(BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties.Resources.msgEECurrentException);
                        exprT.IgnoreStatic();
                        additional.Add(exprT);
                    }
                }
                methodIDF.GetThis(out clazz);
                methodIDF.EnumParameters(out ipFields);
                if (ShowInherited)
                {
                    methodIDF.EnumAllLocals(Context.Address, out locFields);
                }
                else
                {
                    methodIDF.EnumLocals(Context.Address, out locFields);
                }

                CCombinedEnumMethod cem = new CCombinedEnumMethod(clazz, ipFields, locFields);
                idfs = cem;
            }
            else if (refiid == SymbolTypeGuids.SymbolType_ThisPointer)
            {
                // ThisPointer lists only the this field, with no parameters or locals.
                IDebugClassField clazz = null;
                IDebugMethodField methodIDF = DebugField as IDebugMethodField;
                methodIDF.GetThis(out clazz);
                CCombinedEnumMethod cem = new CCombinedEnumMethod(clazz, null, null);
                idfs = cem;
            }
            else
            {
                throw new COMException();
            }

            // The exception property goes in as a surrogate, which the enumerator returns before
            // any field; null is passed when no exception was found.
            DebugPropertyEnumerator enumDebugProperties = new DebugPropertyEnumerator(Context, null, Context.GetGenericContext(), idfs,
                (enum_DEBUGPROP_INFO_FLAGS)dwFields,
                additional == null ? null : additional.ToArray(),
                null);
            ppEnum = enumDebugProperties;
            return 0;
        }
    }

    /// <summary>
    /// Enumerates a method's this field, then its parameters, then its locals as one sequence,
    /// forwarding to the inner enumerators in turn.
    /// </summary>
    public class CCombinedEnumMethod : IEnumDebugFields
    {
        IDebugClassField this_;
        IEnumDebugFields idfsParameters;
        IEnumDebugFields idfsLocals;
        /// <summary>
        /// pos counts the entries consumed across all three parts; the counts below mark where each
        /// part starts.
        /// </summary>
        uint pos;

        uint count_this;
        uint count_parameters;
        uint count_locals;

        /// <summary>
        /// The counts are read once here, and a null this or a null enumerator counts as zero, so
        /// that part is skipped. With this present, 2 parameters and 3 locals, positions 0, 1-2 and
        /// 3-5 map to this, parameters and locals.
        /// </summary>
        public CCombinedEnumMethod(IDebugClassField this_, IEnumDebugFields idfsParameters, IEnumDebugFields idfsLocals)
        {
            this.this_ = this_;
            this.idfsParameters = idfsParameters;
            this.idfsLocals = idfsLocals;
            pos = 0;
            count_this = 0;
            count_parameters = 0;
            count_locals = 0;
            if (this_ != null)
            {
                count_this = 1;
            }
            if (idfsParameters != null)
            {
                idfsParameters.GetCount(out count_parameters);
            }
            if (idfsLocals != null)
            {
                idfsLocals.GetCount(out count_locals);
            }
        }

        #region IEnumDebugFields Members

        /// <summary>
        /// Clears rgelt, then fetches one field at a time from whichever part pos falls in. It
        /// returns 1 (S_FALSE) once past the last part, with pceltFetched telling how many were
        /// filled; an inner failure or an empty fetch throws.
        /// </summary>
        public int Next(uint ulElements, IDebugField[] rgelt, ref uint pceltFetched)
        {
            if (ulElements > rgelt.Length)
            {
                throw new COMException();
            }
            for (int i = 0; i < ulElements; i++)
            {
                rgelt[i] = null;
            }
            pceltFetched = 0;
            int hr = 0;
            IDebugField[] rgfld = new IDebugField[1];
            while (pceltFetched < ulElements)
            {
                rgfld[0] = null;
                uint fetched = 0;
                if (pos < count_this)
                {
                    rgfld[0] = this_;
                    fetched = 1;
                }
                else if (pos < count_parameters + count_this)
                {
                    hr = idfsParameters.Next(1, rgfld, ref fetched);
                }
                else if (pos < count_locals + count_parameters + count_this)
                {
                    hr = idfsLocals.Next(1, rgfld, ref fetched);
                }
                else
                {
                    return 1; // we're done
                }

                if (hr != 0 || fetched == 0 || rgfld[0] == null)
                {
                    throw new COMException("CEnumMethodField.Next");
                }

                rgelt[pceltFetched++] = rgfld[0];
                pos++;
            }

            return 0;
        }

        /// <summary>
        /// Advances pos one entry at a time, skipping in the inner enumerator that holds that
        /// entry; the this entry needs no inner call. Returns 1 once past the end.
        /// </summary>
        public int Skip(uint celt)
        {
            int hr = 0;
            for (; celt > 0; celt--)
            {
                if (pos >= count_this)
                {
                    if (pos < count_parameters + count_this)
                    {
                        hr = idfsParameters.Skip(1);
                    }
                    else if (pos < count_locals + count_parameters + count_this)
                    {
                        hr = idfsLocals.Skip(1);
                    }
                    else
                    {
                        return 1;//Done
                    }
                }
                if (hr != 0)
                {
                    throw new COMException("CEnumMethodField.Skip");
                }
                pos++;
            }
            return 0;
        }

        /// <summary>
        /// Next starts again at the first field, as the inner enumerators do.
        /// </summary>
        public int Reset()
        {
            // Locals are reset only if the parameters reset succeeded, and the first failing
            // HRESULT is returned.
            int hr = 0;
            pos = 0;
            if (idfsParameters != null)
            {
                hr = idfsParameters.Reset();
            }
            if (hr == 0 && idfsLocals != null)
            {
                hr = idfsLocals.Reset();
            }
            return hr;
        }

        /// <summary>
        /// Reports the sum of the counts read in the constructor, whatever pos is.
        /// </summary>
        public int GetCount(out uint pcelt)
        {
            pcelt = count_this + count_parameters + count_locals;
            return 0;
        }

        /// <summary>
        /// Clones the inner enumerators and builds a new combined enumerator over them; the this
        /// field is shared, and the new one's pos starts at 0.
        /// </summary>
        public int Clone(out IEnumDebugFields ppEnum)
        {
            IEnumDebugFields parms_Clone = null;
            IEnumDebugFields locs_Clone = null;
            ppEnum = null;
            if (idfsParameters != null)
            {
                idfsParameters.Clone(out parms_Clone);
            }
            if (idfsLocals != null)
            {
                idfsLocals.Clone(out locs_Clone);
            }

            // A missing clone for an inner enumerator that exists is an error.
            if ((idfsParameters != null && parms_Clone == null) || (idfsLocals != null && locs_Clone == null))
            {
                throw new COMException("CEnumMethodField.Clone");
            }

            ppEnum = new CCombinedEnumMethod(this_, parms_Clone, locs_Clone);
            return 0;
        }

        #endregion
    }
}
