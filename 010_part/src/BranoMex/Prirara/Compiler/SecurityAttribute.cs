/*
 * Holds a declared parameter's name and type name as text, together with its resolved ArgumentType
 * and its by-ref and optional flags. Each of these is set separately after construction.
 */
namespace CoreModel
{
    using System;
    using CoreModel;

    public partial class ParameterSymbol : SourceLocation
    {
        private String fParamName;
        private String fTypeName;
        private TypeReference fArgumentType;
        private Boolean fIsByRef;
        private Boolean fIsOptional;
        /// <summary>
        /// Allocated with each instance, so Position is never null.
        /// </summary>
        private SourcePosition fPosition = new SourcePosition();

        public ParameterSymbol()
        {
        }

        public SourcePosition Position
        {
            get { return this.fPosition; }
        }

        public String TypeName
        {
            get { return this.fTypeName; }
        }

        public String ParamName
        {
            get { return this.fParamName; }
        }

        /// <summary>
        /// The parameter name comes first here, and neither value is checked, so either may be
        /// null.
        /// </summary>
        public void SetNames(String aParamName, String aTypeName)
        {
            this.fTypeName = aTypeName;
            this.fParamName = aParamName;
        }

        public TypeReference ArgumentType
        {
            // Separate from TypeName, so the resolved type and the written type name can differ or
            // be set at different times.
            get { return this.fArgumentType; }
            set { this.fArgumentType = value; }
        }

        public Boolean IsByRef
        {
            get { return this.fIsByRef; }
            set { this.fIsByRef = value; }
        }

        public Boolean IsOptional
        {
            get { return this.fIsOptional; }
            set { this.fIsOptional = value; }
        }
    }
}
