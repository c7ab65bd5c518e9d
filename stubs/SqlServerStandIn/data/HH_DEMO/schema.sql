-- Stand-in data: a HuiHuang account set (online version 12.75, trade version 2).
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
INSERT INTO sysdata VALUES ('versionno', 'V1275001', NULL), ('TradeVersion', '2', N'商业版')
