namespace RALRALIO.Controllers.PowerScheme.OutlookSync {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class OutlookSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static OutlookSettings defaultInstance = ((OutlookSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new OutlookSettings())));
        
        public static OutlookSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Active {
            get {
                return ((bool)(this["Active"]));
            }
            set {
                this["Active"] = value;
            }
        }
    }
}
