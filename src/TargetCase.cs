/*
 * Extends a case with the period it targets: period identifiers, a tag and a start and end date.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class TargetCase : PimsCase
    {
        #region Properties

        public string PeriodIdBPD { get; set; }

        public int PeriodId { get; set; }

        public string PeriodTag { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
        #endregion

        public TargetCase()
        {
        }

        public TargetCase(int caseId, string description) : base(caseId, description)
        {
        }

        /// <summary>
        /// Copies only CaseId and Description; the period fields keep their defaults (null, 0,
        /// DateTime.MinValue), and a null argument throws NullReferenceException.
        /// </summary>
        public TargetCase(PimsCase pimsCase)
        {
            CaseId = pimsCase.CaseId;
            Description = pimsCase.Description;
        }
    }
}
