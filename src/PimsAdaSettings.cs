/*
 * Holds the application settings as an object tree that is converted to and from XML text: a
 * header stamped at save time, and a layout with navigation, analytic and target panes. Serialize
 * reads the current model name, model directory and solution from App.PimsADA and
 * PimsSolution.Current, so it needs a selected node and solution. Deserialize restores the tree
 * from the XML text that LoadSettings reads from disk.
 */
using Belnelia.SupplyChain.DotNet.Util;
using Belnelia.SupplyChain.PIMS.PimsDoctor;
using System;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    public class PimsAdaSettings
    {
        public PimsAdaSettings()
        {
            Header = new SettingHeader();
            LayoutSettings = new SettingLayout();
        }

        public SettingHeader Header { get; set; }
        
        public SettingLayout LayoutSettings {get; set;}

        public string Serialize()
        {
            // The previous ModifiedTime moves to LastModifiedTime before being stamped with now,
            // so LastModifiedTime is the prior save time and is the default DateTime on the first
            // save of a new header.
            Header.LastModifiedTime = Header.ModifiedTime;
            Header.ModifiedTime = System.DateTime.Now;
            // GetPimsModelName reads the selected node, so this throws when no node has been
            // selected.
            Header.Model = App.PimsADA.GetPimsModelName();
            Header.ModelDirectory = App.PimsADA.ModelDir;
            Header.SolutionId = PimsSolution.Current.SolutionId.ToString();
            Header.SolutionTime = PimsSolution.Current.Description;
            return XmlSerializer<PimsAdaSettings>.Serialize(this);
        }

        public static PimsAdaSettings Deserialize(string xml) 
        {
            return XmlSerializer<PimsAdaSettings>.Deserialize(xml);
        }

        public class SettingHeader
        {
            public SettingHeader()
            {
                // Version comes from the assembly that defines SettingHeader; the other text
                // fields start as a single space until Serialize fills them.
                Version = this.GetType().Assembly.GetName().Version.ToString();
                Model = " ";
                SolutionId = " ";
                SolutionTime = " ";
                ModelDirectory = " ";
                ModifiedBy = System.Environment.UserName;
            }

            public String Version { get; set; }
            public String Model { get; set; }
            public String ModelDirectory { get; set; }
            public String SolutionId { get; set; }
            public String SolutionTime { get; set; }
            public System.DateTime LastModifiedTime { get; set; }
            public System.DateTime ModifiedTime { get; set; }
            public String ModifiedBy { get; set; }
        }

        public class SettingLayout
        {
            public SettingLayout()
            {
                NavigationPaneSetting = new SettingNavigationPane();
                AnalysticPaneSetting = new SettingAnalysticPane();
                TargetPaneSetting = new SettingTargetPane();
            }

            public SettingNavigationPane NavigationPaneSetting { get; set; }
            public SettingAnalysticPane AnalysticPaneSetting { get; set; }
            public SettingTargetPane TargetPaneSetting { get; set; }
        }

        public class SettingAnalysticPane
        {
            public SettingAnalysticPane()
            {
            }
            /// <summary>
            /// Public fields like this one carry the defaults for a new layout until replaced by
            /// values read from a saved file.
            /// </summary>
            public int SelectedTabIndex = 1;
            /// <summary>
            /// The constructor does not create the chart and list view settings, so these stay null
            /// unless assigned.
            /// </summary>
            public SettingPolarChart PolarChartSetting { get; set; }
            public SettingKpiListView KpiListViewSetting { get; set; }
        }

        public class SettingNavigationPane
        {
            public SettingNavigationPane()
            {
            }
            public int SelectedKpiCBIndex = 0;
            public Boolean IsVisible = true;
            public int SelectedTabIndex = 1;
            public int SelectedPolarChartCBIndex = 2;
            public int SelectedPolarChartLVIndex = 1;
            public int SelectedKpiLVIndex = 2;
        }

        public class SettingTargetPane
        {
            public SettingTargetPane()
            {
                // Starts with an empty PersistKPI, which SaveSettings replaces with a snapshot of
                // the target control.
                Targets = new PersistKPI();
            }
            public Boolean IsVisible;
            public PersistKPI Targets {get; set;}
        }

        public class SettingPolarChart
        {
            public SettingPolarChart()
            {

            }
        }
        
        public class SettingKpiListView
        {
            public SettingKpiListView()
            { 
            
            }
        }
    }
}
