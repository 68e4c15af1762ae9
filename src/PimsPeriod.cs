/*
 * Holds one period of one case: its id, tag, description, length in days, and start and end dates.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    class PimsPeriod
    {
        public int PeriodId {get; set;}
        public string Description { get; set; }
        public string Tag { get; set; }
        public int Days { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue when the source date is DBNull, because CreatePeriods only sets
        /// the dates that are present.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int CaseId { get; set; }

        public PimsPeriod()
        {

        }

        public PimsPeriod(int caseId, int id, string tag, string descr)
        {
            this.CaseId = caseId;
            this.PeriodId = id;
            this.Tag = tag;
            this.Description = descr;
        }
    }
}
