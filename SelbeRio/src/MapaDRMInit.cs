/*
 * On Awake, when the saved preference reads "true", the ID provider factory is switched to the
 * secondary provider; otherwise the default provider stays.
 */
using SelbeRio.Interface.DRM.Code.IDProviders;
using UnityEngine;

public class MapaDRMInit : MonoBehaviour
{
    private void Awake()
    {
        if(PlayerPrefs.GetString("USE_SECONDARY_FINGERPRINT", "false") == "true")
        {
            IDProviderFactory.OverwrideProvider(new SecondaryIDProvider());
        }
    }
}
