-- Sign-up, login, sessions, companies, finance years and users (AccLogin, DbAcc).
-- Procedures that change rows answer in @retCalcObject: 'OK,<code>' on success, 'NOTOK,<reason>' otherwise.

-- The menu of a holder's company, copied from the template rows (ID_Holder 0): at sign-up and for each company added later.
CREATE PROCEDURE dbo.CopyMenuTemplate
    @h int, @cc nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.AccSetting (LanguageId, ID_Holder, CompanyCode, LocaleKeyGroup, LocaleKey, LocaleValue, DisplayOrder, parentId, SLug, FontAssowmChar,
        ClassNames, ItemStyles, ItemClassName, typeOfItem, ControllerName, ActionName, ItemEnable, ItemVisible, OpenUrlInNewTab, IsActive)
    SELECT LanguageId, @h, @cc, LocaleKeyGroup, LocaleKey, LocaleValue, DisplayOrder, parentId, SLug, FontAssowmChar,
        ClassNames, ItemStyles, ItemClassName, typeOfItem, ControllerName, ActionName, ItemEnable, ItemVisible, OpenUrlInNewTab, IsActive
    FROM dbo.AccSetting WHERE ID_Holder = 0;
END
GO

-- AccSignUpHolder: a new holder with its first company, finance year, user '001' and customer.
-- @BR_FS/@BR_FE 'yyyy/MM/dd'; the year code is yy(start)+yy(end). Answer 'OK,<ID_Holder>,<C_Code>,<FY_Code>,<U_Code>'.
CREATE PROCEDURE dbo.ACC_SIGNUPInDb
    @BR_SESION nvarchar(50), @BR_1SESION nvarchar(50) = NULL, @BR_HI nvarchar(100), @BR_HN nvarchar(100) = NULL,
    @BR_HL nvarchar(100) = NULL, @BR_HM nvarchar(100) = NULL, @BR_CN nvarchar(200) = NULL, @BR_CL nvarchar(400) = NULL,
    @BR_FS nvarchar(20), @BR_FE nvarchar(20), @BR_UN nvarchar(50), @BR_UP nvarchar(100), @BR_P1 nvarchar(200),
    @BR_P2 nvarchar(10) = N'1', @BR_P3 nvarchar(50) = NULL, @BR_E1 nvarchar(200) = NULL, @BR_E2 nvarchar(20) = N'0',
    @BR_E3 nvarchar(100) = NULL, @retCalcObject nvarchar(100) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @cid int, @cu int, @n int, @cc nvarchar(10), @fy nvarchar(4);
    SET @retCalcObject = N'NOTOK,key';
    IF ISNULL(@BR_SESION, N'') <> N'SP_SIGNUP_KEY_PLACEHOLDER' RETURN;
    SET @retCalcObject = N'NOTOK,holder exists';
    SELECT @n = COUNT(*) FROM dbo.HolderInfo WHERE HO_Email = @BR_HI;
    IF @n > 0 RETURN;
    SET @retCalcObject = N'NOTOK,input';
    IF ISNULL(@BR_HI, N'') = N'' OR ISNULL(@BR_UN, N'') = N'' OR ISNULL(@BR_UP, N'') = N'' RETURN;
    IF ISNULL(LEN(@BR_FS), 0) <> 10 OR ISNULL(LEN(@BR_FE), 0) <> 10 OR @BR_FS >= @BR_FE RETURN;
    SET @fy = SUBSTRING(@BR_FS, 3, 2) + SUBSTRING(@BR_FE, 3, 2);

    INSERT INTO dbo.HolderInfo (HO_Email, HO_Name, HO_Family) VALUES (@BR_HI, ISNULL(@BR_HN, N''), ISNULL(@BR_HL, N''));
    SET @h = SCOPE_IDENTITY();
    INSERT INTO dbo.Company (C_Code, C_Name, ID_Holder, CompanyActive, LogoImgUrl) VALUES (N'-', @BR_CN, @h, 1, @BR_CL);
    SET @cid = SCOPE_IDENTITY();
    UPDATE dbo.Company SET C_Code = CASE WHEN ID_Company < 1000 THEN RIGHT(N'00' + CONVERT(nvarchar(10), ID_Company), 3) ELSE CONVERT(nvarchar(10), ID_Company) END WHERE ID_Company = @cid;
    SELECT @cc = C_Code FROM dbo.Company WHERE ID_Company = @cid;
    INSERT INTO dbo.FinanceYear (FY_FromDate, FY_ToDate, FY_Code, FY_LastFYear, FK_Company) VALUES (@BR_FS, @BR_FE, @fy, 0, @cc);

    INSERT INTO dbo.Customer (CustomerGuid, Username, Email, Password, RegisteredInHoderId, CustomerLastDbId, RegisteredInStoreId, Active, Deleted)
    VALUES (CONVERT(nvarchar(36), NEWID()), @BR_UN, @BR_E1, @BR_UP, @h, N'001', ISNULL(CONVERT(int, @BR_E2), 0), 1, 0);
    SET @cu = SCOPE_IDENTITY();
    INSERT INTO dbo.CustomerPassword (CustomerId, Password, PasswordFormatId, PasswordSalt) VALUES (@cu, @BR_P1, ISNULL(CONVERT(int, @BR_P2), 1), @BR_P3);
    INSERT INTO dbo.CustomerInfo (CustomerId, FirstName, LastName, CellPhone, Active, Deleted) VALUES (@cu, @BR_HN, @BR_HL, @BR_HM, 1, 0);
    INSERT INTO dbo.Customer_CustomerRole_Mapping (Customer_Id, CustomerRole_Id) SELECT @cu, Id FROM dbo.CustomerRole WHERE SystemName = @BR_E3;
    INSERT INTO dbo.[User] (U_Code, U_UserName, U_Password, FK_FinanceYear, FK_Company, ID_User) VALUES (N'001', @BR_UN, @BR_UP, @fy, @cc, @cu);

    -- the holder's menu
    EXEC dbo.CopyMenuTemplate @h, @cc;

    SET @retCalcObject = N'OK,' + CONVERT(nvarchar(10), @h) + N',' + @cc + N',' + @fy + N',001';
