-- Stand-in data: a clothing-S account set.
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('DBVERSION', 'GJPFZ92', NULL)
