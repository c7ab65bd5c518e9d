-- Test data: more account sets in master's lists (after the shipped demo rows).
INSERT INTO GraspcwZt VALUES (3, 'HH_OLD', N'辉煌旧版账套'), (4, 'HH_T5', N'辉煌贸易版5账套')
INSERT INTO ReadDataBase VALUES ('MY_DEMO')