END
GO

-- Login2Acc: the user whose holder identity, user name and EncryptFunc(password, user name) match; no row = no login.
-- On a match, other users' sessions let go of this HTTP session (@BR_SESION), so that only this user's open
-- session can be found again through it (IsUserAuthenticatedAcc).
CREATE PROCEDURE dbo.GetStartLoginInfo
    @BR_SESION nvarchar(100) = NULL, @BRUN nvarchar(50), @BRUP nvarchar(100), @BRHE nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @uc nvarchar(3);
    SELECT @h = MAX(h.ID_Holder), @uc = MAX(u.U_Code)
    FROM dbo.HolderInfo h
        INNER JOIN dbo.Company c ON c.ID_Holder = h.ID_Holder
        INNER JOIN dbo.[User] u ON u.FK_Company = c.C_Code
    WHERE h.HO_Email = @BRHE AND u.U_UserName = @BRUN AND u.U_Password = @BRUP COLLATE Latin1_General_BIN2 AND ISNULL(@BRUP, N'') <> N'';
    IF @h IS NULL RETURN;
    UPDATE dbo.CoInstead SET HttpSession = NULL
    WHERE HttpSession = @BR_SESION AND SesionCode NOT IN (SELECT SesionCode FROM dbo.AccLogLogin WHERE ID_Holder = @h AND U_Code = @uc);
    SELECT TOP (1) u.U_UserName, h.HO_Email, LTRIM(RTRIM(h.HO_Name)) + N' ' + LTRIM(RTRIM(h.HO_Family)) AS HolderFullName,
        u.U_Code, h.ID_Holder, u.ID_User
    FROM dbo.HolderInfo h
        INNER JOIN dbo.Company c ON c.ID_Holder = h.ID_Holder
        INNER JOIN dbo.[User] u ON u.FK_Company = c.C_Code
    WHERE h.ID_Holder = @h AND u.U_Code = @uc
    ORDER BY c.CompanyActive DESC, u.FK_Company;
END
GO

-- DbAcc.GetLastActiveSession: the active session last authorized (AccAuthrize) from this HTTP session.
CREATE PROCEDURE dbo.IsUserAuthenticatedAcc
    @BR_SESSION nvarchar(100), @retResultValue nvarchar(50) OUTPUT, @retIntResultValue int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @id bigint;
    SET @retResultValue = N'';
    SET @retIntResultValue = 0;
    SELECT @id = MAX(ci.id) FROM dbo.CoInstead ci INNER JOIN dbo.AccLogLogin l ON l.SesionCode = ci.SesionCode
    WHERE ci.HttpSession = @BR_SESSION AND l.IsActiveSesion = 1;
    IF @id IS NULL RETURN;
    SELECT @retResultValue = SesionCode FROM dbo.CoInstead WHERE id = @id;
    SET @retIntResultValue = 1;
END
GO

-- GetCustomerByOldInfo: the holder's customer for a user code (latest one; store 0 = any store), 0 or 1 row.
CREATE PROCEDURE dbo.GetCustomerLoginInfo
    @BRStoreId nvarchar(20) = N'0', @BRHolderId nvarchar(20), @BRUserCode nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @st int, @id int;
    SET @h = CONVERT(int, @BRHolderId);
    SET @st = ISNULL(CONVERT(int, @BRStoreId), 0);
    SELECT @id = MAX(Id) FROM dbo.Customer
    WHERE RegisteredInHoderId = @h AND CustomerLastDbId = @BRUserCode AND Deleted = 0 AND (@st = 0 OR RegisteredInStoreId = @st);
    SELECT c.CustomerGuid, c.Email, c.Username, c.Id, ci.id AS CustomerInfoId, ci.FirstName, ci.LastName, ci.Gender,
        cp.Id AS CustomerPasswordId, cp.Password, cp.PasswordFormatId, cp.PasswordSalt
    FROM dbo.Customer c
        LEFT OUTER JOIN dbo.CustomerInfo ci ON ci.CustomerId = c.Id
        LEFT OUTER JOIN dbo.CustomerPassword cp ON cp.CustomerId = c.Id
    WHERE c.Id = @id;
END
GO

