namespace LORVAVEX.Modules.Gimnazjum.Properties {
    /// <summary>
    ///   Klasa zasobu fortowanego, służąca do wyszukiwania zlokalizowanych ciągów itp.
    /// </summary>
    // Klasa ta została wygenerowana automatycznie za pomocą klasy StronglyTypedResourceBuilder
    // przez narzędzie takie jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć składową, należy edytować plik ResX, a następnie ponownie uruchomić narzędzie ResGen
    // z opcją /str lub ponownie utworzyć projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie klasy ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORVAVEX.Modules.Gimnazjum.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Zastępuje bieżącą właściwość CurrentUICulture wątku bieżącego dla wszystkich
        ///   przypadków przeszukiwania zasobów za pomocą tej klasy zasobu ("fortowanego") ciągu.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AverageGraph {
            get {
                return ResourceManager.GetString("AverageGraph", resourceCulture);
            }
        }
        
        internal static string ConfidenceIntervalGraph {
            get {
                return ResourceManager.GetString("ConfidenceIntervalGraph", resourceCulture);
            }
        }
        
        internal static string ConfidenceIntervalGraphInfo {
            get {
                return ResourceManager.GetString("ConfidenceIntervalGraphInfo", resourceCulture);
            }
        }
        
        internal static string DispersionGraph {
            get {
                return ResourceManager.GetString("DispersionGraph", resourceCulture);
            }
        }
        
        internal static string DispertionGraphInfo {
            get {
                return ResourceManager.GetString("DispertionGraphInfo", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGH_H_Name_LORVAVEX_GH_H_100_15 {
            get {
                return ResourceManager.GetString("GimLorvavexGH_H_Name_LORVAVEX_GH_H_100_15", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGH_Name_LORVAVEX_GH {
            get {
                return ResourceManager.GetString("GimLorvavexGH_Name_LORVAVEX_GH", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGH_P_Name_LORVAVEX_GH_P_100_15 {
            get {
                return ResourceManager.GetString("GimLorvavexGH_P_Name_LORVAVEX_GH_P_100_15", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGH10015_Name_LORVAVEX_GH_100_15 {
            get {
                return ResourceManager.GetString("GimLorvavexGH10015_Name_LORVAVEX_GH_100_15", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGM_M_Name_LORVAVEX_GM_M_100_15 {
            get {
                return ResourceManager.GetString("GimLorvavexGM_M_Name_LORVAVEX_GM_M_100_15", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGM_P_Name_LORVAVEX_GM_P_100_15 {
            get {
                return ResourceManager.GetString("GimLorvavexGM_P_Name_LORVAVEX_GM_P_100_15", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGMP_Name_LORVAVEX_GMP {
            get {
                return ResourceManager.GetString("GimLorvavexGMP_Name_LORVAVEX_GMP", resourceCulture);
            }
        }
        
        internal static string GimLorvavexGMP10015_Name_LORVAVEX_GMP_100_15 {
            get {
                return ResourceManager.GetString("GimLorvavexGMP10015_Name_LORVAVEX_GMP_100_15", resourceCulture);
            }
        }
        
        internal static string GimGraphInfos_PanelInfoList_Opis_średnich_wyników {
            get {
                return ResourceManager.GetString("GimGraphInfos_PanelInfoList_Opis_średnich_wyników", resourceCulture);
            }
        }
        
        internal static string GraphDescription {
            get {
                return ResourceManager.GetString("GraphDescription", resourceCulture);
            }
        }
        
        internal static string ResidualDistributionGraphInfo {
            get {
                return ResourceManager.GetString("ResidualDistributionGraphInfo", resourceCulture);
            }
        }
        
        internal static string ResidualDistributionGraphName {
            get {
                return ResourceManager.GetString("ResidualDistributionGraphName", resourceCulture);
            }
        }
        
        internal static string ResultDistributionGraphInfo {
            get {
                return ResourceManager.GetString("ResultDistributionGraphInfo", resourceCulture);
            }
        }
        
        internal static string ResultDistributionGraphName {
            get {
                return ResourceManager.GetString("ResultDistributionGraphName", resourceCulture);
            }
        }
        
        internal static string SimpleResultDistributionGraphInfo {
            get {
                return ResourceManager.GetString("SimpleResultDistributionGraphInfo", resourceCulture);
            }
        }
        
        internal static string SimpleResultDistributionGraphName {
            get {
                return ResourceManager.GetString("SimpleResultDistributionGraphName", resourceCulture);
            }
        }
        
        internal static string Stacked10015GraphInfo {
            get {
                return ResourceManager.GetString("Stacked10015GraphInfo", resourceCulture);
            }
        }
        
        internal static string Stacked10015GraphName {
            get {
                return ResourceManager.GetString("Stacked10015GraphName", resourceCulture);
            }
        }
    }
}
