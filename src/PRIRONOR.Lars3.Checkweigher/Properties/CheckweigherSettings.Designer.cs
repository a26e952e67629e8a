namespace PRIRONOR.Lars3.Checkweigher.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class CheckweigherSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static CheckweigherSettings defaultInstance = ((CheckweigherSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CheckweigherSettings())));
        
        public static CheckweigherSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Host {
            get {
                return ((string)(this["Host"]));
            }
            set {
                this["Host"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseLocalDemo {
            get {
                return ((bool)(this["UseLocalDemo"]));
            }
            set {
                this["UseLocalDemo"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalDemoFolder {
            get {
                return ((string)(this["LocalDemoFolder"]));
            }
            set {
                this["LocalDemoFolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection RecentHosts {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentHosts"]));
            }
            set {
                this["RecentHosts"] = value;
            }
        }
    }
}
