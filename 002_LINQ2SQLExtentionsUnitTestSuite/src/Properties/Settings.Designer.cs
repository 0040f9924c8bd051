#pragma warning disable 1591

namespace LINQ2SQLExtentionsUnitTestSuite.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(local);Initial Catalog=LINQ2SQLExtensionsUnitTestSuite;Persist Security" +
            " Info=True;User ID=sa;Pooling=False")]
        public string LINQ2SQLExtensionsUnitTestSuiteConnectionString {
            get {
                return ((string)(this["LINQ2SQLExtensionsUnitTestSuiteConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(local);Initial Catalog=LINQ2SQLExtensionsUnitTestSuite;Persist Security" +
            " Info=True;User ID=sa;Pooling=False")]
        public string dbLINQ2SQLExtentionsTestsConnectionString {
            get {
                return ((string)(this["dbLINQ2SQLExtentionsTestsConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=(local);Initial Catalog=dbLINQ;Persist Security Info=True;User ID=sa")]
        public string dbLINQConnectionString {
            get {
                return ((string)(this["dbLINQConnectionString"]));
            }
        }
    }
}

#pragma warning restore 1591
