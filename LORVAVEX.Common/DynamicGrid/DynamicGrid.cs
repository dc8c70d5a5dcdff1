/*
 * Shows the students of a class, school year, school or project in a templated DataGrid: three
 * read-only property columns come first, then one template column per static trait, bound to the
 * student indexer by trait ID. The grid is built by OnSourceSet, which runs both when the template
 * is applied and when the StudentsSource property is set afterwards. Commands and header context
 * menus add and remove students and traits. They change the model classes, keep the grid and the
 * _columns map in step, and then publish one created or removed message per affected class. Every
 * DynamicGrid receives these messages through the event aggregator and adds or drops its matching
 * column. Paste writes a clipboard table into the cells starting at the current cell.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using EnumTools;
using LORVAVEX.Common.Helpers;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Utils;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Windows.Controls;
using DataFormats = System.Windows.DataFormats;

#endregion

namespace LORVAVEX.Common.DynamicGrid
{
    /// <summary>
    /// PART_DataGrid is fetched in InitializeTemplate. No column is built until that part exists.
    /// </summary>
    [TemplatePart( Name = "PART_AddTrait", Type = typeof (Button) )]
    [TemplatePart( Name = "PART_AddStudent", Type = typeof (Button) )]
    [TemplatePart( Name = "PART_DataGrid", Type = typeof (DataGrid) )]
    public class DynamicGrid : Control
    {
        #region Statyczne

        /// <summary>
        /// Resource strings are read once per type. These two are passed to the message box that
        /// CheckName shows when a trait name or ID is taken.
        /// </summary>
        private static readonly string TraitAlreadyExists = Properties.Resources.TraitAlreadyExists;
        private static readonly string NameReserved = Properties.Resources.NameReserved;

        /// <summary>
        /// Headers of the context menu items built by CreateHeader and
        /// CreateContextMenuForReadOnlyColumns.
        /// </summary>
        private static readonly string AddTraitText = Properties.Resources.AddTraitText;
        private static readonly string RemoveTraitText = Properties.Resources.RemoveTraitText;


        /// <summary>
        /// Texts for the yes/no prompt in AddTraitIfMissing, shown when a cell's class does not
        /// have the column's trait yet.
        /// </summary>
        private static readonly string ClassDoesNotHaveTheTraitYet = Properties.Resources.ClassDoesNotHaveTheTraitYet;

        private static readonly string NoTrait = Properties.Resources.NoTrait;

        #endregion

        #region Pola

        /// <summary>
        /// Resolved through ServiceLocator in the constructor and left null in design mode.
        /// </summary>
        private readonly IDialogService _dialogService;
        private readonly IShellViewModel _shellViewModel;
        private readonly ILooklessControlHelper _looklessControlHelper;
        private readonly ITraitRegistry _traitRegistry;

        /// <summary>
        /// Maps a trait ID to its grid column, for trait columns only; the property columns are not
        /// in it. It stays null until OnSourceSet runs with a non-null source, and the message
        /// handlers check for that. Adding an ID that is already present throws, which is why
        /// columns are added before messages are published.
        /// </summary>
        private Dictionary<string, DataGridColumn> _columns;
        private DataGrid _dataGrid;
        /// <summary>
        /// Built once in the constructor and shared by every trait column header. It is a wrapping
        /// TextBlock bound to Name.
        /// </summary>
        private DataTemplate _headerDataTemplate;

        /// <summary>
        /// Shared by the three read-only property column headers. It offers only the add-trait
        /// item, because those columns carry no trait to remove.
        /// </summary>
        private ContextMenu _readonlyContextMenu;

        /// <summary>
        /// Taken from the event aggregator in SubscribeToEvents. This grid uses the same instances
        /// both to publish and to receive, so it also gets its own messages.
        /// </summary>
        private TraitCreatedEvent _traitCreatedEvent;
        private ShowTraitCreatorEvent _traitCreatorEvent;
        private TraitRemovedEvent _traitRemovedEvent;

        // ReSharper disable InconsistentNaming

        public static readonly DependencyProperty StudentsSourceProperty =
            DependencyProperty.Register( "StudentsSource", typeof (IStudentSource), typeof (DynamicGrid),
                                         new PropertyMetadata( null ) );


        /// <summary>
        /// Starts as Visible, so the control reports loading until OnSourceSet schedules Hidden.
        /// </summary>
        public static readonly DependencyProperty LoadingDataProperty =
            DependencyProperty.Register( "LoadingData", typeof (Visibility), typeof (DynamicGrid),
                                         new PropertyMetadata( Visibility.Visible ) );

        #endregion

        #region Ctor

        /// <summary>
        /// Outside the designer, points the default style key at DynamicGrid, so the theme style
        /// supplies the template that contains PART_DataGrid.
        /// </summary>
        static DynamicGrid()
        {
            if ( DesignerProperties.GetIsInDesignMode( new DependencyObject() ) )
            {
                return;
            }

            DefaultStyleKeyProperty.OverrideMetadata( typeof (DynamicGrid),
                                                      new FrameworkPropertyMetadata( typeof (DynamicGrid) ) );
        }

        /// <summary>
        /// In design mode nothing is set up: the services, commands, header template and
        /// subscriptions all stay null.
        /// </summary>
        public DynamicGrid()
        {
            if ( DesignerProperties.GetIsInDesignMode( new DependencyObject() ) )
            {
                return;
            }

            // The header template and the commands are created before any column or header menu
            // can refer to them; columns are only built later, from OnApplyTemplate.
            CreateHeaderTemplate();

            SubscribeToEvents();

            CreateCommandDelegates();
            // Resolved through ServiceLocator because the control is built with a parameterless
            // constructor.
            _dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
            _shellViewModel = ServiceLocator.Current.GetInstance<IShellViewModel>();
            _traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
            _looklessControlHelper = ServiceLocator.Current.GetInstance<ILooklessControlHelper>();
        }

        #endregion

        #region Właściwości

        /// <summary>
        /// Bound from the template and from the header context menus. RemoveTrait gets the trait as
        /// its command parameter from CreateHeader.
        /// </summary>
        public DelegateCommand AddStudent { get; set; }
        public DelegateCommand AddTrait { get; set; }
        public DelegateCommand<Student> RemoveStudent { get; set; }
        public DelegateCommand<IStaticTrait> RemoveTrait { get; set; }
        public DelegateCommand Paste { get; set; }

        public Visibility LoadingData
        {
            get
            {
                return ( Visibility )GetValue( LoadingDataProperty );
            }
            set
            {
                // Visible gives a wait cursor; any other value sets null, which returns to the
                // default cursor. Mouse.SetCursor changes it at once, and the Cursor property
                // keeps it while the pointer is over the control. This runs only through the CLR
                // setter, as OnSourceSet does, not when the dependency property is set directly.
                Cursor cursor = ( value == Visibility.Visible ? Cursors.Wait : null );
                Mouse.SetCursor( cursor );
                Cursor = cursor;

                SetValue( LoadingDataProperty, value );
            }
        }

        public IStudentSource StudentsSource
        {
            get
            {
                return ( IStudentSource )GetValue( StudentsSourceProperty );
            }
            set
            {
                // Only assignments through this CLR setter rebuild the grid here; the dependency
                // property has no change callback. If the template is not applied yet, _dataGrid
                // is null, and InitializeTemplate calls OnSourceSet later, so either order builds
                // the columns.
                SetValue( StudentsSourceProperty, value );
                if ( _dataGrid != null )
                {
                    OnSourceSet();
                }
            }
        }

        #endregion

        #region Metody

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Must follow base.OnApplyTemplate so that the template's parts exist when
            // PART_DataGrid is looked up.
            InitializeTemplate();
        }

        private void CreateCommandDelegates()
        {
            AddStudent = new DelegateCommand( OnAddStudent );
            AddTrait = new DelegateCommand( OnAddTrait );
            RemoveStudent = new DelegateCommand<Student>( OnRemoveStudent );
            RemoveTrait = new DelegateCommand<IStaticTrait>( OnRemoveTrait );
            Paste = new DelegateCommand( OnPaste );
        }

        /// <summary>
        /// Trait columns hold an IStaticTrait as header content. Property columns hold a resource
        /// string, so for them the result is null, as it is for a null header.
        /// </summary>
        private IStaticTrait GetTraitFromHeader( DataGridColumnHeader header )
        {
            if ( header == null )
            {
                return null;
            }

            return header.Content as IStaticTrait;
        }

        private void OnPaste()
        {
            // Null means the clipboard held nothing the helper could turn into a table, and
            // nothing is pasted.
            DataTable dataTable = ClipboardHelper.ParseClipboardData();
            if ( dataTable == null )
            {
                return;
            }

            // The paste is anchored at the current cell: rows start at its item and columns at its
            // column. When there is no current cell, IndexOf gives -1 and the checks below stop
            // the paste.
            int studentIndex = _dataGrid.Items.IndexOf( _dataGrid.CurrentCell.Item );
            int columnIndex = _dataGrid.Columns.IndexOf( _dataGrid.CurrentColumn );

            if ( studentIndex < 0 )
            {
                return;
            }

            if ( columnIndex < 0 )
            {
                return;
            }

            // The whole table must fit or nothing is pasted. For example, with 3 property and 4
            // trait columns (7 in all), a 3-column table pasted at column index 5 needs 8 columns,
            // so the method returns.
            if ( ( columnIndex + dataTable.Columns.Count ) > _dataGrid.Columns.Count )
            {
                return;
            }

            if ( ( studentIndex + dataTable.Rows.Count ) > _dataGrid.Items.Count )
            {
                return;
            }

            var traitList = new List<IStaticTrait>();
            // Collects the target trait of each pasted column, moving columnIndex along. If any
            // target is a property column, its header yields no trait and the paste is cancelled
            // before anything is written.
            for ( int i = 0; i < dataTable.Columns.Count; i++ )
            {
                IStaticTrait trait = GetTraitFromHeader( _dataGrid.Columns[columnIndex++].Header
                                                             as DataGridColumnHeader );
                if ( trait == null )
                {
                    return;
                }

                traitList.Add( trait );
            }

            int studentIdx = studentIndex;
            // First pass, a dry run: every cell that needs conversion is converted once, so a
            // FormatException stops the paste before any student is changed. Columns whose
            // clipboard type already matches the trait's value type need no conversion and are
            // skipped. A row that is not a Student, such as a new-item placeholder, also stops the
            // paste.
            foreach ( DataRow row in dataTable.Rows )
            {
                var student = _dataGrid.Items[studentIdx++] as Student;
                if ( student == null )
                {
                    return;
                }

                for ( int i = 0; i < traitList.Count; i++ )
                {
                    try
                    {
                        if ( traitList[i].ValueType == dataTable.Columns[i].DataType )
                        {
                            continue;
                        }

                        // The result is thrown away; this call only checks that the text parses
                        // for this student.
                        traitList[i].Convert( row.ItemArray[i].ToString(), student );
                    }
                    catch ( FormatException )
                    {
                        return;
                    }
                }
            }

            // Second pass, the write: it walks the same rows again, now sure that every conversion
            // succeeds.
            studentIdx = studentIndex;
            foreach ( DataRow row in dataTable.Rows )
            {
                var student = _dataGrid.Items[studentIdx++] as Student;
                if ( student == null )
                {
                    return;
                }

                for ( int i = 0; i < traitList.Count; i++ )
                {
                    // Silent, so no prompt appears: if the student's class lacks the trait, it is
                    // added to the whole class with its default value, and a created message is
                    // published before the value is stored.
                    AddTraitIfMissing( traitList[i], student, true );
                    if ( traitList[i].ValueType == dataTable.Columns[i].DataType )
                    {
                        // The clipboard type matches the trait type, so the raw cell value is
                        // stored as it is.
                        student[traitList[i]] = row.ItemArray[i];
                    }
                    else
                    {
                        student[traitList[i]] = traitList[i].Convert( row.ItemArray[i].ToString(), student );
                    }
                }
            }
        }

        private void CreateHeaderTemplate()
        {
            // Built in code so that every trait column can share one wrapping header template.
            var textblock = new FrameworkElementFactory( typeof (TextBlock) );
            textblock.SetBinding( TextBlock.TextProperty, new Binding( "Name" ) );
            textblock.SetValue( TextBlock.TextWrappingProperty, TextWrapping.WrapWithOverflow );
            _headerDataTemplate = new DataTemplate {VisualTree = textblock};
        }

        private void SubscribeToEvents()
        {
            IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _traitCreatedEvent = eventAggregator.GetEvent<TraitCreatedEvent>();
            _traitRemovedEvent = eventAggregator.GetEvent<TraitRemovedEvent>();
            _traitCreatorEvent = eventAggregator.GetEvent<ShowTraitCreatorEvent>();
            // The handlers run for messages from any publisher, this grid included. Each one
            // checks the grid's state itself.
            _traitCreatedEvent.Subscribe( OnTratCreated );
            _traitRemovedEvent.Subscribe( OnTraitRemoved );
            _traitCreatorEvent.Subscribe( OnShowTraitCreator );
        }

        /// <summary>
        /// Opens a fresh trait creator dialog. The expression `!result ?? true` is true for null
        /// and for false, so only a true dialog result goes on to create the trait.
        /// </summary>
        private void OnShowTraitCreator( ShowCreatorEventMsg msg )
        {
            var vm = new TraitCreatorViewModel();
            bool? result = _dialogService.ShowDialog( vm );
            if ( !result ?? true )
            {
                return;
            }

            OnCreateTrait( vm );
        }

        /// <summary>
        /// Returns true when the name is taken, not when it is valid. The ID comes from
        /// StaticTrait.GetUserTraitID and is compared with every registered ID, and the trimmed
        /// name is compared with every registered name. On a clash a message box is shown and
        /// vm.Name is cleared.
        /// </summary>
        private bool CheckName( out string id, TraitCreatorViewModel vm )
        {
            var ids = _traitRegistry.Traits.Select( t => t.ID ).ToList();
            var names = _traitRegistry.Traits.Select( t => t.Name ).ToList();
            id = StaticTrait.GetUserTraitID( vm.Name );
            if ( ids.Contains( id ) || ( vm.Name != null && names.Contains( vm.Name.Trim() ) ) )
            {
                _dialogService.ShowMessageBox( TraitAlreadyExists, NameReserved, MessageBoxButton.OK );
                vm.Name = "";
                return true;
            }
            return false;
        }

        private void OnCreateTrait( TraitCreatorViewModel vm )
        {
            string id;
            // On a clash, ShowTraitCreatorEvent is published again, so OnShowTraitCreator opens a
            // new dialog. This repeats until the user picks a free name or cancels.
            if ( CheckName( out id, vm ) )
            {
                _traitCreatorEvent.Publish( new ShowCreatorEventMsg() );
                return;
            }

            // The new trait goes to every class of the current source, just like a trait picked in
            // OnAddTrait.
            IStaticTrait st = vm.CreateAndAddTrait();
            AddTraitToStudentSource( st );
        }

        /// <summary>
        /// Drops a trait column when another grid removed the trait from a class. The column goes
        /// only when that class belongs to this source and no class in this source still has the
        /// trait. The grid that did the removal has already dropped the ID from _columns, so it
        /// returns at the key check.
        /// </summary>
        private void OnTraitRemoved( TraitRemovedMsg msg )
        {
            if ( _columns == null || StudentsSource == null )
            {
                return;
            }
            if ( !_columns.ContainsKey( msg.Trait.ID ) )
            {
                return;
            }

            if ( !StudentsSource.GetAllClasses().Contains( msg.Class ) )
            {
                return;
            }

            // The trait is still in use by some class shown here, so its column must stay.
            if ( StudentsSource.GetAllClasses().Any( c => c.Traits.Contains( msg.Trait ) ) )
            {
                return;
            }

            _dataGrid.Columns.Remove( _columns[msg.Trait.ID] );
            _columns.Remove( msg.Trait.ID );
        }

        /// <summary>
        /// Adds a column when the trait was added to a class of this source. The publishing grid,
        /// or a grid that already shows the trait, returns at the key check, which avoids a
        /// duplicate key in _columns.
        /// </summary>
        private void OnTratCreated( TraitCreatedMsg msg )
        {
            if ( _columns == null || StudentsSource == null )
            {
                return;
            }
            if ( _columns.ContainsKey( msg.Trait.ID ) )
            {
                return;
            }

            if ( !StudentsSource.GetAllClasses().Contains( msg.Class ) )
            {
                return;
            }

            AddColumn( msg.Trait );
        }

        /// <summary>
        /// One message per class, so each receiving grid can check whether that class belongs to
        /// its own source.
        /// </summary>
        private void SendTraitRemovedMsg( IStaticTrait trait, IEnumerable<Class> classes )
        {
            foreach ( Class c in classes )
            {
                _traitRemovedEvent.Publish( new TraitRemovedMsg {Trait = trait, Class = c} );
            }
        }

        private void SendTraitAddedMsg( IStaticTrait trait, IEnumerable<Class> classes )
        {
            foreach ( Class c in classes )
            {
                _traitCreatedEvent.Publish( new TraitCreatedMsg {Trait = trait, Class = c} );
            }
        }


        /// <summary>
        /// Chooses the removal overload by the source's concrete type, testing Class first. A
        /// source of any other type removes nothing.
        /// </summary>
        private void OnRemoveTrait( IStaticTrait trait )
        {
            var @class = StudentsSource as Class;
            if ( @class != null )
            {
                RemoveStaticTrait( trait, @class );
                return;
            }

            var schoolyear = StudentsSource as SchoolYear;
            if ( schoolyear != null )
            {
                RemoveStaticTrait( trait, schoolyear );
                return;
            }

            var school = StudentsSource as School;
            if ( school != null )
            {
                RemoveStaticTrait( trait, school );
                return;
            }

            var project = StudentsSource as Project;
            if ( project != null )
            {
                RemoveStaticTrait( trait, project );
            }
        }

        /// <summary>
        /// Collects only the classes that have the trait into a list first. That list is both what
        /// gets changed and what gets reported in the messages. The column is removed before
        /// publishing, so this grid's own OnTraitRemoved finds no key and does nothing.
        /// _columns[trait.ID] throws if the trait has no column.
        /// </summary>
        private void RemoveStaticTrait( IStaticTrait trait, Project project )
        {
            List<Class> classes =
                project.Schools.SelectMany( s => s.SchoolYears ).SelectMany( c => c.Classes ).Where( c => ( c.Traits.Contains( trait ) ) ).ToList();
            foreach ( Class @class in classes )
            {
                @class.RemoveTrait( trait );
            }
            _dataGrid.Columns.Remove( _columns[trait.ID] );
            _columns.Remove( trait.ID );

            SendTraitRemovedMsg( trait, classes );
        }

        /// <summary>
        /// Same steps as the Project overload, limited to the school's years.
        /// </summary>
        private void RemoveStaticTrait( IStaticTrait trait, School school )
        {
            List<Class> classes =
                school.SchoolYears.SelectMany( c => c.Classes ).Where( c => ( c.Traits.Contains( trait ) ) ).ToList();
            foreach ( Class @class in classes )
            {
                @class.RemoveTrait( trait );
            }
            _dataGrid.Columns.Remove( _columns[trait.ID] );
            _columns.Remove( trait.ID );

            SendTraitRemovedMsg( trait, classes );
        }

        /// <summary>
        /// Same steps as the Project overload, limited to the year's classes.
        /// </summary>
        private void RemoveStaticTrait( IStaticTrait trait, SchoolYear schoolYear )
        {
            List<Class> classes =
                schoolYear.Classes.Where( c => ( c.Traits.Contains( trait ) ) ).ToList();
            foreach ( Class @class in classes )
            {
                @class.RemoveTrait( trait );
            }
            _dataGrid.Columns.Remove( _columns[trait.ID] );
            _columns.Remove( trait.ID );

            SendTraitRemovedMsg( trait, classes );
        }

        /// <summary>
        /// A single class: the trait is removed without checking that the class has it, and one
        /// message is sent for that class.
        /// </summary>
        private void RemoveStaticTrait( IStaticTrait trait, Class @class )
        {
            @class.RemoveTrait( trait );
            _dataGrid.Columns.Remove( _columns[trait.ID] );
            _columns.Remove( trait.ID );

            SendTraitRemovedMsg( trait, new List<Class> {@class} );
        }

        /// <summary>
        /// Removes the student from its own class's Students collection.
        /// </summary>
        private void OnRemoveStudent( Student student )
        {
            if ( student == null )
            {
                return;
            }

            student.Class.Students.Remove( student );
        }

        private void InitializeTemplate()
        {
            // Without PART_DataGrid the method stops, and the grid stays empty and unbuilt.
            _dataGrid = _looklessControlHelper.GetTemplate<DataGrid>( this, "PART_DataGrid" );
            if ( _dataGrid == null )
            {
                return;
            }

            // Users cannot drag the columns, so they stay in the order they were added: property
            // columns first, then traits.
            _dataGrid.CanUserReorderColumns = false;
            OnSourceSet();
        }

        /// <summary>
        /// Chooses the class for the new student in this order: the source itself when it is a
        /// Class, then the class of the current row's student, and otherwise a class the user picks
        /// from the source's classes.
        /// </summary>
        private void OnAddStudent()
        {
            Student student;
            var sourceAsClass = StudentsSource as Class;
            if ( sourceAsClass != null )
            {
                student = new Student( sourceAsClass );
            }
            else
            {
                student = _dataGrid.CurrentCell.Item as Student;
                if ( student == null )
                {
                    List<Class> classes = StudentsSource.GetAllClasses().ToList();
                    if ( !classes.Any() )
                    {
                        // The source has no classes at all, so an error dialog is shown and no
                        // student is created.
                        var errorDialogVM = new ErrorDialogViewModel()
                                            {
                                                ErrorMessage = Properties.Resources.DynamicGrid_OnAddStudent_Nie_mozna_dodać_ucznia,
                                                DetailedMessage = Properties.Resources.DynamicGrid_OnAddStudent_Aby_dodac_ucznia
                                            };
                        _dialogService.ShowDialog( errorDialogVM );
                        return;
                    }

                    // The first class is preselected. A result other than true, meaning cancel or
                    // null, creates no student.
                    var vm = new ClassPickerViewModel {Classes = classes, SelectedClass = classes[0]};
                    bool? result = _dialogService.ShowDialog( vm );
                    if ( result != true )
                    {
                        return;
                    }

                    student = new Student( vm.SelectedClass );
                }
                else
                {
                    student = new Student( student.Class );
                }
            }

            // Gives the new student the default value of each of its class's traits, keyed by
            // trait ID.
            foreach ( IStaticTrait t in student.Class.Traits )
            {
                student[t.ID] = GetDefaultValue( t );
            }
        }

        private void OnAddTrait()
        {
            // Traits are compared by the part that TraitUtils.IDTraitPart extracts from their IDs.
            // Registry traits whose part is already shown in this source are left out of the
            // picker.
            var usedTraits =
                new HashSet<string>( GetTraits().Select( x => TraitUtils.IDTraitPart( x.ID ) ) );

            List<IStaticTrait> traits =
                _traitRegistry.StaticTraits.Where( x => !usedTraits.Contains( TraitUtils.IDTraitPart( x.ID ) ) ).
                    ToList();
            // With an empty list, SelectedTrait starts as null.
            var vm = new TraitPickerViewModel {Traits = traits, SelectedTrait = traits.FirstOrDefault()};
            bool? result = _dialogService.ShowDialog( vm );
            if ( !result ?? true )
            {
                return;
            }

            IStaticTrait t = vm.SelectedTrait;
            AddTraitToStudentSource( t );
        }

        private void AddTraitToStudentSource( IStaticTrait t )
        {
            // A null trait, such as a dialog confirmed with nothing selected, is rejected here
            // before any class is changed.
            if ( t == null )
            {
                throw new ArgumentNullException();
            }

            // Every class of the source gets the trait with its default value. Then the column is
            // added, and only after that are the messages sent, so this grid's own OnTratCreated
            // sees the ID and skips it.
            List<Class> classes = StudentsSource.GetAllClasses().ToList();
            foreach ( Class c in classes )
            {
                c.AddTrait( t, GetDefaultValue( t ) );
            }

            AddColumn( t );

            SendTraitAddedMsg( t, classes );
        }

        private void AddColumn( IStaticTrait t )
        {
            // The indexer path binds the cell to the student's value for this trait: an ID of
            // "abc" gives "[abc]".
            var binding = new Binding( string.Format( "[{0}]", t.ID ) );
            DataGridColumn dgc = GetGridColumn( t.ValueType, binding, t );
            dgc.Header = CreateHeader( t );
            dgc.HeaderTemplate = _headerDataTemplate;
            _dataGrid.Columns.Add( dgc );
            // Throws if the ID is already mapped. Unlike the columns built in OnSourceSet, this
            // column keeps CanUserSort false, as set by GetGridColumn.
            _columns.Add( t.ID, dgc );
        }

        private void OnSourceSet()
        {
            // With no source, the grid is emptied and put back into the loading state.
            if ( StudentsSource == null )
            {
                _dataGrid.Columns.Clear();
                _dataGrid.ItemsSource = null;
                // Items can only be cleared after ItemsSource is null, because WPF rejects direct
                // changes to Items while an ItemsSource is in use.
                _dataGrid.Items.Clear();
                // Queued on the dispatcher, so the wait cursor and visibility change after this
                // call returns.
                Dispatcher.BeginInvoke( ( Action ) ( () => LoadingData = Visibility.Visible ) );
                return;
            }

            _dataGrid.Columns.Clear();
            // Must come before AddPropertyColumns, whose headers use _readonlyContextMenu.
            CreateContextMenuForReadOnlyColumns();

            AddPropertyColumns();
            IObservableCollection<Student> source = StudentsSource.AllStudents;


            IEnumerable<IStaticTrait> studentTraits = GetTraits();

            // A new map replaces the old one, so IDs from a previous source do not survive a
            // rebuild.
            _columns = new Dictionary<string, DataGridColumn>();
            foreach ( IStaticTrait t in studentTraits )
            {
                var binding = new Binding( string.Format( "[{0}]", t.ID ) );
                DataGridColumn dgc = GetGridColumn( t.ValueType, binding, t );
                dgc.Header = CreateHeader( t );
                dgc.HeaderTemplate = _headerDataTemplate;
                dgc.CanUserSort = true;
                _dataGrid.Columns.Add( dgc );
                _columns.Add( t.ID, dgc );
            }

            _dataGrid.ItemsSource = source;
            // Each handler is removed before it is added, so repeated rebuilds on the same grid or
            // collection do not attach it twice.
            _dataGrid.MouseDoubleClick -= AddTraitIfMissing;
            _dataGrid.MouseDoubleClick += AddTraitIfMissing;
            StudentsSource.AllStudents.CollectionChanged -= OnStudentsCollectionChanged;
            StudentsSource.AllStudents.CollectionChanged += OnStudentsCollectionChanged;
            // Background priority lets pending layout and rendering run before the loading state
            // is cleared.
            Dispatcher.BeginInvoke( ( Action ) ( () => LoadingData = Visibility.Hidden ),
                                    DispatcherPriority.Background );
        }

        /// <summary>
        /// The header carries the trait as its Content. Paste and the double-click handler read the
        /// trait back from there. Its menu adds a trait, or removes this trait by passing it as the
        /// command parameter.
        /// </summary>
        private DataGridColumnHeader CreateHeader( IStaticTrait trait )
        {
            var cm = new ContextMenu();
            var mi = new MenuItem
                     {
                         Header = AddTraitText,
                         Command = AddTrait,
                     };
            cm.Items.Add( mi );
            mi = new MenuItem
                 {
                     Header = RemoveTraitText,
                     Command = RemoveTrait,
                     CommandParameter = trait
                 };

            cm.Items.Add( mi );

            return new DataGridColumnHeader {Content = trait, ContextMenu = cm};
        }

        private void CreateContextMenuForReadOnlyColumns()
        {
            _readonlyContextMenu = new ContextMenu();
            var mi = new MenuItem
                     {
                         Header = AddTraitText,
                         Command = AddTrait
                     };
            _readonlyContextMenu.Items.Add( mi );
        }

        /// <summary>
        /// When a student is added, the first new item is scrolled into view and selected. All
        /// other collection changes are ignored.
        /// </summary>
        private void OnStudentsCollectionChanged( object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs )
        {
            if ( notifyCollectionChangedEventArgs.Action != NotifyCollectionChangedAction.Add )
            {
                return;
            }

            _dataGrid.ScrollIntoView( notifyCollectionChangedEventArgs.NewItems[0] );
            _dataGrid.SelectedItem = notifyCollectionChangedEventArgs.NewItems[0];
        }

        /// <summary>
        /// Three columns for school, year and class, shown before the traits. They pass no trait,
        /// so they get no IsEnabled binding. The school column cannot be sorted; the other two sort
        /// by their binding path.
        /// </summary>
        private void AddPropertyColumns()
        {
            // School
            Binding binding = new Binding( "School.DisplayName" );
            DataGridColumn dc = GetGridColumn( typeof (string), binding, null, true );
            dc.IsReadOnly = true;
            dc.CanUserSort = false;
            dc.SortMemberPath = "School.DisplayName";
            dc.Header = new DataGridColumnHeader
                        {
                            Content = Properties.Resources.DynamicGrid_AddPropertyColumns_Szkola,
                            ContextMenu = _readonlyContextMenu
                        };
            _dataGrid.Columns.Add( dc );

            // Rocznik
            binding = new Binding( "SchoolYear.EndYear" );
            dc = GetGridColumn( typeof (string), binding, null, true );
            dc.IsReadOnly = true;
            dc.CanUserSort = true;
            dc.SortMemberPath = "SchoolYear.EndYear";
            dc.Header = new DataGridColumnHeader
                        {
                            Content = Properties.Resources.DynamicGrid_AddPropertyColumns_Rocznik,
                            ContextMenu = _readonlyContextMenu
                        };
            _dataGrid.Columns.Add( dc );

            // Klasa / grupa
            binding = new Binding( "Class.Symbol" );
            dc = GetGridColumn( typeof (string), binding, null, true );
            dc.Header = new DataGridColumnHeader
                        {
                            Content = Properties.Resources.DynamicGrid_AddPropertyColumns_Klasa,
                            ContextMenu = _readonlyContextMenu
                        };
            dc.CanUserSort = true;
            dc.SortMemberPath = "Class.Symbol";
            _dataGrid.Columns.Add( dc );
        }

        /// <summary>
        /// Throws on null arguments and returns early when the student already has the trait.
        /// Otherwise, unless silent, it asks the user. The trait is then added to the student's
        /// whole class, and a message is published for that class. No column is added here because
        /// the trait came from an existing column, so this grid's OnTratCreated skips it.
        /// </summary>
        private void AddTraitIfMissing( IStaticTrait trait, Student student, bool silent = false )
        {
            if ( student == null )
            {
                throw new ArgumentNullException( "student" );
            }

            if ( trait == null )
            {
                throw new ArgumentNullException( "trait" );
            }

            if ( student.HasTrait( trait.ID ) )
            {
                return;
            }

            if ( !silent )
            {
                MessageBoxResult res = _dialogService.ShowMessageBox( ClassDoesNotHaveTheTraitYet, NoTrait,
                                                                      MessageBoxButton.YesNo );
                if ( res != MessageBoxResult.Yes )
                {
                    return;
                }
            }

            student.Class.AddTrait( trait, GetDefaultValue( trait ) );
            SendTraitAddedMsg( trait, new List<Class> {student.Class} );
        }

        /// <summary>
        /// Double-click handler. It acts only when the current cell is in a student row and under a
        /// trait column, then asks whether to add the missing trait to that student's class.
        /// </summary>
        private void AddTraitIfMissing( object sender, RoutedEventArgs args )
        {
            DataGridCellInfo dgCellInfo = _dataGrid.CurrentCell;
            var student = dgCellInfo.Item as Student;
            if ( student == null )
            {
                return;
            }

            var header = dgCellInfo.Column.Header as DataGridColumnHeader;
            if ( header == null )
            {
                return;
            }

            var trait = header.Content as IStaticTrait;
            if ( trait == null )
            {
                return;
            }

            AddTraitIfMissing( trait, student );
        }


        /// <summary>
        /// Gives the value a trait starts with. It returns null when the trait says its default is
        /// null, "" for string and false for bool. Numbers get 0 converted to the exact value type,
        /// or the Min of an IntTrait when that Min is positive. For example, Min 5 gives 5, but Min
        /// -3 gives 0. An enum gets the Value of its first EnumItemList entry, and any other type
        /// throws.
        /// </summary>
        private object GetDefaultValue( IStaticTrait trait )
        {
            if ( trait.IsNullDefault() )
            {
                return null;
            }

            Type valueType = trait.ValueType;
            if ( valueType == typeof (string) )
            {
                return "";
            }
            if ( ( valueType == typeof (bool) ) )
            {
                return false;
            }
            if ( ( valueType == typeof (int) ) || ( valueType == typeof (double) ) || ( valueType == typeof (decimal) )
                 || ( valueType == typeof (long) ) )
            {
                var t = trait as StaticTrait.IntTrait;
                if (t != null && t.Min > 0)
                {
                    return Convert.ChangeType( t.Min, valueType, CultureInfo.InvariantCulture );
                }
                return Convert.ChangeType( 0, valueType, CultureInfo.InvariantCulture );
            }
            if ( valueType.IsEnum )
            {
                var il = new EnumItemList {EnumType = valueType};
                return il[0].Value;
            }

            throw new NotImplementedException();
        }

        private DataGridColumn GetGridColumn( Type type, Binding binding, ITrait trait, bool isReadOnly = false )
        {
            // Every column binding is two-way, updates on each change, and shows exceptions from
            // the student's setter as validation errors.
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.ValidatesOnExceptions = true;

            // For trait columns, IsEnabled is bound to the row's Class through
            // ClassContainsTraitConverter. A cell is then disabled when its student's class does
            // not have the trait, which happens when classes of one source have different traits.
            Binding conditionalBinding = trait == null
                                             ? null
                                             : new Binding( "Class" )
                                               {
                                                   Converter = new ClassContainsTraitConverter( trait )
                                               };
            FrameworkElementFactory factory;

            // A null type falls back to a text box, like string.
            if ( type == null )
            {
                factory = new FrameworkElementFactory( typeof (TextBox) );
                factory.SetValue( TextBox.TextProperty, binding );
                factory.SetValue( TextBoxBase.IsReadOnlyProperty, isReadOnly );
            }
            else if ( type == typeof (double) )
            {
                factory = new FrameworkElementFactory( typeof (DoubleUpDown) );
                factory.SetValue( DoubleUpDown.ValueProperty, binding );
            }
            else if ( type == typeof (string) )
            {
                factory = new FrameworkElementFactory( typeof (TextBox) );
                factory.SetValue( TextBox.TextProperty, binding );
                factory.SetValue( TextBoxBase.IsReadOnlyProperty, isReadOnly );
            }
            else if ( type == typeof (decimal) )
            {
                factory = new FrameworkElementFactory( typeof (DecimalUpDown) );
                factory.SetValue( DecimalUpDown.ValueProperty, binding );
                factory.SetValue( Microsoft.Windows.Controls.Primitives.InputBase.IsEditableProperty, !isReadOnly );
            }
            else if ( type == typeof (bool) )
            {
                factory = new FrameworkElementFactory( typeof (CheckBox) );
                factory.SetValue( ToggleButton.IsCheckedProperty, binding );
                factory.SetValue( IsEnabledProperty, !isReadOnly );
            }
            else if ( type == typeof (int) || type == typeof (int) || type == typeof (long) )
            {
                factory = new FrameworkElementFactory( typeof (IntegerUpDown) );
                factory.SetValue( IntegerUpDown.ValueProperty, binding );
            }
            else if ( type.IsEnum )
            {
                // Enum cells are combo boxes over the enum's items. The stored value is each
                // item's Value, through SelectedValuePath.
                factory = new FrameworkElementFactory( typeof (ComboBox) );
                factory.SetValue( ItemsControl.ItemsSourceProperty, new EnumItemList {EnumType = type} );
                factory.SetValue( IsEnabledProperty, !isReadOnly );
                factory.SetValue( System.Windows.Controls.Primitives.Selector.SelectedValueProperty, binding );
                factory.SetValue( System.Windows.Controls.Primitives.Selector.SelectedValuePathProperty, "Value" );
            }
            else
            {
                // Any other value type cannot be shown, so building a column for it throws.
                throw new NotSupportedException();
            }

            if ( conditionalBinding != null )
            {
                // Applied after the type-specific setup, so for trait columns the class check
                // takes over IsEnabled.
                factory.SetValue( IsEnabledProperty, conditionalBinding );
            }

            var dt = new DataTemplate {VisualTree = factory};
            // Sorting starts off. The sort path is the binding path, for example "[abc]", and
            // callers turn sorting on where they want it.
            var column = new DataGridTemplateColumn()
                         {
                             CellTemplate = dt,
                             CanUserSort = false,
                             SortMemberPath = binding.Path.Path
                         };
            return column;
        }

        /// <summary>
        /// Returns the traits of every class in the source, without duplicates as judged by
        /// Distinct. A null source or a source of any other type throws.
        /// </summary>
        private IEnumerable<IStaticTrait> GetTraits()
        {
            var itemAsClass = StudentsSource as Class;
            if ( itemAsClass != null )
            {
                return itemAsClass.Traits.Distinct();
            }

            var itemAsSchoolYear = StudentsSource as SchoolYear;
            if ( itemAsSchoolYear != null )
            {
                return itemAsSchoolYear.Classes.SelectMany( c => c.Traits ).Distinct();
            }
            var itemAsSchool = StudentsSource as School;
            if ( itemAsSchool != null )
            {
                return itemAsSchool.SchoolYears.SelectMany( x => x.Classes ).SelectMany( y => y.Traits ).Distinct();
            }
            var itemAsProject = StudentsSource as Project;
            if ( itemAsProject != null )
            {
                return itemAsProject.Schools.SelectMany( x => x.SchoolYears ).SelectMany( y => y.Classes ).SelectMany(
                    z => z.Traits ).Distinct();
            }

            throw new NotImplementedException();
        }

        #endregion

        #region Klasy i interfejsy prywatne

        /// <summary>
        /// Decides whether a cell is enabled: true when the bound Class has the trait given to the
        /// constructor. A value that is not a Class makes the cast throw. ConvertBack is not
        /// supported because the binding only ever flows to IsEnabled.
        /// </summary>
        private class ClassContainsTraitConverter : IValueConverter
        {
            private readonly ITrait _trait;

            public ClassContainsTraitConverter( ITrait trait )
            {
                _trait = trait;
            }


            public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
            {
                return ( (Class)value ).Traits.Contains( _trait );
            }

            public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
