/*
 * Loads the card game prefab from Resources once, caches it under a fixed key, and creates copies
 * of it under a given parent. Init only loads the prefab early, because GetSmallerCard loads it on
 * first use anyway.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SmallerCardResource {
    /// <summary>
    /// Holds the loaded prefab; the result of the first load is stored even if it is null, and it
    /// is never loaded again.
    /// </summary>
    static readonly Dictionary<string, GameObject> ResourceDic = new Dictionary<string, GameObject>();
    static readonly string ResourceSmallerCard = "SmallerCardGame";
    static readonly string ResourcePath = "Prefabs/UI/SmallerCardGame";

    private static bool _initFlag = false;
    public static void Init() {
        if (!_initFlag) {
            _initFlag = true;
            GetSmallerCardResource();
        }
    }

    private static GameObject GetSmallerCardResource() {
        if (!ResourceDic.ContainsKey(ResourceSmallerCard)) {
            GameObject gameObject = (GameObject)Resources.Load(ResourcePath + "/" + ResourceSmallerCard);
            ResourceDic.Add(ResourceSmallerCard, gameObject);
        }
        return ResourceDic[ResourceSmallerCard];
    }

    public static SmallerCardGame GetSmallerCard(Transform tfNode) {
        // Passing true keeps the world position while the copy is parented, so the next two lines
        // then reset its local position and scale. GetComponent returns null if the prefab has no
        // SmallerCardGame.
        GameObject gameObject = MonoBehaviour.Instantiate(GetSmallerCardResource(), tfNode,true) as GameObject;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        return gameObject.GetComponent<SmallerCardGame>();
    }
}
