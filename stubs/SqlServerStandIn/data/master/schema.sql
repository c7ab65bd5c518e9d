-- Stand-in data for the ERP's account-set lists kept in master (demo rows).
CREATE TABLE GraspcwZt ([order] int, dbname varchar(50), fullname nvarchar(100))
INSERT INTO GraspcwZt VALUES (1, 'HH_DEMO', N'辉煌演示账套'), (2, 'FZS_DEMO', N'服装S演示账套')
CREATE TABLE ZtDb (ztid int, dbname varchar(50), ztname nvarchar(100))
INSERT INTO ZtDb VALUES (1, 'QF_DEMO', N'千方演示账套')
CREATE TABLE ReadDataBase (DBName varchar(50))
INSERT INTO ReadDataBase VALUES ('IndustryTradeSystem'), ('GRASPFZCS')
