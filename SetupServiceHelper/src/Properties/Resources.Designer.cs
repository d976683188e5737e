namespace SetupServiceHelper.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SetupServiceHelper.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ApplicationNameBlueVisOPCServer {
            get {
                return ResourceManager.GetString("ApplicationNameBlueVisOPCServer", resourceCulture);
            }
        }
        
        internal static string NewConfigName {
            get {
                return ResourceManager.GetString("NewConfigName", resourceCulture);
            }
        }
        
        internal static string OldConfigName {
            get {
                return ResourceManager.GetString("OldConfigName", resourceCulture);
            }
        }
        
        internal static string ServiceNameBlueVisMDA {
            get {
                return ResourceManager.GetString("ServiceNameBlueVisMDA", resourceCulture);
            }
        }
        
        internal static string ServiceNameBlueVisOPC {
            get {
                return ResourceManager.GetString("ServiceNameBlueVisOPC", resourceCulture);
            }
        }
        
        internal static string ServiceNameBlueVisService {
            get {
                return ResourceManager.GetString("ServiceNameBlueVisService", resourceCulture);
            }
        }
    }
}
