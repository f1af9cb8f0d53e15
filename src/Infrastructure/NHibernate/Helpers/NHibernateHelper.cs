/*
 * Builds a single process-wide NHibernate session factory lazily on first access and opens new
 * sessions from it.
 */
#region using directives

using NHibernate;
using NHibernate.Cfg;

#endregion

namespace IncuBird.Infrastructure.NHibernate.Helpers {
  public static class NHibernateHelper {
    private static ISessionFactory _sessionFactory;
    private static readonly object _sessionFactoryLock = new object();

    public static ISessionFactory SessionFactory {
      get {
        // The lock keeps two threads that arrive together from each building a factory; later
        // calls take the lock and skip the build.
        lock (_sessionFactoryLock) {
          if (_sessionFactory == null)
          {
            var configuration = new Configuration();
            configuration.Configure();
            // Adds the mappings embedded in this same assembly.
            configuration.AddAssembly(typeof (NHibernateHelper).Assembly);
            _sessionFactory = configuration.BuildSessionFactory();
          }
        }

        return _sessionFactory;
      }
    }

    public static ISession OpenSession() {
      return SessionFactory.OpenSession();
    }
  }
}
