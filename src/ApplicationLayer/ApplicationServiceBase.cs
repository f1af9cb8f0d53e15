/*
 * Keeps one database session per thread and hands it out through Session, opening a new one from
 * SessionHelper whenever none is cached or the cached one is no longer open.
 */
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;

namespace IncuBird.ApplicationLayer
{
    public class ApplicationServiceBase
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cached session, so the setter replaces only the
        /// calling thread's session.
        /// </summary>
        [System.ThreadStatic]
        private static DatabaseSession _Session;
        public DatabaseSession Session
        {
            get
            {
                if (_Session == null || !_Session.HibernateSession.IsOpen)
                {
                    _Session = GetSession();
                }
                return _Session;
            }
            set
            {
                _Session = value;
            }
        }

        DatabaseSession GetSession()
        {
            return SessionHelper.OpenSession();
        }
    }
}
