/*
 * Checks the target and comment collections without a database: the .kpi file and settings XML
 * round trips, period id numbering and comment grouping, the duplicate check and the tag-less
 * lookup, the static Modified flag, copying handed-over targets, and the Clean string helper. The
 * duplicate check reads the static PimsSolution.Current, which the test sets before each pair of
 * asserts.
 */
using System;
using System.Linq;
using Belnelia.Pims.Integration;
using Belnelia.SupplyChain.PIMS.Ada;
using Belnelia.SupplyChain.PIMS.PimsDoctor;
using Xunit;

namespace PimsADA.Tests
{
    /// <summary>
    /// The target collections, the .kpi file and the settings file.
    /// </summary>
    public class TargetTests
    {
        private static readonly DateTime Jan = new DateTime(2026, 1, 1);
        private static readonly DateTime Feb = new DateTime(2026, 2, 1);
        private static readonly DateTime Mar = new DateTime(2026, 3, 1);

        /// <summary>
        /// Every helper target has PeriodId "0", so only the tag, the case and the period tag tell
        /// them apart.
        /// </summary>
        private static ProductionTarget Target(string tag, string caseId, string periodTag)
        {
            return new ProductionTarget { Tag = tag, CaseId = caseId, PeriodTag = periodTag, PeriodId = "0" };
        }

        private static TargetCase Case(int caseId, string periodTag, DateTime start, DateTime end)
        {
            return new TargetCase(caseId, "Case " + caseId) { PeriodTag = periodTag, StartDate = start, EndDate = end };
        }

        [Fact]
        public void KpiFileRoundTripKeepsTargetsCasesAndComments()
        {
            PersistKPI saved = new PersistKPI();
            saved.ProductionTargets = new ProductionTargetCollection();
            ProductionTarget target = Target("CRD", "2", "P1");
            target.Value = 12.5;
            target.Margin = -0.25;
            target.OrgType = PimsDataType.ProcessCapacity;
            target.Comment = "keep";
            saved.ProductionTargets.Add(target);
            saved.TargetCases = new TargetCaseCollection { Case(2, "P1", Jan, Feb) };
            saved.TargetComments = new CaseCommentCollection { new CaseComment("2", "P1") { Comment = "note" } };

            // Serialize then Deserialize has to give back each field, including the negative
            // margin, the enum OrgType and the case dates.
            PersistKPI loaded = PersistKPI.Deserialize(saved.Serialize());

            ProductionTarget back = loaded.ProductionTargets.Single();
            Assert.Equal(new object[] { "CRD", "2", "P1", "0", 12.5, -0.25, PimsDataType.ProcessCapacity, "keep" },
                new object[] { back.Tag, back.CaseId, back.PeriodTag, back.PeriodId, back.Value, back.Margin, back.OrgType, back.Comment });
            TargetCase kase = loaded.TargetCases.Single();
            Assert.Equal(new object[] { 2, "P1", Jan, Feb }, new object[] { kase.CaseId, kase.PeriodTag, kase.StartDate, kase.EndDate });
            CaseComment comment = loaded.TargetComments.Single();
            Assert.Equal(new[] { "2", "P1", "note" }, new[] { comment.CaseId, comment.PeriodTag, comment.Comment });
        }

        [Fact]
        public void PeriodIdsNumberDateRangesAndGroupComments()
        {
            TargetCaseCollection cases = new TargetCaseCollection { Case(1, "P1", Jan, Feb), Case(2, "P2", Feb, Mar), Case(3, "P1", Jan, Feb) };
            CaseCommentCollection comments = new CaseCommentCollection();
            foreach (string[] entry in new[] { new[] { "1", "P1", "a" }, new[] { "2", "P2", "b" }, new[] { "3", "P1", "c" }, new[] { "1", "P1", "d" } })
            {
                comments.Add(new CaseComment(entry[0], entry[1]) { Comment = entry[2] });
            }

            // Cases are numbered first because the comments take the period id of their case.
            // Cases 1 and 3 share P1 over Jan to Feb and both get "0"; case 2, with P2 over Feb to
            // Mar, gets "1".
            cases.AssignPeriodIds();
            comments.AssignPeriodIds(cases);
            comments.SetPriority();

            Assert.Equal(new[] { "0", "1", "0" }, cases.Select(c => c.PeriodIdBPD));
            // Comments are grouped by period id in insertion order, so "0" collects a, c and d
            // from cases 1, 3 and 1, and SetPriority numbers all four 1 to 4 in list order.
            var grouped = comments.GetComments();
            Assert.Equal(new[] { "a", "c", "d" }, grouped["0"]);
            Assert.Equal(new[] { "b" }, grouped["1"]);
            Assert.Equal(new[] { "1", "2", "3", "4" }, comments.Select(c => c.Priority));
        }

        [Fact]
        public void DuplicateCheckUsesThePeriodOnlyInMultiPeriodModels()
        {
            ProductionTargetCollection targets = new ProductionTargetCollection { Target("CRD", "1", "P1"), Target("CRD", "1", "P2") };

            // A single-case model type has no HasPeriod flag, so Contains matches on tag and case
            // alone: CRD of case 1 under P3 counts as present, and CRD of case 2 does not.
            PimsSolution.Current = new PimsSolution(1) { ModelType = NodeType.SingleCase };
            Assert.True(targets.Contains(Target("CRD", "1", "P3")));
            Assert.False(targets.Contains(Target("CRD", "2", "P1")));

            // MultiCase carries HasPeriod, so the period tag must match as well: P2 is found and
            // P3 is not.
            PimsSolution.Current = new PimsSolution(1) { ModelType = NodeType.MultiCase };
            Assert.True(targets.Contains(Target("CRD", "1", "P2")));
            Assert.False(targets.Contains(Target("CRD", "1", "P3")));
        }

