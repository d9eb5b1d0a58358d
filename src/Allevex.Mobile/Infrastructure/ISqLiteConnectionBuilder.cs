/*
 * Supplies the SQLite async connection that callers run table creation and queries on.
 */
using SQLite;

namespace Allevex.Mobile.Infrastructure
{
    public interface ISqLiteConnectionBuilder
    {
        SQLiteAsyncConnection GetAsyncConnection();
    }
}
