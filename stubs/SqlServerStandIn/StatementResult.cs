// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// One statement's outcome as run on SQLite: a buffered result set, an affected-row count or an error.
using System.Collections.Generic;

namespace SqlServerStandIn
{
    internal sealed class StatementResult
    {
        public List<string> Names { get; } = new List<string>();

        // The declared column type without "(...)", or null for an expression column.
        public List<string> DeclaredTypes { get; } = new List<string>();

        public List<object[]> Rows { get; } = new List<object[]>();

        public bool IsQuery { get; set; }

        public long Affected { get; set; }

        // TDS CurCmd of the DONE token: 0xC1 SELECT, 0xC3 INSERT, 0xC4 DELETE, 0xC5 UPDATE.
        public int Command { get; set; }

        public string Error { get; set; }
    }
}
