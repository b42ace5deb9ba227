/*
 * Contracts for data that supplies its own insert, update and delete SQL, and for an owner with a
 * UID and handlers for new, updated and removed data.
 */
namespace DaldeDor
{
    public interface ISqlData
    {
        string GetSqlInsert();
        string GetSqlUpdate();
        string GetSqlDelete();
    }

    public interface ISqlDataOwner
    {
        int GetUID();
        void OnDataNew(ISqlData data);
        void OnDataUpdate(ISqlData data);
        void OnDataRemove(ISqlData data);
    }
}
