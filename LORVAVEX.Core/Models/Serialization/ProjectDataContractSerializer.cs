/*
 * Saves and loads Project objects as two-layer XML: an outer ProjectFile whose string members hold
 * the project XML, the XML of the user trait list and the writing application's version.
 * SaveToFile runs Serialize into memory and stores the result as the single entry of a zip
 * archive. LoadFromFile accepts such an archive or bare XML, reads the ProjectFile and hands it to
 * Deserialize. Deserialize fills a proxy trait registry, which the data contract surrogate was
 * built with, from meta traits and the file's own traits before the project string is read. File
 * and serialization errors become localized error dialogs queued on a dispatcher; autosave
 * failures are dropped, and load errors are rethrown when no dialog service is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using Ionic.Zip;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Core.Properties;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models.Serialization
{
    /// <summary>
    /// Exposed through MEF as the IProjectPersistenceProvider; one instance keeps three serializers
    /// and one surrogate whose token, version and rename table are overwritten by each Serialize or
    /// Deserialize call, so all calls on an instance share that state.
    /// </summary>
    [Export(typeof(IProjectPersistenceProvider))]
    public class ProjectDataContractSerializer : IProjectPersistenceProvider
    {
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Handles the Project graph, knowing every extra type gathered in the constructor and
        /// passing each object through the surrogate.
        /// </summary>
        private readonly DataContractSerializer _serializer4Project;
        /// <summary>
        /// Handles the user trait list, with StaticTrait as the only known concrete type.
        /// </summary>
        private readonly DataContractSerializer _serializer4Traits;
        /// <summary>
        /// Handles only the outer ProjectFile wrapper, whose members are plain strings.
        /// </summary>
        private readonly DataContractSerializer _finalFileSerializer;
        /// <summary>
        /// Lookup source for the surrogate; its dictionary is cleared and refilled on each
        /// Deserialize.
        /// </summary>
        private readonly ProxyTraitRegistry _proxyTraitRegistry;
        private ProjectDataContractSurrogate _dataContractSurrogate;

        /// <summary>
        /// Passing null makes the main constructor resolve the trait registry from the service
        /// locator.
        /// </summary>
        public ProjectDataContractSerializer()
            : this(null)
        { }

        public ProjectDataContractSerializer(ITraitRegistry traitRegistry = null, IEnumerable<Type> additionalKnownTypes = null)
        {
            // A missing registry is resolved through ServiceLocator.Current, so the locator must
            // be configured before this serializer is created.
            if (traitRegistry == null)
            {
                traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
            }

            var empty = Enumerable.Empty<Type>().ToArray();

            _dialogService = ServiceLocator.Current.GetInstance<IDialogService>();

            // Context types of every panel info of every registered provider are added as known
            // types, so panel contexts stored in a project can be written and read back.
            var panelProviders = ServiceLocator.Current.GetAllInstances<IPanelProvider>();
            var panelContextTypes = new List<Type>();
            if (panelProviders != null)
            {
                panelContextTypes.AddRange(panelProviders.SelectMany(v => v.PanelInfos, (v, k) => k.ContextType));
            }

            // Value types of all registered traits, each listed once.
            var traitTypes = traitRegistry.Traits.ToList().Select(x => x.ValueType).Distinct();
            var groupingTypes = traitRegistry.StudentGroupings.Select(x => x.GetType()).Distinct();

            Type[] coreTypes = { typeof(List<Student>), typeof(IDWrapper) };
            additionalKnownTypes = additionalKnownTypes ?? empty;

            //dozwolone typy obliczanych miar
            var stats = ServiceLocator.Current.GetAllInstances<IDescriptiveStatistics>();
            var statsTypes = stats == null ? new List<Type>() : stats.SelectMany(ds => ds.GetPossibleTypes);
            //typy miar
            var measures = ServiceLocator.Current.GetAllInstances<IGroupMeasure>();
            var measuresTypes = measures == null ? new List<Type>() : measures.Select(gm => gm.GetType());

            // Union of all sources; these known types let the project serializer handle objects
            // whose runtime types differ from the declared member types. Duplicates across sources
            // are not removed here.
            var knownTypes = coreTypes
                .Concat(traitTypes)
                .Concat(groupingTypes)
                .Concat(panelContextTypes)
                .Concat(additionalKnownTypes)
                .Concat(statsTypes)
                .Concat(measuresTypes);

            _proxyTraitRegistry = new ProxyTraitRegistry(traitRegistry);
            _dataContractSurrogate = new ProjectDataContractSurrogate(_proxyTraitRegistry);

            // No limit on object graph size, extension data kept, object references not preserved
            // (an object reached twice is written twice), and the surrogate applied to every
            // object.
            _serializer4Project = new DataContractSerializer(typeof(Project), knownTypes, int.MaxValue, false, false, _dataContractSurrogate);
            _serializer4Traits = new DataContractSerializer(typeof(List<IStaticTrait>), new[] { typeof(StaticTrait) });
            _finalFileSerializer = new DataContractSerializer(typeof(ProjectFile));
        }

        /// <summary>
        /// Error reporting for SaveToFile: autosaves show nothing; otherwise the dialog is queued
        /// with BeginInvoke on the given dispatcher, or the calling thread's, so the caller does
        /// not wait for it.
        /// </summary>
        private void HandleException(Dispatcher dispatcher, string errorMessage, string detailedMessage, bool isAutoSave)
        {
            if (isAutoSave)
                return;

            if (dispatcher == null)
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }
            dispatcher.BeginInvoke(new Action(() =>
            {
                _dialogService.ShowDialog(new ErrorDialogViewModel
                {
                    ErrorMessage = errorMessage,
                    DetailedMessage = detailedMessage
                });
            }));
        }

        /// <summary>
        /// Zapisuje projekt do pliku
        /// </summary>
        /// <param name="project">obiekt projektu do serializacji</param>
        /// <param name="filename">nazwa pliku z rozszerzeniem</param>
        /// <param name="token">Token do anulowania</param>
        /// <param name="dispatcher">(opcjonalne) Aplikacyjny dispatcher wątku - jeśli nie zostanie obsłużony przyjmuję bieżący wątek</param>
        /// <param name="isAutosave">(opcjonalne) Jeśli true - wyjątki nie są sygnalizowane, plik trzeba zapisać we własnym zakresie</param>
        /// <returns>True jeśli zapis zakończył się powodzeniem, w przeciwnym przypadku false</returns>
        public bool SaveToFile(Project project, string filename, CancellationToken token, Dispatcher dispatcher, bool isAutosave)
        {

            // This dispatcher is the one error dialogs are queued on.
            if (dispatcher == null)
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }

            Stream tempFile = null;
            try
            {
                // The project is serialized into memory first, so a serialization failure happens
                // before any directory or file is created.
                using (var zipFile = new ZipFile())
                {
                    tempFile = new MemoryStream();
                    Serialize(project, tempFile, token);

                    // The entry name is not checked on load, which reads whatever single entry the
                    // archive holds.
                    zipFile.AddEntry("project", tempFile);
                    tempFile.Flush();
                    tempFile.Position = 0;// Required for the saver (at least in .NET 3.5)

                    // A null filename gives a null directory path, which CreateDirectory rejects
                    // with ArgumentNullException, reported as an empty path; an existing directory
                    // is left as is.
                    var dirPath = Path.GetDirectoryName(filename);
                    Directory.CreateDirectory(dirPath);
                    //throws unathorized access
                    zipFile.Save(filename);
                    // True only once the archive is written; every handled failure falls through
                    // to return false.
                    return true;

                }
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException and ArgumentOutOfRangeException derive from
                // ArgumentException, and the file, directory and path-length exceptions derive
                // from IOException, so these catches stay ahead of their base types to keep their
                // own messages. Exceptions of other types, including those from Serialize, reach
                // the caller.
                HandleException(dispatcher, Resources.EmptyPath, Resources.WriteEmptyPathMsg, isAutosave);
            }
            catch (ArgumentOutOfRangeException)
            {
                HandleException(dispatcher, Resources.OutOfRange, Resources.WriteOutOfRangeMsg, isAutosave);
            }
            catch (ArgumentException)
            {
                HandleException(dispatcher, Resources.WriteWrongPath, Resources.WriteWrongPathMsg, isAutosave);
            }
            catch (NotSupportedException)
            {
                HandleException(dispatcher, Resources.ExternalDevice, Resources.ExternalDeviceMsg, isAutosave);
            }
            catch (SecurityException)
            {
                HandleException(dispatcher, Resources.NoPermission, Resources.NoPermissionMsg, isAutosave);
            }
            catch (UnauthorizedAccessException)
            {
                HandleException(dispatcher, Resources.NoPermission, Resources.NoPermissionMsg, isAutosave);
            }
            catch (FileNotFoundException)
            {
                HandleException(dispatcher, Resources.PathNotFound, Resources.PathNotFoundMsg, isAutosave);
            }
            catch (DirectoryNotFoundException)
            {
                HandleException(dispatcher, Resources.PathNotFound, Resources.PathNotFoundMsg, isAutosave);
            }
            catch (PathTooLongException)
            {
                HandleException(dispatcher, Resources.PathTooLong, Resources.PathTooLongMsg, isAutosave);
            }
            catch (IOException)
            {
                HandleException(dispatcher, Resources.WriteError, Resources.WriteErrorMsg, isAutosave);
            }
            finally
            {
                // Closed only here, after Save, because the zip entry reads from this stream while
                // the archive is written.
                if (tempFile != null)
                    tempFile.Close();
            }

            return false;
        }

        /// <summary>
        /// Odczytuje projekt z pliku
        /// </summary>
        /// <param name="filename">nazwa pliku z rozszerzeniem</param>
        /// <param name="token">Token do anulowania</param>
        /// <param name="dispatcher">(opcjonalne) Aplikacyjny dispatcher wątku - jeśli nie zostanie obsłużony przyjmuję bieżący wątek</param>
        /// <returns>Odczytany projekt, lub null jeśli odczyt się nie powiódł</returns>
        public Project LoadFromFile(string filename, CancellationToken token, Dispatcher dispatcher = null)
        {
            // Stays null unless deserialization returns, so every handled error ends with a null
            // result.
            Project project = null;
            // Declared outside the try so the SerializationException handler can compare its
            // Version with the running application's.
            ProjectFile pfile = null;
            Stream tempFile = null;
            if (dispatcher == null)
            {
                dispatcher = Dispatcher.CurrentDispatcher;
            }

            try
            {
                //unzip
                try
                {
                    // A file that is not a zip archive makes ZipFile.Read throw ZipException and
                    // is then opened as plain XML; an archive must hold exactly one entry,
                    // otherwise Single throws InvalidOperationException, which no handler below
                    // catches.
                    using (var zipFile = ZipFile.Read(filename))
                    {
                        //Odzip
                        tempFile = new MemoryStream();
                        zipFile.Select(e => e).Single().Extract(tempFile);
                    }
                }
                catch (ZipException)
                {
                    //zwykły xml
                    tempFile = new FileStream(filename, FileMode.Open, FileAccess.Read);
                }

                // Rewinds the MemoryStream that Extract left at its end; for the FileStream this
                // is already the start.
                tempFile.Position = 0;

                //plik finalny
                pfile = (ProjectFile)_finalFileSerializer.ReadObject(tempFile);
                //projekt jako XML
                project = Deserialize(tempFile, pfile, token);
                //przypisanie filename
                project.Filename = filename;
                tempFile.Dispose();
            }
            catch (ArgumentNullException)
            {
                // Every handler below follows one pattern: with a dialog service it queues a
                // localized error dialog on the dispatcher and the method returns null; without
                // one it rethrows the exception unchanged.
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.EmptyPath,
                            DetailedMessage = Resources.ReadEmptyPathMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.OutOfRange,
                            DetailedMessage = Resources.ReadOutOfRangeMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (ArgumentException)
            {
                if (_dialogService != null)
                {
                    // Besides path errors, this also receives the ArgumentException that
                    // Dictionary.Add throws in Deserialize for a repeated trait ID.
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.ReadWrongPath,
                            DetailedMessage = Resources.ReadWrongPathMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (NotSupportedException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.ExternalDevice,
                            DetailedMessage = Resources.ExternalDeviceMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (SecurityException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.NoPermission,
                            DetailedMessage = Resources.NoPermissionMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (FileNotFoundException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.PathNotFound,
                            DetailedMessage = Resources.PathNotFoundMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (DirectoryNotFoundException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.PathNotFound,
                            DetailedMessage = Resources.PathNotFoundMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (PathTooLongException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.PathTooLong,
                            DetailedMessage = Resources.PathTooLongMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (IOException)
            {
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.ReadError,
                            DetailedMessage = Resources.ReadErrorMsg
                        });
                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (TargetInvocationException)
            {
                // A TargetInvocationException during loading is reported as a missing trait.
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.TraitNotFound,
                            DetailedMessage = Resources.TraitNotFoundMsg
                        });

                    }));
                }
                else
                {
                    throw;
                }
            }
            catch (XmlException)
            {
                // Malformed XML in either layer, the outer wrapper or the inner strings, ends
                // here.
                if (_dialogService != null)
                {
                    dispatcher.BeginInvoke(new Action(() =>
                    {
                        _dialogService.ShowDialog(new ErrorDialogViewModel
                        {
                            ErrorMessage = Resources.InvalidFile,
                            DetailedMessage = Resources.FileDamagedOrWrongVersion
                        });

                    }));
                }
                else
                {
                    throw;
                }
            }
            //if everything fails, we are still friendly
            catch (SerializationException)
            {
                if (_dialogService != null)
                {
                    var ent = Assembly.GetEntryAssembly();
                    if (ent != null && pfile != null && pfile.Version != null && new System.Version(pfile.Version) > ent.GetName().Version)
                    {
                        dispatcher.BeginInvoke(new Action(() =>
                        {
                            _dialogService.ShowDialog(new ErrorDialogViewModel
                            {
                                ErrorMessage = Resources.InvalidFile,
                                DetailedMessage = string.Format(Resources.WrongVersion, pfile.Version, ent.GetName().Version)
                            });
                        }));

                    }
                    else
                    {
                        dispatcher.BeginInvoke(new Action(() =>
                        {
                            _dialogService.ShowDialog(new ErrorDialogViewModel
                            {
                                ErrorMessage = Resources.InvalidFile,
                                DetailedMessage = Resources.FileDamagedOrWrongVersion
                            });
                        }));
                    }

                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Closes whichever stream was opened, including the FileStream left open when an
                // error struck before Dispose.
                if (tempFile != null)
                    tempFile.Close();
            }

            return project;
        }

        /// <summary>
        /// Produces the XML text of obj as a string; that string becomes a member of ProjectFile,
        /// so the inner XML is stored as escaped text inside the outer document.
        /// </summary>
        private string SerializeToString(DataContractSerializer ser, Object obj)
        {
            using (var writer = new StringWriter())
            using (var xmlw = new XmlTextWriter(writer))
            {
                ser.WriteObject(xmlw, obj);
                return writer.ToString();

            }
        }
        /// <summary>
        /// Reads a string written by SerializeToString; the cast throws InvalidCastException if the
        /// root object is not a T.
        /// </summary>
        private T DeserializeFromString<T>(DataContractSerializer ser, string xml)
        {

            var sr = new StringReader(xml);
            var xmlr = XmlReader.Create(sr);
            return (T)ser.ReadObject(xmlr);
        }

        public void Serialize(Project project, Stream stream, CancellationToken token)
        {
            // Set before either serializer runs, so the surrogate sees this call's token while
            // writing the project.
            _dataContractSurrogate.CancellationToken = token;

            // Only user traits that the project itself uses are stored in the file.
            var traits = GetTraitsToSerialize(project, project.UserTraits);

            // GetEntryAssembly can return null, for example when the code is loaded from unmanaged
            // code, so a default version is used.
            string curVersion = "1.0.0";
            var ent = Assembly.GetEntryAssembly();
            if (ent != null)
            {
                curVersion = ent.GetName().Version.ToString();
            }
            // Project and trait list are each turned into an XML string first; only the wrapper
            // holding both and the version is written to the stream.
            var pfile = new ProjectFile
            {
                Project = SerializeToString(_serializer4Project, project),
                UserTraits = SerializeToString(_serializer4Traits, traits),
                Version = curVersion
            };

            _finalFileSerializer.WriteObject(stream, pfile);
            _dataContractSurrogate.IsCancellationTokenSet = false;

        }

        /// <summary>
        /// Keeps the user traits that also appear among the project's traits, in userTraits order,
        /// duplicates included, compared with IStaticTrait's own equality. Example: user traits A,
        /// B, C and project traits B, C, D give [B, C].
        /// </summary>
        static List<IStaticTrait> GetTraitsToSerialize(Project project, IEnumerable<IStaticTrait> userTraits)
        {
            //definicje cech w projekcie
            var projTraits = new HashSet<IStaticTrait>(project.GetAllTraits());
            //cechy wpisane przez użytkownika, których nie ma w definicjach
            //- tylko takie trzeba serializować
            return userTraits.Where(projTraits.Contains).ToList();
        }

        /// <summary>
        /// Outer document of a project file; its three strings are separate XML documents or a
        /// version text.
        /// </summary>
        [DataContract]
        public class ProjectFile
        {
            [DataMember]
            public string UserTraits { get; set; }
            [DataMember]
            public string Project { get; set; }
            [DataMember]
            public string Version { get; set; }
            [OnDeserialized]
            public void OnDeserialized(StreamingContext sc)
            {
                // A file written without a Version element is treated as version 1.0.0.
                Version = Version ?? "1.0.0";
            }
        }

        /// <summary>
        /// Rebuilds a Project from an already read ProjectFile: trait list first, then surrogate
        /// settings and proxy registry, then the project string. The registry must be filled before
        /// the project string is read, because the surrogate was built over it.
        /// </summary>
        public Project Deserialize(Stream stream, ProjectFile pfile, CancellationToken token)
        {
            var staticTraits = DeserializeFromString<List<IStaticTrait>>(_serializer4Traits, pfile.UserTraits);

            // Set only for a non-empty version; otherwise the surrogate keeps whatever version an
            // earlier call left.
            if (!string.IsNullOrEmpty(pfile.Version))
            {
                 _dataContractSurrogate.ProjectFileVersion = new Version(pfile.Version);
            }

            _dataContractSurrogate.CancellationToken = token;
            // Trait ID renames keyed by old ID, each tagged with version 1.1.4, rebuilt on each
            // call and handed to the surrogate together with the file version.
            _dataContractSurrogate.RegisteredTraitChanges = new Dictionary<string, TraitChange>
            {
                {"gim.entry_potential", new TraitChange{
                Version = "1.1.4",OldTraitID = "gim.entry_potential", NewTraitID = "mat.entry_potential"}},
                {"sp.entry_potential", new TraitChange{
                Version = "1.1.4",OldTraitID = "sp.entry_potential", NewTraitID = "gim.entry_potential"}}
            };

            // Clearing first keeps traits of a previously loaded file out of this load. Meta
            // traits go in before the file's traits; Add throws ArgumentException on any repeated
            // ID, so IDs must be unique across both sets, and Distinct only removes entries equal
            // to one another.
            _proxyTraitRegistry.Traits.Clear();

            var metaTraits = ServiceLocator.Current.GetAllInstances<IMetaTrait>();
            if (metaTraits != null)
            {
                foreach (var t in metaTraits)
                {
                    _proxyTraitRegistry.Traits.Add(t.ID, t);
                }
            }

            foreach (var t2 in staticTraits.Distinct())
            {
                _proxyTraitRegistry.Traits.Add(t2.ID, t2);
            }

            // Plain text rewrite of type prefixes over the whole project XML before it is read, so
            // types written under the left-hand names resolve to the right-hand ones. Example:
            // LORVAVEX.Panels.Table.Foo becomes LORVAVEX.Panels.Other.Foo; with no trailing dot in
            // the second pattern, LORVAVEX.Panels.TableX becomes LORVAVEX.Panels.OtherX, and any
            // other text containing these strings changes too.
            pfile.Project = pfile.Project.Replace("LORVAVEX.Modules.Gimnazjum.Graphs.", "LORVAVEX.Common.Graph.");
            pfile.Project = pfile.Project.Replace("LORVAVEX.Panels.Table", "LORVAVEX.Panels.Other");

            var project = DeserializeFromString<Project>(_serializer4Project, pfile.Project);
            // The project receives the full trait list read from the file.
            project.UserTraits = staticTraits;
            _dataContractSurrogate.IsCancellationTokenSet = false;

            return project;

        }

        /// <summary>
        /// Trait registry used during deserialization: lookups by ID check the local dictionary,
        /// then the wrapped registry; groupings and categories come from the wrapped registry, and
        /// listing traits is not supported.
        /// </summary>
        private class ProxyTraitRegistry : ITraitRegistry
        {
            private readonly ITraitRegistry _fallback;

            public ProxyTraitRegistry(ITraitRegistry fallback)
            {
                _fallback = fallback;
                Traits = new Dictionary<string, ITrait>();
            }

            public Dictionary<string, ITrait> Traits { get; set; }

            public ITrait this[string traitID]
            {
                get
                {
                    ITrait t = null;
                    if(Traits!=null)
                        Traits.TryGetValue(traitID, out t);
                    // An ID found locally wins, so a trait stored in the file takes precedence
                    // over a registered trait with the same ID; otherwise the wrapped registry's
                    // indexer decides.
                    return t ?? _fallback[traitID];
                }
            }

            /// <summary>
            /// Callers typed as the class see the public dictionary instead, but code going through
            /// ITraitRegistry gets NotSupportedException.
            /// </summary>
            IEnumerable<ITrait> ITraitRegistry.Traits
            {
                get { throw new NotSupportedException(); }
            }

            public IEnumerable<IStaticTrait> StaticTraits
            {
                get { throw new NotSupportedException(); }
            }

            public IEnumerable<IStudentGrouping> StudentGroupings 
            {
                get { return _fallback.StudentGroupings; }
            }

            public IEnumerable<TraitCategory> TraitCategories {
                get { return _fallback.TraitCategories; }
            }
        }
        /// <summary>
        /// One trait ID rename with the version it is tagged with; the strings are marked as not to
        /// be localized.
        /// </summary>
        public struct TraitChange
        {
            [Localizable(false)]
            public string Version;
            [Localizable(false)]
            public string OldTraitID;
            [Localizable(false)]
            public string NewTraitID;
        }
    }
}
