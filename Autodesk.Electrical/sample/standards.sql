-- Sample standards database for the AEDbEditor command, in the table naming the editor groups by
-- standard (NEC and IEC here; names with no standard go under Default). It becomes the database
-- file that the command opens with:
--     sqlite3 /tmp/standards.mdb < Autodesk.Electrical/sample/standards.sql
CREATE TABLE [WIRESIZE] ([ID] INTEGER PRIMARY KEY, [SIZE] TEXT(255), [SIZE_DESC] TEXT(255), [CIRC_MIL] NUMBER);
INSERT INTO [WIRESIZE] VALUES (1, '14', '14 AWG', 4110), (2, '12', '12 AWG', 6530), (3, '10', '10 AWG', 10380);

CREATE TABLE [AMP_CU_THHN_NEC] ([ID] INTEGER PRIMARY KEY, [SIZE] TEXT(255), [SIZE_DESC] TEXT(255), [A60] NUMBER, [A75] NUMBER, [A90] NUMBER);
INSERT INTO [AMP_CU_THHN_NEC] VALUES (1, '14', '14 AWG', 15, 20, 25), (2, '12', '12 AWG', 20, 25, 30), (3, '10', '10 AWG', 30, 35, 40);

CREATE TABLE [INSUL_CU_THHN_NEC] ([ID] INTEGER PRIMARY KEY, [INSUL] TEXT(255), [INSUL_DESC] TEXT(255), [TEMP] NUMBER, [VOLTS] NUMBER);
INSERT INTO [INSUL_CU_THHN_NEC] VALUES (1, 'THHN', 'Heat resistant thermoplastic', 90, 600), (2, 'TW', 'Moisture resistant thermoplastic', 60, 600);

CREATE TABLE [MOTOR_I_CALC_NEC] ([ID] INTEGER PRIMARY KEY, [TYPE] TEXT(255), [HP] NUMBER, [V115] NUMBER, [V230] NUMBER, [V460] NUMBER, [DEFAULT] TEXT(255));
INSERT INTO [MOTOR_I_CALC_NEC] VALUES (1, '1PH', 0.5, 9.8, 4.9, NULL, NULL), (2, '1PH', 1, 16, 8, NULL, NULL), (3, '3PH', 5, NULL, 15.2, 7.6, NULL);

CREATE TABLE [MOTOR_I_MAP_NEC] ([ID] INTEGER PRIMARY KEY, [VOLTS] NUMBER, [CODE] TEXT(255));
INSERT INTO [MOTOR_I_MAP_NEC] VALUES (1, 115, 'V115'), (2, 230, 'V230'), (3, 460, 'V460');

CREATE TABLE [AMP_CU_PVC_IEC] ([ID] INTEGER PRIMARY KEY, [SIZE] TEXT(255), [SIZE_DESC] TEXT(255), [A70] NUMBER);
INSERT INTO [AMP_CU_PVC_IEC] VALUES (1, '1.5', '1.5 mm2', 17.5), (2, '2.5', '2.5 mm2', 24);
