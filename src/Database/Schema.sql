-- The database that the repositories read and write: every table and column that their SQL names.
-- T-SQL for Microsoft SQL Server; the SQL Server stand-in in stubs/ runs it as well.

CREATE TABLE [Absences] (
    [idAbsences] uniqueidentifier NOT NULL PRIMARY KEY,
    [startDate] datetime NULL,
    [reason] uniqueidentifier NULL
);
GO

CREATE TABLE [AcademicDegree] (
    [idAcademicDegree] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [AccessZones] (
    [idAccessZones] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL
);
GO

CREATE TABLE [AccessZonesCapacityLog] (
    [idAccessZonesCapacityLog] uniqueidentifier NOT NULL PRIMARY KEY,
    [idAccessZones] uniqueidentifier NULL,
    [status] int NULL,
    [actualCapacity] int NULL,
    [actualMaxCapacity] int NULL,
    [createdAt] datetime NULL,
    [updatedAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [AccessZonesDevices] (
    [idAccessZonesDevices] uniqueidentifier NOT NULL PRIMARY KEY,
    [idDevices] uniqueidentifier NULL,
    [idAccessZones] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [AuditLog] (
    [id] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [app] nvarchar(255) NULL,
    [ipAddress] nvarchar(255) NULL,
    [tableName] nvarchar(255) NULL,
    [recordId] uniqueidentifier NULL,
    [action] nvarchar(255) NULL,
    [actionDate] datetime NULL,
    [oldValues] nvarchar(max) NULL,
    [newValues] nvarchar(max) NULL,
    [operationType] nvarchar(255) NULL,
    [operationResult] nvarchar(255) NULL,
    [pageName] nvarchar(255) NULL,
    [browser] nvarchar(255) NULL,
    [device] nvarchar(255) NULL,
    [searchCriteria] nvarchar(max) NULL,
    [searchResults] nvarchar(max) NULL
);
GO

CREATE TABLE [Breaks] (
    [idBreaks] uniqueidentifier NOT NULL PRIMARY KEY,
    [idSchedules] uniqueidentifier NULL,
    [breakType] uniqueidentifier NULL,
    [exitHour] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [BreakType] (
    [idBreakType] uniqueidentifier NOT NULL PRIMARY KEY,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [CareerFunction] (
    [idCareerFunction] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [City] (
    [idCity] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Contracts] (
    [idContract] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [CostCenter] (
    [idCostCenter] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [CountPeople] (
    [idCountPeople] uniqueidentifier NOT NULL PRIMARY KEY,
    [idDevices] uniqueidentifier NULL,
    [entryValue] int NULL,
    [exitValue] int NULL,
    [registerDate] datetime NULL,
    [typeRegister] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Country] (
    [idCountry] uniqueidentifier NOT NULL PRIMARY KEY,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Department] (
    [idDepartment] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [DepartmentHistory] (
    [idDepartmentHistory] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [idDepartment] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [endDate] datetime NULL
);
GO

CREATE TABLE [Devices] (
    [idDevices] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [location] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeeCareerFunction] (
    [idEmployeeCareerFunction] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [idCareerFunction] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeeContract] (
    [idEmployeeContract] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [idContract] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [endDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeeProfile] (
    [idEmployeeProfile] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [idProfile] uniqueidentifier NULL,
    [dataInit] datetime NULL,
    [dataEnd] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Employees] (
    [idEmployees] uniqueidentifier NOT NULL PRIMARY KEY,
    [number] int NULL,
    [name] nvarchar(255) NULL,
    [idDepartment] uniqueidentifier NULL,
    [city] uniqueidentifier NULL,
    [typeOfApproval] int NULL,
    [enable] bit NULL,
    [updatedAt] datetime NULL,
    [deletedAt] datetime NULL,
    [rhEmployeeNumber] nvarchar(255) NULL,
    [gender] int NULL,
    [maritalStatus] int NULL,
    [dateBirth] datetime NULL,
    [joinDate] datetime NULL,
    [identityTicket] nvarchar(255) NULL,
    [identityTicketDate] datetime NULL,
    [fiscalNumber] nvarchar(255) NULL,
    [socialSecurity] nvarchar(255) NULL,
    [address] nvarchar(255) NULL,
    [postalCode] nvarchar(255) NULL,
    [companyMobilePhone] nvarchar(255) NULL,
    [companyEmail] nvarchar(255) NULL,
    [exitDate] datetime NULL,
    [idProfile] uniqueidentifier NULL,
    [identityTicketCity] uniqueidentifier NULL,
    [passportCountry] uniqueidentifier NULL,
    [nationality] uniqueidentifier NULL,
    [country] uniqueidentifier NULL,
    [idAcademicDegree] uniqueidentifier NULL,
    [password] nvarchar(255) NULL
);
GO

CREATE TABLE [EmployeesBioPhoto] (
    [idEmployeesBioPhoto] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesDataChanged] (
    [idEmployeesDataChanged] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [idUsers] uniqueidentifier NULL,
    [name] nvarchar(255) NULL,
    [value] nvarchar(255) NULL,
    [oldValue] nvarchar(255) NULL,
    [approved] bit NULL,
    [createdAt] datetime NULL,
    [updatedAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesFace] (
    [idEmployeesFace] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesFaceVisibleLight] (
    [idEmployeesFaceVisibleLight] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesFingerPrint] (
    [idEmployeesFingerPrint] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesParameters] (
    [idEmployeeParameters] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [name] nvarchar(255) NULL,
    [value] nvarchar(255) NULL,
    [createdAt] datetime NULL,
    [updatedAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesRfidCards] (
    [idEmployeesRfidCards] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesSalary] (
    [idEmployeesSalary] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [value] decimal(18, 2) NULL,
    [date] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesScalesServices] (
    [idEmployeesScalesServices] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [id_ScalesServices] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeesTaskManagement] (
    [idEmployeesTaskManagement] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [idTaskManagement] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeeSuperior] (
    [idEmployeeSuperior] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [idEmployeesSuperior] uniqueidentifier NULL,
    [deletedAt] datetime NULL,
    [createdAt] datetime NULL
);
GO

CREATE TABLE [EmployeeVacations] (
    [idEmployeeVacations] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [idVacations] uniqueidentifier NULL,
    [createdAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [EmployeeWarnings] (
    [idEmployeeWarnings] uniqueidentifier NOT NULL PRIMARY KEY,
    [idWarnings] uniqueidentifier NULL,
    [idEmployees] uniqueidentifier NULL,
    [readed] bit NULL,
    [dateReaded] datetime NULL,
    [createdAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Functions] (
    [idFunctions] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [FunctionsRoles] (
    [idFunctionsRoles] uniqueidentifier NOT NULL PRIMARY KEY,
    [idFunctions] uniqueidentifier NULL,
    [idRoles] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Groups] (
    [idGroups] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [HoursPackage] (
    [idHoursPackage] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [year] int NULL,
    [month] int NULL,
    [balance] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [MonthSchedules] (
    [idMonthSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [day1] uniqueidentifier NULL,
    [day2] uniqueidentifier NULL,
    [day3] uniqueidentifier NULL,
    [day4] uniqueidentifier NULL,
    [day5] uniqueidentifier NULL,
    [day6] uniqueidentifier NULL,
    [day7] uniqueidentifier NULL,
    [day8] uniqueidentifier NULL,
    [day9] uniqueidentifier NULL,
    [day10] uniqueidentifier NULL,
    [day11] uniqueidentifier NULL,
    [day12] uniqueidentifier NULL,
    [day13] uniqueidentifier NULL,
    [day14] uniqueidentifier NULL,
    [day15] uniqueidentifier NULL,
    [day16] uniqueidentifier NULL,
    [day17] uniqueidentifier NULL,
    [day18] uniqueidentifier NULL,
    [day19] uniqueidentifier NULL,
    [day20] uniqueidentifier NULL,
    [day21] uniqueidentifier NULL,
    [day22] uniqueidentifier NULL,
    [day23] uniqueidentifier NULL,
    [day24] uniqueidentifier NULL,
    [day25] uniqueidentifier NULL,
    [day26] uniqueidentifier NULL,
    [day27] uniqueidentifier NULL,
    [day28] uniqueidentifier NULL,
    [day29] uniqueidentifier NULL,
    [day30] uniqueidentifier NULL,
    [day31] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Moviments] (
    [idMoviments] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [movimentType] uniqueidentifier NULL,
    [idMovimentsDirection] uniqueidentifier NULL,
    [device] uniqueidentifier NULL,
    [date] datetime NULL,
    [deletedAt] datetime NULL,
    [isAccessMoviment] bit NULL,
    [idZones] uniqueidentifier NULL,
    [justification] nvarchar(255) NULL,
    [workCode] nvarchar(255) NULL,
    [isTimeMoviment] bit NULL,
    [ignored] bit NULL,
    [approved] bit NULL,
    [approvedBySuperior] bit NULL
);
GO

CREATE TABLE [MovimentsDirection] (
    [idMovimentsDirection] uniqueidentifier NOT NULL PRIMARY KEY,
    [nameMovimentsDirection] nvarchar(255) NULL
);
GO

CREATE TABLE [MovimentsType] (
    [idMovimentsType] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [MovimentsVisitors] (
    [idMovimentsVisitors] uniqueidentifier NOT NULL PRIMARY KEY,
    [idVisitors] uniqueidentifier NULL,
    [device] uniqueidentifier NULL,
    [movimentType] uniqueidentifier NULL,
    [idMovimentsDirection] uniqueidentifier NULL,
    [infoString] nvarchar(255) NULL,
    [date] datetime NULL,
    [deletedAt] datetime NULL,
    [ignored] bit NULL
);
GO

CREATE TABLE [Nationality] (
    [idNationality] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Palm] (
    [idPalm] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Parameters] (
    [idParameters] uniqueidentifier NOT NULL PRIMARY KEY,
    [value] nvarchar(255) NULL,
    [defaultValue] nvarchar(255) NULL,
    [updatedAt] datetime NULL
);
GO

CREATE TABLE [Profile] (
    [idProfile] uniqueidentifier NOT NULL PRIMARY KEY,
    [deletedAt] datetime NULL,
    [name] nvarchar(255) NULL
);
GO

CREATE TABLE [ProfileMonthSchedules] (
    [idProfileMonthSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [idProfile] uniqueidentifier NULL,
    [idMonthSchedules] uniqueidentifier NULL,
    [year] int NULL,
    [month] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Reasons] (
    [idReasons] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL
);
GO

CREATE TABLE [Roles] (
    [idRoles] uniqueidentifier NOT NULL PRIMARY KEY,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Scale] (
    [idScale] uniqueidentifier NOT NULL PRIMARY KEY,
    [id_scalesServices] uniqueidentifier NULL,
    [idSchedules] uniqueidentifier NULL,
    [idEmployees] uniqueidentifier NULL,
    [date] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [ScalesServices] (
    [id_ScalesServices] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [ScalesServicesSchedules] (
    [idScalesServicesSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [id_ScalesServices] uniqueidentifier NULL,
    [idSchedules] uniqueidentifier NULL,
    [numberOfHoursCompensation] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Schedules] (
    [idSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [availableToAllDepartments] bit NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [SchedulesChanges] (
    [idSchedulesChanges] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [idScheduleBefore] uniqueidentifier NULL,
    [idScheduleAfter] uniqueidentifier NULL,
    [date] datetime NULL,
    [deletedAt] datetime NULL,
    [year] int NULL,
    [month] int NULL,
    [day] int NULL
);
GO

CREATE TABLE [SchedulesChangesRequests] (
    [idSchedulesChangesRequests] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployeesTarget1] uniqueidentifier NULL,
    [idEmployeesTarget2] uniqueidentifier NULL,
    [date] datetime NULL,
    [status] int NULL,
    [statusSuperior] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [SchedulesDepartments] (
    [idSchedulesDepartments] uniqueidentifier NOT NULL PRIMARY KEY,
    [idSchedules] uniqueidentifier NULL,
    [idDepartment] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Sectors] (
    [idSectors] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [SSElement] (
    [idSSElement] uniqueidentifier NOT NULL PRIMARY KEY,
    [idScheduleSequence] uniqueidentifier NULL,
    [idSchedule] uniqueidentifier NULL,
    [Number] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Statistics] (
    [idStatistics] uniqueidentifier NOT NULL PRIMARY KEY,
    [date] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [SyncToServer] (
    [oid] uniqueidentifier NOT NULL PRIMARY KEY,
    [query] nvarchar(max) NULL,
    [crt_at] datetime NULL,
    [upl_at] datetime NULL,
    [state] int NULL
);
GO

CREATE TABLE [TaskManagement] (
    [idTaskManagement] uniqueidentifier NOT NULL PRIMARY KEY,
    [code] nvarchar(255) NULL,
    [name] nvarchar(255) NULL,
    [idCostCenter] uniqueidentifier NULL,
    [idMachine] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TaskManagementEmployeesOrMachinesMovements] (
    [idTaskManagementEmployeesOrMachinesMovements] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [idEmployeesThatStarted] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [done] bit NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TaskManagementProduction] (
    [idTaskManagementProduction] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TimeZones] (
    [idTimeZones] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TimeZonesEmployeesSchedules] (
    [idTimeZonesEmployeesSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [idTimeZones] uniqueidentifier NULL,
    [idDevices] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [endDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TimeZonesGroupsSchedules] (
    [idTimeZonesGroupsSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [idGroups] uniqueidentifier NULL,
    [idTimeZones] uniqueidentifier NULL,
    [idDevices] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [endDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TimeZonesVisitorsSchedules] (
    [idTimeZonesVisitorsSchedules] uniqueidentifier NOT NULL PRIMARY KEY,
    [idVisitors] uniqueidentifier NULL,
    [idTimeZones] uniqueidentifier NULL,
    [idDevices] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [endDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [TrackingRequests] (
    [idTrackingRequests] uniqueidentifier NOT NULL PRIMARY KEY,
    [typeOfTracking] nvarchar(255) NULL,
    [idGeneral] uniqueidentifier NULL,
    [idEmployeesRequest] uniqueidentifier NULL,
    [idEmployeesWhoMadeTheRequest] uniqueidentifier NULL,
    [dateRequest] datetime NULL,
    [approvedRejected] nvarchar(255) NULL,
    [idEmployeesApprovedRejected] nvarchar(255) NULL,
    [dateApprovedRejected] datetime NULL,
    [deleted] nvarchar(255) NULL,
    [idEmployeesDeleted] nvarchar(255) NULL,
    [dateDeleted] datetime NULL
);
GO

CREATE TABLE [Training] (
    [idTraining] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [numberOfHours] int NULL,
    [dateTraining] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Users] (
    [idUsers] uniqueidentifier NOT NULL PRIMARY KEY,
    [username] nvarchar(255) NULL,
    [usernameAD] nvarchar(255) NULL,
    [password] nvarchar(255) NULL,
    [idEmployees] uniqueidentifier NULL,
    [idVisitors] uniqueidentifier NULL,
    [active] bit NULL,
    [deletedAt] datetime NULL,
    [name] nvarchar(255) NULL
);
GO

CREATE TABLE [UsersCostCenter] (
    [idUsersCostCenter] uniqueidentifier NOT NULL PRIMARY KEY,
    [idUsers] uniqueidentifier NULL,
    [idCostCenter] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [UsersDepartment] (
    [idUsersDepartment] uniqueidentifier NOT NULL PRIMARY KEY,
    [idUsers] uniqueidentifier NULL,
    [idDepartment] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [UsersRoles] (
    [idUsersRoles] uniqueidentifier NOT NULL PRIMARY KEY,
    [idUsers] uniqueidentifier NULL,
    [idRoles] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [UsersScales] (
    [idUsersScales] uniqueidentifier NOT NULL PRIMARY KEY,
    [idUsers] uniqueidentifier NULL,
    [id_ScalesServices] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [UsersSectors] (
    [idUsersSectors] uniqueidentifier NOT NULL PRIMARY KEY,
    [idUsers] uniqueidentifier NULL,
    [idSectors] uniqueidentifier NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Vacations] (
    [idVacations] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployees] uniqueidentifier NULL,
    [startDate] datetime NULL,
    [endDate] datetime NULL,
    [numberDays] real NULL,
    [observations] nvarchar(max) NULL,
    [approved] bit NULL,
    [typeVacation] uniqueidentifier NULL,
    [idVacationsType] uniqueidentifier NULL,
    [approvedBySuperior] bit NULL,
    [dateOfProccess] datetime NULL,
    [createdAt] datetime NULL,
    [updatedAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [VacationsResume] (
    [idVacationsResume] uniqueidentifier NOT NULL PRIMARY KEY,
    [idEmployee] uniqueidentifier NULL,
    [year] int NULL,
    [total] int NULL,
    [used] int NULL,
    [older] int NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [VisitorCardRequisition] (
    [idVisitorCardRequisition] uniqueidentifier NOT NULL PRIMARY KEY,
    [idVisitor] uniqueidentifier NULL,
    [cardNumber] nvarchar(255) NULL,
    [balance] decimal(18, 2) NULL,
    [requisitionDate] datetime NULL,
    [returnDate] datetime NULL,
    [expiringDate] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Visitors] (
    [idVisitors] uniqueidentifier NOT NULL PRIMARY KEY,
    [number] int NULL,
    [name] nvarchar(255) NULL,
    [company] nvarchar(255) NULL,
    [allowMasterAssociation] bit NULL,
    [master] bit NULL,
    [deletedAt] datetime NULL,
    [active] bit NULL
);
GO

CREATE TABLE [Warnings] (
    [idWarnings] uniqueidentifier NOT NULL PRIMARY KEY,
    [title] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [WarningsDocuments] (
    [idWarningsDocuments] uniqueidentifier NOT NULL PRIMARY KEY,
    [idWarnings] uniqueidentifier NULL,
    [documentName] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [WarningsDocumentsEmployees] (
    [idWarningsDocumentsEmployees] uniqueidentifier NOT NULL PRIMARY KEY,
    [idWarningsDocuments] uniqueidentifier NULL,
    [idEmployees] uniqueidentifier NULL,
    [download] bit NULL,
    [dateDownload] datetime NULL,
    [readed] bit NULL,
    [dateReaded] datetime NULL,
    [createdAt] datetime NULL,
    [deletedAt] datetime NULL
);
GO

CREATE TABLE [Zones] (
    [idZones] uniqueidentifier NOT NULL PRIMARY KEY,
    [name] nvarchar(255) NULL,
    [deletedAt] datetime NULL
);
GO
