-- Stand-in data: a trade-edition account set too old for the sync centre (version 2016).
CREATE TABLE T_GBL_SysDataCW (SubName varchar(50), SubValue nvarchar(200))
INSERT INTO T_GBL_SysDataCW VALUES ('versionnoDetail', '2016.05.0.1')
