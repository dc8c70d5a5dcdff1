namespace LORVAVEX.Core.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORVAVEX.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AllStudents {
            get {
                return ResourceManager.GetString("AllStudents", resourceCulture);
            }
        }
        
        internal static string Average {
            get {
                return ResourceManager.GetString("Average", resourceCulture);
            }
        }
        
        internal static string CategoryExtensions_GetDescription_Common {
            get {
                return ResourceManager.GetString("CategoryExtensions_GetDescription_Common", resourceCulture);
            }
        }
        
        internal static string CategoryExtensions_GetDescription_Egzamin_gimnazjalny {
            get {
                return ResourceManager.GetString("CategoryExtensions_GetDescription_Egzamin_gimnazjalny", resourceCulture);
            }
        }
        
        internal static string CategoryExtensions_GetDescription_Inne {
            get {
                return ResourceManager.GetString("CategoryExtensions_GetDescription_Inne", resourceCulture);
            }
        }
        
        internal static string CategoryExtensions_GetDescription_Matura {
            get {
                return ResourceManager.GetString("CategoryExtensions_GetDescription_Matura", resourceCulture);
            }
        }
        
        internal static string CategoryExtensions_GetDescription_Sprawdzian {
            get {
                return ResourceManager.GetString("CategoryExtensions_GetDescription_Sprawdzian", resourceCulture);
            }
        }
        
        internal static string Class {
            get {
                return ResourceManager.GetString("Class", resourceCulture);
            }
        }
        
        internal static string ClassDescriptionFormat {
            get {
                return ResourceManager.GetString("ClassDescriptionFormat", resourceCulture);
            }
        }
        
        internal static string ClassGrouping_Name_Klasa {
            get {
                return ResourceManager.GetString("ClassGrouping_Name_Klasa", resourceCulture);
            }
        }
        
        internal static string DontGroup {
            get {
                return ResourceManager.GetString("DontGroup", resourceCulture);
            }
        }
        
        internal static string EmptyPath {
            get {
                return ResourceManager.GetString("EmptyPath", resourceCulture);
            }
        }
        
        internal static string ErrorDialogViewModel_ErrorDialogViewModel_Błąd {
            get {
                return ResourceManager.GetString("ErrorDialogViewModel_ErrorDialogViewModel_Błąd", resourceCulture);
            }
        }
        
        internal static string ExternalDevice {
            get {
                return ResourceManager.GetString("ExternalDevice", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceMsg {
            get {
                return ResourceManager.GetString("ExternalDeviceMsg", resourceCulture);
            }
        }
        
        internal static string FileDamagedOrWrongVersion {
            get {
                return ResourceManager.GetString("FileDamagedOrWrongVersion", resourceCulture);
            }
        }
        
        internal static string GroupingDescriptionFormat {
            get {
                return ResourceManager.GetString("GroupingDescriptionFormat", resourceCulture);
            }
        }
        
        internal static string InvalidFile {
            get {
                return ResourceManager.GetString("InvalidFile", resourceCulture);
            }
        }
        
        internal static string Median {
            get {
                return ResourceManager.GetString("Median", resourceCulture);
            }
        }
        
        internal static string NewProject {
            get {
                return ResourceManager.GetString("NewProject", resourceCulture);
            }
        }
        
        internal static string NewSchool {
            get {
                return ResourceManager.GetString("NewSchool", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        internal static string NoPermission {
            get {
                return ResourceManager.GetString("NoPermission", resourceCulture);
            }
        }
        
        internal static string NoPermissionMsg {
            get {
                return ResourceManager.GetString("NoPermissionMsg", resourceCulture);
            }
        }
        
        internal static string NoValueForTrait {
            get {
                return ResourceManager.GetString("NoValueForTrait", resourceCulture);
            }
        }
        
        internal static string OutOfRange {
            get {
                return ResourceManager.GetString("OutOfRange", resourceCulture);
            }
        }
        
        internal static string PanelModel_PanelModel_Nowa_analiza {
            get {
                return ResourceManager.GetString("PanelModel_PanelModel_Nowa_analiza", resourceCulture);
            }
        }
        
        internal static string PathNotFound {
            get {
                return ResourceManager.GetString("PathNotFound", resourceCulture);
            }
        }
        
        internal static string PathNotFoundMsg {
            get {
                return ResourceManager.GetString("PathNotFoundMsg", resourceCulture);
            }
        }
        
        internal static string PathTooLong {
            get {
                return ResourceManager.GetString("PathTooLong", resourceCulture);
            }
        }
        
        internal static string PathTooLongMsg {
            get {
                return ResourceManager.GetString("PathTooLongMsg", resourceCulture);
            }
        }
        
        internal static string ProgressWindowViewModel_ProgressWindowViewModel_Proszę_czekać___ {
            get {
                return ResourceManager.GetString("ProgressWindowViewModel_ProgressWindowViewModel_Proszę_czekać___", resourceCulture);
            }
        }
        
        internal static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        internal static string ReadEmptyPathMsg {
            get {
                return ResourceManager.GetString("ReadEmptyPathMsg", resourceCulture);
            }
        }
        
        internal static string ReadError {
            get {
                return ResourceManager.GetString("ReadError", resourceCulture);
            }
        }
        
        internal static string ReadErrorMsg {
            get {
                return ResourceManager.GetString("ReadErrorMsg", resourceCulture);
            }
        }
        
        internal static string ReadOutOfRangeMsg {
            get {
                return ResourceManager.GetString("ReadOutOfRangeMsg", resourceCulture);
            }
        }
        
        internal static string ReadWrongPath {
            get {
                return ResourceManager.GetString("ReadWrongPath", resourceCulture);
            }
        }
        
        internal static string ReadWrongPathMsg {
            get {
                return ResourceManager.GetString("ReadWrongPathMsg", resourceCulture);
            }
        }
        
        internal static string School {
            get {
                return ResourceManager.GetString("School", resourceCulture);
            }
        }
        
        internal static string SchoolDescriptionFormat {
            get {
                return ResourceManager.GetString("SchoolDescriptionFormat", resourceCulture);
            }
        }

        internal static string SchoolTypeExtensions_GetDescription_Gimnazjum {
            get {
                return ResourceManager.GetString("SchoolTypeExtensions_GetDescription_Gimnazjum", resourceCulture);
            }
        }
        
        internal static string SchoolTypeExtensions_GetDescription_Liceum {
            get {
                return ResourceManager.GetString("SchoolTypeExtensions_GetDescription_Liceum", resourceCulture);
            }
        }
        
        internal static string SchoolTypeExtensions_GetDescription_Nieznana {
            get {
                return ResourceManager.GetString("SchoolTypeExtensions_GetDescription_Nieznana", resourceCulture);
            }
        }
        
        internal static string SchoolTypeExtensions_GetDescription_Podstawowa {
            get {
                return ResourceManager.GetString("SchoolTypeExtensions_GetDescription_Podstawowa", resourceCulture);
            }
        }
        
        internal static string SchoolTypeExtensions_GetDescription_Technikum {
            get {
                return ResourceManager.GetString("SchoolTypeExtensions_GetDescription_Technikum", resourceCulture);
            }
        }
        
        internal static string SchoolYear {
            get {
                return ResourceManager.GetString("SchoolYear", resourceCulture);
            }
        }
        
        internal static string SchoolYearDescriptionFormat {
            get {
                return ResourceManager.GetString("SchoolYearDescriptionFormat", resourceCulture);
            }
        }
        
        internal static string TraitNotFound {
            get {
                return ResourceManager.GetString("TraitNotFound", resourceCulture);
            }
        }
        
        internal static string TraitNotFoundMsg {
            get {
                return ResourceManager.GetString("TraitNotFoundMsg", resourceCulture);
            }
        }
        
        internal static string TraitScaleHelper_CreateThreeScaleTraitSet__0___100_15_ {
            get {
                return ResourceManager.GetString("TraitScaleHelper_CreateThreeScaleTraitSet__0___100_15_", resourceCulture);
            }
        }
        
        internal static string TraitScaleHelper_CreateThreeScaleTraitSet__0___procent_ {
            get {
                return ResourceManager.GetString("TraitScaleHelper_CreateThreeScaleTraitSet__0___procent_", resourceCulture);
            }
        }
        
        internal static string TraitScaleHelper_CreateThreeScaleTraitSet__0___punkty_ {
            get {
                return ResourceManager.GetString("TraitScaleHelper_CreateThreeScaleTraitSet__0___punkty_", resourceCulture);
            }
        }
        
        internal static string UnknownTraitFormat {
            get {
                return ResourceManager.GetString("UnknownTraitFormat", resourceCulture);
            }
        }
        
        internal static string WriteEmptyPathMsg {
            get {
                return ResourceManager.GetString("WriteEmptyPathMsg", resourceCulture);
            }
        }
        
        internal static string WriteError {
            get {
                return ResourceManager.GetString("WriteError", resourceCulture);
            }
        }
        
        internal static string WriteErrorMsg {
            get {
                return ResourceManager.GetString("WriteErrorMsg", resourceCulture);
            }
        }
        
        internal static string WriteOutOfRangeMsg {
            get {
                return ResourceManager.GetString("WriteOutOfRangeMsg", resourceCulture);
            }
        }
        
        internal static string WriteWrongPath {
            get {
                return ResourceManager.GetString("WriteWrongPath", resourceCulture);
            }
        }
        
        internal static string WriteWrongPathMsg {
            get {
                return ResourceManager.GetString("WriteWrongPathMsg", resourceCulture);
            }
        }
        
        internal static string WrongVersion {
            get {
                return ResourceManager.GetString("WrongVersion", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
