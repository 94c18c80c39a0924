/*
 * Exercises UserRepository against the shared "database" collection, checking its results against
 * the ReadSideSeed constants. xUnit builds a new instance of the class for each test, so every
 * test gets a fresh UserRepository wrapped around fixture.NewRepository(). The database can hold
 * rows beyond this seed, so the list checks either pass results through Mine before comparing or,
 * as in the count test, compare against a value read first. Most tests only read; the last one
 * inserts users.
 */
using System;
using System.Linq;
using track.domain;
using track.infrastructure.data.Repositories;
using Xunit;
using static track.infrastructure.data.Tests.ReadSideSeed;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class UserRepositoryTests
{
    private readonly DatabaseFixture fixture;
    private readonly UserRepository repository;

    public UserRepositoryTests(DatabaseFixture fixture)
    {
        this.fixture = fixture;
        repository = new UserRepository(fixture.NewRepository());
    }

    [Fact]
    public void SignInLookupsFindTheActiveUser()
    {
        Assert.Equal(UserAna, repository.GetByCredentials("ana5", "hash5").IdUsers);
        // The same username with a different hash must return null rather than the user.
        Assert.Null(repository.GetByCredentials("ana5", "hash6"));
        // A lookup by the short username returns a user whose UsernameAD differs, and the next
        // line finds the same user by that AD name, so both names resolve.
        Assert.Equal("corp5.ana", repository.GetByUsername("ana5").UsernameAD);
        Assert.Equal(UserAna, repository.GetByUsername("corp5.ana").IdUsers);
        Assert.Equal(UserAna, repository.GetByEmployeeId(EmpBoss).IdUsers);
        Assert.Equal(UserVisitor, repository.GetByVisitorId(VisitorA).IdUsers);
    }

    [Fact]
    public void RoleAndFunctionsOfAdminOrOtherRole()
    {
        Assert.Equal(Role, repository.GetRoleByUserDto(UserAna).IdRoles);
        // The admin role id gets the full function list, narrowed here to this seed's functions in
        // the order shown.
        var admin = repository.GetFunctionListDto(AppIdentifiers.idRolesAdmin);
        Assert.Equal(["Gestor 5", "Ver 5"], admin.Where(f => Mine(f.IdFunctions)).Select(f => f.Name));
        Assert.Equal(Id(4, 1), Assert.Single(repository.GetFunctionListDto(Role)).IdFunctions);
    }

    [Fact]
    public void DepartmentsCostCentresSectorsForAdminOrLinked()
    {
        // With the flag true, departments come back whether or not they are linked to the user;
        // with it false, only the single linked department returns.
        Assert.Equal([DeptA, DeptB], repository.GetDepartmentListDtoByUser(UserAna, true).Select(d => d.IdDepartment).Where(Mine));
        Assert.Equal(["Armazém", "Óptica", "Produção", "Qualidade"], repository.GetDepartmentListDtoByUser(UserAna, true).Where(d => d.IdDepartment.ToString().StartsWith('a')).Select(d => d.Name));
        Assert.Equal("Dept5 A", Assert.Single(repository.GetDepartmentListDtoByUser(UserAna, false)).Name);
        Assert.Equal([Id(8, 1), Id(8, 2)], repository.GetCostCenterListDtoByUser(UserAna, true).Select(c => c.IdCostCenter).Where(Mine));
        Assert.Equal("CC5 A", Assert.Single(repository.GetCostCenterListDtoByUser(UserAna, false)).Name);
        Assert.Equal("Sector5", Assert.Single(repository.GetSectorListDtoByUser(UserAna)).Name);
    }

    [Fact]
    public void TasksOfAdminCostCentresOrDefaultCentre()
    {
        // The admin flag returns the seeded tasks with these three codes in this order.
        Assert.Equal(["5-A", "5-B", "5-D"], repository.GetTaskManagementListDtoByUser(UserAna, true).Where(t => Mine(t.IdTaskManagement)).Select(t => t.Code));
        Assert.Equal(Id(12, 1), Assert.Single(repository.GetTaskManagementListDtoByUser(UserAna, false)).IdTaskManagement);
        // A visitor user without the admin flag still gets a task, which the test name ties to a
        // default centre.
        Assert.Equal([Id(12, 4)], repository.GetTaskManagementListDtoByUser(UserVisitor, false).Select(t => t.IdTaskManagement).Where(Mine));
    }

    [Fact]
    public void EmployeesOfAdminOwnRowOrHierarchy()
    {
        var admin = repository.GetEmployeeListDtoByUser(UserAna, true, false, EmpBoss).Select(e => e.Employee.IdEmployees);
        // The filter admits AppIdentifiers.idEmployee, but the expected list does not contain it,
        // so this asserts that id is absent. EmpType1 is absent from the admin result too.
        Assert.Equal([EmpBoss, EmpDept, EmpSub], admin.Where(id => Mine(id) || id == AppIdentifiers.idEmployee));
        // With the third flag true, the result is just EmpType1.
        Assert.Equal(EmpType1, Assert.Single(repository.GetEmployeeListDtoByUser(UserAna, false, true, EmpType1)).Employee.IdEmployees);

        var hierarchy = repository.GetEmployeeListDtoByUser(UserAna, false, false, EmpBoss);
        Assert.Equal([EmpBoss, EmpDept, EmpSub], hierarchy.Select(e => e.Employee.IdEmployees));
        // The second hierarchy row carries its department, city and profile.
        Assert.Equal(("Dept5 A", "Lisbon", "Profile5"), (hierarchy[1].Department.Name, hierarchy[1].City.Name, hierarchy[1].Profile.Name));
        // The third row has no profile. It comes back as an object with an empty id, not null, so
        // reading IdProfile does not throw.
        Assert.Equal(Guid.Empty, hierarchy[2].Profile.IdProfile);
    }

    [Fact]
    public void UsersWithRoles()
    {
        // Assert.Single with a predicate requires exactly one pair for UserAna.
        var pair = Assert.Single(repository.GetUserWithRoleListDto(), p => p.User.IdUsers == UserAna);
        Assert.Equal(("ana5", Role), (pair.User.Username, pair.Role.IdRoles));
    }

    [Fact]
    public void UsersCountTakesActiveUsersOfEnabledTypes034()
    {
        // The count is read first, so the check holds whatever other rows exist.
        var before = repository.GetUsersCount();
        // Adds three users: an active one on EmpSub, an active one on EmpType1 and an inactive one
        // on EmpSub. Only one of them is expected to count, so the inactive row and one of the two
        // employee types are excluded.
        fixture.NewRepository().ExecuteCustom("INSERT INTO Users (idUsers, idEmployees, active) VALUES (@A, @Other, 1), (@B, @Type1, 1), (@C, @Other, 0)",
            new { A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid(), Other = EmpSub, Type1 = EmpType1 });
        Assert.Equal(before + 1, repository.GetUsersCount());
    }
}
