namespace LORVAVEX.Properties {
    /// <summary>
    ///   Klasa zasobu wymuszającego typowanie itp.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORVAVEX.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania bieżącą właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków przeszukiwania zasobów przy użyciu tej silnie typowanej klasy zasobów.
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
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Dodaj analizę.
        /// </summary>
        public static string AddAnalysis {
            get {
                return ResourceManager.GetString("AddAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Aktualizacje.
        /// </summary>
        public static string AutoUpdates {
            get {
                return ResourceManager.GetString("AutoUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Ładowanie modułów.
        /// </summary>
        public static string Bootstrapper_ConfigureAggregateCatalog_Ładowanie_modułów {
            get {
                return ResourceManager.GetString("Bootstrapper_ConfigureAggregateCatalog_Ładowanie_modułów", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Tworzenie powłoki....
        /// </summary>
        public static string Bootstrapper_CreateShell_Tworzenie_powłoki___ {
            get {
                return ResourceManager.GetString("Bootstrapper_CreateShell_Tworzenie_powłoki___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Inicjalizacja powłoki....
        /// </summary>
        public static string Bootstrapper_InitializeShell_Inicjalizacja_powłoki___ {
            get {
                return ResourceManager.GetString("Bootstrapper_InitializeShell_Inicjalizacja_powłoki___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Optymalizacja wydajności....
        /// </summary>
        public static string Bootstrapper_PrepareAllMethods_Optymalizacja_wydajności___ {
            get {
                return ResourceManager.GetString("Bootstrapper_PrepareAllMethods_Optymalizacja_wydajności___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Sprawdź dostępność aktualizacji.
        /// </summary>
        public static string CheckForUpdates {
            get {
                return ResourceManager.GetString("CheckForUpdates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pomoc.
        /// </summary>
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Import.
        /// </summary>
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Załaduj ostatnio otwarty projekt: {0}.
        /// </summary>
        public static string LastOpenProjectStringFormat {
            get {
                return ResourceManager.GetString("LastOpenProjectStringFormat", resourceCulture);
            }
        }
        
        public static string NewestVersionURL {
            get {
                return ResourceManager.GetString("NewestVersionURL", resourceCulture);
            }
        }
        
        public static string NewestVersionUrlOBUT {
            get {
                return ResourceManager.GetString("NewestVersionUrlOBUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Nowy.
        /// </summary>
        public static string Nowy {
            get {
                return ResourceManager.GetString("Nowy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Otwórz.
        /// </summary>
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Próbowano zainstalować aktualizację i nie znaleziono pliku aktualizacji.
        /// </summary>
        public static string PatchNotFoundException_PatchNotFoundException {
            get {
                return ResourceManager.GetString("PatchNotFoundException_PatchNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zapisz.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Zapisz jako.
        /// </summary>
        public static string SaveAS {
            get {
                return ResourceManager.GetString("SaveAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Ustawienia.
        /// </summary>
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kalkulator LORVAVEX.
        /// </summary>
        public static string ShellViewModel_RefreshWindowTitle_Kalkulator_LORVAVEX_SP {
            get {
                return ResourceManager.GetString("ShellViewModel_RefreshWindowTitle_Kalkulator_LORVAVEX_SP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pokaż analizę.
        /// </summary>
        public static string ShowAnalysis {
            get {
                return ResourceManager.GetString("ShowAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pokaż ekran powitalny.
        /// </summary>
        public static string ShowWelcomePane {
            get {
                return ResourceManager.GetString("ShowWelcomePane", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Poczatkowe przygotowanie środowiska.
        /// </summary>
        public static string Splash_Show_Poczatkowe_przygotowanie_srodowiska {
            get {
                return ResourceManager.GetString("Splash_Show_Poczatkowe_przygotowanie_srodowiska", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Inicjalizacja....
        /// </summary>
        public static string SplashScreenViewModel_SplashScreenViewModel_Inicjalizacja___ {
            get {
                return ResourceManager.GetString("SplashScreenViewModel_SplashScreenViewModel_Inicjalizacja___", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Kalkulator LORVAVEX.
        /// </summary>
        public static string SplashText {
            get {
                return ResourceManager.GetString("SplashText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Wersja programu: .
        /// </summary>
        public static string SplashVersionText {
            get {
                return ResourceManager.GetString("SplashVersionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pobieranie aktualizacji....
        /// </summary>
        public static string Updater_DownloadPatch_Pobieranie_aktualizacji_ {
            get {
                return ResourceManager.GetString("Updater_DownloadPatch_Pobieranie_aktualizacji_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Pobrano..
        /// </summary>
        public static string Updater_OnPatchDownloadComplete_ {
            get {
                return ResourceManager.GetString("Updater_OnPatchDownloadComplete_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Błąd pobierania aktualizacji - .
        /// </summary>
        public static string Updater_OnPatchDownloadComplete_Błąd_pobierania {
            get {
                return ResourceManager.GetString("Updater_OnPatchDownloadComplete_Błąd_pobierania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Brak nowszej wersji.
        /// </summary>
        public static string Updater_Updater_Brak_nowszej_wersji {
            get {
                return ResourceManager.GetString("Updater_Updater_Brak_nowszej_wersji", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków podobny do Ta wersja aplikacji jest aktualna..
        /// </summary>
        public static string Updater_Updater_Ta_wersja_aplikacji_jest_aktualna_ {
            get {
                return ResourceManager.GetString("Updater_Updater_Ta_wersja_aplikacji_jest_aktualna_", resourceCulture);
            }
        }
        
        public static string UpdateURL {
            get {
                return ResourceManager.GetString("UpdateURL", resourceCulture);
            }
        }
    }
}
