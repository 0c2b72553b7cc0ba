/*
 * Reuses copies of one template PoolableObject through a single scene instance that the static
 * methods reach. Awake must run before any request, because it sets that instance and fills the
 * list with poolSize inactive clones. The list holds only objects that are available. A request
 * takes out the first inactive one, or makes an extra clone when none is left. A release
 * deactivates the object and puts it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour {

    [SerializeField]
    private int poolSize;

    [SerializeField]
    private PoolableObject objectToPool;

    private List<PoolableObject> poolableObjects;

	private static PoolManager instance;

    /// <summary>
    /// Counts every clone ever made, including overflow ones. It is only used in the overflow
    /// warning.
    /// </summary>
    private int totalObjects;

    void Awake () {
		instance = this;
        Init();
	}
	
    public static PoolableObject RequestObjectFromPool(PoolableObject poolableObject = null)
    {
        return instance.RequestObject(poolableObject);
    }

    public static void ReleaseObjectToPool(PoolableObject poolableObject)
    {
        instance.ReleaseObject(poolableObject);
    }

    void Init() {
        // Deactivating the template first makes each Instantiate copy start inactive.
        objectToPool.gameObject.SetActive(false);
        poolableObjects = new List<PoolableObject>();

        PoolableObject clone;
        for (int i = 0; i < poolSize; i++)
        {
            clone = GetNewInstance();
            clone.Init();
            AddToPool(clone);
        }
    }

    /// <summary>
    /// With no argument, the method hands out the first inactive pooled object. With an argument,
    /// it claims that object only if it is inactive, and returns null if it is already active.
    /// </summary>
    PoolableObject RequestObject(PoolableObject poolableObject = null)
    {
        if (poolableObject == null)
        {
            for (int i = 0; i < poolableObjects.Count; i++)
            {
                if (!poolableObjects[i].IsActive())
                {
                    poolableObject = poolableObjects[i];
                    poolableObject.SetActive(true);
                    RemoveFromPool(poolableObject);
                    return poolableObject;
                }
            }
            // Overflow clones skip Init and are not in the list until released. After that they
            // stay, so the pool grows past poolSize.
            poolableObject = GetNewInstance();
            poolableObject.SetActive(true);
            Debug.LogWarning("[PoolManager]: {RequestObject} <color=red>Quantidade de objeto ultrapassou o limite do Pool. Um novo objeto foi criado. Tamanho atual do pool: " + totalObjects + "/" + poolSize + "</color>");
            return poolableObject;
        } else if (!poolableObject.IsActive()) {
            RemoveFromPool(poolableObject);
            poolableObject.SetActive(true);
            return poolableObject;
        } else
        {
            return null;
        }
    }

    void ReleaseObject(PoolableObject poolableObject)
    {
        if (poolableObject != null)
        {
            poolableObject.SetActive(false);
            AddToPool(poolableObject);
        } else {
            Debug.LogWarning("[PoolManager]: {ReleaseObject} Nao foi possivel liberar o PoolableObject para reutilizaçao. PoolableObject NAO deve ser nulo.");
        }
    }

    void AddToPool(PoolableObject poolableObject)
    {
        // The Contains check keeps a double release from listing the same object twice.
        if(!poolableObjects.Contains(poolableObject))
        {
            poolableObjects.Add(poolableObject);
        } else
        {
            Debug.Log("[PoolManager]: {AddToPool} Tentando adicionar objeto que ja esta na lista.");
        }
    }

    void RemoveFromPool(PoolableObject poolableObject)
    {
        if(poolableObjects.Contains(poolableObject))
        {
            poolableObjects.Remove(poolableObject);
        } else
        {
            Debug.Log("[PoolManager]: {RemoveFromPool} Tentando remover objeto que NAO esta na lista.");
        }
    }

    /// <summary>
    /// The count rises before cloning, so it includes the clone being made.
    /// </summary>
    PoolableObject GetNewInstance() {
        totalObjects++;
        return (PoolableObject) Instantiate(objectToPool);
    }
}
