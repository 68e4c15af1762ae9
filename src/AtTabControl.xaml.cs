/*
 * Wires the toolbar buttons of the display and publish tab controls to static click handlers that
 * either forward to the application's PimsADA object or edit the target and comment lists held by
 * its ProductTargetControl. RegisterEvents looks each button up by name inside App.TopWindow's
 * DisplayTabCtrl and PublishTabCtrl, so it can only run once those controls exist. Each call adds
 * one more handler to every button. The handlers keep no state of their own: up, down and delete
 * change the shared TargetCollection or CommentCollection and keep the list view selection in
 * step.
 */
using Belnelia.Pims.Integration;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    public partial class AtTabControl : ResourceDictionary
    {
        public AtTabControl()
        {
            InitializeComponent();
        }

        #region Event Handler
        /// <summary>
        /// The left and right arrows are fetched as ToggleButton because their handlers set
        /// IsChecked; every other control is fetched as a plain Button.
        /// </summary>
        public static void RegisterEvents()
        {
            PimsAda.GetFrameworkElementByName<ToggleButton>(App.TopWindow.DisplayTabCtrl, "LeftArrowButton").Click += new RoutedEventHandler(LeftArrowClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.DisplayTabCtrl, "PrintButton").Click += new RoutedEventHandler(PrintIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.DisplayTabCtrl, "HelpButton").Click += new RoutedEventHandler(HelpIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.DisplayTabCtrl, "RefreshButton").Click += new RoutedEventHandler(RefreshIconClicked);

            PimsAda.GetFrameworkElementByName<ToggleButton>(App.TopWindow.DisplayTabCtrl, "RightArrowButton").Click += new RoutedEventHandler(RightArrowClicked);

            // Save, open, new, delete, reorder and send live on the publish tab, while the arrows,
            // print, help and refresh come from the display tab.
            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "SaveButton").Click += new RoutedEventHandler(SaveIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "OpenButton").Click += new RoutedEventHandler(LoadIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "NewButton").Click += new RoutedEventHandler(NewTargetClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "DeleteButton").Click += new RoutedEventHandler(DeleteIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "UpButton").Click += new RoutedEventHandler(UpIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "DownButton").Click += new RoutedEventHandler(DownIcoClicked);

            PimsAda.GetFrameworkElementByName<Button>(App.TopWindow.PublishTabCtrl, "SendButton").Click += new RoutedEventHandler(SendIcoClicked);
        }


        private static void LeftArrowClicked(object sender, RoutedEventArgs e)
        {
            // The cast relies on this handler being attached only to the ToggleButton found in
            // RegisterEvents.
            ToggleButton toggleButton = sender as ToggleButton;

            // We are clicking now on "Right Arrow To Hide" mode" -> Set the mode to visible it.
            toggleButton.IsChecked = !App.TopWindow.HideMenuTab();
        }


        private static void RightArrowClicked(object sender, RoutedEventArgs e)
        {
            // Unlike the left arrow, the checked state takes ShowTargetPane's result directly
            // rather than its negation.
            ToggleButton toggleButton = sender as ToggleButton;

            // We are clicking now on "Right Arrow To Show" mode" -> Set the mode to hide it.
            toggleButton.IsChecked = App.TopWindow.ShowTargetPane();
        }

        private Grid TopWindow(object sender)
        {
            return (Window.GetWindow((DependencyObject)sender).FindName("TopWindow") as Grid);
        }

        /// <summary>
        /// Save, load, refresh, send, print and help only forward to the matching PimsADA method
        /// and ignore sender and event data.
        /// </summary>
        private static void SaveIcoClicked(object sender, RoutedEventArgs e)
        {
            App.PimsADA.SaveTargets();
        }

        private static void UpIcoClicked(object sender, RoutedEventArgs e)
        {
            // Works on the single target recorded as SelectedTarget by TargetControl's mouse-up
            // handler, not on the list view's whole multi-selection.
            ProductionTarget targ = App.PimsADA.ProductTargetControl.SelectedTarget;
            if (targ != null)
            {
                ProductionTargetCollection tgtColl = App.PimsADA.ProductTargetControl.TargetCollection;
                int ix = tgtColl.IndexOf(targ);
                // The test ix > 0 skips both the first row and a target missing from the
                // collection, for which IndexOf gives -1.
                if (ix > 0)
                {
                    // Removing and then reinserting at ix - 1 swaps the target with its
                    // predecessor; for example, a target at index 3 ends at 2 and the one that was
                    // at 2 shifts to 3.
                    tgtColl.Remove(targ);
                    tgtColl.Insert(ix - 1, targ);
                    // Selecting the new index keeps the moved row highlighted, and SelectedTarget
                    // still holds the same target, so repeated clicks keep moving it.
                    App.PimsADA.ProductTargetControl.TargetListView.SelectedIndex = ix - 1;
                }
            }
        }

        private static void DownIcoClicked(object sender, RoutedEventArgs e)
        {
            ProductionTarget targ = App.PimsADA.ProductTargetControl.SelectedTarget;
            if (targ != null)
            {
                ProductionTargetCollection tgtColl = App.PimsADA.ProductTargetControl.TargetCollection;
                int ix = tgtColl.IndexOf(targ);
                // A target no longer in the collection (IndexOf gives -1) is not moved.
                if (ix >= 0 && ix < tgtColl.Count - 1)
                {
                    // With ix below Count - 1 the last row stays put; otherwise the target moves
                    // one place down, for example from index 1 of 4 to index 2.
                    tgtColl.Remove(targ);
                    tgtColl.Insert(ix + 1, targ);
                    App.PimsADA.ProductTargetControl.TargetListView.SelectedIndex = ix + 1;
                }
            }

        }
        private static void LoadIcoClicked(object sender, RoutedEventArgs e)
        {
            App.PimsADA.LoadTargets();
        }

        private static void DeleteIcoClicked(object sender, RoutedEventArgs e)
        {

            // A selected comment takes precedence: while any comment row is selected, only the
            // first selected comment is removed and targets are left alone, even if target rows
            // are selected too.
            TargetControl targetCtrl = App.PimsADA.ProductTargetControl;
            ProductionTargetCollection targDel = new ProductionTargetCollection();

            if(targetCtrl.CommentListView.SelectedItems.Count > 0)
            {
                CaseComment comment = targetCtrl.CommentListView.SelectedItems[0] as CaseComment;
                targetCtrl.CommentCollection.Remove(comment);
                return;
            }


            // Selected targets are copied out first, because removing them from TargetCollection
            // while enumerating the list view's SelectedItems would change the selection being
            // enumerated.
            foreach(ProductionTarget tgt in targetCtrl.TargetListView.SelectedItems)
            {
                targDel.Add(tgt);
            }

            foreach (ProductionTarget tgt in targDel)
            {
                targetCtrl.TargetCollection.Remove(tgt);
            }

            // This reduces the number of cases by eliminating
            // cases that no longer have any targets assigned to them
            targetCtrl.ReduceCaseList();
            // Refresh rebinds all three list views so the removals and pruned cases show.
            targetCtrl.Refresh();
        }

        private static void NewTargetClicked(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes, and its result is not examined here.
            TargetCreateDlg tcd = new TargetCreateDlg();

            tcd.ShowDialog();
        }

        private static void RefreshIconClicked(object sender, RoutedEventArgs e)
        {
            App.PimsADA.Refresh();
        }

        private static void SendIcoClicked(object sender, RoutedEventArgs e)
        {
            App.PimsADA.SendTargets();
        }

        private static void PrintIcoClicked(object sender, RoutedEventArgs e)
        {
            App.PimsADA.Print();
        }

        private static void HelpIcoClicked(object sender, RoutedEventArgs e)
        {
            App.PimsADA.Help();
        }

        #endregion

    }
}
