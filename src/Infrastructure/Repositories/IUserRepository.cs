/*
 * Adds a lookup of a SystemUser by user name to the generic repository.
 */
using IncuBird.Domain.Model;

namespace IncuBird.Infrastructure.Repositories
{
    public interface IUserRepository : IRepository<SystemUser>
    {
        SystemUser FindByUserName(string userName);
    }
}
