using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled item of the disease list. Its click hands its disease to MainScreen.
/// </summary>
public class DiseaseButton : PoolableObject
{
    [SerializeField]
    private Text nameField;

    private Disease disease;

    public void SetDisease(Disease disease)
    {
        this.disease = disease;
        nameField.text = disease.GetName();
    }

    public void OnClick()
    {
        MainScreen.OnDiseaseButtonClick(disease);
    }
}
