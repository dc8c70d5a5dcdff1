/*
 * Holds one release's name, title and lists of new features and enhancements.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.Modules.Workspace.Version
{

    public class VersionInfo
    {
        public string VersionName { get; set; }

        public string VersionTitle { get; set; }

        public List<String> NewFunctionalityList { get; set; }

        public List<string> EnhancementList { get; set; }


        /// <summary>
        /// Lists start empty, not null, so callers can add or enumerate immediately.
        /// </summary>
        public VersionInfo()
        {
            NewFunctionalityList = new List<string>();
            EnhancementList = new List<string>();
        }
    }
}
