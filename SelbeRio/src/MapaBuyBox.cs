/*
 * Extends the buy box so the user chooses between personal and school computer before activation.
 * Both toggles are shown when the box activates. On product activation, the school toggle's state
 * is saved to PlayerPrefs under USE_SECONDARY_FINGERPRINT, the fingerprint storage is reset and
 * initialised again, and the toggles are hidden before the base activation runs.
 */
using SelbeRio.Interface.UI;
using UnityEngine;
using UnityEngine.UI;
using SelbeRio.Interface.DRM.Code.V4.Fingerprint.Storage;
public class MapaBuyBox : BuyBox
{


    public Toggle personalComputerToggle;
    public Toggle schoolComputerToggle;


    protected override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }



    public override void Activate()
    {
        personalComputerToggle.gameObject.SetActive(true);
        schoolComputerToggle.gameObject.SetActive(true);
        base.Activate();
    }

    bool togglesCanBeUsed = true;

    protected override void ActivateProduct()
    {
        // Only the school toggle is read: when it is off, "false" is stored, whatever the personal
        // toggle shows.
        if(schoolComputerToggle.isOn)
        {
            PlayerPrefs.SetString("USE_SECONDARY_FINGERPRINT", "true");
        }
        else
        {
            PlayerPrefs.SetString("USE_SECONDARY_FINGERPRINT", "false");
        }

        // Reset comes before Init, and both run after the preference is written and before the
        // base activation.
        WindowsFingerprintStorage.Reset();
        WindowsFingerprintStorage.Init();

        personalComputerToggle.gameObject.SetActive(false);
        schoolComputerToggle.gameObject.SetActive(false);

        base.ActivateProduct();
    }
}
