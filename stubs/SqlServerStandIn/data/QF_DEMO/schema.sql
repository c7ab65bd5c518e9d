-- Stand-in data: a QianFang account set (the wizard only needs it to exist and be online).
CREATE TABLE sysdata (SubName varchar(50), SubValue nvarchar(200), SubComment nvarchar(200))
