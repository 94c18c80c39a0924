using System.Collections.Generic;
using track.application.Enums;

namespace track.application.Models;

/// <summary>
/// One condition of a generic read: Value for the single-value operators, Values for In and
/// Between.
/// </summary>
public class CrudFilter
{
    public string ColumnName { get; set; }
    public FilterOperator Operator { get; set; }
    public object Value { get; set; }
    public IEnumerable<object> Values { get; set; }

    public static CrudFilter Equal(string columnName, object value)
    {
        return new CrudFilter { ColumnName = columnName, Operator = FilterOperator.Equal, Value = value };
    }
}
