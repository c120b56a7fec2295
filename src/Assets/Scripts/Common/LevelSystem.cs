/*
 * Builds level roads by chaining pooled tile prefabs end to end, reading tile codes and building
 * codes from the two level tables, and sets skins and fog through other singletons. In Common mode
 * one map is built from the requested ID. Otherwise two random maps are built as road 1 and road
 * 2, and each NextLevel call recycles the older road and rebuilds it after the newer one.
 * Placement state (targetPos, the last tile gGo, and the two tracking lists) carries across calls,
 * so each new segment continues where the previous one ended.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSystem
{
    /// <summary>
    /// Created on first access and kept in _instance for every later call.
    /// </summary>
    public static LevelSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelSystem();
            }
            return _instance;
        }
    }

    public LevelStata pLstata
    {
        get { return mLstata; }
    }

    private Dictionary<string, LevelData> lDataDict = null;
    private Dictionary<string, LevelBuildData> lBuildDict = null;

    private Material skinMate01;
    private Material skinMate02;

    private SceneManager mSceneManager;

    private GamePanel mGamePanel;
    /// <summary>
    /// World position for the next piece; each tile moves it to an anchor point of the previous
    /// tile.
    /// </summary>
    private Vector3 targetPos = Vector3.zero;
    /// <summary>
    /// Last tile placed; its ForwardPoint or RightPoint child gives the position of the following
    /// tile.
    /// </summary>
    private GameObject gGo = null;
    /// <summary>
    /// Fog value saved when a road's transfer point is placed, applied on the next NextLevel call.
    /// </summary>
    private string endFog;

    private LevelStata mLstata;
    /// <summary>
    /// Pooled tiles and buildings of road 1 and road 2, kept so a whole road can be returned to the
    /// pool at once.
    /// </summary>
    private List<GameObject> luList1;
    private List<GameObject> luList2;
    public int nLevelNum;//关卡序号
    /// <summary>
    /// Parity picks which road NextLevel rebuilds; InitLevel sets it to 2 so the first call
    /// rebuilds road 1.
    /// </summary>
    private int nextNum = 0;

    private void LoadData()
    {
        // Tables are read only once; the scene manager, materials and game panel are fetched again
        // on every call.
        if (lDataDict == null)
        {
            lDataDict = LevelEditorData.LoadLevelData();
        }
        if (lBuildDict == null)
        {
            lBuildDict = LevelEditorData.LoadBuildData();
        }

        mSceneManager = SceneManager.Instance;
        skinMate01 = Resources.Load<Material>("Lu01");
        skinMate02 = Resources.Load<Material>("Lu02");
        mGamePanel = (GamePanel)UIManage.Instance.GetPanel("GamePanel");
    }

    public void InitLevel(string index, LevelStata ls)
    {
        LoadData();

        // Placement restarts at the origin with no previous tile, so the first tile is created
        // fresh at Vector3.zero.
        targetPos = Vector3.zero;
        gGo = null;
        if (ls == LevelStata.Common)
        {
            // An unknown ID builds nothing; only the reset above has taken effect.
            if (!lDataDict.ContainsKey(index))
            {
                return;
            }
            mLstata = ls;
            CreatMap(index);
        }
        else
        {
            luList1 = new List<GameObject>();
            luList2 = new List<GameObject>();
            mLstata = ls;
            nextNum = 2;
            // Integer Random.Range excludes its upper bound, so IDs 101 to 110 are picked; each
            // must exist in both tables.
            int creatIndex = Random.Range(101, 111);
            CreatWJMap(creatIndex.ToString(), 1, false);
            // Fog index is the skin number minus 1000, e.g. skin "1003" gives "3".
            string fogStr = (int.Parse(lDataDict[creatIndex.ToString()].Skin) - 1000).ToString();
            EnvSystem.Instance.InitIndex(fogStr);

            creatIndex = Random.Range(101, 111);
            // Road 2 continues from road 1's end because targetPos and gGo carry over, and it is
            // built with a transfer point, which sets endFog.
            CreatWJMap(creatIndex.ToString(), 2 ,true);
        }
    }

    public void NextLevel()
    {
        EnvSystem.Instance.ChangeColor(endFog);
        nLevelNum += 1;
        // Once the number reaches 110 it wraps back to 101.
        if (nLevelNum == 110)
        {
            nLevelNum = 101;
        }
        int creatIndex = Random.Range(101, 111);
        nextNum += 1;
        // nextNum 3 rebuilds road 1, 4 rebuilds road 2, and so on. The older road is cleared and
        // rebuilt after the newer one, whose end is still held in targetPos and gGo.
        if (nextNum % 2 == 1)
        {
            for (int i = 0; i < luList1.Count;i ++) 
            {
                ObjectPool.GetInstance().RecycleObj(luList1[i]);
            }
            luList1.Clear();
            CreatWJMap(creatIndex.ToString(), 1, true);
        }
        else
        {
            for (int i = 0; i < luList2.Count; i++)
            {
                ObjectPool.GetInstance().RecycleObj(luList2[i]);
            }
            luList2.Clear();
            CreatWJMap(creatIndex.ToString(), 2, true);
        }
    }

    private void CreatMap(string data)
    {
        string str = lDataDict[data].Data;
        string fogStr = (int.Parse(lDataDict[data].Skin) - 1000).ToString();
        EnvSystem.Instance.InitIndex(fogStr);

        ChangeSkin(lDataDict[data].Skin);

        gGo = ObjectPool.GetInstance().GetObj("Prefabs/LU/Lu01", "Lu01", targetPos);

        // Tokens are read from index 1, so the first entry of Data is never placed; building codes
        // are indexed in step with the tiles.
        string[] datas = str.Split('|');
        string[] buildData = lBuildDict[data].Data.Split('|');
        for (int i = 1; i < datas.Length; i++)
        {
            switch (datas[i])
            {
                case "666":
                    // A "666" token only drops a transfer point at the current position; continue
                    // skips the building and the tile for that step.
                    GameObject fPoint = ObjectPool.GetInstance().GetObj("Prefabs/LU/FPoint", "FPoint");
                    fPoint.transform.position = targetPos;
                    continue;

                case "01":
                case "02":
                case "03":
                case "04":
                case "05":
                case "06":
                case "07":
                    // gGo is still the previous tile here, so the new position is that tile's
                    // forward anchor.
                    targetPos = gGo.transform.Find("ForwardPoint").position;
                    break;

                case "00":
                    targetPos = gGo.transform.Find("ForwardPoint").position;

                    // Besides advancing, "00" reports a point offset by (6, 0, -12) to the game
                    // panel; "000" below reports the position without offset.
                    mGamePanel.GetTargetPos(targetPos + new Vector3(6.0f, 0, -12));
                    break;

                case "001":
                case "002":
                case "003":
                case "004":
                case "005":
                case "006":
                case "007":
                    targetPos = gGo.transform.Find("RightPoint").position;
                    break;

                case "000":
                    targetPos = gGo.transform.Find("RightPoint").position;

                    mGamePanel.GetTargetPos(targetPos);
                    break;
            }
            // Building codes "00" and "000" mean no building, and an index past the end of the
            // build list places none.
            if (i < buildData.Length && buildData[i] != "00" && buildData[i] != "000")
            {
                GameObject buildGo = ObjectPool.GetInstance().GetObj("Prefabs/Build/build_" + buildData[i], "build_" + buildData[i]);
                buildGo.transform.position = targetPos;
            }

            // Unlike CreatWJMap, "00" and "000" still place a tile here (Lu00, Lu000). A code not
            // listed above places its tile at the unchanged position.
            GameObject go = ObjectPool.GetInstance().GetObj("Prefabs/LU/Lu" + datas[i], "Lu" + datas[i]);
            go.transform.position = targetPos;
            gGo = go;
        }
    }

    /**
     * data : 色表ID
     * luIndex : 几号路面
     * isFPoint : 是否创建传送点
     */ 
    private void CreatWJMap(string data, int luIndex, bool isFPoint = false)
    {
        string str = lDataDict[data].Data;

        ChangeSkin(lDataDict[data].Skin, luIndex);

        if (gGo == null)
        {
            gGo = ObjectPool.GetInstance().GetObj("Prefabs/LU/Lu01", "Lu01", targetPos);
        }
        string[] datas = str.Split('|');
        string[] buildData = lBuildDict[data].Data.Split('|');
        for (int i = 1; i < datas.Length; i++)
        {
            // Marker codes are skipped entirely in this mode: no tile, building or panel update.
            if (datas[i] == "00" || datas[i] == "000" || datas[i] == "666")
            {
                continue;
            }

            // The tile is fetched before targetPos moves but positioned only after, so the switch
            // below still reads anchors from the previous tile.
            GameObject go = GetLuObj(luIndex, datas[i]);

            if (isFPoint)
            {
                // The transfer point goes at the middle index, e.g. 21 entries gives i = 10; if
                // that entry is a skipped marker, none is placed. endFog becomes the skin plus
                // 1000, e.g. "1003" gives "2003".
                if (i == datas.Length / 2)
                {
                    GameObject fPoint = ObjectPool.GetInstance().GetObj("Prefabs/LU/FPoint", "FPoint", targetPos);
                    string fogStr = (int.Parse(lDataDict[data].Skin) + 1000).ToString();
                    endFog = fogStr;
                }
            }
            switch (datas[i])
            {
                case "01":
                case "02":
                case "03":
                case "04":
                case "05":
                case "06":
                case "07":
                    targetPos = gGo.transform.Find("ForwardPoint").position;
                    break;

                case "001":
                case "002":
                case "003":
                case "004":
                case "005":
                case "006":
                case "007":
                    targetPos = gGo.transform.Find("RightPoint").position;
                    break;
            }
            if (i < buildData.Length && buildData[i] != "00" && buildData[i] != "000")
            {
                GameObject buildGo = ObjectPool.GetInstance().GetObj("Prefabs/Build/build_" + buildData[i], "build_" + buildData[i]);
                buildGo.transform.position = targetPos;
                // Buildings join the same road list as the tiles, so NextLevel recycles them
                // together.
                if (luIndex == 1)
                {
                    luList1.Add(buildGo);
                }
                else
                {
                    luList2.Add(buildGo);
                }
            }
            
            go.transform.position = targetPos;
            gGo = go;
        }
    }

    /// <summary>
    /// Road 1 tiles come from Prefabs/LU, and road 2 tiles from Prefabs/LU2 under a "2Lu" pool key.
    /// Any other index returns null and tracks nothing.
    /// </summary>
    private GameObject GetLuObj(int luIndex, string str)
    {
        GameObject go;
        if (luIndex == 1)
        {
            go = ObjectPool.GetInstance().GetObj("Prefabs/LU/Lu" + str, "Lu" + str);
            luList1.Add(go);
            return go;
        }
        else if (luIndex == 2)
        {
            go = ObjectPool.GetInstance().GetObj("Prefabs/LU2/Lu" + str, "2Lu" + str);
            luList2.Add(go);
            return go;
        }
        return null;
    }

    /// <summary>
    /// Texture index is the skin number minus 1001, e.g. "1003" selects skinTex[2], and int.Parse
    /// throws on non-numeric text. Road 1 sets material Lu01 and any other index sets Lu02. This
    /// changes the loaded material itself, so it shows on every renderer sharing it.
    /// </summary>
    private void ChangeSkin(string skinStr, int skinIndex = 1)
    {
        if (skinIndex == 1)
        {
            int skinInt = int.Parse(skinStr);
            skinInt = skinInt - 1001;
            Texture texture = mSceneManager.skinTex[skinInt];
            skinMate01.SetTexture("_MainTex", texture);
        }
        else
        {
            int skinInt = int.Parse(skinStr);
            skinInt = skinInt - 1001;
            Texture texture = mSceneManager.skinTex[skinInt];
            skinMate02.SetTexture("_MainTex", texture);
        }
    }

    /// <summary>
    /// Backing field for Instance, null until first access.
    /// </summary>
    private static LevelSystem _instance = null;

}
