/*
 * Embeds a Windows Forms polar chart dialog inside a WPF user control and forwards configuration,
 * printing and header calls to the dialog's list view. CreatePolarChart builds the dialog, docks
 * it into the Panel held by FormsHost and subscribes to list view clicks; the other instance
 * members reach the dialog through PolarChartForm, so they depend on CreatePolarChart having run
 * first. A click on a row passes the row label and the column headers to App.PimsADA, which looks
 * up the matching polar chart KPI. When that lookup succeeds, the add button of the
 * application-wide product target control is enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;
using Belnelia.Pims.Integration;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    /// <summary>
    /// Interaction logic for PolarChart.xaml
    /// </summary>
    public partial class PolarChart : System.Windows.Controls.UserControl
    {
        public PolarChartDlg PolarChartForm { get; set; }

        internal List<ProductionTarget> SelectedKpiList { get; set; }

        internal PimsDataType PolarChartPimsDataType { get; private set; }

        internal ConfigType PolarChartDataType { get; set; }


        public PolarChart()
        {
            InitializeComponent();
        }

        public PolarChart(DataModelInfo dataModel)
        {
            InitializeComponent();

            this.CreatePolarChart(dataModel);

            // The list is created only after the chart has been built, so it stays null when the
            // parameterless constructor is used.
            this.SelectedKpiList = new List<ProductionTarget>();
        }

        /// <summary>
        /// The type is stored before the dialog is updated, so it is kept even if the dialog call
        /// fails; any exception is shown in a message box instead of being rethrown.
        /// </summary>
        public void SetConfigureType(ConfigType type)
        {
            this.PolarChartDataType = type;
            try
            {
                this.PolarChartForm.SetConfigureType(type);
                this.PolarChartForm.ReloadControl();
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }
        public void CreatePolarChart(DataModelInfo dataModel)
        {
            this.PolarChartForm = new PolarChartDlg(dataModel);
            // A Form must be made non-top-level before it can be added as a child control, and it
            // must have no border so it fits inside the WPF host.
            this.PolarChartForm.TopLevel = false;
            this.PolarChartForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.PolarChartForm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            (this.FormsHost.Child as System.Windows.Forms.Panel).Controls.Add(this.PolarChartForm);
            this.PolarChartForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PolarChartForm.Show();

            this.PolarChartForm.DisplayControl();

            // Each call to this method adds a new dialog and subscribes another click handler.
            this.PolarChartForm.ListViewControl.Click += new System.EventHandler<System.EventArgs>(ListViewControl_Click);

        }

        public void PrintPreview()
        {
            this.PolarChartForm.ListViewControl.PrintPreview();
        }

        public void Print()
        {
            this.PolarChartForm.ListViewControl.Print();
        }

        /// <summary>
        /// Exceptions are swallowed here, so a failure to set the name leaves the previous name in
        /// place.
        /// </summary>
        public void SetHeader(string header)
        {
            try
            {
                this.PolarChartForm.ListViewControl.Name = header;
            }
            catch (Exception)
            {
                
            }
        }
        public void SetPrintInfo(string selSolution, string selNode, string selPeriods, string selCases)
        {
            try
            {
                this.PolarChartForm.ListViewControl.SetPrintInfo(selSolution, selNode, selPeriods, selCases);
            }
            catch (Exception)
            { 
            
            }
        }
        void ListViewControl_Click(object sender, EventArgs e)
        {
            ListViewCtrl lv = sender as ListViewCtrl;

            // A click that leaves no row selected is ignored.
            if (lv.SelectedItems.Count == 0)
            {
                return;
            }

            System.Windows.Forms.ListViewItem lvi = lv.SelectedItems[0];

            List<string> colLst = new List<string>();
            // The loop starts at index 1 because column 0 holds the row label, which SelectKpi
            // reads from SubItems[0].
            for (int i = 1; i < lv.Columns.Count; ++i)
            {
                colLst.Add(lv.Columns[i].Text);
            }
            this.SetPolarChartPimsDataType();
            // The application-wide KPI selection is cleared before a new lookup, so only the
            // clicked row's KPI can remain selected.
            App.PimsADA.ClearSelectedKpi();
            this.SelectKpi(lvi, colLst);
        }

        /// <summary>
        /// Maps a combo box selection to the view types it offers; for example, "PROCLIM" yields
        /// the single-element attribute array, while any selection not listed returns null.
        /// </summary>
        public static string[] GetViewTypes(string cbSelection)
        {
            string[] viewType = null;
            string[] strCaseFeedProductType = new string[] { "CASE            FEEDSTOCK", "CASE            PRODUCT", "CASE            CAPACITY","CASE            PROCLIM", "FEEDSTOCK         CASE", "PRODUCT            CASE", "CAPACITY            CASE", "PROCLIM             CASE" };
            string[] strNodeQualityType = new string[] { "FEEDSTOCK         QUALITY", "PRODUCT            QUALITY" };
            string[] strNodeAttribute = new string[] { "CASE            ATTRIBUTE" };
            switch (cbSelection)
            {
                case "ATTRIBUTE":
                    viewType = strCaseFeedProductType;
                    break;
                case "CASE":
                    viewType = strNodeQualityType;
                    break;
                case "FEEDSTOCK":
                case "PRODUCT":
                case "CAPACITY":
                case "PROCLIM" :
                    viewType = strNodeAttribute;
                    break;
            }
            return viewType;
        }

        private void SelectKpi(System.Windows.Forms.ListViewItem selItem, List<string> colNames)
        { 
            string selRow = selItem.SubItems[0].Text;

            this.SelectedKpiList.Clear();
            // The add button is enabled only when the lookup reports success; after a failure it
            // keeps whatever state it had before.
            if (App.PimsADA.GetPolarChartKpi(this.PolarChartDataType, selRow, colNames))
            {
                App.PimsADA.ProductTargetControl.EnableAddButton(true);
            }
        }

        private void SetPolarChartPimsDataType()
        {
            string strCBType = this.PolarChartDataType.TreeViewCBType;

            // Combo box types that are not listed leave PolarChartPimsDataType at its previous
            // value.
            switch (strCBType){
                case "FEEDSTOCK":
                    this.PolarChartPimsDataType = PimsDataType.CaseFeed;
                    break;
                case "PRODUCT":
                    this.PolarChartPimsDataType = PimsDataType.CaseProd;
                    break;
                case "CAPACITY":
                    this.PolarChartPimsDataType = PimsDataType.CapacityTarget;
                    break;
                case "PROCLIM":
                    this.PolarChartPimsDataType =  PimsDataType.ProcessLimits;
                    break;
            }
        }
    }
}
