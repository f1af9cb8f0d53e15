/*
 * Provides domain-level lookups for birds, incubators and alerts. Each method opens its own
 * session, makes one repository call and disposes the session before returning.
 */
using System.Threading;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Domain.Services
{
    public class DomainBirdService
    {
        public bool DoesRingNumberExists(string ringNumber)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IBirdRepository repo = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);

                return repo.DoesRingNumberExists(ringNumber);
            }
        }

        public Incubator GetIncubatorById(int incubatorId)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                return repo.FindBy(incubatorId);
            }
        }

        public bool IsCurrentUserAwareOfBird(Bird bird)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IAlertRepository repo = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);

                // Asks whether the signed-in user, read from Thread.CurrentPrincipal with
                // surrounding spaces trimmed, created a NewBird alert for this bird. BirdId.Value
                // throws InvalidOperationException for a bird that has no id yet.
                return repo.HasBirdNotificationForUser(bird.BirdId.Value, Alert.AlertTypeEnum.NewBird, Thread.CurrentPrincipal.Identity.Name.Trim());
            }
        }
    }
}
