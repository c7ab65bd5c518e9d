-- Issues a member card, in its plainest form: the card is inserted from the parameters with the
-- next CardID and UpdateTag; RETURN -9 when the card number is taken. The parameters the demo
-- database keeps no column for (the baby fields, ptypeids, days, memos, Pos) are accepted and ignored.
CREATE PROCEDURE FN_FZSetVipCard
  @CardId int = 0, @HolderName nvarchar(50) = NULL, @HolderTel varchar(50) = NULL, @Birthday varchar(20) = NULL,
  @HolderID varchar(50) = NULL, @HandOutDate varchar(20) = NULL, @Email varchar(100) = NULL, @sex nvarchar(2) = NULL,
  @HolderAdd nvarchar(200) = NULL, @Holderwork nvarchar(100) = NULL, @Comment nvarchar(200) = NULL,
  @AllConsume decimal(18,2) = NULL, @AllIntegral decimal(18,2) = NULL, @isover int = 0, @PassWord nvarchar(100) = NULL,
  @BranchID varchar(50) = NULL, @CardNo varchar(50) = NULL, @Typeid int = NULL, @makeDate varchar(20) = NULL,
  @State int = NULL, @validDate varchar(20) = NULL, @integralvaliddate varchar(20) = NULL, @savemoneyvaliddate varchar(20) = NULL,
  @LJXFJFJE decimal(18,2) = 0, @HolderPY varchar(50) = NULL, @BirthType int = 0, @shopid int = NULL, @ifstopvipref int = 0,
  @VipRefID int = 0, @etypeid varchar(50) = NULL, @bbbirthday varchar(20) = NULL, @bbsex int = 0, @bbfullname nvarchar(50) = NULL,
  @name nvarchar(50) = NULL, @shengxiao int = 0, @height decimal(18,2) = 0, @weight decimal(18,2) = 0, @milk nvarchar(50) = NULL,
  @diapers nvarchar(50) = NULL, @commonbrand nvarchar(50) = NULL, @lovecolor nvarchar(50) = NULL, @mmheight decimal(18,2) = NULL,
  @mmweight decimal(18,2) = NULL, @bodytype nvarchar(50) = NULL, @buytype nvarchar(50) = NULL, @saletype int = NULL,
  @edd varchar(20) = NULL, @guoming nvarchar(50) = NULL, @ptypeids varchar(200) = NULL, @days varchar(200) = NULL,
  @memos nvarchar(200) = NULL, @AllowdibsMoney int = NULL, @AllowOwed int = NULL, @Pos int = 0
AS
BEGIN
  IF EXISTS (SELECT 1 FROM vipcards WHERE cardno = @CardNo)
    RETURN -9
  DECLARE @NewID int
  DECLARE @Tag int
  SELECT @NewID = ISNULL(MAX(CardID), 0) + 1, @Tag = ISNULL(MAX(UpdateTag), 0) + 1 FROM vipcards
  INSERT INTO vipcards (CardID, cardno, HolderName, HolderPY, HolderTel, HolderID, Birthday, HandOutDate, Email, Sex, HolderAdd,
    Holderwork, Comment, AllConsume, AllIntegral, [PassWord], HandOutDept, shopid, CardTypeID, CardState,
    SaveMoneyValidDate, VipRefID, Etypeid, AllowdibsMoney, AllowOwed, mmheight, mmweight, commonbrand, lovecolor, bodytype, buytype,
    saletype, edd, guoming, UpdateTag)
  VALUES (@NewID, @CardNo, @HolderName, @HolderPY, @HolderTel, @HolderID, @Birthday, @HandOutDate, @Email, @sex, @HolderAdd,
    @Holderwork, @Comment, ISNULL(@AllConsume, 0), ISNULL(@AllIntegral, 0), @PassWord, @BranchID, @shopid, @Typeid,
    ISNULL(@State, 1), @savemoneyvaliddate, ISNULL(@VipRefID, 0), @etypeid, ISNULL(@AllowdibsMoney, 0), ISNULL(@AllowOwed, 0),
    @mmheight, @mmweight, @commonbrand, @lovecolor, @bodytype, @buytype, @saletype, @edd, @guoming, @Tag)
  RETURN 0
END
