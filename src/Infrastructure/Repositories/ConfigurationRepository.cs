/*
 * Reads one SystemParameter by its key through an NHibernate LINQ query.
 */
#region using directives

using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;
using NHibernate.Linq;


#endregion


namespace IncuBird.Infrastructure.Repositories {
  public class ConfigurationRepository : NHibernateRepository<SystemParameter>, IConfigurationRepository {
    #region Constructors

    public ConfigurationRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion

    #region Public Methods
    public SystemParameter GetSystemParameter(string key) {
      // Returns null when no parameter has the key; with several matches, one is returned with no
      // defined ordering.
      return Session.Query<SystemParameter>().FirstOrDefault(p => p.ParameterKey == key);
    }
    #endregion

  } //ConfigurationRepository
}
