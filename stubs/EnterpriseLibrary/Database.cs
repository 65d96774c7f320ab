// Stand-in for the Enterprise Library data block, which no registry here serves: the types that
// Program names, with no members, since none is called.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public abstract class Database
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
    }
}
