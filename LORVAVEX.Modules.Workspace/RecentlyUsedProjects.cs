using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

// ReSharper disable ConvertToAutoProperty

namespace LORVAVEX.Modules.Workspace
{
	/// <summary>
	/// Class for storing MRU projects for SollaLia & PLEWD.
	/// </summary>
	public static class RecentlyUsedProjects
	{
		/// <summary>
		/// Describes the path to the file describing the MRU projects.
		/// </summary>
		public static string Filepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SollaLia\\PLEWD\\recentProjects");

		/// <summary>
		/// Creates a file containing an empty list of projects.
		/// </summary>
		private static void CreateFile()
		{
			// FileMode.Create truncates an existing file, so a corrupt file is replaced by an
			// empty list.
			using (var file = File.Open(Filepath, FileMode.Create))
			{
				var ser = new DataContractSerializer(typeof(List<RecentProjectEntry>));
				ser.WriteObject(file, new List<RecentProjectEntry>());
			}
		}

		/// <summary>
		/// Loads and returns the most recently used projects.
		/// Projects are sorted by LastAccess from newest to oldest.
		/// </summary>
		/// <returns>Projects ordered by LastAccess from newest to oldest.</returns>
		public static List<RecentProjectEntry> GetMRUProjects()
		{
			return Load();
		}

		/// <summary>
		/// Adds or updates project data into a MRU db.
		/// Project entries are keyed by their FilePath.
		/// When no project entry is found in the DB, create a new project entry and add to the MRU.
		/// When a project is found in the DB, update its LastAccess to DateTime.Now and push it to the top.
		/// </summary>
		/// <param name="project"></param>
		public static void StoreProjectData(Core.Models.Project project)
		{
			if (project == null)
				return;

			var projects = Load();

			// remove entries with identical filepath
			projects.RemoveAll(x => Equals(x.FilePath, project.Filename));

			var projectEntry = new RecentProjectEntry
			{
				FilePath = project.Filename,
				LastAccess = DateTime.Now,
				Name = project.Name
			};

			// add the new value at the end of the list
			projects.Add(projectEntry);

			// write the whole list to a file
			Save(projects);
		}

		/// <summary>
		/// Saves the given list to a file.
		/// </summary>
		/// <param name="projects">the MRU list</param>
		private static void Save(List<RecentProjectEntry> projects)
		{
			var ser = new DataContractSerializer(typeof(List<RecentProjectEntry>));

			// The whole list is rewritten each time; nothing limits how many entries it holds.
			using (var file = File.Open(Filepath, FileMode.Create))
			{
				ser.WriteObject(file, projects);
			}
		}

		/// <summary>
		/// Loads the current projects from a file.
		/// If a folder, or file does not exist, resp. it creates the file and folder.
		/// </summary>
		/// <returns></returns>
		private static List<RecentProjectEntry> Load()
		{
			var specialFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SollaLia\\PLEWD");
			// The folder is created before any read so that CreateFile and Save can open the file;
			// CreateDirectory does nothing if it already exists.
			Directory.CreateDirectory(specialFolder);
			var ser = new DataContractSerializer(typeof(List<RecentProjectEntry>));

			try
			{
				using (var file = File.Open(Filepath, FileMode.Open))
				{
					var projects = (List<RecentProjectEntry>)ser.ReadObject(file);
					return projects.OrderByDescending(project => project.LastAccess).ToList();
				}
			}
			catch (Exception e)
			{
				// A missing or unreadable file is reset to an empty list and an empty result is
				// returned; any other I/O error is rethrown to the caller.
				if (e is FileNotFoundException || e is SerializationException)
				{
					CreateFile();
					return new List<RecentProjectEntry>();
				}
				else
				{
					throw;
				}
			}
		}

	}
}
