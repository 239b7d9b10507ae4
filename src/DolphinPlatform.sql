-- Schema of the DolphinPlatform database as the Imaging.SQL library reads and writes it.
-- Flags read with GetByte are tinyint and those read with GetInt32 int; the localised text
-- columns carry the LCID of each culture in DolphinSettings.localeCultures.

CREATE TABLE AquariumDiagnosis (
    diagID uniqueidentifier NOT NULL PRIMARY KEY,
    diagName nvarchar(255) NULL,
    diagName1031 nvarchar(255) NULL,
    diagName1040 nvarchar(255) NULL,
    diagName1041 nvarchar(255) NULL,
    diagName1049 nvarchar(255) NULL,
    diagName2052 nvarchar(255) NULL,
    diagName1046 nvarchar(255) NULL,
    diagName1028 nvarchar(255) NULL,
    diagName1034 nvarchar(255) NULL,
    diagName1055 nvarchar(255) NULL,
    diagName1036 nvarchar(255) NULL,
    diagExternal tinyint NULL,
    diagOrder int NULL
);
GO

CREATE TABLE AquariumTreatment (
    treatID uniqueidentifier NOT NULL PRIMARY KEY,
    treatName nvarchar(255) NULL,
    treatName1031 nvarchar(255) NULL,
    treatName1040 nvarchar(255) NULL,
    treatName1041 nvarchar(255) NULL,
    treatName1049 nvarchar(255) NULL,
    treatName2052 nvarchar(255) NULL,
    treatName1046 nvarchar(255) NULL,
    treatName1028 nvarchar(255) NULL,
    treatName1034 nvarchar(255) NULL,
    treatName1055 nvarchar(255) NULL,
    treatName1036 nvarchar(255) NULL,
    treatExternal tinyint NULL
);
GO

CREATE TABLE AquariumDiagTreatment (
    diagID uniqueidentifier NOT NULL,
    treatID uniqueidentifier NOT NULL
);
GO

CREATE TABLE AquariumDiagPresentation (
    dpresID uniqueidentifier NOT NULL PRIMARY KEY,
    diagID uniqueidentifier NOT NULL,
    presID uniqueidentifier NOT NULL
);
GO

CREATE TABLE AquariumTreatPresentation (
    tpresID uniqueidentifier NOT NULL PRIMARY KEY,
    treatID uniqueidentifier NOT NULL,
    presID uniqueidentifier NOT NULL
);
GO

CREATE TABLE AquariumPresentation (
    presID uniqueidentifier NOT NULL PRIMARY KEY,
    presDescription nvarchar(255) NULL,
    presDescription1031 nvarchar(255) NULL,
    presDescription1040 nvarchar(255) NULL,
    presDescription1041 nvarchar(255) NULL,
    presDescription1049 nvarchar(255) NULL,
    presDescription2052 nvarchar(255) NULL,
    presDescription1046 nvarchar(255) NULL,
    presDescription1028 nvarchar(255) NULL,
    presDescription1034 nvarchar(255) NULL,
    presDescription1055 nvarchar(255) NULL,
    presDescription1036 nvarchar(255) NULL,
    presKeywords nvarchar(1000) NULL,
    presKeywords1031 nvarchar(1000) NULL,
    presKeywords1040 nvarchar(1000) NULL,
    presKeywords1041 nvarchar(1000) NULL,
    presKeywords1049 nvarchar(1000) NULL,
    presKeywords2052 nvarchar(1000) NULL,
    presKeywords1046 nvarchar(1000) NULL,
    presKeywords1028 nvarchar(1000) NULL,
    presKeywords1034 nvarchar(1000) NULL,
    presKeywords1055 nvarchar(1000) NULL,
    presKeywords1036 nvarchar(1000) NULL,
    presMovieFile nvarchar(260) NULL,
    presThumbFile nvarchar(260) NULL,
    presImageFile nvarchar(260) NULL,
    presIndex int NULL,
    presExternal tinyint NULL,
    presManufacturer tinyint NULL,
    presWebLink nvarchar(1000) NULL,
    presDateAdded datetime NULL,
    presHidden int NULL,
    presTimepoint nvarchar(10) NULL,
    presDolphinImageType nvarchar(50) NULL,
    presDolphinImage int NULL,
    presDolphinImageTypeNum nvarchar(10) NULL,
    presHasSound int NULL,
    presHasCaption int NULL,
    presDuration float NULL,
    presIsEdited tinyint NULL,
    presEditStart bigint NULL,
    presEditEnd bigint NULL,
    presIsFavorite tinyint NULL,
    langID uniqueidentifier NULL,
    presSurgeryOnly tinyint NOT NULL DEFAULT 0,
    presOrthoOnly tinyint NOT NULL DEFAULT 0,
    presPedoOnly tinyint NOT NULL DEFAULT 0
);
GO

