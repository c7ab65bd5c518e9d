-- Test data: a HuiHuang account set older than 12.71.
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('versionno', 'V1270001', NULL), ('TradeVersion', '2', N'商业版')
