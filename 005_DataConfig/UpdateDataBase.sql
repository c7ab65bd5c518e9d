USE [kms]
GO
