/*
 * Keeps one shared pool of GameObjects keyed by object name, reusing recycled instances before
 * creating new ones from prefabs that are loaded through Resources and cached by name. Objects
 * handed out are parented under poolGetParent. Recycled objects are deactivated, moved to
 * recyclePos, parented under poolRecParent and appended to the list for their name. PrestrainObj
 * creates both parent transforms, so it has to run before RecycleAllObj, which reads
 * poolGetParent. Because every lookup uses obj.name, renaming an object that has been handed out
 * changes which list it returns to.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
    /// <summary>
    /// Created on the first GetInstance call and kept for the life of the process.
    /// </summary>
    private static ObjectPool instance;
    //外存对象的池（子对象挂载的父物体）
    public Transform poolGetParent;
    //回收对象的池（子对象挂载的父物体）
    private Transform poolRecParent;
    //外存对象的回收空间
    private Vector3 recyclePos = new Vector3(999, 999, 999);
    //对象池键值对应(名字对应对象)
    private Dictionary<string, List<GameObject>> pool;

    /// <summary>
    /// Keyed by object name rather than path, so "lu01" and "2lu01" load the same asset once each
    /// and keep separate cache entries.
    /// </summary>
    private Dictionary<string, GameObject> prefabs;
    //构造函数
    private ObjectPool()
    {
        pool = new Dictionary<string, List<GameObject>>();
        prefabs = new Dictionary<string, GameObject>();
    }

    //获取对象池实例
    public static ObjectPool GetInstance()
    {
        if (instance == null)
        {
            instance = new ObjectPool();
        }
        return instance;
    }

    /// <summary>
    /// 依据对象名字加载预制体
    /// </summary>
    /// <param name="objPlace">路径</param>
    /// <param name="objName">物体名字</param>
    /// <returns>预制对象</returns>
    public GameObject GetObj(string objPlace, string objName)
    {
        //定义外存对象
        GameObject obj = null;
        //对象已经存在池中
        if (pool.ContainsKey(objName) && pool[objName].Count > 0)
        {
            //在可用的对象中获取第一个
            obj = pool[objName][0];
            // This overload does not move a reused instance, so it stays at recyclePos until the
            // caller places it.
            obj.SetActive(true);
            pool[objName].Remove(obj);
            //设置对象通过的父物体
            obj.transform.SetParent(poolGetParent);
            return obj;
        }

        GameObject prefab = null;
        // The path is read only on a cache miss; after that, any path passed with the same name is
        // ignored.
        if(prefabs.ContainsKey(objName))
        {
            prefab = prefabs[objName];
        }
        else
        {
            prefab = Resources.Load<GameObject>(objPlace);
            prefabs.Add(objName, prefab);
        }
        
        //对象池不存在对应对象
        obj = GameObject.Instantiate(prefab);
        // Without this line the clone would be named "<prefab>(Clone)", and RecycleObj would file
        // it under that name instead of objName.
        obj.name = objName;
        obj.transform.SetParent(poolGetParent);
        return obj;
    }

    /// <summary>
    /// Same lookup as the overload above, but it also places the object at creatPos.
    /// </summary>
    public GameObject GetObj(string objPlace, string objName, Vector3 creatPos)
    {

        //定义外存对象
        GameObject obj = null;
        //对象已经存在池中
        if (pool.ContainsKey(objName) && pool[objName].Count > 0)
        {

            //在可用的对象中获取第一个
            obj = pool[objName][0];
            // The position is set before activation, so the object becomes active already at
            // creatPos rather than at the recycle point.
            obj.transform.position = creatPos;
            obj.SetActive(true);
            pool[objName].Remove(obj);
            //设置对象通过的父物体
            obj.transform.SetParent(poolGetParent);
            return obj;
        }

        GameObject prefab = null;
        if (prefabs.ContainsKey(objName))
        {
            prefab = prefabs[objName];
        }
        else
        {
            prefab = Resources.Load<GameObject>(objPlace);
            prefabs.Add(objName, prefab);
        }
        //对象池不存在对应对象
        obj = GameObject.Instantiate(prefab);
        obj.name = objName;
        obj.transform.position = creatPos;
        obj.transform.SetParent(poolGetParent);
        return obj;
    }

    /// <summary>
    /// 回收对象
    /// </summary>
    /// <param name="obj">对象</param>
    public void RecycleObj(GameObject obj)
    {
        // Recycling deactivates the object, moves it far away and reparents it under the recycle
        // parent, so RecycleAllObj no longer finds it among poolGetParent's children.
        obj.SetActive(false);
        obj.transform.position = recyclePos;
        obj.transform.SetParent(poolRecParent);

        //池中存在这个对象
        if (pool.ContainsKey(obj.name))
            pool[obj.name].Add(obj);

        else
            pool.Add(obj.name, new List<GameObject> { obj });
    }

    /// <summary>
    /// 预先加载对象到池中
    /// </summary>
    /// <param name="objPlace">路径</param>
    /// <param name="objName">对象名称</param>
    public GameObject PrestrainPool(string objPlace, string objName)
    {
        // Unlike GetObj this always instantiates, so each call grows the idle list for objName by
        // one.
        GameObject obj = null;
        GameObject prefab = null;
        if (prefabs.ContainsKey(objName))
        {
            prefab = prefabs[objName];
        }
        else
        {
            prefab = Resources.Load<GameObject>(objPlace);
            prefabs.Add(objName, prefab);
        }

        obj = GameObject.Instantiate(prefab);
        obj.name = objName;

        obj.transform.SetParent(poolRecParent);
        RecycleObj(obj);
        // The returned object is already idle in the pool, so a later GetObj may hand out this
        // same instance.
        return obj;
    }

    /// <summary>
    /// 预加载路段
    /// </summary>
    public void PrestrainObj()
    {
        // Only poolGetParent is tested, and both parents are created together. DontDestroyOnLoad
        // keeps the parents, and every pooled child, across scene loads.
        if (poolGetParent == null)
        {
            poolGetParent = new GameObject().transform;
            poolRecParent = new GameObject().transform;

            poolGetParent.name = "PoolGetParent";
            poolRecParent.name = "PoolRecParent";

            GameObject.DontDestroyOnLoad(poolGetParent.gameObject);
            GameObject.DontDestroyOnLoad(poolRecParent.gameObject);
        }

        // Preloads 20 each of "lu01" and "2lu01", then 5 each of the 26 names below, which makes
        // 170 instances per call. Counts are not checked, so calling this again adds another 170.
        for (int i = 0; i < 20; i++)
        {
            PrestrainPool("Prefabs/LU/lu01", "lu01");
            PrestrainPool("Prefabs/LU/lu01", "2lu01");
        }

        for (int i = 0; i < 5; i++)
        {
            PrestrainPool("Prefabs/LU/lu02", "lu02");
            PrestrainPool("Prefabs/LU/lu03", "lu03");
            PrestrainPool("Prefabs/LU/lu04", "lu04");
            PrestrainPool("Prefabs/LU/lu05", "lu05");
            PrestrainPool("Prefabs/LU/lu06", "lu06");
            PrestrainPool("Prefabs/LU/lu07", "lu07");

            // These names reuse the lu01–lu07 paths but get their own pool lists.
            PrestrainPool("Prefabs/LU/lu01", "lu001");
            PrestrainPool("Prefabs/LU/lu02", "lu002");
            PrestrainPool("Prefabs/LU/lu03", "lu003");
            PrestrainPool("Prefabs/LU/lu04", "lu004");
            PrestrainPool("Prefabs/LU/lu05", "lu005");
            PrestrainPool("Prefabs/LU/lu06", "lu006");
            PrestrainPool("Prefabs/LU/lu07", "lu007");


            PrestrainPool("Prefabs/LU/lu02", "2lu02");
            PrestrainPool("Prefabs/LU/lu03", "2lu03");
            PrestrainPool("Prefabs/LU/lu04", "2lu04");
            PrestrainPool("Prefabs/LU/lu05", "2lu05");
            PrestrainPool("Prefabs/LU/lu06", "2lu06");
            PrestrainPool("Prefabs/LU/lu07", "2lu07");

            PrestrainPool("Prefabs/LU/lu01", "2lu001");
            PrestrainPool("Prefabs/LU/lu02", "2lu002");
            PrestrainPool("Prefabs/LU/lu03", "2lu003");
            PrestrainPool("Prefabs/LU/lu04", "2lu004");
            PrestrainPool("Prefabs/LU/lu05", "2lu005");
            PrestrainPool("Prefabs/LU/lu06", "2lu006");
            PrestrainPool("Prefabs/LU/lu07", "2lu007");
        }
    }

    /// <summary>
    /// 回收所有外存对象
    /// </summary>
    public void RecycleAllObj()
    {
        // Child 0 is taken every time because RecycleObj moves it under the recycle parent, which
        // lowers childCount on each pass.
        while (poolGetParent.childCount > 0)
        {
            RecycleObj(poolGetParent.GetChild(0).gameObject);
        }
    }


}
