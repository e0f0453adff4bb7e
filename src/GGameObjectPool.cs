/*
 * Reuses GameObjects by moving them between a list of objects in use and a list of idle ones.
 * getObject takes the oldest idle object, or creates one from a prototype object or, failing that,
 * a Resources path; recycle and recycleAll put objects back. The fluent setters configure the
 * parent, the transform reset and whether idle objects are deactivated. setUnusedToUnActive also
 * deactivates idle objects already held, so the order of the setter calls matters.
 */
using System.Collections.Generic;
using UnityEngine;

public class GGameObjectPool
{
    private List<GameObject> objUsingPool;
    private List<GameObject> objUnusingPool;
    private Transform parent;
    private Reset resetType;
    private bool isUnusedToUnActive;
    private GameObject prototypeObj;
    private string prototypeResPath;

    #region Constructor 

    /// <summary>
    /// With alsoUsePrototype, the prototype itself is the first idle object, so the first getObject
    /// returns it and not a copy.
    /// </summary>
    public GGameObjectPool(GameObject prototypeObj, bool alsoUsePrototype)
    {
        init();
        this.prototypeObj = prototypeObj;
        if (alsoUsePrototype)
        {
            this.objUnusingPool.Add(prototypeObj);
        }
    }

    public GGameObjectPool(string objResPath)
    {
        init();
        this.prototypeResPath = objResPath;
    }

    #endregion

    public GGameObjectPool setParent(Transform parent)
    {
        this.parent = parent;
        return this;
    }

    public GGameObjectPool setReset(Reset resetType)
    {
        this.resetType = resetType;
        return this;
    }

    public GGameObjectPool setUnusedToUnActive(bool isUnusedToUnActive)
    {
        this.isUnusedToUnActive = isUnusedToUnActive;
        if (isUnusedToUnActive)
        {
            for (int i = 0; i < objUnusingPool.Count; i++)
            {
                objUnusingPool[i].SetActive(false);
            }
        }
        return this;
    }

    /// <summary>
    /// Tops the idle list up to count objects and never removes any.
    /// </summary>
    public GGameObjectPool extend(int count)
    {
        while (objUnusingPool.Count < count)
        {
            GameObject obj = createObject();
            if (isUnusedToUnActive)
            {
                obj.SetActive(false);
            }
            objUnusingPool.Add(obj);
        }
        return this;
    }

    /// <summary>
    /// Idle objects are taken from the front, so they come out in the order they were added.
    /// </summary>
    public GameObject getObject()
    {
        GameObject obj;
        if (objUnusingPool.Count > 0)
        {
            obj = objUnusingPool[0];
            objUnusingPool.RemoveAt(0);
        }
        else
        {
            obj = createObject();
        }
        if (isUnusedToUnActive)
        {
            obj.SetActive(true);
        }
        objUsingPool.Add(obj);
        return obj;
    }

    public void recycle(GameObject obj)
    {
        if (isUnusedToUnActive)
        {
            obj.SetActive(false);
        }
        objUsingPool.Remove(obj);
        objUnusingPool.Add(obj);
    }

    /// <summary>
    /// Appends objects to the idle list in their using order, then empties the using list. The list
    /// returned by getUsingObjs is this same instance, now empty.
    /// </summary>
    public void recycleAll()
    {
        foreach (GameObject obj in objUsingPool)
        {
            if (isUnusedToUnActive)
            {
                obj.SetActive(false);
            }
            objUnusingPool.Add(obj);
        }
        objUsingPool.Clear();
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers see later changes and must not keep indexes
    /// across getObject or recycle calls.
    /// </summary>
    public List<GameObject> getUsingObjs()
    {
        return objUsingPool;
    }

    public List<GameObject> getUnusingObjs()
    {
        return objUnusingPool;
    }

    public enum Reset
    {
        Prototype,
        Default,
        Dont
    };

    #region usual pool 

    /// <summary>
    /// Preset: the prototype is reused, clones share its parent and copy its local pose, and idle
    /// objects are inactive. setUnusedToUnActive comes last, so it also hides the prototype.
    /// </summary>
    public static GGameObjectPool CreatePrototypeUsual(GameObject prototypeObj)
    {
        return new GGameObjectPool(prototypeObj, true).setParent(prototypeObj.transform.parent)
            .setReset(Reset.Prototype).setUnusedToUnActive(true);
    }

    #endregion

    #region internal method

    private void init()
    {
        objUsingPool = new List<GameObject>();
        objUnusingPool = new List<GameObject>();
    }

    /// <summary>
    /// Returns null when neither a prototype nor a path is set. After reparenting, Reset.Prototype
    /// copies the prototype's local position, rotation and scale, Default uses identity values, and
    /// Dont leaves the transform as SetParent left it.
    /// </summary>
    private GameObject createObject()
    {
        GameObject prototypeObj;
        if (this.prototypeObj != null)
        {
            prototypeObj = this.prototypeObj;
        }
        else if (!string.IsNullOrEmpty(prototypeResPath))
        {
            prototypeObj = Resources.Load(this.prototypeResPath) as GameObject;
        }
        else
        {
            return null;
        }

        GameObject obj = MonoBehaviour.Instantiate(prototypeObj);
        obj.transform.SetParent(parent);
        switch (resetType)
        {
            case Reset.Prototype:
                obj.transform.localPosition = prototypeObj.transform.localPosition;
                obj.transform.localEulerAngles = prototypeObj.transform.localEulerAngles;
                obj.transform.localScale = prototypeObj.transform.localScale;
                break;
            case Reset.Default:
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localEulerAngles = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                break;
        }
        return obj;
    }

    #endregion
}
