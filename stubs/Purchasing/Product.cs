// Stand-in for Unity IAP's UnityEngine.Purchasing types (billing not rebuilt): the scripts only name
// Product (purchase callbacks) and ProductType (IAPItem field).
namespace UnityEngine.Purchasing
{
    public class Product
    {
    }

    public enum ProductType { Consumable, NonConsumable, Subscription }
}
