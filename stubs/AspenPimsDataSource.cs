// Stand-in for the maker's AspenPimsDataSource library. The planning model writes its results
// database as an OLE DB database, which doesn't run here: this stand-in keeps the same tables
// (schema in results.sql) in an SQLite file, opened through Mono's SQLite provider under Mono and
// through System.Data.SQLite on the .NET Framework.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Belnelia.SupplyChain.PIMS.EconomicsDriver;

namespace AspenPimsDataSource
{
    public abstract class AbsractDataObjectFactory
    {
        public abstract IDbConnection CreateDbConnection(string connectionString);
    }

    /// <summary>
    /// Takes an OLE DB style connection string and opens the SQLite file that its Data Source
    /// names.
    /// </summary>
    public class OleDbDataObjectFactory : AbsractDataObjectFactory
    {
        public override IDbConnection CreateDbConnection(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder();
            given.ConnectionString = connectionString;
            DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
            sqlite["Data Source"] = given["Data Source"];

            DbProviderFactory factory = Type.GetType("Mono.Runtime") != null
                ? DbProviderFactories.GetFactory("Mono.Data.Sqlite")
                : (DbProviderFactory)System.Data.SQLite.SQLiteFactory.Instance;
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = sqlite.ConnectionString;
            return connection;
        }
    }

    /// <summary>
    /// One table of the results database. Keeps to the rows of the model info's solution when it
    /// is set, then applies its case, node and period row filters when they are set.
    /// </summary>
    public abstract class PimsDataSource
    {
        protected readonly DataModelInfo modelInfo;
        private readonly string table;
        private readonly bool perSolution;

        protected PimsDataSource(DataModelInfo modelInfo, string table, bool perSolution = true)
        {
            this.modelInfo = modelInfo;
            this.table = table;
            this.perSolution = perSolution;
        }

        /// <summary>
        /// Opens the shared connection when it is closed, and closes it again afterwards.
        /// </summary>
        public DataTable GetDataTable()
        {
            IDbConnection connection = modelInfo.dbConnection;
            bool opened = connection.State == ConnectionState.Closed;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                DataTable dataTable = new DataTable(table);
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT * FROM " + table;
                    if (perSolution && !string.IsNullOrEmpty(modelInfo.solutionId))
                    {
                        command.CommandText += " WHERE SolutionID = @solutionId";
                        AddParameter(command, "@solutionId", int.Parse(modelInfo.solutionId));
                    }
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        dataTable.Load(reader);
                    }
                }
                return Filter(dataTable);
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }

        private DataTable Filter(DataTable dataTable)
        {
            List<string> filters = new List<string>();
            foreach (string filter in new string[] { modelInfo.caseFilter, modelInfo.nodeFilter, modelInfo.periodFilter })
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    filters.Add("(" + filter + ")");
                }
            }
            if (filters.Count == 0)
            {
                return dataTable;
            }
            DataView view = new DataView(dataTable);
            view.RowFilter = string.Join(" AND ", filters);
            return view.ToTable(table);
        }

        internal static void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }

    /// <summary>The solved solutions: SolutionID, DateTime, ModelTypeID.</summary>
    public class PimsSolutionDataSrc : PimsDataSource
    {
        public PimsSolutionDataSrc(DataModelInfo modelInfo) : base(modelInfo, "Solutions", false)
        {
        }
    }

    /// <summary>The models (plants) of each solution: ModelID, ModelName, ModelTypeID.</summary>
    public class PimsModelDataSrc : PimsDataSource
    {
        public PimsModelDataSrc(DataModelInfo modelInfo) : base(modelInfo, "Models")
        {
        }
    }

    /// <summary>The depots of each solution: DepotID, Description.</summary>
    public class PimsDepotDataSrc : PimsDataSource
    {
        public PimsDepotDataSrc(DataModelInfo modelInfo) : base(modelInfo, "Depots")
        {
        }
    }

    /// <summary>The cases of each solution: CaseID, Description.</summary>
    public class PimsCaseDataSrc : PimsDataSource
    {
        public PimsCaseDataSrc(DataModelInfo modelInfo) : base(modelInfo, "Cases")
        {
        }
    }

    /// <summary>The periods of each case: CaseID, PeriodID, Tag, Description, StartDateTime, StopDateTime.</summary>
    public class PimsPeriodDataSrc : PimsDataSource
    {
        public PimsPeriodDataSrc(DataModelInfo modelInfo) : base(modelInfo, "Periods")
        {
        }
    }

    /// <summary>The model's settings: KEYWORD, TEXTVALUE, INTEGERVALUE.</summary>
    public class PimsSettingDataSrc : PimsDataSource
    {
        public PimsSettingDataSrc(DataModelInfo modelInfo) : base(modelInfo, "Settings")
        {
        }
    }
}
