namespace LORVAVEX.Modules.Gimnazjum.Common.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LORVAVEX.Modules.Gimnazjum.Common.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AverageGraph
        {
            get { return ResourceManager.GetString("AverageGraph", resourceCulture); }
        }

        internal static string ConfidenceIntervalGraph
        {
            get { return ResourceManager.GetString("ConfidenceIntervalGraph", resourceCulture); }
        }

        internal static string ConfidenceIntervalGraphInfo
        {
            get { return ResourceManager.GetString("ConfidenceIntervalGraphInfo", resourceCulture); }
        }

        internal static string CourseDuration_Name_Długość_toku_kształcenia__Gimnazjum_
        {
            get { return ResourceManager.GetString("CourseDuration_Name_Długość_toku_kształcenia__Gimnazjum_", resourceCulture); }
        }

        internal static string DispersionGraph
        {
            get { return ResourceManager.GetString("DispersionGraph", resourceCulture); }
        }

        internal static string DispertionGraphInfo
        {
            get { return ResourceManager.GetString("DispertionGraphInfo", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group__0____Potencjał_niski
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group__0____Potencjał_niski", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group__0____Potencjał_średni
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group__0____Potencjał_średni", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group__0____Potencjał_wysoki
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group__0____Potencjał_wysoki", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group__0____Pozostałe
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group__0____Pozostałe", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Niski
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Niski", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Potencjał_niski
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Potencjał_niski", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Potencjał_średni
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Potencjał_średni", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Potencjał_wysoki
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Potencjał_wysoki", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Pozostałe
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Pozostałe", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Średni
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Średni", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Group_Wysoki
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Group_Wysoki", resourceCulture); }
        }

        internal static string EntryPotentialGrouping_Name_Potencjał
        {
            get { return ResourceManager.GetString("EntryPotentialGrouping_Name_Potencjał", resourceCulture); }
        }

        internal static string EntryPotentialTrait_Name_Potencjał_wejściowy__Gim_
        {
            get { return ResourceManager.GetString("EntryPotentialTrait_Name_Potencjał_wejściowy__Gim_", resourceCulture); }
        }

        internal static string GHExam_LongName_Egzamin_gimnazjalny__część_humanistyczna
        {
            get { return ResourceManager.GetString("GHExam_LongName_Egzamin_gimnazjalny__część_humanistyczna", resourceCulture); }
        }

        internal static string GHExam_ShortName_GH
        {
            get { return ResourceManager.GetString("GHExam_ShortName_GH", resourceCulture); }
        }

        internal static string GHHExam_LongName_Egzamin_gimnazjalny__historia_i_wiedza_o_społeczeństwie
        {
            get { return ResourceManager.GetString("GHHExam_LongName_Egzamin_gimnazjalny__historia_i_wiedza_o_społeczeństwie", resourceCulture); }
        }

        internal static string GHHExam_ShortName_GH_H
        {
            get { return ResourceManager.GetString("GHHExam_ShortName_GH_H", resourceCulture); }
        }

        internal static string GHPExam_LongName_Egzamin_gimnazjalny__język_polski
        {
            get { return ResourceManager.GetString("GHPExam_LongName_Egzamin_gimnazjalny__język_polski", resourceCulture); }
        }

        internal static string GHPExam_ShortName_GH_P
        {
            get { return ResourceManager.GetString("GHPExam_ShortName_GH_P", resourceCulture); }
        }

        internal static string GimGraphInfos_PanelInfoList_Opis_średnich_wyników
        {
            get { return ResourceManager.GetString("GimGraphInfos_PanelInfoList_Opis_średnich_wyników", resourceCulture); }
        }

        internal static string GimTraitProvider_Init_Brak_dysleksji__Gim_
        {
            get { return ResourceManager.GetString("GimTraitProvider_Init_Brak_dysleksji__Gim_", resourceCulture); }
        }

        internal static string GimTraitProvider_Init_Dysleksja__Gim_
        {
            get { return ResourceManager.GetString("GimTraitProvider_Init_Dysleksja__Gim_", resourceCulture); }
        }

        internal static string GimTraitProvider_Init_Dysleksja__Gimnazjum_
        {
            get { return ResourceManager.GetString("GimTraitProvider_Init_Dysleksja__Gimnazjum_", resourceCulture); }
        }

        internal static string GMExam_LongName_Egzamin_gimnazjalny__część_matematyczno_przyrodnicza
        {
            get { return ResourceManager.GetString("GMExam_LongName_Egzamin_gimnazjalny__część_matematyczno_przyrodnicza", resourceCulture); }
        }

        internal static string GMExam_ShortName_GMP
        {
            get { return ResourceManager.GetString("GMExam_ShortName_GMP", resourceCulture); }
        }

        internal static string GMMExam_LongName_Egzamin_gimnazjalny__matematyka
        {
            get { return ResourceManager.GetString("GMMExam_LongName_Egzamin_gimnazjalny__matematyka", resourceCulture); }
        }

        internal static string GMMExam_ShortName_GM_M
        {
            get { return ResourceManager.GetString("GMMExam_ShortName_GM_M", resourceCulture); }
        }

        internal static string GMPExam_LongName_Egzamin_gimnazjalny__przedmioty_przyrodnicze
        {
            get { return ResourceManager.GetString("GMPExam_LongName_Egzamin_gimnazjalny__przedmioty_przyrodnicze", resourceCulture); }
        }

        internal static string GMPExam_ShortName_GM_P
        {
            get { return ResourceManager.GetString("GMPExam_ShortName_GM_P", resourceCulture); }
        }

        internal static string GraphDescription
        {
            get { return ResourceManager.GetString("GraphDescription", resourceCulture); }
        }

        internal static string ResidualDistributionGraphInfo
        {
            get { return ResourceManager.GetString("ResidualDistributionGraphInfo", resourceCulture); }
        }

        internal static string ResidualDistributionGraphName
        {
            get { return ResourceManager.GetString("ResidualDistributionGraphName", resourceCulture); }
        }

        internal static string ResultDistributionGraphInfo
        {
            get { return ResourceManager.GetString("ResultDistributionGraphInfo", resourceCulture); }
        }

        internal static string ResultDistributionGraphName
        {
            get { return ResourceManager.GetString("ResultDistributionGraphName", resourceCulture); }
        }

        internal static string Scores_CreateCategories_LORVAVEX_GH
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_LORVAVEX_GH", resourceCulture); }
        }

        internal static string Scores_CreateCategories_LORVAVEX_GMP
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_LORVAVEX_GMP", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Gimnazjum
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Gimnazjum", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Wynik_GH
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Wynik_GH", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Wynik_GH_H
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Wynik_GH_H", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Wynik_GH_P
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Wynik_GH_P", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Wynik_GM_M
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Wynik_GM_M", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Wynik_GM_P
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Wynik_GM_P", resourceCulture); }
        }

        internal static string Scores_CreateCategories_Wynik_GMP
        {
            get { return ResourceManager.GetString("Scores_CreateCategories_Wynik_GMP", resourceCulture); }
        }

        internal static string SimpleResultDistributionGraphInfo
        {
            get { return ResourceManager.GetString("SimpleResultDistributionGraphInfo", resourceCulture); }
        }

        internal static string SimpleResultDistributionGraphName
        {
            get { return ResourceManager.GetString("SimpleResultDistributionGraphName", resourceCulture); }
        }

        internal static string Stacked10015GraphInfo
        {
            get { return ResourceManager.GetString("Stacked10015GraphInfo", resourceCulture); }
        }

        internal static string Stacked10015GraphName
        {
            get { return ResourceManager.GetString("Stacked10015GraphName", resourceCulture); }
        }
    }
}
