/*
 * Repository for UserChecklistItemTemplate entities with only generic IRepository members.
 */
using IncuBird.Domain.Model;
namespace IncuBird.Infrastructure.Repositories
{
    public interface IUserChecklistItemTemplateRepository : IRepository<UserChecklistItemTemplate>
    {
    }
}
