/*
 * Answers whether a feeding email was recorded for a bird within a recent number of days.
 */
#region using directives

using System;
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;
using NHibernate.Linq;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class FeedingEmailHistoryRepository : NHibernateRepository<FeedingEmailHistory>, IFeedingEmailHistoryRepository {
    #region Constructors
    public FeedingEmailHistoryRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion

    public bool HasSentFeedingHistory(
      Bird bird,
      Int32 amountOfDays) {
      // The cutoff is the current local time minus amountOfDays, so 7 matches records created
      // after this moment seven days ago; matches are loaded and counted in memory.
      var results = Session.Query<FeedingEmailHistory>()
                       .Where(h => h.BirdId == bird.BirdId && h.CreatedDate > DateTime.Now.AddDays(-amountOfDays)).ToList();

      return results.Count > 0;
    } //HasSentFeedingHistory

  } //FeedingEmailHistoryRepository
}
