/*
 * A bird repository in which listing all birds and the lookups by ring number or id use ten birds
 * generated in memory on each call, while the active-bird, ring-number check and count queries
 * still run against the NHibernate session. Every in-memory lookup first builds the full list
 * again.
 */
#region using directives

using System.Collections.Generic;
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;
using NHibernate.Linq;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class BirdMockRepository : NHibernateRepository<Bird>, IBirdRepository {
    #region Constructors
    public BirdMockRepository(
      DatabaseSession session) : base(session) {
    }
    #endregion

    #region Public Methods
    public IList<Bird> GetAllBirds() {
      List<Bird> birds = new List<Bird>();

      // Each call yields ten new birds with ids 0 to 9, incubator id equal to the bird id, ring
      // numbers "0" to "9", all ringed and hatched, one shared test subspecies text and no
      // feedings; Status is left unset.
      for (int i = 0; i < 10; i++)
      {
        Bird bird = new Bird();
        bird.BirdId = i;
        bird.IncubatorId = i;
        bird.IsRinged = true;
        bird.HasHatched = true;
        bird.RingNumber = i.ToString();
        bird.SubSpecies = new BirdSubSpecies() { SubSpeciesDescription = "TestSubSpecie", Species = new BirdSpecies() { SpeciesDescription = "TestSpecie" } };
        bird.Feedings = new List<Feeding>();
        birds.Add(bird);
      }

      return birds;
    }

    public IList<Bird> GetActiveBirds() {
      return Session
                    .Query<Bird>()
                    .Where(b => b.Status == BirdStatusEnum.Available)
                    .ToList();
    }

    /// <summary>
    /// Does the ring number exists.
    /// </summary>
    public bool DoesRingNumberExists(
      string ringNumber) {
      // SingleOrDefault gives null when no bird has the number and throws if more than one does.
      var bird = Session.QueryOver<Bird>()
                   .Where(b => b.RingNumber == ringNumber)
                   .SingleOrDefault();

      return bird != null;
    } //DoesRingNumberExists

    /// <summary>
    /// Gets the total bird count.
    /// </summary>
    /// <param name="incubatorId">The incubator id.</param>
    public int GetTotalBirdCountInIncubator(
      int incubatorId) {
      return Session.QueryOver<Bird>()
                        .Where(b => b.IncubatorId == incubatorId && b.Status == BirdStatusEnum.Available)
                        .RowCount();
    } //GetTotalBirdCountInIncubator

    public Bird GetBirdByRingNumber(
      string ringNumber) {
      // Searches only the generated list, so "3" returns bird 3 while "10" returns null.
      return GetAllBirds().FirstOrDefault(b => b.RingNumber == ringNumber);
    }

    public Bird GetBirdById(
      int birdId) {
      // Ids 0 to 9 are found; any other id returns null.
      return GetAllBirds().FirstOrDefault(b => b.BirdId == birdId);
    }
    #endregion

  } //BirdMockRepository
}
