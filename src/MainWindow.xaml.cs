/*
 * Hosts the navigation choices, the two display tabs and the target pane, and keeps PimsADA in
 * step with those choices. The constructor builds PimsADA from the command line, loads settings,
 * fills the solution and view lists and restores the layout. The selection handlers this fires
 * push choices into PimsADA, but RecreateDisplayTabs builds nothing until Window_Loaded sets
 * loaded. After loading, navigation changes replace the polar chart and KPI list tabs, and the
 * filling flag limits a solution change to one rebuild. Closing the window saves the settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    /// <summary>
    /// The main window: navigation pane, display tabs and target pane. Started as
    /// PimsADA.exe "&lt;results database connection string&gt;" "&lt;model folder&gt;".
    /// </summary>
    public partial class MainWindow : Window
    {
        internal PimsAda PimsADA { get; set; }

        /// <summary>
        /// Set while the navigation lists are filled, so that the display tabs are recreated once.
        /// </summary>
        private bool filling;

        /// <summary>
        /// The display tabs are first created when the window is loaded.
        /// </summary>
        private bool loaded;

        public MainWindow()
        {
            // The parts started here read App.TopWindow and App.PimsADA.
            App.TopWindow = this;
            InitializeComponent();
            this.Title = global::PimsADA.Properties.Resources.MainWindowTitle;

            // Element 0 is the program path, so the connection string and model folder are
            // elements 1 and 2; a missing one is passed on as null.
            string[] args = Environment.GetCommandLineArgs();
            PimsADA = new PimsAda(args.Length > 1 ? args[1] : null);
            PimsADA.ModelDir = args.Length > 2 ? args[2] : null;
            PimsADA.LoadSettings();

            TargetTab.Content = PimsADA.CreateTargetControl();
            KpiViewCB.ItemsSource = PolarChart.GetViewTypes("ATTRIBUTE");
            // These selections already run their handlers: SolutionCB's sets the solution and
            // fills the node, period and case lists, while RecreateDisplayTabs returns early
            // because loaded is still false.
            KpiViewCB.SelectedIndex = 2;
            SolutionCB.ItemsSource = PimsADA.GetSolutionList();
            SolutionCB.SelectedIndex = 0;

            // Without saved settings the list selections made above stay and no targets are shown.
            if (PimsADA.Settings != null)
            {
                ApplyLayout(PimsADA.Settings.LayoutSettings);
                PimsADA.DisplayTargets(PimsADA.Settings.LayoutSettings.TargetPaneSetting.Targets);
            }
        }

        #region Methods
        /// <summary>
        /// Tab 0 the polar chart, tab 1 the KPI list, for the current choices; the selected tab stays.
        /// </summary>
        internal void RecreateDisplayTabs()
        {
            // Window_Loaded sets loaded and then calls this, so the tabs are first built after the
            // constructor's selections have settled.
            if (!loaded || PimsSolution.Current == null)
            {
                return;
            }
            int selected = DisplayTabCtrl.SelectedIndex;
            PolarChartTab.Content = PimsADA.CreatePolarChart(SelectedConfigType());
            KpiListTab.Content = PimsADA.CreateKpiListView(KpiViewCB.SelectedItem as string);
            DisplayTabCtrl.SelectedIndex = selected;
        }

        /// <summary>
        /// Shows or hides the navigation pane; true when it is now shown.
        /// </summary>
        internal bool HideMenuTab()
        {
            return TogglePane(NavTabCtrl);
        }

        /// <summary>
        /// Shows or hides the target pane; true when it is now shown.
        /// </summary>
        internal bool ShowTargetPane()
        {
            return TogglePane(PublishTabCtrl);
        }

        /// <summary>
        /// Writes the panes, the selected tabs and the navigation choices into the settings.
        /// </summary>
        internal void SaveLayout()
        {
            // Expects Settings to be loaded, though the constructor allows it to be null.
            PimsAdaSettings.SettingLayout layout = PimsADA.Settings.LayoutSettings;
            layout.NavigationPaneSetting.IsVisible = NavTabCtrl.Visibility == Visibility.Visible;
            layout.NavigationPaneSetting.SelectedTabIndex = NavTabCtrl.SelectedIndex;
            layout.NavigationPaneSetting.SelectedPolarChartCBIndex = ChartTypeCB.SelectedIndex;
            layout.NavigationPaneSetting.SelectedKpiLVIndex = KpiViewCB.SelectedIndex;
            layout.NavigationPaneSetting.SelectedKpiCBIndex = KpiDisplayCB.SelectedIndex;
            layout.AnalysticPaneSetting.SelectedTabIndex = DisplayTabCtrl.SelectedIndex;
            layout.TargetPaneSetting.IsVisible = PublishTabCtrl.Visibility == Visibility.Visible;
        }

        private void ApplyLayout(PimsAdaSettings.SettingLayout layout)
        {
            NavTabCtrl.Visibility = layout.NavigationPaneSetting.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            NavTabCtrl.SelectedIndex = layout.NavigationPaneSetting.SelectedTabIndex;
            ChartTypeCB.SelectedIndex = layout.NavigationPaneSetting.SelectedPolarChartCBIndex;
            KpiViewCB.SelectedIndex = layout.NavigationPaneSetting.SelectedKpiLVIndex;
            KpiDisplayCB.SelectedIndex = layout.NavigationPaneSetting.SelectedKpiCBIndex;
            DisplayTabCtrl.SelectedIndex = layout.AnalysticPaneSetting.SelectedTabIndex;
            PublishTabCtrl.Visibility = layout.TargetPaneSetting.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private static bool TogglePane(UIElement pane)
        {
            // Anything but Visible, Hidden included, becomes Visible; Visible becomes Collapsed.
            pane.Visibility = pane.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            return pane.Visibility == Visibility.Visible;
        }

        private ConfigType SelectedConfigType()
        {
            return new ConfigType { ComboBoxType = "ATTRIBUTE", TreeViewCBType = ChartTypeCB.SelectedItem as string };
        }

        /// <summary>
        /// The text before the first '-' of each selected entry ("3-Base" gives "3").
        /// </summary>
        private static List<string> Keys(System.Collections.IList items)
        {
            List<string> keys = new List<string>();
            foreach (string item in items)
            {
                // A non-string entry makes the foreach cast throw; an entry without '-' is kept
                // whole.
                keys.Add(item.Split('-')[0]);
            }
            return keys;
        }
        #endregion

        #region Event Handler
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set first, or the call below would return without building the tabs.
            loaded = true;
            RecreateDisplayTabs();
            // A collapsed target pane is never measured, so its template is applied here before
            // RegisterEvents looks up its buttons.
            PublishTabCtrl.ApplyTemplate();
            AtTabControl.RegisterEvents();
            // The two arrows have opposite senses: the left one is checked while the navigation
            // pane is hidden, the right one while the target pane is shown.
            PimsAda.GetFrameworkElementByName<ToggleButton>(DisplayTabCtrl, "LeftArrowButton").IsChecked = NavTabCtrl.Visibility != Visibility.Visible;
            PimsAda.GetFrameworkElementByName<ToggleButton>(DisplayTabCtrl, "RightArrowButton").IsChecked = PublishTabCtrl.Visibility == Visibility.Visible;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            PimsADA.SaveSettings();
        }

        /// <summary>
        /// A new solution refills the node, period and case lists, all cases chosen.
        /// </summary>
        private void SolutionCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SolutionCB.SelectedItem == null)
            {
                return;
            }
            PimsADA.SetSelectedSolution(SolutionCB.SelectedItem as string);
            // With filling set, the node, period and case handlers fired by the selections below
            // update PimsADA without rebuilding. The one rebuild comes at the end, with all three
            // choices in place.
            filling = true;
            NodeCB.ItemsSource = PimsSolution.Current.GetNodeList();
            NodeCB.SelectedIndex = 0;
            PeriodCB.ItemsSource = PimsSolution.Current.GetPeriodList();
            // A single-period model disables the list but still selects entry 0, so a period gets
            // set.
            PeriodCB.IsEnabled = PimsSolution.Current.IsMultiPeriodModel;
            PeriodCB.SelectedIndex = 0;
            CaseLB.ItemsSource = PimsSolution.Current.GetCaseList();
            // Every case starts chosen; ListBox.SelectAll needs the list to allow more than one
            // selection.
            CaseLB.SelectAll();
            filling = false;
            RecreateDisplayTabs();
        }

        private void NodeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (NodeCB.SelectedItem == null)
            {
                return;
            }
            PimsADA.SetSelectedNode(NodeCB.SelectedItem as string);
            if (!filling)
            {
                RecreateDisplayTabs();
            }
        }

        private void PeriodCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PeriodCB.SelectedItem == null)
            {
                return;
            }
            // Entries read "tag-description", and only the tag before the first '-' is passed:
            // "P1-First" gives "P1".
            PimsADA.SetSelectedPeriod((PeriodCB.SelectedItem as string).Split('-')[0]);
            if (!filling)
            {
                RecreateDisplayTabs();
            }
        }

        private void CaseLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection passes an empty key list rather than returning early.
            PimsADA.SetSelectedCases(Keys(CaseLB.SelectedItems));
            if (!filling)
            {
                RecreateDisplayTabs();
            }
        }

        private void ChartTypeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes the existing chart's configuration in place instead of rebuilding the tabs,
            // and does nothing while no chart exists yet, as during the constructor.
            if (PimsADA != null && PimsADA.PolarChartControl != null)
            {
                PimsADA.PolarChartControl.SetConfigureType(SelectedConfigType());
            }
        }

        private void KpiViewCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RecreateDisplayTabs();
        }

        private void KpiDisplayCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PimsADA == null)
            {
                return;
            }
            // The combo box index is passed as is, so the order of its items must match what
            // SetKpiDisplayType expects. The rebuild is needed because a KPI list applies the
            // display type only when it is built.
            PimsADA.SetKpiDisplayType(KpiDisplayCB.SelectedIndex);
            RecreateDisplayTabs();
        }

        private void OverlayCheck_Changed(object sender, RoutedEventArgs e)
        {
            // An indeterminate check box counts as unchecked.
            PimsADA.Overlay(OverlayCheck.IsChecked == true);
        }

        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {
            PimsADA.ShowAll();
        }

        private void ExploreModel_Click(object sender, RoutedEventArgs e)
        {
            PimsADA.ExploreModel();
        }

        private void PrintPreview_Click(object sender, RoutedEventArgs e)
        {
            PimsADA.PrintPreview();
        }
        #endregion
    }
}
