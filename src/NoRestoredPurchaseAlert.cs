/// <summary>
/// Single-action alert: both buttons close it.
/// </summary>
public class NoRestoredPurchaseAlert : PopupScreen
{
    public override void OnConfirmButtonClick()
    {
        ScreenManager.Hide("NoRestoredPurchaseAlert");
    }

    public override void OnCancelButtonClick()
    {
        OnConfirmButtonClick();
    }
}
