/*
 * Base for pooled objects: an activated flag is mirrored onto the GameObject's active state, and
 * subclasses can override the empty virtual hooks for being added to or removed from a pool.
 */
using UnityEngine;

public abstract class PoolableObject : MonoBehaviour
{
    private bool activated;

    public void Init()
    {
        SetActive(false);
    }

    public virtual void OnAddedToPool()
    {

    }

    public virtual void OnRemovedFromPool()
    {

    }

    /// <summary>
    /// IsActive returns this stored flag, not activeSelf, so the two differ if the GameObject is
    /// toggled directly.
    /// </summary>
    public void SetActive(bool activated)
    {
        this.activated = activated;

        gameObject.SetActive(this.activated);
    }

    public bool IsActive()
    {
        return activated;
    }
}
