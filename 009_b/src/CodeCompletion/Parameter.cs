/*
 * Supplies two completion symbols built from source. One is a generic parameter whose constraints,
 * variance, constructor flag and reference flag are filled in through setter methods after
 * construction. The other is a result parameter that stands for a method's return type. Both
 * report outdated through IOutdatable when a source type they depend on has been reparsed, and the
 * result parameter also re-resolves its cached type when that type goes stale. The constructor
 * chosen decides whether a generic parameter is owned by a source type or by a method.
 */
namespace CodeCompletion
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using ParseTree;
    using Compiler;

    public partial class GenericParameter : CompilerDirective, IOutdatable
    {
        private List<TypeReference> fConstraints;
        private bool fEmptyPublicCtors;
        private bool fIsReference;
        private GenericVariance fVariance;
        private SourceTypeBase fOwnerType;
        private Member fOwnerMethod;
        private int fParameterNo;

        /// <summary>
        /// Outdated when the owning source type is, or when any constraint that is itself a source
        /// type is; constraints of other kinds are not checked. A parameter owned by a method has
        /// no owner type, so only its constraints count.
        /// </summary>
        bool IOutdatable.CheckOutdated()
        {
            bool result = false;

            if (fOwnerType != null)
                result = fOwnerType.IsOutdated;

            if (!result && fConstraints != null)
            {
                foreach (TypeReference constraint in fConstraints)
                {
                    SourceTypeBase sourceType = constraint as SourceTypeBase;
                    if (sourceType != null && sourceType.IsOutdated)
                        return true;
                }
            }

            return result;
        }

        /// <summary>
        /// Owned by a type, so fOwnerMethod stays null. The constraint list starts empty and grows
        /// through AddConstraint.
        /// </summary>
        public GenericParameter(SourceTypeBase ownerType, OverloadResolver provider, int parameterNo) : base(null, provider)
        {
            fConstraints = new List<TypeReference>();
            fOwnerType = ownerType;
            fParameterNo = parameterNo;
        }

        /// <summary>
        /// Owned by a method, so fOwnerType stays null and OwnerType returns null.
        /// </summary>
        public GenericParameter(Member ownerMethod, OverloadResolver provider, int parameterNo) : base(null, provider)
        {
            fConstraints = new List<TypeReference>();
            fOwnerMethod = ownerMethod;
            fParameterNo = parameterNo;
        }

        /// <summary>
        /// Appends without checking for duplicates. HasConstraint is the membership test, and it
        /// compares by type identity.
        /// </summary>
        public void AddConstraint(TypeReference constraint)
        {
            fConstraints.Add(constraint);
        }

        /// <summary>
        /// index must lie between 0 and ConstraintCount minus one, or the List indexer throws
        /// ArgumentOutOfRangeException. SetConstraint has the same range.
        /// </summary>
        public override TypeReference GetConstraint(int index)
        {
            return fConstraints[index];
        }

        public bool HasConstraint(TypeReference constraint)
        {
            bool result = false;

            if (fConstraints != null)
            {
                foreach (TypeReference item in fConstraints)
                {
                    // The comparison is by type identity through Compare, not by reference, so
                    // two resolutions of the same type match.
                    if (OverloadResolver.Compare(constraint, item, false))
                        return true;
                }
            }

            return result;
        }

        public void SetConstraint(int index, TypeReference constraint)
        {
            fConstraints[index] = constraint;
        }

        public void SetEmptyPublicCtors(bool value)
        {
            fEmptyPublicCtors = value;
        }

        public void SetIsReference(bool value)
        {
            fIsReference = value;
        }

        /// <summary>
        /// Overwrites the position given to the constructor, and ParameterNo reports the latest
        /// value.
        /// </summary>
        public void SetParameterIndex(int index)
        {
            fParameterNo = index;
        }

        public void SetVariance(GenericVariance variance)
        {
            fVariance = variance;
        }

        public override bool IsPublic
        {
            get { return true; }
        }

        public override int ConstraintCount
        {
            get { return fConstraints.Count; }
        }

        public override bool EmptyPublicCtors
        {
            get { return fEmptyPublicCtors; }
        }

        public override bool IsReference
        {
            get { return fIsReference; }
        }

        public override GenericVariance Variance
        {
            get { return fVariance; }
        }

        public override Member OwnerMethod
        {
            get { return fOwnerMethod; }
        }

        public override TypeReference OwnerType
        {
            get { return fOwnerType; }
        }

        public override int ParameterNo
        {
            get { return fParameterNo; }
        }

        public SyntaxNode SourceNode
        {
            get { return GetSourceNode(); }
        }

        /// <summary>The same as IsOutdated (the method element drops its stale generic parameters).</summary>
        public bool IsStale
        {
            get { return IsOutdated; }
        }

        public bool IsOutdated
        {
            get { return ((IOutdatable)this).CheckOutdated(); }
        }

        public string SourceText
        {
            get { return ""; }
        }

        public override bool IsVisible
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Stands for a method's return value as a symbol shaped like a parameter. A null return
    /// reference marks a member with no return type, such as a setter or event accessor built by
    /// AccessorMethod, and ResolvedType is then null.
    /// </summary>
    public class ResultParameter : ParameterSymbol, IOutdatable, IParameterElement
    {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ResolvedType; } }

        private TypeReference fResolvedType;
        private CodeCompletionProvider fProvider;
        private IReturnReference fReturnType;
        private TypeReference fOwnerType;
        private Member fOwnerMethod;
        private CodeDocument fDocument;
        private object fTag;

        /// <summary>
        /// Only an owner that is a SourceTypeBase can go outdated. For any other owner type this
        /// stays false.
        /// </summary>
        bool IOutdatable.CheckOutdated()
        {
            bool result = false;

            if (fOwnerType is SourceTypeBase)
                result = (fOwnerType as SourceTypeBase).IsOutdated;

            return result;
        }

        public TypeReference ResolvedType
        {
            get
            {
                TypeReference result = null;

                if (fReturnType != null)
                {
                    // A cached type that is an outdated source type is dropped, so the next line
                    // resolves the reference again. Cached types of other kinds are kept for the
                    // life of this object.
                    if (fResolvedType is SourceTypeBase && ((SourceTypeBase)fResolvedType).IsOutdated)
                        fResolvedType = null;
                    if (fResolvedType == null)
                        fResolvedType = fProvider.ResolveType(fOwnerMethod, fOwnerType, fDocument, fReturnType);

                    result = fResolvedType;
                }

                return result;
            }
        }

        public ResultParameter(IReturnReference returnType, CodeDocument document, Member ownerMethod, TypeReference ownerType, CodeCompletionProvider provider)
        {
            fReturnType = returnType;
            fOwnerMethod = ownerMethod;
            fDocument = document;
            fProvider = provider;
            fOwnerType = ownerType;
        }

        public override string ToString()
        {
            // Formats with the invariant culture, giving for example "result : Integer" when the
            // type name is Integer.
            return string.Format(CultureInfo.InvariantCulture, "result : {0}", DisplayName);
        }

        public IAttributeInfo GetAttributeAt(int index)
        {
            return null;
        }

        public bool IsOptional
        {
            get { return false; }
        }

        public object Tag
        {
            get { return fTag; }
            set { fTag = value; }
        }

        public string DisplayName
        {
            // Calls GetTypeName on ResolvedType, which is null when there is no return reference.
            get { return OverloadResolver.GetTypeName(ResolvedType); }
        }

        public override ParameterModifier Modifier
        {
            get { return ParameterModifier.In; }
        }

        public IConstant Constant
        {
            get { return null; }
        }

        public EditorBrowsableState BrowsableState
        {
            get { return EditorBrowsableState.Always; }
        }

        public CoreModel.MethodSymbol Owner
        {
            get { return fOwnerMethod; }
        }

        public Category SymbolKind
        {
            get { return Category.Result; }
        }

        public SyntaxNode SourceNode
        {
            get { return fReturnType; }
        }

        /// <summary>The same as IsOutdated (the method element drops a stale cached result).</summary>
        public bool IsStale
        {
            get { return IsOutdated; }
        }

        public bool IsOutdated
        {
            get { return ((IOutdatable)this).CheckOutdated(); }
        }

        public string SourceText
        {
            // Reads fReturnType directly, so unlike ResolvedType it needs a non-null return
            // reference.
            get { return fReturnType.GetString(false); }
        }

        public string DefaultValue
        {
            get { return ""; }
        }

        /// <summary>
        /// Key, Index and Position are constants, since a result has no name and no place among the
        /// parameters.
        /// </summary>
        public string Key
        {
            get { return ""; }
        }

        public int Index
        {
            get { return 0; }
        }

        public int Position
        {
            get { return 0; }
        }

        // The upper-case name is Key here, the name hash Index.
        string IParameterElement.UpperName { get { return Key; } }
        int IParameterElement.NameHash { get { return Index; } }
    }
}
