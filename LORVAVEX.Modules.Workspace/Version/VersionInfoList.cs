/*
 * Builds a static list of release notes once, newest version first, in the static constructor.
 * Each version gets a feature list and an enhancement list, and each list comes from a resource
 * string split into one item per line. CreateVersionInfo turns those lists into a VersionInfo with
 * a title formatted from a resource template and appends it. The order of the calls is therefore
 * the order of VersionInfos. Because the property has a public setter, other code can replace the
 * whole list after construction.
 */
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Modules.Workspace.Properties;

namespace LORVAVEX.Modules.Workspace.Version
{
	public static class VersionInfoList
	{
		// ReSharper disable InconsistentNaming
		public static List<VersionInfo> VersionInfos { get; set; }

		// ReSharper restore InconsistentNaming

		#region Constructors

		static VersionInfoList()
		{
			// The list has to exist before the first CreateVersionInfo call, because that method
			// only appends to it.
			VersionInfos = new List<VersionInfo>();

			var version = "1.4.1";
			// Splitting on '\n' and then removing '\r' handles both LF and CRLF text. For example,
			// "a\r\nb" splits into "a\r" and "b" and becomes "a" and "b". A trailing line break
			// yields a final empty item, and that item is kept.
			var newFunctionalities = Resources.VersionInfoList_VersionInfoList_141_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			var enhancements = Resources.VersionInfoList_VersionInfoList_141_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			// Each call appends, so this first entry becomes the first element of VersionInfos.
			CreateVersionInfo(version, newFunctionalities, enhancements);


			version = "1.4.0";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_140_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_140_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.3.9";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_139_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_139_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);


			version = "1.3.7";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_137_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_137_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.3.6";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_136_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_136_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.3.4";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_134_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_134_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			// This version reads the resources whose names carry 131, not 133.
			version = "1.3.3";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_131_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_131_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.3.0";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_130_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_130_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.2.8";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_128_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_128_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.2.7";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_127_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_127_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.2.6";
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_126_features.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_126_bugs.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.2.0";
			// These resource names put the version last, unlike the entries above, but the lines
			// are split the same way.
			newFunctionalities = Resources.VersionInfoList_VersionInfoList_features_1_2_0.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			enhancements = Resources.VersionInfoList_VersionInfoList_bugs_1_2_0.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);

			version = "1.1.3";
			// The features for this version are one item holding the whole resource string,
			// without any line splitting.
			newFunctionalities = new List<string>
			{
				Resources.VersionInfoList_VersionInfoList_Moduł_maturalny
			};
			enhancements = Resources.VersionInfoList_VersionInfoList_bugs_1_1_3.Split('\n').ToList().Select(item => item.Replace("\r", "")).ToList();
			CreateVersionInfo(version, newFunctionalities, enhancements);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Appends one entry and does no check for an existing entry with the same name, so calling
		/// it twice with one name adds two entries.
		/// </summary>
		private static void CreateVersionInfo(string name, List<string> newFunctionalities, List<string> enhancements)
		{
			// The title replaces {0} in the resource template with the version name. For example,
			// "1.4.1" fills the placeholder of that template.
			VersionInfos.Add(new VersionInfo
			           	{
			           		VersionName = name,
			           		VersionTitle = string.Format(Resources.VersionInfoList_CreateVersionInfo_Nowości_w_wersji__0__, name),
			           		NewFunctionalityList = newFunctionalities,
			           		EnhancementList = enhancements
			           	});
		}

		#endregion
	}
}
