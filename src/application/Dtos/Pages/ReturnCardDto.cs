using System;

namespace track.application.Dtos.Pages;

public class ReturnCardDto
{
    public Guid IdVisitor { get; set; }
    public Guid IdVisitorCardRequisition { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string Company { get; set; }
    public bool AllowMasterAssociation { get; set; }
    public bool Master { get; set; }
    public string CardNumber { get; set; }
    public decimal Balance { get; set; }
    public DateTime RequisitionDate { get; set; }
    public DateTime ReturnDate { get; set; }
    public DateTime ExpiringDate { get; set; }
}
