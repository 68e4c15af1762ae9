/*
 * Holds case comments as an observable list and prepares them for output. It numbers them in list
 * order, groups their text by period id, and fills each comment's period id from the target case
 * that has the same case id and period tag. AssignPeriodIds has to run before GetComments whenever
 * period ids are not yet set, because the grouping keys on them.
 */
using System.Collections.ObjectModel;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class CaseCommentCollection : ObservableCollection<CaseComment>
    {
        public CaseCommentCollection()
            : base()
        {

        }

        public void SetPriority()
        {
            // Priorities are 1-based text in the current list order, so three comments get "1",
            // "2" and "3"; reordering the list and calling again renumbers them.
            int priority = 1;

            foreach (CaseComment comment in Items)
            {
                comment.Priority = priority.ToString();
                priority++;
            }
        }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetComments()
        {
            System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>
                list = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();

            foreach (CaseComment comment in Items)
            {
                // Comments that share a PeriodId land in one list, in collection order; a null
                // PeriodId throws, because Dictionary keys cannot be null.
                if (list.ContainsKey(comment.PeriodId))
                {
                    list[comment.PeriodId].Add(comment.Comment);
                }
                else
                {
                    System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
                    values.Add(comment.Comment);
                    list.Add(comment.PeriodId, values);
                }
            }
            return list;
        }

        
        public void AssignPeriodIds(TargetCaseCollection targetCases)
        {
            foreach (TargetCase targetCase in targetCases)
            {
                foreach (CaseComment comment in Items)
                {
                    // Every target case is checked against every comment, so when two target cases
                    // share a case id and period tag the later one's id wins; comments with no
                    // match keep their previous PeriodId.
                    if (comment.CaseId == targetCase.CaseId.ToString() && comment.PeriodTag == targetCase.PeriodTag)
                    {
                        comment.PeriodId = targetCase.PeriodIdBPD.ToString();
                    }
                }
            }
        }
 
    }
}
