/*
 * Carries one case's numeric id and description as read from the case table, for the lists and
 * lookups in PimsSolution.
 */
namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class PimsCase
    {
        public int CaseId { get; set; }
        public string Description { get; set; }

        public PimsCase(int id, string descr)
        {
            this.CaseId = id;
            this.Description = descr;
        }

        public PimsCase()
        {

        }
    }
}
