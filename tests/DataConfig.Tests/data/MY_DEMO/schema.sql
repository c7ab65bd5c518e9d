-- Test data: a mother-and-baby account set (listed in master's ReadDataBase).
CREATE TABLE FZBSXIWAZTInfo (ZTName nvarchar(100))
INSERT INTO FZBSXIWAZTInfo VALUES (N'母婴演示账套')
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('IssueVersion', N'母婴用品管理系统 3.03-08', NULL)
