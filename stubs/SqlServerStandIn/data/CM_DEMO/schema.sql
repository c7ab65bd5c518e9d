-- Stand-in data: a trade-edition account set (version 2019).
CREATE TABLE T_GBL_SysDataCW (SubName varchar(50), SubValue nvarchar(200))
INSERT INTO T_GBL_SysDataCW VALUES ('versionnoDetail', '2019.10.0.1')
