using System;
using System.Collections.Generic;
using System.Data;

namespace track.application.Interfaces;

public interface IRepositoryAuditWriter
{
    void WriteInsert(IDbConnection connection, string tableName, Guid recordId, object entity, IRepositoryAuditContext? auditContext);
    void WriteUpdate(IDbConnection connection, string tableName, Guid recordId, Dictionary<string, object[]> differences, IRepositoryAuditContext? auditContext);
    void WriteDelete(IDbConnection connection, string tableName, Guid recordId, object oldEntity, IRepositoryAuditContext? auditContext);
}
