// Stand-in for the Visual Studio debugger's symbol side (the host is not rebuilt): the types,
// members, locals, parameters and methods of a stopped program, as IDebugField objects. Compiled
// into tests/011_BranoMex.Tests.
using System;
using System.Collections.Generic;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
using Microsoft.VisualStudio.Debugger.Interop;

namespace VsDebugger
{
    /// <summary>A symbol or type: its name, kind, modifiers, byte size and (for symbols) its type.</summary>
    public class Field : IDebugField, IHACKDebugField
    {
        public const int S_OK = 0, S_FALSE = 1, E_NOTIMPL = unchecked((int)0x80004001);

        public string Name;
        public enum_FIELD_KIND Kind;
        public enum_FIELD_MODIFIERS Modifiers = enum_FIELD_MODIFIERS.FIELD_MOD_ACCESS_PUBLIC;
        public uint Size;
        public Field Type;
        public IDebugContainerField Container;

        public Field(string name, enum_FIELD_KIND kind, Field type = null, uint size = 0)
        {
            Name = name;
            Kind = kind;
            Type = type;
            Size = size;
        }

        /// <summary>
        /// A symbol carries the category bits of its type (primitive, class, array ...); one of class
        /// type is a class field, as "this" is, so the evaluator lists its type's members.
        /// </summary>
        public static Field Symbol(string name, enum_FIELD_KIND role, Field type)
        {
            enum_FIELD_KIND kind = enum_FIELD_KIND.FIELD_KIND_SYMBOL | role | (type.Kind & enum_FIELD_KIND.FIELD_TYPE_MASK);
            return (kind & enum_FIELD_KIND.FIELD_TYPE_CLASS) != 0 ? new ClassField(name, kind, 0, type) : new Field(name, kind, type);
        }

        public int GetInfo(enum_FIELD_INFO_FIELDS dwFields, FIELD_INFO[] pFieldInfo)
        {
            HACK_FIELD_INFO info;
            GetInfo(dwFields, out info);
            pFieldInfo[0] = new FIELD_INFO { dwFields = (uint)info.dwFields, bstrName = info.bstrName, bstrFullName = info.bstrFullName, bstrType = info.bstrType, dwModifiers = (uint)info.dwModifiers };
            return S_OK;
        }

        public int GetInfo(enum_FIELD_INFO_FIELDS dwFields, out HACK_FIELD_INFO pFieldInfo)
        {
            pFieldInfo = new HACK_FIELD_INFO { dwFields = dwFields };
            if ((dwFields & enum_FIELD_INFO_FIELDS.FIF_NAME) != 0)
                pFieldInfo.bstrName = Name;
            if ((dwFields & enum_FIELD_INFO_FIELDS.FIF_FULLNAME) != 0)
                pFieldInfo.bstrFullName = Name;
            if ((dwFields & enum_FIELD_INFO_FIELDS.FIF_TYPE) != 0)
                pFieldInfo.bstrType = Type == null ? null : Type.Name;
            if ((dwFields & enum_FIELD_INFO_FIELDS.FIF_MODIFIERS) != 0)
                pFieldInfo.dwModifiers = Modifiers;
            return S_OK;
        }

        public int GetKind(enum_FIELD_KIND[] pdwKind)
        {
            pdwKind[0] = Kind;
            return S_OK;
        }

        public int GetKind(out enum_FIELD_KIND pdwKind)
        {
            pdwKind = Kind;
            return S_OK;
        }

        public int GetType(out IDebugField ppType)
        {
            ppType = Type;
            return Type == null ? S_FALSE : S_OK;
        }

        public int GetContainer(out IDebugContainerField ppContainerField)
        {
            ppContainerField = Container;
            return S_OK;
        }

        public int GetSize(out uint pdwSize)
        {
            pdwSize = Size;
            return S_OK;
        }

        public int Equal(IDebugField pField) { return ReferenceEquals(this, pField) ? S_OK : S_FALSE; }
        public int GetAddress(out IDebugAddress ppAddress) { ppAddress = null; return E_NOTIMPL; }
        public int GetExtendedInfo(ref Guid guidExtendedInfo, IntPtr[] prgBuffer, ref uint pdwLen) { return E_NOTIMPL; }
        public int GetTypeInfo(TYPE_INFO[] pTypeInfo) { return E_NOTIMPL; }

