-- AccCustRep reports. Each takes the session, company, finance year and three values, answers nothing unless the
-- session is active for the company, and gives one result set; numbers are non-NULL integers.
-- Account flow: @BR_P1 Kol, @BR_P2 Moeen, @BR_P3 Tafzili code. Document print: @BR_P1 = @BR_P3 = D_No, @BR_P2 company.

-- One row: the titles of the account path (empty when missing), the company name and its logo URL.
CREATE PROCEDURE dbo.GetHeaderOfFlow2Columns
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4),
    @BR_P1 nvarchar(10) = N'', @BR_P2 nvarchar(10) = N'', @BR_P3 nvarchar(10) = N''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND C_Code = @BR_COMPANY;
    IF @n = 0 RETURN;
    SELECT ISNULL(k.KT_Description, N'') AS KT_Description, ISNULL(m.MT_Description, N'') AS MT_Description,
        ISNULL(t.TT_Description, N'') AS TT_Description, ISNULL(c.C_Name, N'') AS C_Name, ISNULL(c.LogoImgUrl, N'') AS LogoImgUrl
    FROM dbo.Company c
        LEFT OUTER JOIN dbo.AccKolTitle k ON k.FK_Company = c.C_Code AND k.FK_FinanceYear = @BR_FINANCE AND k.KT_Code = @BR_P1
        LEFT OUTER JOIN dbo.AccMoeenTitle m ON m.FK_Company = c.C_Code AND m.FK_FinanceYear = @BR_FINANCE AND m.FK_KolTitle = @BR_P1 AND m.MT_Code = @BR_P2
        LEFT OUTER JOIN dbo.AccTafziliTitle t ON t.FK_Company = c.C_Code AND t.FK_FinanceYear = @BR_FINANCE AND t.FK_KolTitle = @BR_P1
            AND t.FK_MoeenTitle = @BR_P2 AND t.TT_Code = @BR_P3
    WHERE c.C_Code = @BR_COMPANY;
END
GO

-- One row: the header's columns plus the debit/credit sums of the year's document rows on the Kol, on Kol+Moeen
-- and on Kol+Moeen+Tafzili.
CREATE PROCEDURE dbo.GetTKMT
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4),
    @BR_P1 nvarchar(10) = N'', @BR_P2 nvarchar(10) = N'', @BR_P3 nvarchar(10) = N''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int, @kd bigint, @kc bigint, @md bigint, @mc bigint, @td bigint, @tc bigint;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND C_Code = @BR_COMPANY;
    IF @n = 0 RETURN;
    SELECT @kd = ISNULL(SUM(dd.DD_Debit), 0), @kc = ISNULL(SUM(dd.DD_Credit), 0),
        @md = ISNULL(SUM(CASE WHEN dd.FK_MoeenTitle = @BR_P2 THEN dd.DD_Debit ELSE 0 END), 0),
        @mc = ISNULL(SUM(CASE WHEN dd.FK_MoeenTitle = @BR_P2 THEN dd.DD_Credit ELSE 0 END), 0),
        @td = ISNULL(SUM(CASE WHEN dd.FK_MoeenTitle = @BR_P2 AND dd.FK_TafziliTitle = @BR_P3 THEN dd.DD_Debit ELSE 0 END), 0),
        @tc = ISNULL(SUM(CASE WHEN dd.FK_MoeenTitle = @BR_P2 AND dd.FK_TafziliTitle = @BR_P3 THEN dd.DD_Credit ELSE 0 END), 0)
    FROM dbo.AccDocumentDetail dd
        INNER JOIN dbo.AccDocument d ON d.D_No = dd.FK_Document AND d.FK_Company = dd.FK_Company AND d.FK_FinanceYear = dd.FK_FinanceYear
    WHERE dd.FK_Company = @BR_COMPANY AND dd.FK_FinanceYear = @BR_FINANCE AND dd.FK_KolTitle = @BR_P1;
    SELECT ISNULL(k.KT_Description, N'') AS KT_Description, ISNULL(m.MT_Description, N'') AS MT_Description,
        ISNULL(t.TT_Description, N'') AS TT_Description, ISNULL(c.C_Name, N'') AS C_Name, ISNULL(c.LogoImgUrl, N'') AS LogoImgUrl,
        @kd AS TotalKolDebit, @kc AS TotalKolCredit, @md AS TotalKolMoeenDebit, @mc AS TotalKolMoeenCredit,
        @td AS TotalKolMoeenTafDebit, @tc AS TotalKolMoeenTafCredit
    FROM dbo.Company c
        LEFT OUTER JOIN dbo.AccKolTitle k ON k.FK_Company = c.C_Code AND k.FK_FinanceYear = @BR_FINANCE AND k.KT_Code = @BR_P1
        LEFT OUTER JOIN dbo.AccMoeenTitle m ON m.FK_Company = c.C_Code AND m.FK_FinanceYear = @BR_FINANCE AND m.FK_KolTitle = @BR_P1 AND m.MT_Code = @BR_P2
        LEFT OUTER JOIN dbo.AccTafziliTitle t ON t.FK_Company = c.C_Code AND t.FK_FinanceYear = @BR_FINANCE AND t.FK_KolTitle = @BR_P1
            AND t.FK_MoeenTitle = @BR_P2 AND t.TT_Code = @BR_P3
    WHERE c.C_Code = @BR_COMPANY;
