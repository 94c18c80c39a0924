/*
 * Exercises VisitorRepository's card lookup, navigation by visitor number and maximum number
 * against the ReadSideSeed visitors, through one repository per test.
 */
using System;
using track.infrastructure.data.Repositories;
using Xunit;
using static track.infrastructure.data.Tests.ReadSideSeed;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class VisitorRepositoryTests
{
    private readonly VisitorRepository repository;

    public VisitorRepositoryTests(DatabaseFixture fixture)
    {
        repository = new VisitorRepository(fixture.NewRepository());
    }

    [Fact]
    public void UnreturnedCardByNumberWithSpacesAndLineBreak()
    {
        // The input " 50\r\n05 " matches card "5005", so spaces and the CRLF in the number are
        // ignored.
        var card = Assert.Single(repository.GetVisitorUnreturnedCard(" 50\r\n05 "));
        Assert.Equal((VisitorA, Id(37, 1), 5000001, "Vis5 A", "Co5", true), (card.IdVisitor, card.IdVisitorCardRequisition, card.Number, card.Name, card.Company, card.AllowMasterAssociation));
        // An unreturned card reports a ReturnDate of 1900-01-01.
        Assert.Equal(("5005", 2.50m, new DateTime(2030, 5, 10, 8, 0, 0), new DateTime(1900, 1, 1)), (card.CardNumber, card.Balance, card.RequisitionDate, card.ReturnDate));
    }

    [Fact]
    public void NextAndPreviousVisitorsEndInNull()
    {
        Assert.Equal(VisitorB, repository.GetNextVisitorId(5000001));
        Assert.Equal(VisitorA, repository.GetPreviousVisitorId(5000002));
        // int.MaxValue and int.MinValue have no visitor beyond them, so both directions return
        // null.
        Assert.Null(repository.GetNextVisitorId(int.MaxValue));
        Assert.Null(repository.GetPreviousVisitorId(int.MinValue));
    }

    [Fact]
    public void MaxVisitorNumberComesFromVisitors()
    {
        // 5000002 is VisitorB's number.
        Assert.Equal(5000002, repository.GetMaxVisitorNumber());
    }
}
