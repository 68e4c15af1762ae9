/*
 * Defines the data that is saved and sent for production targets. ProductionTarget holds one
 * target, CaseComment holds a comment tied to a case and period, and PersistKPI bundles targets,
 * cases and comments under a header for XML serialization. The numeric, date and comment setters
 * raise the static ProductionTargetCollection.Modified flag only when the value actually changes,
 * so that one flag tracks edits across every target and comment. PersistKPI's full constructor
 * fills its header from the target collection and the current PIMS solution, and Serialize then
 * turns the whole graph into XML.
 */
using System;
using System.Xml.Serialization;
using Belnelia.Pims.Integration;
using Belnelia.SupplyChain.DotNet.Util;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class ProductionTarget :  IAtTarget, ICloneable
    {
        #region Constructors
        public ProductionTarget()
        {
            
        }

        /// <summary>
        /// Copies every listed IAtTarget member; PeriodTag and Nodename are not copied and stay
        /// null. Value, Min, Max, Margin, the dates and Comment go through their setters, so any
        /// copied value that differs from the default sets Modified.
        /// </summary>
        public ProductionTarget(IAtTarget atTgt)
        {
            CaseId = atTgt.CaseId;
            PeriodId = atTgt.PeriodId;
            NodeId = atTgt.NodeId;
            SourceItemId = atTgt.SourceItemId;
            Tag = atTgt.Tag;
            Type = atTgt.Type;
            OrgType = atTgt.OrgType;
            Description = atTgt.Description;
            UoM = atTgt.UoM;
            Value = atTgt.Value;
            Min = atTgt.Min;
            Max = atTgt.Max;
            Margin = atTgt.Margin;
            StartDate = atTgt.StartDate;
            EndDate = atTgt.EndDate;
            Comment = atTgt.Comment;
            Rank = atTgt.Rank;
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies every field, including the private backing fields, without
        /// running any setter, so cloning never sets Modified.
        /// </summary>
        public object Clone()
        { 
            return this.MemberwiseClone();
        }

        #region Members

        /// <summary>
        /// These auto-properties do not touch Modified, so changing only CaseId, Tag or Rank is not
        /// tracked as an edit.
        /// </summary>
        public string CaseId { get; set; }
        public string PeriodId { get; set; }
        public string PeriodTag { get; set; }
        public string NodeId { get; set; }
        public string Nodename { get; set; }
        public string SourceItemId { get; set; }
        public string Tag { get; set; }
        public string Type { get; set; }
        public PimsDataType OrgType { get; set; }
        public string Description { get; set; }
        public string UoM { get; set; }  
        public string Rank { get; set; }

        public double Value
        {
            get { return value; }
            set 
            {
                // Comparing with != means assigning NaN always counts as a change, because NaN
                // never equals itself.
                if (value != this.value)
                {
                    this.value = value;
                    // Modified is static on ProductionTargetCollection, so a change to any single
                    // target flags the whole set; nothing in this class resets it.
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private double value;

        public double Min
        {
            get { return min; }
            set
            {
                if(value != min)
                {
                    min = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private double min;

        public double Max
        {
            get { return max; }
            set
            {
                if (value != max)
                {
                    max = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private double max;

        public double Margin
        {
            get { return margin; }
            set
            {
                if (value != margin)
                {
                    margin = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private double margin;


        public DateTime StartDate
        {
            get { return startDate; }
            set 
            {
                // DateTime equality compares ticks only, so the same clock value with a different
                // Kind counts as unchanged and does not set Modified.
                if (value != startDate)
                {
                    startDate = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private DateTime startDate;

        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                if(value != endDate)
                {
                    endDate = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private DateTime endDate;

        public string Comment
        {
            get { return comment; }
            set 
            {
                // A null comment compares as a difference from any text, so the first non-null
                // assignment always sets Modified.
                if (string.Compare(value, comment) != 0)
                {
                    comment = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private string comment;

        public string DefaultComment
        {
            get
            {
                // Built fresh on each read. A null Description gives just the prefix; a
                // Description of "Crude rate" gives "Added Target: Crude rate".
                string comment = "Added Target: ";
                if (Description != null)
                {
                    comment += Description;
                }
                return comment;

            }
        }
        #endregion
    }




    public class CaseComment
    {
        #region Members
        public string CaseId { get; set; }
        public string PeriodId { get; set; }
        public string PeriodTag { get; set; }
        public string Priority { get; set; }
        public string Comment
        {
            get { return comment; }
            set 
            {
                // As in ProductionTarget.Comment, a change raises the shared Modified flag.
                if (string.Compare(value, comment) != 0)
                {
                    comment = value;
                    ProductionTargetCollection.Modified = true;
                }
            }
        }
        private string comment;

        #endregion

        /// <summary>
        /// The parameterless constructor leaves every member null and never runs the Comment
        /// setter, so it does not set Modified.
        /// </summary>
        public CaseComment() { }
        /// <summary>
        /// The placeholder text is assigned through the Comment setter, and since comment starts as
        /// null, creating a comment this way always sets Modified.
        /// </summary>
        public CaseComment(string caseId, string periodTag)
        {
            CaseId = caseId;
            PeriodTag = periodTag;
            Comment = "Add Comment here";
        }
    }


    public class PersistKPI
    {
        #region Members
        // The KPIheader class contains the header tags
        public KpiHeader Header = new KpiHeader();

        // Includes the KPI targets
        public ProductionTargetCollection ProductionTargets { get; set; }

        // Includes the target cases
        public TargetCaseCollection TargetCases { get; set; }

        // Comments
        public CaseCommentCollection TargetComments { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// The empty constructor still gets a default KpiHeader from the field initializer, but the
        /// three collections stay null.
        /// </summary>
        public PersistKPI() {}
        public PersistKPI(ProductionTargetCollection ptgts, TargetCaseCollection tcases, CaseCommentCollection cmmnt)
        {
            // Header values come from the current model name and PimsSolution.Current, so both
            // must be available when this runs; ptgts supplies the sent flag and both timestamps.
            Header.Model = App.PimsADA.GetPimsModelName();
            Header.SolutionId = PimsSolution.Current.SolutionId.ToString();
            Header.SolutionTime = PimsSolution.Current.Description;
            Header.SentTime = ptgts.SentTime;
            Header.Sent = ptgts.Sent;
            Header.ModifiedTime = ptgts.ModifiedTime;

            ProductionTargets = ptgts;
            TargetCases = tcases;
            TargetComments = cmmnt;
        }
        #endregion



        #region Methods
        public string Serialize()
        {
            return XmlSerializer<PersistKPI>.Serialize(this);
        }

        /// <summary>
        /// Throws if the XML does not describe a PersistKPI.
        /// </summary>
        public static PersistKPI Deserialize(string xml)
        {
            return XmlSerializer<PersistKPI>.Deserialize(xml);
        }
        #endregion



        
        #region Sub classes
        public class KpiHeader
        {
            // Default ctor
            public KpiHeader() 
            {
                // Version is read from the assembly that contains KpiHeader, so a saved header
                // records the build that wrote it.
                Version = this.GetType().Assembly.GetName().Version.ToString();
                // These text fields start as a single space rather than null; Server, Port and
                // ModifiedBy are not set by PersistKPI's constructor and keep it.
                Model = " ";
                SolutionId = " ";
                SolutionTime = " ";
                Server = " "; 
                Port = " ";
                ModifiedBy = " ";
            }

            // The General App Version
            public string Version { get; set; }

            public string Model { get; set; }
            public string SolutionId { get; set; }
            public string SolutionTime { get; set; }

            // Used to determine sent or not sent
            public bool Sent { get; set; }
            public DateTime SentTime { get; set; }
            public DateTime ModifiedTime { get; set; }
            public string Server { get; set; }
            public string Port { get; set; }
            public string ModifiedBy { get; set; }
        }
        #endregion
    }

    
     
}
