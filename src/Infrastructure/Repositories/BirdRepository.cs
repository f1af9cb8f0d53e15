/*
 * Runs bird queries through NHibernate: all birds or only available ones, both sorted by ring
 * number, a ring-number existence check, lookups by ring number or id, and a count of available
 * birds in one incubator.
 */
#region using directives

using System.Collections.Generic;
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;
using NHibernate.Linq;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class BirdRepository : NHibernateRepository<Bird>, IBirdRepository {
    #region Constructors
    public BirdRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion

    #region Public Methods
    public IList<Bird> GetAllBirds() {
      // Ring numbers are strings, so the sort compares them as text, not as numbers.
      return Session
                    .Query<Bird>()
                    .OrderBy(b => b.RingNumber)
                    .ToList();
    }

    public IList<Bird> GetActiveBirds() {
      return Session
                    .Query<Bird>()
                    .Where(b => b.Status == BirdStatusEnum.Available)
                    .OrderBy(b => b.RingNumber)
                    .ToList();
    }

    /// <summary>
    /// Does the ring number exists.
    /// </summary>
    public bool DoesRingNumberExists(
      string ringNumber) {
      // Take(1) limits the query to one row, so a ring number shared by several birds still yields
      // true instead of an exception.
      var bird = Session.QueryOver<Bird>()
                   .Where(b => b.RingNumber == ringNumber)
                   .Take(1)
                   .SingleOrDefault();

      return bird != null;
    } //DoesRingNumberExists

    /// <summary>
    /// Gets the total bird count.
    /// </summary>
    /// <param name="incubatorId">The incubator id.</param>
    public int GetTotalBirdCountInIncubator(
      int incubatorId) {
      // Only birds with status Available are counted; the count is computed by the database.
      return Session.QueryOver<Bird>()
                        .Where(b => b.IncubatorId == incubatorId && b.Status == BirdStatusEnum.Available)
                        .RowCount();
    } //GetTotalBirdCountInIncubator

    /// <summary>
    /// Gets the bird by ring number.
    /// </summary>
    /// <param name="ringNumber">The ring number.</param>
    public Bird GetBirdByRingNumber(
      string ringNumber) {
      // Without a row limit, SingleOrDefault throws if two birds share the ring number and returns
      // null if none has it.
      return Session.QueryOver<Bird>()
                   .Where(b => b.RingNumber == ringNumber)
                   .SingleOrDefault();
    } //GetBirdByRingNumber

    public Bird GetBirdById(
      int birdId) {
      // Returns null when no bird has the id.
      return Session.QueryOver<Bird>()
                   .Where(b => b.BirdId == birdId)
                   .SingleOrDefault();
    }
    #endregion

  } //BirdRepository
}
