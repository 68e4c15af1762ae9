/*
 * Clean collapses doubled backslashes until none remain, so four become two and then one; null is
 * returned unchanged.
 */
namespace Belnelia.SupplyChain.PIMS.Ada
{
    public static class StringExtension
    {
        public static string Clean(this string Orig)
        {
            string result = Orig;

            if (result != null)
                while (result.Contains(@"\\"))
                {
                    result = result.Replace(@"\\", @"\");
                }
            return result;
        }
    
    }
    
}
