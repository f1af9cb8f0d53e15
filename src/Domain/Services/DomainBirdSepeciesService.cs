/*
 * Answers name-uniqueness questions for species and subspecies; each call opens and disposes its
 * own database session.
 */
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Domain.Services
{
    public class DomainBirdSepeciesService
    {
        public bool IsSpeciesDescriptionUnique(string description, int id)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISpeciesRepository repo = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);

                // FindAll loads every species, and the match runs in memory with case-sensitive
                // string equality. The record's own id is excluded so that a renamed record does
                // not clash with itself: saving species 5 as "Macaw" passes when only species 5
                // has that name.
                return !repo.FindAll().Any(s => s.SpeciesDescription == description && s.SpeciesId != id);
            }
        }

        public bool IsSubSpeciesDescriptionUnique(string description, int id)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISubSpeciesRepository repo = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);

                return !repo.FindAll().Any(s => s.SubSpeciesDescription == description && s.SubSpeciesId != id);
            }
        }
    }
}
