-- Test data: a HuiHuang account set of an unsupported trade version.
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('versionno', 'V1280001', NULL), ('TradeVersion', '5', NULL)
