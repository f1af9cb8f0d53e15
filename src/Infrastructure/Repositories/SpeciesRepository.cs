/*
 * Repository for BirdSpecies entities that adds nothing to the generic NHibernate operations and
 * uses the DatabaseSession passed to its constructor.
 */
#region using directives

using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class SpeciesRepository : NHibernateRepository<BirdSpecies>, ISpeciesRepository {
    #region Constructors
    public SpeciesRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion
  } //SpeciesRepository
}
