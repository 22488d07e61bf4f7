using UnityEngine;


/// <summary>
/// Defines an interface for object pooling implementations
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>Gets a GameObject instance and prepares it to be used.</summary>
    /// <param name="prefabId">Prefab id refers to the prefab which should be instantiated.</param>
    /// <param name="position">The initial position for the GameObject.</param>
    /// <param name="rotation">The initial rotation.</param>
    /// <returns>The GameObject to enable.</returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>Takes back a GameObject instance that is no longer used.</summary>
    /// <param name="gameObject">The GameObject to destroy or return to the pool.</param>
    void Destroy(GameObject gameObject);
}