CREATE TABLE AquariumPlaylists (
    playlistID uniqueidentifier NOT NULL PRIMARY KEY,
    playlistName nvarchar(255) NULL,
    playlistName1031 nvarchar(255) NULL,
    playlistName1040 nvarchar(255) NULL,
    playlistName1041 nvarchar(255) NULL,
    playlistName1049 nvarchar(255) NULL,
    playlistName2052 nvarchar(255) NULL,
    playlistName1046 nvarchar(255) NULL,
    playlistName1028 nvarchar(255) NULL,
    playlistName1034 nvarchar(255) NULL,
    playlistName1055 nvarchar(255) NULL,
    playlistName1036 nvarchar(255) NULL,
    playlistDescription nvarchar(1000) NULL,
    playlistDescription1031 nvarchar(1000) NULL,
    playlistDescription1040 nvarchar(1000) NULL,
    playlistDescription1041 nvarchar(1000) NULL,
    playlistDescription1049 nvarchar(1000) NULL,
    playlistDescription2052 nvarchar(1000) NULL,
    playlistDescription1046 nvarchar(1000) NULL,
    playlistDescription1028 nvarchar(1000) NULL,
    playlistDescription1034 nvarchar(1000) NULL,
    playlistDescription1055 nvarchar(1000) NULL,
    playlistDescription1036 nvarchar(1000) NULL,
    playlistIndex int NULL,
    playlistDefault tinyint NULL
);
GO

CREATE TABLE AquariumPlaylistItems (
    plitemID uniqueidentifier NOT NULL PRIMARY KEY,
    playlistID uniqueidentifier NOT NULL,
    plitemDescription nvarchar(255) NULL,
    plitemDescription1031 nvarchar(255) NULL,
    plitemDescription1040 nvarchar(255) NULL,
    plitemDescription1041 nvarchar(255) NULL,
    plitemDescription1049 nvarchar(255) NULL,
    plitemDescription2052 nvarchar(255) NULL,
    plitemDescription1046 nvarchar(255) NULL,
    plitemDescription1028 nvarchar(255) NULL,
    plitemDescription1034 nvarchar(255) NULL,
    plitemDescription1055 nvarchar(255) NULL,
    plitemDescription1036 nvarchar(255) NULL,
    plitemKeywords nvarchar(1000) NULL,
    plitemKeywords1031 nvarchar(1000) NULL,
    plitemKeywords1040 nvarchar(1000) NULL,
    plitemKeywords1041 nvarchar(1000) NULL,
    plitemKeywords1049 nvarchar(1000) NULL,
    plitemKeywords2052 nvarchar(1000) NULL,
    plitemKeywords1046 nvarchar(1000) NULL,
    plitemKeywords1028 nvarchar(1000) NULL,
    plitemKeywords1034 nvarchar(1000) NULL,
    plitemKeywords1055 nvarchar(1000) NULL,
    plitemKeywords1036 nvarchar(1000) NULL,
    plitemIndex int NULL,
    presID uniqueidentifier NOT NULL,
    plitemFilename nvarchar(260) NULL,
    langID uniqueidentifier NULL,
    plitemIsEdited tinyint NULL,
    plitemEditStart bigint NULL,
    plitemEditEnd bigint NULL
);
GO

CREATE TABLE AquariumCaptions (
    captID uniqueidentifier NOT NULL PRIMARY KEY,
    presID uniqueidentifier NULL,
    captName nvarchar(255) NULL,
    captStart nvarchar(20) NULL,
    captEnd nvarchar(20) NULL,
    captStatus tinyint NULL
);
GO

