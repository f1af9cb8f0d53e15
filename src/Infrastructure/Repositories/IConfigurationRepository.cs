namespace IncuBird.Infrastructure.Repositories
{
    public interface IConfigurationRepository : IRepository<SystemParameter>
    {
        SystemParameter GetSystemParamter(string key);
    }
}
