// Stand-in for the maker's Belnelia.SupplyChain.PIMS.EconomicsDriver library: the model info
// that the data sources read, the chart configuration, and the data sources over the four case
// result tables (schema in results.sql), written from their callers in src/.
using System;
using System.Data;
using AspenPimsDataSource;

namespace Belnelia.SupplyChain.PIMS.EconomicsDriver
{
    /// <summary>
    /// What the data sources read: the connection, the solution and the row filters.
    /// </summary>
    public class DataModelInfo : ICloneable
    {
        public AbsractDataObjectFactory dataObjectFactory;
        public IDbConnection dbConnection;
        public bool isMultiPlant;
        public bool isMultiPeriod;
        public string solutionId;
        public string solutionTime;
        public string caseFilter;
        public string nodeFilter;
        public string periodFilter;
        /// <summary>The result table the chart shows: FEEDSTOCK, PRODUCT, CAPACITY or PROCLIM.</summary>
        public string configType;

        /// <summary>
        /// Shallow copy: the clone shares the connection and factory.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// A chart configuration: the combo box type (ATTRIBUTE) and the attribute chosen in it.
    /// </summary>
    public class ConfigType
    {
        public string ComboBoxType { get; set; }
        public string TreeViewCBType { get; set; }

        /// <summary>The value DataModelInfo.configType takes for this configuration.</summary>
        public string ConfigureType
        {
            get { return TreeViewCBType; }
        }
    }

    /// <summary>
    /// The KPI list's display choices: all rows, or only the rows at a min or max bound.
    /// </summary>
    public enum KPIDisplayType
    {
        All,
        CapacityAtMinMax,
        ProcessLimitAtMinMax,
        PurchaseAtMinMax,
        SaleAtMinMax
    }

    /// <summary>Case results of the feedstocks: CaseID, Tag, Description, Activity, MarginalValue.</summary>
    public class FeedstockCaseDataSrc : PimsDataSource
    {
        public const string Table = "CaseFeedstocks";

        public FeedstockCaseDataSrc(DataModelInfo modelInfo) : base(modelInfo, Table)
        {
        }
    }

    /// <summary>Case results of the products.</summary>
    public class ProductCaseDataSrc : PimsDataSource
    {
        public const string Table = "CaseProducts";

        public ProductCaseDataSrc(DataModelInfo modelInfo) : base(modelInfo, Table)
        {
        }
    }

    /// <summary>Case results of the process capacities.</summary>
    public class CapacityCaseDataSrc : PimsDataSource
    {
        public const string Table = "CaseCapacities";

        public CapacityCaseDataSrc(DataModelInfo modelInfo) : base(modelInfo, Table)
        {
        }
    }

    /// <summary>Case results of the process limits.</summary>
    public class ProcLimCaseDataSrc : PimsDataSource
    {
        public const string Table = "CaseProcessLimits";

        public ProcLimCaseDataSrc(DataModelInfo modelInfo) : base(modelInfo, Table)
        {
        }

        /// <summary>
        /// The data source of the result table that a chart type names, or null.
        /// </summary>
        internal static PimsDataSource ForConfigType(string configType, DataModelInfo modelInfo)
        {
            switch (configType)
            {
                case "FEEDSTOCK":
                    return new FeedstockCaseDataSrc(modelInfo);
                case "PRODUCT":
                    return new ProductCaseDataSrc(modelInfo);
                case "CAPACITY":
                    return new CapacityCaseDataSrc(modelInfo);
                case "PROCLIM":
                    return new ProcLimCaseDataSrc(modelInfo);
                default:
                    return null;
            }
        }
    }
}
