-- The empty database of the program: the tables and columns that its SQL names.
-- Dates are DATETIME and templates and table descriptions BLOB, as in the Access database.

CREATE TABLE USERINFO (
    USERID INTEGER PRIMARY KEY AUTOINCREMENT,
    Badgenumber TEXT,
    name TEXT,
    lastname TEXT,
    Gender TEXT,
    cardno TEXT,
    password TEXT,
    privilege INTEGER,
    AccGroup INTEGER,
    TimeZones TEXT,
    acc_startdate DATETIME,
    acc_enddate DATETIME,
    DefaultDeptId INTEGER,
    MorecardGroupId INTEGER
);

CREATE TABLE template (
    TEMPLATEID INTEGER PRIMARY KEY AUTOINCREMENT,
    USERID INTEGER,
    FingerID INTEGER,
    Valid INTEGER,
    Flag INTEGER,
    Template3 BLOB,
    Template4 BLOB
);

CREATE TABLE acc_timeseg (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    timeseg_name TEXT,
    sunday_start1 DATETIME,
    sunday_end1 DATETIME,
    sunday_start2 DATETIME,
    sunday_end2 DATETIME,
    sunday_start3 DATETIME,
    sunday_end3 DATETIME,
    monday_start1 DATETIME,
    monday_end1 DATETIME,
    monday_start2 DATETIME,
    monday_end2 DATETIME,
    monday_start3 DATETIME,
    monday_end3 DATETIME,
    tuesday_start1 DATETIME,
    tuesday_end1 DATETIME,
    tuesday_start2 DATETIME,
    tuesday_end2 DATETIME,
    tuesday_start3 DATETIME,
    tuesday_end3 DATETIME,
    wednesday_start1 DATETIME,
    wednesday_end1 DATETIME,
    wednesday_start2 DATETIME,
    wednesday_end2 DATETIME,
    wednesday_start3 DATETIME,
    wednesday_end3 DATETIME,
    thursday_start1 DATETIME,
    thursday_end1 DATETIME,
    thursday_start2 DATETIME,
    thursday_end2 DATETIME,
    thursday_start3 DATETIME,
    thursday_end3 DATETIME,
    friday_start1 DATETIME,
    friday_end1 DATETIME,
    friday_start2 DATETIME,
    friday_end2 DATETIME,
    friday_start3 DATETIME,
    friday_end3 DATETIME,
    saturday_start1 DATETIME,
    saturday_end1 DATETIME,
    saturday_start2 DATETIME,
    saturday_end2 DATETIME,
    saturday_start3 DATETIME,
    saturday_end3 DATETIME,
    holidaytype1_start1 DATETIME,
    holidaytype1_end1 DATETIME,
    holidaytype1_start2 DATETIME,
    holidaytype1_end2 DATETIME,
    holidaytype1_start3 DATETIME,
    holidaytype1_end3 DATETIME,
    holidaytype2_start1 DATETIME,
    holidaytype2_end1 DATETIME,
    holidaytype2_start2 DATETIME,
    holidaytype2_end2 DATETIME,
    holidaytype2_start3 DATETIME,
    holidaytype2_end3 DATETIME,
    holidaytype3_start1 DATETIME,
    holidaytype3_end1 DATETIME,
    holidaytype3_start2 DATETIME,
    holidaytype3_end2 DATETIME,
    holidaytype3_start3 DATETIME,
    holidaytype3_end3 DATETIME
);

CREATE TABLE acc_holidays (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    holiday_name TEXT,
    holiday_type INTEGER,
    start_date DATETIME,
    end_date DATETIME,
    loop_by_year INTEGER,
    create_operator TEXT
);

CREATE TABLE acc_levelset (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    level_name TEXT,
    level_timeseg_id INTEGER
);

CREATE TABLE acc_levelset_emp (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    acclevelset_id INTEGER,
    employee_id INTEGER
);

CREATE TABLE acc_levelset_door_group (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    acclevelset_id INTEGER,
    accdoor_no_exp INTEGER,
    accdoor_device_id INTEGER
);

CREATE TABLE Machines (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    MachineNumber INTEGER,
    MachineAlias TEXT,
    device_type INTEGER,
    device_name TEXT,
    sn TEXT,
    FirmwareVersion TEXT,
    utabledesc BLOB,
    IsTFTMachine BOOLEAN,
    FpVersion INTEGER,
    UserExtFmt INTEGER
);

CREATE TABLE StructDescription (
    StructName TEXT PRIMARY KEY,
    Description TEXT
);

CREATE TABLE personnel_issuecard (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    UserID INTEGER,
    cardno TEXT
);
