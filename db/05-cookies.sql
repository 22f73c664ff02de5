-- Cookie manager (CookieManagmentService, DbAcc.CreateInstanceOfCookie). A value belongs to the web client's HTTP
-- session through the instance (CoInstead) that AccAuthrize made for it; a name is a CooList row (VarFullName).

-- AccAuthrize: the instance of an active session, made or brought up to date with its HTTP session and browser.
-- Answer: its id, 0 when the session is not active or the key word 'Acc4Client' is missing.
CREATE PROCEDURE dbo.CreateInstanceCookieManager
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(50) = NULL, @BR_FINANCE nvarchar(100) = NULL, @BR_P1 nvarchar(200) = NULL,
    @BR_P2 nvarchar(50) = NULL, @BR_P3 nvarchar(200) = NULL, @retIdOfInstance bigint OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SET @retIdOfInstance = 0;
    IF ISNULL(@BR_P2, N'') <> N'Acc4Client' RETURN;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1;
    IF @n = 0 RETURN;
    SELECT @retIdOfInstance = MAX(id) FROM dbo.CoInstead WHERE SesionCode = @BR_SESION;
    IF @retIdOfInstance IS NULL
    BEGIN
        INSERT INTO dbo.CoInstead (SesionCode, HttpSession, BrowserName, ClientName) VALUES (@BR_SESION, @BR_FINANCE, @BR_P1, @BR_COMPANY);
        SET @retIdOfInstance = SCOPE_IDENTITY();
    END
    ELSE
    BEGIN
        UPDATE dbo.CoInstead SET HttpSession = @BR_FINANCE, BrowserName = @BR_P1 WHERE id = @retIdOfInstance;
    END
END
GO

-- SetCookieItemValue: @BR_COMPANY the name, @BR_FINANCE the HTTP session. Answer 1 added, 2 replaced,
-- 0 no instance for that HTTP session (or no name).
CREATE PROCEDURE dbo.UpdateValueOfCookieManager
    @BR_COMPANY nvarchar(100), @BR_FINANCE nvarchar(100), @SetValueField nvarchar(max) = N'', @SetValueDate datetime2 = NULL,
    @retResultValue int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @inst bigint, @list bigint, @vid bigint;
    SET @retResultValue = 0;
    IF ISNULL(@BR_COMPANY, N'') = N'' RETURN;
    SELECT @inst = MAX(id) FROM dbo.CoInstead WHERE HttpSession = @BR_FINANCE;
    IF @inst IS NULL RETURN;
    SELECT @list = MAX(id) FROM dbo.CooList WHERE VarFullName = @BR_COMPANY;
    IF @list IS NULL
    BEGIN
        INSERT INTO dbo.CooList (CoFullName, CoValue, SiteName, VarFullName) VALUES (@BR_COMPANY, N'', N'Acc4Client', @BR_COMPANY);
        SET @list = SCOPE_IDENTITY();
    END
    SELECT @vid = MAX(v.id) FROM dbo.CoValueList v INNER JOIN dbo.CoInstead ci ON ci.id = v.CoInsteadId
    WHERE ci.HttpSession = @BR_FINANCE AND v.CoListId = @list;
    IF @vid IS NULL
    BEGIN
        INSERT INTO dbo.CoValueList (CoInsteadId, CoListId, ColValType, CoValValueN, CoValExpire, CreateDate)
        VALUES (@inst, @list, 0, ISNULL(@SetValueField, N''), ISNULL(@SetValueDate, GETDATE()), GETDATE());
        SET @retResultValue = 1;
    END
    ELSE
    BEGIN
        UPDATE dbo.CoValueList SET CoInsteadId = @inst, CoValValueN = ISNULL(@SetValueField, N''), CoValExpire = ISNULL(@SetValueDate, GETDATE())
        WHERE id = @vid;
        SET @retResultValue = 2;
    END
END
GO

-- GetCookieItemValue(Str): @retFindValue 1 with the value and its expiry, 2 the same but expired (before GETDATE()),
-- 0 never set for this HTTP session.
CREATE PROCEDURE dbo.GetValueFromCookieManager
    @BR_SESION nvarchar(100), @BR_COOKIENAME nvarchar(100), @retValue nvarchar(max) OUTPUT, @retDateExpire datetime2 OUTPUT,
    @retFindValue int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @vid bigint;
    SET @retFindValue = 0;
    SET @retValue = N'';
    SELECT @vid = MAX(v.id) FROM dbo.CoValueList v
        INNER JOIN dbo.CoInstead ci ON ci.id = v.CoInsteadId
        INNER JOIN dbo.CooList l ON l.id = v.CoListId
    WHERE ci.HttpSession = @BR_SESION AND l.VarFullName = @BR_COOKIENAME;
    IF @vid IS NULL RETURN;
    SELECT @retValue = CoValValueN, @retDateExpire = CoValExpire FROM dbo.CoValueList WHERE id = @vid;
    SET @retFindValue = CASE WHEN @retDateExpire < GETDATE() THEN 2 ELSE 1 END;
END
GO

-- GetListCookieItemValues: the HTTP session's values that have not expired, by name.
CREATE PROCEDURE dbo.GetListValueFromCookieManager
    @BR_SESION nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT l.VarFullName, v.CoValValueN, v.CoValExpire
    FROM dbo.CoValueList v
        INNER JOIN dbo.CoInstead ci ON ci.id = v.CoInsteadId
        INNER JOIN dbo.CooList l ON l.id = v.CoListId
    WHERE ci.HttpSession = @BR_SESION AND v.CoValExpire >= GETDATE()
    ORDER BY l.VarFullName;
END
GO
