// Parts that others call: the car model view, loaders, the pool, the system lifecycle, the joystick,
// the small panels.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class RulesParts
{
    static GameObject Root(string name) => Engine.SceneObjects().Last(g => g.name == name);

    static Transform Idles(MainPanel main)
    {
        RenderTexture tex = (RenderTexture)main.transform.Find("RawImage").GetComponent<RawImage>().texture;
        Camera cam = Engine.SceneObjects().Select(g => g.GetComponent<Camera>()).Single(c => c != null && c.targetTexture == tex);
        return GameFixture.Children(cam.transform.parent).Single(t => t.name == "Idles");
    }

    [Fact]
    public void MainPanelShowsTheTopCarTurningAndReleasesItWhenHidden()
    {
        MainPanel main = GameFixture.Main;
        if (!main.gameObject.activeSelf)
        {
            main.Show();
        }
        Engine.Frame();
        Transform car = GameFixture.Children(Idles(main)).Single();
        Assert.Equal("Car_" + PlayerData.Instance.CarMaxLevel, car.name);
        float y = car.localEulerAngles.y;
        Engine.Frame();
        Assert.NotEqual(y, car.localEulerAngles.y);

        int old = PlayerData.Instance.CarMaxLevel;
        PlayerData.Instance.CarMaxLevel = 3;
        main.DisPlayRenderIdle();
        Engine.Frame();
        Assert.Equal("Car_3", GameFixture.Children(Idles(main)).Single().name);
        PlayerData.Instance.CarMaxLevel = old;

        RawImage raw = main.transform.Find("RawImage").GetComponent<RawImage>();
        Texture tex = raw.texture;
        Transform idles = Idles(main);
        main.Hide();
        Engine.Frame();
        Assert.True(tex == null && idles == null);
        main.Show();
        Engine.Frame();
        Assert.False(raw.texture == null);

        GameObject image = Object.Instantiate(raw.gameObject);
        RenderIdleUnit unit = new RenderIdleUnit(image.GetComponent<RawImage>());
        Assert.Null(unit.GetIdleName()); // no car yet
        unit.ShowCar("Car_2", Vector3.zero, Vector3.one);
        Assert.Equal("Car_2", unit.GetIdleName());
        unit.ReleaseSourse();
        Object.Destroy(image);
    }

    [Fact]
    public void RenderTextureManagerInitMakesItsRootAndDestroyReleasesItsObjects()
    {
        RenderTextureManager manager = new RenderTextureManager();
        manager.Init();
        GameObject root = Root("RenderTextureRoot");
        Assert.Equal((new Vector3(1000, 1000, 1000), -90f), (root.transform.position, root.transform.eulerAngles.y > 180 ? root.transform.eulerAngles.y - 360 : root.transform.eulerAngles.y));
        RenderTexObj obj = manager.CreateRenderTexObjectForUI(64, 32);
        GameObject cam = obj.pCamera.gameObject;
        Assert.Equal(root.transform, cam.transform.parent);
        Assert.Equal((64, 32, 1 << 8), (obj.pRenderTexture.width, obj.pRenderTexture.height, obj.pCullingMask));
        RenderTexture tex = obj.pRenderTexture;
        manager.Destroy();
        Engine.Frame();
        Assert.True(cam == null && tex == null);
        Object.Destroy(root);
        Engine.Frame();
    }

    [Fact]
    public void ObjectLoaderLoadsEachKindAndGivesNullForAMissingPath()
    {
        ResGameObject road = ObjectLoader.LoadGameObject("Prefabs/LU/Lu02");
        Assert.Equal(("Lu02", "Lu02"), (road.pPrefab.name, road.pGameObject.name));
        GameObject instance = road.pGameObject;
        road.Destroy();
        Engine.Frame();
        Assert.True(instance == null);
        ResGameObject bare = ObjectLoader.LoadGameObject("Prefabs/LU/Lu02", false);
        Assert.Null(bare.pGameObject);
        bare.Destroy();

        Assert.NotNull(ObjectLoader.LoadTexture2D("Texture/Skin/skin1001").pTexture);
        Assert.NotNull(ObjectLoader.LoadSprite("Texture/Skin/skin1001").pSprite);
        Assert.NotNull(ObjectLoader.LoadMaterial("Lu01").pMaterial);
        Assert.Contains("LevelData", ObjectLoader.LoadTextAsset("LevelData").pText.text);
        Assert.IsType<SpriteHolder>(ObjectLoader.LoadScriptableObject("Image/GetPanel/1").pScriptableObject);
        Assert.Same(Resources.Load<SpriteHolder>("Image/GetPanel/1").pSprite, ObjectLoader.GetSpriteBySpriteHolder("Image/GetPanel/1"));
        Assert.Null(ObjectLoader.GetSpriteBySpriteHolder("Prefabs/UI/CardImg/Card01")); // a GameSpriteHolder

        const string missing = "No/Such/Thing";
        Assert.True(ObjectLoader.LoadGameObject(missing) == null && ObjectLoader.LoadTexture2D(missing) == null
            && ObjectLoader.LoadMaterial(missing) == null && ObjectLoader.LoadTextAsset(missing) == null
            && ObjectLoader.LoadSprite(missing) == null && ObjectLoader.LoadScriptableObject(missing) == null
            && ObjectLoader.GetSpriteBySpriteHolder(missing) == null);
    }

    [Fact]
    public void ObjectPoolHandsOutRecyclesPrestrainsAndRecyclesAll()
    {
        ObjectPool pool = ObjectPool.GetInstance();
        GameObject a = pool.GetObj("Prefabs/LU/Lu02", "RulesLu", new Vector3(1, 2, 3));
        Assert.Equal(("RulesLu", pool.poolGetParent, new Vector3(1, 2, 3)), (a.name, a.transform.parent, a.transform.position));
        pool.RecycleObj(a);
        Assert.False(a.activeSelf);
        Assert.NotEqual(pool.poolGetParent, a.transform.parent);
        Assert.Same(a, pool.GetObj("Prefabs/LU/Lu02", "RulesLu"));
        Assert.True(a.activeSelf);

        GameObject b = pool.PrestrainPool("Prefabs/LU/Lu02", "RulesLu");
        Assert.False(b.activeSelf);
        Assert.Same(b, pool.GetObj("Prefabs/LU/Lu02", "RulesLu"));

        pool.RecycleAllObj();
        Assert.Equal(0, pool.poolGetParent.childCount);
        Assert.False(a.activeSelf || b.activeSelf);
        Assert.Equal(new Vector3(999, 999, 999), a.transform.position);
    }

    [Fact]
    public void JoystickThumbFollowsATouchWithinItsRadiusWhilePressedAndRecentresOnRelease()
    {
        Transform cam = UIManage.Instance.pCamera2D.transform;
        GameObject go = new GameObject("Thumb");
        go.transform.SetParent(cam, false);
        GameObject sprite = new GameObject("Sprite");
        sprite.AddComponent<Image>();
        sprite.transform.SetParent(go.transform, false);
        JoystickThumb thumb = go.AddComponent<JoystickThumb>();
        Engine.Frame();

        void TouchAt(float x, float y)
        {
            Input.SetTouches(new Touch { position = new Vector2(cam.position.x + x, cam.position.y + y), phase = TouchPhase.Moved });
            Engine.Frame();
        }

        TouchAt(30, 40);
        Assert.Equal(Vector3.zero, go.transform.localPosition); // not pressed
        thumb.OnPress(true);
        TouchAt(30, 40);
        Assert.Equal((new Vector3(30, 40, 0), new Vector3(30, 0, 40)), (go.transform.localPosition, thumb.pDir));
        TouchAt(300, 400);
        Assert.Equal((new Vector3(60, 80, 0), new Vector3(60, 0, 80)), (go.transform.localPosition, thumb.pDir));
        Input.SetTouches(new Touch { position = new Vector2(cam.position.x + 30, cam.position.y + 40), phase = TouchPhase.Moved },
            new Touch { position = new Vector2(cam.position.x - 50, cam.position.y), phase = TouchPhase.Moved, fingerId = 1 });
        Engine.Frame();
        Assert.Equal(new Vector3(30, 40, 0), go.transform.localPosition); // a second finger does not move it
        thumb.OnPress(false);
        Assert.Equal((Vector3.zero, Vector3.zero), (go.transform.localPosition, thumb.pDir));
        TouchAt(30, 40);
        Assert.Equal(Vector3.zero, go.transform.localPosition);

        Input.SetTouches();
        Object.Destroy(go);
        Engine.Frame();
    }

    [Fact]
    public void ExpeditePanelAndCarItemShowAndHideThroughUIManage()
    {
        UIBase expedite = UIManage.Instance.GetPanel("ExpeditePanel");
        expedite.Show();
        Assert.True(expedite.gameObject.activeSelf);
        Assert.Equal(UIManage.Instance.pCanvas.transform, expedite.transform.parent);
        expedite.Hide();
        Assert.False(expedite.gameObject.activeSelf);

        carItem item = (carItem)UIManage.Instance.GetPanel("carItem");
        item.Show();
        GameObject car = item.transform.Find("Car").gameObject;
        item.initItem(3);
        Assert.True(car.activeSelf);
        Assert.Same(RCUILogic.GetSprite("Image/ShopPanel/Car/3"), car.GetComponent<Image>().sprite);
        item.initItem(0);
        Assert.False(car.activeSelf);
        item.Hide();
        Assert.False(item.gameObject.activeSelf);
    }
}
