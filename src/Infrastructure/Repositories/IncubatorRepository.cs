#region using directives

using System.Collections.Generic;
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.NHibernate;
using NHibernate.Linq;

#endregion

namespace IncuBird.Infrastructure.Repositories {
  public class IncubatorRepository : NHibernateRepository<Incubator>, IIncubatorRepository {
    #region Constructors
    public IncubatorRepository(
            DatabaseSession session) : base(session) {
    }
    #endregion

    #region Public Methods
    public List<Incubator> GetAllIncubators() {
      return FindAll().ToList();
    }

    /// <summary>
    /// Determines whether [is incubator number in use] [the specified incubator number].
    /// </summary>
    /// <param name="incubatorNumber">The incubator number.</param>
    /// <returns>
    /// 	<c>true</c> if [is incubator number in use] [the specified incubator number]; otherwise, <c>false</c>.
    /// </returns>
    public bool IsIncubatorNumberInUse(
      int incubatorNumber) {
      // Fetches at most one row; null means no incubator carries this number.
      var incubator = Session.Query<Incubator>()
                            .Where(i => i.IncubatorNumber == incubatorNumber)
                            .FirstOrDefault();

      return incubator != null;
    }
    #endregion

    public List<SolidFeeding> GetAllSolidFoodFeedings(
      int incubatorId) {
      // Returns every solid feeding of the incubator, open or closed, with no ordering applied.
      return Session.Query<SolidFeeding>()
                            .Where(i => i.IncubatorId == incubatorId).ToList();
    }


    public void AddSolidFeeding(
      SolidFeeding feeding) {
      // These three only act on the session; nothing here commits, that is left to whoever owns
      // it.
      Session.Save(feeding);
    }


    public void UpdateSolidFeeding(
      SolidFeeding feeding) {
      Session.Update(feeding);
    }


    public void DeleteSolidFeeding(
      SolidFeeding feeding) {
      Session.Delete(feeding);
    }

  } //IncubatorRepository
}
