namespace track.application.ViewModels;

public class TotalDistinctEntriesByZonesViewModel
{
    public string Name { get; set; }
    public int Total { get; set; }
}
