/*
 * User repository adding a user-name lookup that throws when the name is unknown and returns the
 * user with roles loaded.
 */
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Exceptions;
using global::NHibernate;

namespace IncuBird.Infrastructure.Repositories
{
    public class UserRepository : NHibernate.NHibernateRepository<IncuBird.Domain.Model.SystemUser> , IUserRepository
    {
        public UserRepository(Data.DatabaseSession session) : base(session) { }
        


        public SystemUser FindByUserName(string userName)
        {
            SystemUser user = Session.QueryOver<SystemUser>().Where(u => u.UserName == userName).SingleOrDefault<SystemUser>();

            // A missing user raises an AuthenticationException instead of returning null, so
            // callers get either a user or an exception.
            if (user == null)
            {
                throw new AuthenticationException(string.Format("The user '{0}' does not exists.", userName));
            }

            // Forces the Roles collection to load now, so it can still be read after the session
            // is closed.
            NHibernateUtil.Initialize(user.Roles);
            
            return user;
        }

    }
}
