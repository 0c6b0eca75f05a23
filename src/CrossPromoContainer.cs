/*
 * Shows and hides a native cross-promotion news view when "Show Cross Promo" and "Hide Cross
 * Promo" messages arrive, but only while a PlayerPrefs flag allows it. The flag is read at Start
 * and again on every pause callback, and the subscriptions exist only while the component is
 * enabled.
 */
using UnityEngine;

public class CrossPromoContainer : Container
{
    private bool shouldCrossPromo = true;
    
    void Start()
    {
        UpdateShouldCrossPromo();
    }

    void UpdateShouldCrossPromo()
    {
        // A missing key counts as 1, so promotion is on by default; any other stored value, such
        // as 0, turns it off.
        shouldCrossPromo = PlayerPrefs.GetInt("cross_promotion_enabled", 1) == 1 ? true : false;
    }

    void OnEnable()
    {
        PauseHandler.PauseEventCallback += UpdateShouldCrossPromo;
        Messenger.AddListener("Show Cross Promo", ShowTelvelixNews);
        Messenger.AddListener("Hide Cross Promo", HideTelvelixNews);
    }

    void OnDisable()
    {
        PauseHandler.PauseEventCallback -= UpdateShouldCrossPromo;
        RemoveListener("Show Cross Promo", ShowTelvelixNews);
        RemoveListener("Hide Cross Promo", HideTelvelixNews);
    }

    void ShowTelvelixNews()
    {
        if (!shouldCrossPromo)
        {
            return;
        }

    	// Views are loaded with the pink home button before being shown.
    	TBNativeBinding.LoadViewsWithHomeButtonColor (TBNativeBinding.ButtonColor.Pink);
    	TBNativeBinding.ShowTelvelixNews ();
    }

	void HideTelvelixNews()
	{
        if (!shouldCrossPromo)
        {
            return;
        }
		
		TBNativeBinding.HideTelvelixNews ();
	}
}
