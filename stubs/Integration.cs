// Stand-in for the maker's Belnelia.Pims.Integration library: the target interface, the export
// document that goes to the scheduler, and the refresh of a target from the results database,
// written from their callers in src/.
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AspenPimsDataSource;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;

namespace Belnelia.Pims.Integration
{
    public enum PimsDataType
    {
        Feedstock,
        Product,
        ProcessCapacity,
        ProcessLimit,
        CaseFeed,
        CaseProd,
        CapacityTarget,
        ProcessLimits
    }

    public interface IAtTarget
    {
        string CaseId { get; set; }
        string PeriodId { get; set; }
        string NodeId { get; set; }
        string SourceItemId { get; set; }
        string Tag { get; set; }
        string Type { get; set; }
        PimsDataType OrgType { get; set; }
        string Description { get; set; }
        string UoM { get; set; }
        double Value { get; set; }
        double Min { get; set; }
        double Max { get; set; }
        double Margin { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string Comment { get; set; }
        string Rank { get; set; }
    }

    /// <summary>
    /// Builds and checks the export document (XML) of the production targets.
    /// </summary>
    public class BpdProductionTarget
    {
        private const string RootName = "ProductionTargets";
        private const string TargetName = "Target";
        private readonly List<IAtTarget> targets;
        private readonly string modelDirectory;

        public BpdProductionTarget(IEnumerable<IAtTarget> targets, string modelDirectory)
        {
            this.targets = new List<IAtTarget>(targets);
            this.modelDirectory = modelDirectory;
            VolumeQuantityUoM = "BBL";
            MassQuantityUoM = "TON";
            MassOrVolumeBasis = "Volume";
            TimeUoM = "DAY";
            MomeyUoM = "USD";
            PeriodComments = new Dictionary<string, List<string>>();
        }

        public string VolumeQuantityUoM { get; set; }
        public string MassQuantityUoM { get; set; }
        public string MassOrVolumeBasis { get; set; }
        public string TimeUoM { get; set; }
        public string MomeyUoM { get; set; }
        public string PimsSolution { get; set; }
        public string PimsSolutionTime { get; set; }
        public string PimsLocation { get; set; }
        public string Sender { get; set; }
        /// <summary>Comment texts by export period id.</summary>
        public Dictionary<string, List<string>> PeriodComments { get; set; }

        public string GetBPD()
        {
            XElement root = new XElement(RootName,
                Attr("Sender", Sender), Attr("Solution", PimsSolution), Attr("SolutionTime", PimsSolutionTime),
                Attr("Location", PimsLocation), Attr("ModelDirectory", modelDirectory),
                new XElement("Units", Attr("VolumeQuantity", VolumeQuantityUoM), Attr("MassQuantity", MassQuantityUoM),
                    Attr("Basis", MassOrVolumeBasis), Attr("Time", TimeUoM), Attr("Money", MomeyUoM)));
            foreach (IAtTarget target in targets)
            {
                root.Add(new XElement(TargetName,
                    Attr("Rank", target.Rank), Attr("Tag", target.Tag), Attr("CaseId", target.CaseId),
                    Attr("PeriodId", target.PeriodId), Attr("NodeId", target.NodeId),
                    Attr("SourceItemId", target.SourceItemId), Attr("Type", target.Type),
                    Attr("OrgType", target.OrgType.ToString()), Attr("Description", target.Description),
                    Attr("UoM", target.UoM), Attr("Value", XmlConvert.ToString(target.Value)),
                    Attr("Min", XmlConvert.ToString(target.Min)), Attr("Max", XmlConvert.ToString(target.Max)),
                    Attr("Margin", XmlConvert.ToString(target.Margin)),
                    Attr("StartDate", XmlConvert.ToString(target.StartDate, XmlDateTimeSerializationMode.Unspecified)),
                    Attr("EndDate", XmlConvert.ToString(target.EndDate, XmlDateTimeSerializationMode.Unspecified)),
                    Attr("Comment", target.Comment)));
            }
            XElement comments = new XElement("PeriodComments");
            foreach (KeyValuePair<string, List<string>> period in PeriodComments)
            {
                comments.Add(new XElement("Period", Attr("Id", period.Key),
                    period.Value.Select(text => new XElement("Comment", text ?? ""))));
            }
            root.Add(comments);
            return new XDocument(root).ToString();
        }

        /// <summary>
        /// True for a well-formed document whose every target has a tag, a case and a period, and
        /// a start not after its end.
        /// </summary>
        public static bool ValidateBPD(string bpd)
        {
            try
            {
                XDocument document = XDocument.Parse(bpd);
                if (document.Root.Name != RootName)
                {
                    return false;
                }
                foreach (XElement target in document.Root.Elements(TargetName))
                {
                    foreach (string required in new string[] { "Tag", "CaseId", "PeriodId" })
                    {
                        if (string.IsNullOrEmpty((string)target.Attribute(required)))
                        {
                            return false;
                        }
                    }
                    DateTime start = XmlConvert.ToDateTime((string)target.Attribute("StartDate"), XmlDateTimeSerializationMode.Unspecified);
                    DateTime end = XmlConvert.ToDateTime((string)target.Attribute("EndDate"), XmlDateTimeSerializationMode.Unspecified);
                    if (start > end)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Writes a line to the trace log.</summary>
        public static void OutputToBpdLog(string line)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + " BPD: " + line);
        }

        private static XAttribute Attr(string name, string value)
        {
            return new XAttribute(name, value ?? "");
        }
    }

    /// <summary>
    /// Re-reads a target from the case results of a solution.
    /// </summary>
    public static class TargetUpdater
    {
        /// <summary>
        /// Sets the target's Value and Margin from the Activity and MarginalValue of its case and
        /// tag in the result table that its OrgType names; returns the number of rows found, 0
        /// when the target is gone.
        /// </summary>
        public static int Refresh(IAtTarget target, string connectionString, int solutionId)
        {
            string table;
            switch (target.OrgType)
            {
                case PimsDataType.Feedstock:
                case PimsDataType.CaseFeed:
                    table = FeedstockCaseDataSrc.Table;
                    break;
                case PimsDataType.Product:
                case PimsDataType.CaseProd:
                    table = ProductCaseDataSrc.Table;
                    break;
                case PimsDataType.ProcessCapacity:
                case PimsDataType.CapacityTarget:
                    table = CapacityCaseDataSrc.Table;
                    break;
                default:
                    table = ProcLimCaseDataSrc.Table;
                    break;
            }
            int caseId;
            if (!int.TryParse(target.CaseId, out caseId))
            {
                return 0;
            }

            int found = 0;
            using (IDbConnection connection = new OleDbDataObjectFactory().CreateDbConnection(connectionString))
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT Activity, MarginalValue FROM " + table
                        + " WHERE SolutionID = @solutionId AND CaseID = @caseId AND Tag = @tag";
                    PimsDataSource.AddParameter(command, "@solutionId", solutionId);
                    PimsDataSource.AddParameter(command, "@caseId", caseId);
                    PimsDataSource.AddParameter(command, "@tag", target.Tag);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (found++ == 0)
                            {
                                target.Value = Convert.ToDouble(reader[0]);
                                target.Margin = Convert.ToDouble(reader[1]);
                            }
                        }
                    }
                }
            }
            return found;
        }
    }
}
