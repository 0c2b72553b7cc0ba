using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells whether the update check changed the catalogue. It has one action: both buttons close it
/// and call back.
/// </summary>
public class UpdateAlert : PopupScreen
{
    private const string UPDATED_MESSAGE = "Lista de doenças atualizada. O aplicativo será reiniciado.";
    private const string NO_UPDATE_MESSAGE = "Nenhuma atualização disponível.";

    [SerializeField]
    private Text messageField;

    private Action onConfirmCallback;

    public override void Show(IUIScreenParameter parameter)
    {
        UpdateAlertParameter updateAlertParameter = (UpdateAlertParameter)parameter;
        onConfirmCallback = updateAlertParameter.GetOnConfirmCallback();

        messageField.text = updateAlertParameter.IsUpdated() ? UPDATED_MESSAGE : NO_UPDATE_MESSAGE;

        base.Show(null);
    }

    public override void OnConfirmButtonClick()
    {
        // Hidden before the callback runs, so the callback can show other screens.
        ScreenManager.Hide("UpdateAlert");
        onConfirmCallback();
    }

    public override void OnCancelButtonClick()
    {
        OnConfirmButtonClick();
    }
}

public class UpdateAlertParameter : IUIScreenParameter
{
    private bool updated;
    private Action onConfirmCallback;

    public UpdateAlertParameter(bool updated, Action onConfirmCallback)
    {
        this.updated = updated;
        this.onConfirmCallback = onConfirmCallback;
    }

    public bool IsUpdated()
    {
        return updated;
    }

    public Action GetOnConfirmCallback()
    {
        return onConfirmCallback;
    }
}