END
GO

-- The year's document rows on the Kol (and on the Moeen / Tafzili when those are given), by date, number and row.
CREATE PROCEDURE dbo.GetDetailsOfFlow2Columns
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4),
    @BR_P1 nvarchar(10) = N'', @BR_P2 nvarchar(10) = N'', @BR_P3 nvarchar(10) = N''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND C_Code = @BR_COMPANY;
    IF @n = 0 RETURN;
    SELECT d.D_No, d.D_Date, dd.DD_RowNo, ISNULL(dd.DD_Refrence, N'') AS DD_Refrence, ISNULL(dd.DD_RefrenceDate, N'') AS DD_RefrenceDate,
        ISNULL(dd.DD_Description, N'') AS DD_Description, dd.DD_Debit, dd.DD_Credit, ISNULL(dd.FK_CenterTitle, N'') AS FK_CenterTitle
    FROM dbo.AccDocumentDetail dd
        INNER JOIN dbo.AccDocument d ON d.D_No = dd.FK_Document AND d.FK_Company = dd.FK_Company AND d.FK_FinanceYear = dd.FK_FinanceYear
    WHERE dd.FK_Company = @BR_COMPANY AND dd.FK_FinanceYear = @BR_FINANCE AND dd.FK_KolTitle = @BR_P1
        AND (ISNULL(@BR_P2, N'') = N'' OR dd.FK_MoeenTitle = @BR_P2) AND (ISNULL(@BR_P3, N'') = N'' OR dd.FK_TafziliTitle = @BR_P3)
    ORDER BY d.D_Date, d.D_No, dd.DD_RowNo;
END
GO

-- One row: the document's number, date and description, the company name and its logo URL.
CREATE PROCEDURE dbo.GetHeaderOfDocumentReportModel
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4),
    @BR_P1 nvarchar(5) = N'', @BR_P2 nvarchar(10) = N'', @BR_P3 nvarchar(5) = N''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND C_Code = @BR_COMPANY;
    IF @n = 0 RETURN;
    SELECT d.D_No AS FK_Document, ISNULL(d.D_Date, N'') AS FK_DocumentDate, ISNULL(d.D_Description, N'') AS D_Description,
        ISNULL(c.C_Name, N'') AS C_Name, ISNULL(c.LogoImgUrl, N'') AS LogoImgUrl
    FROM dbo.AccDocument d INNER JOIN dbo.Company c ON c.C_Code = d.FK_Company
    WHERE d.FK_Company = @BR_COMPANY AND d.FK_FinanceYear = @BR_FINANCE AND d.D_No = @BR_P1;
END
GO

-- The document's rows in row order. SignDebitCredit 'D' (debit >= credit) or 'C'; DD_Debit_Credit the difference
-- on that side; MasterKolTitle 'Kol code - Kol title'; MasterOrderMoeen the row number.
CREATE PROCEDURE dbo.GetDetailsOfDocumentReportModel
    @BR_SESION nvarchar(50), @BR_COMPANY nvarchar(10), @BR_FINANCE nvarchar(4),
    @BR_P1 nvarchar(5) = N'', @BR_P2 nvarchar(10) = N'', @BR_P3 nvarchar(5) = N''
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @n int;
    SELECT @n = COUNT(*) FROM dbo.AccLogLogin WHERE SesionCode = @BR_SESION AND IsActiveSesion = 1 AND C_Code = @BR_COMPANY;
    IF @n = 0 RETURN;
    SELECT dd.FK_Document AS D_No, ISNULL(dd.FK_MoeenTitle, N'') AS FK_MoeenTitle, ISNULL(dd.FK_KolTitle, N'') AS FK_KolTitle,
        ISNULL(dd.FK_CenterTitle, N'') AS FK_CenterTitle, ISNULL(k.KT_Description, N'') AS KT_Description,
        ISNULL(dd.DD_Description, N'') AS DD_Description,
        CASE WHEN dd.DD_Debit >= dd.DD_Credit THEN N'D' ELSE N'C' END AS SignDebitCredit,
        CASE WHEN dd.DD_Debit >= dd.DD_Credit THEN dd.DD_Debit - dd.DD_Credit ELSE dd.DD_Credit - dd.DD_Debit END AS DD_Debit_Credit,
        dd.DD_Debit, dd.DD_Credit, ISNULL(dd.FK_KolTitle, N'') + N' - ' + ISNULL(k.KT_Description, N'') AS MasterKolTitle,
        dd.DD_RowNo AS MasterOrderMoeen
    FROM dbo.AccDocumentDetail dd
        INNER JOIN dbo.AccDocument d ON d.D_No = dd.FK_Document AND d.FK_Company = dd.FK_Company AND d.FK_FinanceYear = dd.FK_FinanceYear
        LEFT OUTER JOIN dbo.AccKolTitle k ON k.FK_Company = dd.FK_Company AND k.FK_FinanceYear = dd.FK_FinanceYear AND k.KT_Code = dd.FK_KolTitle
    WHERE dd.FK_Company = @BR_COMPANY AND dd.FK_FinanceYear = @BR_FINANCE AND dd.FK_Document = @BR_P1
    ORDER BY dd.DD_RowNo;
END
GO
