/*
 * Creates, opens, saves and autosaves projects for the shell, driven by the commands registered in
 * Initialize and by Prism events. Opening and saving run on worker tasks behind a progress dialog,
 * and their results come back through a dispatcher captured on the calling thread. Before a
 * project is replaced, a dirty check may start a save. The pending new or open action then waits
 * as a one-shot ProjectSavedEvent subscriber and is removed again if the save does not go ahead. A
 * ten-minute timer writes the project to a per-path autosave file, which is offered on the next
 * open when it is newer than the project file and is deleted after a successful save or when
 * changes are discarded.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LORVAVEX.Modules.LCManager.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Win32;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;

using Application = System.Windows.Application;
using LORVAVEX.Common.StudentGroupingControl;

namespace LORVAVEX.Modules.LCManager
{
	[ModuleExport(typeof(LCManager))]
	public class LCManager : IModule
	{
		private static readonly string FileDialogFilterString = Resources.FileDialogFilterString;
		private static readonly string FileExtensionString = Resources.FileExtensionString;
		private static readonly string NewProjectString = Resources.NewProjectString;

		private readonly IApplicationTasks _applicationTasks;
		private readonly IProjectPersistenceProvider _projectPersistenceProvider;
		private readonly IShellViewModel _shellViewModel;
		private readonly IDialogService _dialogService;
		private readonly ProjectCreatedEvent _projectCreatedEvent;
		private readonly ProjectOpenedEvent _projectOpenedEvent;
		private readonly ProjectOpeningEvent _projectOpeningEvent;
		private readonly ProjectSavedEvent _projectSavedEvent;

		/// <summary>
		/// Static reference, set to the most recently constructed instance as the constructor's
		/// last step.
		/// </summary>
		public static LCManager Instance;

		/// <summary>
		/// Progress dialog of the current open or save; each operation replaces it, and worker code
		/// and continuations close whichever dialog this field holds when they run.
		/// </summary>
		private ProgressWindowViewModel _progressWindowViewModel;
		/// <summary>
		/// Captured on the thread that starts an open or save; worker tasks queue UI updates and
		/// event publishing through it.
		/// </summary>
		private Dispatcher _dispatcher;
		private DispatcherTimer _timer;
		/// <summary>
		/// Holds the latest OpenProjectFile resume handler so that SaveToFile can unsubscribe it
		/// when a save fails or is cancelled.
		/// </summary>
		private Action<ProjectSavedMsg> _openProjectFileAfterSave;

		[ImportingConstructor]
		public LCManager(IEventAggregator eventAggregator, IApplicationTasks applicationTasks, IShellViewModel shellViewModel, IProjectPersistenceProvider projectPersistenceProvider, IDialogService dialogService)
		{
			if (applicationTasks == null)
			{
				throw new ArgumentNullException("applicationTasks");
			}
			if (shellViewModel == null)
			{
				throw new ArgumentNullException("shellViewModel");
			}
			if (projectPersistenceProvider == null)
			{
				throw new ArgumentNullException("projectPersistenceProvider");
			}
			if (eventAggregator == null)
			{
				throw new ArgumentNullException("eventAggregator");
			}
			if (dialogService == null)
			{
				throw new ArgumentNullException("dialogService");
			}

			_shellViewModel = shellViewModel;
			_applicationTasks = applicationTasks;
			_dialogService = dialogService;
			_projectPersistenceProvider = projectPersistenceProvider;
			_projectCreatedEvent = eventAggregator.GetEvent<ProjectCreatedEvent>();
			_projectOpenedEvent = eventAggregator.GetEvent<ProjectOpenedEvent>();
			_projectSavedEvent = eventAggregator.GetEvent<ProjectSavedEvent>();
			_projectOpeningEvent = eventAggregator.GetEvent<ProjectOpeningEvent>();

			// Any data or panel-settings change marks the project dirty, which is what makes
			// CheckDirtyState prompt.
			eventAggregator.GetEvent<DataChangedEvent>().Subscribe(x => OnDataChanged());
			eventAggregator.GetEvent<PanelSettingsChangedEvent>().Subscribe(x => OnPanelSettingsChanged());

			// TimeSpan(0, 0, 10, 0) is zero days, zero hours, ten minutes and zero seconds; the
			// timer ticks on the constructing thread's dispatcher at Background priority, behind
			// normal work.
			_timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = new TimeSpan(0, 0, 10, 0) };
			_timer.Tick += (sender, args) => DoAutosave();
			_timer.Start();

			Instance = this;
		}

		/// <summary>
		/// Opens a known path without a file dialog: it shows the progress dialog, announces
		/// ProjectOpeningEvent and loads on a worker task. Unlike OpenProject(msg), it keeps a
		/// dispatcher that was already captured and adds no continuation, so OpenProjectPath alone
		/// closes the progress window.
		/// </summary>
		private void OpenProjectFile(ProjectSavedMsg msg, string filePath)
		{
			if (_dispatcher == null)
			{
				_dispatcher = Dispatcher.CurrentDispatcher;
			}

			CancellationTokenSource source = new CancellationTokenSource();
			CancellationToken token = source.Token;

			_progressWindowViewModel = new ProgressWindowViewModel()
			{
				Message = Resources.LCManager_OpenProject_Trwa_wczytywanie_projektu,
				CancellationSource = source
			};

			(_projectOpeningEvent).Publish(new ProjectOpeningMsg());


			_dialogService.ShowDialog(_progressWindowViewModel);

			Task.Factory.StartNew(() => OpenProjectPath(filePath, false, token));
		}

		public void Initialize()
		{
			_applicationTasks.CreateNewProject.RegisterCommand(new DelegateCommand(NewProject));
			_applicationTasks.OpenProject.RegisterCommand(new DelegateCommand(OpenProject));
			// The handler is subscribed before the dirty check so that, on a null result, it runs
			// after the save completes and removes itself; on true or false it is removed at once,
			// and a save that fails or is cancelled removes it too. Either way it cannot fire on a
			// later save.
			_applicationTasks.OpenProjectFile.RegisterCommand(new DelegateCommand<string>(filePath =>
			{
				Action<ProjectSavedMsg> action = null;
				action = x =>
				{
					_projectSavedEvent.Unsubscribe(action);
					OpenProjectFile(x, filePath);
				};
				_openProjectFileAfterSave = action;
				_projectSavedEvent.Subscribe(action);

				bool? result = CheckDirtyState();
				if (result == null)
				{
					return;
				}
				
				if (result.Value == false)
				{
					_projectSavedEvent.Unsubscribe(action);
					return;
				}

				_projectSavedEvent.Unsubscribe(action);
				OpenProjectFile(null, filePath);
			}));
			// CanExecute keeps Save and Save As disabled while no project is loaded.
			_applicationTasks.SaveProject.RegisterCommand(new DelegateCommand(() => SaveProject(false), () => _shellViewModel.Project != null));
			_applicationTasks.SaveProjectAs.RegisterCommand(new DelegateCommand(SaveProjectAs, () => _shellViewModel.Project != null));

			// A path stored under ProjectToLoad in the application properties is opened at
			// start-up through the same command, so it goes through the same dirty check and
			// progress flow.
			if (Application.Current!= null && Application.Current.Properties.Contains("ProjectToLoad"))
			{
				_applicationTasks.OpenProjectFile.Execute(Application.Current.Properties["ProjectToLoad"]);
			}
		}

		/// <summary>
		/// Returns true when the caller may go on (nothing unsaved, or the user chose to discard),
		/// false to abandon the action, and null when a save was started and the caller resumes
		/// from ProjectSavedEvent. The closing flag is passed to SaveProject so that the save
		/// blocks until the file is written.
		/// </summary>
		public bool? CheckDirtyState(bool closing = false)
		{
			if (_shellViewModel.ProjectDirty)
			{
				var result = _dialogService.ShowMessageBox(Resources.LCManager_CheckDirtyState_Nie_wszystkie_zmiany_w_projekcie_zostały_zapisane__Czy_chcesz_zapisać_projekt_,
				                                           Resources.LCManager_CheckDirtyState_Czy_chcesz_zapisać_projekt_,
				                                           MessageBoxButton.YesNoCancel);
				
				switch (result)
				{
					case MessageBoxResult.Yes:
						// The save runs on a worker task, so the caller must not proceed now; it
						// resumes from ProjectSavedEvent. A save that never starts (the Save As
						// dialog was cancelled), fails or is cancelled cancels the caller's action.
						if (!SaveProject(closing))
						{
							return false;
						}
						return null;
					case MessageBoxResult.No:
						// Choosing No discards the changes, so the autosave is deleted as well and
						// is not offered back on the next open.
						DeleteAutosave();
						return true;
					case MessageBoxResult.Cancel:
						return false;
					// Any other result from the dialog service is treated like Cancel.
					default:
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Runs either directly or as a one-shot ProjectSavedEvent handler and unsubscribes itself;
		/// when it is called directly, the subscription is already gone and the unsubscribe changes
		/// nothing. The new project starts dirty, so replacing or closing it prompts to save.
		/// </summary>
		private void CreateNewProject(ProjectSavedMsg msg = null)
		{
			_shellViewModel.Project = new Project(NewProjectString);
			_shellViewModel.ProjectDirty = true;
			(_projectCreatedEvent).Publish(new ProjectCreatedMsg { Project = _shellViewModel.Project });
			(_projectSavedEvent).Unsubscribe(CreateNewProject);
		}

		/// <summary>
		/// CreateNewProject is subscribed before the dirty check so that a save started there
		/// creates the project once ProjectSavedEvent fires; on true it is removed and called at
		/// once, and on false it is only removed.
		/// </summary>
		private void NewProject()
		{
			_projectSavedEvent.Subscribe(CreateNewProject);
			
			bool? result = CheckDirtyState();
			if (result == null)
			{
				return;
			}
			if (result.Value == false)
			{
				_projectSavedEvent.Unsubscribe(CreateNewProject);
				return;
			}

			_projectSavedEvent.Unsubscribe(CreateNewProject);
			CreateNewProject();
			
		}

		/// <summary>
		/// Shows the open dialog and loads the chosen file on a worker task. It runs directly or as
		/// the ProjectSavedEvent handler, and its first step removes that subscription so it runs
		/// once per save.
		/// </summary>
		private void OpenProject(ProjectSavedMsg msg)
		{
			_projectSavedEvent.Unsubscribe(OpenProject);
			_dispatcher = Dispatcher.CurrentDispatcher;

			CancellationTokenSource source = new CancellationTokenSource();
			CancellationToken token = source.Token;

			_progressWindowViewModel = new ProgressWindowViewModel()
			{
				Message = Resources.LCManager_OpenProject_Trwa_wczytywanie_projektu,
				CancellationSource = source
			};

			bool projectOpenSuccessful = false;

			OpenFileDialog dlg = new OpenFileDialog();

			if (_shellViewModel.Project != null)
			{
				dlg.FileName = _shellViewModel.Project.Name; // Default file name
			}
			
			dlg.DefaultExt = FileExtensionString; // Default file extension
			dlg.Filter = FileDialogFilterString;

			bool? result = dlg.ShowDialog();

			// Cancelling the file dialog leaves the current project in place; no progress dialog
			// has been shown and no ProjectOpeningEvent has been published yet.
			if (result == false || result == null)
			{
				return;
			}

			_dialogService.ShowDialog(_progressWindowViewModel);

			(_projectOpeningEvent).Publish(new ProjectOpeningMsg());

			var projectOpenTask = Task.Factory.StartNew(() =>
			{
				projectOpenSuccessful = OpenProjectPath(dlg.FileName, true, token);
			}, token);

			// The continuation runs whether the task returned or threw. If loading threw or
			// returned false, the flag stays false and the window is closed here unless the user
			// cancelled. When the load returned null, OpenProjectPath has already queued a close,
			// so the same flag is set twice.
			projectOpenTask.ContinueWith(x =>
			{
				if (!projectOpenSuccessful && !token.IsCancellationRequested)
				{
					_progressWindowViewModel.Closed = true;
				}
			});
		}

		private void OpenProject()
		{

			Action<ProjectSavedMsg> action = OpenProject;
			// Subscribe first so a save chosen in the dirty check can resume the open; it removes
			// itself when it runs, and it is removed on every other path.
			_projectSavedEvent.Subscribe(action);

			bool? result = CheckDirtyState();
			if (result == null)
			{
				return;
			}
			if (result.Value == false)
			{
				_projectSavedEvent.Unsubscribe(action);
				return;
			}

			_projectSavedEvent.Unsubscribe(action);
			OpenProject(null);
		}

		/// <summary>
		/// Runs on a worker thread. It uses the autosave when the user accepts it, loads through
		/// the persistence provider, refreshes the student-grouping sources, then queues the
		/// project swap, ProjectOpenedEvent and the progress close onto the dispatcher. Returns
		/// false only when the provider returns null.
		/// </summary>
		private bool OpenProjectPath(string filepath, bool skipDirtyCheck, CancellationToken token)
		{
			string autosavePath = GetAutosavePath(filepath);
			string autosaveOpenPath = null;
			// File.GetLastWriteTime reports a very early time for a missing project file, so any
			// existing autosave for that path counts as newer and is offered.
			if (File.Exists(autosavePath) && File.GetLastWriteTime(autosavePath) > File.GetLastWriteTime(filepath))
			{
				MessageBoxResult mbr = MessageBox.Show(LORVAVEX.Modules.LCManager.Properties.Resources.LCManager_OpenProjectPath_AutosaveFoundMsg, LORVAVEX.Modules.LCManager.Properties.Resources.LCManager_OpenProjectPath_Kopia_zapasowa_AutosaveFoundTitle, MessageBoxButton.YesNo);
				if (mbr == MessageBoxResult.Yes)
				{
					autosaveOpenPath = autosavePath;
				}
			}

			Project project = _projectPersistenceProvider.LoadFromFile(autosaveOpenPath ?? filepath, token, _dispatcher);

			if (project == null)
			{
				_dispatcher.BeginInvoke((Action)(() => _progressWindowViewModel.Closed = true), DispatcherPriority.Background);
				return false;
			}

			if (autosaveOpenPath != null)
			{
				//Loading from autosave so change filename
				project.Filename = filepath;
			}

			project = StudentGroupingSourcesUpdater.UpdateSources(project);

			_dispatcher.BeginInvoke((Action)(() => _shellViewModel.Project = project));

			_dispatcher.BeginInvoke((Action)(() => (_projectOpenedEvent).Publish(new ProjectOpenedMsg { Project = _shellViewModel.Project })));
			// The close is queued at Background priority, below the Normal priority of the two
			// calls above, so the window stays up until the project is set and ProjectOpenedEvent
			// has been published.
			_dispatcher.BeginInvoke((Action)(() => _progressWindowViewModel.Closed = true), DispatcherPriority.Background);

			// A project restored from an autosave differs from its file on disk, so it is marked
			// dirty and the user is asked to save it. The mark is queued after ProjectOpenedEvent,
			// whose handler clears the flag when it reopens the tabs.
			if (autosaveOpenPath != null)
			{
				_dispatcher.BeginInvoke((Action)(() => _shellViewModel.ProjectDirty = true));
			}
			else
			{
				// Set at once on the worker thread, before any of the queued calls above run.
				_shellViewModel.ProjectDirty = false;
			}
			return true;
		}

		/// <summary>
		/// Returns true once a save has been started, not when it has finished; returns false when
		/// there is no project or the user cancels the path dialog. An existing file name is probed
		/// by opening the file for writing and closing it at once; FileMode.Open does not truncate,
		/// so the file is left unchanged.
		/// </summary>
		private bool SaveProject(bool closing)
		{
			if (_shellViewModel.Project == null)
			{
				return false;
			}

			if (_shellViewModel.Project.Filename == null)
			{
				bool saveResult = FileSaveDialog(_shellViewModel.Project.Name);
				if (!saveResult)
				{
					return false;
				}
			}
			else
			{
				try
				{
					FileStream fileStream = new FileStream(_shellViewModel.Project.Filename, FileMode.Open, FileAccess.Write);
					fileStream.Close();
				}
				catch (IOException)
				{
					bool saveResult = FileSaveDialog(_shellViewModel.Project.Filename);
					if (!saveResult)
					{
						return false;
					}
				}
				catch (UnauthorizedAccessException)
				{
					bool saveResult = FileSaveDialog(_shellViewModel.Project.Filename);
					if (!saveResult)
					{
						return false;
					}
				}
			}

			SaveToFile(false, closing);

			return true;
		}

		private void SaveProjectAs()
		{
			if (_shellViewModel.Project == null)
			{
				return;
			}

			// Starts the dialog from the current path and falls back to the project name for a
			// project never saved. The chosen path is written to Project.Filename before the save
			// starts.
			bool result = FileSaveDialog(_shellViewModel.Project.Filename ?? _shellViewModel.Project.Name);
			if (!result)
			{
				return;
			}
			SaveToFile();
		}

		/// <summary>
		/// Writes the project on a worker task. A normal save shows a progress dialog and, on
		/// success, clears the dirty flag, publishes ProjectSavedEvent on the dispatcher and
		/// deletes the autosave. An autosave shows nothing and leaves the dirty flag and events
		/// untouched.
		/// </summary>
		private void SaveToFile(bool isAutoSave = false, bool closing = false)
		{
			_dispatcher = Dispatcher.CurrentDispatcher;

			CancellationTokenSource source = new CancellationTokenSource();
			CancellationToken token = source.Token;

			if (!isAutoSave)
			{
				_progressWindowViewModel = new ProgressWindowViewModel()
				{
					Message = Resources.LCManager_SaveToFile_Trwa_zapisywanie_projektu,
					CancellationSource = source
				};

				_dialogService.ShowDialog(_progressWindowViewModel);
			}

			// Autosaves go to the hashed path from GetAutosavePath, never over the project file
			// itself.
			string targetFileName = isAutoSave ? GetAutosavePath() : _shellViewModel.Project.Filename;

			var task = Task.Factory.StartNew(() =>
												 {
													 bool saved = _projectPersistenceProvider.SaveToFile(_shellViewModel.Project, targetFileName, token, _dispatcher, isAutoSave);
													 // DoAutosave stops the timer, and when it saves, the
													 // timer is restarted only after the save has completed,
													 // so two autosaves never overlap.
													 _timer.Start();
													 return saved;
												 }, token, TaskCreationOptions.None, TaskScheduler.Default);

			if (!isAutoSave)
			{
				// Runs after both normal and faulted completion of the save task; only a save that
				// succeeded marks the project clean and drops the autosave.
				task.ContinueWith(x =>
									  {
										  _progressWindowViewModel.Closed = true;
										  if (x.Status != TaskStatus.RanToCompletion || !x.Result)
										  {
											  // The new or open action that waited for this save in
											  // CheckDirtyState is dropped, so a later save does not run it.
											  _projectSavedEvent.Unsubscribe(CreateNewProject);
											  _projectSavedEvent.Unsubscribe(OpenProject);
											  _projectSavedEvent.Unsubscribe(_openProjectFileAfterSave);
											  return;
										  }
										  _shellViewModel.ProjectDirty = false;
										  _dispatcher.BeginInvoke((Action)(() => (_projectSavedEvent).Publish(new ProjectSavedMsg { Project = _shellViewModel.Project })));

										  //Save to actual filename was successful, delete autosave
										  DeleteAutosave();
									  });
			}

			if (closing)
			{
				// While closing, the caller blocks until the save task finishes; the continuation
				// above is not part of this wait.
				task.Wait();
			}
		}

		/// <summary>
		/// Removes the autosave for the current project's file; it returns quietly when the project
		/// has no file name yet or no autosave exists.
		/// </summary>
		private void DeleteAutosave()
		{
			string path = GetAutosavePath();
			if (path == null)
			{
				return;
			}
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Maps a project path, the current one by default, to its autosave file, or to null when
		/// there is no path.
		/// </summary>
		private string GetAutosavePath(string filename = null)
		{
			if (filename == null)
			{
				filename = _shellViewModel.Project.Filename;
			}

			if (filename == null)
			{
				return null;
			}

			// The file name is prefixed with a hash of the full path, so C:\a\x.proj and D:\b\x.proj
			// keep separate autosave files under AppData\Kalkulator LORVAVEX 100\Autosave.
			string pathHash;
			using (var sha1 = SHA1.Create())
			{
				// The full path is upper-cased with ToUpperInvariant before hashing, so
				// c:\A\x.proj and C:\a\X.PROJ give the same hash. SHA-1 yields 20 bytes, which
				// BitConverter writes as 40 hex digits once the dashes are removed.
				pathHash = BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(filename).ToUpperInvariant()))).Replace("-", "");
			}
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Kalkulator LORVAVEX 100", "Autosave", pathHash + "_" + Path.GetFileName(filename));
		}

		/// <summary>
		/// Only Cancel counts as abandoning; any other result stores the chosen path in
		/// Project.Filename and returns true.
		/// </summary>
		private bool FileSaveDialog(string defaultFilename)
		{
			System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog()
			{
				FileName = defaultFilename,
				DefaultExt = FileExtensionString,
				Filter = FileDialogFilterString
			};


			if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
			{
				return false;
			}
			_shellViewModel.Project.Filename = sfd.FileName;

			return true;
		}

		private void OnDataChanged()
		{
			_shellViewModel.ProjectDirty = true;
		}

		private void OnPanelSettingsChanged()
		{
			_shellViewModel.ProjectDirty = true;
		}

		/// <summary>
		/// Projects without a file name are skipped, because their autosave path is derived from
		/// that name.
		/// </summary>
		private void DoAutosave()
		{
			_timer.Stop();
			
			Project project = _shellViewModel.Project;

			if (project != null && project.Filename != null)
			{
				SaveToFile(true);
			}
			else
			{
				// Nothing to save now; the timer runs on so a project saved later is autosaved.
				_timer.Start();
			}
		}
	}
}
