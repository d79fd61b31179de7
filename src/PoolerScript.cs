using System.Collections.Generic;
using UnityEngine;

public class PoolerScript : MonoBehaviour
{
    public GameObject pooledObject;
    public int pooledAmount = 10;
    public bool willGrow = true;

    private List<GameObject> pooledObjects;

    private void Awake()
    {
        pooledObjects = new List<GameObject>();
        for (int i = 0; i < pooledAmount; i++)
            AddPooledObject();
    }

    private GameObject AddPooledObject()
    {
        GameObject go = Instantiate(pooledObject, transform);
        go.SetActive(false);
        pooledObjects.Add(go);
        return go;
    }

    /// <summary>
    /// An inactive copy for the caller to place and activate; null when all are in use and the pool
    /// may not grow.
    /// </summary>
    internal GameObject GetPooledObject()
    {
        foreach (GameObject go in pooledObjects)
        {
            if (!go.activeSelf)
                return go;
        }
        return willGrow ? AddPooledObject() : null;
    }

    internal GameObject GetActivePooledObject()
    {
        GameObject go = GetPooledObject();
        go.SetActive(true);
        return go;
    }
}
