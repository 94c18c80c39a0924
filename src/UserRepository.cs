/*
 * Reads users, their role, and the permission and lookup lists a user may see. Rows count as live
 * only while deletedAt is NULL. Every method builds a SQL string and passes it to the injected
 * GenericRepository. Single objects come through QueryCustom plus FirstOrDefault, lists through
 * ToList, multi-table rows through QueryMultipleObjects and counts through QueryScalar. Most list
 * methods take an admin flag: admins get the whole table, while others get only rows linked to
 * them through a junction table such as UsersDepartment or UsersCostCenter. The only state held is
 * the readonly repository reference, so the methods can be called in any order.
 */
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;
using track.application.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.infrastructure.data.Repositories
{
    public class UserRepository : IUserRepository
    {
        private readonly GenericRepository _genericRepository;

        public UserRepository(GenericRepository genericRepository)
        {
            _genericRepository = genericRepository;
        }

        /// <summary>
        /// Matches only a live user whose password column equals the given value exactly, so the
        /// hash must be in the same form it was stored in. A wrong username or password yields
        /// FirstOrDefault's default value.
        /// </summary>
        public UserDto GetByCredentials(string username, string passwordHash)
        {
            var sqlGetByUsernameAndPassword = "SELECT * FROM Users WHERE deletedAt IS NULL AND password = @PasswordHash AND username = @Username";
            return _genericRepository.QueryCustom<UserDto>(sqlGetByUsernameAndPassword,
                new { PasswordHash = passwordHash, Username = username }).FirstOrDefault();
        }

        /// <summary>
        /// The one parameter is compared against both username and usernameAD, so either login name
        /// finds the user. If the two match different rows, which one comes first is not fixed,
        /// because there is no ORDER BY.
        /// </summary>
        public UserDto GetByUsername(string username)
        {
            var sqlGetByUsername = "SELECT * FROM Users WHERE deletedAt IS NULL AND (username = @Username OR usernameAD = @Username)";
            return _genericRepository.QueryCustom<UserDto>(sqlGetByUsername,
                new { Username = username }).FirstOrDefault();
        }
        /// <summary>
        /// Finds the live user linked to an employee record; an employee without a user yields the
        /// default value.
        /// </summary>
        public UserDto GetByEmployeeId(Guid employeeId)
        {
            var sqlGetByEmployeeId = "SELECT * FROM Users WHERE deletedAt IS NULL AND idEmployees = @EmployeeId";
            return _genericRepository.QueryCustom<UserDto>(sqlGetByEmployeeId,
                new { EmployeeId = employeeId }).FirstOrDefault();
        }

        /// <summary>
        /// Same lookup as GetByEmployeeId, made through the idVisitors column.
        /// </summary>
        public UserDto GetByVisitorId(Guid visitorId)
        {
            var sqlGetByVisitorId = "SELECT * FROM Users WHERE deletedAt IS NULL AND idVisitors = @VisitorId";
            return _genericRepository.QueryCustom<UserDto>(sqlGetByVisitorId,
                new { VisitorId = visitorId }).FirstOrDefault();
        }

        /// <summary>
        /// Reads the user's role through UsersRoles and skips deleted roles and deleted links. Only
        /// the first row is kept, so for a user with several live roles the one returned is not
        /// fixed. A user with no role yields the default value.
        /// </summary>
        public RoleDto GetRoleByUserDto(Guid idUsers)
        {
            var sqlGetRoleByUserDto = @"
                SET DATEFORMAT ymd;
                SELECT r.*
                FROM Roles AS r
                INNER JOIN UsersRoles AS ur ON ur.idRoles = r.idRoles
                WHERE r.deletedAt IS NULL
                  AND ur.deletedAt IS NULL
                  AND ur.idUsers = @IdUsers";

            return _genericRepository.QueryCustom<RoleDto>(sqlGetRoleByUserDto, new { IdUsers = idUsers }).FirstOrDefault();
        }

        public List<FunctionDto> GetFunctionListDto(Guid idRoles)
        {
            string sqlGetFunctionListDto;
            object queryParams = null;

            // The admin role is not resolved through FunctionsRoles. It receives every live
            // function except those whose names match the four excluded patterns, sorted by name.
            // This query needs no parameters, so queryParams stays null.
            if (idRoles == AppIdentifiers.idRolesAdmin)
            {
                sqlGetFunctionListDto = @"
                    SET DATEFORMAT ymd;
                    SELECT *
                    FROM Functions
                    WHERE deletedAt IS NULL
                      AND name NOT LIKE 'APP access%'
                      AND name NOT LIKE 'Funcionário'
                      AND name NOT LIKE 'Gestor'
                      AND name NOT LIKE 'Total'
                    ORDER BY Name";
            }
            else
            {
                // Other roles get only the functions linked to them in FunctionsRoles, with both
                // the link and the function live; this list has no ORDER BY.
                sqlGetFunctionListDto = @"
                    SET DATEFORMAT ymd;
                    SELECT f.*
                    FROM FunctionsRoles AS fr
                    INNER JOIN Functions AS f ON fr.idFunctions = f.idFunctions
                    WHERE fr.deletedAt IS NULL
                      AND f.deletedAt IS NULL
                      AND fr.idRoles = @IdRoles";
                queryParams = new { IdRoles = idRoles };
            }

            return _genericRepository.QueryCustom<FunctionDto>(sqlGetFunctionListDto, queryParams).ToList();
        }

        public List<DepartmentDto> GetDepartmentListDtoByUser(Guid idUsers, bool isAdmin)
        {
            string sqlGetDepartmentListDtoByUser;

            // With isAdmin true, idUsers is ignored and every live department is returned, ordered
            // by name.
            if (isAdmin)
            {
                sqlGetDepartmentListDtoByUser = @"
                    SELECT *
                    FROM Department
                    WHERE deletedAt IS NULL
                    ORDER BY name";
            }
            else
            {
                // Otherwise only departments linked to the user through a live UsersDepartment row
                // are returned. The Guid is written into the SQL text in quotes, which is why no
                // parameter object is passed below.
                sqlGetDepartmentListDtoByUser = $@"
                    SELECT d.*
                    FROM Department d
                    JOIN UsersDepartment ud ON d.idDepartment = ud.idDepartment
                    WHERE d.deletedAt IS NULL AND ud.deletedAt IS NULL AND ud.idUsers = '{idUsers}'
                    ORDER BY d.name";
            }

            return _genericRepository.QueryCustom<DepartmentDto>(sqlGetDepartmentListDtoByUser, null).ToList();
        }

        public List<CostCenterDto> GetCostCenterListDtoByUser(Guid idUsers, bool isAdmin)
        {
            string sqlGetCostCenterListDtoByUser;

            // Mirrors GetDepartmentListDtoByUser: admins get every live cost centre, others only
            // those linked through live UsersCostCenter rows.
            if (isAdmin)
            {
                sqlGetCostCenterListDtoByUser = @"
                    SELECT *
                    FROM CostCenter
                    WHERE deletedAt IS NULL
                    ORDER BY name";
            }
            else
            {
                sqlGetCostCenterListDtoByUser = $@"
                    SELECT cc.*
                    FROM CostCenter cc
                    JOIN UsersCostCenter ucc ON cc.idCostCenter = ucc.idCostCenter
                    WHERE cc.deletedAt IS NULL AND ucc.deletedAt IS NULL AND ucc.idUsers = '{idUsers}'
                    ORDER BY cc.name";
            }

            return _genericRepository.QueryCustom<CostCenterDto>(sqlGetCostCenterListDtoByUser, null).ToList();
        }

        /// <summary>
        /// There is no admin case here, unlike the department and cost centre lists. Every caller
        /// gets only the sectors linked through live UsersSectors rows, sorted by name.
        /// </summary>
        public List<SectorDto> GetSectorListDtoByUser(Guid idUsers)
        {
            var sqlGetSectorListDtoByUser = $@"
                SET DATEFORMAT ymd;
                SELECT s.*
                FROM Sectors AS s
                JOIN UsersSectors AS us ON s.idSectors = us.idSectors
                WHERE s.deletedAt IS NULL AND us.deletedAt IS NULL AND us.idUsers = '{idUsers}'
                ORDER BY s.name";

            return _genericRepository.QueryCustom<SectorDto>(sqlGetSectorListDtoByUser, null).ToList();
        }

        public List<TaskManagementDto> GetTaskManagementListDtoByUser(Guid idUsers, bool isAdmin)
        {
            var additionalCondition = "";

            // Non-admins are limited to tasks in their own cost centres, which takes an extra
            // query first. Admins keep additionalCondition empty and see every task.
            if (!isAdmin)
            {
                var sqlCostCenterList = @"SELECT cc.*
                      FROM CostCenter cc
                      INNER JOIN UsersCostCenter ucc ON ucc.idCostCenter = cc.idCostCenter
                      WHERE cc.deletedAt IS NULL 
                        AND ucc.deletedAt IS NULL 
                        AND ucc.idUsers = @IdUsers";

                var costCenterList = _genericRepository.QueryCustom<CostCenterDto>(sqlCostCenterList,
                    new { IdUsers = idUsers }).ToList();

                if (costCenterList.Count > 0)
                {
                    // Example: two linked cost centres A and B give the clause AND tm.idCostCenter
                    // IN ('A', 'B').
                    var buildIdCostCenterList = string.Join(", ",
                        costCenterList.Select(cc => $"'{cc.IdCostCenter}'"));

                    additionalCondition = $"AND tm.idCostCenter IN ({buildIdCostCenterList})";
                }
                else
                {
                    // A user with no linked cost centre does not get an empty IN list, which SQL
                    // Server rejects. Instead the filter falls back to the single cost centre in
                    // AppIdentifiers.idCostCenter.
                    additionalCondition = $"AND tm.idCostCenter = '{AppIdentifiers.idCostCenter}'";
                }
            }

            // Only tasks without a machine are listed, ordered by code; the condition built above
            // is spliced in after those filters.
            var sqlTaskManagement = $@"
                SET DATEFORMAT ymd;
                SELECT tm.*
                FROM TaskManagement tm
                WHERE tm.deletedAt IS NULL 
                  AND tm.idMachine IS NULL 
                  {additionalCondition}
                ORDER BY tm.code";

            return _genericRepository.QueryCustom<TaskManagementDto>(sqlTaskManagement, null).ToList();
        }

        public List<EmployeeAggregateDto> GetEmployeeListDtoByUser(Guid idUsers, bool isAdmin, bool onlyIsData,
            Guid idEmployees)
        {
            var additionalConditionByUser = "";

            // A query de admin e hierarquia já filtram por tipo 0/3/4.
            // Quando é apenas registro do próprio usuário, ele deve aparecer
            // independentemente do tipo para conseguir exibir o próprio registro.
            if (isAdmin)
            {
                // Admins see every employee of approval type 0, 3 or 4, except the one fixed in
                // AppIdentifiers.idEmployee.
                additionalConditionByUser = $"AND e.typeOfApproval IN (0, 3, 4) AND e.idEmployees <> '{AppIdentifiers.idEmployee}'";
            }
            else if (onlyIsData)
            {
                // onlyIsData is checked only when isAdmin is false, and the result is at most the
                // one employee given by idEmployees.
                additionalConditionByUser = $"AND e.idEmployees = '{idEmployees}'";
            }
            else
            {
                // The hierarchy view combines three sources: employees in any department linked to
                // the user, employees whose live EmployeeSuperior row names idEmployees as
                // superior, and that employee itself. idUsers and idEmployees serve different
                // tests here, so both must be passed.
                additionalConditionByUser = $@"AND e.typeOfApproval IN (0, 3, 4)
                    AND (
                        e.idDepartment IN (SELECT idDepartment FROM UsersDepartment WHERE deletedAt IS NULL AND idUsers = '{idUsers}')
                        OR e.idEmployees IN (SELECT idEmployees FROM EmployeeSuperior WHERE deletedAt IS NULL AND idEmployeesSuperior = '{idEmployees}')
                        OR e.idEmployees = '{idEmployees}'
                    ) ";
            }

            // The OUTER APPLY picks at most one profile per employee. It must be live, and its
            // dataInit to dataEnd range, bounds included, must contain the current time. If
            // several profiles overlap, TOP 1 has no ORDER BY, so the pick is not fixed. The inner
            // joins on Department and City drop employees without a matching row, while the LEFT
            // JOIN keeps employees without a current profile.
            string sqlGetEmployeeListDtoByUser = $@"
                SET DATEFORMAT ymd;
                SELECT e.*, '' AS Split1, d.*, '' AS Split2, c.*, '' AS Split3, p.*
                FROM Employees e
                INNER JOIN Department d ON e.idDepartment = d.idDepartment
                INNER JOIN City c ON e.city = c.idCity
                OUTER APPLY (
                    SELECT TOP 1 ep.idProfile
                    FROM EmployeeProfile ep
                    WHERE ep.deletedAt IS NULL 
                      AND ep.idEmployee = e.idEmployees
                      AND '{DateTimeHelper.DateTimeNowToString()}' BETWEEN ep.dataInit AND ep.dataEnd
                      AND EXISTS (SELECT 1 FROM Profile p2 WHERE p2.idProfile = ep.idProfile AND p2.deletedAt IS NULL)
                ) ep
                LEFT JOIN Profile p ON p.idProfile = ep.idProfile AND p.deletedAt IS NULL

                WHERE e.deletedAt IS NULL {additionalConditionByUser}
                ORDER BY e.number;";

            // The empty Split1 to Split3 columns sit between the column sets of e, d, c and p.
            // Their names are passed as the last argument, so each segment of a row maps, in
            // order, to the four types listed here.
            return _genericRepository.QueryMultipleObjects<EmployeeAggregateDto>(
                sqlGetEmployeeListDtoByUser,
                new Type[] { typeof(EmployeeDto), typeof(DepartmentDto), typeof(CityDto), typeof(ProfileDto) },
                objects =>
                {
                    var employee = (EmployeeDto)objects[0];
                    var department = (DepartmentDto)objects[1];
                    var city = (CityDto)objects[2];
                    // An employee with no current profile comes through the LEFT JOIN with a null
                    // profile. It is replaced by an empty ProfileDto, so Profile on the aggregate
                    // is never null.
                    var profile = (ProfileDto)objects[3] ?? new ProfileDto();

                    return new EmployeeAggregateDto
                    {
                        Employee = employee,
                        Department = department,
                        City = city,
                        Profile = profile
                    };
                },
                null,
                "Split1,Split2,Split3").ToList();
        }

        public List<UserWithRoleDto> GetUserWithRoleListDto()
        {
            // Returns one entry per live user and role pair, so a user with two live roles appears
            // twice. Users without a live role are left out, because both joins are inner.
            var sqlGetUserWithRoleListDto = @"
                SET DATEFORMAT ymd;
                SELECT u.*, '' AS Split1, r.*
                FROM Users u
                JOIN UsersRoles ur ON u.idUsers = ur.idUsers
                JOIN Roles r ON ur.idRoles = r.idRoles
                WHERE u.deletedAt IS NULL AND ur.deletedAt IS NULL AND r.deletedAt IS NULL ";

            // Split1 marks where the Users columns end and the Roles columns begin.
            return _genericRepository.QueryMultipleObjects<UserWithRoleDto>(sqlGetUserWithRoleListDto,
                new Type[] { typeof(UserDto), typeof(RoleDto) },
                objects =>
                {
                    var user = (UserDto)objects[0];
                    var role = (RoleDto)objects[1];

                    return new UserWithRoleDto
                    {
                        User = user,
                        Role = role
                    };
                },
                null,
                "Split1").ToList();
        }

        public int GetUsersCount()
        {
            // Counts only active users whose employee row is live, enabled and of approval type 0,
            // 3 or 4, the same types the employee list uses. Users without an employee record are
            // not counted, because of the inner join.
            var sqlGetUsersCount = @"SET DATEFORMAT ymd
            SELECT COUNT(*)
            FROM Users as u
            JOIN Employees as e ON e.idEmployees = u.idEmployees
            WHERE  u.deletedAt IS NULL AND e.deletedAt IS NULL AND u.active = 1 
                AND e.enable = 'True' AND e.typeOfApproval IN (0, 3, 4) ";

            // A null scalar becomes 0 through GetValueOrDefault.
            return _genericRepository.QueryScalar<int?>(sqlGetUsersCount, null).GetValueOrDefault();
        }
    }
}
