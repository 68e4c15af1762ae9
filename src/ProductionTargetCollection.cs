/*
 * Keeps the production targets being edited, tracks when the list changed or was sent, and turns
 * it into output text through BpdProductionTarget. GetBPD is the main path: it ranks the targets,
 * copies period dates and ids from the current case collection, and blanks default comments. It
 * then loads unit settings from PimsSolution.Current, produces the text and restores every
 * comment. The Find overloads and Contains look up targets by tag, case and period tag.
 */
using PimsADA.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using it=Belnelia.Pims.Integration;



namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class ProductionTargetCollection : ObservableCollection<ProductionTarget>
    {
        //bool modified for serialize
        public static bool Modified { get; set; }
        /// <summary>
        /// Modified is static and so shared by all collections, while ModifiedTime belongs to this
        /// instance; the CollectionChanged handler sets both.
        /// </summary>
        public DateTime ModifiedTime { get; set; }

        private bool sent = false;
        public DateTime SentTime { get; set; }
        /// <summary>
        /// Every set, including setting false or the same value again, stamps SentTime with the
        /// current time.
        /// </summary>
        public bool Sent { 
            get {
                return sent;
            }
            set {
                sent = value;
                SentTime = DateTime.Now;
            } 
        }

        public ProductionTargetCollection()
        {
            // Adding, removing, replacing, moving or clearing items raises CollectionChanged;
            // edits to a target's own properties do not, so they leave Modified and ModifiedTime
            // untouched.
            this.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ProductionTargetCollection_CollectionChanged);
        }

        void ProductionTargetCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.ModifiedTime = DateTime.Now;
            Modified = true;
        }

        public void Load(Belnelia.Pims.Integration.IAtTarget[] targets)
        {
            // Targets are appended to the existing items, and each Add raises CollectionChanged,
            // which marks the collection modified.
            foreach (Belnelia.Pims.Integration.IAtTarget target in targets)
            {
                Add(new ProductionTarget(target));
            }
        }

        public string GetBPD(string Directory)
        {
            string returnString = null;

            // Ranks are written first, so they follow the list order at the moment of output.
            SetTargetRank();

            //After reading user input, load periods from Solution and assign period id
            if (!UpdateDateTimes(App.PimsADA.ProductTargetControl.CaseCollection))
            {
                // This return comes before UnwrapComments, so no comment needs restoring; dates
                // already copied onto targets before the failing case remain.
                return null;
            }

            // Unwrap the comments, only if they are the default comment
            UnwrapComments();

            it.BpdProductionTarget bpdTargeter = new it.BpdProductionTarget(this, Directory);
            // When this returns false none of the unit properties are assigned, so bpdTargeter
            // keeps the values it had after construction; PimsSolution.Current must be non-null
            // here.
            if (PimsSolution.Current.GetUoMSettings())
            {
                it.BpdProductionTarget.OutputToBpdLog("UOM Settings loaded");
                bpdTargeter.VolumeQuantityUoM = PimsSolution.VolumeQuantityUoM;
                bpdTargeter.MassQuantityUoM = PimsSolution.MassQuantityUoM;
                bpdTargeter.MassOrVolumeBasis = PimsSolution.MassOrVolumeBasis;
                bpdTargeter.TimeUoM = PimsSolution.TimeUoM;
                bpdTargeter.MomeyUoM = PimsSolution.MoneyUoM;
            }
            else
            {
                it.BpdProductionTarget.OutputToBpdLog("UOM Settings loading failed; using defaults.");
            }
            it.BpdProductionTarget.OutputToBpdLog("MassOrVolumeBasis? " + bpdTargeter.MassOrVolumeBasis
                + "; VolumeQuantityUoM? " + bpdTargeter.VolumeQuantityUoM
                + "; MassQuantityUoM? " + bpdTargeter.MassQuantityUoM
                + "; TimeUoM? " + bpdTargeter.TimeUoM
                + "; MomeyUoM? " + bpdTargeter.MomeyUoM);
            bpdTargeter.PimsSolution = PimsSolution.Current.SolutionId.ToString();
            bpdTargeter.PimsSolutionTime = PimsSolution.Current.Description;
            bpdTargeter.PimsLocation = App.PimsADA.GetPimsModelName();
            bpdTargeter.Sender = "PIMS to Petroleum Scheduler";
            bpdTargeter.PeriodComments = App.PimsADA.GetKpiComments();

            try
            {
                // Whether GetBPD succeeds or throws, RewrapComments runs exactly once.
                returnString =  bpdTargeter.GetBPD();
            }
            catch (Exception e)
            {
                // The comments are restored before the exception goes on.
                RewrapComments();
                throw e;
            }

            // Return the comments to the original state if they are still the automated comment
            RewrapComments();

            return returnString;
        }

        /// <summary>
        /// Holds each target's comment by position between UnwrapComments and RewrapComments; the
        /// list is emptied after restoring.
        /// </summary>
        List<string> UnwrappedCommentList;
        void UnwrapComments()
        {
            UnwrappedCommentList = new List<string>();
            foreach (ProductionTarget target in this.Items)
            {
                UnwrappedCommentList.Add(target.Comment);
                // A comment is blanked only when it equals the target's own default or the
                // dialog's default text; every original comment, blanked or not, is saved.
                if (target.Comment == target.DefaultComment || target.Comment == TargetCreateDlg.DefaultComment)
                {
                    target.Comment = "";
                }
            }
        }

        void RewrapComments()
        {
            int i = 0;
            foreach (ProductionTarget target in this.Items)
            {
                // Restoring goes by index, so items must not be added, removed or reordered
                // between unwrap and rewrap, or comments land on the wrong targets.
                target.Comment = UnwrappedCommentList[i];
                i++;
            }
            UnwrappedCommentList.Clear();
        }



        public List<ProductionTarget> Find(string tag)
        {
            // Every item needs a non-null Tag, because Equals is called on it; results keep list
            // order, and the two-argument overload also needs non-null CaseId values.
            return (from x in this.Items where x.Tag.Equals(tag) select x).ToList();
        }

        public List<ProductionTarget> Find(string tag, string caseId)
        {
            return(from x in this.Items
                where x.Tag.Equals(tag)
                where x.CaseId.Equals(caseId)
                select x).ToList();
        }

        public ProductionTarget Find(string tag, string caseId, string periodTag)
        {
            // Returns the first target matching all three values. With a null tag, a target also
            // matches on case and period tag alone, or on case alone when either period tag is
            // null; for example, Find(null, "2", null) returns the first target of case 2.
            foreach (ProductionTarget target in Items)
            {
                if (target.Tag == tag && target.CaseId == caseId && target.PeriodTag == periodTag)
                {
                    return target;
                }
                if (tag == null)
                {
                    if(target.CaseId == caseId && target.PeriodTag == periodTag)
                    {
                        return target;
                    }

                    if (periodTag == null || target.PeriodTag == null)
                    {
                        if (target.CaseId == caseId)
                        {
                            return target;
                        }
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Every target with matching tag and case is checked; in multi-period models the period
        /// must match too.
        /// </summary>
        public bool Contains(ProductionTarget target)
        {
            foreach (ProductionTarget tgt in Items)
            {
                if (tgt.Tag == target.Tag && tgt.CaseId == target.CaseId)
                {
                    // PimsSolution.Current must be set; in a model without periods the period tags
                    // are ignored, so targets that differ only by period tag count as the same.
                    if (!PimsSolution.Current.IsMultiPeriodModel || tgt.PeriodTag == target.PeriodTag)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        void SetTargetRank()
        {
            // Ranks are 1-based text in list order, so three targets get "1", "2" and "3".
            int rank = 1;
            foreach (ProductionTarget tgt in Items)
            {
                tgt.Rank = rank.ToString();
                rank++;
            }
        }

        bool UpdateDateTimes(TargetCaseCollection targetCases)
        {
            // Solution should be loaded
            // Have to pre-assign the Period Ids, just in case same period belongs to more than one case.
            targetCases.AssignPeriodIds();

            // AssignPeriodIds has renumbered all cases before this loop, so each target receives
            // the shared number of its case's date range.
            foreach (TargetCase targetCase in targetCases)
            {
                foreach (ProductionTarget target in Items)
                {
                    // Matching is by case id text and period tag; targets with no matching case
                    // keep their old dates and period id.
                    if (target.CaseId == targetCase.CaseId.ToString() && target.PeriodTag == targetCase.PeriodTag)
                    {
                        target.StartDate = targetCase.StartDate;
                        target.EndDate = targetCase.EndDate;
                        target.PeriodId = targetCase.PeriodIdBPD;
                        // The check comes after copying, so the failing case's dates are already
                        // on its targets when false is returned, and only the first such case
                        // shows the message.
                        if (targetCase.StartDate > targetCase.EndDate)
                        {
                            MessageBox.Show(Resources.StartDateGTEndDate, Resources.Error, MessageBoxButton.OK);
                            return false;
                        }
                    }
                }

            }
            return true;
        }
    }
}
