/*
 * Role repository using only the inherited NHibernate operations, bound to the DatabaseSession
 * passed in.
 */
using IncuBird.Domain.Model;
using global::NHibernate.Linq;

namespace IncuBird.Infrastructure.Repositories
{
    public class RoleRepository : NHibernate.NHibernateRepository<IncuBird.Domain.Model.Role>, IRoleRepository
    {


        public RoleRepository(Data.DatabaseSession session) : base(session) { }
    }
}
