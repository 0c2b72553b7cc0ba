/*
 * Keeps a static list of diseases and a separate list of favourites, filled from server JSON, from
 * PlayerPrefsManager storage, or from a built-in default array. LoadFromDisk and FromJSON create
 * the list. UpdateFromJSON and OnDiseasesRemoved act only once it exists, and each write goes back
 * to storage. Favourites are stored as ids and looked up through GetDiseaseById, so
 * LoadFavoriteDiseases gives matches only after the main list is loaded.
 */
using System;
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

public partial class DiseaseManager 
{	
	private static List<Disease> diseases;	
	private static List<Disease> favoriteDiseases;
	
	public static void PrintAll(){
		// Builds C# source for an array initializer from the current list. Entries are joined by
		// the "$#enter#$" marker, with none after the last, so two diseases give "new
		// Disease(1,...),$#enter#$new Disease(2,...)".
		String s = "Disease[] diseases = new Disease[] {";
		for(int i=0; i<diseases.Count; i++){
			Disease disease = diseases[i];
			s += "new Disease(" + disease.GetId () + ",\"" + disease.GetName () + "\", \"" + disease.GetDescription () + "\", "+disease.IsFree()+")";
			if(i < diseases.Count-1)
			s += ",$#enter#$";
		}
		s += "};";	
		Debug.Log (s);
	}
	
	public DiseaseManager ()
	{
	}
	
	// cria a lista de doenças a partir do JSON recebido do server
	public static void FromJSON(JSONArray diseaseList, bool save = true){		
		// Starts a new list, so any earlier entries are dropped before the JSON items are added.
		diseases = new List<Disease>();		
		for(int i=0; i<diseaseList.Count; i++){
			Disease disease = new Disease(diseaseList[i]);
			AddDisease(disease);
		}
	    // Passing save as false keeps the result in memory only.
	    if(save) Save();
	}
	
	public static void UpdateFromJSON(JSONArray diseaseList){		
		// Incoming items are ignored until FromJSON or LoadFromDisk has created the list.
		if(diseases != null){			
			for(int i=0; i<diseaseList.Count; i++){
				Disease disease = new Disease(diseaseList[i]);
				AddDisease(disease);
			}	
		    Save();
		}
	}
	
	public static void OnDiseasesRemoved(JSONArray removedDiseasesIds){
		if(diseases != null){			
			for(int i=0; i<removedDiseasesIds.Count; i++){
				int id = removedDiseasesIds[i].AsInt;
				Disease disease = GetDiseaseById(id);
				if(disease != null){
					RemoveDisease(disease, true);
				}
			}				
			// Stored ids are cleared for every id in the payload, even those not found in memory,
			// and then the favourites are written back.
			PlayerPrefsManager.RemoveFromDiseasesIds(removedDiseasesIds);
			SaveFavorites();
		}else{
			Debug.LogWarning("[DiseaseManager]: {OnDiseasesRemoved} Nao foi possivel remover doenças da lista de doenças. Lista de doenças ainda nao havia sido inicializada.");
		}	
	}
	
	public static Disease GetDiseaseById(int diseaseId){
		// Scans in order and returns the first match, or null when the list is missing or no id
		// matches.
		if(diseases == null) return null;
		for(int i=0; i<diseases.Count; i++){
			if(diseases[i].GetId() == diseaseId){
				return diseases[i];
			}
		}
		return null;
	}
	
	// Carrega a lista de doenças salva na memoria ou, se nao houver,
	// a lista padrão de doenças
	public static void LoadFromDisk(){		
		// verifica se existe algo salvo		
		if(HasSavedDiseases()){
			// pega a lista de IDs na memoria
			List<int> diseasesId =  PlayerPrefsManager.GetDiseasesId();
			// If the stored id list comes back null, the in-memory list is left as it was.
			if(diseasesId != null){
				diseases = new List<Disease>();
				int count = diseasesId.Count;				
				// monta novamente a lista de doenças a partir da memoria
				for(int i=0; i<count; i++){
					Disease disease = PlayerPrefsManager.GetDisease(diseasesId[i]);
					AddDisease(disease);
				}
			}			
		}else{
			// se nao encontrar nada na memoria carrega a lista padrão de doenças
			Disease[] defaultList = GetBaseDiseases();
			diseases = new List<Disease>();
			for(int i=0; i<defaultList.Length; i++){
				AddDisease(defaultList[i]);
			}			
			// Writes the defaults out, so the next load takes the stored branch.
			Save();			
		}
	}
	
