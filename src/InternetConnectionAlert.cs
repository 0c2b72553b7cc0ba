/*
 * Runs a popup asking whether to use the internet connection. The caller passes confirm and cancel
 * callbacks inside an InternetConnectionAlertParameter, and Show stores them. Each button handler
 * hides the popup first and then runs its callback, so the callback can show other screens without
 * this popup staying above them.
 */
using System;
using UnityEngine;

public class InternetConnectionAlert : PopupScreen
{
    private Action onConfirmCallback;
    private Action onCancelCallback;

    public InternetConnectionAlert() { }

    public override void Show(IUIScreenParameter parameter)
    {
        // The parameter must be an InternetConnectionAlertParameter: any other type throws
        // InvalidCastException, and null fails at the getter call.
        InternetConnectionAlertParameter internetConnectionAlertParameter = (InternetConnectionAlertParameter)parameter;
        onConfirmCallback = internetConnectionAlertParameter.GetOnConfirmCallback();
        onCancelCallback = internetConnectionAlertParameter.GetOnCancelCallback();

        base.Show(null);
    }

    public override void OnConfirmButtonClick()
    {
        ScreenManager.Hide("InternetConnectionAlert");
        // A missing confirm callback is logged as an error, while a missing cancel callback is
        // silently ignored.
        if (onConfirmCallback != null)
            onConfirmCallback();
        else
            Debug.LogError("[InternetConnectionAlert]: {OnConfirmButtonClick} Nenhuma açao foi realizada, pois nenhum callback foi setado.");
    }

    public override void OnCancelButtonClick()
    {
        ScreenManager.Hide("InternetConnectionAlert");
        if (onCancelCallback != null)
            onCancelCallback();
    }
}

public class InternetConnectionAlertParameter : IUIScreenParameter
{
    private Action onConfirmCallback;
    private Action onCancelCallback;

    public InternetConnectionAlertParameter(Action onConfirmCallback, Action onCancelCallback)
    {
        this.onConfirmCallback = onConfirmCallback;
        this.onCancelCallback = onCancelCallback;
    }

    public Action GetOnConfirmCallback()
    {
        return onConfirmCallback;
    }

    public Action GetOnCancelCallback()
    {
        return onCancelCallback;
    }
}
