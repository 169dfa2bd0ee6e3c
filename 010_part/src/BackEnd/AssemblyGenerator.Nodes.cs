namespace BackEnd
{
    using System;
    using System.Collections.Generic;
    using App.Codegen;
    using BranoMex.Prirara.PERWAPI;
    using CoreModel;

    // The handles AssemblyGenerator gives out for the elements of the file it writes; each wraps
    // the PERWAPI element and answers the back-end interfaces of App/Codegen/Builders.cs.

    /// <summary>A handle that stands for one metadata member of the output (method or field): GetResolution is IResolutionProvider's.</summary>
    internal interface IResolvedNode : IResolutionProvider
    {
    }

    /// <summary>A type of a signature that is not defined here (referenced, array, pointer, instance, ...).</summary>
    internal class TypeReferenceHandle : ITypeScope
    {
        private readonly AssemblyGenerator generator;

        public TypeReferenceHandle(AssemblyGenerator generator, TypeSignature signature, TypeReference symbol)
        {
            this.generator = generator;
            this.Signature = signature;
            this.Symbol = symbol;
        }

        public TypeSignature Signature { get; private set; }
        /// <summary>The model's type; null for a link type made by name.</summary>
        public TypeReference Symbol { get; private set; }

        /// <summary>A method of this type: on a generic instance, a reference whose parent is the instance.</summary>
        public IReference ResolveType(MethodSymbol method)
        {
            GenericInstance instance = this.Symbol as GenericInstance;
            return instance != null && instance.GenInstParamCount > 0 ? this.generator.Instantiate(instance, method) : this.generator.Emitter.GetMethodRef(method);
        }

        /// <summary>A field of this type: on a generic instance, a reference whose parent is the instance.</summary>
        public IMemberReference ResolveMember(MemberDefinition member)
        {
            GenericInstance instance = this.Symbol as GenericInstance;
            return instance != null && instance.GenInstParamCount > 0 ? this.generator.Instantiate(instance, member) : this.generator.Emitter.GetFieldRef(member);
        }

        public int GetTypeCode()
        {
            return this.Symbol == null ? 0 : this.Symbol.TypeCode;
        }

        public bool IsValueType()
        {
            return this.Symbol != null && this.Symbol.IsValueType;
        }

        /// <summary>An enum's underlying type; any other type is its own.</summary>
        public ITypeScope GetUnderlyingType()
        {
            if (this.Symbol == null || this.Symbol.SubType == null)
            {
                return this;
            }
            return this.generator.Emitter.GetTypeRef(this.Symbol.SubType);
        }
    }

    /// <summary>A type defined in the file being written.</summary>
    internal class TypeDefinitionHandle : ITypeBuilder
    {
        private const int VisibilityMask = 0x7;
        private const int LayoutMask = 0x18;
        private const int Interface = 0x20;
        private readonly AssemblyGenerator generator;
        private readonly List<GenericParamNode> genericParameters = new List<GenericParamNode>();
        private bool isRecord;

        public TypeDefinitionHandle(AssemblyGenerator generator, ClassDefBuilder definition, TypeReference symbol)
        {
            this.generator = generator;
            this.Definition = definition;
            this.Symbol = symbol;
        }

        public ClassDefBuilder Definition { get; private set; }
        public TypeReference Symbol { get; private set; }
        public SourcePosition Location { get; private set; }

        public void SetLocation(SourcePosition span)
        {
            this.Location = span;
        }

        public IFieldBuilder AddField(string name, bool isStatic)
        {
            return new FieldNode(this.Definition.AddField(isStatic ? FieldDefFlags.Static : 0, name, PrimitiveType.Object));
        }

        public IMethodBuilder DefineMethod(string name, bool isStatic)
        {
            MethodDefFlags flags = MethodDefFlags.HideBySig | (isStatic ? MethodDefFlags.Static : 0);
            return new MethodDefinitionNode(this.generator, this.Definition.AddMethod(flags, MethodImplFlags.IL, name, PrimitiveType.Void, new ParameterTypeBuilder[0], false));
        }

        /// <summary>An enum member: a public static literal of the enum type.</summary>
        public IEnumMemberBuilder DefineEnumMember(string name)
        {
            return new FieldNode(this.Definition.AddField(FieldDefFlags.Public | FieldDefFlags.Static | (FieldDefFlags)FieldNode.Literal, name, this.Definition));
        }

        public ITypeBuilder AddNestedType(string name)
        {
            return new TypeDefinitionHandle(this.generator, this.Definition.AddNestedClass(TypeDefFlags.NestedAssembly, name, null), null);
        }

        public IPropertyBuilder DefineProperty(string name)
        {
            return new PropertyNode(this.Definition.AddProperty(name));
        }

        public IEventBuilder DefineEvent(string name)
        {
            return new EventNode(this.Definition.AddEvent(name));
        }

        public IGenericParamBuilder DefineGenericParameter(string name)
        {
            GenericParamNode result = new GenericParamNode(this.generator, this.Definition.AddGenericParam(name), this);
            this.genericParameters.Add(result);
            return result;
        }

        public IGenericParamBuilder GetGenericParameter(int index)
        {
            return this.genericParameters[index];
        }

        /// <summary>A nested type takes the six nested visibilities; a top-level one is public or not.</summary>
        public void SetVisibility(MemberVisibility visibility, bool nested)
        {
            int value;
            if (!nested)
            {
                value = visibility == MemberVisibility.Public ? 1 : 0;
            }
            else
            {
                switch (visibility)
                {
                    case MemberVisibility.Public: value = 2; break;
                    case MemberVisibility.Private: value = 3; break;
                    case MemberVisibility.Protected: value = 4; break;
                    case MemberVisibility.Assembly: value = 5; break;
                    case MemberVisibility.FamilyAndAssembly: value = 6; break;
                    default: value = 7; break;
                }
            }
            this.Definition.SetFlags((TypeDefFlags)(((int)this.Definition.GetFlags() & ~VisibilityMask) | value));
        }

        public void SetSealed(bool value)
        {
            this.SetFlag((int)TypeDefFlags.Sealed, value);
        }

        public void SetCategory(TypeCategory category)
        {
            if (category == TypeCategory.Record)
            {
                this.isRecord = true;
                this.Definition.MakeValueClass();
            }
        }

        public void SetLayout(TypeLayout layout)
        {
            int value = layout == TypeLayout.Sequential ? 0x8 : layout == TypeLayout.Explicit ? 0x10 : 0;
            this.Definition.SetFlags((TypeDefFlags)(((int)this.Definition.GetFlags() & ~LayoutMask) | value));
        }

        public void SetAbstract(bool value)
        {
            this.SetFlag((int)TypeDefFlags.Abstract, value);
        }

        /// <summary>An interface is abstract as well.</summary>
        public void SetInterface(bool value)
        {
            this.SetFlag(Interface | (int)TypeDefFlags.Abstract, value);
        }

        public void SetBaseType(ITypeScope type)
        {
            this.Definition.SetSuperType(AssemblyGenerator.ResolveType(type, false) as MetaDataItem);
        }

        public void SetSerializable(bool value)
        {
            this.SetFlag((int)TypeDefFlags.Serializable, value);
        }

        public void AddAttribute(ICustomAttribute attribute)
        {
            this.Definition.AddCustomAttribute(((IResolvedNode)attribute.Constructor).GetResolution() as AttributeConstructorRef, attribute.Data);
        }

        public void AddInterface(ITypeScope type)
        {
            this.Definition.AddImplementedInterface(AssemblyGenerator.ResolveType(type, false) as MetaDataItem);
        }

        public void AddMethodOverride(IReference body, IReference declaration)
        {
            this.Definition.AddMethodOverride(((IResolvedNode)body).GetResolution() as MethodDef, ((IResolvedNode)declaration).GetResolution() as AttributeConstructorRef);
        }

        /// <summary>The type's explicit size in bytes (its class layout).</summary>
        public void EmitInt(int value)
        {
            this.Definition.SetClassSize(value);
        }

        /// <summary>Nothing of a type stays pending in this writer, so a type is always finished.</summary>
        public bool Finish()
        {
            return true;
        }

        /// <summary>The type's metadata token.</summary>
        public int GetOffset()
        {
            return (int)this.Definition.GetToken();
        }

        public IReference ResolveType(MethodSymbol method)
        {
            return this.generator.Emitter.GetMethodRef(method);
        }

        public IMemberReference ResolveMember(MemberDefinition member)
        {
            return this.generator.Emitter.GetFieldRef(member);
        }

        public int GetTypeCode()
        {
            return this.Symbol == null ? 0 : this.Symbol.TypeCode;
        }

        /// <summary>A type made by name (CreateType) has no model type: it is a value type once made a record.</summary>
        public bool IsValueType()
        {
            return this.Symbol != null ? this.Symbol.IsValueType : this.isRecord;
        }

        public ITypeScope GetUnderlyingType()
        {
            if (this.Symbol == null || this.Symbol.SubType == null)
            {
                return this;
            }
            return this.generator.Emitter.GetTypeRef(this.Symbol.SubType);
        }

        private void SetFlag(int flag, bool value)
        {
            int flags = (int)this.Definition.GetFlags();
            this.Definition.SetFlags((TypeDefFlags)(value ? flags | flag : flags & ~flag));
        }
    }

    /// <summary>A field (or enum member) defined here.</summary>
    internal class FieldNode : IFieldBuilder, IEnumMemberBuilder, IResolvedNode
    {
        internal const int AccessMask = 0x7;
        internal const int InitOnly = 0x20;
        internal const int Literal = 0x40;
        internal const int SpecialName = 0x200;

        public FieldNode(FieldDefBuilder field)
        {
            this.Field = field;
        }

        public FieldDefBuilder Field { get; private set; }

        public MetaDataMember GetResolution()
        {
            return this.Field;
        }

        public void SetVisibility(MemberVisibility visibility)
        {
            int value;
            switch (visibility)
            {
                case MemberVisibility.Private: value = 1; break;
                case MemberVisibility.FamilyAndAssembly: value = 2; break;
                case MemberVisibility.Assembly: value = 3; break;
                case MemberVisibility.Protected: value = 4; break;
                case MemberVisibility.FamilyOrAssembly: value = 5; break;
                default: value = 6; break;
            }
            this.Field.SetFieldFlags((FieldDefFlags)(((int)this.Field.GetFieldFlags() & ~AccessMask) | value));
        }

        public void SetStatic(bool value)
        {
            this.SetFlag((int)FieldDefFlags.Static, value);
        }

        public void SetSpecialName(bool value)
        {
            this.SetFlag(SpecialName, value);
        }

        public void SetLiteral(bool value)
        {
            this.SetFlag(Literal, value);
        }

        public void SetFieldType(ITypeScope type)
        {
            this.Field.SetFieldType(AssemblyGenerator.ResolveType(type, true));
        }

        public bool IsLiteral()
        {
            return ((int)this.Field.GetFieldFlags() & Literal) != 0;
        }

        public void SetInitOnly(bool value)
        {
            this.SetFlag(InitOnly, value);
        }

        public void SetConstant(object value)
        {
            this.Field.SetConstant(value);
        }

        private void SetFlag(int flag, bool value)
        {
            int flags = (int)this.Field.GetFieldFlags();
            this.Field.SetFieldFlags((FieldDefFlags)(value ? flags | flag : flags & ~flag));
        }
    }

    internal class PropertyNode : IPropertyBuilder, IResolvedNode
    {
        public PropertyNode(PropertyDefBuilder property)
        {
            this.Property = property;
        }

        public PropertyDefBuilder Property { get; private set; }

        public MetaDataMember GetResolution()
        {
            return this.Property;
        }

        public void Define(ITypeScope type, IReference getter, IReference setter)
        {
            this.Property.SetAccessors(AssemblyGenerator.ResolveType(type, true), getter == null ? null : ((MethodDefinitionNode)getter).Method, setter == null ? null : ((MethodDefinitionNode)setter).Method);
        }
    }

    internal class EventNode : IEventBuilder, IResolvedNode
    {
        public EventNode(EventDefBuilder @event)
        {
            this.Event = @event;
        }

        public EventDefBuilder Event { get; private set; }

        public MetaDataMember GetResolution()
        {
            return this.Event;
        }

        public void Define(ITypeScope type, IReference adder, IReference remover, IReference raiser)
        {
            this.Event.SetAccessors(AssemblyGenerator.ResolveType(type, true), adder == null ? null : ((MethodDefinitionNode)adder).Method,
                remover == null ? null : ((MethodDefinitionNode)remover).Method, raiser == null ? null : ((MethodDefinitionNode)raiser).Method);
        }
    }

    /// <summary>A local variable slot of a method body; its type is set before the locals are committed.</summary>
    internal class LocalNode : ILocalBuilder
    {
        public LocalNode(AssemblyGenerator generator, ParameterTypeBuilder local)
        {
            this.Local = local;
        }

        public ParameterTypeBuilder Local { get; private set; }

        public void Define(string name, ITypeScope type)
        {
            this.Local.Name = name;
            this.Local.Type = AssemblyGenerator.ResolveType(type, true);
        }
    }

    /// <summary>A parameter of a method defined here; it is created unnamed and untyped.</summary>
    internal class ParameterNode : IParameterBuilder
    {
        public ParameterNode(AssemblyGenerator generator, Param parameter)
        {
            this.Parameter = parameter;
        }

        public Param Parameter { get; private set; }

        public void Define(string name, ITypeScope type)
        {
            this.Parameter.Name = name;
            this.Parameter.Type = AssemblyGenerator.ResolveType(type, true);
        }
    }

    /// <summary>A generic parameter of a method (owner null) or of a type defined here.</summary>
    internal class GenericParamNode : IGenericParamBuilder
    {
        public GenericParamNode(AssemblyGenerator generator, GenericParam parameter, TypeDefinitionHandle owner)
        {
            this.Parameter = parameter;
            this.Owner = owner;
        }

        public GenericParam Parameter { get; private set; }
        public TypeDefinitionHandle Owner { get; private set; }

        public void AddConstraint(ITypeScope type)
        {
            this.Parameter.AddConstraint(AssemblyGenerator.ResolveType(type, false));
        }

        public void SetKindConstraints(bool referenceType, bool valueType, bool defaultConstructor)
        {
            this.Parameter.SetKindConstraints(referenceType, valueType, defaultConstructor);
        }
    }

    /// <summary>A method of another assembly (or of a generic instance), as calls name it.</summary>
    internal class MethodSignatureHandle : IReference, IResolvedNode
    {
        private readonly AssemblyGenerator generator;

        public MethodSignatureHandle(AssemblyGenerator generator, AttributeConstructorRef method)
        {
            this.generator = generator;
            this.Method = method;
        }

        public AttributeConstructorRef Method { get; private set; }

        public MetaDataMember GetResolution()
        {
            return this.Method;
        }

        public IReference MakeGeneric(ITypeScope[] arguments)
        {
            TypeSignature[] types = new TypeSignature[arguments.Length];
            for (int i = arguments.Length - 1; i >= 0; i--)
            {
                types[i] = AssemblyGenerator.ResolveType(arguments[i], true);
            }
            return new GenericMethodNode(this.generator, this.Method.MakeGenericInstance(types));
        }
    }

    /// <summary>A generic method with its type arguments.</summary>
    internal class GenericMethodNode : IReference, IResolvedNode
    {
        public GenericMethodNode(AssemblyGenerator generator, AttributeConstructorRef instance)
        {
            this.Instance = instance;
        }

        public AttributeConstructorRef Instance { get; private set; }

        public MetaDataMember GetResolution()
        {
            return this.Instance;
        }

        /// <summary>An instance is not generic itself any more.</summary>
        public IReference MakeGeneric(ITypeScope[] arguments)
        {
            throw new InvalidOperationException();
        }
    }

    /// <summary>A source document of the debug information.</summary>
    internal class SourceDocument : IResourceWriter
    {
        public SourceDocument(SourceFile document)
        {
            this.Document = document;
        }

        public SourceFile Document { get; private set; }

        /// <summary>The document's path.</summary>
        public void WriteSignature(string value)
        {
            this.Document.SetName(value);
        }

        /// <summary>The language the document is written in.</summary>
        public void SetModuleId(Guid id)
        {
            this.Document.SetLanguage(id);
        }

        public void SetAssemblyId(Guid id)
        {
            this.Document.SetLanguageVendor(id);
        }

        public void SetTypeId(Guid id)
        {
            this.Document.SetDocumentType(id);
        }
    }
}

