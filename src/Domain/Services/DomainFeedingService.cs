/*
 * Persists a new feeding in its own session, committing right after the add.
 */
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Domain.Services
{
    public class DomainFeedingService
    {
        public void AddFeeding(Model.Feeding f)
        {
            using (var session = Infrastructure.SessionHelper.OpenSession())
            {
                // Validate runs after the session is opened, so a validation failure throws inside
                // the using block and nothing is committed.
                f.Validate();
                IFeedingRepository repository = RepositoryFactory.GetRepository<IFeedingRepository, Model.Feeding>(session);
                repository.Add(f);
                session.Commit();
            }
        }
    }
}
