// Stand-in for the store plug-in (billing, not rebuilt): every purchase answers unpaid and
// unlocks nothing; nothing was bought, so nothing is restored.
using UnityEngine;

public class PluginsConfiguration
{
    public enum ShopItems { unlockCar, unlockLevel }
}

public class ShopButtons
{
    public PluginsConfiguration.ShopItems product;

    public void PromtProduct()
    {
        Debug.Log("Store: " + product + " not paid");
    }
}

public class ShopController
{
    public static readonly ShopController instance = new ShopController();

    public void RestorePurchases()
    {
        Debug.Log("Store: no purchases to restore");
    }
}
