-- IncuBird schema for PostgreSQL: the tables behind the NHibernate mappings in src/ and the
-- rows that the jobs need and no service writes. Applied by db/start.sh; safe to apply again.
-- Every entity table carries the audit columns that AuditEventListener fills.
SET client_min_messages = warning;

CREATE TABLE IF NOT EXISTS BirdSpecies (
    SpeciesId serial PRIMARY KEY,
    SpeciesDescription varchar(255) NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS BirdSubSpecies (
    SubSpeciesId serial PRIMARY KEY,
    SubSpeciesDescription varchar(255) NOT NULL,
    SpeciesId integer NOT NULL REFERENCES BirdSpecies,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS Incubator (
    IncubatorId serial PRIMARY KEY,
    IncubatorNumber integer NOT NULL UNIQUE,
    BreedingRoomId integer NOT NULL,
    HandFeedingInterval integer NOT NULL,
    SolidFeedingInterval integer NOT NULL,
    OccupationPeriod integer NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS Bird (
    BirdId serial PRIMARY KEY,
    RingNumber varchar(255) NOT NULL UNIQUE,
    SubSpeciesId integer NOT NULL REFERENCES BirdSubSpecies,
    HasHatched boolean NOT NULL,
    HatchDate timestamp,
    IncubatorId integer NOT NULL REFERENCES Incubator,
    DateMovedToCurrentIncubator timestamp NOT NULL,
    DeceaseDate timestamp,
    AutopsyResult text,
    ParentsCageNumber integer NOT NULL,
    IsRinged boolean NOT NULL,
    ExpectedRingDate timestamp NOT NULL,
    ExpectedHatchDate timestamp NOT NULL,
    HasBeenMovedOffRolers boolean NOT NULL,
    MovedFromRollersDate timestamp,
    SellDate timestamp,
    Status integer NOT NULL,
    Buyer varchar(255),
    PostponeHatchDateByDays integer NOT NULL,
    PostponeRingDateByDays integer NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS Feeding (
    FeedingId serial PRIMARY KEY,
    BirdId integer NOT NULL REFERENCES Bird ON DELETE CASCADE,
    Quantity integer NOT NULL,
    FeedingTime timestamp NOT NULL,
    Weight integer NOT NULL,
    Comment text,
    FoodType integer NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS FeedingEmailHistory (
    EmailHistoryId serial PRIMARY KEY,
    BirdId integer NOT NULL REFERENCES Bird ON DELETE CASCADE,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS TemperatureInfo (
    TemperatureInfoId serial PRIMARY KEY,
    IncubatorId integer NOT NULL REFERENCES Incubator ON DELETE CASCADE,
    Date timestamp NOT NULL,
    Temperature double precision NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS SolidFeeding (
    FeedingId serial PRIMARY KEY,
    IncubatorId integer NOT NULL REFERENCES Incubator ON DELETE CASCADE,
    FeedingStartDate timestamp,
    FeedingEndDate timestamp,
    InWeight integer NOT NULL,
    OutWeight integer NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS Alert (
    AlertId serial PRIMARY KEY,
    IncubatorId integer,
    BirdId integer,
    UserId integer,
    Title varchar(255),
    Description text,
    Type integer NOT NULL,
    AcknowledgedBy varchar(255),
    AcknowledgedDate timestamp,
    IsCritical boolean NOT NULL,
    ExpirationPeriod integer NOT NULL,
    HasNotifiedAdministrator boolean NOT NULL,
    ProblemReason text,
    DueDate timestamp,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS SystemUser (
    UserId serial PRIMARY KEY,
    UserName varchar(255) NOT NULL UNIQUE,
    Password varchar(255) NOT NULL,
    Name varchar(255),
    AttendanceInterval integer NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS Role (
    RoleId integer PRIMARY KEY,
    RoleCode varchar(50) NOT NULL,
    RoleDescription varchar(255) NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS AttendanceDay (
    AttendanceDayId integer PRIMARY KEY,
    DayIndex integer NOT NULL,
    Description varchar(50) NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS UserRole (
    UserId integer NOT NULL REFERENCES SystemUser ON DELETE CASCADE,
    RoleId integer NOT NULL REFERENCES Role ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS UserAttendanceDay (
    UserId integer NOT NULL REFERENCES SystemUser ON DELETE CASCADE,
    AttendanceDayId integer NOT NULL REFERENCES AttendanceDay ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS TimeSheetEntry (
    TimeSheetEntryId serial PRIMARY KEY,
    UserId integer NOT NULL REFERENCES SystemUser ON DELETE CASCADE,
    StartTime timestamp NOT NULL,
    EndTime timestamp,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS UserChecklist (
    UserCheckListId serial PRIMARY KEY,
    UserId integer NOT NULL REFERENCES SystemUser ON DELETE CASCADE,
    Comment text,
    NewShiftUserName varchar(255),
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS UserChecklistItem (
    CheckListItemId serial PRIMARY KEY,
    UserCheckListId integer NOT NULL REFERENCES UserChecklist ON DELETE CASCADE,
    Question text NOT NULL,
    Answer boolean NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS UserChecklistItemTemplate (
    ItemId serial PRIMARY KEY,
    Question text NOT NULL,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS SystemParameter (
    ParameterKey varchar(255) PRIMARY KEY,
    ParameterValue text,
    CreatedBy varchar(255), CreatedDate timestamp NOT NULL DEFAULT now(),
    ModifiedBy varchar(255), ModifiedDate timestamp NOT NULL DEFAULT now()
);

-- DayIndex is .NET's DayOfWeek number.
INSERT INTO AttendanceDay (AttendanceDayId, DayIndex, Description) VALUES
    (1, 0, 'Sunday'), (2, 1, 'Monday'), (3, 2, 'Tuesday'), (4, 3, 'Wednesday'),
    (5, 4, 'Thursday'), (6, 5, 'Friday'), (7, 6, 'Saturday')
ON CONFLICT DO NOTHING;

INSERT INTO Role (RoleId, RoleCode, RoleDescription) VALUES
    (1, 'ADMIN', 'Administrator'), (2, 'STAFF', 'Staff')
ON CONFLICT DO NOTHING;

-- Read by EmailHelper through ConfigHelper.
INSERT INTO SystemParameter (ParameterKey, ParameterValue) VALUES
    ('MailSettings.SMTP', 'localhost'),
    ('MailSettings.FromAddress', 'incubird@localhost'),
    ('System.EmailRecipients', 'staff@localhost'),
    ('MailSettings.IsAuthenticating', 'false')
ON CONFLICT DO NOTHING;

-- UserService keeps passwords as bcrypt hashes: hash those of rows written before it did.
CREATE EXTENSION IF NOT EXISTS pgcrypto;
UPDATE SystemUser SET Password = crypt(trim(Password), gen_salt('bf', 11)) WHERE Password NOT LIKE '$2_$%';
