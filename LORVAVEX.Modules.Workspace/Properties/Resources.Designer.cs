namespace LORVAVEX.Modules.Workspace.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORVAVEX.Modules.Workspace.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dodaj analizę.
        /// </summary>
        public static string AddAnalysis {
            get {
                return ResourceManager.GetString("AddAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Kalkulator LORVAVEX.
        /// </summary>
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf wyników średnich.
        /// </summary>
        public static string AverageGraph {
            get {
                return ResourceManager.GetString("AverageGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf przedziałów ufności.
        /// </summary>
        public static string ConfidenceIntervalGraph {
            get {
                return ResourceManager.GetString("ConfidenceIntervalGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf rozrzutu wyników.
        /// </summary>
        public static string DispersionGraph {
            get {
                return ResourceManager.GetString("DispersionGraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Analizy.
        /// </summary>
        public static string PanelsName {
            get {
                return ResourceManager.GetString("PanelsName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf rozkładu reszt.
        /// </summary>
        public static string ResidualDistributionGraphName {
            get {
                return ResourceManager.GetString("ResidualDistributionGraphName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf rozkładu wyników.
        /// </summary>
        public static string ResultDistributionGraphName {
            get {
                return ResourceManager.GetString("ResultDistributionGraphName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Szkoła {0} zawiera roczniki. Czy na pewno chcesz ją usunąć razem z jej rocznikami i klasami?.
        /// </summary>
        public static string SchoolRemovingEnsurance {
            get {
                return ResourceManager.GetString("SchoolRemovingEnsurance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rocznik {0} zawiera klasy. Czy na pewno chcesz go usunąć razem z jego klasami?.
        /// </summary>
        public static string SchoolYearRemovingEnsurance {
            get {
                return ResourceManager.GetString("SchoolYearRemovingEnsurance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Szkoły.
        /// </summary>
        public static string SchoolsName {
            get {
                return ResourceManager.GetString("SchoolsName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf rozkładu wyników. (uproszczony).
        /// </summary>
        public static string SimpleResultDistributionGraphName {
            get {
                return ResourceManager.GetString("SimpleResultDistributionGraphName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graf potencjałów.
        /// </summary>
        public static string Stacked10015GraphName {
            get {
                return ResourceManager.GetString("Stacked10015GraphName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowości w wersji {0}:.
        /// </summary>
        public static string VersionInfoList_CreateVersionInfo_Nowości_w_wersji__0__ {
            get {
                return ResourceManager.GetString("VersionInfoList_CreateVersionInfo_Nowości_w_wersji__0__", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.2.6.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_126_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_126_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.2.6.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_126_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_126_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.2.7.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_127_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_127_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.2.7.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_127_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_127_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.2.8.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_128_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_128_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.2.8.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_128_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_128_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.3.0.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_130_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_130_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.3.0.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_130_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_130_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.3.1.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_131_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_131_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.3.1.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_131_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_131_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.3.4.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_134_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_134_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.3.4.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_134_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_134_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.3.6.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_136_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_136_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.3.6.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_136_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_136_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.3.7.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_137_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_137_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.3.7.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_137_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_137_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.3.9.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_139_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_139_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.3.9.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_139_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_139_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.4.0.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_140_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_140_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.4.0.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_140_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_140_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.4.1.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_141_bugs {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_141_bugs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.4.1.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_141_features {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_141_features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moduł maturalny.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_Moduł_maturalny {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_Moduł_maturalny", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.1.3.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_bugs_1_1_3 {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_bugs_1_1_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Poprawki błędów wersji 1.2.0.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_bugs_1_2_0 {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_bugs_1_2_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nowe funkcje wersji 1.2.0.
        /// </summary>
        public static string VersionInfoList_VersionInfoList_features_1_2_0 {
            get {
                return ResourceManager.GetString("VersionInfoList_VersionInfoList_features_1_2_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Uwaga.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Witamy w programie Kalkulator LORVAVEX.
        /// </summary>
        public static string WelcomeHeader {
            get {
                return ResourceManager.GetString("WelcomeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Utwórz nowy projekt albo otwórz istniejący, aby rozpocząć analizę wyników egzaminów..
        /// </summary>
        public static string WelcomeMessage {
            get {
                return ResourceManager.GetString("WelcomeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Klasa {0}.
        /// </summary>
        public static string WorkspaceController_CreateClassView_Klasa__0_ {
            get {
                return ResourceManager.GetString("WorkspaceController_CreateClassView_Klasa__0_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ekran startowy.
        /// </summary>
        public static string WorkspaceController_CreateWelcomePaneView_Ekran_startowy {
            get {
                return ResourceManager.GetString("WorkspaceController_CreateWelcomePaneView_Ekran_startowy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to klasę.
        /// </summary>
        public static string WorkspaceController_OnClassRemoved_klasę {
            get {
                return ResourceManager.GetString("WorkspaceController_OnClassRemoved_klasę", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to analizę.
        /// </summary>
        public static string WorkspaceController_OnPanelRemoved_analizę {
            get {
                return ResourceManager.GetString("WorkspaceController_OnPanelRemoved_analizę", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to szkołę.
        /// </summary>
        public static string WorkspaceController_OnSchoolRemoved_szkołę {
            get {
                return ResourceManager.GetString("WorkspaceController_OnSchoolRemoved_szkołę", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to rocznik.
        /// </summary>
        public static string WorkspaceController_OnSchoolYearRemoved_rocznik {
            get {
                return ResourceManager.GetString("WorkspaceController_OnSchoolYearRemoved_rocznik", resourceCulture);
            }
        }
    }
}