CREATE TABLE AquariumLanguages (
    langID uniqueidentifier NOT NULL PRIMARY KEY,
    langName nvarchar(255) NULL,
    langName1031 nvarchar(255) NULL,
    langName1040 nvarchar(255) NULL,
    langName1041 nvarchar(255) NULL,
    langName1049 nvarchar(255) NULL,
    langName2052 nvarchar(255) NULL,
    langName1046 nvarchar(255) NULL,
    langName1028 nvarchar(255) NULL,
    langName1034 nvarchar(255) NULL,
    langName1055 nvarchar(255) NULL,
    langName1036 nvarchar(255) NULL,
    langKey nvarchar(10) NULL,
    langDefault tinyint NULL,
    langStatus tinyint NULL
);
GO

CREATE TABLE AquariumShares (
    shareID uniqueidentifier NOT NULL DEFAULT NEWID() PRIMARY KEY,
    shareIndex int NULL,
    presID uniqueidentifier NOT NULL,
    patID uniqueidentifier NOT NULL
);
GO

CREATE TABLE AquariumEmail (
    emailID uniqueidentifier NOT NULL PRIMARY KEY,
    emailDescription nvarchar(255) NULL,
    emailHeader nvarchar(max) NULL,
    emailFooter nvarchar(max) NULL,
    emailSubject nvarchar(255) NULL
);
GO

CREATE TABLE ApplicationOptions (
    aoID uniqueidentifier NOT NULL PRIMARY KEY,
    aoKey nvarchar(255) NOT NULL,
    aoValue nvarchar(1000) NULL,
    aoStatus tinyint NULL,
    aoDescription nvarchar(255) NULL
);
GO

CREATE TABLE DatabaseLog (
    dlID uniqueidentifier NOT NULL PRIMARY KEY,
    ltCode nvarchar(10) NOT NULL,
    dlDate datetime NOT NULL,
    dlAmount decimal(9,2) NULL,
    dlNote nvarchar(1000) NULL,
    patID uniqueidentifier NULL,
    empID uniqueidentifier NULL,
    dlOldID nvarchar(50) NULL,
    dlCompName nvarchar(255) NULL,
    dlProgramVersion nvarchar(50) NULL
);
GO

CREATE TABLE Employees (
    empID uniqueidentifier NOT NULL PRIMARY KEY,
    empFirstName nvarchar(100) NULL,
    empLastName nvarchar(100) NULL,
    empName nvarchar(255) NULL
);
GO

CREATE TABLE Patients (
    patID uniqueidentifier NOT NULL PRIMARY KEY,
    patOtherID nvarchar(50) NULL,
    patFirstName nvarchar(100) NULL,
    patLastName nvarchar(100) NULL,
    patPhone1 nvarchar(50) NULL,
    patPhone2 nvarchar(50) NULL,
    patNotes nvarchar(max) NULL,
    patBirthdate datetime NULL,
    patGender nvarchar(10) NULL,
    patNorm int NULL
);
GO

CREATE TABLE Phones (
    phoneID uniqueidentifier NOT NULL PRIMARY KEY,
    patID uniqueidentifier NOT NULL,
    phoneType nvarchar(50) NULL,
    phoneNumber nvarchar(50) NULL,
    phoneIndex int NULL
);
GO

CREATE TABLE Timepoints (
    tpID uniqueidentifier NOT NULL PRIMARY KEY,
    patID uniqueidentifier NOT NULL,
    tpCode nvarchar(10) NULL,
    tpDescription nvarchar(255) NULL,
    tpDate datetime NULL
);
GO

CREATE TABLE TimepointImages (
    tpiID uniqueidentifier NOT NULL PRIMARY KEY,
    patID uniqueidentifier NULL,
    tpID uniqueidentifier NULL,
    tpiImageFile nvarchar(260) NULL,
    tpiImageDate datetime NULL,
    tpiKeywords nvarchar(1000) NULL,
    tpiNotes nvarchar(max) NULL,
    tpiImageType nvarchar(10) NULL
);
GO
