/*
 * Base for each saved analysis panel. It keeps the name, notes, identity, preview image and
 * tree-display settings that the data contract serializer stores, and it turns property changes
 * into PanelSettingsChangedEvent messages published through the Prism event aggregator. A new
 * instance gets a fresh Guid, a default name, an empty ShortDescription and the Gim level. A
 * deserialized one gets Gim before its members are read, "" for a missing ShortDescription, and a
 * BitmapImage decoded from TempBitmapInString. Both paths end in Init, which attaches the
 * publishing handler, so assignments made before it publish nothing. Subclasses supply PanelInfo
 * and Clone.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using LORVAVEX.Core.Messages;
using static LORVAVEX.Core.Models.Exam;
using LORVAVEX.Core.Properties;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models {
    /// <summary>
    /// IsReference = true writes a shared instance once and refers to it elsewhere, so shared
    /// references and cycles survive a round trip.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class PanelModel : IModel {
        private string name;
        private string notes;
        private PanelModelGroup folder;
        private Guid guid;
        private string tempBitmapInString;
        private BitmapImage tempBitmap;
        private string shortDescription;
        private string _treeLevelIconPath;
        private bool _treeLevelIconVisibility;
        private ExamLevel? level;
        private bool _shouldBeDisplayedInPresenterMode;

        protected PanelModel() {
            Guid = Guid.NewGuid();

            Name = Resources.PanelModel_PanelModel_Nowa_analiza;
            ShortDescription = "";
            Level = ExamLevel.Gim;

            // Init runs after the defaults, so those assignments find no handler attached and
            // publish no settings-changed message.
            Init();
        }

        public abstract PanelInfo PanelInfo { get; }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context) {
            // The serializer does not run the constructor, so this sets the default before members
            // are read. A stored Level then overwrites it, while a file without Level keeps Gim.
            Level = ExamLevel.Gim;
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext sc) {
            // Files without ShortDescription leave it null, and "" matches the default that new
            // panels get.
            ShortDescription = ShortDescription ?? "";

            PrepareTempBitmap();

            // Needed here because the constructor did not run. Calling it last keeps the restores
            // above from publishing.
            Init();
        }

        [DataMember]
        public string Name {
            get {
                return name;
            }
            set {
                if (string.Equals(name, value)) {
                    return;
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember(IsRequired = false)]
        public string Notes {
            get {
                return notes;
            }
            set {
                if (string.Equals(notes, value)) {
                    return;
                }

                notes = value;
                OnPropertyChanged("Notes");
            }
        }

        /// <summary>
        /// Folder has no DataMember, so it is null after deserialization.
        /// </summary>
        public PanelModelGroup Folder {
            get {
                return folder;
            }
            set {
                if (folder == value) {
                    return;
                }

                folder = value;
                OnPropertyChanged("Folder");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public Guid Guid {
            get {
                return guid;
            }
            set {
                if (guid == value) {
                    return;
                }

                guid = value;
                OnPropertyChanged("Guid");
            }
        }

        /// <summary>
        /// Stored Base64 form of the preview image. TempBitmap is rebuilt from it only in
        /// PrepareTempBitmap, so setting this later does not refresh TempBitmap.
        /// </summary>
        [DataMember]
        public string TempBitmapInString {
            get {
                return tempBitmapInString;
            }
            set {
                if (string.Equals(tempBitmapInString, value)) {
                    return;
                }

                tempBitmapInString = value;
                OnPropertyChanged("TempBitmapInString");
            }
        }

        public BitmapImage TempBitmap {
            get {
                return tempBitmap;
            }
            set {
                if (tempBitmap == value) {
                    return;
                }

                tempBitmap = value;
                OnPropertyChanged("TempBitmap");
            }
        }

        public abstract object Clone();

        [DataMember]
        public string ShortDescription {
            get {
                return shortDescription;
            }
            set {
                if (string.Equals(shortDescription, value)) {
                    return;
                }

                shortDescription = value;
                OnPropertyChanged("ShortDescription");
            }
        }

        /// <summary>
        /// Gets or sets the path to tree level icon.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        [DataMember]
        public string TreeLevelIconPath {
            get {
                return _treeLevelIconPath;
            }
            set {
                if (string.Equals(_treeLevelIconPath, value)) {
                    return;
                }

                _treeLevelIconPath = value;
                OnPropertyChanged("TreeLevelIconPath");
            }
        }

        /// <summary>
        /// Gets or sets the tree level icon visibility.
        /// </summary>
        /// <value>
        /// The tree level icon visibility.
        /// </value>
        [DataMember]
        public bool TreeLevelIconVisibility {
            get {
                return _treeLevelIconVisibility;
            }
            set {
                if (_treeLevelIconVisibility == value) {
                    return;
                }

                _treeLevelIconVisibility = value;
                OnPropertyChanged("TreeLevelIconVisibility");
            }
        }


        [DataMember]
        public ExamLevel? Level {
            get {
                return level;
            }
            set {
                if (level == value) {
                    return;
                }

                level = value;
                OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Not a DataMember, so it is false after deserialization.
        /// </summary>
        public bool ShouldBeDisplayedInPresenterMode {
            get {
                return _shouldBeDisplayedInPresenterMode;
            }
            set {
                if (_shouldBeDisplayedInPresenterMode == value) {
                    return;
                }

                _shouldBeDisplayedInPresenterMode = value;
                OnPropertyChanged("ShouldBeDisplayedInPresenterMode");
            }
        }

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public BitmapImage GetBitmapImage(byte[] array) {
            using (var ms = new MemoryStream(array)) {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read the whole stream into memory, so the image stays
                // usable after the using block disposes the MemoryStream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        private void PrepareTempBitmap() {
            if (string.IsNullOrEmpty(TempBitmapInString)) {
                return;
            }
            // Text that is not valid Base64 makes FromBase64String throw FormatException, which
            // escapes OnDeserialized and fails the load.
            var bytes = Convert.FromBase64String(TempBitmapInString);
            TempBitmap = GetBitmapImage(bytes);
            // Freezing makes the bitmap read-only, which lets WPF use it from threads other than
            // the one that created it.
            TempBitmap.Freeze();
        }

        private void Init() {
            // Each call adds another handler. Each path calls Init once per object, so each change
            // publishes one message.
            PropertyChanged +=
                delegate(object e, PropertyChangedEventArgs a) {
                    // The aggregator is looked up on every change rather than cached, so it
                    // follows whatever ServiceLocator.Current is at that moment. A null result
                    // skips publishing.
                    var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                    if (eventAggregator == null) {
                        return;
                    }
                    // The message carries this model and the changed property's name; for example,
                    // setting Notes publishes a message whose Name is "Notes".
                    eventAggregator.GetEvent<PanelSettingsChangedEvent>().Publish(new PanelSettingsChangedMsg(this)
                    {
                        Name = a.PropertyName
                    });
                };
        }
    }
}
