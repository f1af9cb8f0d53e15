/*
 * Repository for BirdSubSpecies entities that adds nothing to the generic NHibernate operations
 * and uses the DatabaseSession passed to its constructor.
 */
#region using directives

using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class SubSpeciesRepository : NHibernateRepository<BirdSubSpecies>, ISubSpeciesRepository {
    #region Constructors
    public SubSpeciesRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion
  } //SubSpeciesRepository
}
