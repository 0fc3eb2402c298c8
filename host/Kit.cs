using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers the scene builders share: each makes the objects and components that a Unity scene
/// would hold, with blank placeholder art.
/// </summary>
public static class Kit
{
    public static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A point on a body (a fire point, a trail point), on the body's layer.</summary>
    public static Transform Point(GameObject parent, string name, float x, float y)
    {
        GameObject go = Obj(name, parent, x, y);
        go.layer = parent.layer;
        return go.transform;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static GameObject Prefab(string name)
    {
        return PlayerLoop.NewPrefab(name);
    }

    public static Sprite Sprite(string name)
    {
        return UnityEngine.Sprite.Create(name);
    }

    /// <summary>A canvas as the code hides it: Canvas and GraphicRaycaster enabled or not together.</summary>
    public static GameObject Canvas(string name, GameObject parent = null, bool shown = true)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Canvas>().enabled = shown;
        go.AddComponent<GraphicRaycaster>().enabled = shown;
        return go;
    }

    /// <summary>
    /// Marks go as a panel or blocker that takes touches (its image, made if it has none) over the whole
    /// screen, or over `only`; a sortingOrder draws its canvas above the canvases of order 0.
    /// </summary>
    public static void Cover(GameObject go, int sortingOrder = 0, Selectable only = null)
    {
        if (go.GetComponent<Image>() == null) go.AddComponent<Image>().sprite = Sprite(go.name);
        go.AddComponent<TouchCover>().only = only;
        if (sortingOrder == 0) return;
        Canvas canvas = go.GetComponentInParent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = sortingOrder;
    }

    public static Text Text(string name, GameObject parent, string text = "")
    {
        var t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent)
    {
        var image = Obj(name, parent).AddComponent<Image>();
        image.sprite = Sprite(name);
        return image;
    }

    public static Button Button(string name, GameObject parent, params UnityAction[] onClick)
    {
        GameObject go = Obj(name, parent);
        Image image = go.AddComponent<Image>();
        image.sprite = Sprite(name);
        var button = go.AddComponent<Button>();
        button.image = image;
        foreach (UnityAction action in onClick) button.onClick.AddListener(action);
        return button;
    }

    public static Toggle Toggle(string name, GameObject parent, bool isOn, params UnityAction<bool>[] onChanged)
    {
        var toggle = Obj(name, parent).AddComponent<Toggle>();
        toggle.isOn = isOn;
        foreach (UnityAction<bool> action in onChanged) toggle.onValueChanged.AddListener(action);
        return toggle;
    }

    /// <summary>The scene's fader: a black image, its raycast blocker off, and hidden loading graphics.</summary>
    public static SceneFader Fader(AudioMixer mixer, bool loadingMainMenu)
    {
        GameObject canvas = Canvas("Scene Fader");
        var fader = canvas.AddComponent<SceneFader>();
        fader.blockRaycast = canvas.GetComponent<GraphicRaycaster>();
        fader.blockRaycast.enabled = false;
        fader.image = Image("Fade Image", canvas);
        fader.image.color = Color.black;
        Cover(fader.image.gameObject, 3);
        fader.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        fader.masterMixerGroup = mixer;
        fader.loadingMainMenu = loadingMainMenu;
        fader.loadingGraphics = Obj("Loading Graphics", canvas);
        fader.loadingBar = Image("Loading Bar", fader.loadingGraphics);
        fader.loadingPercentage = Text("Loading Percentage", fader.loadingGraphics);
        fader.loadingInstanceNumber = Text("Loading Instance Number", fader.loadingGraphics);
        fader.loadingGraphics.SetActive(false);
        return fader;
    }

    static readonly Dictionary<string, GameObject> effects = new Dictionary<string, GameObject>();

    /// <summary>
    /// An effect prefab, made once per name: particles that FX destroys after their lifetime, or, with
    /// autoDestroy off (the lasers' effects), keeps until FX.Destroy.
    /// </summary>
    public static GameObject Effect(string name, float lifetime = 1f, bool autoDestroy = true)
    {
        if (effects.TryGetValue(name, out GameObject fx)) return fx;
        fx = Prefab(name);
        fx.layer = StageScene.EffectLayer;
        var particles = fx.AddComponent<ParticleSystem>();
        var effect = fx.AddComponent<FX>();
        effect.lifetime = lifetime;
        effect.autoDestroy = autoDestroy;
        effect.particleSystemsToStop = new[] { particles };
        return effects[name] = fx;
    }

    /// <summary>A projectile prefab's body: its sprite, a Rigidbody2D without gravity and a round collider.</summary>
    public static GameObject Shot(string name, int layer, float radius)
    {
        GameObject shot = Prefab(name);
        shot.layer = layer;
        shot.AddComponent<SpriteRenderer>().sprite = Sprite(name);
        shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
        shot.AddComponent<CircleCollider2D>().radius = radius;
        return shot;
    }

    public static AudioSource Audio(string name, GameObject parent)
    {
        var source = Obj(name, parent).AddComponent<AudioSource>();
        source.clip = AudioClip.Create(name);
        return source;
    }
}
