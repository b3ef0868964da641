// The host's part of the game's two scenes: what Unity's scene files held, built in code. The start and the tests both
// register them here, so a test runs the game as the start joins it.
using System.Reflection;
using GameBase.Protocol;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    // The prefabs the Decorate pool spawns by name (Resources/Prefabs/Decorate).
    static readonly string[] s_Decorations = { "DecorateCoin", "DecorateCup", "DecorateCard", "DecorateKill", "Coins", "Grass", "Fire" };

    // Points the client at the server, registers both scenes and loads the first; it is built on the next frame.
    public static void Start(string server)
    {
        PlayerPrefs.SetString("prev_contect_ip", server);
        Host.RegisterScene("FirstLoading", FirstLoading);
        Host.RegisterScene("KnifeVsKnife", KnifeVsKnife);
        SceneManager.LoadScene("FirstLoading");
    }

    static void FirstLoading()
    {
        GameObject canvas = Canvas();
        var bar = Child(canvas, "bar").AddComponent<Image>();
        bar.type = Image.Type.Filled;
        GameObject sword = Child(canvas, "sword");
        sword.AddComponent<RectTransform>();
        var loading = canvas.AddComponent<FirstLoading>();
        loading.bar = bar;
        loading.sword = sword.transform;
    }

    static void KnifeVsKnife()
    {
        var proto = new GameObject("ProtoManager");
        proto.AddComponent<ProtocolConf>();
        proto.AddComponent<ProtocolProxy>();
        proto.AddComponent<ProtoManager>();

        var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        uiCamera.orthographic = true;
        // The UI is drawn by UICamera: Unity fits a camera's canvas into its view, a unit a pixel, which puts the
        // dragged role cards and the slots SelectRoleCtrl measures through that camera where the pointer is.
        GameObject canvas = Canvas();
        canvas.GetComponent<Canvas>().worldCamera = uiCamera;
        canvas.transform.position = Vector3.forward * 100f;
        canvas.transform.localScale = Vector3.one * (2f * uiCamera.orthographicSize / Screen.height);
        Child(canvas, "PanelRoot").AddComponent<RectTransform>();

        var pool = new GameObject("Decorate").AddComponent<SpawnPool>();
        foreach (string name in s_Decorations) pool.prefabs.Add(Resources.Load<GameObject>("Prefabs/Decorate/" + name));

        var root = new GameObject("GameManager");
        GameObject view = Child(root, "Main Camera");
        view.tag = "MainCamera";
        view.transform.localPosition = new Vector3(0f, 6f, -30f);
        view.AddComponent<Camera>().fieldOfView = 45f;
        GameObject weapons = Child(root, "WeaponsRoot");
        var manager = root.AddComponent<GameManager>();
        manager._camera = view.AddComponent<CameraShake>();
        manager._playerRoot = Child(root, "PlayerRoot").transform;
        manager._aiRoot = Child(root, "AIRoot").transform;
        manager._weaponsPlayRoot = Child(weapons, "WeaponsPlayRoot").transform;
        manager._weaponsAIRoot = Child(weapons, "WeaponsAIRoot").transform;
        Set(manager, "_weaponsRoot", weapons.transform);
        Set(manager, "_fightFire", Child(root, "FightFire").transform);
        Set(manager, "_coinRoot", Child(root, "CoinRoot").transform);
    }

    // The UI root: the landscape screen, 1334 x 750 units.
    static GameObject Canvas()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1334f, 750f);
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // Sets a private [SerializeField] field, as the scene file would.
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
