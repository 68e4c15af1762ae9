-- Schema of the results database as the AspenPimsDataSource stand-in (stubs/) reads it, in
-- SQLite. INT columns read as Int32, SMALLINT as Int16, DATETIME as DateTime.
CREATE TABLE Solutions (SolutionID INT, DateTime DATETIME, ModelTypeID SMALLINT);
CREATE TABLE Models (SolutionID INT, ModelID INT, ModelName TEXT, ModelTypeID SMALLINT);
CREATE TABLE Depots (SolutionID INT, DepotID INT, Description TEXT);
CREATE TABLE Cases (SolutionID INT, CaseID INT, Description TEXT);
CREATE TABLE Periods (SolutionID INT, CaseID INT, PeriodID INT, Tag TEXT, Description TEXT,
    StartDateTime DATETIME, StopDateTime DATETIME);
CREATE TABLE Settings (SolutionID INT, KEYWORD TEXT, TEXTVALUE TEXT, INTEGERVALUE INT);
CREATE TABLE CaseFeedstocks (SolutionID INT, CaseID INT, Tag TEXT, Description TEXT,
    Activity DOUBLE, MarginalValue DOUBLE);
CREATE TABLE CaseProducts (SolutionID INT, CaseID INT, Tag TEXT, Description TEXT,
    Activity DOUBLE, MarginalValue DOUBLE);
CREATE TABLE CaseCapacities (SolutionID INT, CaseID INT, Tag TEXT, Description TEXT,
    Activity DOUBLE, MarginalValue DOUBLE);
CREATE TABLE CaseProcessLimits (SolutionID INT, CaseID INT, Tag TEXT, Description TEXT,
    Activity DOUBLE, MarginalValue DOUBLE);
