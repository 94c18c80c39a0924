namespace track.application.Enums;

public enum FilterOperator
{
    Equal,
    Like,
    In,
    Between,
    GreaterThan,
    GreaterThanOrEqual,
    LessThan,
    LessThanOrEqual,
    IsNull,
    IsNotNull
}
