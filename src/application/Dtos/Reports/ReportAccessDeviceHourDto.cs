using System;

namespace track.application.Dtos.Reports;

public class ReportAccessDeviceHourDto
{
    public Guid IdDevice { get; set; }
    public string DeviceName { get; set; }
    public DateTime Day { get; set; }
    public int Hour00 { get; set; }
    public int Hour01 { get; set; }
    public int Hour02 { get; set; }
    public int Hour03 { get; set; }
    public int Hour04 { get; set; }
    public int Hour05 { get; set; }
    public int Hour06 { get; set; }
    public int Hour07 { get; set; }
    public int Hour08 { get; set; }
    public int Hour09 { get; set; }
    public int Hour10 { get; set; }
    public int Hour11 { get; set; }
    public int Hour12 { get; set; }
    public int Hour13 { get; set; }
    public int Hour14 { get; set; }
    public int Hour15 { get; set; }
    public int Hour16 { get; set; }
    public int Hour17 { get; set; }
    public int Hour18 { get; set; }
    public int Hour19 { get; set; }
    public int Hour20 { get; set; }
    public int Hour21 { get; set; }
    public int Hour22 { get; set; }
    public int Hour23 { get; set; }
    public int TotalDay { get; set; }
}
