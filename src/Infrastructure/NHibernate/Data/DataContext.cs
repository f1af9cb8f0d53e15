/*
 * An empty class with only a parameterless constructor and no state.
 */
#region using directives
#endregion


namespace IncuBird.Infrastructure.NHibernate.Data {
  public class DataContext {
    public DataContext() {
    }

  }
}