-- GetCustomerByOldInfo, when the user has no customer yet: makes one for the session's holder and user. Answer: its Id (0 = failed).
CREATE PROCEDURE dbo.CreateCustomerInDb
    @BR_SESION nvarchar(50), @BR_P1 nvarchar(200), @BR_P2 int = 1, @BR_P3 nvarchar(50) = NULL, @BR_E1 nvarchar(200) = NULL,
    @BR_E2 int = 0, @BR_E3 nvarchar(100) = NULL, @retCalcObject int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @uc nvarchar(3), @un nvarchar(50), @up nvarchar(100), @id int;
    SET @retCalcObject = 0;
    SELECT @h = ID_Holder, @uc = U_Code FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION;
    IF @h IS NULL RETURN;
    SELECT @un = MAX(u.U_UserName), @up = MAX(u.U_Password) FROM dbo.[User] u INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company
    WHERE c.ID_Holder = @h AND u.U_Code = @uc;
    IF @un IS NULL RETURN;
    INSERT INTO dbo.Customer (CustomerGuid, Username, Email, Password, RegisteredInHoderId, CustomerLastDbId, RegisteredInStoreId, Active, Deleted)
    VALUES (CONVERT(nvarchar(36), NEWID()), @un, @BR_E1, @up, @h, @uc, ISNULL(@BR_E2, 0), 1, 0);
    SET @id = SCOPE_IDENTITY();
    INSERT INTO dbo.CustomerPassword (CustomerId, Password, PasswordFormatId, PasswordSalt) VALUES (@id, @BR_P1, ISNULL(@BR_P2, 1), @BR_P3);
    INSERT INTO dbo.CustomerInfo (CustomerId, Active, Deleted) VALUES (@id, 1, 0);
    INSERT INTO dbo.Customer_CustomerRole_Mapping (Customer_Id, CustomerRole_Id) SELECT @id, Id FROM dbo.CustomerRole WHERE SystemName = @BR_E3;
    SET @retCalcObject = @id;
END
GO

-- Login2Acc: the active companies the session's user may open, with the user's current year in each.
CREATE PROCEDURE dbo.GetCustomerUserLoginInfo
    @BRSesionCode nvarchar(50)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT c.C_Code, c.C_Name, ISNULL(u.FK_FinanceYear, N'') AS FY_Code
    FROM dbo.AccLogLogin l
        INNER JOIN dbo.Company c ON c.ID_Holder = l.ID_Holder
        INNER JOIN dbo.[User] u ON u.FK_Company = c.C_Code AND u.U_Code = l.U_Code
    WHERE l.SesionCode = @BRSesionCode AND c.CompanyActive = 1
    ORDER BY c.C_Code;
END
GO

-- AccAuthrize (after it set C_Code and IsActiveSesion=1): one row if the session's user may open @BRCCode.
-- C_Name = 'company name|FY_Code|FY_FromDate|FY_ToDate' (ChangeCurrentCompany reads its 4 parts).
-- Otherwise no row, and the session goes back to inactive with C_Code '-1'.
CREATE PROCEDURE dbo.GetUserAuthrizedLoginInfo
    @BRSesionCode nvarchar(50), @BRCCode nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin l
        INNER JOIN dbo.Company c ON c.ID_Holder = l.ID_Holder AND c.C_Code = l.C_Code
        INNER JOIN dbo.[User] u ON u.FK_Company = c.C_Code AND u.U_Code = l.U_Code
    WHERE l.SesionCode = @BRSesionCode AND l.C_Code = @BRCCode AND c.CompanyActive = 1;
    IF @n = 0
    BEGIN
        UPDATE dbo.AccLogLogin SET IsActiveSesion = 0, C_Code = N'-1' WHERE SesionCode = @BRSesionCode;
        RETURN;
    END
    SELECT ISNULL(c.C_Name, N'') + N'|' + ISNULL(u.FK_FinanceYear, N'') + N'|' + ISNULL(f.FY_FromDate, N'') + N'|' + ISNULL(f.FY_ToDate, N'') AS C_Name,
        ISNULL(c.LogoImgUrl, N'') AS LogoImgUrl, ISNULL(c.C_Name, N'') AS CompanyName
    FROM dbo.AccLogLogin l
        INNER JOIN dbo.Company c ON c.ID_Holder = l.ID_Holder AND c.C_Code = l.C_Code
        INNER JOIN dbo.[User] u ON u.FK_Company = c.C_Code AND u.U_Code = l.U_Code
        LEFT OUTER JOIN dbo.FinanceYear f ON f.FK_Company = u.FK_Company AND f.FY_Code = u.FK_FinanceYear
    WHERE l.SesionCode = @BRSesionCode;
END
GO

-- IsAccAuthrized: 1 when the session is active (and, if its cookie instance has an HTTP session, the same one is given), else 0.
CREATE PROCEDURE dbo.IsUserAuthorizedAcc
    @BR_SESSION nvarchar(50), @BR_FINANCE nvarchar(100) = NULL, @BR_P1 nvarchar(200) = NULL, @BR_P2 nvarchar(50) = NULL,
    @retResultValue bigint OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SET @retResultValue = 0;
    IF ISNULL(@BR_P2, N'') <> N'Acc4Client' RETURN;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESSION AND IsActiveSesion = 1;
    IF @n = 0 RETURN;
    SELECT @n = COUNT(*) FROM dbo.CoInstead
    WHERE SesionCode = @BR_SESSION AND ISNULL(HttpSession, N'') <> N'' AND ISNULL(@BR_FINANCE, N'') <> N'' AND HttpSession <> @BR_FINANCE;
    IF @n > 0 RETURN;
    SET @retResultValue = 1;
