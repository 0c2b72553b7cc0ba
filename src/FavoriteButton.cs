/// <summary>
/// The star of DiseaseInfo. It shows whether the disease is a favourite, and its click adds or
/// removes it and saves the favourites.
/// </summary>
public class FavoriteButton : ToggleButton
{
    private Disease disease;

    public void SetDisease(Disease disease)
    {
        this.disease = disease;

        if (DiseaseManager.IsFavorite(disease))
            Select();
        else
            Unselect();
    }

    public void OnFavoriteButtonClick()
    {
        OnClick();

        if (IsSelectd())
            DiseaseManager.AddToFavorites(disease);
        else
            DiseaseManager.RemoveFromFavorites(disease);

        DiseaseManager.SaveFavorites();
    }
}
