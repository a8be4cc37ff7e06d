// The host: it does the engine's part for the game's scripts. It builds the scenes in code, as the
// scene files would fill the inspector, runs frames of 1/30 s and hands the player's typed taps,
// touches, tilt and keys to the scripts. Commands: see README.md.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    public static void Main()
    {
        // Scenes must be registered and the menu loaded before any command, since every command
        // reaches the game through live objects.
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Registers the scenes in build order (0 menu, 1..10 the levels, 11 loading), loads the first and
    /// runs its first frame, as the engine does before a player can touch anything.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        Engine.AddScene("menu", BuildMenu);
        for (int level = 1; level <= 10; level++)
        {
            // The "00" format pads the number, so level 3 is registered as level03 at build index
            // 3; all ten levels share one builder.
            Engine.AddScene("level" + level.ToString("00"), BuildLevel);
        }
        Engine.AddScene("loading", () => New("Loader").AddComponent<Loader>());
        // Loaded without notify, so no OnLevelWasLoaded is sent for the first scene; the frame
        // that follows runs the menu's Start and Update.
        Engine.Load(0, false);
        Engine.Frame(FrameTime);
    }

    public static void Run(string line)
    {
        // Everything after '#' is dropped and runs of spaces or tabs split words, so "tap  X.M 2 #
        // note" gives tap, X.M and 2; a blank or comment-only line gives no words and matches the
        // empty case.
        string[] words = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        // Any failure, a missing word included (the index throws), prints one cannot line, and the
        // loop goes on with the next command.
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    break;
                case "tap":
                    Tap(words[1], words.Skip(2).ToArray());
                    break;
                case "set":
                    object owner;
                    // The last member of the path is set on the object that owns it, after
                    // words[2] is converted to that member's type.
                    MemberInfo field = Member(words[1], out owner);
                    if (field is FieldInfo)
                    {
                        ((FieldInfo)field).SetValue(owner, Convert(words[2], ((FieldInfo)field).FieldType));
                    }
                    else
                    {
                        ((PropertyInfo)field).SetValue(owner, Convert(words[2], ((PropertyInfo)field).PropertyType));
                    }
                    break;
                case "select":
                    // When Find gives null the throw leaves selectedObject as it was.
                    UICamera.selectedObject = GameObject.Find(words[1]) ?? throw new ArgumentException("no active object " + words[1]);
                    break;
                case "touch":
                    // A finger's pending touch is replaced, so of "touch 0 10 20 Began" and "touch
                    // 0 30 20 Moved" typed before one wait, only Moved reaches the frame.
                    Engine.touches.RemoveAll(t => t.fingerId == int.Parse(words[1]));
                    Engine.touches.Add(new Touch { fingerId = int.Parse(words[1]), position = new Vector2(Number(words[2]), Number(words[3])), phase = Enum.Parse<TouchPhase>(words[4]) });
                    break;
                case "tilt":
                    // Only the sideways tilt is set; y and z stay zero.
                    Engine.acceleration = new Vector3(Number(words[1]), 0f, 0f);
                    break;
                case "key":
                    // The key is down for the next frame only, since Engine.Frame clears the list.
                    Engine.keys.Add(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "wait":
                    // Seconds are rounded to whole frames: wait 0.5 runs 15 frames, while wait
                    // 0.01 gives 0.3, rounded to 0, so no frame runs.
                    for (int frame = (int)Math.Round(Number(words[1]) / FrameTime); frame > 0; frame--)
                    {
                        Engine.Frame(FrameTime);
                    }
                    break;
                case "show":
                    Console.WriteLine("scene " + Application.loadedLevelName + ", time scale " + Time.timeScale);
                    foreach (GameObject root in Engine.Roots())
                    {
                        Show(root.transform);
                    }
                    break;
                case "print":
                    object target;
                    MemberInfo member = Member(words[1], out target);
                    // Lists and arrays print as bracketed items through Format.
                    Console.WriteLine(words[1] + " = " + Format(Value(member, target)));
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }
        catch (Exception e)
        {
            // Reflection wraps an exception thrown by the called code in
            // TargetInvocationException, so its inner one gives the game's own message.
            Console.WriteLine("cannot " + line.Trim() + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
    }

    static float Number(string text)
    {
        // Invariant culture keeps the decimal point a dot whatever the system locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The button event or a check's call: the public method on the live component, with the
    /// arguments given in order (bools, numbers or enum names); optional parameters take their defaults.
    /// </summary>
    static void Tap(string name, string[] arguments)
    {
        object target;
        MemberInfo member = Member(name, out target);
        // The first public method with the member's name whose parameters past the given ones are
        // all optional: for M(int a, bool b = false), tap X.M 3 takes it, while three arguments
        // find nothing.
        MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == member.Name && m.GetParameters().Length >= arguments.Length && m.GetParameters().Skip(arguments.Length).All(p => p.IsOptional))
            ?? throw new ArgumentException(member.Name + " does not take " + arguments.Length + " argument(s)");
        // Given words are converted to the parameter types in order; the remaining parameters take
        // their DefaultValue.
        method.Invoke(target, method.GetParameters().Select((p, i) => i < arguments.Length ? Convert(arguments[i], p.ParameterType) : p.DefaultValue).ToArray());
    }

    static object Convert(string text, Type type)
    {
        // Enums are matched by name, case-sensitively; everything else goes through ChangeType, so
        // "true" becomes a bool and "2.5" a float.
        return type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>"Type.member[.member…]": the last member, and its owner reached from the live component of that type.</summary>
    static MemberInfo Member(string name, out object target)
    {
        string[] parts = name.Split('.');
        // The first word is looked up in each loaded assembly as written and then with the
        // UnityEngine prefix, so Camera.fieldOfView reaches UnityEngine.Camera.
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(parts[0]) ?? a.GetType("UnityEngine." + parts[0])).FirstOrDefault(t => t != null) ?? throw new ArgumentException("no type " + parts[0]);
        target = Object.FindObjectOfType(type) ?? throw new ArgumentException("no live " + parts[0]);
        MemberInfo member = null;
        foreach (string part in parts.Skip(1))
        {
            // From the second part on, the previous member's value becomes the owner: in
            // CarMain.MainCamera.distance the owner is the CarMain, then the CamSmoothFollow it
            // holds, whose distance field is returned.
            target = member == null ? target : Value(member, target) ?? throw new ArgumentException(member.Name + " is null");
            // GetMember sees public members only; of several with one name the first is kept.
            member = target.GetType().GetMember(part).FirstOrDefault() ?? throw new ArgumentException("no member " + part + " in " + target.GetType().Name);
        }
        return member ?? throw new ArgumentException("no member named");
    }

    static object Value(MemberInfo member, object target)
    {
        return member is FieldInfo ? ((FieldInfo)member).GetValue(target) : ((PropertyInfo)member).GetValue(target);
    }

    static string Format(object value)
    {
        // Non-string enumerables are formatted item by item and recursively, so targetTimes prints
        // as [60, 60, 70, …]; null prints as empty text.
        return value is IEnumerable && !(value is string) ? "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]" : System.Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    static void Show(Component root, string indent = "")
    {
        // An inactive object is skipped with all its children, even active ones.
        if (!root.gameObject.activeSelf)
        {
            return;
        }
        UILabel label = root.GetComponent<UILabel>();
        UISprite sprite = root.GetComponent<UISprite>();
        // A label adds its text in quotes, with hidden when disabled; a sprite adds shown or
        // hidden and, only below full, its fill with two decimals, as in " shown 0.40".
        Console.WriteLine(indent + root.name + (label == null ? "" : " \"" + label.text + "\"" + (label.enabled ? "" : " hidden"))
            + (sprite == null ? "" : (sprite.enabled ? " shown" : " hidden") + (sprite.fillAmount < 1f ? " " + sprite.fillAmount.ToString("0.00") : "")));
        foreach (Transform child in root.transform)
        {
            Show(child, indent + "  ");
        }
    }

    static GameObject New(string name, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        // Local position, rotation and scale are set after parenting, so the object sits at its
        // parent's origin, unrotated, at unit scale.
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Gives each empty public field of a component a new object named after the field, as a scene
    /// file fills the inspector; a panel gets its "Content" child, and place says where each goes.
    /// </summary>
    static void Fill(Component component, Func<string, Transform> place)
    {
        // Fields come in the order GetFields gives them, and place may read fields filled earlier
        // in this loop (BuildMenu's panel lookup does), so a panel must be filled before the
        // fields placed in it.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            Type type = field.FieldType;
            // Only empty fields not marked HideInInspector and typed GameObject or a Component
            // kind are filled; arrays and plain values are left to the builder.
            if (field.GetValue(component) == null && !field.IsDefined(typeof(HideInInspector), false) && (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component))))
            {
                GameObject go = New(field.Name, place(field.Name));
                // A field whose name starts with panel gets the Content child under which
                // BuildMenu's lookup places items.
                if (field.Name.StartsWith("panel"))
                {
                    New("Content", go.transform);
                }
                // A GameObject field takes the object, a Transform field its transform, and any
                // other component field a new component of that type on it.
                field.SetValue(component, type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : go.AddComponent(type));
            }
        }
    }

    static void BuildMenu()
    {
        GameManager manager = New("GameManager").AddComponent<GameManager>();
        // Ten entries, as many as the level scenes registered in Start.
        manager.targetTimes = new float[] { 60, 60, 70, 70, 80, 80, 90, 90, 100, 100 };
        manager.musicSound = new AudioClip();
        manager.winSound = new AudioClip();

        GameObject gui = New("GUI");
        GUIController controller = gui.AddComponent<GUIController>();
        GameObject loading = New("loadingScreenSprite");
        loading.AddComponent<LoadingScreen>().splash = loading.AddComponent<GUITexture>();
        // Made a prefab, it is out of the scene and is not woken here; it lives only as an
        // original to clone.
        controller.loadingScreenSprite = Engine.Prefab(loading);
        Func<string, Transform> content = panel =>
        {
            // The panel is read from its field by name, so that field must already be filled when
            // this runs.
            Transform t = ((GameObject)typeof(GUIController).GetField(panel).GetValue(controller)).transform;
            // A panel gives its Content child; an object without one, such as progressBar, gives
            // itself.
            return t.FindChild("Content") ?? t;
        };
        // The summaryFailed test comes first because those names also start with summary;
        // unmatched names go under the GUI root.
        Fill(controller, name => name.StartsWith("summaryFailed") ? content("panelSummaryFailed")
            : name.StartsWith("summary") ? content("panelSummary")
            : name.StartsWith("parking") || name == "progressBarValue" ? content("progressBar")
            : name == "smallLevel" || name == "bigLevel" || name == "progressBar" ? content("panelGame")
            : name == "levelGrid" ? content("panelLevels")
            : name == "protectionsFromGameModeLabel" ? content("panelContinue")
            : gui.transform);
        // Fill placed bigLevel straight in panelGame's Content; it is moved one level down, under
        // a new bigLevelBox.
        controller.bigLevel.transform.parent = New("bigLevelBox", content("panelGame")).transform;
        // This runs while the scene is building, and Engine.Load wakes only objects active in the
        // hierarchy, so this panel's components get no Awake until it is shown.
        controller.panelVideoUnlockLevels.SetActive(false);
        controller.failSplash.AddComponent<Animator>();
        New("Clock", content("panelVideoAddProtection"));
        // Arrays are neither GameObject nor Component, so Fill leaves summaryStars and worldRanks
        // empty and they are built here: three stars and two ranks.
        controller.summaryStars = new[] { 1, 2, 3 }.Select(i => New("summaryStar" + i, content("panelSummary")).AddComponent<UISprite>()).ToArray();
        controller.worldRanks = new[] { 1, 2 }.Select(i => New("worldRank" + i, content("panelSummary")).AddComponent<UILabel>()).ToArray();
        for (int level = 1; level <= 10; level++)
        {
            GameObject button = New("Level" + level.ToString("00"), controller.levelGrid);
            New("Background", button.transform);
            Transform info = New("Info", button.transform).transform;
            New("Label - score", info).AddComponent<UILabel>();
            New("Lock", info);
            Transform stars = New("Stars", info).transform;
            for (int star = 1; star <= 3; star++)
            {
                New("Star" + star, stars).AddComponent<UISprite>();
            }
        }

        for (int car = 0; car < 3; car++)
        {
            New("car" + car).AddComponent<RotateCarsMenu>();
        }
        New("lock1", null, "car1");
        New("lock2", null, "car2");
    }

    static void BuildLevel()
    {
        GameObject car = New("car");
        // The car carries the Rigidbody and AudioSource that CarController's Stop, SoundOff and
        // SoundOn reach on its own object.
        car.AddComponent<Rigidbody>();
        car.AddComponent<AudioSource>();
        CarMain main = New("CarMain").AddComponent<CarMain>();
        main.currentCar = car.AddComponent<CarController>();

        // Tagged MainCamera so Camera.main finds it; (0, 3, -6) is where CamSmoothFollow's default
        // height 3 and distance 6 put it behind a car at the origin with yaw 0.
        GameObject camera = New("Main Camera", null, "MainCamera");
        camera.transform.position = new Vector3(0f, 3f, -6f);
        camera.AddComponent<Camera>();
        main.MainCamera = camera.AddComponent<CamSmoothFollow>();
        main.MainCamera.target = car.transform;

        // The map is made a prefab, so LoadMap gets an original to clone instead of a live map.
        New("LoadMap").AddComponent<LoadMap>().mapPrefab = Engine.Prefab(New("map"));

        GameObject hud = New("HUD");
        hud.AddComponent<GUIPositionController>();
        TouchSteering steering = hud.AddComponent<TouchSteering>();
        // The wheel and turn buttons get holders, which TouchSteering moves; the pedals and gear
        // button are aligned themselves.
        steering.steeringWheel = HudButton(hud.transform, "steeringWheel", "Untagged", 0.2f, 0.3f, true);
        steering.turnLeftButton = HudButton(hud.transform, "turnLeft", "turnLeft", 0.1f, 0.2f, true);
        steering.turnRightButton = HudButton(hud.transform, "turnRight", "turnRight", 0.25f, 0.2f, true);
        steering.gasPedal = HudButton(hud.transform, "gasPedal", "gasPedal", -0.1f, 0.2f, false);
        steering.breakPedal = HudButton(hud.transform, "breakPedal", "breakPedal", -0.25f, 0.2f, false);
        steering.gearButton = HudButton(hud.transform, "gear", "gear", -0.4f, 0.2f, false);
        Transform gearSprites = New("gearSprites", steering.gearButton).transform;
        New("forward", gearSprites);
        New("reverse", gearSprites).SetActive(false);

        Timer timer = New("Timer", hud.transform).AddComponent<Timer>();
        Fill(timer, name => timer.transform);
    }

    /// <summary>
    /// A HUD button with a renderer, screen-aligned to the bottom left (x above 0) or right corner;
    /// with a holder, the holder is the aligned element that TouchSteering moves.
    /// </summary>
    static Transform HudButton(Transform hud, string name, string tag, float x, float y, bool inHolder)
    {
        // With a holder, the holder is untagged and the inner button takes the tag: turnLeft
        // becomes turnLeftHolder with a child turnLeft tagged turnLeft; without one the single
        // object is tagged.
        GameObject element = New(inHolder ? name + "Holder" : name, hud, inHolder ? "Untagged" : tag);
        HudElementController controller = element.AddComponent<HudElementController>();
        controller.IsScreenAligned = true;
        // x above 0 counts from the left edge, otherwise from the right, which is why the pedals
        // and gear use negative offsets.
        controller.AlignPosition = x > 0f ? HudElementController.BorderPart.LeftBottom : HudElementController.BorderPart.RightBottom;
        controller.ScreenPositionOffset = new Vector3(x, y, 0f);
        controller.ZdistanceOffset = 0.1f;
        GameObject button = inHolder ? New(name, element.transform, tag) : element;
        // The Renderer gives Physics.Raycast a box to hit; with scale 0.05 under a unit-scale HUD
        // the box is 0.05 on each side.
        button.AddComponent<Renderer>();
        button.transform.localScale = Vector3.one * 0.05f;
        // The button, not its holder, is returned and stored in TouchSteering's fields.
        return button.transform;
    }
}
