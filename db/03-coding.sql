-- DbAcc.ExecuteAccStoredProcedureGetDataTableValue, and the locks of AccCoding (DbAcc.InternalSetLockedOrFreeObject,
-- DbAcc.InternalIsLockedObjectOrNot).

-- With @BRNVALUE -2 and the key word '<SESSION_KEY>': runs the SQL text @BRQueryString0 (a SELECT built by the
-- service), returns its rows and sets @BRROWSEFFECTED to their count; otherwise no rows and -1.
CREATE PROCEDURE dbo.GetDataTableValueROWs
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10) = N'', @BRQueryString0 nvarchar(max), @BRQueryString1 nvarchar(max) = N'',
    @BRTName nvarchar(max) = N'', @BRIFINAME nvarchar(200) = N'', @BRIFIINAME nvarchar(200) = N'', @BRIFIIINAME nvarchar(200) = N'',
    @BRIFIVALUE nvarchar(200) = N'', @BRIFIIVALUE nvarchar(200) = N'', @BRIFIIIVALUE nvarchar(200) = N'', @BRNVALUE int = -2,
    @BRROWSEFFECTED int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    SET @BRROWSEFFECTED = -1;
    IF @BRNVALUE = -2 AND @BR_SESION = N'<SESSION_KEY>'
    BEGIN
        EXEC (@BRQueryString0);
        SET @BRROWSEFFECTED = @@ROWCOUNT;
    END
END
GO

-- A document (@BR_DDROWNO -1) or one of its rows, as seen by session @BR_SESIONID:
-- '1' free, '2' locked by this session, '3' the row (or, asking for the whole document, any row) locked by another
-- active session, '6' the whole document locked by another active session.
CREATE FUNCTION dbo.getStatusOfLockDocObjectDB
    (@BR_SESIONID nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4), @BR_DOCNO nvarchar(5), @BR_DDROWNO int, @BR_UCODE nvarchar(10))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.ListOfLockedObject k INNER JOIN dbo.AccLogLogin l ON l.SesionCode = k.SesionCode
    WHERE k.TableName = N'AccDocument' AND k.FK_Company = @BR_COMPANY AND k.FK_FinanceYear = @BR_FINANCE AND k.Key1 = @BR_DOCNO
        AND k.DDRowNo = -1 AND k.SesionCode <> @BR_SESIONID AND l.IsActiveSesion = 1;
    IF @n > 0 RETURN N'6';
    SELECT @n = COUNT(*) FROM dbo.ListOfLockedObject k INNER JOIN dbo.AccLogLogin l ON l.SesionCode = k.SesionCode
    WHERE k.TableName = N'AccDocument' AND k.FK_Company = @BR_COMPANY AND k.FK_FinanceYear = @BR_FINANCE AND k.Key1 = @BR_DOCNO
        AND (k.DDRowNo = @BR_DDROWNO OR @BR_DDROWNO = -1) AND k.SesionCode <> @BR_SESIONID AND l.IsActiveSesion = 1;
    IF @n > 0 RETURN N'3';
    SELECT @n = COUNT(*) FROM dbo.ListOfLockedObject k
    WHERE k.TableName = N'AccDocument' AND k.FK_Company = @BR_COMPANY AND k.FK_FinanceYear = @BR_FINANCE AND k.Key1 = @BR_DOCNO
        AND (k.DDRowNo = @BR_DDROWNO OR k.DDRowNo = -1) AND k.SesionCode = @BR_SESIONID;
    IF @n > 0 RETURN N'2';
    RETURN N'1';
END
GO

-- A coding record (@TABLENAMEStr with up to three key parts) as seen by user @BR_UCODE:
-- '1' free, '2' locked by this user, '3' locked by another user.
CREATE FUNCTION dbo.getStatusOfLockObject
    (@BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4), @BR_UCODE nvarchar(10), @TABLENAMEStr nvarchar(50),
     @InIdFieldNameStr nvarchar(20), @InIdFieldNameStr1 nvarchar(20), @InIdFieldNameStr2 nvarchar(20))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.ListOfLockedObject
    WHERE SesionCode IS NULL AND FK_Company = @BR_COMPANY AND FK_FinanceYear = @BR_FINANCE AND TableName = ISNULL(@TABLENAMEStr, N'')
        AND Key1 = ISNULL(@InIdFieldNameStr, N'') AND Key2 = ISNULL(@InIdFieldNameStr1, N'') AND Key3 = ISNULL(@InIdFieldNameStr2, N'')
        AND U_Code <> @BR_UCODE;
    IF @n > 0 RETURN N'3';
    SELECT @n = COUNT(*) FROM dbo.ListOfLockedObject
    WHERE SesionCode IS NULL AND FK_Company = @BR_COMPANY AND FK_FinanceYear = @BR_FINANCE AND TableName = ISNULL(@TABLENAMEStr, N'')
        AND Key1 = ISNULL(@InIdFieldNameStr, N'') AND Key2 = ISNULL(@InIdFieldNameStr1, N'') AND Key3 = ISNULL(@InIdFieldNameStr2, N'')
        AND U_Code = @BR_UCODE;
    IF @n > 0 RETURN N'2';
    RETURN N'1';
