/*
 * Adds a lookup of one SystemParameter by its key string to the generic repository.
 */
namespace IncuBird.Infrastructure.Repositories
{
    public interface IConfigurationRepository : IRepository<SystemParameter>
    {
        SystemParameter GetSystemParameter(string key);
    }
}
