/*
 * Time sheet entry repository that adds one NHibernate LINQ query for a user's latest unfinished
 * entry.
 */
using System;
using System.Linq;
using IncuBird.Domain.Model;
using NHibernate.Linq;

namespace IncuBird.Infrastructure.Repositories
{
    public class TimeSheetEntryRepository : NHibernate.NHibernateRepository<IncuBird.Domain.Model.TimeSheetEntry>, ITimeSheetEntryRepository
    {
        public TimeSheetEntryRepository(Data.DatabaseSession session) : base(session) { }

        public IncuBird.Domain.Model.TimeSheetEntry GetOpenTimeSheetEntryForLastDay(SystemUser user)
        {
            // The window is the last 24 hours of local time, not the calendar day: at 10:00, an
            // entry started at 11:00 the previous day qualifies and one started at 09:00 does not.
            var yesterDay = DateTime.Now.AddHours(-24);

            // Among entries with no end time, the highest TimeSheetEntryId wins, and the result is
            // null when none match.
            return Session.Query<IncuBird.Domain.Model.TimeSheetEntry>().Where(t =>
                t.UserId == user.UserId && 
                t.StartTime > yesterDay &&
                t.EndTime == null
                ).OrderByDescending(s => s.TimeSheetEntryId).FirstOrDefault();
        }
    }
}
