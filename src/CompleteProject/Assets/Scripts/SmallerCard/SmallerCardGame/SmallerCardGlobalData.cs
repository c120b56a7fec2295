/*
 * Integer-keyed lookup tables and constants for the card game: card positions for each card count,
 * output per level, unlock value per level and merge colours. The readonly fields fix only the
 * references, so the dictionaries themselves can still be changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmallerCardGlobalData {
    /// <summary>
    /// Maps a card count from 4 to 12 to exactly that many local positions in up to three rows, at
    /// y 195, 5 and -185. Counts 4–6 use columns at x ±120, counts 7–9 use -240, 0 and 240, and
    /// counts 10–12 use four columns 210 apart. A short last row is centred, e.g. count 5 puts its
    /// fifth card at (0,-185). Any other count is not a key, so the indexer throws.
    /// </summary>
    public static readonly Dictionary<int, List<Vector3>> PosListLevel = new Dictionary<int, List<Vector3>>() {
        {4, new List<Vector3>() { new Vector3(-120,195,0),new Vector3(120,195,0),new Vector3(-120,5,0),new Vector3(120,5,0) }},
        {5, new List<Vector3>() { new Vector3(-120,195,0),new Vector3(120,195,0),new Vector3(-120,5,0),new Vector3(120,5,0),new Vector3(0,-185,0) }},
        {6, new List<Vector3>() { new Vector3(-120,195,0),new Vector3(120,195,0),new Vector3(-120,5,0),new Vector3(120,5,0),new Vector3(-120,-185,0), new Vector3(120,-185,0)}},
        {7, new List<Vector3>() { new Vector3(-240,195,0),new Vector3(0,195,0),new Vector3(240,195,0),new Vector3(-240,5,0),new Vector3(0,5,0), new Vector3(240,5,0),new Vector3(0,-185,0) }},
        {8, new List<Vector3>() { new Vector3(-240,195,0),new Vector3(0,195,0),new Vector3(240,195,0),new Vector3(-240,5,0),new Vector3(0,5,0), new Vector3(240,5,0),new Vector3(-120,-185,0), new Vector3(120,-185,0)}},
        {9, new List<Vector3>() { new Vector3(-240,195,0),new Vector3(0,195,0),new Vector3(240,195,0),new Vector3(-240,5,0),new Vector3(0,5,0), new Vector3(240,5,0),new Vector3(-240,-185,0), new Vector3(0,-185,0),new Vector3(240,-185,0)}},
        {10, new List<Vector3>() { new Vector3(-315,195,0),new Vector3(-105,195,0),new Vector3(105,195,0),new Vector3(315,195,0),new Vector3(-315,5,0),new Vector3(-105,5,0), new Vector3(105,5,0),new Vector3(315,5,0),new Vector3(-105,-185,0), new Vector3(105,-185,0)}},
        {11, new List<Vector3>() { new Vector3(-315,195,0),new Vector3(-105,195,0),new Vector3(105,195,0),new Vector3(315,195,0),new Vector3(-315,5,0),new Vector3(-105,5,0), new Vector3(105,5,0),new Vector3(315,5,0),new Vector3(-210,-185,0), new Vector3(0,-185,0), new Vector3(210,-185,0) }},
        {12, new List<Vector3>() { new Vector3(-315,195,0),new Vector3(-105,195,0),new Vector3(105,195,0),new Vector3(315,195,0),new Vector3(-315,5,0),new Vector3(-105,5,0),new Vector3(105,5,0),new Vector3(315,5,0),new Vector3(-315,-185,0),new Vector3(-105,-185,0),new Vector3(105,-185,0),new Vector3(315,-185,0) }},
    };

    /// <summary>
    /// Output for levels 0 to 50, growing about 2.1 times per level (85 at 5, 179 at 6). Level 50
    /// is about 2.7e16, well inside ulong. Trailing comments give the rise over the previous level,
    /// e.g. 19 − 9 = 10 for level 3. Keys 98 and 99 map to 0, and keys 51–97 are absent.
    /// </summary>
    public static readonly Dictionary<int, ulong> OutPutDataLevel = new Dictionary<int, ulong>() {
        {0, 0ul},
        {1,4ul},//4
        {2,9ul},//5
        {3,19ul},//10
        {4,40ul},//21
        {5,85ul},//45

        {6,179ul},//94
        {7,376ul},//197
        {8,790ul},//414
        {9,1660ul},//870
        {10,3487ul},//1827


        {11,7323ul},
        {12,15379ul},//8056
        {13,32296ul},//16917
        {14,67822ul},//35526
        {15,142427ul},//74605


        {16,299097ul},//156670
        {17,628104ul},//329007
        {18,1319019ul},//690915
        {19,2769940ul},//1450921
        {20,5816875ul},//3046935

        {21,12215438ul},//6398563
        {22,25652420ul},//13436982
        {23,53870083ul},//28217663
        {24,113127175ul},//59257092
        {25,237567068ul},//124439893

        {26,498890843ul},
        {27,1047670771ul},//548779928
        {28,2200108620ul},//1152437849
        {29,4620228103ul},//2420119483
        {30,9702479017ul},

        {31,20375205936ul},
        {32,42787932466ul},
        {33,89854658179ul},
        {34,188694782176ul},
        {35,396259042570ul},

        {36,832143989398ul},
        {37,1747502377736ul},
        {38,3669754993246ul},
        {39,7706485485817ul},
        {40,16183619520216ul},

        {41,33985600992454ul},
        {42,71369762084154ul},
        {43,149876500376724ul},
        {44,314740650791121ul},
        {45,660955366661355ul},

        {46,1388006269988850ul},
        {47,2914813166976590ul},
        {48,6121107650650840ul},
        {49,12854326066366800ul},
        {50,26994084739370300ul},

        {98,0ul},
        {99,0ul},
    };
    
    /// <summary>
    /// Unlock value for levels 1 to 50. It stays 1 through level 5 and then rises by one per level.
    /// The values reached at levels 10, 20, 30 and 40 (6, 15, 24 and 33) are repeated at the next
    /// level, so level 50 ends at 42.
    /// </summary>
    public static readonly Dictionary<int, int> UnLockLevelDic = new Dictionary<int, int>()
    {
        {1,1}, {2,1}, {3,1}, {4,1}, {5,1},
        {6,2}, {7,3}, {8,4}, {9,5}, {10,6},
        {11,6},{12,7},{13,8},{14,9},{15,10},
        {16,11},{17,12},{18,13},{19,14},{20,15},
	    {21,15},{22,16},{23,17},{24,18},{25,19},
        {26,20},{27,21},{28,22},{29,23},{30,24},
        {31,24},{32,25},{33,26},{34,27},{35,28},
        {36,29},{37,30},{38,31},{39,32},{40,33},
        {41,33},{42,34},{43,35},{44,36},{45,37},
        {46,38},{47,39},{48,40},{49,41},{50,42}
    };

    /// <summary>
    /// Only key 1 exists: two opaque colours, orange then yellow, written as 0–255 channels divided
    /// by 255 because Color takes floats from 0 to 1.
    /// </summary>
    public static readonly Dictionary<int, List<Color>> MergeList = new Dictionary<int, List<Color>>() {
        {1, new List<Color> {
            new Color(255 / 255.0f,132 / 255.0f,0 / 255.0f,1),
            new Color(255 / 255.0f,237 / 255.0f,0 / 255.0f,1),
        } }
    };
    //动画参数
    public const float MaxDropTime = 20f;
    public const float MaxAdsDropTime = 60f;
    public const float AdsAutoDisappear = 6f;
    /// <summary>
    /// Unlike the consts above, this vector is static but not readonly, so any code can reassign it
    /// at runtime.
    /// </summary>
    public static Vector3 RecycleAnchoredPosition3D = new Vector3(175, 170, 0);

    public const string CoinPrefix = "+¥";
}
