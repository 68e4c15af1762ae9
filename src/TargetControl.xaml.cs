/*
 * Hosts three list views bound to the control's target, case and comment collections and keeps
 * them consistent. Refresh rebinds and redraws all three and sizes their period columns.
 * ReduceCaseList drops cases that have no targets and comments that have no remaining case, and
 * Clean empties everything. A mouse-up inside the control records the first selected target as
 * SelectedTarget, which the AtTabControl toolbar handlers read. The case and comment headers sort
 * their lists through TargetCaseSorter and CaseCommentSorter, with the last header clicked and its
 * direction kept in static fields shared by all instances.
 */
using Belnelia.Pims.Integration;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections;
using System.ComponentModel;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    /// <summary>
    /// Interaction logic for TargetControl.xaml
    /// </summary>
    public partial class TargetControl : UserControl
    {
        #region Static Members
        /// <summary>
        /// The AtTabControl handlers reorder and delete through these collections; the constructor
        /// creates all three so they exist before the first Refresh.
        /// </summary>
        internal ProductionTargetCollection TargetCollection { get; set; }
        internal TargetCaseCollection CaseCollection { get; set; }
        internal CaseCommentCollection CommentCollection { get; set; }
        /// <summary>
        /// Set from the mouse-up handler and cleared by Clean; other kinds of selection change do
        /// not update it.
        /// </summary>
        internal ProductionTarget SelectedTarget { get; set; }
        public bool OnTargetListView { get; set; }

        /// <summary>
        /// Each instance keeps its own sorter objects, but the last-header and direction fields
        /// below are static, so every TargetControl shares that toggle state.
        /// </summary>
        private TargetCaseSorter _caseListViewComparer = new TargetCaseSorter();
        private CaseCommentSorter _commentListViewComparer = new CaseCommentSorter();
        private static GridViewColumnHeader _lastCaseListViewHeaderClicked = null;
        private static ListSortDirection _lastCaseListViewDirection = ListSortDirection.Ascending;
        private static GridViewColumnHeader _lastCommentListViewHeaderClicked = null;
        private static ListSortDirection _lastCommentListViewDirection = ListSortDirection.Ascending;

        #endregion


        #region Ctor
        public TargetControl()
        {
            InitializeComponent();
            // ListViewItem.MouseUpEvent is the shared mouse-up routed event, so this handler runs
            // for mouse-ups bubbling from anywhere inside the control, not only from list rows.
            this.AddHandler(ListViewItem.MouseUpEvent, new RoutedEventHandler(GridViewItemClickedHandler));

            TargetCollection = new ProductionTargetCollection();
            CaseCollection = new TargetCaseCollection();
            CommentCollection = new CaseCommentCollection();
            
            this.AddButton.ToolTip = App.Localize("AddTarget");
        }
        #endregion

        public void EnableAddButton(bool bEnable)
        {
            AddButton.IsEnabled = bEnable;
        }

        #region Methods
        public void Refresh()
        {
            // ProductionTarget and CaseComment raise no property-change notifications, so
            // rebinding and calling Items.Refresh is what makes edited values appear.
            TargetListView.ItemsSource = TargetCollection;
            TargetListView.Items.Refresh();

            CaseListView.ItemsSource = CaseCollection;
            CaseListView.Items.Refresh();

            CommentListView.ItemsSource = CommentCollection;
            CommentListView.Items.Refresh();

            FacilityText.Visibility = System.Windows.Visibility.Visible;
            FacilityTextValue.Text = App.PimsADA.GetPimsModelName();

            // Period column widths depend on the current solution, so they are reapplied on every
            // refresh.
            DisplayPeriodColumn();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Matches on CaseId as text plus PeriodTag, so a target with a null PeriodTag matches only
        /// a case whose PeriodTag is also null. Each pass is a nested loop costing cases times
        /// targets, then comments times cases, comparisons.
        /// </summary>
        public void ReduceCaseList()
        {
            bool bFound;

            // Removals are gathered in a list first, because removing from CaseCollection inside
            // its own foreach would alter the collection being enumerated.
            List<TargetCase> deleteCase = new List<TargetCase>();

            foreach (TargetCase tCase in CaseCollection)
            {
                bFound = false;

                foreach (ProductionTarget tgt in TargetCollection)
                {
                    // The case's CaseId is compared as text, so a case whose CaseId prints as "3"
                    // matches a target CaseId of "3" but not "03".
                    if (tgt.CaseId == tCase.CaseId.ToString() && tgt.PeriodTag == tCase.PeriodTag)
                    {
                        bFound = true; break;
                    }
                }

                if (!bFound)
                {
                    deleteCase.Add(tCase);
                }
            }

            foreach (TargetCase tCase in deleteCase)
            {
                CaseCollection.Remove(tCase);
            }



            // This pass runs against the already reduced case list, so deleting a case's last
            // target also drops that case's comments.
            List<CaseComment> deleteComment = new List<CaseComment>();

            foreach (CaseComment comment in CommentCollection)
            {
                bFound = false;

                foreach (TargetCase tCase in CaseCollection)
                {
                    if (tCase.CaseId.ToString() == comment.CaseId && tCase.PeriodTag == comment.PeriodTag)
                    {
                        bFound = true;break;
                    }
                }

                if (!bFound)
                {
                    deleteComment.Add(comment);
                }
            }

            foreach (CaseComment comment in deleteComment)
            {
                CommentCollection.Remove(comment);
            }

        }

        public void Clean()
        {
            // Clearing SelectedTarget leaves nothing for the up and down toolbar actions, and
            // AddButton stays off until EnableAddButton(true); Refresh then rebinds the emptied
            // collections.
            TargetCollection.Clear();
            CaseCollection.Clear();
            CommentCollection.Clear();

            SelectedTarget = null;
            AddButton.IsEnabled = false;

            Refresh();
        }
        #endregion

        #region Event Handler
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            App.PimsADA.AddSelectedKpi();
            // Disabled after each add, so the button stays off until something calls
            // EnableAddButton(true).
            AddButton.IsEnabled = false;
        }


        private void GridViewItemClickedHandler(object sender, RoutedEventArgs e)
        {
            // Reset first so that a click leaving nothing selected clears it; with several rows
            // selected, only the first in SelectedItems is kept.
            SelectedTarget = null;

            if (TargetListView.SelectedItems != null && TargetListView.SelectedItems.Count > 0)
            {
                SelectedTarget = TargetListView.SelectedItems[0] as ProductionTarget;
            }
        }


        private void TargetListViewDoubleClickedHandler(object sender, RoutedEventArgs e)
        {
            
            TargetCreateDlg ctd = new TargetCreateDlg();
            ctd.ShowDialog();
        }

        private void AddCommentClickHandler(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is expected to be its row's TargetCase; the new comment is
            // keyed by that case's CaseId as text and its PeriodTag, and its placeholder text sets
            // Modified.
            TargetCase tc = (sender as Button).DataContext as TargetCase;
            string caseId = tc.CaseId.ToString();
            string periodTag = tc.PeriodTag;

            CommentCollection.Add(new CaseComment(caseId, periodTag));
        }

        private void DisplayPeriodColumn()
        {
            // Single-period models get width 0, which hides the period columns without removing
            // them; multi-period models show them 40 units wide.
            double width = (PimsSolution.Current.IsMultiPeriodModel) ? 40 : 0;

            // The period column sits at index 4 in the target view, 3 in the case view and 1 in
            // the comment view, so moving columns in the XAML means changing these indexes.
            int columnIndex = 4;
            GridView gView = TargetListView.View as GridView;
            gView.Columns[columnIndex].Width = width;

            columnIndex = 3;
            gView = CaseListView.View as GridView;
            gView.Columns[columnIndex].Width = width;

            columnIndex = 1; 
            gView = CommentListView.View as GridView;
            gView.Columns[columnIndex].Width = width;

          
        }

        #endregion

        private void TargetListView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // When we click outside the list items, we should deselect all items
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            // ContainerFromItem yields a ListViewItem only when the clicked element's DataContext
            // is one of the list's items; a click on empty space finds none, so the selection is
            // cleared.
            var container = TargetListView.ItemContainerGenerator.ContainerFromItem(fe.DataContext);
            if (!(container is ListViewItem))
            {
                this.TargetListView.UnselectAll();
            }
        }

        private void CaseListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
            // The dialog is given the case list view itself rather than a single chosen case.
            CaseDateTimeEditDlg ctd = new CaseDateTimeEditDlg(this.CaseListView);
            
            ctd.ShowDialog();
        }

        // Listview Column header clicked.  Sort the listview
        private void CaseListViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Current click header
            GridViewColumnHeader clickedHeader = e.OriginalSource as GridViewColumnHeader;

            // Selected sorting direction
            ListSortDirection sortDirection;

            // The current listview control
            ListView listView = sender as ListView;

            // Returns quietly unless the sender is a ListView, because the sort is applied to the
            // sender's items.
            if (listView == null)
                return;

            // The filler area beyond the last column has a header with no Column, so clicks there
            // are ignored.
            if (clickedHeader != null && clickedHeader.Column != null)
            {
                // Figure out the sorting direction
                if (clickedHeader != _lastCaseListViewHeaderClicked)
                {
                    sortDirection = ListSortDirection.Ascending;
                }
                else
                {
                    // Last header was clicked agin, toggle - toggle sorting direction
                    if (_lastCaseListViewDirection == ListSortDirection.Ascending)
                    {
                        sortDirection = ListSortDirection.Descending;
                    }
                    else
                    {
                        sortDirection = ListSortDirection.Ascending;
                    }
                }

                // Column header name
                string header = clickedHeader.Column.Header as string;

                // Try to get the field name from binding
                try
                {
                    // With a DisplayMemberBinding the sort key is its path; otherwise it stays the
                    // header text, which TargetCaseSorter must recognise as "Case", "Period" or
                    // "Description".
                    Binding columnBinding = clickedHeader.Column.DisplayMemberBinding as Binding;
                    if (columnBinding != null && !string.IsNullOrEmpty(columnBinding.Path.Path))
                    {
                        header = columnBinding.Path.Path;
                    }
                }
                catch (Exception)
                {
                }

                // An empty key stops before any state changes, but a header that is not text
                // leaves the key null and carries on, and the sorter then treats every pair as
                // equal.
                if (header == string.Empty)
                    return;

                // Set the comparison comparer
                _caseListViewComparer.SortColumn = header;
                _caseListViewComparer.SortDirection = sortDirection;

                // Get the current listview and apply the custom sorting
                ListCollectionView customView = CollectionViewSource.GetDefaultView(listView.ItemsSource) as ListCollectionView;
                if (customView != null)
                {
                    // Setting CustomSort replaces any SortDescriptions on the default view; this
                    // is skipped when the items source's view is not a ListCollectionView.
                    customView.CustomSort = _caseListViewComparer;
                    listView.Items.Refresh();
                }

                // Apply sorting direction template to the column header

                string resourceKey = string.Empty;

                // Last header clicked is not current column, reset the sorting arrow back to default

                if (_lastCaseListViewHeaderClicked != null)
                {
                    // The previous header is reset to the no-sort template even when it is the
                    // clicked one, and that header then gets an arrow template just below.
                    resourceKey = "CustomHeaderTemplateNoSort";
                    DataTemplate template;
                    template = listView.TryFindResource(resourceKey) as DataTemplate;
                    _lastCaseListViewHeaderClicked.Column.HeaderTemplate = template;
                }

                if (sortDirection == ListSortDirection.Ascending)
                {
                    resourceKey = "CustomHeaderTemplateSortAsc";
                }
                else if (sortDirection == ListSortDirection.Descending)
                {
                    resourceKey = "CustomHeaderTemplateSortDesc";
                }

                DataTemplate newTemplate;

                newTemplate = listView.TryFindResource(resourceKey) as DataTemplate;
                // If the arrow template cannot be found, the header keeps the template it already
                // has, which after the reset above may be the no-sort one.
                if (newTemplate != null)
                {
                    clickedHeader.Column.HeaderTemplate = newTemplate;
                }

                // Remembering this header makes the next click on it toggle direction, while a
                // click on another column starts again at ascending.
                _lastCaseListViewHeaderClicked = clickedHeader;
                _lastCaseListViewDirection = sortDirection;
            }
        }

        // Listview Column header clicked.  Sort the listview
        private void CommentListViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Current click header
            GridViewColumnHeader clickedHeader = e.OriginalSource as GridViewColumnHeader;

            // Selected sorting direction
            ListSortDirection sortDirection;

            // The current listview control
            ListView listView = sender as ListView;

            // Mirrors the case-list handler step for step, but uses the comment sorter and its own
            // static last-header and direction fields, so sorting one list never resets the
            // other's arrows.
            if (listView == null)
                return;

            if (clickedHeader != null && clickedHeader.Column != null)
            {
                // Figure out the sorting direction
                if (clickedHeader != _lastCommentListViewHeaderClicked)
                {
                    sortDirection = ListSortDirection.Ascending;
                }
                else
                {
                    // Last header was clicked agin, toggle - toggle sorting direction
                    if (_lastCommentListViewDirection == ListSortDirection.Ascending)
                    {
                        sortDirection = ListSortDirection.Descending;
                    }
                    else
                    {
                        sortDirection = ListSortDirection.Ascending;
                    }
                }

                // Column header name
                string header = clickedHeader.Column.Header as string;

                // Try to get the field name from binding
                try
                {
                    Binding columnBinding = clickedHeader.Column.DisplayMemberBinding as Binding;
                    if (columnBinding != null && !string.IsNullOrEmpty(columnBinding.Path.Path))
                    {
                        header = columnBinding.Path.Path;
                    }
                }
                catch (Exception)
                {
                }

                // CaseCommentSorter recognises "Case", "Period" and "Comment"; any other key makes
                // every pair compare equal.
                if (header == string.Empty)
                    return;

                // Set the comparison comparer
                _commentListViewComparer.SortColumn = header;
                _commentListViewComparer.SortDirection = sortDirection;

                // Get the current listview and apply the custom sorting
                ListCollectionView customView = CollectionViewSource.GetDefaultView(listView.ItemsSource) as ListCollectionView;
                if (customView != null)
                {
                    customView.CustomSort = _commentListViewComparer;
                    listView.Items.Refresh();
                }

                // Apply sorting direction template to the column header

                string resourceKey = string.Empty;

                // Last header clicked is not current column, reset the sorting arrow back to default

                if (_lastCommentListViewHeaderClicked != null)
                {
                    resourceKey = "CustomHeaderTemplateNoSort";
                    DataTemplate template;
                    template = listView.TryFindResource(resourceKey) as DataTemplate;
                    _lastCommentListViewHeaderClicked.Column.HeaderTemplate = template;
                }

                if (sortDirection == ListSortDirection.Ascending)
                {
                    resourceKey = "CustomHeaderTemplateSortAsc";
                }
                else if (sortDirection == ListSortDirection.Descending)
                {
                    resourceKey = "CustomHeaderTemplateSortDesc";
                }

                DataTemplate newTemplate;

                newTemplate = listView.TryFindResource(resourceKey) as DataTemplate;
                if (newTemplate != null)
                {
                    clickedHeader.Column.HeaderTemplate = newTemplate;
                }

                _lastCommentListViewHeaderClicked = clickedHeader;
                _lastCommentListViewDirection = sortDirection;
            }
        }
    }


    /// <summary>
    /// Compares two TargetCase rows by the text of the column named in SortColumn using
    /// culture-sensitive string.Compare, and negates the result for descending order. An unknown
    /// column compares two empty strings, so every pair is equal.
    /// </summary>
    class TargetCaseSorter : IComparer
    {
        public string SortColumn { get; set; }
        public ListSortDirection SortDirection { get; set; }
        public int Compare(object x, object y)
        {
            try
            {
                // Sort the collection
                TargetCase tgtX = x as TargetCase;
                TargetCase tgtY = y as TargetCase;
                string vX = string.Empty;
                string vY = string.Empty;
                int result = 0;

                // Sort based on column
                switch (SortColumn)
                {
                    // CaseId is compared as text, so in ascending order case 10 sorts before case
                    // 9, because "1" comes before "9".
                    case "Case":
                        vX = tgtX.CaseId.ToString();
                        vY = tgtY.CaseId.ToString();

                        break;

                    case "Period":
                        vX = tgtX.PeriodTag;
                        vY = tgtY.PeriodTag;
                        break;

                    case "Description":
                        vX = tgtX.Description;
                        vY = tgtY.Description;
                        break;

                    default:
                        // Not Found
                        vX = "";
                        vY = "";
                        break;
                }

                // Compare the two fields
                if (SortDirection == ListSortDirection.Ascending)
                {
                    // string.Compare ranks null below any string, so rows with a null PeriodTag or
                    // Description come first in ascending order and last in descending order.
                    result = string.Compare(vX, vY);
                }
                else
                {
                    result = -1 * string.Compare(vX, vY);
                }
                return result;

            }
            catch (Exception)
            {
                // Any exception, such as a row of another type leaving tgtX null, makes the pair
                // compare equal instead of stopping the sort.
                return 0;
            }
        }
    }

    /// <summary>
    /// Same scheme as TargetCaseSorter for CaseComment rows, with Comment in place of Description;
    /// CaseId is already a string here, so a null CaseId throws on ToString and lands in the catch
    /// as equal.
    /// </summary>
    class CaseCommentSorter : IComparer
    {
        public string SortColumn { get; set; }
        public ListSortDirection SortDirection { get; set; }
        public int Compare(object x, object y)
        {
            try
            {
                // Sort the collection
                CaseComment tgtX = x as CaseComment;
                CaseComment tgtY = y as CaseComment;
                string vX = string.Empty;
                string vY = string.Empty;
                int result = 0;

                // Sort based on column
                switch (SortColumn)
                {
                    case "Case":
                        vX = tgtX.CaseId.ToString();
                        vY = tgtY.CaseId.ToString();

                        break;

                    case "Period":
                        vX = tgtX.PeriodTag;
                        vY = tgtY.PeriodTag;
                        break;

                    case "Comment":
                        vX = tgtX.Comment;
                        vY = tgtY.Comment;
                        break;

                    default:
                        // Not Found
                        vX = "";
                        vY = "";
                        break;
                }

                // Compare the two fields
                if (SortDirection == ListSortDirection.Ascending)
                {
                    result = string.Compare(vX, vY);
                }
                else
                {
                    result = -1 * string.Compare(vX, vY);
                }
                return result;

            }
            catch (Exception)
            {
                return 0;
            }
        }

    }
}
