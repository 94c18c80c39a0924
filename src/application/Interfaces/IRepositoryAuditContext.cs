using System;

namespace track.application.Interfaces;

/// <summary>
/// Who made a change and from where; the audit writer copies these values into each AuditLog row.
/// </summary>
public interface IRepositoryAuditContext
{
    Guid IdEmployees { get; }
    string IpAddress { get; }
    string App { get; }
    string BrowserInfo { get; }
    string DeviceInfo { get; }
}
