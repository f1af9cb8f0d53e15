/*
 * Adds a lookup of a user's open time sheet entry to the generic repository.
 */
using IncuBird.Domain.Model;
namespace IncuBird.Infrastructure.Repositories
{
    public interface ITimeSheetEntryRepository : IRepository<TimeSheetEntry>
    {
        TimeSheetEntry GetOpenTimeSheetEntryForLastDay(SystemUser user);
    }
}
