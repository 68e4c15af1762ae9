/*
 * Builds results rows in a fresh ResultsDb per test and checks what PimsSolution makes of them:
 * the case, node and period lists with repeated and orphan rows dropped, the model flags taken
 * from the stored model type, the tag-filtered data view of one case, and the unit settings.
 * Values passed to Insert follow each table's column order in results.sql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Belnelia.SupplyChain.PIMS.Ada;
using Belnelia.SupplyChain.PIMS.PimsDoctor;
using Xunit;

namespace PimsADA.Tests
{
    /// <summary>
    /// PimsSolution over the results database: the start, the rows behind a pick, the units.
    /// </summary>
    public class SolutionTests
    {
        private static readonly DateTime Jan = new DateTime(2026, 1, 1);
        private static readonly DateTime Feb = new DateTime(2026, 2, 1);
        private static readonly DateTime Mar = new DateTime(2026, 3, 1);

        [Fact]
        public void LoadingSolutionsListsItsCasesNodesAndPeriods()
        {
            using (ResultsDb db = new ResultsDb())
            {
                // Some rows repeat an id so that they get dropped: the second model 10, depot 11
                // with the same id as REFB, the second case 1, the second period 1 of case 1, and
                // the period of case 9, which has no case row. The expected lists keep the first
                // row of each id.
                db.Insert("Solutions", 1, Jan, (short)RefineryType.MultiCaseRefining)
                  .Insert("Solutions", 2, Feb, (short)RefineryType.SingleCase)
                  .Insert("Models", 1, 10, "REFA", 3).Insert("Models", 1, 11, "REFB", 3).Insert("Models", 1, 10, "REFA again", 3)
                  .Insert("Models", 2, 20, "SOLO", 0)
                  .Insert("Depots", 1, 11, "same id as REFB").Insert("Depots", 1, 30, "DEPOT")
                  .Insert("Cases", 1, 1, "Base").Insert("Cases", 1, 1, "Base again").Insert("Cases", 1, 2, "High")
                  .Insert("Cases", 2, 1, "Only")
                  .Insert("Periods", 1, 1, 0, ".", "Total", Jan, Mar)
                  .Insert("Periods", 1, 1, 1, "P1", "January", Jan, Feb)
                  .Insert("Periods", 1, 1, 1, "P1", "January again", Jan, Feb)
                  .Insert("Periods", 1, 2, 2, "P2", "February", Feb, Mar)
                  .Insert("Periods", 1, 9, 1, "P1", "unknown case", Jan, Feb)
                  .Insert("Periods", 2, 1, 0, ".", "Total", Jan, Mar);

                List<PimsSolution> solutions = db.LoadSolutions();
                PimsSolution multi = solutions[0];
                PimsSolution single = solutions[1];

                Assert.Equal(new[] { "1-Base", "2-High" }, multi.GetCaseList());
                Assert.Equal(new[] { "REFA", "REFB", "DEPOT" }, multi.GetNodeList());
                Assert.Equal(NodeType.Depot, multi.Nodes[2].Type);
                // Periods keeps its case and period id pairs in row order, while GetPeriodList
                // puts the total period "." after the tagged ones.
                Assert.Equal(new[] { "1:0", "1:1", "2:2" }, multi.Periods.Select(p => p.CaseId + ":" + p.PeriodId));
                Assert.Equal(new[] { "P1-January", "P2-February", ".-Total" }, multi.GetPeriodList());
                Assert.Equal(Feb, multi.FindPeriod("1", "P1").EndDate);
                // Model type 3 maps to MultiCaseRefining, which carries both HasPeriod and
                // HasDepot, so both flags are expected true.
                Assert.True(multi.IsMultiPeriodModel);
                Assert.True(multi.IsMultiPlantModel);

                Assert.Equal(new[] { "SOLO" }, single.GetNodeList());
                // Solution 2 has only its total period, and the list is expected empty, so the
                // total alone is not listed; its model type 0 carries neither flag.
                Assert.Empty(single.GetPeriodList());
                Assert.False(single.IsMultiPeriodModel);
                Assert.False(single.IsMultiPlantModel);

                // The name list is expected with solution 2 first, the reverse of the load order.
                Assert.Equal(new[] { single.Description, multi.Description }, PimsSolution.GetSolutionNameList(solutions));
            }
        }

        [Fact]
        public void DataViewKeepsTheNamedTagsOfOneCaseSortedByTag()
        {
            using (ResultsDb db = new ResultsDb())
            {
                db.Insert("CaseFeedstocks", 1, 1, "CRD", "Crude", 10.0, 0.0)
                  .Insert("CaseFeedstocks", 1, 1, "O'X", "Quoted", 20.0, 1.5)
                  .Insert("CaseFeedstocks", 1, 1, "ANS", "Alaska", 30.0, 0.0)
                  .Insert("CaseFeedstocks", 1, 2, "ANS", "Other case", 40.0, 0.0)
                  .Insert("CaseFeedstocks", 2, 1, "ANS", "Other solution", 50.0, 0.0);
                PimsSolution solution = new PimsSolution(1);
                solution.UpdateDataModelInfo();

                // The tag O'X holds a quote and must still match. Only rows of solution 1 and case
                // 1 count, so ANS gives 30 and not 40 or 50, and the view is sorted by tag.
                DataView picked = solution.GetDataView("FEEDSTOCK", "1", new List<string> { "O'X", "ANS" });
                Assert.Equal(new[] { "ANS", "O'X" }, picked.Cast<DataRowView>().Select(r => r["Tag"].ToString()));
                Assert.Equal(30.0, Convert.ToDouble(picked[0]["Activity"]));

                // An empty tag list gives every tag of the case.
                DataView all = solution.GetDataView("FEEDSTOCK", "1", new List<string>());
                Assert.Equal(new[] { "ANS", "CRD", "O'X" }, all.Cast<DataRowView>().Select(r => r["Tag"].ToString()));

                // A case id that is not a number and the data type QUALITY both give null.
                Assert.Null(solution.GetDataView("FEEDSTOCK", "x", new List<string>()));
                Assert.Null(solution.GetDataView("QUALITY", "1", new List<string>()));
            }
        }

        [Fact]
        public void UnitSettingsAreReadAndMissingOnesReportFalse()
        {
            using (ResultsDb db = new ResultsDb())
            {
                // A Settings row holds either a text or a number; VOLBASIS 1 is expected to read
                // as Volume and 0 as Mass.
                db.Insert("Settings", 1, "VOL", "BBL", null).Insert("Settings", 1, "WGT", "TON", null)
                  .Insert("Settings", 1, "TIME", "DAY", null).Insert("Settings", 1, "MONEY", "USD", null)
                  .Insert("Settings", 1, "VOLBASIS", null, 1)
                  .Insert("Settings", 2, "VOL", "M3", null).Insert("Settings", 2, "VOLBASIS", null, 0);

                Assert.True(new PimsSolution(1).GetUoMSettings());
                Assert.Equal(new[] { "BBL", "TON", "DAY", "USD", "Volume" }, new[] { PimsSolution.VolumeQuantityUoM,
                    PimsSolution.MassQuantityUoM, PimsSolution.TimeUoM, PimsSolution.MoneyUoM, PimsSolution.MassOrVolumeBasis });

                // The unit properties are static and still hold solution 1's values. Solution 2
                // has no WGT, TIME or MONEY rows, so false is expected, while its VOL and VOLBASIS
                // rows are still applied.
                PimsSolution.MassQuantityUoM = null;
                Assert.False(new PimsSolution(2).GetUoMSettings());
                Assert.Equal("Mass", PimsSolution.MassOrVolumeBasis);
                Assert.Equal("M3", PimsSolution.VolumeQuantityUoM);
            }
        }
    }
}
