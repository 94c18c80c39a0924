namespace track.application.Interfaces;

public interface IRepositoryCloudSyncWriter
{
    void EnqueueIfEnabled(string sql, object parameters, bool sendToCloud, string connectionString);
}
