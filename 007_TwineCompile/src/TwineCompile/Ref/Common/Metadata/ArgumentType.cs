namespace TwineCompile.Ref.Common.Metadata {
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.elrevia.com/Embarcadero/metadata/2007")]
    public enum ArgumentType {
        
        /// <remarks/>
        @boolean,
        
        /// <remarks/>
        composite,
        
        /// <remarks/>
        directory,
        
        /// <remarks/>
        file,
        
        /// <remarks/>
        @int,
        
        /// <remarks/>
        text,
        
        /// <remarks/>
        unquotedstring,
    }
}
