/*
 * Adds a check on feeding history for a Bird, taking an int amountOfDays, to the generic
 * repository.
 */
using IncuBird.Infrastructure.Repositories;
using IncuBird.Domain.Model;

namespace IncuBird.Infrastructure.Repositories
{
    public interface IFeedingEmailHistoryRepository : IRepository<IncuBird.Domain.Model.FeedingEmailHistory>
    {
        bool HasSentFeedingHistory(Bird bird, int amountOfDays);
    }
    
}
