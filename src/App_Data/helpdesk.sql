CREATE TABLE hd_incidents (
    id INT IDENTITY(1,1) PRIMARY KEY,
    subject NVARCHAR(200),
    established DATETIME,
    submitter NVARCHAR(100),
    priority NVARCHAR(10),
    cat NVARCHAR(100),
    subcat NVARCHAR(100),
    msg NVARCHAR(MAX),
    state INT DEFAULT 1,
    vstate NVARCHAR(50),
    resitel NVARCHAR(100) NULL
);

CREATE TABLE hd_comments (
    id INT IDENTITY(1,1) PRIMARY KEY,
    comment NVARCHAR(MAX),
    cas DATETIME,
    incidentid INT,
    name NVARCHAR(100)
);

CREATE TABLE hd_history (
    id INT IDENTITY(1,1) PRIMARY KEY,
    cas DATETIME,
    incidentid INT,
    name NVARCHAR(100),
    akceid INT,
    akce NVARCHAR(200)
);

CREATE TABLE hd_recipients (
    id INT IDENTITY(1,1) PRIMARY KEY,
    incidentid INT,
    recipient NVARCHAR(200)
);

CREATE TABLE hd_attachments (
    id INT IDENTITY(1,1) PRIMARY KEY,
    cas DATETIME,
    incidentid INT,
    filename NVARCHAR(255),
    attachment VARBINARY(MAX),
    cid INT,
    contenttype VARCHAR(200)
);

CREATE TABLE hd_news (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    nadpis NVARCHAR(200),
    Text NVARCHAR(MAX),
    Od DATETIME,
    Do DATETIME NULL
);

CREATE TABLE hd_category (
    id INT IDENTITY(1,1) PRIMARY KEY,
    catname NVARCHAR(100),
    catlevel INT,
    cas DATETIME DEFAULT (GETDATE()),
    catid INT
);
