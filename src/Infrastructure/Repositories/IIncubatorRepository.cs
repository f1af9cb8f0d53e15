/*
 * Extends the generic incubator repository with a list of every incubator, a check on an incubator
 * number, and reading, adding, updating and deleting SolidFeeding records.
 */
using IncuBird.Domain.Model;
using System.Collections.Generic;
namespace IncuBird.Infrastructure.Repositories
{
    public interface IIncubatorRepository : IRepository<Incubator>
    {
        List<Incubator> GetAllIncubators();
        bool IsIncubatorNumberInUse(int incubatorNumber);
        List<SolidFeeding> GetAllSolidFoodFeedings(int incubatorId);

        void AddSolidFeeding(SolidFeeding feeding);
        void UpdateSolidFeeding(SolidFeeding feeding);
        void DeleteSolidFeeding(SolidFeeding feeding);
    }
}
