/*
 * Builds repository instances from configuration. The short type name of the requested repository
 * interface is the key into the repositoryMappingsConfiguration section. That entry gives the full
 * type name of the class to create, and the class is created with the caller's DatabaseSession as
 * its only constructor argument. A static dictionary keyed by the same short name is checked
 * first, and ClearRepositories resets it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace IncuBird.Infrastructure.Repositories
{
    public static class RepositoryFactory
    {
        /// <summary>
        /// Static, so every caller in the process shares it; keys are short interface names.
        /// </summary>
        private static Dictionary<string, object> repositories = new Dictionary<string, object>();

        public static TRepository GetRepository<TRepository,TEntity>(Data.DatabaseSession session) where TRepository : class , IRepository<TEntity> where TEntity : Base.EntityBase
        {
            TRepository repository = null;

            //first, is the repository in cache?
            string shortTypeName = typeof(TRepository).Name;

            if (!repositories.ContainsKey(shortTypeName))
            {

                //no, so create a new repository
                Configuration.RepositorySettings settings = (Configuration.RepositorySettings)ConfigurationManager.GetSection(Configuration.RepositoryMappingConstants.RepositoryMappingsConfigurationSectionName);

                // If the configured name does not resolve, Type.GetType returns null and
                // CreateInstance then throws.
                Type type = Type.GetType(settings.RepositoryMappings[shortTypeName].RepositoryFullTypeName);

                var args = new object[] { session };
                // The mapped class needs a constructor taking a DatabaseSession; if it does not
                // implement TRepository, the as cast yields null and null is returned.
                repository = Activator.CreateInstance(type, args) as TRepository;

            }
            else
            {
                //yes, return the repository in cache
                repository = (TRepository)repositories[shortTypeName];
            }

            return repository;
        }


        public static void ClearRepositories()
        {
            // Swaps in an empty dictionary, so the next lookup for any name goes through
            // configuration again.
            repositories = new Dictionary<string, object>();
        }

    }
}