        /// <summary>
        /// Lists the fields whose type category (FIELD_TYPE_* bits, or the whole kind when it has
        /// none) shares a bit with the kind filter and whose modifiers share one with the modifier
        /// filter (a field without modifiers always passes), by name if one is given.
        /// </summary>
        internal static int Filter(IEnumerable<Field> fields, enum_FIELD_KIND kinds, enum_FIELD_MODIFIERS modifiers, string name, NAME_MATCH match, out IEnumDebugFields result)
        {
            var found = new List<IDebugField>();
            foreach (Field field in fields) {
                enum_FIELD_KIND category = field.Kind & enum_FIELD_KIND.FIELD_TYPE_MASK;
                if (((category != 0 ? category : field.Kind) & kinds) == 0)
                    continue;
                if (field.Modifiers != 0 && (field.Modifiers & modifiers) == 0)
                    continue;
                if (!string.IsNullOrEmpty(name) && !string.Equals(field.Name, name, match == NAME_MATCH.nmCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    continue;
                found.Add(field);
            }
            result = new FieldEnum(found);
            return S_OK;
        }
    }

    /// <summary>A class or primitive type, or a symbol of class type ("this", a local, parameter or member).</summary>
    public class ClassField : Field, IDebugClassField
    {
        public List<Field> Members = new List<Field>();
        public ClassField BaseClass;
        public string DefaultIndexer;

        public ClassField(string name, enum_FIELD_KIND kind, uint size = 0, Field type = null) : base(name, kind, type, size)
        {
        }

        public T Add<T>(T member) where T : Field
        {
            member.Container = this;
            Members.Add(member);
            return member;
        }

        public int EnumFields(enum_FIELD_KIND dwKindFilter, enum_FIELD_MODIFIERS dwModifiersFilter, string pszNameFilter, NAME_MATCH nameMatch, out IEnumDebugFields ppEnum)
        {
            return Filter(Members, dwKindFilter, dwModifiersFilter, pszNameFilter, nameMatch, out ppEnum);
        }

        public int EnumBaseClasses(out IEnumDebugFields ppEnum)
        {
            ppEnum = new FieldEnum(BaseClass == null ? new IDebugField[0] : new IDebugField[] { BaseClass });
            return S_OK;
        }

        public int EnumInterfacesImplemented(out IEnumDebugFields ppEnum)
        {
            ppEnum = new FieldEnum(new IDebugField[0]);
            return S_OK;
        }

        public int GetDefaultIndexer(out string pbstrIndexer)
        {
            pbstrIndexer = DefaultIndexer;
            return DefaultIndexer == null ? S_FALSE : S_OK;
        }

        public int DoesInterfaceExist(string pszInterfaceName) { return S_FALSE; }
        public int EnumConstructors(CONSTRUCTOR_ENUM cMatch, out IEnumDebugFields ppEnum) { ppEnum = null; return E_NOTIMPL; }
        public int EnumNestedClasses(out IEnumDebugFields ppEnum) { ppEnum = null; return E_NOTIMPL; }
        public int EnumNestedEnums(out IEnumDebugFields ppEnum) { ppEnum = null; return E_NOTIMPL; }
        public int GetEnclosingClass(out IDebugClassField ppClassField) { ppClassField = null; return E_NOTIMPL; }
    }

    public class ArrayField : Field, IDebugArrayField
    {
        public Field ElementType;
        public uint Rank;

        public ArrayField(Field elementType, uint rank = 1)
            : base(elementType.Name + "[]", enum_FIELD_KIND.FIELD_KIND_TYPE | enum_FIELD_KIND.FIELD_TYPE_ARRAY, null, 0)
        {
            ElementType = elementType;
            Rank = rank;
        }

        public int GetElementType(out IDebugField ppType) { ppType = ElementType; return S_OK; }
        public int GetRank(out uint pdwRank) { pdwRank = Rank; return S_OK; }
        public int GetNumberOfElements(out uint pdwNumElements) { pdwNumElements = 0; return E_NOTIMPL; }

        public int EnumFields(enum_FIELD_KIND dwKindFilter, enum_FIELD_MODIFIERS dwModifiersFilter, string pszNameFilter, NAME_MATCH nameMatch, out IEnumDebugFields ppEnum)
        {
            return Filter(new Field[0], dwKindFilter, dwModifiersFilter, pszNameFilter, nameMatch, out ppEnum);
        }
    }

    /// <summary>An enum type over an integer type: its elements' names, valued 0, 1, 2 ... in order.</summary>
    public class EnumField : Field, IDebugEnumField
    {
        public string[] Names;

        public EnumField(string name, Field underlying, params string[] names)
            : base(name, enum_FIELD_KIND.FIELD_KIND_TYPE | enum_FIELD_KIND.FIELD_TYPE_ENUM, underlying, underlying.Size)
        {
            Names = names;
        }

        public int GetUnderlyingSymbol(out IDebugField ppField) { ppField = Type; return S_OK; }

        public int GetStringFromValue(ulong value, out string pbstrValue)
        {
            pbstrValue = value < (ulong)Names.Length ? Names[value] : null;
            return pbstrValue == null ? S_FALSE : S_OK;
        }

        public int GetValueFromString(string pszValue, out ulong pValue) { return Find(pszValue, StringComparison.Ordinal, out pValue); }
        public int GetValueFromStringCaseInsensitive(string pszValue, out ulong pValue) { return Find(pszValue, StringComparison.OrdinalIgnoreCase, out pValue); }

        private int Find(string name, StringComparison comparison, out ulong value)
        {
            int index = Array.FindIndex(Names, element => string.Equals(element, name, comparison));
            value = index < 0 ? 0 : (ulong)index;
            return index < 0 ? S_FALSE : S_OK;
        }

        public int EnumFields(enum_FIELD_KIND dwKindFilter, enum_FIELD_MODIFIERS dwModifiersFilter, string pszNameFilter, NAME_MATCH nameMatch, out IEnumDebugFields ppEnum)
        {
            return Filter(new Field[0], dwKindFilter, dwModifiersFilter, pszNameFilter, nameMatch, out ppEnum);
        }
    }

    /// <summary>A method: its parameters, locals and "this", and a body the function evaluation runs.</summary>
    public class MethodField : Field, IDebugMethodField
    {
        public List<Field> Parameters = new List<Field>();
        public List<Field> Locals = new List<Field>();
        public ClassField This;
        public Func<DebugValue, DebugValue[], DebugValue> Body;

        public MethodField(string name, Field returnType)
            : base(name, enum_FIELD_KIND.FIELD_KIND_SYMBOL | enum_FIELD_KIND.FIELD_TYPE_METHOD | enum_FIELD_KIND.FIELD_SYM_MEMBER, returnType)
        {
        }

        public int EnumParameters(out IEnumDebugFields ppParams) { ppParams = new FieldEnum(Parameters); return S_OK; }

        /// <summary>The types of the parameters, in order.</summary>
        public int EnumArguments(out IEnumDebugFields ppParams)
        {
            var types = new List<IDebugField>();
            foreach (Field parameter in Parameters)
                types.Add(parameter.Type);
            ppParams = new FieldEnum(types);
            return S_OK;
        }

        public int EnumLocals(IDebugAddress pAddress, out IEnumDebugFields ppLocals) { ppLocals = new FieldEnum(Locals); return S_OK; }
        public int EnumAllLocals(IDebugAddress pAddress, out IEnumDebugFields ppLocals) { return EnumLocals(pAddress, out ppLocals); }
        public int GetThis(out IDebugClassField ppClass) { ppClass = This; return This == null ? S_FALSE : S_OK; }
        public int EnumStaticLocals(out IEnumDebugFields ppLocals) { ppLocals = new FieldEnum(new IDebugField[0]); return S_OK; }
        public int GetGlobalContainer(out IDebugClassField ppClass) { ppClass = null; return E_NOTIMPL; }
        public int IsCustomAttributeDefined(string pszCustomAttributeName) { return S_FALSE; }

        public int EnumFields(enum_FIELD_KIND dwKindFilter, enum_FIELD_MODIFIERS dwModifiersFilter, string pszNameFilter, NAME_MATCH nameMatch, out IEnumDebugFields ppEnum)
        {
            var all = new List<Field>(Locals);
            all.AddRange(Parameters);
            return Filter(all, dwKindFilter, dwModifiersFilter, pszNameFilter, nameMatch, out ppEnum);
        }
    }

    /// <summary>A property: its getter, a method the function evaluation runs, and setter.</summary>
    public class PropertyField : Field, IDebugPropertyField
    {
        public MethodField Getter, Setter;

        public PropertyField(string name, MethodField getter)
            : base(name, enum_FIELD_KIND.FIELD_KIND_SYMBOL | enum_FIELD_KIND.FIELD_TYPE_PROP | enum_FIELD_KIND.FIELD_SYM_MEMBER, getter.Type)
        {
            Getter = getter;
        }

        public int GetPropertyGetter(out IDebugMethodField ppField) { ppField = Getter; return S_OK; }
        public int GetPropertySetter(out IDebugMethodField ppField) { ppField = Setter; return Setter == null ? S_FALSE : S_OK; }

        public int EnumFields(enum_FIELD_KIND dwKindFilter, enum_FIELD_MODIFIERS dwModifiersFilter, string pszNameFilter, NAME_MATCH nameMatch, out IEnumDebugFields ppEnum)
        {
            return Filter(new Field[0], dwKindFilter, dwModifiersFilter, pszNameFilter, nameMatch, out ppEnum);
        }
    }

    public class FieldEnum : IEnumDebugFields
    {
        private readonly List<IDebugField> fields;
        private int position;

        public FieldEnum(IEnumerable<IDebugField> fields) { this.fields = new List<IDebugField>(fields); }

        public int Next(uint celt, IDebugField[] rgelt, ref uint pceltFetched)
        {
            pceltFetched = 0;
            while (pceltFetched < celt && position < fields.Count)
                rgelt[pceltFetched++] = fields[position++];
            return pceltFetched == celt ? Field.S_OK : Field.S_FALSE;
        }

        public int Skip(uint celt)
        {
            position = Math.Min(fields.Count, position + (int)celt);
            return Field.S_OK;
        }

        public int Reset() { position = 0; return Field.S_OK; }
        public int GetCount(out uint pcelt) { pcelt = (uint)fields.Count; return Field.S_OK; }
        public int Clone(out IEnumDebugFields ppEnum) { ppEnum = new FieldEnum(fields); return Field.S_OK; }
    }
}
