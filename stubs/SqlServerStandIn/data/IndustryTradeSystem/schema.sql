-- Stand-in data: the trade edition's account-set list (demo rows).
CREATE TABLE Account (AccountName nvarchar(100), DbName varchar(50))
INSERT INTO Account VALUES (N'财贸演示账套', 'CM_DEMO'), (N'财贸旧版账套', 'CM_OLD')
