/*
 * Models a type link: a TypeReference of kind TypeLink that points at another TypeReference, set
 * through LinkTypeNo and read back through LinkTarget. Flags that callers set drive its overridden
 * properties, and it always reports method scope.
 */
namespace CoreModel {
    public partial class TypeLinkDefinition : TypeReference {
        private bool isPublic;

        protected TypeReference linkType;

        private bool isShadowed;

        private bool isSealedLink;

        private AttributeList linkRecord;

        public override TypeKind Kind { get { return TypeKind.TypeLink; } }

        public bool IsShadowed { get { return isShadowed; } set { isShadowed = value; } }

        public bool IsSealedLink { get { return isSealedLink; } set { isSealedLink = value; } }

        public override bool HasMethodScope { get { return true; } }

        /// <summary>
        /// LinkIsClassRef and LinkIsInInterface both return the sealed-link flag, so setting
        /// IsSealedLink changes both answers together.
        /// </summary>
        public override bool LinkIsClassRef { get { return isSealedLink; } }

        public override bool LinkIsInInterface { get { return isSealedLink; } }

        /// <summary>
        /// Reads the same field that LinkTypeNo sets, so it is null until a link type is assigned.
        /// </summary>
        public override TypeReference LinkTarget {
            get {
                return linkType;
            }
        }

        public TypeLinkDefinition(object owner, OverloadResolver resolver) : base(owner, resolver) {
        }

        /// <summary>
        /// Returns Name as it is, without adding any qualifier.
        /// </summary>
        public override string FullName {
            get {
                return Name;
            }
        }

        public virtual TypeReference LinkTypeNo {
            get {
                return linkType;
            }
            set {
                linkType = value;
            }
        }

        public bool PublicFlag { get { return isPublic; } set { isPublic = value; } }

        /// <summary>
        /// This override is read-only, so visibility is changed through PublicFlag.
        /// </summary>
        public override bool IsPublic { get { return isPublic; } }

        public AttributeList LinkRecord { get { return linkRecord; } set { linkRecord = value; } }
    }
} // namespace CoreModel
