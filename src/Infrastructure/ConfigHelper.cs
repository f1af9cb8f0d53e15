/*
 * Reads one system parameter by key from the database, opening a new session on every call.
 */
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Infrastructure
{
    public static class ConfigHelper
    {
        public static string GetConfigParameterAsString(string key)
        {
            using (var session = SessionHelper.OpenSession())
            {
                IConfigurationRepository repo = RepositoryFactory.GetRepository<IConfigurationRepository, SystemParameter>(session);

                var systemParameter = repo.GetSystemParameter(key);
                // A missing key yields null rather than an exception, so callers receive null for
                // unknown keys.
                if (systemParameter == null)
                    return null;

                return systemParameter.ParameterValue;
            }
        }
    }
}