namespace BackEnd
{
    using System;
    using App.Codegen;
    using BranoMex.Prirara.PERWAPI;
    using CoreModel;

    /// <summary>A field of another assembly (or of a generic instance).</summary>
    internal class FieldReferenceHandle : IMemberReference, IResolvedNode
    {
        public FieldReferenceHandle(FieldRef field)
        {
            this.Field = field;
        }

        public FieldRef Field { get; private set; }

        public MetaDataMember GetResolution()
        {
            return this.Field;
        }
    }

    // References to members that are not defined here, and the framework methods the method
    // bodies call (MethodDefinitionNode's typeof/methodof/array-initializer helpers).
    internal partial class AssemblyGenerator
    {
        private MethodSymbol helperCtor;
        private MethodSymbol genericHelper;

        /// <summary>A method of another assembly or of a generic instance: named by its class and signature.</summary>
        public override IReference GetMethodRef(MethodSymbol method)
        {
            TypeSignature owner = this.ResolveType(method.DeclaringType, false);
            if (owner is BranoMex.Prirara.PERWAPI.ModifiedType)
            {
                owner = ((BranoMex.Prirara.PERWAPI.ModifiedType) owner).GetUnmodifiedType(); // an array's Get, Set, Address or constructor: on the array, not its bounds' marker
            }
            if (owner == null)
            {
                return null;
            }
            string name = method.IsConstructor ? (method.IsStatic ? ".cctor" : ".ctor") : method.Name;
            if (method.GenericParameterCount != 0)
            {
                // Its own type parameters (!!n) in its signature are found through its handle (GetTypeRef): one without a signature stands for it meanwhile.
                method.Payload = new MethodSignatureHandle(this, new MethodRef(owner, name, PrimitiveType.Void, new TypeSignature[0], !method.IsStatic, method.GenericParameterCount));
            }
            TypeSignature returnType = (method.Result == null || method.Result.Type == null) ? PrimitiveType.Void : this.ResolveType(method.Result.Type, true);
            if (method.Result != null && method.Result.Type != null && method.Result.Modifier == ParameterMode.Var)
            {
                // A method that returns a reference (an array's Address).
                returnType = new ByRefSignature(returnType);
            }
            // An array's constructor takes one length per dimension, those of its declared bounds too (ILMethods pushes them).
            TypeSignature[] parameters = new TypeSignature[method.IsConstructor && method.DeclaringType.IsArray ? method.DeclaringType.ArrayDim : method.ParameterCount];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i >= method.ParameterCount)
                {
                    parameters[i] = PrimitiveType.Int32;
                    continue;
                }
                ParameterSymbol parameter = method.GetParameter(i);
                parameters[i] = this.ResolveType(parameter.Type, true);
                if (parameter.Modifier == ParameterMode.Var || parameter.Modifier == ParameterMode.Out)
                {
                    parameters[i] = new ByRefSignature(parameters[i]);
                }
            }
            return new MethodSignatureHandle(this, new MethodRef(owner, name, returnType, parameters, !method.IsStatic, method.GenericParameterCount));
        }

        public override IMemberReference GetFieldRef(MemberDefinition member)
        {
            FieldSymbol field = member as FieldSymbol;
            MetaDataItem owner = this.ResolveType(member.DeclaringType, false) as MetaDataItem;
            if (field == null || owner == null)
            {
                return null;
            }
            return new FieldReferenceHandle(owner.AddField(field.Name, this.ResolveType(field.FieldType, true)));
        }

        /// <summary>The field (of a generic type) on the instance, as a method is instantiated on it.</summary>
        internal IMemberReference Instantiate(GenericInstance instance, MemberDefinition member)
        {
            FieldSymbol field = member as FieldSymbol;
            MetaDataItem owner = this.ResolveType(instance, false) as MetaDataItem;
            if (field == null || owner == null)
            {
                return null;
            }
            return new FieldReferenceHandle(owner.AddField(field.Name, this.ResolveType(field.FieldType, true)));
        }

        /// <summary>The method that instantiates method (of a generic type) on the instance.</summary>
        internal IReference Instantiate(GenericInstance instance, MethodSymbol method)
        {
            MethodSymbol onInstance = method;
            MetaDataItem owner = this.ResolveType(instance, false) as MetaDataItem;
            if (owner == null)
            {
                return null;
            }
            TypeSignature returnType = (onInstance.Result == null || onInstance.Result.Type == null) ? PrimitiveType.Void : this.ResolveType(onInstance.Result.Type, true);
            TypeSignature[] parameters = new TypeSignature[onInstance.ParameterCount];
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = this.ResolveType(onInstance.GetParameter(i).Type, true);
                if (onInstance.GetParameter(i).Modifier == ParameterMode.Var || onInstance.GetParameter(i).Modifier == ParameterMode.Out)
                {
                    parameters[i] = new ByRefSignature(parameters[i]);
                }
            }
            return new MethodSignatureHandle(this, owner.AddMethod(onInstance.IsConstructor ? ".ctor" : onInstance.Name, returnType, parameters, !onInstance.IsStatic, onInstance.GenericParameterCount));
        }

        /// <summary>Member references on generic instances are made by the generator itself.</summary>
        internal AssemblyGenerator Generics
        {
            get { return this; }
        }

        /// <summary>String's constructor (Char, Int32): NewHelperObject makes a Char a String, new String(c, 1).</summary>
        internal MethodSymbol HelperCtor
        {
            get { return this.helperCtor; }
        }

        internal void EnsureHelperCtor()
        {
            if (this.helperCtor == null)
            {
                this.helperCtor = FindMethod(this.Validator.FStringTypeDef, null, 2);
            }
        }

        /// <summary>The static method of the helper type that EmitGenericHelperCall instantiates per generic instance.</summary>
        internal MethodSymbol GenericHelper
        {
            get { return this.genericHelper; }
        }

        internal void EnsureGenericHelper()
        {
            if (this.genericHelper == null)
            {
                MethodList methods = new MethodList();
                if (this.Validator.HelperType != null)
                {
                    this.Validator.HelperType.GetStaticMethods(TypeFindMethodsMask.None, null, methods);
                }
                this.genericHelper = methods.Count == 0 ? null : methods.GetItem(0);
            }
        }

        internal MethodSymbol GetTypeFromHandleMethod()
        {
            return FindMethod(this.Validator.FTypeTypeDef, "GetTypeFromHandle", 1);
        }

        /// <summary>MethodBase.GetMethodFromHandle; the two-handle form (for methods of generic types) when there is one.</summary>
        internal MethodSymbol GetMethodFromHandleMethod()
        {
            TypeReference methodBase = this.Validator.FindType("SYSTEM.REFLECTION.METHODBASE");
            return FindMethod(methodBase, "GetMethodFromHandle", 2) ?? FindMethod(methodBase, "GetMethodFromHandle", 1);
        }

        internal MethodSymbol GetFieldFromHandleMethod()
        {
            return FindMethod(this.Validator.FFieldInfoTypeDef, "GetFieldFromHandle", 2) ?? FindMethod(this.Validator.FFieldInfoTypeDef, "GetFieldFromHandle", 1);
        }

        internal MethodSymbol InitializeArrayMethod()
        {
            return FindMethod(this.Validator.FindType("SYSTEM.RUNTIME.COMPILERSERVICES.RUNTIMEHELPERS"), "InitializeArray", 2);
        }

        /// <summary>The method (a constructor when name is null) of type with that many parameters.</summary>
        private static MethodSymbol FindMethod(TypeReference type, string name, int parameterCount)
        {
            if (type == null)
            {
                return null;
            }
            MethodList methods = new MethodList();
            if (name == null)
            {
                type.GetConstructors(TypeFindMethodsMask.None, methods);
            }
            else
            {
                type.GetMethods(TypeFindMethodsMask.None, name, methods);
            }
            for (int i = 0; i < methods.Count; i++)
            {
                if (methods.GetItem(i).ParameterCount == parameterCount)
                {
                    return methods.GetItem(i);
                }
            }
            return null;
        }
    }
}

