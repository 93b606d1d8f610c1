-- The back end's tables. tbl_emailsetting's column order matters: EmailProcess reads its rows by index.
CREATE TABLE IF NOT EXISTS tbl_emailsetting (
  Id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID varchar(50) NOT NULL DEFAULT '',
  EmailName varchar(100) NOT NULL DEFAULT '',
  EmailAdress varchar(200) NOT NULL DEFAULT '',
  UserName varchar(200) NOT NULL DEFAULT '',
  PassWord varchar(200) NOT NULL DEFAULT '',
  SmtpServer varchar(200) NOT NULL DEFAULT '',
  SmtpPort int NOT NULL DEFAULT 25,
  PopServer varchar(200) NOT NULL DEFAULT '',
  PopPort int NOT NULL DEFAULT 110,
  IsSsl int NOT NULL DEFAULT 0,
  IsDefault int NOT NULL DEFAULT 0,
  LogName varchar(100) NOT NULL DEFAULT '',
  lastrecivetime varchar(50) NOT NULL DEFAULT '',
  retentiontime varchar(10) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS tbl_emaillist (
  Id int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EnterID varchar(50) NOT NULL DEFAULT '',
  Subject varchar(1000) NOT NULL DEFAULT '',
  SendMan varchar(200) NOT NULL DEFAULT '',
  SendAdress varchar(200) NOT NULL DEFAULT '',
  ReciveMan varchar(200) NOT NULL DEFAULT '',
  ReciveAdress varchar(200) NOT NULL DEFAULT '',
  CcMan text,
  Content longtext,
  FileName text,
  FileName1 text,
  LogDate varchar(50) NOT NULL DEFAULT '',
  EmailType int NOT NULL DEFAULT 0,
  LogName varchar(100) NOT NULL DEFAULT '',
  IsRead varchar(10) NOT NULL DEFAULT '0'
) DEFAULT CHARSET=utf8mb4;
