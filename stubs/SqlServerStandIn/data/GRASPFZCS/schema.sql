-- Stand-in data: the clothing edition's own account-set list (demo rows).
CREATE TABLE GraspcwZt (dbname varchar(50), fullname nvarchar(100))
INSERT INTO GraspcwZt VALUES ('FZS_DEMO', N'服装S演示账套')
