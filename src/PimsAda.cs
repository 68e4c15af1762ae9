/*
 * Reads solved PIMS model solutions from a database and lets the user choose a solution, node,
 * period and cases. It then gathers KPI production targets picked in a KPI list view and on a
 * polar chart, and saves, loads or sends those targets. When the constructor gets a non-null
 * connection string, it creates an OLE DB connection and loads the solution list. Several pieces
 * of state are static and shared: PimsSolution.Current, PimsSolution.ModelInfo, the connection on
 * App, and the Modified flag on ProductionTargetCollection. Targets flow from
 * KpiListViewControl.SelectedKpiCollection and PolarChartControl.SelectedKpiList into
 * ProductTargetControl's target and case collections. From there they go to .kpi files or the
 * settings file through PersistKPI, or to the integrator as a BPD string. SetSelectedSolution must
 * run before the node, period and case setters, and SetSelectedNode must run before
 * CreateKpiListView or GetPimsModelName, because both read currentNode.
 */
using Belnelia.Integration.Pims.Integrator;
using Belnelia.Pims.Integration;
using Belnelia.SupplyChain.DotNet.Util;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;
using Belnelia.SupplyChain.PIMS.PimsDoctor;
using AspenPimsDataSource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using WfHelp = System.Windows.Forms.Help;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    #region class PimsAda

    internal sealed class PimsAda
    {
        #region properties

        /// <summary>
        /// Set by CreatePolarChart; ShowAll and Overlay check it for null, but AddSelectedKpiList,
        /// ClearSelectedKpi and DefaultOrgDataType use it directly.
        /// </summary>
        public PolarChart PolarChartControl { get; set; }
        public KpiListView KpiListViewControl { get; set; }
        public TargetControl ProductTargetControl { get; set; }
        public String ModelDir { get; set; }
        public String ConnectionString { get; set; }
        public PimsAdaSettings Settings { get; set; }

        /// <summary>
        /// Filled by CreateSolutionList in the order the data table returns rows;
        /// SetSelectedSolution searches it by Description.
        /// </summary>
        private List<PimsSolution> solutionList = new List<PimsSolution>();
        /// <summary>
        /// Stays null until SetSelectedNode finds a matching node name; GetPimsModelName and
        /// GetSelectedNode read its members directly.
        /// </summary>
        private PimsNode currentNode;
        /// <summary>
        /// Null until SetSelectedCases runs; GetSelectedCases replaces null with all cases of the
        /// current solution, while GetSelectedCase and AddSelectedKpiAllCases enumerate it as it
        /// is.
        /// </summary>
        private List<PimsCase> selectedCases;
        /// <summary>
        /// Starts as a new default period; SetSelectedPeriod replaces it only for multi-period
        /// models, so single-period models keep this default.
        /// </summary>
        private PimsPeriod currentPeriod = new PimsPeriod();
        /// <summary>
        /// SolutionId of the last row accepted by CreateSolutionList, or -1 when no row was
        /// accepted; passed to TargetUpdater.Refresh for each target.
        /// </summary>
        private int maxSolutionId = -1;
        #endregion

        #region public methods
        /// <summary>
        /// With a null connection string no connection is made and no solutions are loaded;
        /// UpdateProductionTargets then does nothing for this instance.
        /// </summary>
        public PimsAda(String connectionString)
        {
            if (connectionString != null)
            {
                ConnectionString = connectionString;
                // The connection has to exist before SetupConfiguration, which opens it through
                // App to read the solution rows.
                CreateDbConnection(ConnectionString);
                SetupConfiguration();
            }
        }

        internal void Refresh()
        {
            App.TopWindow.RecreateDisplayTabs();
        }

        internal void Print()
        {
            try
            {
                // A printing failure is reported in a message box, whereas PrintPreview ignores
                // any exception.
                this.KpiListViewControl.Print();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, PimsADA.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        internal void PrintPreview()
        {
            try
            {
                this.KpiListViewControl.PrintPreview();
            }
            catch
            {
            }
        }

        internal void Help()
        {
            Help("Passing_KPI_Targets_to_Aspen_Petroleum_Scheduler");
        }


        internal void Help(string topic)
        {
            // The help file is expected in the same directory as the executable; the topic is
            // addressed as "/html/" + topic + ".htm" inside it, so topic "X" becomes
            // "/html/X.htm".
            string helpFile = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            helpFile += "\\" + "PIMSWIN.chm";
            try
            {
                WfHelp.ShowHelp(null, helpFile, HelpNavigator.Topic, "/html/" + topic + ".htm");
            }
            catch
            {
                // Any exception from ShowHelp is reported as the file not being found, with the
                // full path that was tried.
                System.Windows.MessageBox.Show(PimsADA.Properties.Resources.CannotFind + " " + helpFile, PimsADA.Properties.Resources.Error,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        internal void LoadSettings()
        {
            // The settings file sits directly in ModelDir; if reading or deserializing throws,
            // Settings keeps its previous value, which may be null.
            string settingFile = ModelDir + System.IO.Path.DirectorySeparatorChar + CONSTANT.SETTINGS_FILENAME;
            try
            {
                StreamReader sr = new StreamReader(settingFile);
                String xml = sr.ReadToEnd();
                sr.Close();
                Settings = PimsAdaSettings.Deserialize(xml);
            }
            catch
            {
            }
        }

        internal void UpdateProductionTargets()
        {
            // Refreshes the targets stored in the loaded settings; Settings and its layout chain
            // must be non-null here.
            this.UpdateProductionTargets(Settings.LayoutSettings.TargetPaneSetting.Targets.ProductionTargets);
        }

        /// <summary>
        /// Each target is refreshed from the database up to maxSolutionId, and targets whose
        /// Refresh result is zero or less are removed; removals are gathered first so the
        /// collection is not changed while being enumerated.
        /// </summary>
        internal void UpdateProductionTargets(ProductionTargetCollection ProductionTargets)
        {
            if (ConnectionString != null)
            {
                List<ProductionTarget> removeTargets = new List<ProductionTarget>();
                foreach (var kpi in ProductionTargets)
                {
                    if (TargetUpdater.Refresh(kpi, ConnectionString, maxSolutionId) <= 0)
                    {
                        removeTargets.Add(kpi);
                    }
                }
                foreach (var t in removeTargets)
                {
                    ProductionTargets.Remove(t);
                }
            }
        }

        /*
         * Validate cases in KPI files that is different from current Opened model 
         */
        internal void ValidateCases(ProductionTargetCollection TargetCollection, TargetCaseCollection CaseCollection)
        {
            // Keeps only cases whose id matches a target's CaseId converted to int, and a
            // non-numeric target CaseId makes Convert.ToInt32 throw. Example: targets with case
            // ids "1" and "3" and cases 1, 2, 3 leave cases 1 and 3.
            TargetCaseCollection removeCases = new TargetCaseCollection();

            for (int i = 0; i < CaseCollection.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < TargetCollection.Count && !found; j++)
                {
                    if (CaseCollection[i].CaseId == Convert.ToInt32(TargetCollection[j].CaseId))
                    {
                        found = true;
                    }
                }

                if (!found)
                    removeCases.Add(CaseCollection[i]);
            }

            foreach (var t in removeCases)
                CaseCollection.Remove(t);
        }

        internal void SaveSettings()
        {
            // Exceptions from opening the file, saving the layout or serializing are all ignored.
            string settingFile = ModelDir + System.IO.Path.DirectorySeparatorChar + CONSTANT.SETTINGS_FILENAME;
            try
            {
                StreamWriter sw = new StreamWriter(settingFile);
                if (Settings == null)
                {
                    Settings = new PimsAdaSettings();
                }
                // The window layout is saved into Settings first, then the target pane gets a
                // fresh PersistKPI snapshot of the target control's three collections before
                // serializing.
                App.TopWindow.SaveLayout();
                Settings.LayoutSettings.TargetPaneSetting.Targets = new PersistKPI(ProductTargetControl.TargetCollection, ProductTargetControl.CaseCollection,
                    ProductTargetControl.CommentCollection);
                sw.Write(Settings.Serialize());
                sw.Close();
            }
            catch
            {
            }
        }
        
        internal void ExploreModel()
        {
            // When ModelDir is unset it is built from registry values under OPTION_KEY: a missing
            // home directory falls back to the current directory, and a missing model name gives
            // the home directory followed by a separator.
            if (string.IsNullOrEmpty(ModelDir))
            {
                string homeDir;
                if (!GetRegistryValue(CONSTANT.OPTION_KEY, CONSTANT.HOMEDIR_VALUE, out homeDir))
                {
                    homeDir = Environment.CurrentDirectory;
                }
                string model;
                if (!GetRegistryValue(CONSTANT.OPTION_KEY, CONSTANT.MODEL_VALUE, out model))
                {
                    model = "";
                }
                ModelDir = homeDir + System.IO.Path.DirectorySeparatorChar + model;
            }
            // Process.Start hands the directory path to the shell, which opens it.
            Process.Start(ModelDir);
        }

        internal void LoadTargets()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = ModelDir.Clean();
            dlg.DefaultExt = ".kpi";
            dlg.Filter = "PIMS KPI (.kpi)|*.kpi";
            try
            {
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    // The save prompt appears only when targets exist and the static Modified flag
                    // is set; SaveTargets then shows its own dialog before the chosen file is
                    // loaded.
                    if ((ProductTargetControl.TargetCollection.Count > 0) && ProductionTargetCollection.Modified)
                    {
                        MessageBoxResult xresult = System.Windows.MessageBox.Show(PimsADA.Properties.Resources.DoYouWantSaveTargets, PimsADA.Properties.Resources.Target, MessageBoxButton.YesNo);
                        if (xresult == MessageBoxResult.Yes)
                        {
                            this.SaveTargets();
                        }
                    }

                    string fileName = dlg.FileName;
                    // The bool returned by LoadKPI is not used; read or deserialize errors are
                    // caught below and shown as a message.
                    this.LoadKPI(fileName);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        internal void SaveTargets()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.InitialDirectory = ModelDir.Clean();
            dlg.DefaultExt = ".kpi";
            dlg.Filter = "PIMS KPI (.kpi)|*.kpi";
            try
            {
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    string fileName = dlg.FileName;
                    this.SaveKPI(fileName);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Checks run in this order: endpoint in the registry, at least one target, BPD string
        /// built, BPD valid. Each failing check shows a message where noted and returns false.
        /// </summary>
        internal bool SendTargets()
        {
            string svcServerAndPortDefault = "scheduler-host.example:9995";
            try
            {
                // The out argument replaces the initial value; without the registry value the user
                // is told to configure integration first.
                if (!GetRegistryValue(CONSTANT.ENDPOINT_KEY, CONSTANT.ENDPOINT_VALUE, out svcServerAndPortDefault))
                {
                    System.Windows.MessageBox.Show(PimsADA.Properties.Resources.PleaseSetupIntegrationConfigurationFirst, PimsADA.Properties.Resources.SendTargets,
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }


                if (ProductTargetControl.TargetCollection.Count == 0)
                {
                    return false;
                }
                AtIntegratorKpi integrator = new AtIntegratorKpi(svcServerAndPortDefault, AtIntegrator.IntegrationType.Scheduling);

                // GetBPD returns null when the targets cannot be turned into a BPD string.
                string bpdString = ProductTargetControl.TargetCollection.GetBPD(ModelDir);
                if (bpdString == null)
                {
                    System.Windows.MessageBox.Show(PimsADA.Properties.Resources.FailedToBuidTargetBPD, PimsADA.Properties.Resources.SendTargets,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                BpdProductionTarget.OutputToBpdLog("ADA ValidateBPD Begin");
                if (!BpdProductionTarget.ValidateBPD(bpdString))
                {
                    System.Windows.MessageBox.Show(PimsADA.Properties.Resources.InvalidTargetBPD, PimsADA.Properties.Resources.SendTargets,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                // The wait cursor lasts for the duration of the send; a successful send marks the
                // target collection as Sent.
                using(new WaitCursor())
                {
                    if (integrator.Send(bpdString))
                    {
                        ProductTargetControl.TargetCollection.Sent = true;
                        System.Windows.MessageBox.Show(PimsADA.Properties.Resources.TargetsSentSuccessfully, PimsADA.Properties.Resources.SendTargets,
                            MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(PimsADA.Properties.Resources.FailedToSendTargets, PimsADA.Properties.Resources.SendTargets,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, PimsADA.Properties.Resources.SendTargets, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The first solution whose Description equals the argument becomes the static
        /// PimsSolution.Current; with no match, Current is left unchanged.
        /// </summary>
        internal void SetSelectedSolution(string solution)
        {
            for (int i = 0; i < solutionList.Count; ++i)
            {
                PimsSolution ps = solutionList[i];
                if (ps.Description == solution)
                {
                    PimsSolution.Current = ps;
                    break;
                }
            }
        }

        internal List<PimsSolution> SolutionList
        {
            get { return solutionList; }
        }

        /// <summary>
        /// Searches the nodes of PimsSolution.Current, so a solution must be selected first; with
        /// no match, the previous node stays selected.
        /// </summary>
        internal void SetSelectedNode(string node)
        {
            foreach (PimsNode pn in PimsSolution.Current.Nodes)
            {
                if (pn.NodeName == node)
                {
                    currentNode = pn;
                    break;
                }
            }
        }

        /// <summary>
        /// For single-period models the argument is ignored and the default period remains.
        /// </summary>
        internal void SetSelectedPeriod(string period)
        {
            if (PimsSolution.Current.IsMultiPeriodModel)
            {
                foreach (PimsPeriod pp in PimsSolution.Current.Periods)
                {
                    if (pp.Tag == period)
                    {
                        currentPeriod = pp;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the previous selection. Cases are added in the order of the input ids, ids
        /// matching no case are skipped, and an id given twice adds its case twice.
        /// </summary>
        internal void SetSelectedCases(List<String> cases)
        {
            selectedCases = new List<PimsCase>();
            for(int i = 0; i < cases.Count; i++)
            {
                foreach(PimsCase pc in PimsSolution.Current.Cases)
                {
                    if(pc.CaseId.ToString() == cases[i])
                    {
                        selectedCases.Add(pc);
                    }
                }
            }
        }


        /// <summary>
        /// Needs selectedCases to be set by SetSelectedCases or GetSelectedCases beforehand.
        /// </summary>
        internal List<string> GetSelectedCase()
        {
            List<string> selectedCaseNames = new List<string>();
            foreach (PimsCase pimsCase in selectedCases)
            {
                string caseid = pimsCase.CaseId.ToString();
                selectedCaseNames.Add(caseid);
            }
            return selectedCaseNames;
        }

        internal PimsPeriod CurrentPeriod
        {
            get { return currentPeriod; }
        }

        internal PimsNode CurrentNode
        {
            get { return currentNode; }
        }

        internal string GetPimsModelName()
        {
            return currentNode.NodeName;
        }

        internal Dictionary<string, List<string>> GetKpiComments()
        {
            // Comments are given period ids from the case collection before being read out as a
            // dictionary.
            ProductTargetControl.CommentCollection.AssignPeriodIds(ProductTargetControl.CaseCollection);
            return ProductTargetControl.CommentCollection.GetComments();
        }

        internal void ShowAll()
        {
            if (PolarChartControl != null)
            {
                PolarChartControl.PolarChartForm.ShowAll();
            }
        }

        internal void Overlay(bool bOn)
        {
            if (PolarChartControl != null)
            {
                PolarChartControl.PolarChartForm.SetOverlay(bOn);
            }
        }

        /// <summary>
        /// A value of -1 stores the current static display type as the last one; any other value is
        /// cast to KPIDisplayType and becomes the current type.
        /// </summary>
        internal void SetKpiDisplayType(int sel)
        {
            if (sel == -1)
            {
                KpiListView.LastDisplayType = KpiListView.KpiDisplayType;
            }
            else
            {
                KpiListView.KpiDisplayType = (KPIDisplayType)sel;
            }
        }

        /// <summary>
        /// Adds the KPIs selected in the KPI list, then those picked on the polar chart, once.
        /// </summary>
        internal void AddSelectedKpi()
        {
            foreach (var kpi in KpiListViewControl.SelectedKpiCollection)
            {
                this.AddSelectedKpi(kpi);
            }
            // Polar chart picks go through the same AddSelectedKpi path, whose Contains check
            // drops any already added from the list view; afterwards the target control redraws
            // and both selections are cleared.
            AddSelectedKpiList();
            this.ProductTargetControl.Refresh();

            this.ClearSelectedKpi();
        }

        /// <summary>
        /// Null KPIs and KPIs without a tag are ignored; a CaseId of CONSTANT.ALL_CASES is expanded
        /// into one copy per selected case.
        /// </summary>
        internal void AddSelectedKpi(ProductionTarget kpi)
        {
            if (kpi == null)
            {
                return;
            }

            if (kpi.Tag == null)
            {
                return;
            }

            if (kpi.CaseId == CONSTANT.ALL_CASES)
            {
                AddSelectedKpiAllCases(kpi);
                return;
            }

            // Check for duplicated item
            if (ProductTargetControl.TargetCollection.Contains(kpi))
            {
                return;
            }

            ProductTargetControl.TargetCollection.Add(kpi);

            // A case entry is keyed by case and period id. When none exists it is built from the
            // current solution's case, with the period found by tag for multi-period models or the
            // case's own period otherwise.
            TargetCase tCase = ProductTargetControl.CaseCollection.Find(kpi.CaseId, kpi.PeriodId);
            if (tCase == null)
            {
                var pimsCase = PimsSolution.Current.FindCase(kpi.CaseId);
                if (pimsCase != null)
                {
                    tCase = new TargetCase(pimsCase);
                    PimsPeriod period;
                    if (PimsSolution.Current.IsMultiPeriodModel)
                    {
                        period = PimsSolution.Current.FindPeriod(pimsCase.CaseId.ToString(), kpi.PeriodTag);
                    }
                    else
                    {
                        period = PimsSolution.Current.FindPeriod(pimsCase.CaseId.ToString());
                    }
                    if (period != null)
                    {
                        tCase.PeriodId = period.PeriodId;
                        tCase.PeriodTag = period.Tag;
                        tCase.StartDate = period.StartDate;
                        tCase.EndDate = period.EndDate;
                    }
                    ProductTargetControl.CaseCollection.Add(tCase);
                }
            }
            // When the case was not found, tCase is still null and the period tag stays as it is.
            if(tCase != null && !PimsSolution.Current.IsMultiPeriodModel)
            {
                // For single-period models the target takes its period tag from the case entry, so
                // target and case carry the same tag.
                kpi.PeriodTag = tCase.PeriodTag;
            }
        }

        internal void ClearSelectedKpi()
        {
            // Clears the list view and polar chart selections and disables the Add button, so
            // PolarChartControl must exist here.
            KpiListViewControl.SelectedKpi = null;
            this.KpiListViewControl.ClearItemsSelected();
            this.PolarChartControl.SelectedKpiList.Clear();
            ProductTargetControl.EnableAddButton(false);
        }
        
        /// <summary>
        /// Each selected case gets a new ProductionTarget built from kpi with that case's id, added
        /// through AddSelectedKpi so the duplicate check and case-entry creation apply to every
        /// copy.
        /// </summary>
        internal void AddSelectedKpiAllCases(ProductionTarget kpi)
        {
            foreach (PimsCase pimsCase in this.selectedCases)
            {
                ProductionTarget localKpi = new ProductionTarget(kpi);
                localKpi.CaseId = pimsCase.CaseId.ToString();
                localKpi.PeriodTag = kpi.PeriodTag;
                AddSelectedKpi(localKpi);
            }
        }

        internal bool GetPolarChartKpi(ConfigType type, string selItem, List<string> colNames)
        {
            List<String> tags = new List<String>();
            try
            {
                // Each column name must contain a '-'; the text between the first and second dash
                // becomes a tag. So "A-B-C" gives "B", and a name without a dash throws, which
                // returns false.
                foreach (String tag in colNames)
                {
                    string[] sTags = tag.Split('-');
                    tags.Add(sTags[1]);
                }
            }
            catch 
            {
                return false;
            }
            // Only the "ATTRIBUTE" combo type is handled, using the text before the first '-' of
            // selItem as the case id; any other type returns false.
            if (type.ComboBoxType == "ATTRIBUTE")
            {
                string[] caseIdType = selItem.Split('-');
                return GetAttributeCaseKPI(type.TreeViewCBType, caseIdType[0], tags);
            }

            return false;
        }

        /// <summary>
        /// A non-null PersistKPI replaces all three collections. UpdateProductionTargets runs
        /// before ValidateCases, so cases whose last targets were dropped by the refresh are
        /// removed too, and Modified is cleared at the end.
        /// </summary>
        internal bool DisplayTargets(PersistKPI persistKPI)
        {
            if (ValidateKPI(persistKPI))
            {
                ProductTargetControl.TargetCollection = persistKPI.ProductionTargets;

                ProductTargetControl.CaseCollection = persistKPI.TargetCases;

                ProductTargetControl.CommentCollection = persistKPI.TargetComments;

                this.UpdateProductionTargets(ProductTargetControl.TargetCollection);

                ValidateCases(ProductTargetControl.TargetCollection, ProductTargetControl.CaseCollection);

                this.UpdateTargetKPI();

                ProductTargetControl.FacilityTextValue.Text = persistKPI.Header.Model;

                ProductionTargetCollection.Modified = false;

                return true;
            }
            return false;
        }

        internal TargetControl CreateTargetControl()
        {
            return ProductTargetControl = new TargetControl();
        }

        /// <summary>
        /// Each selection is passed as a one-entry Hashtable keyed by its id; the solution and node
        /// must already be selected, and cases default to all cases when none were selected.
        /// </summary>
        internal KpiListView CreateKpiListView(string viewType)
        {
            Hashtable solutionTime = this.GetSelectedSolution();
            Hashtable nodeName = this.GetSelectedNode();
            Hashtable spTag = this.GetSelectedPeriods();
            Hashtable caseTime = this.GetSelectedCases();

            return KpiListViewControl = new KpiListView(viewType, ModelDir, solutionTime, nodeName, spTag, caseTime, ConnectionString);
        }

        internal PolarChart CreatePolarChart(ConfigType type = null)
        {
            try
            {
                // Errors while refreshing model info are ignored, so the chart is still built from
                // whatever ModelInfo already holds.
                PimsSolution.Current.UpdateDataModelInfo();
                if(type!=null)
                {
                    PimsSolution.ModelInfo.configType = type.ConfigureType;
                }
            }
            catch
            {
            }
            PolarChartControl = new PolarChart(PimsSolution.ModelInfo);
            if (type != null)
            {
                PolarChartControl.PolarChartDataType = type;
            }
            return PolarChartControl;
        }

        internal String[] GetSolutionList()
        {
            return PimsSolution.GetSolutionNameList(solutionList);
        }

        internal PimsDataType DefaultOrgDataType
        {
            get
            {

                // Tab index 0 means the polar chart supplies the data type; any other tab uses the
                // KPI list view.
                if (App.TopWindow.DisplayTabCtrl.SelectedIndex != 0)
                {
                    return this.KpiListViewControl.KpiPimsDataType;
                }
                else
                {
                    return this.PolarChartControl.PolarChartPimsDataType;
                }
            }
        }
        #endregion

        #region Private Methods
        private void SetupConfiguration()
        {
            // If the connection cannot be opened, the solution list stays empty.
            if (!App.OpenDatabaseConnection())
            {
                return;
            }
           
            try
            {
                CreateSolutionList();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(PimsADA.Properties.Resources.FailedToCreateSolutions + ": " + ex.Message + "\n\n" +
                    PimsADA.Properties.Resources.PleaseVerifyThatTheModelMatrixWasSolved + ".", PimsADA.Properties.Resources.Error,
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                // The error is shown and then rethrown out of the constructor; the finally block
                // still closes the connection.
                throw ex;
            }
            finally
            {
                App.CloseDatabaseConnection();
            }
        }

        private void CreateDbConnection(string connectionString)
        {
            try
            {
                // One factory and one connection are stored on both App and the static ModelInfo,
                // so later data sources share them; a failure here is only shown in a message.
                DataModelInfo dataModelInfo = PimsSolution.ModelInfo;
                OleDbDataObjectFactory dbDataObjectFactory = 
                    new OleDbDataObjectFactory();
                App.DbDataObjectFactory = dbDataObjectFactory;
                dataModelInfo.dataObjectFactory = dbDataObjectFactory;
                IDbConnection dbConnection = App.DbDataObjectFactory.CreateDbConnection(connectionString);
                App.DbConnection = dbConnection;
                dataModelInfo.dbConnection = dbConnection;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(PimsADA.Properties.Resources.Error + ": " + ex.ToString());
            }
        }

        private void CreateSolutionList()
        {
            try
            {
                PimsSolutionDataSrc dataSrc = new PimsSolutionDataSrc(PimsSolution.ModelInfo);
                foreach (DataRow row in dataSrc.GetDataTable().Rows)
                {
                    // Rows with a null SolutionID or a DBNull DateTime are skipped.
                    if (!row.IsNull("SolutionID"))
                    {
                        if (row["DateTime"] != DBNull.Value)
                        {
                            PimsSolution ps = PimsSolution.FromRow(row);
                            solutionList.Add(ps);
                            // maxSolutionId takes the id of each accepted row in turn, ending with
                            // the last one; it is the largest id only if rows come in ascending
                            // order.
                            maxSolutionId = ps.SolutionId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private Hashtable GetSelectedSolution()
        {
                Hashtable CurSelSolution = new Hashtable();
            CurSelSolution.Add(PimsSolution.Current.SolutionId, PimsSolution.Current.Description);
            return CurSelSolution;
        }

        private Hashtable GetSelectedNode()
        {
            Hashtable CurSelNode = new Hashtable();
            // Node and Period are created with default(...) and filled field by field before being
            // stored as Hashtable values.
            Node nd = default(Node);
            nd.Description = currentNode.NodeName;
            nd.Type = currentNode.Type;
            CurSelNode.Add(currentNode.NodeId, nd);
            return CurSelNode;
        }

        private Hashtable GetSelectedPeriods()
        {
            Hashtable SPTags = new Hashtable();
            Period p = default(Period);
            p.Description = currentPeriod.Description;
            p.Tag = currentPeriod.Tag;
            int key = currentPeriod.PeriodId;
            SPTags.Add(key, p);
            return SPTags;
        }

        private Hashtable GetSelectedCases()
        {
            Hashtable CurSelCases = new Hashtable();

            // With no earlier selection, all cases of the current solution are used and kept as
            // the selection.
            if (selectedCases == null)
            {
                selectedCases = PimsSolution.Current.Cases;
            }

            foreach (PimsCase pimsCase in selectedCases)
            {
                // Hashtable.Add throws ArgumentException if the same case id occurs twice in the
                // selection.
                CurSelCases.Add(pimsCase.CaseId, pimsCase.Description);
            }
            return CurSelCases;
        }

        /// <summary>
        /// Both a null list and an empty list return without changes.
        /// </summary>
        private void AddSelectedKpiList()
        {
            if (PolarChartControl.SelectedKpiList == null)
            {
                return;
            }
            if (PolarChartControl.SelectedKpiList.Count == 0)
            {
                return;
            }
            foreach (var kpi in PolarChartControl.SelectedKpiList)
            {
                AddSelectedKpi(kpi);
            }
        }
        private bool GetAttributeCaseKPI(string polarChartType, string caseId, List<String> tags)
        {
            PimsDataType dataType;
            // Only these four chart types map to a data type; any other returns false before the
            // data view is queried.
            switch (polarChartType)
            {
                case "PROCLIM":
                    dataType = PimsDataType.ProcessLimit;
                    break;

                case "CAPACITY":
                    dataType = PimsDataType.ProcessCapacity;
                    break;

                case "FEEDSTOCK":
                    dataType = PimsDataType.Feedstock;
                    break;
                case "PRODUCT":
                    dataType = PimsDataType.Product;
                    break;
                default:
                    {
                        return false;
                    }
            }

            DataView dv = PimsSolution.Current.GetDataView(polarChartType, caseId, tags);
            if (dv == null)
            {
                return false;
            }

            foreach (DataRowView drv in dv)
            {
                // Each row of the view becomes a KPI appended to the polar chart's selection,
                // which AddSelectedKpi later reads.
                PolarChartControl.SelectedKpiList.Add(CreateKpi(drv, dataType, caseId));
            }
            return true;
        }

        /// <summary>
        /// The target of one result row of a case, in the current period.
        /// </summary>
        internal ProductionTarget CreateKpi(DataRowView drv, PimsDataType dataType, string caseId)
        {
            ProductionTarget kpi = new ProductionTarget();
            kpi.Tag = drv[CONSTANT.COLUMNNAME_TAG].ToString();
            kpi.Description = drv[CONSTANT.COLUMNNAME_DESCRIPTION].ToString();
            kpi.Type = "Activity";
            // Activity and marginal value are parsed with Double.Parse using the current culture,
            // so a cell that does not parse as a number throws.
            kpi.Value = Double.Parse(drv[CONSTANT.COLUMNNAME_ACTIVITY].ToString());
            kpi.Margin = Double.Parse(drv[CONSTANT.COLUMNNAME_MARGINALVALUE].ToString());
            kpi.OrgType = dataType;
            kpi.CaseId = caseId;

            if (PimsSolution.Current.IsMultiPeriodModel)
            {
                kpi.PeriodId = CurrentPeriod.PeriodId.ToString();
                kpi.PeriodTag = CurrentPeriod.Tag;
            }
            else
            {
                // Single-period models always use period id "0" and tag ".".
                kpi.PeriodId = "0";
                kpi.PeriodTag = ".";
            }
            kpi.Comment = kpi.DefaultComment;
            return kpi;
        }

        private bool LoadKPI(String kpiFile)
        {
            // Exceptions from reading or deserializing are not caught here and reach LoadTargets.
            StreamReader sr = new StreamReader(kpiFile);
            String xml = sr.ReadToEnd();
            sr.Close();
            PersistKPI persistKPI = PersistKPI.Deserialize(xml);

            return DisplayTargets(persistKPI);
        }

        private bool SaveKPI(String kpiFile)
        {
            // With no targets nothing is written and the Modified flag stays as it was.
            if (ProductTargetControl.TargetCollection.Count == 0)
            {
                return false;
            }

            StreamWriter sw = new StreamWriter(kpiFile);

            PersistKPI persistKPI = new PersistKPI(ProductTargetControl.TargetCollection, ProductTargetControl.CaseCollection, 
                ProductTargetControl.CommentCollection);
            sw.Write(persistKPI.Serialize());
            sw.Close();
            ProductionTargetCollection.Modified = false;
            return true;
        }

        private bool ValidateKPI(PersistKPI kpi)
        {
            if (kpi == null)
            {
                return false;
            }
            return true;
        }

        private void UpdateTargetKPI()
        {
            ProductTargetControl.Refresh();
        }

        public static Boolean GetRegistryValue(String key, String value, out string data)
        {
            data = null;
            // Reads from HKEY_CURRENT_USER. data is null and the result false when the key or the
            // value is missing, and the cast throws if the value is not a string.
            using (Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key, Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree))
            {
                if (subKey != null)
                {
                    String result = (String)subKey.GetValue(value);
                    if (result != null)
                    {
                        data = result;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Depth-first search of the visual tree that descends into each child before its later
        /// siblings and returns the first element of type T with the given Name, or null when none
        /// matches.
        /// </summary>
        public static T GetFrameworkElementByName<T>(FrameworkElement referenceElement, String name)
            where T : FrameworkElement
        {
            FrameworkElement foundFrameworkElement = null;

            for (int i = 0;
                i < VisualTreeHelper.GetChildrenCount(referenceElement); i++)
            {
                foundFrameworkElement =
                    VisualTreeHelper.GetChild(referenceElement, i) as FrameworkElement;
                if (foundFrameworkElement != null)
                {
                    if (foundFrameworkElement is T
                        && foundFrameworkElement.Name == name)
                    {
                        break;
                    }
                    else
                    {
                        foundFrameworkElement = GetFrameworkElementByName<T>
                            (foundFrameworkElement, name);
                        if (foundFrameworkElement != null)
                        {
                            break;
                        }
                    }
                }
            }

            return foundFrameworkElement as T;
        }
        #endregion
    }
    #endregion
}
