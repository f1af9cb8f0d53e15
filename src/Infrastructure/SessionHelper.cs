/*
 * Returns a new DatabaseSession on every call, never a shared one.
 */
using NHibernate.Linq;

namespace IncuBird.Infrastructure
{
    public static class SessionHelper
    {
        public static Data.DatabaseSession OpenSession()
        {
            return new Data.DatabaseSession();
        }
    }
}
