/*
 * UserAttendanceDay repository with no members beyond the NHibernate base repository it passes the
 * session to.
 */
using IncuBird.Domain.Model;
using NHibernate.Linq;

namespace IncuBird.Infrastructure.Repositories
{
    public class UserAttendanceDayRepository : NHibernate.NHibernateRepository<IncuBird.Domain.Model.UserAttendanceDay>, IUserAttendanceDayRepository
    {
        public UserAttendanceDayRepository(Data.DatabaseSession session) : base(session) { }
     
    }
}
