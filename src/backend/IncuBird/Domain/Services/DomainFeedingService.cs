using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Domain.Services
{
    public class DomainFeedingService
    {
        public void AddFeeding(Model.Feeding f)
        {
            using (var session = Infrastructure.SessionHelper.OpenSession())
            {
            }
        }
    }
}
