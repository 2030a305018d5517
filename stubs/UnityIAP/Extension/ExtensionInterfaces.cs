// Stand-in for Unity IAP (UnityEngine.Purchasing.Extension): the marker interfaces of modules,
// store extensions and store configurations.
namespace UnityEngine.Purchasing.Extension
{
    /// <summary>
    /// A purchasing module handed to ConfigurationBuilder.Instance.
    /// </summary>
    public interface IPurchasingModule
    {
    }

    /// <summary>
    /// A store-specific feature set, obtained through IExtensionProvider.GetExtension.
    /// </summary>
    public interface IStoreExtension
    {
    }

    /// <summary>
    /// A store-specific configuration, obtained through ConfigurationBuilder.Configure.
    /// </summary>
    public interface IStoreConfiguration
    {
    }
}
