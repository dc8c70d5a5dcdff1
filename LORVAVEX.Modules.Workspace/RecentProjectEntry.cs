using System;
using System.Runtime.Serialization;

namespace LORVAVEX.Modules.Workspace
{
	/// <summary>
	/// One entry of the MRU list kept by RecentlyUsedProjects: the project file, its name and when it
	/// was last used.
	/// </summary>
	[DataContract]
	public class RecentProjectEntry
	{
		[DataMember]
		public string FilePath { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public DateTime LastAccess { get; set; }
	}
}
