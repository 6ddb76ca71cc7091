/*
 * Lays out a Grid whose row and column counts come from the Rows and Columns dependency
 * properties. The change callbacks copy each new value into a field and call CreateGrid. The
 * Loaded handler captures the Grid and also calls CreateGrid, so counts set before loading are
 * applied once the Grid exists. CreateGrid only adds or replaces row and column definitions and
 * places no children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;


namespace Ixdalin.VideoEngine.VSDKControls.Common
{
    public partial class DynamicGrid : UserControl
    {
        #region Private Members
        /// <summary>
        /// The Grid that raised Loaded; it stays null until then, and while it is null CreateGrid
        /// does nothing.
        /// </summary>
        private Grid _grid = null;
        /// <summary>
        /// Mirror Rows and Columns as last passed to their change callbacks; CreateGrid reads these
        /// fields, not the dependency properties.
        /// </summary>
        private int _iRows = 0;
        private int _iColumns = 0;
        #endregion

        #region Constructor
        public DynamicGrid()
            : base()
        {
            InitializeComponent();

            _grid = null;
            _iRows = 0;
            _iColumns = 0;
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// With a default of 0 the grid stays unbuilt, and WPF raises the callback only when the
        /// value actually changes, so setting Rows to its current value does not rebuild anything.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(int), typeof(DynamicGrid), new UIPropertyMetadata(0, RowsChangedCallback));

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(int), typeof(DynamicGrid), new UIPropertyMetadata(0, ColumnsChangedCallback));

        /// <summary>
        /// ItemsSource and ItemTemplate are registered without change callbacks, so setting them
        /// does not call CreateGrid.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(DynamicGrid), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(DynamicGrid), new UIPropertyMetadata(null));


        #endregion



        #region Public Properties

        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// The cast assumes this handler is attached to a Grid's Loaded event; any other sender
        /// throws InvalidCastException.
        /// </summary>
        private void grid_Loaded(object sender, RoutedEventArgs e)
        {
            _grid = (Grid)sender;

            CreateGrid();
        }

        private void OnRowsChanged(int iRows)
        {
            _iRows = iRows;
            CreateGrid();
        }

        private void OnColumnsChanged(int iColumns)
        {
            _iColumns = iColumns;
            CreateGrid();
        }

        #endregion

        /// <summary>
        /// Rebuilds definitions only when the Grid is known and both counts are positive; a zero or
        /// negative count leaves the current definitions in place. Each axis is rebuilt only if its
        /// count differs. For example, Rows going from 2 to 3 clears both rows and adds three new
        /// star-sized ones, while unchanged columns are left alone.
        /// </summary>
        private void CreateGrid()
        {
            if (_grid != null && _iRows > 0 && _iColumns > 0)
            {
                #region Row Definition
                if (_grid.RowDefinitions.Count != _iRows)
                {
                    if (_grid.RowDefinitions.Count > 0)
                    {
                        _grid.RowDefinitions.Clear();
                    }
                    for (int iRow = 0; iRow < _iRows; iRow++)
                    {
                        _grid.RowDefinitions.Add(new RowDefinition());
                    }
                }

                #endregion

                #region Column Definition
                if (_grid.ColumnDefinitions.Count != _iColumns)
                {
                    if (_grid.ColumnDefinitions.Count > 0)
                    {
                        _grid.ColumnDefinitions.Clear();
                    }
                    for (int iCol = 0; iCol < _iColumns; iCol++)
                    {
                        _grid.ColumnDefinitions.Add(new ColumnDefinition());
                    }
                }
                #endregion
            }
        }

        #region Private Callback Functions

        /// <summary>
        /// Dependency property metadata takes a static method, so the instance is recovered from
        /// obj; NewValue holds the boxed int just set on Rows.
        /// </summary>
        private static void RowsChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DynamicGrid dynamicGrid = (DynamicGrid) obj;
            dynamicGrid.OnRowsChanged((int)e.NewValue);
        }

        private static void ColumnsChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DynamicGrid dynamicGrid = (DynamicGrid)obj;
            dynamicGrid.OnColumnsChanged((int)e.NewValue);
        }

        #endregion


    }
}
