namespace track.application.Models;

public class CrudOrderBy
{
    public string ColumnName { get; set; }
    public bool Descending { get; set; }
}
