/*
 * Fills a printable list with one attribute's result rows for the cases in caseTime, laid out
 * either as a row per case or as a row per tag. The constructor splits the view type into layout
 * and attribute. Both fill methods read rows through ReadCases, which asks PimsSolution.Current
 * for each case's rows and filters them by the static KpiDisplayType. Each item's Tag holds a
 * ProductionTarget made by CreateKpi, and a selection change copies clones of the selected targets
 * into SelectedKpiCollection. Printing first builds a header from the four hashtables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using Belnelia.Pims.Integration;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;
using Belnelia.SupplyChain.PIMS.PimsDoctor;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    /// <summary>
    /// The KPI list: the result rows of the selected cases for one attribute, either a row per case
    /// and tag ("CASE &lt;attribute&gt;") or a row per tag with a column per case
    /// ("&lt;attribute&gt; CASE").
    /// </summary>
    public partial class KpiListView : UserControl
    {
        /// <summary>
        /// Static, so one value serves every list. ReadCases reads it while the constructor runs,
        /// so it must be set before a list is built, and a change only shows in lists built
        /// afterwards.
        /// </summary>
        public static KPIDisplayType KpiDisplayType { get; set; }
        public static KPIDisplayType LastDisplayType { get; set; }

        internal PimsDataType KpiPimsDataType { get; private set; }
        /// <summary>
        /// Replaced on each selection change, never edited in place; it holds clones, so edits to
        /// its targets leave the item tags untouched.
        /// </summary>
        internal List<ProductionTarget> SelectedKpiCollection { get; private set; }
        internal ProductionTarget SelectedKpi { get; set; }

        private readonly string attribute;
        /// <summary>
        /// solutionTime, nodeName and spTag feed only the print header; caseTime, keyed by int case
        /// ids, also decides which cases are read and in what order.
        /// </summary>
        private readonly Hashtable solutionTime;
        private readonly Hashtable nodeName;
        private readonly Hashtable spTag;
        private readonly Hashtable caseTime;

        public KpiListView(string viewType, string modelDir, Hashtable solutionTime, Hashtable nodeName,
            Hashtable spTag, Hashtable caseTime, string connectionString)
        {
            InitializeComponent();
            this.solutionTime = solutionTime;
            this.nodeName = nodeName;
            this.spTag = spTag;
            this.caseTime = caseTime;
            SelectedKpiCollection = new List<ProductionTarget>();

            // A null separator splits on white space and empty entries are dropped, so "CASE
            // FEEDSTOCK" still gives two words; a null view type gives none.
            string[] words = (viewType ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Any other word count leaves attribute null and the list without columns, rows or
            // selection handler.
            if (words.Length != 2)
            {
                return;
            }
            // Case-sensitive: "CASE FEEDSTOCK" gives a row per case and "FEEDSTOCK CASE" a row per
            // tag, both with attribute FEEDSTOCK; with "case" first, "case" itself becomes the
            // attribute.
            bool rowPerCase = words[0] == "CASE";
            attribute = rowPerCase ? words[1] : words[0];
            KpiPimsDataType = ToPimsDataType(attribute);

            if (rowPerCase)
            {
                FillRowPerCase();
            }
            else
            {
                FillRowPerTag();
            }
            ListViewControl.SelectedIndexChanged += ListViewControl_SelectedIndexChanged;
        }

        internal void Print()
        {
            SetPrintInfo();
            ListViewControl.Print();
        }

        internal void PrintPreview()
        {
            SetPrintInfo();
            ListViewControl.PrintPreview();
        }

        internal void ClearItemsSelected()
        {
            ListViewControl.SelectedItems.Clear();
        }

        #region Private Methods
        /// <summary>
        /// Follows the attribute as PolarChart.SetPolarChartPimsDataType maps it.
        /// </summary>
        private static PimsDataType ToPimsDataType(string attribute)
        {
            switch (attribute)
            {
                case "FEEDSTOCK":
                    return PimsDataType.CaseFeed;
                case "PRODUCT":
                    return PimsDataType.CaseProd;
                case "CAPACITY":
                    return PimsDataType.CapacityTarget;
                default:
                    return PimsDataType.ProcessLimits;
            }
        }

        /// <summary>
        /// The selected cases by id, each with the rows to show: all, or only those at a min or max
        /// bound (a non-zero marginal value).
        /// </summary>
        private List<KeyValuePair<int, DataRowView[]>> ReadCases()
        {
            List<KeyValuePair<int, DataRowView[]>> cases = new List<KeyValuePair<int, DataRowView[]>>();
            // Sorted by id, so rows and columns come in ascending case order: keys {3, 1} read
            // case 1, then case 3. A key that isn't an int makes Cast throw.
            foreach (int caseId in caseTime.Keys.Cast<int>().OrderBy(id => id))
            {
                DataView dv = PimsSolution.Current.GetDataView(attribute, caseId.ToString(), new List<string>());
                // A case without a data view is skipped, so in the row-per-tag layout it also gets
                // no column.
                if (dv == null)
                {
                    continue;
                }
                // Every choice other than All keeps only rows with a non-zero MarginalValue,
                // whatever the attribute, so CapacityAtMinMax filters a FEEDSTOCK list the same
                // way.
                DataRowView[] rows = dv.Cast<DataRowView>()
                    .Where(row => KpiDisplayType == KPIDisplayType.All || Convert.ToDouble(row["MarginalValue"]) != 0)
                    .ToArray();
                cases.Add(new KeyValuePair<int, DataRowView[]>(caseId, rows));
            }
            return cases;
        }

        private void FillRowPerCase()
        {
            foreach (string column in new string[] { PimsADA.Properties.Resources.Case, PimsADA.Properties.Resources.Tag,
                PimsADA.Properties.Resources.Description, PimsADA.Properties.Resources.Value, PimsADA.Properties.Resources.Margin })
            {
                ListViewControl.Columns.Add(column, 100);
            }
            foreach (KeyValuePair<int, DataRowView[]> kase in ReadCases())
            {
                foreach (DataRowView row in kase.Value)
                {
                    System.Windows.Forms.ListViewItem item = new System.Windows.Forms.ListViewItem(new string[] {
                        kase.Key + "-" + caseTime[kase.Key], row["Tag"].ToString(), row["Description"].ToString(),
                        row["Activity"].ToString(), row["MarginalValue"].ToString() });
                    // The target carries this row's own case id, whereas the row-per-tag layout
                    // uses CONSTANT.ALL_CASES.
                    item.Tag = CreateKpi(row, kase.Key.ToString());
                    ListViewControl.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// A row per tag, its activity in each case's column; its target is for all cases and
        /// carries the values of the first case that has the tag.
        /// </summary>
        private void FillRowPerTag()
        {
            ListViewControl.Columns.Add(PimsADA.Properties.Resources.Tag, 100);
            ListViewControl.Columns.Add(PimsADA.Properties.Resources.Description, 150);
            List<KeyValuePair<int, DataRowView[]>> cases = ReadCases();
            // Keyed by tag, so a tag found in several cases shares one row, and rows come out in
            // the dictionary's string order of tags.
            SortedDictionary<string, System.Windows.Forms.ListViewItem> items = new SortedDictionary<string, System.Windows.Forms.ListViewItem>();
            for (int i = 0; i < cases.Count; i++)
            {
                ListViewControl.Columns.Add(cases[i].Key + "-" + caseTime[cases[i].Key], 100);
                foreach (DataRowView row in cases[i].Value)
                {
                    string tag = row["Tag"].ToString();
                    System.Windows.Forms.ListViewItem item;
                    if (!items.TryGetValue(tag, out item))
                    {
                        item = new System.Windows.Forms.ListViewItem(new string[] { tag, row["Description"].ToString() });
                        // Only the first case that has the tag creates the item, so its
                        // description and target values come from that case.
                        item.Tag = CreateKpi(row, CONSTANT.ALL_CASES);
                        items.Add(tag, item);
                    }
                    // Pads the columns of cases that lacked the tag with blanks. Take a tag found
                    // only in cases 0 and 2: after case 0 the item holds 3 sub-items, so case 2
                    // adds one blank and its value lands at index 4.
                    while (item.SubItems.Count < i + 2)
                    {
                        item.SubItems.Add("");
                    }
                    item.SubItems.Add(row["Activity"].ToString());
                }
            }
            // Added only after all cases, since items keep gaining sub-items inside the loop; tags
            // missing from the last cases leave their rows short.
            ListViewControl.Items.AddRange(items.Values.ToArray());
        }

        /// <summary>
        /// The row's target, built by PimsAda.CreateKpi as the polar chart builds its own.
        /// </summary>
        private ProductionTarget CreateKpi(DataRowView row, string caseId)
        {
            PimsDataType orgType;
            switch (attribute)
            {
                case "FEEDSTOCK":
                    orgType = PimsDataType.Feedstock;
                    break;
                case "PRODUCT":
                    orgType = PimsDataType.Product;
                    break;
                case "CAPACITY":
                    orgType = PimsDataType.ProcessCapacity;
                    break;
                default:
                    orgType = PimsDataType.ProcessLimit;
                    break;
            }
            return App.PimsADA.CreateKpi(row, orgType, caseId);
        }

        private void SetPrintInfo()
        {
            List<string> solutions = new List<string>();
            // Hashtable order is unspecified, so solutions, nodes and periods print in that order,
            // while cases are sorted by id as in ReadCases.
            foreach (DictionaryEntry solution in solutionTime)
            {
                solutions.Add(solution.Value.ToString());
            }
            List<string> nodes = new List<string>();
            foreach (DictionaryEntry node in nodeName)
            {
                nodes.Add(((Node)node.Value).Description);
            }
            List<string> periods = new List<string>();
            foreach (DictionaryEntry period in spTag)
            {
                periods.Add(((Period)period.Value).Tag + "-" + ((Period)period.Value).Description);
            }
            List<string> cases = new List<string>();
            foreach (int caseId in caseTime.Keys.Cast<int>().OrderBy(id => id))
            {
                cases.Add(caseId + "-" + caseTime[caseId]);
            }
            ListViewControl.SetPrintInfo(PimsADA.Properties.Resources.Solution + ": " + string.Join(", ", solutions),
                PimsADA.Properties.Resources.Node + ": " + string.Join(", ", nodes),
                PimsADA.Properties.Resources.Period + ": " + string.Join(", ", periods),
                PimsADA.Properties.Resources.Case + ": " + string.Join(", ", cases));
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// The selected rows become the targets to add, and the Add button is enabled.
        /// </summary>
        private void ListViewControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<ProductionTarget> selected = new List<ProductionTarget>();
            foreach (System.Windows.Forms.ListViewItem item in ListViewControl.SelectedItems)
            {
                // SelectedKpi becomes the first clone, or null when nothing is selected.
                selected.Add(((ProductionTarget)item.Tag).Clone() as ProductionTarget);
            }
            SelectedKpiCollection = selected;
            SelectedKpi = selected.FirstOrDefault();
            if (selected.Count > 0)
            {
                App.PimsADA.ProductTargetControl.EnableAddButton(true);
            }
        }
        #endregion
    }
}
