namespace ڄ {
    public class TypeLinkDefinition : ڎ {
        private bool isPublic;

        protected ڎ linkType;

        private bool isShadowed;

        private bool isSealedLink;

        private AttributeList linkRecord;

        public override ᄙ Kind { get { return ᄙ.ᓸ; } }

        public bool IsShadowed { get { return isShadowed; } set { isShadowed = value; } }

        public bool IsSealedLink { get { return isSealedLink; } set { isSealedLink = value; } }

        public override bool HasMethodScope { get { return true; } }

        /// <summary>
        /// LinkIsClassRef and LinkIsInInterface both report the sealed flag, so setting
        /// IsSealedLink changes all three answers at once.
        /// </summary>
        public override bool LinkIsClassRef { get { return isSealedLink; } }

        public override bool LinkIsInInterface { get { return isSealedLink; } }

        public override ڎ LinkTarget {
            get {
                return linkType;
            }
        }

        public TypeLinkDefinition(object owner, OverloadResolver resolver) : base(owner, resolver) {
        }

        public override string FullName {
            get {
                return ᆷ;
            }
        }

        /// <summary>
        /// Uses the same field as LinkTarget, so assigning here changes what LinkTarget returns; a
        /// null value leaves LinkTarget null.
        /// </summary>
        public virtual ڎ LinkTypeNo {
            get {
                return linkType;
            }
            set {
                linkType = value;
            }
        }

        public bool PublicFlag { get { return isPublic; } set { isPublic = value; } }

        /// <summary>
        /// Read-only view of PublicFlag; set visibility through PublicFlag.
        /// </summary>
        public override bool IsPublic { get { return isPublic; } }

        public AttributeList LinkRecord { get { return linkRecord; } set { linkRecord = value; } }
    }
} // namespace ڄ
