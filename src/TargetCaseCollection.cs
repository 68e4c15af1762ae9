/*
 * Keeps the target cases and numbers their distinct date ranges for output. Cases with the same
 * start and end dates get the same PeriodIdBPD, which ProductionTargetCollection and
 * CaseCommentCollection then copy onto targets and comments. Lookups find a case by id, optionally
 * narrowed by period id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class TargetCaseCollection : ObservableCollection<TargetCase>
    {
        /// <summary>
        /// Compares ranges by value through IEquatable, which List.Contains uses, so two ranges
        /// with equal dates count as one.
        /// </summary>
        private class DateRange : IEquatable<DateRange>
        {
            public DateTime StartDate;
            public DateTime EndDate;

            public bool Equals(DateRange other)
            {
                return (StartDate == other.StartDate && EndDate == other.EndDate);
            }
        }

        public TargetCaseCollection()
            : base()
        {
        }

        public TargetCase Find(string caseId)
        {
            foreach (TargetCase targetCase in Items)
            {
                if (targetCase.CaseId.ToString() == caseId)
                {
                    return targetCase;
                }
            }
            return null;
        }

        public TargetCase Find(string caseId, string periodId)
        {
            // A null period id falls back to the first case with that id.
            if (periodId == null)
            {
                return Find(caseId);
            }

            foreach (TargetCase targetCase in Items)
            {
                // Ids are compared as text, so "3" matches case 3 but "03" does not.
                if (targetCase.CaseId.ToString() == caseId)
                {
                    if (targetCase.PeriodId.ToString() == periodId)
                    {
                        return targetCase;
                    }
                }
            }
            return null;
        }

        public void AssignPeriodIds()
        {
            int periodNr = 0;
            DateRange range;
            List<DateRange> dates = new List<DateRange>(this.Items.Count);

            foreach (TargetCase targetCase in this.Items)
            {
                range = new DateRange();
                range.StartDate = targetCase.StartDate;
                range.EndDate = targetCase.EndDate;

                // Add all unique dates
                if (!dates.Contains(range))
                {
                    dates.Add(range);
                }
            }

            // Numbers start at 0 and follow first appearance, so cases with ranges A, B, A get
            // "0", "1", "0"; each call renumbers from 0 and overwrites earlier values.
            foreach (DateRange dateRange in dates)
            {
                string periodBPD = (periodNr++).ToString();

                foreach (TargetCase targetCase in this.Items)
                {
                    if (targetCase.StartDate == dateRange.StartDate && targetCase.EndDate == dateRange.EndDate)
                    {
                        targetCase.PeriodIdBPD = periodBPD;
                    }
                }
            }
        }
    }
}
