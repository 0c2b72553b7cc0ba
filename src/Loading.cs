using UnityEngine;
using System.Collections;

/**
 * @class Loading
 * @brief Esta classe é responsável por fazer os efeitos de loading caso seja necessario em algum instante
 */
public class Loading : MonoBehaviour 
{
	[SerializeField]
    private float delayInSeconds;
	[SerializeField]
    private string targetSceneName;
	
	private void Start ()
	{
		StartLoadingDelay ();
	}

	private void StartLoadingDelay()
	{
		StartCoroutine (StartDelay());
	}

	private IEnumerator StartDelay()
	{
		yield return new WaitForSeconds (delayInSeconds);
        // Loads the target scene after the delay set in the inspector. An empty or wrong scene
        // name only fails at that point.
        Application.LoadLevel(targetSceneName);
	} 
}
