using System;

namespace track.domain.Entities;

public class AuditLogDto
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid IdEmployees { get; set; }
    public string App { get; set; }
    public string IpAddress { get; set; }
    public string TableName { get; set; }
    public Guid RecordId { get; set; }
    public string Action { get; set; }
    public DateTime ActionDate { get; set; }
    public string OldValues { get; set; }
    public string NewValues { get; set; }
    public string OperationType { get; set; }
    public string OperationResult { get; set; }
    public string PageName { get; set; }
    public string Browser { get; set; }
    public string Device { get; set; }
    public string SearchCriteria { get; set; }
    public string SearchResults { get; set; }
}
