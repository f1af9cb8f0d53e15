/*
 * Defines the bird data-access contract, adding lookups by ring number, id, incubator and active
 * status to the generic repository.
 */
using System.Collections.Generic;
using IncuBird.Domain.Model;

namespace IncuBird.Infrastructure.Repositories
{
    public interface IBirdRepository : IRepository<IncuBird.Domain.Model.Bird>
    {
        IList<Bird> GetActiveBirds();
        IList<Bird> GetAllBirds();

        bool DoesRingNumberExists(string ringNumber);
        /// <summary>
        /// Returns only a count for the incubator, not the birds themselves.
        /// </summary>
        int GetTotalBirdCountInIncubator(int incubatorId);
        Bird GetBirdByRingNumber(string ringNumber);
        Bird GetBirdById(int birdId);

    }
    
}
