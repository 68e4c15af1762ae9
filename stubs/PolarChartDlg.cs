// Stand-in for the polar chart form of the maker's Belnelia.SupplyChain.PIMS.EconomicsDriver
// library. The chart drawing is a renderer and is not rebuilt: a plain panel stands in for it.
// Its list is real: a row per case of the solution, a column per tag of the result table that
// the configuration names, the activities in the cells, all read from the results database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using AspenPimsDataSource;

namespace Belnelia.SupplyChain.PIMS.EconomicsDriver
{
    public class PolarChartDlg : Form
    {
        private readonly DataModelInfo modelInfo;
        private readonly Panel chartPanel = new Panel();
        private bool overlay;

        public ListViewCtrl ListViewControl { get; private set; }

        public PolarChartDlg(DataModelInfo modelInfo)
        {
            this.modelInfo = modelInfo;
            ListViewControl = new ListViewCtrl();
            ListViewControl.MultiSelect = false;
            ListViewControl.Dock = DockStyle.Fill;
            chartPanel.Dock = DockStyle.Top;
            chartPanel.Height = 200;
            Controls.Add(ListViewControl);
            Controls.Add(chartPanel);
        }

        public void SetConfigureType(ConfigType type)
        {
            modelInfo.configType = type.ConfigureType;
        }

        public void ReloadControl()
        {
            DisplayControl();
        }

        public void ShowAll()
        {
            DisplayControl();
        }

        public void SetOverlay(bool on)
        {
            overlay = on;
        }

        /// <summary>
        /// Fills the list: first cell "&lt;case id&gt;-&lt;description&gt;", columns
        /// "&lt;chart type&gt;-&lt;tag&gt;".
        /// </summary>
        public void DisplayControl()
        {
            ListViewControl.BeginUpdate();
            ListViewControl.Items.Clear();
            ListViewControl.Columns.Clear();
            PimsDataSource results = ProcLimCaseDataSrc.ForConfigType(modelInfo.configType, modelInfo);
            if (results != null)
            {
                DataTable rows = results.GetDataTable();
                SortedSet<string> tags = new SortedSet<string>();
                foreach (DataRow row in rows.Rows)
                {
                    tags.Add(row["Tag"].ToString());
                }
                ListViewControl.Columns.Add("Case", 120);
                foreach (string tag in tags)
                {
                    ListViewControl.Columns.Add(modelInfo.configType + "-" + tag, 90);
                }

                HashSet<string> cases = new HashSet<string>();
                foreach (DataRow caseRow in new PimsCaseDataSrc(modelInfo).GetDataTable().Rows)
                {
                    string caseId = caseRow["CaseID"].ToString();
                    if (!cases.Add(caseId))
                    {
                        continue;
                    }
                    ListViewItem item = new ListViewItem(caseId + "-" + caseRow["Description"]);
                    foreach (string tag in tags)
                    {
                        DataRow[] found = rows.Select("CaseID=" + caseId + " AND Tag='" + tag.Replace("'", "''") + "'");
                        item.SubItems.Add(found.Length > 0 ? found[0]["Activity"].ToString() : "");
                    }
                    ListViewControl.Items.Add(item);
                }
            }
            ListViewControl.EndUpdate();
        }
    }
}
