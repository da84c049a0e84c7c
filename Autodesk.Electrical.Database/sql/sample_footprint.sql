-- Sample footprint database (SQLite, as the Access engine replacement opens it): one footprint table
-- per manufacturer, each row the panel footprint block of a catalog item.
-- Make the file with: sqlite3 sample_footprint.mdb < sample_footprint.sql

CREATE TABLE [ACME] (
  [MANUFACTURER] TEXT(60) COLLATE NOCASE,
  [CATALOG] TEXT(60) COLLATE NOCASE,
  [ASSEMBLYCODE] TEXT(60) COLLATE NOCASE,
  [BLOCKNAME] TEXT(60) COLLATE NOCASE,
  [DESCRIPTION] TEXT(255) COLLATE NOCASE,
  [RECNUM] INTEGER PRIMARY KEY AUTOINCREMENT
);
INSERT INTO [ACME] ([MANUFACTURER], [CATALOG], [BLOCKNAME], [DESCRIPTION]) VALUES ('ACME', 'PB-100', 'FP_PB22', '22 mm push button');
INSERT INTO [ACME] ([MANUFACTURER], [CATALOG], [BLOCKNAME], [DESCRIPTION]) VALUES ('ACME', 'CR-24D', 'FP_CR4', 'Relay on DIN rail');
