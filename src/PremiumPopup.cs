using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers the premium version at the store's price. Confirm buys it, cancel counts as a failure.
/// </summary>
public class PremiumPopup : PopupScreen
{
    private const string LOCKED_DISEASE_MESSAGE = "Esta doença está disponível apenas na versão premium.";
    private const string PREMIUM_MESSAGE = "Adquira a versão premium e tenha acesso a todas as doenças.";

    #region MEMBERS
    [SerializeField]
    private Text messageField;
    [SerializeField]
    private Text priceField;

    private Action successCallback;
    private Action failCallback;
    #endregion

    #region PUBLIC_METHODS
    public override void Show(IUIScreenParameter parameters = null)
    {
        PremiumPopupParameter premiumPopupParameter = (PremiumPopupParameter)parameters;
        successCallback = premiumPopupParameter.GetSuccessCallback();
        failCallback = premiumPopupParameter.GetFailCallback();

        messageField.text = premiumPopupParameter.IsLockedDisease() ? LOCKED_DISEASE_MESSAGE : PREMIUM_MESSAGE;

        // The price is known only once the store has listed the product.
        IIAPProduct product = InAppPurchaseManager.GetProductById(InAppPurchaseManager.PREMIUM_VERSION_PRODUCT_ID);
        priceField.text = product != null ? product.GetFormattedPrice() : string.Empty;

        base.Show(null);
    }

    public override void OnConfirmButtonClick()
    {
        ScreenManager.Hide("PremiumPopup");
        InAppPurchaseManager.BuyPremiumVersion(successCallback, failCallback);
    }

    public override void OnCancelButtonClick()
    {
        ScreenManager.Hide("PremiumPopup");
        if (failCallback != null)
            failCallback();
    }
    #endregion
}

/// <summary>
/// lockedDisease is true when a paid disease was tapped. Either callback may be null.
/// </summary>
public class PremiumPopupParameter : IUIScreenParameter
{
    private bool lockedDisease;
    private Action successCallback;
    private Action failCallback;

    public PremiumPopupParameter(bool lockedDisease, Action successCallback, Action failCallback)
    {
        this.lockedDisease = lockedDisease;
        this.successCallback = successCallback;
        this.failCallback = failCallback;
    }

    public bool IsLockedDisease()
    {
        return lockedDisease;
    }

    public Action GetSuccessCallback()
    {
        return successCallback;
    }

    public Action GetFailCallback()
    {
        return failCallback;
    }
}
