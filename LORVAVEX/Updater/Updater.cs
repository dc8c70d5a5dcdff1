/*
 * Checks a web service for a newer product version and, on request, downloads the patch and
 * installs it once the application closes. CheckUpdate posts system details and stores the
 * returned version string, either directly or through CheckUpdateAsync. StartUpdate runs
 * DownloadPatch on a background worker that reports progress through bindable properties. On
 * success, OnPatchDownloadComplete shuts the application down. The Exit handler then writes and
 * starts a batch file that runs the installer, restarts the executable with ProjectPathToReopen
 * and deletes itself.
 */
using LORVAVEX.Core.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace LORVAVEX.Updater
{
    public class Updater : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Format slots: {0} installer file name, {1} installer switches, {2} executable to
        /// restart, {3} argument passed to it, {4} installer folder, {5} its drive, such as C:. The
        /// drive line is needed because cd alone does not switch drives in cmd. The last two lines
        /// remove the installer and the batch file itself (%0).
        /// </summary>
        private const string UpdateBatchTemplate = @"
            cd {4}
            {5}
            call {0} {1}
            start """" ""{2}"" ""{3}""
            del {0}
            del %0";

        /// <summary>
        /// Runs an msiexec uninstall of a fixed product code with a basic UI, then the same steps
        /// as the other template. The doubled braces are escapes, so string.Format writes single
        /// braces.
        /// </summary>
        private const string MajorUpdateBatchTemplate = @"
            msiexec /qb! /x {{363186F9-ED22-4FF0-8475-376BB2374222}}
            cd {4}
            {5}
            call {0} {1}
            start """" ""{2}"" ""{3}""
            del {0}
            del %0";

        /// <summary>
        /// The single download worker. Its IsBusy flag keeps StartUpdate from starting a second
        /// download, and CancelUpdate sets the flag that DownloadPatch polls.
        /// </summary>
        private readonly BackgroundWorker _downloadWorker;

        /// <summary>
        /// Set by CheckUpdate from the server response and used only in the PatchNotFoundException
        /// message, so it stays null if no check ran first.
        /// </summary>
        private string _newVersion;
        private string _installerPath;

        private string _progressMessage;
        public string ProgressMessage
        {
            get { return _progressMessage; }
            set
            {
                _progressMessage = value;
                OnPropertyChanged("ProgressMessage");
            }
        }

        private int _progressValue;
        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        private DelegateCommand _updateCommand;
        public DelegateCommand UpdateCommand
        {
            get { return _updateCommand; }
            private set
            {
                _updateCommand = value;
                OnPropertyChanged("UpdateCommand");
            }
        }

        private string _projectPathToReopen;
        public string ProjectPathToReopen
        {
            get { return _projectPathToReopen; }
            set
            {
                _projectPathToReopen = value;
                OnPropertyChanged("ProjectPathToReopen");
            }
        }

        #endregion

        #region Ctor and methods

        public Updater()
        {
            _downloadWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _downloadWorker.DoWork += DownloadPatch;
            _downloadWorker.RunWorkerCompleted += OnPatchDownloadComplete;

            UpdateCommand = new DelegateCommand(StartUpdate);
        }

        public void StartUpdate()
        {
            if(_downloadWorker.IsBusy == false)
            {
                _downloadWorker.RunWorkerAsync(this);
            }
        }

        /// <summary>
        /// Only requests cancellation. DownloadPatch stops at its next check, and any partly
        /// written file stays in the patch folder.
        /// </summary>
        public void CancelUpdate()
        {
            _downloadWorker.CancelAsync();
        }

        /// <summary>
        /// Sprawdza w tle dostępność aktualizacji.
        /// </summary>
        public void CheckUpdateAsync(Action<bool> successCallback, Action<Exception> errorCallback)
        {
            // Each call makes a fresh worker, so checks do not touch the download worker. The
            // callbacks run in RunWorkerCompleted.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate(object sender, DoWorkEventArgs args)
                {
                    args.Result = CheckUpdate();
                };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs args)
                {
                    // Any exception from CheckUpdate, such as a timeout or a version part that is
                    // not a number, arrives here instead of reaching the success callback.
                    if (args.Error != null)
                    {
                        if (errorCallback != null)
                        {
                            errorCallback(args.Error);
                        }
                    }
                    else
                    {
                        if (successCallback != null)
                            successCallback((args.Result as bool?) == true);
                    }
                };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Sprawdza dostępność aktualizacji.
        /// </summary>
        public object CheckUpdate()
        {
            // The body is the system description encoded as UTF-8, sent as a form post with a 15
            // second timeout. The whole response body is taken as the newest version string.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Properties.Resources.NewestVersionURL);
            request.Timeout = 15000;

            byte[] systemSpecBytes = Encoding.UTF8.GetBytes(DataAcquisition.GetSystemSpecs());

            // Set the Method property of the request to POST.
            request.Method = "POST";
            // Set the ContentType property of the WebRequest.
            request.ContentType = "application/x-www-form-urlencoded";
            // Set the ContentLength property of the WebRequest.
            request.ContentLength = systemSpecBytes.Length;

            using (Stream dataStream = request.GetRequestStream())
            {
                dataStream.Write(systemSpecBytes, 0, systemSpecBytes.Length);
            }

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();

            using (Stream dataStream = response.GetResponseStream())
            {
                StreamReader reader = new StreamReader(dataStream);
                _newVersion = reader.ReadToEnd();
            }

            return IsNewVersion(_newVersion, App.ProductVersion);
        }

        private void OnPatchDownloadComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled worker has no Result to read.
            if (e.Cancelled) return;
            // After the early return only runs that were not cancelled reach here, and
            // DownloadPatch sets a DownloadResult on every such path, including its catch.
            DownloadResult result = (DownloadResult)e.Result;
            if (result.Success == false)
            {
                if (e.Cancelled == false)
                {
                    ServiceLocator.Current.GetInstance<IDialogService>().ShowDialog(new ErrorDialogViewModel
                    {
                        DetailedMessage = "Nie udało się pobrać aktualizacji. Ponowna próba zostanie podjęta przy następnym uruchomieniu programu. \n\nMożesz również pobrać najnowszą wersję z witryny www.downloads.example.",
                        ErrorMessage = "Błąd pobierania"
                    });
                }
            }
            else
            {
                _installerPath = result.DownloadPath;
                RunUpdate();
            }
        }

        // Starts when a background worker is created.
        private void DownloadPatch(object sender, DoWorkEventArgs e)
        {
            try
            {
                var directory = Path.Combine(Forms.Application.UserAppDataPath, "patch");

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                ProgressMessage = "Pobieranie aktualizacji.";

                // The current product version fills the URL template, and a 30 second timeout
                // applies. Exceptions from GetResponse are caught below and end as a failed
                // result.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(Properties.Resources.UpdateURL, App.ProductVersion));
                request.Timeout = 30000;

                var response = (HttpWebResponse)request.GetResponse();

                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    e.Result = new DownloadResult { Success = false, FailureReason = new PatchNotFoundException(App.ProductVersion, _newVersion) };
                    return;
                }

                using (Stream responseStream = response.GetResponseStream())
                {
                    // The name comes from the Content-Disposition header, so attachment;
                    // filename="patch.msp" gives patch.msp. Path.GetFileName drops any folder
                    // parts, so the file lands in the patch folder. A missing header or a missing
                    // filename= throws and ends in the catch.
                    string fileName = Path.GetFileName(response.Headers["Content-Disposition"].Split(new[] { "filename=" }, StringSplitOptions.None)[1].Trim('"'));
                    if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                    {
                        throw new InvalidDataException("Invalid patch file name.");
                    }
                    directory += "\\" + fileName;

                    // Checked before the file is created, so a cancel at this point leaves no file
                    // behind.
                    if (_downloadWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        e.Result = new DownloadResult
                        {
                            Success = false
                        };
                        return;
                    }

                    using (Stream fileStream = new FileStream(directory, FileMode.Create))
                    {
                        byte[] buffer = new byte[4096];
                        int bytes;
                        // Progress needs the total size, so a missing or non-numeric
                        // Content-Length throws and the download fails through the catch.
                        int fileLength = int.Parse(response.Headers["Content-Length"]);
                        int bytesTotal = 0;

                        // With a Content-Length of 8192, the first 4096-byte chunk gives (int)(95
                        // × 0.5) + 5 = 52, and the value reaches 100 when all bytes have arrived.
                        while ((bytes = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fileStream.Write(buffer, 0, bytes);
                            bytesTotal += bytes;

                            // Setting e.Cancel makes the completion handler see Cancelled and
                            // return early.
                            if (_downloadWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                e.Result = new DownloadResult
                                {
                                    Success = false
                                };
                                return;
                            }

                            // 95% dotyczy głównie pobierania i jest szacowany z parametrów rozmiaru pliku i rozmiaru pobieranego bloku danych
                            ProgressValue = (int)((95.0) * (((double)bytesTotal) / fileLength)) + 5;
                        }
                    }
                    e.Result = new DownloadResult
                    {
                        DownloadPath = directory,
                        Success = true
                    };
                }
            }
            catch (Exception ex)
            {
                // Every failure becomes a result instead of a worker error, so the completion
                // handler can read Result without it throwing.
                e.Result = new DownloadResult
                {
                    Success = false,
                    FailureReason = ex
                };
            }
        }

        public class PatchNotFoundException : Exception
        {
            public PatchNotFoundException(string userVersion, string newVersion)
                : base("Using version " + userVersion + " ; trying to download version "+ newVersion)
            {
                
            }
        }

        /// <summary>
        /// Carries the outcome from DownloadPatch to OnPatchDownloadComplete through e.Result.
        /// DownloadPath is set only when Success is true.
        /// </summary>
        private class DownloadResult
        {
            public string DownloadPath;
            public bool Success;
            public Exception FailureReason;
        }

        /// <summary>
        /// Compares dot-separated integer parts from left to right. 1.2.10 against 1.2.9 is true at
        /// the third part, and 1.2.1 against 1.2 is true because the current version runs out of
        /// parts. 1.2 against 1.2.1, and equal versions, give false. A part that is not an integer
        /// throws FormatException.
        /// </summary>
        static bool IsNewVersion(string newVersion, string currentVersion)
        {
            var newVersionParts = newVersion.Split('.');
            var oldVersionParts = currentVersion.Split('.');

            for (int i = 0; i < newVersionParts.Length; ++i)
            {
                if (oldVersionParts.Length == i)
                {
                    return true;
                }

                var oldVersionValue = int.Parse(oldVersionParts[i]);
                var newVersionValue = int.Parse(newVersionParts[i]);

                if (newVersionValue > oldVersionValue)
                {
                    return true;
                }
                if (newVersionValue < oldVersionValue)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Subscribes before calling Shutdown, so ApplyPatch runs during the Exit event while the
        /// application is closing.
        /// </summary>
        private void RunUpdate()
        {
            Application currentApp = Application.Current;
            currentApp.Exit += OnApplicationExit;
            currentApp.Shutdown();
        }

        /// <summary>
        /// Errors are shown with their stack trace and not rethrown, so shutdown goes on even if
        /// the batch file could not be written or started.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            try
            {
                ApplyPatch();
            }
            catch (Exception ex)
            {
                Forms.MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void ApplyPatch()
        {
            string directory = Path.GetDirectoryName(_installerPath);

            var fileName = directory + @"/updateBat.bat";
            StreamWriter file = File.CreateText(fileName);
            
            // An .msi file uses the template that first uninstalls the installed product. Both
            // .msi and .msp get the /passive switch, and any other file runs with no switch.
            var isMajorUpdate = Path.GetExtension(_installerPath) == ".msi";
            var isMsi = Path.GetExtension(_installerPath) == ".msi" || Path.GetExtension(_installerPath) == ".msp";

            // The arguments fill slots {0} to {5} in order. The drive root loses its trailing
            // backslash, so C:\ becomes C:.
            file.Write(isMajorUpdate ? MajorUpdateBatchTemplate : UpdateBatchTemplate, Path.GetFileName(_installerPath), isMsi ? "/passive" : "", Forms.Application.ExecutablePath, ProjectPathToReopen, Path.GetDirectoryName(_installerPath), Path.GetPathRoot(_installerPath).TrimEnd('\\'));
            file.Close();

            // Runs the batch file without a console window, and this process does not wait for it.
            ProcessStartInfo info = new ProcessStartInfo(fileName)
            {
                CreateNoWindow = true,
                UseShellExecute = false
            };
            Process.Start(info);
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
