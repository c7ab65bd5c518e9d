-- Test data: a clothing-S account set of an unsupported version.
INSERT INTO GraspcwZt VALUES ('FZS_OLD', N'服装S旧版账套')
