/*
 * Repository for Feeding entities that adds nothing to the generic NHibernate operations and works
 * on the DatabaseSession given at construction.
 */
#region using directives

using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;

#endregion


namespace IncuBird.Infrastructure.Repositories {
  public class FeedingRepository : NHibernateRepository<Feeding>, IFeedingRepository {
    #region Constructors
    public FeedingRepository(
            DatabaseSession session) : base(session) {
    }
    #endregion

  } //FeedingRepository
}
