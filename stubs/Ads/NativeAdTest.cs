// Stand-in for the ad SDK's native-ad component NativeAdTest: LoadAd asks for an ad and none is
// served (there is no ad network here), so the ad's object stays as the scene made it.
using UnityEngine;

public class NativeAdTest : MonoBehaviour
{
    public void LoadAd()
    {
        Debug.Log("NativeAdTest: ad requested; no ad was served");
    }
}