END
GO

-- ChangeCurrentFinanceYear: makes @BR_UCF2 the user's current year in the session's company.
CREATE PROCEDURE dbo.SetCurrentFinanceYear
    @BR_SESION nvarchar(50), @BR_UC nvarchar(3), @BR_UCC nvarchar(10), @BR_UCF2 nvarchar(4), @retCalcObject nvarchar(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SET @retCalcObject = N'NOTOK,session';
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND U_Code = @BR_UC AND C_Code = @BR_UCC;
    IF @n = 0 RETURN;
    SET @retCalcObject = N'NOTOK,finance year';
    SELECT @n = COUNT(*) FROM dbo.FinanceYear WHERE FK_Company = @BR_UCC AND FY_Code = @BR_UCF2;
    IF @n = 0 RETURN;
    UPDATE dbo.[User] SET FK_FinanceYear = @BR_UCF2 WHERE U_Code = @BR_UC AND FK_Company = @BR_UCC;
    SET @retCalcObject = N'OK,' + @BR_UCF2;
END
GO

-- CompanyProperties. @BR_D2: 1 insert, 0 update, 2 delete; @BR_D1 the company's C_Code ('NewCompanyAdded' on insert);
-- @BR_D3 0 = inactive, else active. Fields: P1 Date_Exp, P2 No_SabtCompany, P3 C_Economy, E1 Type_Company, E2 C_Address,
-- E3 C_Tel, T1 C_TypeActivity, T2 C_Name, T3 Max_Sanad (digits). Insert gives the session's user the new company and its menu.
CREATE PROCEDURE dbo.CompanyCommandInDb
    @BR_SESION nvarchar(50), @BR_CO nvarchar(10), @BR_HO int, @BR_P1 nvarchar(10) = NULL, @BR_P2 nvarchar(50) = NULL,
    @BR_P3 nvarchar(50) = NULL, @BR_E1 nvarchar(50) = NULL, @BR_E2 nvarchar(400) = NULL, @BR_E3 nvarchar(100) = NULL,
    @BR_T1 nvarchar(200) = NULL, @BR_T2 nvarchar(200) = NULL, @BR_T3 nvarchar(20) = NULL, @BR_D1 nvarchar(20) = NULL,
    @BR_D2 int, @BR_D3 int = 1, @retCalcObject nvarchar(100) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @uc nvarchar(3), @cc nvarchar(10), @id int, @n int, @ms int, @act bit;
    SET @retCalcObject = N'NOTOK,session';
    SELECT @uc = U_Code FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND ID_Holder = @BR_HO AND C_Code = @BR_CO;
    IF @uc IS NULL RETURN;
    SET @ms = CASE WHEN ISNULL(@BR_T3, N'') = N'' THEN 0 ELSE CONVERT(int, @BR_T3) END;
    SET @act = CASE WHEN @BR_D3 = 0 THEN 0 ELSE 1 END;
    IF @BR_D2 = 1
    BEGIN
        INSERT INTO dbo.Company (C_Code, C_Name, ID_Holder, CompanyActive, Max_Sanad, Date_Exp, Type_Company, No_SabtCompany, C_Tel, C_Economy, C_Address, C_TypeActivity)
        VALUES (N'-', @BR_T2, @BR_HO, @act, @ms, @BR_P1, @BR_E1, @BR_P2, @BR_E3, @BR_P3, @BR_E2, @BR_T1);
        SET @id = SCOPE_IDENTITY();
        UPDATE dbo.Company SET C_Code = CASE WHEN ID_Company < 1000 THEN RIGHT(N'00' + CONVERT(nvarchar(10), ID_Company), 3) ELSE CONVERT(nvarchar(10), ID_Company) END WHERE ID_Company = @id;
        SELECT @cc = C_Code FROM dbo.Company WHERE ID_Company = @id;
        INSERT INTO dbo.[User] (U_Code, U_UserName, U_Password, FK_FinanceYear, FK_Company, ID_User)
        SELECT U_Code, U_UserName, U_Password, NULL, @cc, ID_User FROM dbo.[User] WHERE U_Code = @uc AND FK_Company = @BR_CO;
        -- the new company's menu, as at sign-up
        EXEC dbo.CopyMenuTemplate @BR_HO, @cc;
        SET @retCalcObject = N'OK,' + @cc;
        RETURN;
    END
    SET @retCalcObject = N'NOTOK,company';
    SELECT @n = COUNT(*) FROM dbo.Company WHERE C_Code = @BR_D1 AND ID_Holder = @BR_HO;
    IF @n = 0 RETURN;
    IF @BR_D2 = 0
    BEGIN
        UPDATE dbo.Company SET C_Name = @BR_T2, CompanyActive = @act, Max_Sanad = @ms, Date_Exp = @BR_P1, Type_Company = @BR_E1,
            No_SabtCompany = @BR_P2, C_Tel = @BR_E3, C_Economy = @BR_P3, C_Address = @BR_E2, C_TypeActivity = @BR_T1
        WHERE C_Code = @BR_D1 AND ID_Holder = @BR_HO;
        SET @retCalcObject = N'OK,' + @BR_D1;
        RETURN;
    END
    IF @BR_D2 = 2
    BEGIN
        SET @retCalcObject = N'NOTOK,current company';
        IF @BR_D1 = @BR_CO RETURN;
        DELETE FROM dbo.[User] WHERE FK_Company = @BR_D1;
        DELETE FROM dbo.FinanceYear WHERE FK_Company = @BR_D1;
        DELETE FROM dbo.AccSetting WHERE CompanyCode = @BR_D1 AND ID_Holder = @BR_HO;
        DELETE FROM dbo.Company WHERE C_Code = @BR_D1 AND ID_Holder = @BR_HO;
        SET @retCalcObject = N'OK,' + @BR_D1;
        RETURN;
    END
    SET @retCalcObject = N'NOTOK,action';
END
GO

-- FinanceProperties. @BR_D2: 1 insert, 0 update, 2 delete (refused while the year has documents). @BR_CO company,
-- @BR_E3 year code, @BR_P1/@BR_P2 from/to 'yyyy/MM/dd', @BR_E1/@BR_E2 opening/closing document numbers.
CREATE PROCEDURE dbo.FinanceCommandInDb
    @BR_SESION nvarchar(50), @BR_CO nvarchar(10), @BR_HO int, @BR_P1 nvarchar(20) = NULL, @BR_P2 nvarchar(20) = NULL,
    @BR_P3 int = 0, @BR_E1 nvarchar(10) = NULL, @BR_E2 nvarchar(10) = NULL, @BR_E3 nvarchar(4), @BR_D2 int,
    @retCalcObject nvarchar(100) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int, @datesOk int;
    SET @retCalcObject = N'NOTOK,session';
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND ID_Holder = @BR_HO;
    IF @n = 0 RETURN;
    SET @retCalcObject = N'NOTOK,company';
    SELECT @n = COUNT(*) FROM dbo.Company WHERE C_Code = @BR_CO AND ID_Holder = @BR_HO;
    IF @n = 0 RETURN;
    SET @datesOk = CASE WHEN LEN(@BR_P1) = 10 AND LEN(@BR_P2) = 10 AND @BR_P1 < @BR_P2 THEN 1 ELSE 0 END;
    SELECT @n = COUNT(*) FROM dbo.FinanceYear WHERE FK_Company = @BR_CO AND FY_Code = @BR_E3;
    IF @BR_D2 = 1
    BEGIN
        SET @retCalcObject = N'NOTOK,finance year exists';
        IF @n > 0 RETURN;
        SET @retCalcObject = N'NOTOK,dates';
        IF @datesOk = 0 RETURN;
        INSERT INTO dbo.FinanceYear (FY_FromDate, FY_ToDate, FY_Code, FY_LastFYear, FY_InaugurationDoc, FY_ConclusionDoc, FK_Company)
        VALUES (@BR_P1, @BR_P2, @BR_E3, ISNULL(@BR_P3, 0), @BR_E1, @BR_E2, @BR_CO);
        UPDATE dbo.[User] SET FK_FinanceYear = @BR_E3 WHERE FK_Company = @BR_CO AND FK_FinanceYear IS NULL;
        SET @retCalcObject = N'OK,' + @BR_E3;
        RETURN;
    END
    SET @retCalcObject = N'NOTOK,finance year';
    IF @n = 0 RETURN;
    IF @BR_D2 = 0
    BEGIN
        SET @retCalcObject = N'NOTOK,dates';
        IF @datesOk = 0 RETURN;
        UPDATE dbo.FinanceYear SET FY_FromDate = @BR_P1, FY_ToDate = @BR_P2, FY_LastFYear = ISNULL(@BR_P3, 0),
            FY_InaugurationDoc = @BR_E1, FY_ConclusionDoc = @BR_E2
        WHERE FK_Company = @BR_CO AND FY_Code = @BR_E3;
        SET @retCalcObject = N'OK,' + @BR_E3;
        RETURN;
    END
    IF @BR_D2 = 2
    BEGIN
        SET @retCalcObject = N'NOTOK,documents';
        SELECT @n = COUNT(*) FROM dbo.AccDocument WHERE FK_Company = @BR_CO AND FK_FinanceYear = @BR_E3;
        IF @n > 0 RETURN;
        DELETE FROM dbo.FinanceYear WHERE FK_Company = @BR_CO AND FY_Code = @BR_E3;
        UPDATE dbo.[User] SET FK_FinanceYear = NULL WHERE FK_Company = @BR_CO AND FK_FinanceYear = @BR_E3;
        SET @retCalcObject = N'OK,' + @BR_E3;
        RETURN;
    END
    SET @retCalcObject = N'NOTOK,action';
END
GO

-- UserProperties. @BR_D2: 0 insert (new U_Code, access to the session's company and current year), 1 update, 2 delete
-- (not oneself). The user is @BR_UCL (U_Code) when given, else the one named @BR_UN. A new password (@BR_UP) also
-- renames the user to @BR_UN. Stored: [User]/Customer name, password; Customer.Email = @BR_E1; CustomerPassword
-- (@BR_P1..P3); CustomerInfo: HN FirstName, HL LastName, HS Gender (1 = true), HM CellPhone, HDY/HDM/HDD birth
-- year/month/day, HT UserTahsilat, HPRO StateProvinceName, HCITY CityName, ADD1/ADD2 StreetAddress/2, ZIP ZipPostalCode,
-- NAT UserNationalCode, PHON Phone, FAX Fax (the mobiles of ToEndTime), CO ContactEmail, FY ContactPhones.
CREATE PROCEDURE dbo.ACC_UserCommandInDb
    @BR_SESION nvarchar(50), @BR_1SESION nvarchar(50), @BR_CO nvarchar(200) = NULL, @BR_FY nvarchar(200) = NULL,
    @BR_HS int = 0, @BR_HN nvarchar(100) = NULL, @BR_HL nvarchar(100) = NULL, @BR_HM nvarchar(100) = NULL,
    @BR_HDY int = 0, @BR_HDM int = 0, @BR_HDD int = 0, @BR_HT int = 0, @BR_HPRO nvarchar(100) = NULL,
    @BR_HCITY nvarchar(100) = NULL, @BR_ADD1 nvarchar(400) = NULL, @BR_ADD2 nvarchar(400) = NULL, @BR_ZIP nvarchar(20) = NULL,
    @BR_NAT nvarchar(20) = NULL, @BR_PHON nvarchar(100) = NULL, @BR_FAX nvarchar(100) = NULL, @BR_UN nvarchar(50) = NULL,
    @BR_UP nvarchar(100) = NULL, @BR_P1 nvarchar(200) = NULL, @BR_P2 nvarchar(10) = N'1', @BR_P3 nvarchar(50) = NULL,
    @BR_E1 nvarchar(200) = NULL, @BR_E2 int = 0, @BR_E3 nvarchar(100) = NULL, @BR_HPIC nvarchar(200) = NULL,
    @BR_UNL nvarchar(50) = NULL, @BR_UCL nvarchar(50) = NULL, @BR_D2 int, @BR_UPI nvarchar(200) = NULL,
    @retCalcObject nvarchar(100) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @cc nvarchar(10), @su nvarchar(3), @fy nvarchar(4), @uc nvarchar(3), @cu int, @n int;
    SET @retCalcObject = N'NOTOK,key';
    IF ISNULL(@BR_SESION, N'') <> N'SP_INTERNAL_KEY_PLACEHOLDER' RETURN;
    SET @retCalcObject = N'NOTOK,session';
    SELECT @h = ID_Holder, @cc = C_Code, @su = U_Code FROM dbo.AccLogLogin WHERE SesionCode = @BR_1SESION AND IsActiveSesion = 1;
    IF @h IS NULL RETURN;
    IF @BR_D2 = 0
    BEGIN
        SET @retCalcObject = N'NOTOK,user name';
        IF ISNULL(@BR_UN, N'') = N'' OR ISNULL(@BR_UP, N'') = N'' RETURN;
        SELECT @n = COUNT(*) FROM dbo.[User] u INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company WHERE c.ID_Holder = @h AND u.U_UserName = @BR_UN;
        IF @n > 0 RETURN;
        SELECT @n = ISNULL(MAX(CONVERT(int, u.U_Code)), 0) + 1 FROM dbo.[User] u INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company WHERE c.ID_Holder = @h;
        SET @uc = RIGHT(N'00' + CONVERT(nvarchar(10), @n), 3);
        SELECT @fy = FK_FinanceYear FROM dbo.[User] WHERE U_Code = @su AND FK_Company = @cc;
        INSERT INTO dbo.Customer (CustomerGuid, Username, Email, Password, RegisteredInHoderId, CustomerLastDbId, RegisteredInStoreId, Active, Deleted)
        VALUES (CONVERT(nvarchar(36), NEWID()), @BR_UN, @BR_E1, @BR_UP, @h, @uc, ISNULL(@BR_E2, 0), 1, 0);
        SET @cu = SCOPE_IDENTITY();
        INSERT INTO dbo.CustomerPassword (CustomerId, Password, PasswordFormatId, PasswordSalt) VALUES (@cu, ISNULL(@BR_P1, N''), ISNULL(CONVERT(int, @BR_P2), 1), @BR_P3);
        INSERT INTO dbo.CustomerInfo (CustomerId, Active, Deleted) VALUES (@cu, 1, 0);
        INSERT INTO dbo.Customer_CustomerRole_Mapping (Customer_Id, CustomerRole_Id) SELECT @cu, Id FROM dbo.CustomerRole WHERE SystemName = @BR_E3;
        INSERT INTO dbo.[User] (U_Code, U_UserName, U_Password, FK_FinanceYear, FK_Company, ID_User) VALUES (@uc, @BR_UN, @BR_UP, @fy, @cc, @cu);
    END
    ELSE
    BEGIN
        SET @retCalcObject = N'NOTOK,user';
        SELECT @uc = MAX(u.U_Code) FROM dbo.[User] u INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company
        WHERE c.ID_Holder = @h AND ((ISNULL(@BR_UCL, N'') <> N'' AND u.U_Code = @BR_UCL) OR (ISNULL(@BR_UCL, N'') = N'' AND u.U_UserName = @BR_UN));
        IF @uc IS NULL RETURN;
        SELECT @cu = MAX(Id) FROM dbo.Customer WHERE RegisteredInHoderId = @h AND CustomerLastDbId = @uc AND Deleted = 0;
        IF @BR_D2 = 2
        BEGIN
            SET @retCalcObject = N'NOTOK,current user';
            IF @uc = @su RETURN;
            DELETE FROM dbo.[User] WHERE U_Code = @uc AND FK_Company IN (SELECT C_Code FROM dbo.Company WHERE ID_Holder = @h);
            UPDATE dbo.Customer SET Deleted = 1, Active = 0 WHERE RegisteredInHoderId = @h AND CustomerLastDbId = @uc;
            UPDATE dbo.CustomerInfo SET Deleted = 1, Active = 0 WHERE CustomerId = @cu;
            SET @retCalcObject = N'OK,' + @uc;
            RETURN;
        END
        SET @retCalcObject = N'NOTOK,action';
        IF @BR_D2 <> 1 RETURN;
        IF ISNULL(@BR_UP, N'') <> N''
        BEGIN
            SET @retCalcObject = N'NOTOK,user name';
            IF ISNULL(@BR_UN, N'') = N'' RETURN;
            SELECT @n = COUNT(*) FROM dbo.[User] u INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company
            WHERE c.ID_Holder = @h AND u.U_UserName = @BR_UN AND u.U_Code <> @uc;
            IF @n > 0 RETURN;
            UPDATE dbo.[User] SET U_UserName = @BR_UN, U_Password = @BR_UP WHERE U_Code = @uc AND FK_Company IN (SELECT C_Code FROM dbo.Company WHERE ID_Holder = @h);
            UPDATE dbo.Customer SET Username = @BR_UN, Password = @BR_UP WHERE Id = @cu;
            UPDATE dbo.CustomerPassword SET Password = ISNULL(@BR_P1, N''), PasswordFormatId = ISNULL(CONVERT(int, @BR_P2), 1), PasswordSalt = @BR_P3 WHERE CustomerId = @cu;
        END
        UPDATE dbo.Customer SET Email = @BR_E1 WHERE Id = @cu;
    END
    UPDATE dbo.CustomerInfo SET FirstName = @BR_HN, LastName = @BR_HL, Gender = CASE WHEN @BR_HS = 1 THEN 1 ELSE 0 END, CellPhone = @BR_HM,
        DateOfBirthYear = ISNULL(@BR_HDY, 0), DateOfBirthMonth = ISNULL(@BR_HDM, 0), DateOfBirthDay = ISNULL(@BR_HDD, 0), UserTahsilat = ISNULL(@BR_HT, 0),
        StateProvinceName = @BR_HPRO, CityName = @BR_HCITY, StreetAddress = @BR_ADD1, StreetAddress2 = @BR_ADD2, ZipPostalCode = @BR_ZIP,
        UserNationalCode = @BR_NAT, Phone = @BR_PHON, Fax = @BR_FAX, ContactEmail = @BR_CO, ContactPhones = @BR_FY
    WHERE CustomerId = @cu;
    SET @retCalcObject = N'OK,' + @uc;
END
GO

-- ListUsersProperty / GetUserProperty: the holder's users (@BR_UC '' = all, else one U_Code); @BR_UCO 1 = only their
-- access to the session's company. One row per user and company; the columns are UserPropertyModel's members.
CREATE PROCEDURE dbo.GetCustomerUserList
    @BR_SESION nvarchar(50), @BR_UC nvarchar(3) = N'', @BR_UCO int = 1
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @cc nvarchar(10);
    SELECT @h = ID_Holder, @cc = C_Code FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1;
    IF @h IS NULL RETURN;
    SELECT u.U_Code, u.U_UserName, u.FK_Company, ISNULL(u.FK_FinanceYear, N'') AS FK_FinanceYear,
        ISNULL(cu.Id, 0) AS CustomerId, ISNULL(cu.Email, N'') AS Email, ISNULL(ci.id, 0) AS CustomerInfoId,
        ISNULL(ci.FirstName, N'') AS FirstName, ISNULL(ci.LastName, N'') AS LastName, ci.Gender,
        ISNULL(ci.DateOfBirthYear, 0) AS DateOfBirthYear, ISNULL(ci.DateOfBirthMonth, 0) AS DateOfBirthMonth,
        ISNULL(ci.DateOfBirthDay, 0) AS DateOfBirthDay, ISNULL(ci.UserTahsilat, 0) AS UserTahsilat,
        ISNULL(ci.StateProvinceName, N'') AS StateProvinceName, ISNULL(ci.CityName, N'') AS CityName,
        ISNULL(ci.StreetAddress, N'') AS StreetAddress, ISNULL(ci.StreetAddress2, N'') AS StreetAddress2,
        ISNULL(ci.ZipPostalCode, N'') AS ZipPostalCode, ISNULL(ci.UserNationalCode, N'') AS UserNationalCode,
        ISNULL(ci.Phone, N'') AS Phone, ISNULL(ci.CellPhone, N'') AS CellPhone, ISNULL(ci.Fax, N'') AS Fax,
        ISNULL(ci.ContactEmail, N'') AS ContactEmail, ISNULL(ci.ContactPhones, N'') AS ContactPhones
    FROM dbo.[User] u
        INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company AND c.ID_Holder = @h
        LEFT OUTER JOIN dbo.Customer cu ON cu.Id = (SELECT MAX(c2.Id) FROM dbo.Customer c2 WHERE c2.RegisteredInHoderId = @h AND c2.CustomerLastDbId = u.U_Code AND c2.Deleted = 0)
        LEFT OUTER JOIN dbo.CustomerInfo ci ON ci.CustomerId = cu.Id
    WHERE (ISNULL(@BR_UC, N'') = N'' OR u.U_Code = @BR_UC) AND (@BR_UCO <> 1 OR u.FK_Company = @cc)
    ORDER BY u.U_Code, u.FK_Company;
END
GO

-- AllocateCFUser. @BR_D2: 0 give user @BR_UCL company @BR_CO with year @BR_FY (or @BR_UN when @BR_FY is empty),
-- 1 change that year, 2 take the company away (not the session's own). Answer 'OK,<U_Code>,<C_Code>,<FY_Code>'.
CREATE PROCEDURE dbo.AllocateCFUser
    @BR_SESION nvarchar(50), @BR_1SESION nvarchar(50), @BR_CO nvarchar(10), @BR_FY nvarchar(4) = NULL, @BR_UN nvarchar(50) = NULL,
    @BR_UCL nvarchar(3), @BR_E2 int = 0, @BR_D2 int, @BR_UPI nvarchar(200) = NULL, @retCalcObject nvarchar(100) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @h int, @cc nvarchar(10), @su nvarchar(3), @fy nvarchar(4), @n int, @un nvarchar(50), @up nvarchar(100), @iu int, @fyn int;
    SET @retCalcObject = N'NOTOK,key';
    IF ISNULL(@BR_SESION, N'') <> N'SP_INTERNAL_KEY_PLACEHOLDER' RETURN;
    SET @retCalcObject = N'NOTOK,session';
    SELECT @h = ID_Holder, @cc = C_Code, @su = U_Code FROM dbo.AccLogLogin WHERE SesionCode = @BR_1SESION AND IsActiveSesion = 1;
    IF @h IS NULL RETURN;
    SET @retCalcObject = N'NOTOK,company';
    SELECT @n = COUNT(*) FROM dbo.Company WHERE C_Code = @BR_CO AND ID_Holder = @h;
    IF @n = 0 RETURN;
    SET @retCalcObject = N'NOTOK,user';
    SELECT @un = MAX(u.U_UserName), @up = MAX(u.U_Password), @iu = MAX(u.ID_User) FROM dbo.[User] u
        INNER JOIN dbo.Company c ON c.C_Code = u.FK_Company WHERE c.ID_Holder = @h AND u.U_Code = @BR_UCL;
    IF @un IS NULL RETURN;
    SELECT @n = COUNT(*) FROM dbo.[User] WHERE U_Code = @BR_UCL AND FK_Company = @BR_CO;
    SET @fy = CASE WHEN ISNULL(@BR_FY, N'') = N'' THEN @BR_UN ELSE @BR_FY END;
    IF @BR_D2 = 2
    BEGIN
        SET @retCalcObject = N'NOTOK,not allocated';
        IF @n = 0 RETURN;
        SET @retCalcObject = N'NOTOK,current company';
        IF @BR_UCL = @su AND @BR_CO = @cc RETURN;
        DELETE FROM dbo.[User] WHERE U_Code = @BR_UCL AND FK_Company = @BR_CO;
        SET @retCalcObject = N'OK,' + @BR_UCL + N',' + @BR_CO;
        RETURN;
    END
    IF ISNULL(@fy, N'') = N'' SET @fy = NULL;
    SELECT @fyn = COUNT(*) FROM dbo.FinanceYear WHERE FK_Company = @BR_CO AND FY_Code = @fy;
    SET @retCalcObject = N'NOTOK,finance year';
    IF @fy IS NOT NULL AND @fyn = 0 RETURN;
    IF @BR_D2 = 0
    BEGIN
        SET @retCalcObject = N'NOTOK,allocated';
        IF @n > 0 RETURN;
        INSERT INTO dbo.[User] (U_Code, U_UserName, U_Password, FK_FinanceYear, FK_Company, ID_User) VALUES (@BR_UCL, @un, @up, @fy, @BR_CO, ISNULL(@iu, 0));
    END
    ELSE
    BEGIN
        SET @retCalcObject = N'NOTOK,action';
        IF @BR_D2 <> 1 RETURN;
        SET @retCalcObject = N'NOTOK,not allocated';
        IF @n = 0 RETURN;
        UPDATE dbo.[User] SET FK_FinanceYear = @fy WHERE U_Code = @BR_UCL AND FK_Company = @BR_CO;
    END
    SET @retCalcObject = N'OK,' + @BR_UCL + N',' + @BR_CO + N',' + ISNULL(@fy, N'');
END
GO
