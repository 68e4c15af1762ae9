namespace Belnelia.SupplyChain.PIMS.Ada {
    using System;
    using System.Windows;
    using System.Windows.Markup;
    using System.Globalization;
    using System.Resources;
    using System.Threading;
    
        
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : System.Windows.Application {
        private static MainWindow mainWindow;
        private static System.Data.IDbConnection dbConnection = null;
        private static AspenPimsDataSource.OleDbDataObjectFactory oleDbDataObjectFactory = null;
        private static ResourceManager rcManager;
        private static System.Globalization.CultureInfo cultureInfo;     

        /// Handle start up event.
        protected override void OnStartup(StartupEventArgs e)
        {
            /// Get current UI culture to localization
            cultureInfo = Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            FrameworkElement.LanguageProperty.OverrideMetadata(
                  typeof(FrameworkElement),
                  new FrameworkPropertyMetadata(
                      XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

            // Call base method last: it raises Startup, which creates the main window.
            base.OnStartup(e);
        }
       
        internal static ResourceManager RcManager
        {
            get
            {
                if (rcManager == null)
                {
                    rcManager = new ResourceManager("PimsADA.Properties.Resources", typeof(App).Assembly);
                }
                return rcManager;
            }
        }

        internal static string Localize(string resourceName)
        {
            if (cultureInfo == null)
            {
                cultureInfo = new System.Globalization.CultureInfo(CONSTANT.DEFAULT_CULTURE);
            }
            return RcManager.GetString(resourceName, cultureInfo);
        }

        internal static CultureInfo CultureInfo
        {
            get
            {
                return cultureInfo;
            }
            set
            {
                cultureInfo = value;
            }
        }

        /// Top(only) window
        internal static MainWindow TopWindow
        {
            get                { return mainWindow;            }
            set                { mainWindow = value;           }
        }

        /// The active PIMS database connection
        internal static System.Data.IDbConnection DbConnection
        {
            get                    { return dbConnection;        }
            set                    { dbConnection = value;        }
        }

        // The active PIMS database connection factory
        internal static AspenPimsDataSource.OleDbDataObjectFactory DbDataObjectFactory
        {
            get                    { return oleDbDataObjectFactory; }
            set                    { oleDbDataObjectFactory = value; }
        }

        /// Current active PIMS ADA engine
        internal static PimsAda PimsADA
        {
            get
            {
                return mainWindow.PimsADA;
            }
            set
            {
                mainWindow.PimsADA = value;
            }
        }


       internal static System.Boolean OpenDatabaseConnection()
        {
            if (dbConnection == null) return false;
            try
            {
                    dbConnection.Open();
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("ERROR: " + ex.ToString());
                return false;
            }
            return true;
        }

        /// Close database connection by closing the underlying database.
        internal static void CloseDatabaseConnection()
        {
            try
            {
                if (dbConnection != null && dbConnection.State != System.Data.ConnectionState.Closed)
                {
                    dbConnection.Close();
                }
            }
            catch { }
        }

		private void app_Startup(object sender, StartupEventArgs e)
		{
            try
            {
                mainWindow = new MainWindow();
                mainWindow.Show();
                PimsADA.ProductTargetControl.Refresh();
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show("ERROR: " + ex.ToString());
                // With no window shown, nothing would end the application.
                if (mainWindow == null || !mainWindow.IsVisible)
                {
                    Shutdown();
                }
            }
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() 
		{
			
			this.Startup += new System.Windows.StartupEventHandler(this.app_Startup);
		}
		
		/// <summary>
		/// Application Entry Point.
		/// </summary>
		[System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
