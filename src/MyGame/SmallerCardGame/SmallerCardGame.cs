/*
 * Runs a slot-based merge game on a Unity UI panel. Each numbered slot has a background tile, a
 * draggable card and a level/gold label, and DgItemManager keeps all three in static dictionaries
 * keyed by the 1-based slot index. A host passes an ISmallerCard to ShowIt and then picks a slot
 * count, which clears the grid and refills it; later calls grow or shrink the grid, add cards, or
 * save and restore a text snapshot. Dragging a card reports the start and the drop through one
 * callback, which highlights matching tiles and then settles the drop as a delete, a move/swap or
 * a merge. A per-frame timer drops gift and ad boxes into empty slots, and the total output is
 * sent back to the host after most changes.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The static fields hold the templates, parents and current slot count, so the static Create_*
/// helpers and the nested DgItemManager can reach them; every instance of this component shares
/// them. CreateIt must run before any level is chosen, because each Create_* helper clones a
/// template that CreateIt finds.
/// </summary>
public class SmallerCardGame : MonoBehaviour
{
    /// <summary>
    /// These are the hidden template objects and the containers their clones go under, set once by
    /// CreateIt, so each kind of item is grouped under its own node.
    /// </summary>
    private static Transform _bgItem;
    private static Transform _bgParent;
    private static Transform _dgItem;
    private static Transform _dgParent;
    private static Transform _numItem;
    private static Transform _numParent;
    /// <summary>
    /// A card sits under this container while it is dragged. OnDgItemClick moves the card here when
    /// the drag starts and back to _dgParent on the drop.
    /// </summary>
    private static Transform _dgActivityParent;
    private static RecycleItem _recycleItem;

    /// <summary>
    /// Exclusive upper bound for Random.Range in GameCreate, so the roll is 0, 1 or 2.
    /// </summary>
    private const int MaxIndex = 3;

    /// <summary>
    /// Current slot count, -1 until a level is chosen. Every Create_* helper places items with
    /// PosListLevel[_gameLevel][index - 1], so this must already hold the new count before those
    /// helpers run.
    /// </summary>
    private static int _gameLevel = -1;
    /// <summary>
    /// GameLevelDown and SetLevelInfo check against this slot-count range; GameLevelUp checks only
    /// the upper end.
    /// </summary>
    private const int MinGameLevel = 4;
    private const int MaxGameLevel = 12;

    /// <summary>
    /// Range of normal card levels. A level-50 card cannot merge any further, and a tile holding
    /// one is not a swap target.
    /// </summary>
    private const int MinCarLevel = 1;
    private const int MaxCarLevel = 50;

    /// <summary>
    /// These two levels mark a gift box (99) and an ad box (98). They sit in the same level fields
    /// as normal cards, so the checks below exclude them alongside 0, which marks an empty slot.
    /// </summary>
    private const int SpecialId = 99;
    private const int SpecialAdsId = 98;

    /// <summary>
    /// Slot index of the ad box on the grid, or -1. While it is set, Update runs neither drop
    /// timer. It stays set after the box is clicked so GameAdsCar can fill that slot.
    /// </summary>
    private static int AdsIndex = -1;

    /// <summary>
    /// Highest card level reached. DragAnalysis raises it after a merge, and it is saved and
    /// restored through GetLevelInfo and SetLevelInfo.
    /// </summary>
    private static int _curMaxCarLevel = 1;

    /// <summary>
    /// Half-transparent white, applied to the ghost image shown on a dragged card's origin tile.
    /// </summary>
    private static Color _alphaImgColor = new Color(1f, 1f, 1f, 0.5f);

    /// <summary>
    /// Resource path for card sprites. The level is formatted with two digits, so level 7 loads
    /// Card07 and the gift box loads Card99.
    /// </summary>
    private const string ImgPath = "Prefabs/UI/CardImg/Card{0}";
    private const string CoinPrefix = "+¥";

    /// <summary>
    /// Host callbacks, set by ShowIt and cleared by HideIt. Every call into it is null-checked, so
    /// the grid keeps working with no host attached.
    /// </summary>
    private static ISmallerCard _iSmallerCard;

    private readonly bool _useDropBox = true;

    /// <summary>
    /// Seconds since the last gift-box drop; a drop is tried once this passes MaxDropTime.
    /// </summary>
    private float _curDropTime;
    private const float MaxDropTime = 20f;
    private const float InitDropTime = 0f;

    /// <summary>
    /// Seconds since the last ad-box drop, counted only while SmallerCardShareData.UseAdsDropBox is
    /// on.
    /// </summary>
    private float _curAdsDropTime;
    private const float MaxAdsDropTime = 60f;
    private const float InitAdsDropTime = 0f;

    /// <summary>
    /// Stretches the root and its node containers to fill their parents and pins the recycle area
    /// by its bottom-left anchor. It then caches the three item templates, adds their behaviours
    /// and hides them, so only clones ever appear.
    /// </summary>
    public void CreateIt()
    {
        RectTransform theRectTransform = transform.GetComponent<RectTransform>();
        theRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        theRectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        theRectTransform.anchorMin = Vector2.zero;
        theRectTransform.anchorMax = Vector2.one;
        theRectTransform.localPosition = Vector3.zero;

        RectTransform dragRect = transform.Find("DragPanel").GetComponent<RectTransform>();
        dragRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        dragRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        dragRect.anchorMin = Vector2.zero;
        dragRect.anchorMax = Vector2.one;
        // Pulls DragPanel's top edge down 520 units, so the play area leaves out a strip at the
        // top.
        dragRect.offsetMax = new Vector2(0, -520);

        RectTransform bgNodeRect = transform.Find("DragPanel/BgNode").GetComponent<RectTransform>();
        bgNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        bgNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        bgNodeRect.anchorMin = Vector2.zero;
        bgNodeRect.anchorMax = Vector2.one;
        bgNodeRect.localPosition = Vector3.zero;

        RectTransform dgNodeRect = transform.Find("DragPanel/DgNode").GetComponent<RectTransform>();
        dgNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        dgNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        dgNodeRect.anchorMin = Vector2.zero;
        dgNodeRect.anchorMax = Vector2.one;
        dgNodeRect.localPosition = Vector3.zero;

        RectTransform numNodeRect = transform.Find("DragPanel/NumNode").GetComponent<RectTransform>();
        numNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        numNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        numNodeRect.anchorMin = Vector2.zero;
        numNodeRect.anchorMax = Vector2.one;
        numNodeRect.localPosition = Vector3.zero;

        RectTransform dgActivityNodeRect = transform.Find("DragPanel/DgActivityNode").GetComponent<RectTransform>();
        dgActivityNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        dgActivityNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        dgActivityNodeRect.anchorMin = Vector2.zero;
        dgActivityNodeRect.anchorMax = Vector2.one;
        dgActivityNodeRect.localPosition = Vector3.zero;

        RectTransform recycleNodeRect = transform.Find("DragPanel/RecycleNode").GetComponent<RectTransform>();
        recycleNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 0);
        recycleNodeRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        recycleNodeRect.anchorMin = Vector2.zero;
        // Both anchors sit at the bottom-left corner, so the anchored position set next is
        // measured from that corner.
        recycleNodeRect.anchorMax = Vector2.zero;
        recycleNodeRect.anchoredPosition3D = SmallerCardGlobalData.RecycleAnchoredPosition3D;

        _bgParent = transform.Find("DragPanel/BgNode");
        _dgParent = transform.Find("DragPanel/DgNode");
        _numParent = transform.Find("DragPanel/NumNode");

        // The template is turned off after its component is added; each clone turns itself on
        // again in the Create_* helpers.
        _bgItem = transform.Find("DragPanel/BgItem");
        _bgItem.gameObject.AddComponent<BgItem>();
        _bgItem.localScale = Vector3.one;
        _bgItem.gameObject.SetActive(false);

        _dgItem = transform.Find("DragPanel/DgItem");
        _dgItem.gameObject.AddComponent<DgItem>();
        _dgItem.localScale = Vector3.one;
        _dgItem.gameObject.SetActive(false);

        _numItem = transform.Find("DragPanel/NumItem");
        _numItem.gameObject.AddComponent<NumItem>();
        _numItem.localScale = Vector3.one;
        _numItem.gameObject.SetActive(false);

        _dgActivityParent = transform.Find("DragPanel/DgActivityNode");

        // The recycle area gets its behaviour here and is kept in a static field, so the static
        // OnDgItemClick can enlarge it and test drops against it.
        _recycleItem = transform.Find("DragPanel/RecycleNode").gameObject.AddComponent<RecycleItem>();
        _recycleItem.CreateIt();

        // Both timers start from zero, so the first drops come a full interval after setup.
        _curDropTime = InitDropTime;
        _curAdsDropTime = InitAdsDropTime;
    }

    /// <summary>
    /// Only stores the host; GameLevelSelect or SetLevelInfo builds the grid itself.
    /// </summary>
    public void ShowIt(ISmallerCard iValue)
    {
        _iSmallerCard = iValue;
    }

    /// <summary>
    /// Drops the host first, then destroys every slot item and resets AdsIndex through GameRelease.
    /// </summary>
    public void HideIt()
    {
        _iSmallerCard = null;

        DgItemManager.GameRelease();
    }
    /// <summary>
    /// Each frame adds elapsed time to the drop timers. When a timer passes its limit it resets and
    /// a box goes into a random empty slot; if no slot is free, nothing appears but the timer still
    /// resets. With no grid built, BgDic is empty and nothing drops.
    /// </summary>
    private void Update()
    {
        if (!_useDropBox)
        {
            return;
        }
        // The ad timer is checked first. If it places a box, AdsIndex is set, so the gift timer
        // below skips that same frame.
        if(SmallerCardShareData.UseAdsDropBox && AdsIndex == -1)
        {
            _curAdsDropTime += Time.deltaTime;
            if (_curAdsDropTime > MaxAdsDropTime)
            {
                _curAdsDropTime = 0f;
                CreateItem_AdsBox(SpecialAdsId);
            }
        }
        if(AdsIndex == -1)
        {
            _curDropTime += Time.deltaTime;
            if (_curDropTime > MaxDropTime)
            {
                _curDropTime = 0f;
                CreateItem_GiftBox(SpecialId);
            }
        }
    }

    /// <summary>
    /// Thresholds for the suffixes in ChangeBigNumToKMB, each a thousand times the next: 10^18,
    /// 10^15, 10^12, 10^9, 10^6 and 10^3.
    /// </summary>
    private static ulong abNum = 1000000000000000000;
    private static ulong aaNum = 1000000000000000;

    private static ulong tNum = 1000000000000;
    private static ulong bNum = 1000000000;
    private static ulong mNum = 1000000;
    private static ulong kNum = 1000;
    /// <summary>
    /// Shortens a coin amount using the largest threshold it reaches. For example, 1,234,567
    /// becomes 1.23m and 2,000 becomes 2k. Below 1,000 the plain number is printed.
    /// </summary>
    private static string ChangeBigNumToKMB(ulong bigNum)
    {
        string str = string.Empty;
        if (bigNum >= abNum)
        {
            str = CalCulateNum(str, bigNum, abNum) + "ab";
        }
        else if (bigNum >= aaNum)
        {
            str = CalCulateNum(str, bigNum, aaNum) + "aa";
        }
        else if (bigNum >= tNum)
        {
            str = CalCulateNum(str, bigNum, tNum) + "t";
        }
        else if (bigNum >= bNum)
        {
            str = CalCulateNum(str, bigNum, bNum) + "b";
        }
        else if (bigNum >= mNum)
        {
            str = CalCulateNum(str, bigNum, mNum) + "m";
        }
        else if (bigNum >= kNum)
        {
            str = CalCulateNum(str, bigNum, kNum) + "k";
        }
        else
        {
            // Values here are below 1,000, so the int cast keeps the value.
            str = ((int)bigNum).ToString(); 
        }
        return str;
    }

    /// <summary>
    /// The integer part is bigNum / levelNum, truncated. The fraction is the remainder over
    /// levelNum, printed with the invariant culture so the separator is a dot, with its leading "0"
    /// cut off. For 1500 / 1000 the integer part is 1 and the remainder 500, and 0.5 becomes ".5",
    /// giving "1.5". The str argument is overwritten, not appended to.
    /// </summary>
    private static string CalCulateNum(string str, decimal bigNum, decimal levelNum)
    {
        str = ((int)(bigNum / levelNum)).ToString();
        decimal dDouble = bigNum % levelNum;
        // An exact multiple has no fraction part, so 2,000,000 becomes "2" and the caller adds
        // "m".
        if (dDouble == 0)
        {
            return str;
        }
        string strB = "." + (dDouble / levelNum).ToString(System.Globalization.CultureInfo.InvariantCulture).Substring(2);
        // Three characters are the dot plus two digits, so longer fractions are cut, not rounded:
        // 1,999 shows as 1.99k and 1,234,567 as 1.23m.
        if (strB.Length >= 3)
        {
            str += strB.Substring(0, 3);
        }
        else
        {
            str += strB;
        }
        return str;
    }

    /// <summary>
    /// Stores the slot count before GameLevel rebuilds the grid, because the Create_* helpers read
    /// it for positions.
    /// </summary>
    public void GameLevelSelect(int index)
    {
        _gameLevel = index;
        GameLevel(_gameLevel);
    }

    /// <summary>
    /// Adds one slot, up to MaxGameLevel; at the top it does nothing. The new count is stored
    /// before the overload lays the items out again, and output is then recalculated.
    /// </summary>
    public void GameLevelUp()
    {
        int nextLevel = _gameLevel + 1;
        if (nextLevel <= MaxGameLevel)
        {
            _gameLevel = nextLevel;
            GameLevelUp(_gameLevel);
            DgItemManager.CalculateOutPutGold();
        }
    }
    /// <summary>
    /// Moves every existing item to its place in the new layout and adds an empty tile for any slot
    /// that has none, keeping each tile's level. Cards and labels are only moved, never created, so
    /// a new slot starts as an empty tile. Does nothing when the layout table has no entry for this
    /// count.
    /// </summary>
    private void GameLevelUp(int index)
    {
        if (SmallerCardGlobalData.PosListLevel.ContainsKey(index))
        {
            Dictionary<int, BgItem> bgDic = DgItemManager.GetBgDic();
            Dictionary<int, DgItem> dgDic = DgItemManager.GetDgDic();
            Dictionary<int, NumItem> numDic = DgItemManager.GetNumDic();

            for (int i = 0; i < index; i++)
            {
                int tempIndex = i + 1;
                if (bgDic.ContainsKey(tempIndex))
                {
                    Create_BgItem(tempIndex, bgDic[tempIndex].GetLevel());
                }
                else
                {
                    Create_BgItem(tempIndex, 0);
                }
                if (dgDic.ContainsKey(tempIndex))
                {
                    Create_DgItem(tempIndex, dgDic[tempIndex].GetLevel());
                }
                if (numDic.ContainsKey(tempIndex))
                {
                    // The label takes its level from the tile, which was written just above.
                    Create_NumItem(tempIndex, bgDic[tempIndex].GetLevel());
                }
            }
        }
    }

    /// <summary>
    /// Removes one slot, down to MinGameLevel. The last slot's tile, card and label are destroyed
    /// whatever they held.
    /// </summary>
    public void GameLevelDown()
    {
        int nextLevel = _gameLevel - 1;
        if (nextLevel >= MinGameLevel)
        {
            _gameLevel = nextLevel;
            GameLevelDown(_gameLevel);
            DgItemManager.CalculateOutPutGold();
        }
    }

    //销毁超过上限的Item
    private void GameLevelDown(int index)
    {
        if (SmallerCardGlobalData.PosListLevel.ContainsKey(index))
        {
            // Items in slots 1..index are moved to the smaller layout and their indices kept. If
            // the layout table's size differs from index, the lists stay empty and ClearSomeItem
            // then destroys everything.
            List<Vector3> posList = SmallerCardGlobalData.PosListLevel[index];
            List<int> bgIndexList = new List<int>();
            List<int> dgIndexList = new List<int>();
            List<int> numIndexList = new List<int>();

            Dictionary<int, BgItem> bgDic = DgItemManager.GetBgDic();
            Dictionary<int, DgItem> dgDic = DgItemManager.GetDgDic();
            Dictionary<int, NumItem> numDic = DgItemManager.GetNumDic();

            if (posList.Count == index)
            {
                for (int i = 0; i < index; i++)
                {
                    int tempIndex = i + 1;
                    if (bgDic.ContainsKey(tempIndex))
                    {
                        Create_BgItem(tempIndex, bgDic[tempIndex].GetLevel());
                        bgIndexList.Add(bgDic[tempIndex].GetIndex());
                    }
                    if (dgDic.ContainsKey(tempIndex))
                    {
                        Create_DgItem(tempIndex, dgDic[tempIndex].GetLevel());
                        dgIndexList.Add(dgDic[tempIndex].GetIndex());
                    }
                    if (numDic.ContainsKey(tempIndex))
                    {
                        Create_NumItem(tempIndex, numDic[tempIndex].GetLevel());
                        numIndexList.Add(numDic[tempIndex].GetIndex());
                    }
                }
            }
            ClearSomeItem(bgIndexList, dgIndexList, numIndexList);
            // A pending ad box in a removed slot is gone, so its index is dropped; a box at or
            // below the new count stays pending.
            if (AdsIndex > index)
            {
                AdsIndex = -1;
            }
        }
    }

    /// <summary>
    /// All three speed modes do the same thing: push SmallerCardShareData.GoldAniSpeed to every
    /// label's animator. The host must set that value before calling.
    /// </summary>
    public void GameSpeedSuper()
    {
        DgItemManager.SetBgGoldAniSpeed();
    }
    public void GameSpeedUp()
    {
        DgItemManager.SetBgGoldAniSpeed();
    }
    public void GameSpeedNormal()
    {
        DgItemManager.SetBgGoldAniSpeed();
    }

    /// <summary>
    /// Both refresh each label's coin text from SmallerCardShareData.GoldMultiple and resend the
    /// output total, so the multiplier must be set first.
    /// </summary>
    public void GameGoldX2()
    {
        DgItemManager.SetBgGoldTextValue();
    }
    public void GameGoldNormal()
    {
        DgItemManager.SetBgGoldTextValue();
    }

    /// <summary>
    /// Places a card of the given level in a random empty tile (level 0). Returns false for a level
    /// outside 1..50 or when every tile holds something. Only tiles in BgDic count, so with no grid
    /// built it returns false.
    /// </summary>
    public bool GameAddCar(int level)
    {
        if (level > MaxCarLevel || level < MinCarLevel)
        {
            return false;
        }
        List<int> tempkeyList = new List<int>();
        Dictionary<int, BgItem> bgDic = DgItemManager.GetBgDic();
        foreach (KeyValuePair<int, BgItem> bgPair in bgDic)
        {
            if (bgPair.Value.GetLevel() == 0)
            {
                tempkeyList.Add(bgPair.Key);
            }
        }
        if (tempkeyList.Count > 0)
        {
            int randomIndex = tempkeyList[UnityEngine.Random.Range(0, tempkeyList.Count)];

            Create_BgItem(randomIndex, level);
            Create_DgItem(randomIndex, level);
            Create_NumItem(randomIndex, level);

            DgItemManager.CalculateOutPutGold();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills the ad box's slot with a card of the given level and clears the pending index. Relies
    /// on AdsIndex naming a live slot, as set by CreateItem_AdsBox or GameCreate_WithInfo.
    /// Create_DgItem rebuilds the card if the box was already released.
    /// </summary>
    public void GameAdsCar(int level)
    {
        Create_BgItem(AdsIndex, level);
        Create_DgItem(AdsIndex, level);
        Create_NumItem(AdsIndex, level);

        AdsIndex = -1;
        DgItemManager.CalculateOutPutGold();
    }
    /// <summary>
    /// Clears the pending ad slot without placing a card, which lets both drop timers run again.
    /// </summary>
    public void GameAdsCar_Release()
    {
        AdsIndex = -1;
    }

    /// <summary>
    /// Full rebuild: destroy every item, refill all slots at random, then report the new output.
    /// </summary>
    private void GameLevel(int index)
    {
        DgItemManager.GameRelease();
        GameCreate(index);
        DgItemManager.CalculateOutPutGold();
    }

    /// <summary>
    /// Fills slots 1..index at random. A roll of 1 or 2 becomes that card level, and a roll of 0
    /// flips a coin between an empty slot and a gift box. So each slot is level 1 or 2 with chance
    /// 1/3 each, and empty or a gift with 1/6 each. Items are made only when the layout table lists
    /// exactly index positions.
    /// </summary>
    private void GameCreate(int index)
    {
        if (SmallerCardGlobalData.PosListLevel.ContainsKey(index))
        {
            List<Vector3> posList = SmallerCardGlobalData.PosListLevel[index];
            List<int> bgIndexList = new List<int>();
            List<int> dgIndexList = new List<int>();
            List<int> numIndexList = new List<int>();

            if (posList.Count == index)
            {
                for (int i = 0; i < index; i++)
                {
                    int tempIndex = i + 1;

                    int ran = UnityEngine.Random.Range(0, MaxIndex);
                    int defaultId = 0;
                    if (ran != 0)
                    {
                        defaultId = ran;
                    }
                    else
                    {
                        int specialRan = UnityEngine.Random.Range(0, 2);
                        if (specialRan != 0)
                        {
                            defaultId = SpecialId;
                        }
                    }

                    dgIndexList.Add(tempIndex);
                    Create_DgItem(tempIndex, defaultId);

                    bgIndexList.Add(tempIndex);
                    Create_BgItem(tempIndex, defaultId);
                    
                    numIndexList.Add(tempIndex);
                    Create_NumItem(tempIndex, defaultId);
                }
            }
            // ClearSomeItem removes anything whose index was not written above; straight after
            // GameRelease the dictionaries are already empty.
            ClearSomeItem(bgIndexList, dgIndexList, numIndexList);
        }
    }

    /// <summary>
    /// Destroys and unregisters every tile, card and label whose stored index is not in the
    /// matching keep list. Each pass first copies the entries to remove, since a Dictionary cannot
    /// change while it is enumerated. The test uses GetIndex(), which the Create_* helpers keep
    /// equal to the dictionary key.
    /// </summary>
    private void ClearSomeItem(List<int> bgList, List<int> dgList, List<int> numList)
    {
        Dictionary<int, BgItem> removeBgList = new Dictionary<int, BgItem>();
        Dictionary<int, DgItem> removeDgList = new Dictionary<int, DgItem>();
        Dictionary<int, NumItem> removeNumList = new Dictionary<int, NumItem>();

        Dictionary<int, BgItem> bgDic = DgItemManager.GetBgDic();
        Dictionary<int, DgItem> dgDic = DgItemManager.GetDgDic();
        Dictionary<int, NumItem> numDic = DgItemManager.GetNumDic();

        //判断将要被删除的物体
        foreach (KeyValuePair<int, BgItem> dic in bgDic)
        {
            if (!bgList.Contains(dic.Value.GetIndex()))
            {
                removeBgList.Add(dic.Key, dic.Value);
            }
        }
        foreach (KeyValuePair<int, BgItem> item in removeBgList)
        {
            Destroy(bgDic[item.Key].gameObject);
            bgDic.Remove(item.Key);
        }

        foreach (KeyValuePair<int, DgItem> dic in dgDic)
        {
            if (!dgList.Contains(dic.Value.GetIndex()))
            {
                removeDgList.Add(dic.Key, dic.Value);
            }
        }
        foreach (KeyValuePair<int, DgItem> item in removeDgList)
        {
            Destroy(dgDic[item.Key].gameObject);
            dgDic.Remove(item.Key);
        }

        foreach (KeyValuePair<int, NumItem> dic in numDic)
        {
            if (!numList.Contains(dic.Value.GetIndex()))
            {
                removeNumList.Add(dic.Key, dic.Value);
            }
        }
        foreach (KeyValuePair<int, NumItem> item in removeNumList)
        {
            Destroy(numDic[item.Key].gameObject);
            numDic.Remove(item.Key);
        }

        removeBgList.Clear();
        removeDgList.Clear();
        removeNumList.Clear();
    }

    /// <summary>
    /// Drops a gift box into a random empty tile and plays the card's drop animation. With no empty
    /// tile, nothing happens.
    /// </summary>
    private void CreateItem_GiftBox(int id)
    {
        List<int> tempkeyList = new List<int>();
        Dictionary<int, BgItem> bgDic = DgItemManager.GetBgDic();
        foreach (KeyValuePair<int, BgItem> bgPair in bgDic)
        {
            if (bgPair.Value.GetLevel() == 0)
            {
                tempkeyList.Add(bgPair.Key);
            }
        }
        if (tempkeyList.Count > 0)
        {
            int randomIndex = tempkeyList[UnityEngine.Random.Range(0, tempkeyList.Count)];

            Create_BgItem(randomIndex, id);
            Create_DgItem(randomIndex, id);
            Create_NumItem(randomIndex, id);

            DgItemManager.GetDgDicItem(randomIndex).ActionDropAni();
        }
    }

    /// <summary>
    /// Works like the gift drop but with the ad-box level. It records the chosen slot in AdsIndex
    /// before creating items, which stops both drop timers until the slot is cleared.
    /// </summary>
    private void CreateItem_AdsBox(int id)
    {
        List<int> tempkeyList = new List<int>();
        Dictionary<int, BgItem> bgDic = DgItemManager.GetBgDic();
        foreach (KeyValuePair<int, BgItem> bgPair in bgDic)
        {
            if (bgPair.Value.GetLevel() == 0)
            {
                tempkeyList.Add(bgPair.Key);
            }
        }
        if (tempkeyList.Count > 0)
        {
            int randomIndex = tempkeyList[UnityEngine.Random.Range(0, tempkeyList.Count)];
            AdsIndex = randomIndex;
            Create_BgItem(randomIndex, id);
            Create_DgItem(randomIndex, id);
            Create_NumItem(randomIndex, id);

            DgItemManager.GetDgDicItem(randomIndex).ActionDropAni();
        }
    }

    /// <summary>
    /// Turns an opened gift box into a card. The tile keeps its object and takes the new level,
    /// while the label and card are rebuilt, because ReleaseDgItem has already destroyed and
    /// unregistered them.
    /// </summary>
    private static void CreateItem_IndexLevel(int index, int level)
    {
        DgItemManager.GetBgDicItem(index).SetLevel(level);
        Create_NumItem(index, level);
        Create_DgItem(index, level);
    }

    /// <summary>
    /// Reuses the label registered for the slot, or clones the template into _numParent and
    /// registers it. The label is then placed from the current layout. Index is 1-based, hence
    /// index - 1 into the layout list.
    /// </summary>
    private static void Create_NumItem(int index, int level)
    {
        if (!DgItemManager.GetNumDic().ContainsKey(index))
        {
            GameObject obj = GameObject.Instantiate(_numItem.gameObject);

            // SetParent keeps the world transform by default, so the scale is set back to one
            // afterwards.
            obj.transform.SetParent(_numParent);
            obj.gameObject.SetActive(true);
            obj.transform.localScale = Vector3.one;

            NumItem numItem = obj.GetComponent<NumItem>();
            numItem.CreateIt();
            DgItemManager.AddNumDic(index, numItem);
        }
        NumItem theNumItem = DgItemManager.GetNumDicItem(index);
        theNumItem.SetIndex(index);
        theNumItem.SetLevel(level);
        theNumItem.transform.localPosition = SmallerCardGlobalData.PosListLevel[_gameLevel][index - 1];

        // Only normal levels show a label; empty slots and both boxes hide the whole object.
        if (level != 0 && level != SpecialId && level != SpecialAdsId)
        {
            theNumItem.ShowIt();
        }
        else
        {
            theNumItem.HideIt();
        }
    }

    /// <summary>
    /// Same reuse-or-clone pattern for the tile. Tiles stay visible at every level, and SetLevel
    /// also updates the ghost image used during drags.
    /// </summary>
    private static void Create_BgItem(int index, int level)
    {
        if (!DgItemManager.GetBgDic().ContainsKey(index))
        {
            GameObject obj = GameObject.Instantiate(_bgItem.gameObject);

            obj.transform.SetParent(_bgParent);
            obj.gameObject.SetActive(true);
            obj.transform.localScale = Vector3.one;

            BgItem bgItem = obj.GetComponent<BgItem>();
            bgItem.CreateIt();
            DgItemManager.AddBgDic(index, bgItem);
        }
        BgItem theItem = DgItemManager.GetBgDicItem(index);
        theItem.SetIndex(index);
        theItem.SetLevel(level);
        theItem.transform.localPosition = SmallerCardGlobalData.PosListLevel[_gameLevel][index - 1];
    }

    /// <summary>
    /// Same reuse-or-clone pattern for the card, and each newly cloned card gets OnDgItemClick as
    /// its callback. Level 0 hides the card but keeps it in DgDic as an empty placeholder.
    /// </summary>
    private static void Create_DgItem(int index, int level)
    {
        if (!DgItemManager.GetDgDic().ContainsKey(index))
        {
            GameObject obj = GameObject.Instantiate(_dgItem.gameObject);

            obj.transform.SetParent(_dgParent);
            obj.gameObject.SetActive(true);
            obj.transform.localScale = Vector3.one;

            DgItem dgItem = obj.GetComponent<DgItem>();
            dgItem.CreateIt();
            dgItem.onDgItemClick = OnDgItemClick;
            DgItemManager.AddDgDic(index, dgItem);
        }
        DgItem theItem = DgItemManager.GetDgDicItem(index);
        theItem.SetIndex(index);
        theItem.SetLevel(level);
        // The position must be set before ShowIt, which stores it as the spot the card snaps back
        // to after a drag.
        theItem.transform.localPosition = SmallerCardGlobalData.PosListLevel[_gameLevel][index - 1];

        if (level != 0)
        {
            theItem.ShowIt();
        }
        else
        {
            theItem.HideIt();
        }
    }

    /// <summary>
    /// Saves the grid as "slotCount|maxCarLevel:level|level|...", taking tile levels in BgDic
    /// enumeration order; SetLevelInfo reads the i-th value as slot i+1. For example, 4 slots at
    /// levels 1, 0, 2, 99 with best level 7 give "4|7:1|0|2|99".
    /// </summary>
    public string GetLevelInfo()
    {
        string str = string.Empty;
        str = str + _gameLevel + "|" + _curMaxCarLevel + ":";
        Dictionary<int, BgItem> dic = DgItemManager.GetBgDic();
        foreach (KeyValuePair<int, BgItem> bgPair in dic)
        {
            str = str + bgPair.Value.GetLevel() + "|";
        }

        // Drops the final separator, which is the colon when BgDic is empty.
        return str.Substring(0, str.Length - 1);
    }

    /// <summary>
    /// Restores a string from GetLevelInfo. The head is either "slotCount|maxCarLevel" or just
    /// "slotCount". A count outside 4..12, a wrong number of parts, or a level list whose length
    /// differs from the count leaves the grid untouched. int.Parse throws on non-numeric parts.
    /// </summary>
    public void SetLevelInfo(string  levelData)
    {
        int gameLevel = 0;
        int maxCarLevel = 1;
        List<string> dataList = new List<string>(levelData.Split(':'));
        if (dataList.Count != 2)
        {
            return;
        }
        List<string> headList = new List<string>(dataList[0].Split('|'));
        if (headList.Count == 2)
        {
            gameLevel = int.Parse(headList[0]);
            if (gameLevel < MinGameLevel || gameLevel > MaxGameLevel)
            {
                return;
            }
            maxCarLevel = int.Parse(headList[1]);
            // A best level outside 1..50, including one below 1, becomes 50. It is stored before
            // the level list is checked, so it sticks even if the load stops below.
            if (maxCarLevel > MaxCarLevel || maxCarLevel < MinCarLevel)
            {
                maxCarLevel = MaxCarLevel;
            }
            _curMaxCarLevel = maxCarLevel;
        }
        else if (headList.Count == 1)
        {
            gameLevel = int.Parse(headList[0]);
            if (gameLevel < MinGameLevel || gameLevel > MaxGameLevel)
            {
                return;
            }
        }
        else
        {
            return;
        }
        List<string> levelList = new List<string>(dataList[1].Split('|'));
        if (levelList.Count != gameLevel)
        {
            return;
        }
        // The old grid is destroyed only after every check has passed.
        DgItemManager.GameRelease();
        GameCreate_WithInfo(gameLevel, levelList);
        DgItemManager.CalculateOutPutGold();
    }

    /// <summary>
    /// Rebuilds slots 1..index from saved levels, storing the slot count first for the Create_*
    /// helpers.
    /// </summary>
    private void GameCreate_WithInfo(int index, List<string> dataList)
    {
        if (SmallerCardGlobalData.PosListLevel.ContainsKey(index))
        {
            _gameLevel = index;
            List<Vector3> posList = SmallerCardGlobalData.PosListLevel[index];
            List<int> bgIndexList = new List<int>();
            List<int> dgIndexList = new List<int>();
            List<int> numIndexList = new List<int>();

            if (posList.Count == index)
            {
                for (int i = 0; i < index; i++)
                {
                    int tempIndex = i + 1;

                    int defaultId = int.Parse(dataList[i]);
                    // A saved ad box registers its slot in AdsIndex again, so the ad timer stays
                    // paused and GameAdsCar can still fill it.
                    if (defaultId == SpecialAdsId)
                    {
                        AdsIndex = tempIndex;
                    }

                    dgIndexList.Add(tempIndex);
                    Create_DgItem(tempIndex, defaultId);

                    bgIndexList.Add(tempIndex);
                    Create_BgItem(tempIndex, defaultId);

                    numIndexList.Add(tempIndex);
                    Create_NumItem(tempIndex, defaultId);
                }
            }
            ClearSomeItem(bgIndexList, dgIndexList, numIndexList);
        }
    }

    /// <summary>
    /// Single entry point for card events, wired by Create_DgItem. A click (isClick) comes only
    /// from boxes. flag true is a drag start and flag false is a drop. DgItem calls this before
    /// snapping back, so the trigger contacts still reflect where the card was dropped.
    /// </summary>
    private static void OnDgItemClick(int index , int level ,bool flag , bool isClick)
    {
        if (isClick)
        {
            if (level == SpecialId)
            {
                DgItemManager.ReleaseDgItem(DgItemManager.GetDgDicItem(index));
                // A gift box opens into the level UnLockLevelDic maps from the current unlock
                // level.
                CreateItem_IndexLevel(index, SmallerCardGlobalData.UnLockLevelDic[SmallerCardShareData.UnLockLevel]);
                DgItemManager.CalculateOutPutGold();
            }
            else if (level == SpecialAdsId)
            {
                // An ad box is removed and reported to the host. AdsIndex stays set so GameAdsCar
                // can fill the slot later.
                DgItemManager.ReleaseDgItem(DgItemManager.GetDgDicItem(index));
                DgItemManager.ClickAdsGift();
            }
        }
        else if (flag)
        {
            // Drag start: enlarge the recycle icon, move the card under the activity node, mark
            // its slot as chosen and highlight same-level tiles.
            _recycleItem.RecycleActivity(true);
            DgItemManager.SetDgItemParent(index, _dgActivityParent);

            DgItemManager.ComparedValue(index, level);
            DgItemManager.CalculateOutPutGold();
        }
        else
        {
            // Drop: the card goes back under the card node and the highlights are cleared. The
            // drop is then settled in order: recycle area, tile swap, then merge.
            _recycleItem.RecycleActivity(false);
            DgItemManager.SetDgItemParent(index, _dgParent);

            DgItemManager.ClearColor();
            _recycleItem.RecycleAnalysis(DgItemManager.GetDgDicItem(index));
            DgItemManager.BgAnalysis();
            DgItemManager.DragAnalysis();
        }
        // Runs for clicks, drag starts and drops alike.
        DgItemManager.SmallerCardAction();
    }

    //Bg Class
    public class BgItem : MonoBehaviour
    {
        private Color _colorInit;
        private int _index;
        private int _level;

        private BgActivity _bgActivity;
        /// <summary>
        /// Highlight overlay; CreateIt finds the Img child and Activity shows or hides it.
        /// </summary>
        private class BgActivity : MonoBehaviour
        {
            private Image _image;

            public void CreateIt()
            {
                _image = transform.Find("Img").GetComponent<Image>();
            }

            public void Activity(bool flag)
            {
                _image.gameObject.SetActive(flag);
            }
        }

        private BgChildItem _childItem;
        /// <summary>
        /// Ghost image of the tile's level; SetLevel swaps the sprite and fades it to half alpha.
        /// </summary>
        private class BgChildItem : MonoBehaviour
        {
            private Image _image;

            public void CreateIt()
            {
                _image = transform.Find("DgImg").GetComponent<Image>();
            }

            public void SetLevel(int level)
            {
                _image.overrideSprite = SmallerCardResLoad.GetSprite(string.Format(ImgPath, string.Format("{0:d2}", level)));
                _image.color = _alphaImgColor;
            }
        }

        /// <summary>
        /// Must run before SetLevel, which writes into the ghost image. Both overlays start hidden.
        /// </summary>
        public void CreateIt()
        {
            _bgActivity = transform.Find("Activity").gameObject.AddComponent<BgActivity>();
            _bgActivity.CreateIt();
            _bgActivity.gameObject.SetActive(false);

            _childItem = transform.Find("DgItem").gameObject.AddComponent<BgChildItem>();
            _childItem.CreateIt();
            _childItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Most recent collider to enter this tile's trigger. Any exit clears it, even if another
        /// collider is still inside.
        /// </summary>
        private Collider2D _colliderIn2D;

        private void OnTriggerEnter2D(Collider2D other)
        {
            _colliderIn2D = other;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            _colliderIn2D = null;
        }

        /// <summary>
        /// True when a card from another slot touches this tile and a drop would swap them. The
        /// tile must not hold a level-50 card or a box, and its level must differ from the card's,
        /// since equal levels are left to the merge check. For example, a level-3 card over an
        /// empty tile (level 0) qualifies.
        /// </summary>
        public bool GetConvertColliderIn2D()
        {
            bool flag = false;
            if (_colliderIn2D != null)
            {
                DgItem tempDgItem = _colliderIn2D.GetComponent<DgItem>();
                if (tempDgItem != null)
                {
                    if (_index != tempDgItem.GetIndex() && _level != MaxCarLevel && _level != SpecialId && _level != SpecialAdsId
                        && _level != tempDgItem.GetLevel())
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Swaps this tile's contents with the slot of the card touching it.
        /// </summary>
        public void BgAnalysic()
        {
            if (_colliderIn2D == null)
            {
                return;
            }
            DgItem tempDgItem = _colliderIn2D.GetComponent<DgItem>();
            if (tempDgItem == null)
            {
                return;
            }

            DgItemManager.BgConvert(_index, tempDgItem.GetIndex());
        }

        public int GetIndex()
        {
            return _index;
        }

        public void SetIndex(int index)
        {
            _index = index;
        }

        public int GetLevel()
        {
            return _level;
        }

        /// <summary>
        /// Keeps the ghost sprite in step with the level.
        /// </summary>
        public void SetLevel(int level)
        {
            _level = level;
            SetLevelAction();
        }
        private void SetLevelAction()
        {
            _childItem.SetLevel(_level);
        }

        /// <summary>
        /// Drag-start highlight. The dragged card's own tile shows its ghost and returns early; any
        /// other tile at the same level shows the highlight.
        /// </summary>
        public void ComparedValue(int index, int level)
        {
            if (_index == index)
            {
                if (!_childItem.gameObject.activeSelf)
                {
                    _childItem.gameObject.SetActive(true);
                }
                return;
            }
            else if (_level == level)
            {
                if (!_bgActivity.gameObject.activeSelf)
                {
                    _bgActivity.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hides both overlays once the drag ends.
        /// </summary>
        public void ClearColor()
        {
            if (_bgActivity.gameObject.activeSelf)
            {
                _bgActivity.gameObject.SetActive(false);

            }
            if (_childItem.gameObject.activeSelf)
            {
                _childItem.gameObject.SetActive(false);

            }
        }

        /// <summary>
        /// Marks the slot empty and hides both overlays. The tile object stays and the next
        /// Create_BgItem for this slot reuses it.
        /// </summary>
        public void ReleaseDgItem()
        {
            SetLevel(0);

            if (_bgActivity.gameObject.activeSelf)
            {
                _bgActivity.gameObject.SetActive(false);
            }
            if (_childItem.gameObject.activeSelf)
            {
                _childItem.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Raises the level by one for a merge, with no range check of its own; DragAnalysis only
        /// merges below level 50.
        /// </summary>
        public void UpItem()
        {
            SetLevel(_level + 1);
        }
    }

    //Dg Num
    private class NumItem : MonoBehaviour
    {
        private Transform _itemTf;
        private NumText _itemTxt;
        private int _index;
        private int _level;
        private BgGoldAniItem _goldAniItem;

        private MergeBuffer _mergeBuffer;

        private class NumText : MonoBehaviour
        {
            private Text _text;
            public void CreateIt()
            {
                _text = transform.Find("Text").GetComponent<Text>();
                _text.gameObject.SetActive(true);
            }

            public void SetLevel(int level)
            {
                _text.text = level.ToString();
            }
        }

        /// <summary>
        /// Coin popup: an Animator with Idle and Up triggers, and a text showing +¥ with the
        /// shortened output for the level.
        /// </summary>
        private class BgGoldAniItem : MonoBehaviour
        {
            private Text _goldTxt;
            private Animator _goldAni;

            public void CreateIt()
            {
                _goldAni = transform.Find("Ani").GetComponent<Animator>();
                _goldTxt = transform.Find("Ani/Text").GetComponent<Text>();

                _goldAni.SetTrigger("Idle");
                _goldAni.speed = SmallerCardShareData.GoldAniSpeed;
            }

            public void ActionIt()
            {
                _goldAni.SetTrigger("Up");
            }

            public void UpSpeed()
            {
                _goldAni.speed = SmallerCardShareData.GoldAniSpeed;
            }

            /// <summary>
            /// Output is the level's base value times the current gold multiple; a base of 1500
            /// with multiple 2 shows "+¥3k". The level must be a key of OutPutDataLevel.
            /// </summary>
            public void UpText(int level)
            {
                ulong money = SmallerCardGlobalData.OutPutDataLevel[level] * SmallerCardShareData.GoldMultiple;
                _goldTxt.text = CoinPrefix + ChangeBigNumToKMB(money);
            }

            /// <summary>
            /// Checks the table first and shows no text for a level it lacks.
            /// </summary>
            public void SetLevel(int level)
            {
                if(SmallerCardGlobalData.OutPutDataLevel.ContainsKey(level))
                {
                    UpText(level);
                }
                else
                {
                    _goldTxt.text = string.Empty;
                }
            }
        }

        private class MergeBuffer : MonoBehaviour
        {
            public void CreateIt()
            {

            }
        }


        /// <summary>
        /// Finds the Img, GoldAni and Buffer children and adds their behaviours. The coin popup and
        /// buffer start hidden until a normal level is set.
        /// </summary>
        public void CreateIt()
        {
            _itemTf = transform.Find("Img");
            _itemTxt = transform.Find("Img").gameObject.AddComponent<NumText>();
            _itemTxt.CreateIt();

            _goldAniItem = transform.Find("GoldAni").gameObject.AddComponent<BgGoldAniItem>();
            _goldAniItem.CreateIt();
            _goldAniItem.gameObject.SetActive(false);

            _mergeBuffer = transform.Find("Buffer").gameObject.AddComponent<MergeBuffer>();
            _mergeBuffer.CreateIt();
            _mergeBuffer.gameObject.SetActive(false);
        }

        public int GetIndex()
        {
            return _index;
        }

        /// <summary>
        /// Turning the object on and applying the level again fires the coin popup again.
        /// </summary>
        public void ShowIt()
        {
            transform.gameObject.SetActive(true);
            SetLevelAction();
        }

        public void HideIt()
        {
            transform.gameObject.SetActive(false);
        }

        public void SetIndex(int index)
        {
            _index = index;

        }

        public void SetLevel(int level)
        {
            _level = level;
            SetLevelAction();
        }

        /// <summary>
        /// For a normal level, shows the number, turns on the coin popup, refreshes its text and
        /// fires its Up trigger. For 0 and the two boxes it hides the number. The merge buffer is
        /// hidden in every case.
        /// </summary>
        private void SetLevelAction()
        {

            if (_level != SpecialId && _level != SpecialAdsId && _level != 0)
            {
                if (!_itemTf.gameObject.activeSelf)
                {
                    _itemTf.gameObject.SetActive(true);
                }
                _itemTxt.SetLevel(_level);

                _goldAniItem.gameObject.SetActive(true);
                _goldAniItem.SetLevel(_level);
                _goldAniItem.ActionIt();
            }
            else
            {
                if (_itemTf.gameObject.activeSelf)
                {
                    _itemTf.gameObject.SetActive(false);
                }
            }
            if (_mergeBuffer.gameObject.activeSelf)
            {
                _mergeBuffer.gameObject.SetActive(false);
            }
        }

        public int GetLevel()
        {
            return _level;
        }

        /// <summary>
        /// Refreshes the text after the gold multiple changes. Skipped for empty slots and boxes,
        /// whose popups are hidden.
        /// </summary>
        public void UpGoldTextValue()
        {
            if (_level != SpecialId && _level != SpecialAdsId && _level != 0)
            {
                _goldAniItem.UpText(_level);
            }
        }

        public void UpGoldAniSpeed()
        {
            if (_level != SpecialId && _level != SpecialAdsId && _level != 0)
            {
                _goldAniItem.UpSpeed();
            }
        }

        /// <summary>
        /// Merge step: SetLevel runs first and hides the buffer, then the buffer is turned on so it
        /// shows on the merged slot.
        /// </summary>
        public void UpItem()
        {
            SetLevel(_level + 1);
            if (_mergeBuffer.gameObject.activeSelf)
            {
                _mergeBuffer.gameObject.SetActive(false);
            }
            _mergeBuffer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the coin popup when the slot's card is released.
        /// </summary>
        public void ReleaseDgItem()
        {
            if (_goldAniItem.gameObject.activeSelf)
            {
                _goldAniItem.gameObject.SetActive(false);
            }
        }
    }

    //Dg Class
    public class DgItem : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
        , IPointerClickHandler
    {
        private Vector3 _beginV3;
        private Vector3 _mousePosDrag;
        private RectTransform _panelRect;

        private Image _image;
        private int _index;
        private int _level;

        private Collider2D _colliderIn2D;

        private Animator _dropAni;
        /// <summary>
        /// The arguments are the slot index, the level, flag (drag start or drop) and isClick (box
        /// click).
        /// </summary>
        public delegate void DgItemClick(int index ,int level ,bool flag, bool isClick);
        public DgItemClick onDgItemClick;

        private MergeEff _mergeEff;
        /// <summary>
        /// Delay between the merge effect starting and the level actually rising.
        /// </summary>
        private const float MergeEffTime = 0.5f;

        public enum DgItemState
        {
            None,Merge,
        }

        private DgItemState _dgItemState;


        /// <summary>
        /// Two copies of the card sprite, animated together by the Merge trigger.
        /// </summary>
        private class MergeEff:MonoBehaviour
        {
            private Animator _MergeAni;
            private Image _imageLeft;
            private Image _imageRight;
            public void CreateIt()
            {
                _MergeAni = transform.GetComponent<Animator>();
                _imageLeft = transform.Find("LeftImg").GetComponent<Image>();
                _imageRight = transform.Find("RightImg").GetComponent<Image>();
                _MergeAni.SetTrigger("Idle");
            }

            public void SetLevel(int level)
            {
                 _imageLeft.overrideSprite = SmallerCardResLoad.GetSprite(string.Format(ImgPath, string.Format("{0:d2}", level)));
                _imageRight.overrideSprite = SmallerCardResLoad.GetSprite(string.Format(ImgPath, string.Format("{0:d2}", level)));
            }

            public void ActionAni()
            {
                _MergeAni.SetTrigger("Merge");
            }

        }
        

        /// <summary>
        /// Caches the rect, the sprite image under Ani/Img, the drop Animator and the merge effect;
        /// must run before SetLevel.
        /// </summary>
        public void CreateIt()
        {
            _panelRect = transform.GetComponent<RectTransform>();
            _image = transform.Find("Ani/Img").GetComponent<Image>();
            _dropAni = transform.Find("Ani").GetComponent<Animator>();
            _mergeEff = transform.Find("MergeAni").gameObject.AddComponent<MergeEff>();
            _mergeEff.CreateIt();
            _mergeEff.gameObject.SetActive(false);
            _dgItemState = DgItemState.None;
        }

        public void SetIndex(int index)
        {
            _index = index;
        }

        public void SetLevel(int level)
        {
            // Resetting curAdsTime gives an ad box its full time from the moment its level is set.
            curAdsTime = 0;
            _level = level;
            SetLevelAction();
        }

        /// <summary>
        /// Loads the sprite for the level and hides any merge effect still running.
        /// </summary>
        private void SetLevelAction()
        {
            _image.overrideSprite = SmallerCardResLoad.GetSprite(string.Format(ImgPath, string.Format("{0:d2}", _level)));
            _mergeEff.SetLevel(_level);
            if(_mergeEff.gameObject.activeSelf)
            {
                _mergeEff.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Stores the current position as the rest position the card goes back to after a drag, so
        /// the slot position must already be set.
        /// </summary>
        public void ShowIt()
        {
            _beginV3 = _panelRect.position;
            transform.gameObject.SetActive(true);
            SetLevelAction();
        }

        public void HideIt()
        {
            transform.gameObject.SetActive(false);
        }

        public void ActionDropAni()
        {
            _dropAni.SetTrigger("Drop");
        }

        public int GetIndex()
        {
            return _index;
        }

        public int GetLevel()
        {
            return _level;
        }

        /// <summary>
        /// True when this card touches another card of the same level below 50 and is not merging.
        /// The dropped card and the card under it each see the other, which is why DragAnalysis
        /// looks for exactly two.
        /// </summary>
        public bool GetDragColliderIn2D()
        {
            bool flag = false;
            if (_colliderIn2D != null && _dgItemState == DgItemState.None)
            {
                DgItem tempDgItem = _colliderIn2D.GetComponent<DgItem>();
                if (tempDgItem != null)
                {
                    if (_level == tempDgItem.GetLevel() && _level != MaxCarLevel)
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// All three drag handlers ignore box levels and merging cards.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if(_level != SpecialId && _level != SpecialAdsId && _dgItemState == DgItemState.None)
            {
                ActionDrag();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_level != SpecialId && _level != SpecialAdsId && _dgItemState == DgItemState.None)
            {
                // Turns the pointer into a world point on the card's plane and moves the card
                // there; if no point is found, the card stays put for this event.
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_panelRect, eventData.position, eventData.pressEventCamera, out _mousePosDrag))
                {
                    _panelRect.position = _mousePosDrag;
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // The drop callback runs before the card moves back to its rest position.
            if (_level != SpecialId && _level != SpecialAdsId && _dgItemState == DgItemState.None)
            {
                ReleaseDrag();
                _panelRect.position = _beginV3;
            }
        }

        /// <summary>
        /// Only boxes respond to clicks. flag is passed as true, but OnDgItemClick checks isClick
        /// first.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_level == SpecialId || _level == SpecialAdsId)
            {
                onDgItemClick(_index, _level, true, true);
            }
        }

        private void ActionDrag()
        {
            onDgItemClick(_index, _level, true, false);
        }

        private void ReleaseDrag()
        {
            onDgItemClick(_index, _level, false, false);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            _colliderIn2D = other;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            _colliderIn2D = null;
        }

        public void Compared_RealeaseDgItem()
        {
            DgItemManager.ReleaseDgItem(this);
        }

        public void Compared_UpDgItem()
        {
            DgItemManager.UpDgItem(this);
        }

        /// <summary>
        /// Starts the merge: it locks drags, plays the effect, and raises the level after
        /// MergeEffTime. The tile and label in UpDgItem rise at once, so for half a second the card
        /// still shows its old level.
        /// </summary>
        public void UpItem()
        {
            _dgItemState = DgItemState.Merge;
            if(!_mergeEff.gameObject.activeSelf)
            {
                _mergeEff.gameObject.SetActive(true);
            }
            _mergeEff.ActionAni();
            StartCoroutine(WaitMergeEffAfter(MergeEffTime));
        }

        /// <summary>
        /// After the delay, SetLevel hides the effect, the lock is released, and output is
        /// recomputed with the new level.
        /// </summary>
        private IEnumerator WaitMergeEffAfter(float time)
        {
            yield return new WaitForSeconds(time);
            SetLevel(_level + 1);
            _dgItemState = DgItemState.None;
            DgItemManager.CalculateOutPutGold();
        }

        /// <summary>
        /// Time an ad box has been on screen; after 6 s it removes itself through ReleaseAdsItem,
        /// which also clears AdsIndex.
        /// </summary>
        private float curAdsTime ;
        private const float AdsAutoDisappear = 6;
        private void Update()
        {
            if(_level == SpecialAdsId)
            {
                curAdsTime += Time.deltaTime;
                if(curAdsTime > AdsAutoDisappear)
                {
                    curAdsTime = 0;
                    DgItemManager.ReleaseAdsItem();
                }
            }
        }
    }
    /// <summary>
    /// Delete area. Its icon grows to 1.2x while any card is dragged, and it removes a dropped card
    /// that its trigger holds.
    /// </summary>
    public class RecycleItem : MonoBehaviour
    {
        private Transform _imageTf;
        private Color _colorInit;
        private readonly Color _colorActivity = Color.magenta;
        private Collider2D _colliderIn2D;
        private const float Scale = 1.2f;

        public void CreateIt()
        {
            _imageTf = transform.Find("Img");
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            _colliderIn2D = other;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            _colliderIn2D = null;
        }

        public void RecycleActivity(bool flag)
        {
            if (flag)
            {
                _imageTf.localScale = Vector3.one * Scale;
            }
            else
            {
                _imageTf.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Removes the dropped card only when the card recorded in the trigger has the same slot
        /// index, so a drop does nothing if another card was the last to enter.
        /// </summary>
        public void RecycleAnalysis(DgItem dgItem)
        {
            if (_colliderIn2D == null)
            {
                return;
            }
            DgItem tempDgItem = _colliderIn2D.GetComponent<DgItem>();
            if (tempDgItem == null)
            {
                return;
            }
            int oringinIndex = dgItem.GetIndex();
            int recycleIndex = tempDgItem.GetIndex();
            if (oringinIndex == recycleIndex)
            {
                DgItemManager.ReleaseDgItem(dgItem);
            }
        }
    }
    /// <summary>
    /// Static registry for the three per-slot dictionaries, keyed by 1-based slot index; it also
    /// settles drops and talks to the host. After a release a slot keeps its tile but has no card
    /// or label, so code that walks tiles must check the other dictionaries before indexing them.
    /// </summary>
    private class DgItemManager
    {
        private static readonly Dictionary<int, BgItem> BgDic = new Dictionary<int, BgItem>();
        private static readonly Dictionary<int, DgItem> DgDic = new Dictionary<int, DgItem>();
        private static readonly Dictionary<int, NumItem> NumDic = new Dictionary<int, NumItem>();

        /// <summary>
        /// Slot of the card being dragged. It is set at drag start, and DragAnalysis reads it to
        /// tell the dragged card from the target.
        /// </summary>
        private static int _chooseIndex = -1;

        /// <summary>
        /// Exact counts that trigger a merge (two cards touching each other) and a swap (one tile).
        /// </summary>
        private const int DragAnalysisMaxCount = 2;
        private const int BgAnalysisMaxCount = 1;

        public static Dictionary<int, BgItem> GetBgDic()
        {
            return BgDic;
        }
        public static Dictionary<int, DgItem> GetDgDic()
        {
            return DgDic;
        }
        public static Dictionary<int, NumItem> GetNumDic()
        {
            return NumDic;
        }

        /// <summary>
        /// These lookups throw KeyNotFoundException when the slot has no entry.
        /// </summary>
        public static BgItem GetBgDicItem(int index)
        {
            return BgDic[index];
        }
        public static DgItem GetDgDicItem(int index)
        {
            return DgDic[index];
        }
        public static NumItem GetNumDicItem(int index)
        {
            return NumDic[index];
        }

        public static void SetBgGoldAniSpeed()
        {
            foreach (KeyValuePair<int, NumItem> numPair in NumDic)
            {
                numPair.Value.UpGoldAniSpeed();
            }
        }

        public static void SetBgGoldTextValue()
        {
            foreach (KeyValuePair<int, NumItem> numPair in NumDic)
            {
                numPair.Value.UpGoldTextValue();
            }
            CalculateOutPutGold();
        }

        public static void SetDgItemParent(int index, Transform parent)
        {
            DgDic[index].transform.SetParent(parent);
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate slot, which the Create_* helpers avoid by checking
        /// ContainsKey first.
        /// </summary>
        public static void AddBgDic(int index, BgItem item)
        {
            BgDic.Add(index, item);
        }
        public static void AddDgDic(int index, DgItem item)
        {
            DgDic.Add(index, item);
        }
        public static void AddNumDic(int index, NumItem item)
        {
            NumDic.Add(index, item);
        }

        /// <summary>
        /// Remembers the dragged slot even for a level-50 card, but skips the highlights because
        /// such a card cannot merge.
        /// </summary>
        public static void ComparedValue(int index, int level)
        {
            _chooseIndex = index;
            if (level >= MaxCarLevel)
            {
                return;
            }
            foreach (KeyValuePair<int, BgItem> bgPair in BgDic)
            {
                bgPair.Value.ComparedValue(index, level);
            }
        }

        public static void ClearColor()
        {
            foreach (KeyValuePair<int, BgItem> bgPair in BgDic)
            {
                bgPair.Value.ClearColor();
            }
        }

        /// <summary>
        /// Swaps the contents of two slots by rewriting levels in place: each tile, label and card
        /// takes the other slot's level, and the objects stay where they are. Moving a level-3 card
        /// onto an empty slot leaves the target at 3 and the origin at 0, whose card is then
        /// hidden. Both levels are read before any write, or the second write would copy the first.
        /// </summary>
        public static void BgConvert(int bgIndex, int dgIndex)
        {
            if(bgIndex == dgIndex)
            {
                return;
            }
            int bgElementIndex = bgIndex;
            int dgElementIndex = dgIndex;
            int tempBgLevel = BgDic[bgElementIndex].GetLevel();
            int tempDgLevel = DgDic[dgElementIndex].GetLevel();
            Create_BgItem(bgElementIndex, tempDgLevel);
            Create_BgItem(dgElementIndex, tempBgLevel);
            Create_NumItem(bgElementIndex, tempDgLevel);
            Create_NumItem(dgElementIndex, tempBgLevel);
            Create_DgItem(bgElementIndex, tempDgLevel);
            Create_DgItem(dgElementIndex, tempBgLevel);
        }

        public static void BgAnalysis()
        {
            List<BgItem> bgItems = new List<BgItem>();
            foreach (KeyValuePair<int, BgItem> bgPair in BgDic)
            {
                BgItem bgItem = bgPair.Value;
                if (bgItem.GetConvertColliderIn2D())
                {
                    bgItems.Add(bgPair.Value);
                }
            }
            // Swaps only when exactly one tile qualifies; none or several leave the grid as it is.
            if (bgItems.Count == BgAnalysisMaxCount)
            {
                bgItems[0].BgAnalysic();
            }
        }

        /// <summary>
        /// Merges when exactly two cards report a same-level contact. The card in _chooseIndex, the
        /// dragged one, is released, and the other rises by one level. For example, dropping a
        /// level-4 card on another level-4 card frees the dragged slot and makes the target 5.
        /// </summary>
        public static void DragAnalysis()
        {
            List<DgItem> dgItems = new List<DgItem>();
            foreach (KeyValuePair<int, DgItem> dgPair in DgDic)
            {
                DgItem dgItem = dgPair.Value;
                if (dgItem.GetDragColliderIn2D())
                {
                    dgItems.Add(dgPair.Value);
                }
            }
            if (dgItems.Count == DragAnalysisMaxCount)
            {
                for(int i =0; i < dgItems.Count; i++)
                {
                    if( _chooseIndex == dgItems[i].GetIndex())
                    {
                        DgDic[dgItems[i].GetIndex()].Compared_RealeaseDgItem();

                    }else
                    {
                        // The level after the merge is computed here, because the card's own level
                        // only rises after its effect delay.
                        int preLevel = DgDic[dgItems[i].GetIndex()].GetLevel()+1;
                        DgDic[dgItems[i].GetIndex()].Compared_UpDgItem();
                        // A new best level is stored and reported; every merge is also reported
                        // with its new level.
                        if (preLevel > _curMaxCarLevel)
                        {
                            _curMaxCarLevel = preLevel;

                            if (_iSmallerCard != null)
                            {
                                _iSmallerCard.UpDragAnalysis(preLevel);
                            }
                        }

                        if(_iSmallerCard != null)
                        {
                            _iSmallerCard.EachDragMerge(preLevel);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Raises a slot's card, tile and label together; the card's change waits for its merge
        /// effect.
        /// </summary>
        public static void UpDgItem(DgItem dgItem)
        {
            int index = dgItem.GetIndex();
            DgDic[index].UpItem();
            BgDic[index].UpItem();
            NumDic[index].UpItem();
        }

        /// <summary>
        /// Sums the base output of every card in DgDic, including hidden level-0 placeholders and
        /// boxes, so OutPutDataLevel needs a key for each such level. The host gets the sum times
        /// GoldMultiple, while the return value is the unscaled sum.
        /// </summary>
        public static ulong CalculateOutPutGold()
        {
            ulong count = 0;
            foreach (KeyValuePair<int, DgItem> dgPair in DgDic)
            {
                count = count + SmallerCardGlobalData.OutPutDataLevel[dgPair.Value.GetLevel()];
            }
            ulong money = count * SmallerCardShareData.GoldMultiple;
            if (_iSmallerCard != null)
            {
                _iSmallerCard.UpAllCarsOutput(money);
            }

            return count;
        }

        public static void SmallerCardAction()
        {
            if (_iSmallerCard != null)
            {
                _iSmallerCard.SmallerCardAction();
            }
        }

        public static void ClickAdsGift()
        {
            if (_iSmallerCard != null)
            {
                _iSmallerCard.ClickAdsGift();
            }
        }
        /// <summary>
        /// Removes the pending ad box and lets the drop timers resume.
        /// </summary>
        public static void ReleaseAdsItem()
        {
            ReleaseDgItem(DgDic[AdsIndex]);
            AdsIndex = -1;
        }

        /// <summary>
        /// Destroys and unregisters the slot's card and label and resets its tile to empty.
        /// Object.Destroy takes effect after the current update loop, so the label can still be
        /// hidden after the call.
        /// </summary>
        public static void ReleaseDgItem(DgItem dgItem)
        {
            int index = dgItem.GetIndex();
            Destroy(DgDic[index].gameObject);
            DgDic.Remove(index);

            Destroy(NumDic[index].gameObject);
            NumDic[index].ReleaseDgItem();
            NumDic.Remove(index);
            BgDic[index].ReleaseDgItem();
        }

        /// <summary>
        /// Destroys every tile, card and label, empties the three dictionaries and forgets any
        /// pending ad box. _chooseIndex and the best level are left as they are.
        /// </summary>
        public static void GameRelease()
        {
            Dictionary<int, BgItem> removeBgItems = new Dictionary<int, BgItem>();
            Dictionary<int, DgItem> removeDgItems = new Dictionary<int, DgItem>();
            Dictionary<int, NumItem> removeNumItems = new Dictionary<int, NumItem>();

            foreach (KeyValuePair<int, BgItem> bgPair in BgDic)
            {
                removeBgItems.Add(bgPair.Key, bgPair.Value);
            }
            foreach (KeyValuePair<int, BgItem> pair in removeBgItems)
            {
                Destroy(BgDic[pair.Key].gameObject);
            }

            foreach (KeyValuePair<int, DgItem> dgPair in DgDic)
            {
                removeDgItems.Add(dgPair.Key, dgPair.Value);
            }
            foreach (KeyValuePair<int, DgItem> pair in removeDgItems)
            {
                Destroy(DgDic[pair.Key].gameObject);
            }

            foreach (KeyValuePair<int, NumItem> numPair in NumDic)
            {
                removeNumItems.Add(numPair.Key, numPair.Value);
            }
            foreach (KeyValuePair<int, NumItem> pair in removeNumItems)
            {
                Destroy(NumDic[pair.Key].gameObject);
            }

            BgDic.Clear();
            DgDic.Clear();
            NumDic.Clear();
            AdsIndex = -1;

            removeBgItems.Clear();
            removeDgItems.Clear();
            removeNumItems.Clear();

        }
    }
}
