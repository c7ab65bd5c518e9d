-- Test data: a clothing-S account set whose DBVERSION isn't supported.
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('DBVERSION', 'GJPFZ80', NULL)
