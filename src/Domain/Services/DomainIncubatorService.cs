/*
 * Answers whether an incubator number is taken by asking the incubator repository within a
 * short-lived session.
 */
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Domain.Services
{
    public class DomainIncubatorService
    {
        public bool IsIncubatorNumberInUse(int incubatorNumber)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Model.Incubator>(session);
               
                // The answer is computed before the session is disposed at the end of the using
                // block.
                return repo.IsIncubatorNumberInUse(incubatorNumber);
            }
        }
    }
}
