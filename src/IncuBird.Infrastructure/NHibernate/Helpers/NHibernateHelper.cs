#region using directives

using NHibernate;
using NHibernate.Cfg;

#endregion

namespace IncuBird.Infrastructure.NHibernate.Helpers {
  public static class NHibernateHelper {
    private static ISessionFactory _sessionFactory;

    public static ISessionFactory SessionFactory {
      get {
        if (_sessionFactory == null)
        {
          var configuration = new Configuration();
          configuration.Configure();
          configuration.AddAssembly(typeof (NHibernateHelper).Assembly);
          _sessionFactory = configuration.BuildSessionFactory();
        }

        return _sessionFactory;
      }
    }

    public static ISession OpenSession() {
      return SessionFactory.OpenSession();
    }
  }
}
