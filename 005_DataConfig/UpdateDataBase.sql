IF NOT EXISTS (SELECT 1 FROM [kms].dbo.sysobjects WHERE name = 'DaltetecVersion')
CREATE TABLE [kms].dbo.DaltetecVersion (Version nvarchar(50))
GO
