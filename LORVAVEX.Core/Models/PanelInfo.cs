/*
 * Holds the descriptive data for one kind of panel: display text, icon and screen image paths,
 * category, an optional exam level, a free parameter and tag, and two factory delegates. One
 * delegate builds a PanelModel, and the other builds a WPF UserControl for a given PanelModel.
 * Each setter skips equal values and otherwise stores the value and raises PropertyChanged with
 * the property's name, so bound views refresh only on real changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using LORVAVEX.Core.Annotations;
using static LORVAVEX.Core.Models.Exam;

namespace LORVAVEX.Core.Models {
	public class PanelInfo : INotifyPropertyChanged {
		private string _treeIconSource;
		private string name;
		private string description;
		private Type contextType;
		/// <summary>
		/// Its PanelModel result has the same type as the argument that createControl takes.
		/// </summary>
		private Func<PanelModel> createContext;
		private Func<PanelModel, UserControl> createControl;
		private string iconSource;
		private string screenImageSource;
		private Category category;
		private object parameter;
		private ExamLevel? level;
		private string tag;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name {
			get { return name; }
			set {
				if (String.Equals(name, value)) return;

				name = value;
				OnPropertyChanged("Name");
			}
		}

		public string Description {
			get { return description; }
			set {
				if (String.Equals(description, value)) return;

				description = value;
				OnPropertyChanged("Description");
			}
		}

		public Type ContextType {
			get { return contextType; }
			set {
				if (contextType == value) return;

				contextType = value;
				OnPropertyChanged("ContextType");
			}
		}

		public Func<PanelModel> CreateContext {
			get { return createContext; }
			set {
				// Delegates compare by target and invocation list, not by what the code does.
				if (createContext == value) return;

				createContext = value;
				OnPropertyChanged("CreateContext");
			}
		}

		public Func<PanelModel, UserControl> CreateControl {
			get { return createControl; }
			set {
				if (createControl == value) return;

				createControl = value;
				OnPropertyChanged("CreateControl");
			}
		}

		[Localizable(false)]
		public string IconSource {
			get { return iconSource; }
			set {
				if (String.Equals(iconSource, value)) return;

				iconSource = value;
				OnPropertyChanged("IconSource");
			}
		}

		[Localizable(false)]
		public string ScreenImageSource {
			get { return screenImageSource; }
			set {
				if (String.Equals(screenImageSource, value)) return;

				screenImageSource = value;
				OnPropertyChanged("ScreenImageSource");
			}
		}

		/// <summary>
		/// Zrodlo ikony dla drzewa.
		/// </summary>
		[Localizable(false)]
		public string TreeIconSource {
			get { return _treeIconSource; }
			set {
				// Unlike the other setters, this one raises PropertyChanged on every assignment,
				// even when the value is unchanged.
				_treeIconSource = value;
				OnPropertyChanged("TreeIconSource");
			}
		}

		public Category Category {
			get { return category; }
			set {
				if (category == value) return;

				category = value;
				OnPropertyChanged("Category");
			}
		}

		public object Parameter {
			get { return parameter; }
			set {
				// The static object.Equals is true when both are null and false when only one is
				// null. Otherwise it calls the stored value's own Equals, so two boxed 3s compare
				// equal where reference comparison would not.
				if (Equals(parameter, value)) return;
				parameter = value;
				OnPropertyChanged("Parameter");
			}
		}

		public ExamLevel? Level {
			get { return level; }
			set {
				// Lifted nullable comparison: null equals null but never a value, so going from no
				// level to any level raises Level.
				if (level == value) return;
				level = value;
				OnPropertyChanged("Level");
			}
		}

		[Localizable(false)]
		public string Tag {
			get { return tag; }
			set {
				if (String.Equals(tag, value)) return;
				tag = value;
				OnPropertyChanged("Tag");
			}
		}

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged(string propertyName) {
			// Copying the event to a local first means a handler removed between the check and the
			// call can't leave a null to invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
