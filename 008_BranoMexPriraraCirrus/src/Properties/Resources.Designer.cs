namespace BranoMex.Prirara.Cirrus.Properties {
    using System.Diagnostics;
    using System.Reflection;
    using System.Threading;
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.4.0.0")]
    public class Resources {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static object _internalSyncObject;
        
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        public Resources() {
        }
        
        public static object InternalSyncObject {
            get {
                if ((object.ReferenceEquals(_internalSyncObject, null))) {
                    object objectIfNotInUse = new object();
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, objectIfNotInUse, null);
                }
                return _internalSyncObject;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((object.ReferenceEquals(_resourceManager, null))) {
                    lock (InternalSyncObject) {
                        if ((object.ReferenceEquals(_resourceManager, null))) {
                            global::System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("BranoMex.Prirara.Cirrus.Properties.Resources", typeof(Resources).Assembly));
                        }
                    }
                }
                return _resourceManager;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }
        
        public static string eAspectTimeout
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eAspectTimeout", _resourceCulture);
            }
        }
        
        public static string eAttributeDoesNotImplementBaseInterface
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eAttributeDoesNotImplementBaseInterface", _resourceCulture);
            }
        }
        
        public static string eInvalidConstructorOfValue
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidConstructorOfValue", _resourceCulture);
            }
        }
        
        public static string eInvalidFieldOfValue
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidFieldOfValue", _resourceCulture);
            }
        }
        
        public static string eInvalidFieldValue
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidFieldValue", _resourceCulture);
            }
        }
        
        public static string eInvalidLocal
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidLocal", _resourceCulture);
            }
        }
        
        public static string eInvalidMethodOfValue
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidMethodOfValue", _resourceCulture);
            }
        }
        
        public static string eInvalidStaticValue
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidStaticValue", _resourceCulture);
            }
        }
        
        public static string eInvalidValueType
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eInvalidValueType", _resourceCulture);
            }
        }
        
        public static string eLocalNo
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eLocalNo", _resourceCulture);
            }
        }
        
        public static string eNoPropertyByThisName
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eNoPropertyByThisName", _resourceCulture);
            }
        }
        
        public static string eParamNo
        {
            get
            {
                return global::BranoMex.Prirara.Cirrus.Properties.Resources.ResourceManager.GetString("eParamNo", _resourceCulture);
            }
        }
        
        public static string eLocalNoFormat(object arg0) {
            return string.Format(global::BranoMex.Prirara.Cirrus.Properties.Resources._resourceCulture, 
                    global::BranoMex.Prirara.Cirrus.Properties.Resources.eLocalNo, arg0);
        }
        
        public static string eNoPropertyByThisNameFormat(object arg0, object arg1) {
            return string.Format(global::BranoMex.Prirara.Cirrus.Properties.Resources._resourceCulture, 
                    global::BranoMex.Prirara.Cirrus.Properties.Resources.eNoPropertyByThisName, arg0, arg1);
        }
        
        public static string eParamNoFormat(object arg0) {
            return string.Format(global::BranoMex.Prirara.Cirrus.Properties.Resources._resourceCulture, 
                    global::BranoMex.Prirara.Cirrus.Properties.Resources.eParamNo, arg0);
        }
        
        public class ResourceNames {
            
            public const string eAspectTimeout = "eAspectTimeout";
            
            public const string eAttributeDoesNotImplementBaseInterface = "eAttributeDoesNotImplementBaseInterface";
            
            public const string eInvalidConstructorOfValue = "eInvalidConstructorOfValue";
            
            public const string eInvalidFieldOfValue = "eInvalidFieldOfValue";
            
            public const string eInvalidFieldValue = "eInvalidFieldValue";
            
            public const string eInvalidLocal = "eInvalidLocal";
            
            public const string eInvalidMethodOfValue = "eInvalidMethodOfValue";
            
            public const string eInvalidStaticValue = "eInvalidStaticValue";
            
            public const string eInvalidValueType = "eInvalidValueType";
            
            public const string eLocalNo = "eLocalNo";
            
            public const string eNoPropertyByThisName = "eNoPropertyByThisName";
            
            public const string eParamNo = "eParamNo";
        }
    }
}
