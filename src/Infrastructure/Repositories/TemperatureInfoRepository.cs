/*
 * TemperatureInfo repository that adds nothing to the NHibernate base repository; the constructor
 * only hands the DatabaseSession to the base.
 */
using IncuBird.Domain.Model.Temperature;
using global::NHibernate.Linq;

namespace IncuBird.Infrastructure.Repositories
{
    public class TemperatureInfoRepository : NHibernate.NHibernateRepository<IncuBird.Domain.Model.Temperature.TemperatureInfo>, ITemperatureInfoRepository
    {
        public TemperatureInfoRepository(Data.DatabaseSession session) : base(session) { }
    }
}
