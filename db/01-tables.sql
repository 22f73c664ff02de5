-- AccAllService schema: the tables that the SQL text in src/ and the procedures in db/ read and write.
-- Codes are text: C_Code/FK_Company '001', FY_Code/FK_FinanceYear yy+yy ('0203'), U_Code '001',
-- D_No 5 digits ('00012'); dates are 'yyyy/MM/dd' (Solar Hijri) text, times 'HH:mm:ss'.

CREATE TABLE dbo.HolderInfo (
    ID_Holder int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    HO_Email nvarchar(100) NOT NULL,
    HO_Name nvarchar(100) NOT NULL DEFAULT (N''),
    HO_Family nvarchar(100) NOT NULL DEFAULT (N'')
)
GO
CREATE TABLE dbo.Company (
    ID_Company int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    C_Code nvarchar(10) NOT NULL,
    C_Name nvarchar(200) NULL,
    ID_Holder int NOT NULL,
    CompanyActive bit NOT NULL DEFAULT (1),
    Max_Sanad int NOT NULL DEFAULT (0),
    Date_Exp nvarchar(10) NULL,
    Type_Company nvarchar(50) NULL,
    No_SabtCompany nvarchar(50) NULL,
    C_Tel nvarchar(100) NULL,
    C_Economy nvarchar(50) NULL,
    C_Address nvarchar(400) NULL,
    C_TypeActivity nvarchar(200) NULL,
    LogoImgUrl nvarchar(400) NULL
)
GO
CREATE TABLE dbo.FinanceYear (
    FY_RowNo int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FY_FromDate nvarchar(10) NOT NULL,
    FY_ToDate nvarchar(10) NOT NULL,
    FY_Code nvarchar(4) NOT NULL,
    FY_LastFYear int NOT NULL DEFAULT (0),
    FY_InaugurationDoc nvarchar(10) NULL,
    FY_ConclusionDoc nvarchar(10) NULL,
    FK_Company nvarchar(10) NOT NULL
)
GO
-- one row per user and company the user may open; FK_FinanceYear is the user's current year there
CREATE TABLE dbo.[User] (
    U_Code nvarchar(3) NOT NULL,
    U_UserName nvarchar(50) NOT NULL,
    U_Password nvarchar(100) NOT NULL,
    FK_FinanceYear nvarchar(4) NULL,
    FK_Company nvarchar(10) NOT NULL,
    ID_User int NOT NULL DEFAULT (0),
    PRIMARY KEY (U_Code, FK_Company)
)
GO
CREATE TABLE dbo.AccLogLogin (
    SesionCode nvarchar(50) NOT NULL PRIMARY KEY,
    U_Code nvarchar(3) NULL,
    U_MacAddress nvarchar(100) NULL,
    C_Code nvarchar(10) NULL,
    DateOfLogin nvarchar(10) NULL,
    TimeOfLogin nvarchar(10) NULL,
    IsActiveSesion bit NOT NULL DEFAULT (0),
    ID_Holder int NOT NULL,
    ID_User int NULL,
    U_IpAddress nvarchar(200) NULL,
    U_Browser nvarchar(200) NULL,
    UserLocationLatitude nvarchar(50) NULL,
    UserLocationLongitude nvarchar(50) NULL,
    UserDeviceName nvarchar(60) NULL,
    DateOfLogout nvarchar(10) NULL,
    TimeOfLogout nvarchar(10) NULL
)
GO
CREATE TABLE dbo.Customer (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CustomerGuid nvarchar(36) NOT NULL,
    Username nvarchar(50) NULL,
    Email nvarchar(200) NULL,
    Password nvarchar(100) NULL,
    RegisteredInHoderId int NOT NULL,
    CustomerLastDbId nvarchar(3) NULL,
    RegisteredInStoreId int NOT NULL DEFAULT (0),
    Active bit NOT NULL DEFAULT (1),
    Deleted bit NOT NULL DEFAULT (0),
    CreatedOnUtc datetime2 NOT NULL DEFAULT (getutcdate())
)
GO
CREATE TABLE dbo.CustomerInfo (
    id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CustomerId int NOT NULL,
    UserNationalCode nvarchar(20) NULL,
    Gender bit NOT NULL DEFAULT (0),
    FirstName nvarchar(100) NULL,
    LastName nvarchar(100) NULL,
    DateOfBirthDay int NOT NULL DEFAULT (0),
    DateOfBirthMonth int NOT NULL DEFAULT (0),
    DateOfBirthYear int NOT NULL DEFAULT (0),
    UserTahsilat int NOT NULL DEFAULT (0),
    StateProvinceName nvarchar(100) NULL,
    CityName nvarchar(100) NULL,
    StreetAddress nvarchar(400) NULL,
    StreetAddress2 nvarchar(400) NULL,
    ZipPostalCode nvarchar(20) NULL,
    Phone nvarchar(100) NULL,
    CellPhone nvarchar(100) NULL,
    Fax nvarchar(100) NULL,
    ContactEmail nvarchar(200) NULL,
    ContactPhones nvarchar(200) NULL,
    Active bit NOT NULL DEFAULT (1),
    Deleted bit NOT NULL DEFAULT (0),
    UserEducationlevel nvarchar(50) NULL
)
GO
CREATE TABLE dbo.CustomerPassword (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CustomerId int NOT NULL,
    Password nvarchar(200) NOT NULL,
    PasswordFormatId int NOT NULL DEFAULT (1),
    PasswordSalt nvarchar(50) NULL,
    CreatedOnUtc datetime2 NOT NULL DEFAULT (getutcdate())
)
GO
CREATE TABLE dbo.CustomerRole (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name nvarchar(100) NOT NULL,
    SystemName nvarchar(100) NOT NULL,
    Active bit NOT NULL DEFAULT (1)
)
GO
CREATE TABLE dbo.Customer_CustomerRole_Mapping (
    Customer_Id int NOT NULL,
    CustomerRole_Id int NOT NULL,
    PRIMARY KEY (Customer_Id, CustomerRole_Id)
)
GO
-- sign-up and user creation map each new customer to the role whose SystemName they are given
INSERT INTO dbo.CustomerRole (Name, SystemName, Active) VALUES (N'Registered', N'Registered', 1)
GO
-- menu items (SiteItems); rows with ID_Holder 0 are the template that sign-up copies for a new holder
CREATE TABLE dbo.AccSetting (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    LanguageId int NOT NULL DEFAULT (1),
    ID_Holder int NOT NULL,
    CompanyCode nvarchar(10) NOT NULL,
    LocaleKeyGroup nvarchar(100) NOT NULL,
    LocaleKey nvarchar(100) NOT NULL,
    LocaleValue nvarchar(400) NULL,
    DisplayOrder int NULL,
    parentId int NULL,
    SLug nvarchar(200) NULL,
    FontAssowmChar nvarchar(100) NULL,
    ClassNames nvarchar(200) NULL,
    ItemStyles nvarchar(200) NULL,
    ItemClassName nvarchar(200) NULL,
    typeOfItem nvarchar(50) NULL,
    ControllerName nvarchar(100) NULL,
    ActionName nvarchar(100) NULL,
    ItemEnable bit NOT NULL DEFAULT (1),
    ItemVisible bit NOT NULL DEFAULT (1),
    OpenUrlInNewTab bit NOT NULL DEFAULT (0),
    IsActive bit NOT NULL DEFAULT (1)
)
GO
INSERT INTO dbo.AccSetting (LanguageId, ID_Holder, CompanyCode, LocaleKeyGroup, LocaleKey, LocaleValue, DisplayOrder, parentId, SLug, ControllerName, ActionName)
VALUES (1, 0, N'000', N'Menu', N'Main', N'اسناد حسابداری', 1, 0, N'documents', N'Document', N'Index')
GO
INSERT INTO dbo.AccSetting (LanguageId, ID_Holder, CompanyCode, LocaleKeyGroup, LocaleKey, LocaleValue, DisplayOrder, parentId, SLug, ControllerName, ActionName)
VALUES (1, 0, N'000', N'Menu', N'Main', N'کدینگ حساب‌ها', 2, 0, N'coding', N'Coding', N'Index')
GO
INSERT INTO dbo.AccSetting (LanguageId, ID_Holder, CompanyCode, LocaleKeyGroup, LocaleKey, LocaleValue, DisplayOrder, parentId, SLug, ControllerName, ActionName)
VALUES (1, 0, N'000', N'Menu', N'Main', N'گزارش‌ها', 3, 0, N'reports', N'Report', N'Index')
GO
CREATE TABLE dbo.AccGroup (
    G_Code nvarchar(2) NOT NULL,
    G_Description nvarchar(200) NULL,
    FK_Company nvarchar(10) NOT NULL,
    PRIMARY KEY (FK_Company, G_Code)
)
GO
CREATE TABLE dbo.AccKolTitle (
    KT_Code nvarchar(10) NOT NULL,
    KT_Description nvarchar(200) NULL,
    FK_Group nvarchar(2) NULL,
    KT_Type int NULL,
    FK_FinanceYear nvarchar(4) NOT NULL,
    FK_Company nvarchar(10) NOT NULL,
    PRIMARY KEY (FK_Company, FK_FinanceYear, KT_Code)
)
GO
CREATE TABLE dbo.AccMoeenTitle (
    FK_KolTitle nvarchar(10) NOT NULL,
    MT_Code nvarchar(10) NOT NULL,
    MT_Description nvarchar(200) NULL,
    MT_Type int NULL,
    FK_FinanceYear nvarchar(4) NOT NULL,
    FK_Company nvarchar(10) NOT NULL,
    PRIMARY KEY (FK_Company, FK_FinanceYear, FK_KolTitle, MT_Code)
)
GO
CREATE TABLE dbo.AccTafziliTitle (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FK_KolTitle nvarchar(10) NOT NULL,
    FK_MoeenTitle nvarchar(10) NOT NULL,
    TT_Code nvarchar(10) NOT NULL,
    TT_Description nvarchar(200) NULL,
    FK_FinanceYear nvarchar(4) NOT NULL,
    FK_Company nvarchar(10) NOT NULL
)
GO
CREATE TABLE dbo.AccCenterTitle (
    CT_Code nvarchar(10) NOT NULL,
    CT_Description nvarchar(200) NULL,
    FK_FinanceYear nvarchar(4) NOT NULL,
    FK_Company nvarchar(10) NOT NULL,
    PRIMARY KEY (FK_Company, FK_FinanceYear, CT_Code)
)
GO
CREATE TABLE dbo.AccDocument (
    Id bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    D_No nvarchar(5) NOT NULL,
    D_Date nvarchar(10) NULL,
    D_Description nvarchar(200) NULL,
    D_Finalized bit NOT NULL DEFAULT (0),
    FK_UserExporter nvarchar(10) NULL,
    FK_UserFinalizer nvarchar(10) NULL,
    D_Include int NOT NULL DEFAULT (0),
    FK_FinanceYear nvarchar(4) NOT NULL,
    FK_Company nvarchar(10) NOT NULL,
    CreatedOnUtc datetime2 NOT NULL DEFAULT (getutcdate()),
    UpdatedOnUtc datetime2 NULL
)
GO
CREATE TABLE dbo.AccDocumentDetail (
    Id bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FK_Document nvarchar(5) NOT NULL,
    DD_RowNo int NOT NULL,
    FK_KolTitle nvarchar(10) NULL,
    FK_MoeenTitle nvarchar(10) NULL,
    FK_TafziliTitle nvarchar(10) NULL,
    FK_CenterTitle nvarchar(10) NULL,
    DD_Description nvarchar(400) NULL,
    DD_Debit bigint NOT NULL DEFAULT (0),
    DD_Credit bigint NOT NULL DEFAULT (0),
    DD_Refrence nvarchar(100) NULL,
    DD_RefrenceDate nvarchar(20) NULL,
    FK_FinanceYear nvarchar(4) NOT NULL,
    FK_Company nvarchar(10) NOT NULL,
    DocumentModelId bigint NULL,
    UserCreatorCode nvarchar(10) NULL,
    LastUserUpdated nvarchar(10) NULL,
    CreatedOnUtc datetime2 NOT NULL DEFAULT (getutcdate()),
    UpdatedOnUtc datetime2 NULL
)
GO
-- locks: TableName 'AccDocument' with Key1 = D_No and DDRowNo (-1 = whole document) held by a session,
-- or a coding record (TableName, Key1..Key3) held by a user code
CREATE TABLE dbo.ListOfLockedObject (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    FK_Company nvarchar(10) NOT NULL,
    FK_FinanceYear nvarchar(4) NOT NULL,
    TableName nvarchar(50) NOT NULL,
    Key1 nvarchar(20) NOT NULL,
    Key2 nvarchar(20) NOT NULL DEFAULT (N''),
    Key3 nvarchar(20) NOT NULL DEFAULT (N''),
    DDRowNo int NOT NULL DEFAULT (-1),
    SesionCode nvarchar(50) NULL,
    U_Code nvarchar(10) NULL,
    CreatedOnUtc datetime2 NOT NULL DEFAULT (getutcdate())
)
GO
-- cookie manager: CoInstead is the per-session instance AccAuthrize creates, CooList the cookie names,
-- CoValueList the values (CooList.cs, CoValueList.cs)
CREATE TABLE dbo.CoInstead (
    id bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SesionCode nvarchar(50) NOT NULL,
    HttpSession nvarchar(100) NULL,
    BrowserName nvarchar(200) NULL,
    ClientName nvarchar(50) NULL,
    CreateDate datetime2 NOT NULL DEFAULT (getdate())
)
GO
CREATE TABLE dbo.CooList (
    id bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CoFullName nvarchar(200) NOT NULL,
    CoValue nvarchar(50) NOT NULL,
    SiteName nvarchar(50) NULL,
    VarFullName nvarchar(100) NULL
)
GO
CREATE TABLE dbo.CoValueList (
    id bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CoInsteadId bigint NOT NULL,
    CoListId bigint NOT NULL,
    ColValType int NOT NULL DEFAULT (0),
    CoValValueN nvarchar(max) NOT NULL,
    CoValValueT nvarchar(max) NULL,
    CoValExpire datetime2 NOT NULL,
    CreateDate datetime2 NOT NULL DEFAULT (getdate())
)
GO