namespace BackEnd
{
    using System.Runtime.InteropServices;
    using CoreModel;

    /// <summary>
    /// The compiler-only attribute that exports a static method from the DLL's export table:
    /// [Export], [Export('Name')] or [Export('Name', CallingConvention.Cdecl)]. AssemblyGenerator
    /// registers it with the validator and consumes it (it is never written as an attribute).
    /// </summary>
    public class ExportAttributeType : CompilerAttributeType
    {
        public ExportAttributeType(object sourceElement, OverloadResolver validator, TypeReference baseType, TypeReference callingConventionType)
            : base(sourceElement, validator)
        {
            this.SetNames("ExportAttribute", "EXPORTATTRIBUTE");
            this.ParentType = baseType;
            this.AddMember(NewConstructor());
            MethodSymbol named = NewConstructor();
            named.AddParameter(new ParameterSymbol("name", validator.FValueTypeDef));
            this.AddMember(named);
            if (callingConventionType != null)
            {
                MethodSymbol withConvention = NewConstructor();
                withConvention.AddParameter(new ParameterSymbol("name", validator.FValueTypeDef));
                withConvention.AddParameter(new ParameterSymbol("convention", callingConventionType));
                this.AddMember(withConvention);
            }
        }

        /// <summary>Set once a misplaced export has been reported, so it is reported once per build.</summary>
        public bool ErrorReported { get; set; }

