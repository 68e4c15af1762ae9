/*
 * Gives each test its own results database: the constructor opens a connection on a new temporary
 * file, installs it in the static PimsSolution.ModelInfo and runs the schema script, Insert adds
 * rows, and LoadSolutions reads them back as PimsSolution objects. Every instance replaces that
 * static ModelInfo, so two instances alive at once would leave the code under test on the later
 * one's connection; the assembly attribute below runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using AspenPimsDataSource;
using Belnelia.SupplyChain.PIMS.Ada;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PimsADA.Tests
{
    /// <summary>
    /// A results database made from stubs/results.sql in a temporary SQLite file, joined to
    /// PimsSolution.ModelInfo the way PimsAda.CreateDbConnection joins it.
    /// </summary>
    internal sealed class ResultsDb : IDisposable
    {
        /// <summary>
        /// A new random name for each instance keeps one test's rows out of another's database.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly IDbConnection connection;

        public ResultsDb()
        {
            OleDbDataObjectFactory factory = new OleDbDataObjectFactory();
            connection = factory.CreateDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file);
            PimsSolution.ModelInfo = new Belnelia.SupplyChain.PIMS.EconomicsDriver.DataModelInfo();
            PimsSolution.ModelInfo.dataObjectFactory = factory;
            PimsSolution.ModelInfo.dbConnection = connection;
            // The schema script is read from the test binary's base directory, so results.sql has
            // to be copied to the output folder.
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "results.sql")));
        }

        public ResultsDb Insert(string table, params object[] values)
        {
            List<string> names = new List<string>();
            for (int i = 0; i < values.Length; i++)
            {
                names.Add("@p" + i);
            }
            return Execute("INSERT INTO " + table + " VALUES (" + string.Join(", ", names) + ")", values);
        }

        /// <summary>
        /// The solution list as PimsAda.CreateSolutionList builds it, each row through PimsSolution.FromRow.
        /// </summary>
        public List<PimsSolution> LoadSolutions()
        {
            List<PimsSolution> solutions = new List<PimsSolution>();
            foreach (DataRow row in new PimsSolutionDataSrc(PimsSolution.ModelInfo).GetDataTable().Rows)
            {
                solutions.Add(PimsSolution.FromRow(row));
            }
            return solutions;
        }

        private ResultsDb Execute(string sql, params object[] values)
        {
            // The connection is opened and closed around each statement, so it is closed again
            // between calls.
            connection.Open();
            try
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        IDbDataParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@p" + i;
                        // A null argument is written as SQL NULL, which the Settings rows use.
                        parameter.Value = values[i] ?? DBNull.Value;
                        command.Parameters.Add(parameter);
                    }
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                connection.Close();
            }
            return this;
        }

        public void Dispose()
        {
            // The connection is disposed before the file is deleted, so it no longer holds the
            // file.
            connection.Dispose();
            File.Delete(file);
        }
    }
}
