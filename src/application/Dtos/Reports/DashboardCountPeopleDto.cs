using System;

namespace track.application.Dtos.Reports;

public class DashboardCountPeopleDto
{
    public Guid IdCountPeople { get; set; }
    public Guid IdDevices { get; set; }
    public Guid IdAccessZones { get; set; }
    public int EntryValue { get; set; }
    public int ExitValue { get; set; }
    public DateTime RegisterDate { get; set; }
    public int NumberEntryExit { get; set; }
    public string Device { get; set; }
    public int MovimentTypeImg { get; set; }
    public string Zone { get; set; }
}
