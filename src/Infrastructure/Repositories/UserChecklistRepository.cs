/*
 * Repository for UserChecklist entities that adds no queries of its own, relying on the generic
 * NHibernate operations over the DatabaseSession passed in.
 */
#region using directives

using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;

#endregion


namespace IncuBird.Infrastructure.Repositories {
  public class UserChecklistRepository : NHibernateRepository<UserChecklist>, IUserChecklistRepository {
    #region Constructors
    public UserChecklistRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion

  } //UserChecklistRepository
}
