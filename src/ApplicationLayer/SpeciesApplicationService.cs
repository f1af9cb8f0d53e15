/*
 * Reads every bird species and sub-species through repositories, each call in its own session. For
 * sub-species, it copies the related species' id onto each entity's SpeciesId before returning.
 * This lets callers use the id without touching the Species reference after the session closes.
 */
using System.Collections.Generic;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;
using IncuBird.Infrastructure;
using IncuBird.Domain.Model;
using System.ServiceModel.DomainServices.Server;

namespace IncuBird.ApplicationLayer
{
   public class SpeciesApplicationService
    {
        public IList<BirdSpecies> GetAllSepcies()
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repo = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                return repo.FindAll();
            }
        }

        public IList<BirdSubSpecies> GetAllSubSepcies()
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repo = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                var subSpecies = repo.FindAll();

                foreach (var subSpecie in subSpecies)
                {
                    // This runs while the session is still open, so Species can be read here. A
                    // sub-species with a null Species would throw.
                    subSpecie.SpeciesId = subSpecie.Species.SpeciesId;
                }

                return subSpecies;
            }
        }

    }
}