        private MethodSymbol NewConstructor()
        {
            MethodSymbol result = new MethodSymbol();
            result.Name = ".ctor";
            result.MethodKind = MethodKind2.Constructor;
            result.DeclaringType = this;
            return result;
        }
    }
}

namespace BackEnd
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using CoreModel;

    /// <summary>
    /// An attribute type the compiler itself defines and consumes (the back end's
    /// ProcessCompilerAttribute handles it instead of writing it).
    /// </summary>
    public abstract class CompilerAttributeType : ClassSymbol
    {
        protected CompilerAttributeType(object sourceElement, OverloadResolver resolver)
            : base(sourceElement, resolver)
        {
        }

        public override TypeKind Kind { get { return TypeKind.Regular; } }
        public override string FullName { get { return NameWithCase; } }
        public override bool HasMethodScope { get { return false; } }
    }

    /// <summary>
    /// The security attributes of one action on one element, written in attribute form (ECMA-335
    /// II.23.1.3, runtime 2.0 and later): '.', the count, then per attribute its type's
    /// assembly-qualified name and its named arguments.
    /// </summary>
    internal class SecurityAttributeSet : IPermissionSource
    {
        private readonly ValidatorBase validator;
        private readonly List<AspectDeclaration> attributes = new List<AspectDeclaration>();
        private int action;

        public SecurityAttributeSet(ValidatorBase validator)
        {
            this.validator = validator;
        }

        /// <summary>The security action (the set's kind).</summary>
        public int Id
        {
            get { return this.action; }
        }

        public void SetAction(int action)
        {
            this.action = action;
        }

        public void Add(AspectDeclaration attribute)
        {
            this.attributes.Add(attribute);
        }

        public byte[] SerializeToBytes()
        {
            MemoryStream stream = new MemoryStream();
            stream.WriteByte((byte)'.');
            WriteCompressed(stream, this.attributes.Count);
            foreach (AspectDeclaration attribute in this.attributes)
            {
                TypeReference type = attribute.Constructor.DeclaringType;
                string name = type.Module == "" ? type.FullName : type.FullName + ", " + type.Module;
                byte[] nameBytes = Encoding.UTF8.GetBytes(name);
                WriteCompressed(stream, nameBytes.Length);
                stream.Write(nameBytes, 0, nameBytes.Length);
                // The custom-attribute encoding of the same attribute holds the prolog, the action
                // (the constructor's one argument), the named-argument count and the named
                // arguments; the security form keeps the count and the named arguments.
                byte[] blob = this.validator.EncodeToBytes(attribute.Constructor, attribute.Arguments, attribute.NamedArguments);
                if (blob == null)
                {
                    return null;
                }
                int start = blob.Length - NamedPartLength(blob);
                int count = blob[start] | (blob[start + 1] << 8);
                MemoryStream named = new MemoryStream();
                WriteCompressed(named, count);
                named.Write(blob, start + 2, blob.Length - start - 2);
                WriteCompressed(stream, (int)named.Length);
                named.WriteTo(stream);
            }
            return stream.ToArray();
        }

        /// <summary>The length of the count and named arguments: all but the prolog and the four-byte action.</summary>
        private static int NamedPartLength(byte[] blob)
        {
            return blob.Length - 6;
        }

        private static void WriteCompressed(Stream stream, int value)
        {
            if (value < 0x80)
            {
                stream.WriteByte((byte)value);
            }
            else if (value < 0x4000)
            {
                stream.WriteByte((byte)(0x80 | (value >> 8)));
                stream.WriteByte((byte)value);
            }
            else
            {
                stream.WriteByte((byte)(0xC0 | (value >> 24)));
                stream.WriteByte((byte)(value >> 16));
                stream.WriteByte((byte)(value >> 8));
                stream.WriteByte((byte)value);
            }
        }
    }
}
