// Ad service stand-in (ads are not rebuilt): it shows nothing and logs each interstitial asked for.
using UnityEngine;

public class AdsManager : MonoBehaviour {

    public static AdsManager instance;

    // The first one is kept across scene loads; one that a later load of the scene makes goes.
    void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowInterstitial() {
        Debug.Log("Ads: interstitial asked for");
    }

    public void ShowInterstitialDelayed() {
        Debug.Log("Ads: delayed interstitial asked for");
    }
}
