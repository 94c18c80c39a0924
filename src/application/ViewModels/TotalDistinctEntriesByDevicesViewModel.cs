namespace track.application.ViewModels;

public class TotalDistinctEntriesByDevicesViewModel
{
    public string Name { get; set; }
    public int Total { get; set; }
}
