/*
 * Repository for UserChecklistItemTemplate entities that adds no queries of its own, relying on
 * the generic NHibernate get, list, save, update and delete operations over the given
 * DatabaseSession.
 */
#region using directives

using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class UserChecklistItemTemplateRepository : NHibernateRepository<UserChecklistItemTemplate>, IUserChecklistItemTemplateRepository {
    #region Constructors
    public UserChecklistItemTemplateRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion

  } //UserChecklistItemTemplateRepository
}
