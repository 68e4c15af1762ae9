/*
 * Loads one stored solution with the nodes, cases and periods that belong to it, and offers text
 * lists, lookups and filtered data views over them. FromRow builds a solution and fills Nodes,
 * then Cases, then Periods. Each loader first points the shared static DataModelInfo at this
 * solution, so whichever solution loaded last decides what later data sources read.
 * Unit-of-measure settings and the current solution live in static properties that all instances
 * share. Load errors are caught inside each loader, which keeps whatever was read before the
 * failure.
 */
using AspenPimsDataSource;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Belnelia.SupplyChain.PIMS.PimsDoctor;
using System.Windows;
using System.Windows.Forms;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    class PimsSolution
    {
        public int SolutionId { get; set; }
        public string Description { get; set; }

        public NodeType ModelType { get; set; }

        public bool IsMultiPeriodModel
        {
            get
            {
                // All bits of NodeType.HasPeriod must be set in ModelType; a partial overlap
                // counts as false, and the same test is used below for HasDepot.
                return ((ModelType & NodeType.HasPeriod) == NodeType.HasPeriod);
            }
        }

        public bool IsMultiPlantModel
        {
            get
            {
                return ((ModelType & NodeType.HasDepot) == NodeType.HasDepot);
            }
        }

        public List<PimsNode> Nodes = new List<PimsNode>();
        public List<PimsPeriod> Periods = new List<PimsPeriod>();
        public List<PimsCase> Cases = new List<PimsCase>();

        /// <summary>
        /// One DataModelInfo is shared by every PimsSolution and exposed through ModelInfo;
        /// UpdateDataModelInfo overwrites it, and GetDataView clones it before adding a case filter
        /// so the shared copy stays unfiltered.
        /// </summary>
        private static DataModelInfo dataModelInfo = new DataModelInfo();

        public PimsSolution(int id)
        {
            SolutionId = id;
            Nodes = new List<PimsNode>();
            Periods = new List<PimsPeriod>();
            Cases = new List<PimsCase>();
        }

        /// <summary>
        /// The solution of one row of the solution table, with its nodes, cases and periods read.
        /// Description is the local-format DateTime text.
        /// </summary>
        public static PimsSolution FromRow(DataRow row)
        {
            // The casts expect SolutionID as int, DateTime as DateTime and ModelTypeID as short; a
            // DBNull or other type in these columns throws InvalidCastException here, outside any
            // catch.
            PimsSolution ps = new PimsSolution((int)row["SolutionID"]);
            ps.Description = ((DateTime)row["DateTime"]).ToString();
            ps.ModelType = PimsNode.ToNodeType((short)row["ModelTypeID"]);
            // Cases must be loaded before periods, because CreatePeriods drops period rows whose
            // case is not in Cases; Description is set first so that UpdateDataModelInfo passes it
            // on as the solution time.
            ps.CreateNodes();
            ps.CreateCaseList();
            ps.CreatePeriods();
            return ps;
        }

        /// <summary>
        /// Set by callers; ProductionTargetCollection.GetBPD reads it and expects it to be
        /// non-null.
        /// </summary>
        public static PimsSolution Current { get; set; }
        /// <summary>
        /// The unit properties are filled by GetUoMSettings and cleared at its start, so they
        /// always reflect the last solution that called it.
        /// </summary>
        public static string MassQuantityUoM { get; set; }
        public static string VolumeQuantityUoM { get; set; }
        public static string MassOrVolumeBasis { get; set; }
        public static string TimeUoM { get; set; }
        public static string MoneyUoM { get; set; }

        public static DataModelInfo ModelInfo { 
            get {
                return dataModelInfo;
            }
            set {
                dataModelInfo = value;
            } 
        }

        public void UpdateDataModelInfo()
        {
            // Assumes we're single node and no single period filters.
            bool multiplant = false;
            bool multiperiod = false;

            string caseFilter = null;

            string nodeFilter = null;

            string periodFilter = null;

            dataModelInfo.isMultiPlant = multiplant;
            dataModelInfo.isMultiPeriod = multiperiod;
            // Every call re-targets the shared object at this solution's id and Description, which
            // is how the data sources built afterwards know which solution to read.
            dataModelInfo.solutionId = SolutionId.ToString();
            dataModelInfo.solutionTime = Description;
            dataModelInfo.caseFilter = caseFilter;

            // With both flags fixed to false these two branches do not run, so nodeFilter and
            // periodFilter keep whatever the shared object already held; only caseFilter is reset
            // to null on each call.
            if (dataModelInfo.isMultiPlant)
            {
                dataModelInfo.nodeFilter = nodeFilter;
            }

            if (dataModelInfo.isMultiPeriod)
            {
                dataModelInfo.periodFilter = periodFilter;
            }
        }

        public string GetNodeId(string nodeTag)
        {
            // Returns the first node with exactly that name, as id text, or null when none
            // matches; GetPeriodId and GetPeriodDescr follow the same first-match rule over the
            // periods of all cases.
            PimsNode node = this.Nodes.Find(n => n.NodeName == nodeTag);
            if (node != null)
                return node.NodeId.ToString();

            return null;
        }

        public string GetPeriodId(string periodTag)
        {
            PimsPeriod period = Periods.Find(p => p.Tag == periodTag);
            if (period != null)
                return period.PeriodId.ToString();

            return null;
        }

        public string GetPeriodDescr(string periodTag)
        {
            PimsPeriod period = Periods.Find(p => p.Tag == periodTag);
            if (period != null)
                return period.Description;

            return null;
        }

        public void CreateNodes()
        {
            UpdateDataModelInfo();

            int modelId;
            int depotId;
            short modelTypeID;
            string modelName, depotName;

            // Model rows and depot rows are read from two separate data sources built on the
            // shared ModelInfo.
            PimsModelDataSrc modelDs = new PimsModelDataSrc(ModelInfo);
            PimsDepotDataSrc depotDs = new PimsDepotDataSrc(ModelInfo);

            if (modelDs == null || depotDs == null) return;
            // Ids are deduplicated across both tables together, so a depot whose id equals an
            // already added model id is not added.
            HashSet<int> nodesAdded = new HashSet<int>();

            try
            {
                System.Data.DataTable dataTable = modelDs.GetDataTable();
                DataTable depotDataTable = depotDs.GetDataTable();

                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    if (row.IsNull("ModelID") || row.IsNull("SolutionID")) continue;
                    // Rows missing ModelID or SolutionID are skipped before any cast, and model
                    // rows of other solutions are skipped as well.
                    if (this.SolutionId != (int)row["SolutionID"]) continue;

                    modelId = (int)row["ModelID"];
                    modelName = row["ModelName"].ToString();
                    modelTypeID = (short)row["ModelTypeID"];
                    if (!nodesAdded.Contains(modelId))
                    {
                        nodesAdded.Add(modelId);
                        PimsNode node = new PimsNode(modelId, modelName, PimsNode.ToNodeType(modelTypeID));
                        Nodes.Add(node);
                    }
                }

                foreach (System.Data.DataRow row in depotDataTable.Rows)
                {
                    // Depot rows only need DepotID and SolutionID to be present; they are typed as
                    // NodeType.Depot whatever the model type.
                    if (row.IsNull("DepotID") || row.IsNull("SolutionID")) continue;

                    depotId = (int)row["DepotID"];
                    depotName = row["Description"].ToString();
                    if (!nodesAdded.Contains(depotId))
                    {
                        nodesAdded.Add(depotId);
                        PimsNode node = new PimsNode(depotId, depotName, NodeType.Depot);
                        Nodes.Add(node);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends loading; nodes added before it stay in Nodes, and the message
                // goes only to the console.
                Console.WriteLine(e.Message);
            }
        }

        public void CreatePeriods()
        {
            UpdateDataModelInfo();

            PimsPeriodDataSrc periodDs = new PimsPeriodDataSrc(dataModelInfo);
            if (periodDs == null) return;

            HashSet<string> added = new HashSet<string>();
            // Any exception stops the loop silently and keeps the periods added so far; unlike the
            // other loaders, nothing is written to the console.
            try
            {
                DataTable dt = periodDs.GetDataTable();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    if (row.IsNull("CaseID") || Cases == null) continue;
                    // FindCase parses the id and compares it numerically; rows for cases not in
                    // Cases are dropped, which is why CreateCaseList must run first.
                    PimsCase thisCase = FindCase(row["CaseID"].ToString());
                    if (thisCase == null) continue;
                    int caseNum = (int)row["CaseID"];
                    int periodId = (int)row["PeriodID"];
                    // The key joins case and period, so case 3 with period 12 gives "3:12"; the
                    // same period id under two cases is kept twice, but a repeated row for one
                    // case is not.
                    string key = string.Format("{0:D}:{1:D}", caseNum, periodId);

                    if (!added.Contains(key))
                    {
                        added.Add(key);
                        string tag = row["Tag"].ToString();
                        string descr = row["Description"].ToString();
                        PimsPeriod period = new PimsPeriod(caseNum, periodId, tag, descr);

                        // A DBNull date is left unset, so the period and those after it are
                        // still loaded.
                        if (!row.IsNull("StartDateTime")) period.StartDate = (DateTime)(row["StartDateTime"]);
                        if (!row.IsNull("StopDateTime")) period.EndDate = (DateTime)(row["StopDateTime"]);

                        Periods.Add(period);

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void CreateCaseList()
        {
            UpdateDataModelInfo();

            int caseNr;
            string caseDescr;

            PimsCaseDataSrc caseDs = new PimsCaseDataSrc(ModelInfo);
            if (caseDs == null) return;
            // Cases are deduplicated by CaseID, and the first row's description wins for a
            // repeated id.
            HashSet<int> cases = new HashSet<int>();

            try
            {
                System.Data.DataTable dataTable = caseDs.GetDataTable();
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    // A DBNull CaseID throws on this cast, and the catch below then ends loading
                    // with the cases read so far.
                    caseNr = (int)row["CaseID"];
                    caseDescr = row["Description"].ToString();
                    if (!cases.Contains(caseNr))
                    {
                        cases.Add(caseNr);
                        Cases.Add(new PimsCase(caseNr, caseDescr));
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Fills the static unit-of-measure properties from this solution's setting rows and
        /// returns false if reading fails or basis, mass or volume unit is still null afterwards.
        /// </summary>
        public bool GetUoMSettings()
        {
            bool bSettingsExist = true;
            // Units of an earlier solution are not kept.
            MassQuantityUoM = VolumeQuantityUoM = MassOrVolumeBasis = TimeUoM = MoneyUoM = null;

            UpdateDataModelInfo();

            PimsSettingDataSrc settingDs = new PimsSettingDataSrc(dataModelInfo);

            try
            {
                foreach (System.Data.DataRow row in settingDs.GetDataTable().Rows)
                {
                    // Each setting row is matched by keyword; when a keyword appears twice the
                    // last row's value stays, and unknown keywords are ignored.
                    string keyword = row[CONSTANT.COLUMNNAME_KEYWORD].ToString();
                    string strValue = row[CONSTANT.COLUMNNAME_TEXTVALUE].ToString();
                    // For the basis keyword the integer column decides: 1 gives CONSTANT.VOLUME
                    // and any other number gives CONSTANT.MASS, while a non-numeric value throws
                    // into the catch and makes the result false.
                    if (keyword.Equals(CONSTANT.VOL))
                    {
                        // Volume quantity UOM
                        VolumeQuantityUoM = strValue;
                    }
                    else if (keyword.Equals(CONSTANT.WGT))
                    {
                        // Mass quantity UOM
                        MassQuantityUoM = strValue;
                    }
                    else if (keyword.Equals(CONSTANT.TIME))
                    {
                        // Time UOM
                        TimeUoM = strValue;
                    }
                    else if (keyword.Equals(CONSTANT.MONEY))
                    {
                        // Money UOM
                        MoneyUoM = strValue;
                    }
                    else if (keyword.Equals(CONSTANT.VOLBASIS))
                    {
                        // Report with volume or mass basis
                        MassOrVolumeBasis = Convert.ToInt32(row[CONSTANT.COLUMNNAME_INTEGERVALUE].ToString()) == 1 ? CONSTANT.VOLUME : CONSTANT.MASS;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                bSettingsExist = false;
            }

            // TimeUoM and MoneyUoM are not checked, so they may still be null when true is
            // returned.
            if (MassOrVolumeBasis == null || MassQuantityUoM == null || VolumeQuantityUoM == null)
            {
                bSettingsExist = false;
            }
            return bSettingsExist;
        }

        public string[] GetCaseList()
        {
            List<string> caseList = new List<string>();

            foreach (PimsCase kase in Cases)
            {
                // Each entry is "id-description", so case 2 described as "Base" gives "2-Base".
                string caseText = kase.CaseId + "-" + kase.Description;
                caseList.Add(caseText);
            }

            return caseList.ToArray();
        }

        public string[] GetPeriodList()
        {
            List<string> periods = new List<string>();
            HashSet<int> found = new HashSet<int>();
            string cumulativeTag = ".";
            PimsPeriod cumulativePeriod = null;
            
            // Models without the period flag get an empty array.
            if (this.IsMultiPeriodModel)
            {
                foreach (PimsPeriod period in Periods)
                {
                    if (!found.Contains(period.PeriodId))
                    {
                        // Periods tagged "." are held back and appended once at the end, using the
                        // last one seen. Other periods appear once per PeriodId in load order, so
                        // a period shared by several cases is listed once; for example, tags A,
                        // "." and B come out as A, B, ".".
                        if (period.Tag == cumulativeTag)
                        {
                            cumulativePeriod = period;
                        }
                        else
                        {
                            string pr = period.Tag + "-" + period.Description;
                            periods.Add(pr);
                            found.Add(period.PeriodId);
                        }
                    }
                }

                if (cumulativePeriod != null)
                {
                    string per = cumulativePeriod.Tag + "-" + cumulativePeriod.Description;
                    periods.Add(per);
                }
            }

            return periods.ToArray();
        }

        public string[] GetNodeList()
        {
            List<string> list = new List<string>();

            foreach (PimsNode node in this.Nodes)
            {
                list.Add(node.NodeName);
            }

            return list.ToArray();
        }

        public static string[] GetSolutionNameList(List<PimsSolution> solList)
        {
            // Names come out in reverse of solList order, so descriptions t1, t2, t3 give t3, t2,
            // t1.
            string[] names = new string[solList.Count];

            int i = 0;
            foreach (PimsSolution solution in solList)
            {
                names[i++] = solution.Description;
            }

            Array.Reverse(names);
            return names;
        }

        public System.Data.DataView GetDataView(string polarChartType, string caseId, List<string> tags)
        {
            int caseNumber;
            // Returns null for a non-numeric case id, an unknown chart type or a null table, so
            // callers must check the result.
            if (!int.TryParse(caseId, out caseNumber))
                return null;

            // The shared ModelInfo is cloned so that the case filter applies only to this query
            // and later loaders do not inherit it.
            DataModelInfo dataModelInfo = PimsSolution.ModelInfo.Clone() as DataModelInfo;
            dataModelInfo.caseFilter = "CaseID=" + caseNumber;
            
            PimsDataSource ds = null;

            switch (polarChartType)
            {
                case "PRODUCT":
                   ds = new Belnelia.SupplyChain.PIMS.EconomicsDriver.ProductCaseDataSrc(dataModelInfo);
                   break;
                case "FEEDSTOCK":
                   ds = new Belnelia.SupplyChain.PIMS.EconomicsDriver.FeedstockCaseDataSrc(dataModelInfo);
                   break;
                case "CAPACITY":
                   ds = new Belnelia.SupplyChain.PIMS.EconomicsDriver.CapacityCaseDataSrc(dataModelInfo);
                   break;
                case "PROCLIM":
                   ds = new Belnelia.SupplyChain.PIMS.EconomicsDriver.ProcLimCaseDataSrc(dataModelInfo);
                   break;
                default:
                   return null;
            }

            DataTable dt = ds.GetDataTable();

            if (dt == null)
                return null;

            string sort = "Tag ASC";
          
            string filter = "";

            // Tags are joined with OR into a row filter with single quotes doubled, so "A" and
            // "B'C" give "Tag='A' OR Tag='B''C'". An empty tag list leaves the filter empty, and
            // the view then shows every row sorted by Tag. A null tag adds "Tag=''", because
            // concatenating null adds no text.
            foreach (string tag in tags)
            {
                string safeTag = tag == null ? tag : tag.Replace("'", "''");
                if (filter == "")
                    filter = "Tag='" + safeTag + "'";
                else
                    filter += " OR Tag='" + safeTag + "'";
            }

            DataView view = new DataView(dt,
            filter,
            sort,
            DataViewRowState.CurrentRows);
            return view;
        }

        public PimsCase FindCase(string strCaseId)
        {
            // Int32.Parse throws on null or non-numeric text; the comparison is numeric, so "07"
            // finds case 7.
            int cid = Int32.Parse(strCaseId);
            foreach (PimsCase case1 in this.Cases)
            {
                if (case1.CaseId == cid)
                {
                    return case1;
                }
            }
            return null;
        }
        
        public bool FindCase(string strCaseId, out PimsCase foundCase)
        {
            // This overload compares text instead, so "07" does not find case 7 and no parse can
            // fail; the out value is null when false is returned.
            foreach (PimsCase case1 in this.Cases)
            {
                if (case1.CaseId.ToString() == strCaseId)
                {
                    foundCase = case1;
                    return true;
                }
            }
            foundCase = null;
            return false;
        }

        public PimsPeriod FindPeriod(string strCaseId)
        {
            // Returns the first period of that case in load order, or null.
            return this.Periods.Find(p => p.CaseId.ToString() == strCaseId);
        }

        public PimsPeriod FindPeriod(string strCaseId, string strPeriodTag)
        {
            // Both the case id text and the period tag must match exactly.
            return this.Periods.Find(p => p.CaseId.ToString() == strCaseId && p.Tag == strPeriodTag);
        }
    }
}
