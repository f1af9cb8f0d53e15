/*
 * Holds the names read from the application configuration: the section, the mapping collection,
 * its elements, and the two attributes that pair an interface short type name with a repository's
 * full type name.
 */
namespace IncuBird.Infrastructure.Repositories.Configuration
{
    internal static class RepositoryMappingConstants
    {
        public const string ConfigurationPropertyName = "repositoryMappings";
        public const string ConfigurationElementName = "repositoryMapping";
        public const string InterfaceShortTypeNameAttributeName = "interfaceShortTypeName";
        public const string RepositoryFullTypeNameAttributeName = "repositoryFullTypeName";
        public const string RepositoryMappingsConfigurationSectionName = "repositoryMappingsConfiguration";
    }
}
