/*
 * Describes a configuration section that maps repository interfaces to repository classes.
 * RepositorySettings exposes a default collection of mapping elements; each element pairs an
 * interface short type name, which is its key, with a repository full type name. The collection is
 * a basic map whose entries use the element name from RepositoryMappingConstants, and it can be
 * read by index or by interface name.
 */
#region using directives

using System.Configuration;

#endregion

namespace IncuBird.Infrastructure.Repositories.Configuration {

  [ConfigurationCollection(typeof (RepositoryMappingElement))]
  public sealed class RepositoryMappingCollection : ConfigurationElementCollection {
    protected override ConfigurationElement CreateNewElement() {
      return new RepositoryMappingElement();
    }

    protected override object GetElementKey(
      ConfigurationElement element) {
      // Keys entries by interface name, so lookups by string use this value.
      return ((RepositoryMappingElement) element).InterfaceShortTypeName;
    }

    public override ConfigurationElementCollectionType CollectionType {
      // In a basic map, entries appear as plain child elements named by ElementName, with no add,
      // remove or clear tags.
      get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName {
      get { return RepositoryMappingConstants.ConfigurationElementName; }
    }

    public new RepositoryMappingElement this[
      int index] {
      get { return (RepositoryMappingElement) BaseGet(index); }
      // Replaces the entry at a position by removing any element there and inserting the new one
      // at the same index.
      set {
        if (BaseGet(index) != null)
          BaseRemoveAt(index);
        BaseAdd(index, value);
      }
    }

    public new RepositoryMappingElement this[
      string interfaceShortTypeName] {
      get { return (RepositoryMappingElement) BaseGet(interfaceShortTypeName); }
    }

    public bool ContainsKey(
      string keyName) {
      var ret = false;
      var keys = BaseGetAllKeys();

      // A linear scan over all keys using case-sensitive ordinal equality, so "IBirdRepository"
      // does not match "ibirdrepository".
      foreach (var key in keys) {
        if ((string) key == keyName) {
          ret = true;
          break;
        }
      }

      return ret;
    }
  }

  public sealed class RepositoryMappingElement : ConfigurationElement {
    /// <summary>
    /// Required key attribute: an element without it fails to load.
    /// </summary>
    [ConfigurationProperty(RepositoryMappingConstants.InterfaceShortTypeNameAttributeName, IsKey = true, IsRequired = true)]
    public string InterfaceShortTypeName {
      get { return (string) this[RepositoryMappingConstants.InterfaceShortTypeNameAttributeName]; }
      set { this[RepositoryMappingConstants.InterfaceShortTypeNameAttributeName] = value; }
    }

    [ConfigurationProperty(RepositoryMappingConstants.RepositoryFullTypeNameAttributeName, IsRequired = true)]
    public string RepositoryFullTypeName {
      get { return (string) this[RepositoryMappingConstants.RepositoryFullTypeNameAttributeName]; }
      set { this[RepositoryMappingConstants.RepositoryFullTypeNameAttributeName] = value; }
    }
  }

  public class RepositorySettings : ConfigurationSection {
    /// <summary>
    /// As the default collection, mapping elements sit directly inside the section element with no
    /// wrapping element.
    /// </summary>
    [ConfigurationProperty(RepositoryMappingConstants.ConfigurationPropertyName, IsDefaultCollection = true)]
    public RepositoryMappingCollection RepositoryMappings {
      get { return (RepositoryMappingCollection) this[RepositoryMappingConstants.ConfigurationPropertyName]; }
    }
  }
}
