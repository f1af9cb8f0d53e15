/*
 * Passes login checks and profile lookups straight to UserService and returns whatever SystemUser
 * it yields; no session or other state is held here.
 */
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;


namespace IncuBird.ApplicationLayer
{
    public class AuthenticateUserService
    {
        public SystemUser AuthenticateUser(string userName, string password)
        {
            return UserService.Authenticate(userName, password);
        }

        public SystemUser GetUserProfile(string userName)
        {
            return UserService.GetUserProfile(userName);
        }
    }
}