	public static void Save(){		
		// Each disease saves its own data before the id list is written.
		for(int i = 0, count = diseases.Count; i<count; i++){					
			diseases[i].Save();
		}		
		PlayerPrefsManager.SaveDiseasesId(diseases);				
	}
	
    // retorna a lista completa de doenças
	public static List<Disease> GetDiseases(){		
		return diseases;
	}
	
    // retorna a lista de doenças favoritas
	public static List<Disease> GetFavoriteDiseases(){		
		return favoriteDiseases;	
	}
	
	public static void SaveFavorites(){
		PlayerPrefsManager.SaveFavoriteDiseases(favoriteDiseases);
	}
	
	public static void LoadFavoriteDiseases(){		
		favoriteDiseases = new List<Disease>();
		String favorites = PlayerPrefsManager.GetFavoriteDiseasesIdList();
		if(favorites != null && favorites.Length > 0){
			 // The stored value is a comma-separated id list, so "3,5" looks up ids 3 and 5. Any
			 // piece that is not a number makes int.Parse throw.
			 string[] favoriteIds = favorites.Split(',');
			 for(int i=0; i<favoriteIds.Length; i++){
				int id = int.Parse(favoriteIds[i]);
				AddToFavorites(GetDiseaseById(id));
			 }
		}
	}
	
	public static bool IsEmpty(){
		if(diseases == null || diseases.Count == 0){
			return true;
		}
		return false;
	}
	
	public static bool IsFavorite(Disease disease){
		if(favoriteDiseases == null) return false;
		return favoriteDiseases.Contains(disease);
	}
	
	public static void AddToFavorites(Disease disease){
		// The list is created on first use, and a disease that is already present is not added
		// twice.
		if(favoriteDiseases == null) favoriteDiseases = new List<Disease>();
		if(!favoriteDiseases.Contains(disease)){
			favoriteDiseases.Add(disease);
		}
	}
	
	public static void RemoveFromFavorites(Disease disease){
		if(favoriteDiseases != null && favoriteDiseases.Contains(disease)){
			favoriteDiseases.Remove(disease);
		}
	}
	
	public static bool HasSavedDiseases(){
		return PlayerPrefsManager.HasSavedDiseases();
	}
	
	// Lista padrão de doenças (versão 1.6), carregada quando nada foi salvo. As descrições já estão
	// em rich text do Unity, na forma que PrintAll imprime.
	private static Disease[] GetBaseDiseases(){
		// Holds five entries with ids 1 to 5. The last argument sits where PrintAll writes IsFree.
		Disease[] diseases = new Disease[] {
			new Disease(1,"Queimadura", "<b>O que fazer:</b>\r\n• Resfrie o local com água corrente por 10 minutos.\r\n• Cubra com um pano limpo e úmido.\r\n\r\n<b>Não faça:</b> não aplique gelo, manteiga ou pasta de dente.", true),
			new Disease(2,"Febre", "<b>O que fazer:</b>\r\n• Ofereça bastante líquido.\r\n• Mantenha a pessoa com roupas leves.\r\n\r\nProcure atendimento médico se a febre durar mais de três dias.", true),
			new Disease(3,"Desidratação", "<b>O que fazer:</b>\r\n• Ofereça água aos poucos.\r\n• Mantenha a pessoa em local fresco.", true),
			new Disease(4,"Picada de inseto", "<b>O que fazer:</b>\r\n• Lave o local com água e sabão.\r\n• Aplique uma compressa fria.", false),
			new Disease(5,"Entorse", "<b>O que fazer:</b>\r\n• Mantenha a articulação em repouso.\r\n• Aplique gelo envolto em um pano por 20 minutos.\r\n• Mantenha o membro elevado.", false)};
		return diseases;
	}
}
