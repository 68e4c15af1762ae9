/*
 * Holds the application's shared constant values: a default culture name, registry key paths and
 * value names, unit and basis codes, data column names and a settings file name. Because every
 * member is const, the compiler copies each value into the code that uses it, so changing one
 * means rebuilding that code too.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.Ada
{
   /// <summary>
   /// Purpose:		This class contains the global constants for the application
   /// </summary>
   internal struct CONSTANT
   {
		public const String DEFAULT_CULTURE		= "en-US";
		public const String ALL_PERIODS         = "All Periods";

      //Registry locations
      public const String OPTION_KEY			= @"SOFTWARE\BelneLia\PimsWin\Options";
      /// <summary>
      /// Holds the same registry path as OPTION_KEY, so the endpoint and options value names below
      /// sit under one key.
      /// </summary>
      public const String ENDPOINT_KEY         = @"SOFTWARE\BelneLia\PimsWin\Options";
      public const String ENDPOINT_VALUE       = "SvcServerAndPortDefault";
      public const String HOMEDIR_VALUE		= "HomeDirectory";
      public const String MODEL_VALUE          = "Model";

      public const string VOL = "VOL";
      public const string WGT = "WGT";
      public const string TIME = "TIME";
      public const string MONEY = "MONEY";

      public const string MASS = "Mass";
      public const string VOLUME = "Volume";
      public const string VOLBASIS = "VOLBASIS";

      /// <summary>
      /// Some column names are uppercase and others mixed-case; each literal keeps its exact
      /// spelling.
      /// </summary>
      public const String COLUMNNAME_KEYWORD = "KEYWORD";
      public const String COLUMNNAME_TEXTVALUE = "TEXTVALUE";
      public const String COLUMNNAME_INTEGERVALUE = "INTEGERVALUE";
      public const String COLUMNNAME_TAG = "Tag";
      public const String COLUMNNAME_ACTIVITY = "Activity";
      public const String COLUMNNAME_DESCRIPTION = "Description";
      public const String COLUMNNAME_MARGINALVALUE = "MarginalValue";
      public const String COLUMNNAME_CASEID = "CaseId";
      public const String COLUMNNAME_CASE = "Case";
      public const String COLUMNNAME_PERIODTAG = "PeriodTag";
      public const String COLUMNNAME_PERIOD = "Period";
      public const String COLUMNNAME_STARTDATE = "StartDate";
      public const String COLUMNNAME_ENDDATE = "EndDate";
      public const String COLUMNNAME_COMMENT = "Comment";

      public const char CHAR_SPACE = ' ';
      /// <summary>
      /// Holds one space, not zero characters, matching CHAR_SPACE rather than String.Empty.
      /// </summary>
      public const String STRING_EMPTY = " ";
      public const String ALL_CASES = "AllCases";
      public const String SETTINGS_FILENAME = "PimsADASettings.xml";
   }
}
