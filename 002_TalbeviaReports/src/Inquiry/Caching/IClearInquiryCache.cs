/*
 * Contract taking a caller-supplied SQLite connection and an inquiry name to clear that inquiry's
 * cache; it returns nothing.
 */
using SQLite;

namespace Talbevia.Reports.Inquiry.Caching
{
    public interface IClearInquiryCache
    {
        void ClearInquiryCache(SQLiteConnection db, string giName);
    }
}
