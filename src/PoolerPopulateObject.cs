using System;
using System.Collections.Generic;
using UnityEngine;
using UnityPooler;

public class PoolerPopulateObject : MonoBehaviour
{
    /// <summary>
    /// Pool objects are created up front so the first Get calls don't instantiate.
    /// </summary>
    public GameObject prefab; // prefab must have poolableObject component attached
    public int numberToPopulate = 10;

    private List<GameObject> _createdObjs = new List<GameObject>();

    // Use this for initialization
    void Start ()
    {
        GameObjectPool.PopulatePool (prefab, numberToPopulate);
    }

    /// <summary>
    /// Each handed-out object is tracked once so that ReleaseObject can find it.
    /// </summary>
    public GameObject InstantiateObject(Vector2 pos)
    {
        var bubble = GameObjectPool.Get(prefab); //in this case it returns a gameobject, but it can also return a component
        bubble.transform.position = pos;
        if(!_createdObjs.Contains(bubble))
            _createdObjs.Add(bubble);

        return bubble;
    }

    /// <summary>
    /// Only objects handed out by this component are returned to the pool. Any other object only
    /// logs an error.
    /// </summary>
    public void ReleaseObject(GameObject obj)
    {
        for(int i = 0; i < _createdObjs.Count; i++)
        {
            if(_createdObjs[i].Equals(obj)) {
                GameObjectPool.Release(_createdObjs[i]);
                _createdObjs.RemoveAt(i);
                return;
            }
        }

        Debug.LogError("Not foung bubble");
    }
}
