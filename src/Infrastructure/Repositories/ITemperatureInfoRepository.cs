/*
 * Repository for TemperatureInfo readings with only the generic IRepository members.
 */
using IncuBird.Domain.Model.Temperature;
namespace IncuBird.Infrastructure.Repositories
{
    public interface ITemperatureInfoRepository : IRepository<TemperatureInfo>
    {
    }
}
