-- Test data: a clothing .NET account set below 10.03.
CREATE TABLE FZBSXIWAZTInfo (ZTName nvarchar(100))
INSERT INTO FZBSXIWAZTInfo VALUES (N'服装NET旧版账套')
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('IssueVersion', N'管家婆服装.netII 10.02-30', NULL)