END
GO

-- SetLockedObject, document branch. @BR_HAVETOLOCKORUNLOCL 0 = lock: 1 locked now, 0 this session held it already,
-- 2 held by another session. 1 = free: 1 freed, 2 held by another session, 0 nothing to free. Other flags: -1.
CREATE PROCEDURE dbo.SetLockedDocObjectDb
    @BR_HAVETOLOCKORUNLOCL int, @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4),
    @BR_DOCNO nvarchar(5), @BR_DDROWNO int = -1, @BR_UCODE nvarchar(10) = NULL, @retCalcObject int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @st nvarchar(10), @n int;
    SET @retCalcObject = -1;
    SET @st = dbo.getStatusOfLockDocObjectDB(@BR_SESION, @BR_COMPANY, @BR_FINANCE, @BR_DOCNO, @BR_DDROWNO, @BR_UCODE);
    SELECT @n = COUNT(*) FROM dbo.ListOfLockedObject
    WHERE TableName = N'AccDocument' AND FK_Company = @BR_COMPANY AND FK_FinanceYear = @BR_FINANCE AND Key1 = @BR_DOCNO
        AND DDRowNo = @BR_DDROWNO AND SesionCode = @BR_SESION;
    IF @BR_HAVETOLOCKORUNLOCL = 0
    BEGIN
        SET @retCalcObject = 2;
        IF @st = N'3' OR @st = N'6' RETURN;
        SET @retCalcObject = 0;
        IF @n > 0 RETURN;
        INSERT INTO dbo.ListOfLockedObject (FK_Company, FK_FinanceYear, TableName, Key1, DDRowNo, SesionCode, U_Code)
        VALUES (@BR_COMPANY, @BR_FINANCE, N'AccDocument', @BR_DOCNO, @BR_DDROWNO, @BR_SESION, @BR_UCODE);
        SET @retCalcObject = 1;
        RETURN;
    END
    IF @BR_HAVETOLOCKORUNLOCL = 1
    BEGIN
        SET @retCalcObject = 1;
        IF @n > 0
        BEGIN
            DELETE FROM dbo.ListOfLockedObject
            WHERE TableName = N'AccDocument' AND FK_Company = @BR_COMPANY AND FK_FinanceYear = @BR_FINANCE AND Key1 = @BR_DOCNO
                AND DDRowNo = @BR_DDROWNO AND SesionCode = @BR_SESION;
            RETURN;
        END
        SET @retCalcObject = CASE WHEN @st = N'3' OR @st = N'6' THEN 2 ELSE 0 END;
    END
END
GO

-- SetLockedObject, coding-record branch: the same codes, the owner being the user code @BR_UCODE.
CREATE PROCEDURE dbo.SetLockedObjectDbRecord
    @BR_HAVETOLOCKORUNLOCL int, @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4), @BR_UCODE nvarchar(10),
    @TABLENAMEStr nvarchar(50) = N'', @InIdFieldNameStr nvarchar(20) = N'', @InIdFieldNameStr1 nvarchar(20) = N'',
    @InIdFieldNameStr2 nvarchar(20) = N'', @retCalcObject int OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @st nvarchar(10), @t nvarchar(50), @k1 nvarchar(20), @k2 nvarchar(20), @k3 nvarchar(20);
    SET @t = ISNULL(@TABLENAMEStr, N'');
    SET @k1 = ISNULL(@InIdFieldNameStr, N'');
    SET @k2 = ISNULL(@InIdFieldNameStr1, N'');
    SET @k3 = ISNULL(@InIdFieldNameStr2, N'');
    SET @retCalcObject = -1;
    SET @st = dbo.getStatusOfLockObject(@BR_COMPANY, @BR_FINANCE, @BR_UCODE, @t, @k1, @k2, @k3);
    IF @BR_HAVETOLOCKORUNLOCL = 0
    BEGIN
        SET @retCalcObject = 2;
        IF @st = N'3' RETURN;
        SET @retCalcObject = 0;
        IF @st = N'2' RETURN;
        INSERT INTO dbo.ListOfLockedObject (FK_Company, FK_FinanceYear, TableName, Key1, Key2, Key3, DDRowNo, SesionCode, U_Code)
        VALUES (@BR_COMPANY, @BR_FINANCE, @t, @k1, @k2, @k3, -1, NULL, @BR_UCODE);
        SET @retCalcObject = 1;
        RETURN;
    END
    IF @BR_HAVETOLOCKORUNLOCL = 1
    BEGIN
        SET @retCalcObject = CASE WHEN @st = N'3' THEN 2 WHEN @st = N'2' THEN 1 ELSE 0 END;
        DELETE FROM dbo.ListOfLockedObject
        WHERE SesionCode IS NULL AND FK_Company = @BR_COMPANY AND FK_FinanceYear = @BR_FINANCE AND TableName = @t
            AND Key1 = @k1 AND Key2 = @k2 AND Key3 = @k3 AND U_Code = @BR_UCODE;
    END
END
GO