        [Fact]
        public void FindWithoutTagFallsBackToCaseAndPeriodThenCase()
        {
            ProductionTargetCollection targets = new ProductionTargetCollection { Target("CRD", "1", "P1"), Target("ANS", "2", null), Target("ANS", "1", "P2") };

            // The expected lookup order is tag, case and period; then, with no tag, case and
            // period; then case alone. Case 2 has no P9, so the case-only fallback returns the ANS
            // target of case 2, and case 3 has no target at all.
            Assert.Same(targets[2], targets.Find("ANS", "1", "P2"));
            Assert.Same(targets[2], targets.Find(null, "1", "P2"));
            Assert.Same(targets[1], targets.Find(null, "2", "P9"));
            Assert.Null(targets.Find(null, "3", "P1"));
        }

        [Fact]
        public void ModifiedFlagFollowsRealChanges()
        {
            ProductionTargetCollection targets = new ProductionTargetCollection { Target("CRD", "1", "."), Target("ANS", "1", ".") };
            // Value is set to 5 before the flag is cleared, so the next assignment of 5 changes
            // nothing and has to leave Modified false.
            targets[0].Value = 5;

            // Modified is static and shared by every collection and test, so it is cleared before
            // each check.
            ProductionTargetCollection.Modified = false;
            targets[0].Value = 5;
            Assert.False(ProductionTargetCollection.Modified);
            targets[0].Value = 6;
            Assert.True(ProductionTargetCollection.Modified);

            ProductionTargetCollection.Modified = false;
            targets.Move(0, 1);
            Assert.True(ProductionTargetCollection.Modified);
            ProductionTargetCollection.Modified = false;
            targets.RemoveAt(0);
            Assert.True(ProductionTargetCollection.Modified);
            ProductionTargetCollection.Modified = false;
            targets.Add(Target("NEW", "1", "."));
            Assert.True(ProductionTargetCollection.Modified);
        }

        [Fact]
        public void LoadFillsTheCollectionFromHandedOverTargets()
        {
            ProductionTarget given = Target("CRD", "3", "P1");
            given.Value = 7;
            given.Margin = 0.5;
            given.StartDate = Jan;
            given.Comment = "from scheduler";

            ProductionTargetCollection targets = new ProductionTargetCollection();
            // Load is expected to copy each handed-over target into a new ProductionTarget rather
            // than keep the given object.
            targets.Load(new IAtTarget[] { given, Target("ANS", "3", "P1") });

            Assert.Equal(2, targets.Count);
            ProductionTarget loaded = targets[0];
            Assert.NotSame(given, loaded);
            Assert.Equal(new object[] { "CRD", "3", 7.0, 0.5, Jan, "from scheduler" },
                new object[] { loaded.Tag, loaded.CaseId, loaded.Value, loaded.Margin, loaded.StartDate, loaded.Comment });
            // A target with no comment copies as one with no comment.
            Assert.Null(targets[1].Comment);
        }

        [Fact]
        public void SettingsFileBringsBackTargetsAndKeepsDefaults()
        {
            string xml = "<PimsAdaSettings><LayoutSettings>"
                + "<NavigationPaneSetting><IsVisible>false</IsVisible></NavigationPaneSetting>"
                + "<TargetPaneSetting><IsVisible>true</IsVisible><Targets><ProductionTargets>"
                + "<ProductionTarget><CaseId>1</CaseId><Tag>CRD</Tag><Value>4.5</Value></ProductionTarget>"
                + "</ProductionTargets></Targets></TargetPaneSetting>"
                + "</LayoutSettings></PimsAdaSettings>";

            // The XML leaves out SelectedPolarChartCBIndex and the whole AnalysticPaneSetting, so
            // the asserts expect the defaults 2 and 1 and an AnalysticPaneSetting that is not
            // null.
            PimsAdaSettings.SettingLayout layout = PimsAdaSettings.Deserialize(xml).LayoutSettings;

            Assert.False(layout.NavigationPaneSetting.IsVisible);
            Assert.Equal(2, layout.NavigationPaneSetting.SelectedPolarChartCBIndex);
            Assert.Equal(1, layout.AnalysticPaneSetting.SelectedTabIndex);
            Assert.True(layout.TargetPaneSetting.IsVisible);
            ProductionTarget target = layout.TargetPaneSetting.Targets.ProductionTargets.Single();
            Assert.Equal(new object[] { "CRD", "1", 4.5 }, new object[] { target.Tag, target.CaseId, target.Value });
        }

        [Fact]
        public void CleanCollapsesDoubledBackslashes()
        {
            // Runs of backslashes collapse to one: the four after the drive and the two after
            // models each become a single backslash.
            Assert.Equal(@"C:\models\refinery", @"C:\\\\models\\refinery".Clean());
            // Clean is called as an extension method, so it runs on a null string and gives null
            // back.
            Assert.Null(((string)null).Clean());
        }
    }
}
