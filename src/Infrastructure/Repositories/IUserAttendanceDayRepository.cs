/*
 * Repository for UserAttendanceDay entities with only the generic IRepository members.
 */
using IncuBird.Domain.Model;
namespace IncuBird.Infrastructure.Repositories
{
    public interface IUserAttendanceDayRepository : IRepository<UserAttendanceDay>
    {
    }
}
