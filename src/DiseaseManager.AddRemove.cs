/*
 * Adds and removes diseases in the shared static list, so the list holds at most one disease per
 * id. Adding replaces an earlier entry with the same id. Removing deletes the disease's own data
 * and can also drop it from favorites. When the list is not yet initialised, both operations only
 * log a warning.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;

public partial class DiseaseManager {

	/// <summary>
	/// The disease must be non-null when the list exists, because GetId is called on it before any
	/// null check.
	/// </summary>
	private static void AddDisease(Disease disease) {
		if(diseases != null) {
			Disease listedDisease = null;

			int diseaseId = disease.GetId();
			// Only the first entry with a matching id is replaced. The loop stops there, so later
			// duplicates would stay.
			for(int i=0; i < diseases.Count; i++) {
				listedDisease = diseases[i];
				if(listedDisease.GetId() == diseaseId) {
					// Passing false keeps the id's favorite status, since the new disease takes
					// the old one's place.
					RemoveDisease(listedDisease, false);
					break;
				}
			}

			diseases.Add(disease);
		} else if(disease != null) {
			Debug.LogWarning("[DiseaseManager]: {AddDisease} Doença " + disease.GetName() + " nao pode ser adicionada, pois lista de doenças ainda nao havia sido inicializada.");
		} else {
			Debug.LogWarning("[DiseaseManager]: {AddDisease} Doença (nula) nao pode ser adicionada, pois lista de doenças ainda nao havia sido inicializada.");
		}
	}

	/// <summary>
	/// Removal goes by list membership, not by id, so an equal-id object that is not in the list is
	/// only logged.
	/// </summary>
	private static void RemoveDisease(Disease disease, bool removeFromFavorites) {
		if(diseases != null) {
			if(diseases.Contains(disease)) {
				if(removeFromFavorites && IsFavorite(disease)) {
					RemoveFromFavorites(disease);
				}
				// Delete runs before Remove, so the disease's own cleanup happens while it is
				// still listed.
				disease.Delete();
				diseases.Remove(disease);
			} else if(disease != null) {
				Debug.LogWarning("[DiseaseManager]: {RemoveDisease} Doença " + disease.GetName() + " nao pode ser removida, pois nao esta na lista de doenças.");
			} else {
				Debug.LogWarning("[DiseaseManager]: {RemoveDisease} Doença (nula) nao pode ser removida, pois nao esta na lista de doenças.");
			}
		} else if(disease != null) {
			Debug.LogWarning("[DiseaseManager]: {RemoveDisease} Doença " + disease.GetName() + " nao pode ser removida, pois lista de doenças ainda nao havia sido inicializada.");
		} else {
			Debug.LogWarning("[DiseaseManager]: {RemoveDisease} Doença (nula) nao pode ser removida, pois lista de doenças ainda nao havia sido inicializada.");
		}
	}
}
