// The engine host's part: the project settings and the three scenes, built in code with blank art.
// Every reference a component's inspector would hold is set here; what the scene only needs to
// exist (labels, images, effects, sprites) is made by Fill as an empty placeholder child.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's three scenes in code, along with its layer and collision settings, so the game
/// runs with blank art. Launch clears the game's static fields, registers the builders BuildFirst,
/// BuildIntro and BuildMain, and starts the first scene. The builders set the references a scene
/// needs by hand, then Fill creates empty placeholder children (through Make) for the public fields
/// still null. Order matters: fields set before Fill are kept, and Put and Button run after Fill
/// because they use the objects Fill created. Button adds the OnClick markers that Host.Tap checks,
/// and Menu records the panel openers that Host.Open calls.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// These names are the keys given to RegisterScene and the SceneName values set on the loaders.
    /// </summary>
    public const string First = "Start", Intro = "Intro", Main = "Main";
    /// <summary>
    /// Layers 8 to 17 follow the order of the names in ProjectSettings, which indexes them as
    /// Character + i.
    /// </summary>
    public const int Character = 8, Monster = 9, Weapon = 10, EnemyWeapon = 11, Dead = 12, Wall = 13, Item = 14, Detect = 15, Arrow = 16, Skill = 17;

    /// <summary>The menu buttons that show each panel, for the start's "open" command.</summary>
    public static readonly Dictionary<Type, Action> MenuButtons = new Dictionary<Type, Action>();

    /// <summary>
    /// Make uses this assembly to tell the game's own component types apart from engine and library
    /// types.
    /// </summary>
    static readonly Assembly game = typeof(GameManager).Assembly;

    /// <summary>A fresh launch: the game's statics as at process start, then the first scene.</summary>
    public static void Launch(string dataPath = null, int seed = 0)
    {
        // Every static field in the game assembly that is neither readonly nor const is set to its
        // type's default value (zero, false, a zeroed struct or null), so a second launch starts
        // without the first one's static state. Readonly fields keep their values.
        foreach (Type t in game.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        if (dataPath != null) EngineHost.DataPath = dataPath;
        // The builders are registered before launching, so the engine can build each scene
        // whenever it is loaded.
        EngineHost.RegisterScene(First, BuildFirst);
        EngineHost.RegisterScene(Intro, BuildIntro);
        EngineHost.RegisterScene(Main, BuildMain);
        EngineHost.Launch(First, seed);
    }

    static void ProjectSettings()
    {
        string[] names = { "Character", "Monster", "Weapon", "EnemyWeapon", "Dead", "Wall", "Item", "Detect", "Arrow", "Skill" };
        // For example, i = 3 names layer 11 "EnemyWeapon".
        for (int i = 0; i < names.Length; i++) EngineHost.SetLayerName(Character + i, names[i]);
        // Only these pairs collide, in either order: the hero's blade (Weapon) hits monsters and
        // items, monster blades and bullets (EnemyWeapon, Arrow) hit the hero, and walls stop
        // characters, monsters, dead bodies and bullets.
        var meets = new[] { (Character, EnemyWeapon), (Character, Arrow), (Weapon, Monster), (Weapon, Item), (Detect, Monster), (Arrow, Wall), (Skill, Item),
            (Character, Wall), (Monster, Wall), (Dead, Wall) };
        // All 32 by 32 layer pairs are set, so any pair not listed is ignored, including a layer
        // with itself; monsters pass through each other, and layer 0 collides with nothing.
        for (int a = 0; a < 32; a++)
            for (int b = 0; b < 32; b++)
                Physics2D.IgnoreLayerCollision(a, b, !meets.Contains((a, b)) && !meets.Contains((b, a)));
        // Raycasts and overlap queries ignore trigger colliders, such as the blades, the sight
        // circle and bullets.
        Physics2D.queriesHitTriggers = false;
    }

    // ---------------- helpers ----------------

    static GameObject Obj(string name, Transform parent = null, bool active = true, string tag = null, int layer = 0)
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the child keeps local coordinates relative to its new
        // parent.
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        go.layer = layer;
        // Activation is set last. Components added afterwards to an inactive object do not run
        // Awake until the object is activated, which keeps templates and closed panels dormant.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// With active false the component is added to an already inactive object, so its scripts wait
    /// until the object is shown.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Obj(name, parent, active).AddComponent<T>();

    /// <summary>
    /// Returns a placeholder for a field type, or null when none is made. GameObject and Transform
    /// fields get a new child. A component from outside the game assembly (such as Text, Image or
    /// SpriteRenderer), or Fps, gets a child carrying it. Texture2D gets a 1x1 texture, and other
    /// non-component assets come from their parameterless constructor.
    /// </summary>
    static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject)) return Obj(name, parent);
        if (typeof(Transform).IsAssignableFrom(type)) return Obj(name, parent).transform;
        // Other game components and pools are never made here, so fields of those types must be
        // set by hand or they stay null.
        if (typeof(Component).IsAssignableFrom(type) && (type.Assembly != game || type == typeof(Fps)) && type != typeof(EZObjectPool))
            return Obj(name, parent).AddComponent(type);
        if (type == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        return null;
    }

    /// <summary>Blank placeholders for the fields still empty; arrays take the sizes given, else none.</summary>
    static T Fill<T>(T c, params (string field, int size)[] sizes) where T : Component
    {
        // Walks from the concrete type up to MonoBehaviour, with DeclaredOnly at each level, so
        // each public field is handled once.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Fields already set are kept, which is why builders assign fields before calling
                // Fill. Value-type fields are never null, so they are skipped too.
                if (f.GetValue(c) != null || f.IsInitOnly) continue;
                if (f.FieldType.IsArray)
                {
                    // An array's size comes from the matching name in sizes and is 0 otherwise, so
                    // an unlisted array becomes empty rather than null; ("Stars", 5) gives Stars0
                    // through Stars4.
                    int n = sizes.FirstOrDefault(s => s.field == f.Name).size;
                    Array a = Array.CreateInstance(f.FieldType.GetElementType(), n);
                    for (int i = 0; i < n; i++) a.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, c.transform), i);
                    f.SetValue(c, a);
                }
                else
                {
                    object v = Make(f.FieldType, f.Name, c.transform);
                    // A null from Make leaves the field unset.
                    if (v != null) f.SetValue(c, v);
                }
            }
        return c;
    }

    static EZObjectPool Pool(string name, Transform parent, GameObject template)
    {
        EZObjectPool pool = Add<EZObjectPool>(name, parent);
        // The template moves under the pool object, and callers create templates inactive.
        template.transform.SetParent(pool.transform, false);
        pool.Template = template;
        return pool;
    }

    static T Panel<T>(Transform canvas, string title, params (string, int)[] sizes) where T : Component
    {
        // Panels start hidden; the title label is added before Fill, so it exists before the
        // placeholders.
        T panel = Add<T>(typeof(T).Name, canvas, false);
        Label(panel.transform, "title", title);
        return Fill(panel, sizes);
    }

    static T Menu<T>(T panel) where T : Component
    {
        // Host.Open looks this up by the panel's type; pressing it only activates the panel's
        // object.
        MenuButtons[typeof(T)] = () => panel.gameObject.SetActive(true);
        return panel;
    }

    static Text Label(Transform parent, string name, string id)
    {
        Text text = Add<Text>(name, parent);
        // The Localization id, such as "ui_store", is set on the label's own object.
        text.gameObject.AddComponent<Localization>().id = id;
        return text;
    }

    /// <summary>Moves the texts and buttons of a part that the game shows or hides as a whole into that part.</summary>
    static void Put(GameObject part, params Component[] children)
    {
        // Reparenting keeps local layout, and it makes hiding the part hide these children with
        // it.
        foreach (Component child in children) child.transform.SetParent(part.transform, false);
    }

    /// <summary>A button whose click calls target.method(arg), under the images laid over it that take the touch while shown.</summary>
    static void Button(GameObject button, Component target, string method, string arg = null, params GameObject[] covers)
    {
        // One Button serves any number of OnClick markers on the same object; Host.Tap picks the
        // marker by target, method and argument.
        if (button.GetComponent<Button>() == null) button.AddComponent<Button>();
        OnClick click = button.AddComponent<OnClick>();
        (click.target, click.method, click.arg, click.covers) = (target, method, arg, covers);
    }

    /// <summary>A weapon whose swing sweeps a circle of the given reach around its holder.</summary>
    static GameObject Blade(string name, Transform parent, string tag, int layer, float reach, float speed)
    {
        // The swing pace comes from Animator.speed through WeaponSwing; with speed 0.3 and the
        // default SwingTime of 0.5, the collider blinks about every 1.67 s.
        GameObject w = Obj(name, parent, true, tag, layer);
        w.AddComponent<Animator>().speed = speed;
        w.AddComponent<CircleCollider2D>().radius = reach;
        w.GetComponent<CircleCollider2D>().isTrigger = true;
        w.AddComponent<WeaponSwing>();
        return w;
    }

    // ---------------- scenes ----------------

    static void BuildFirst()
    {
        // Layer settings are applied once, at the first scene, before any layered object exists.
        ProjectSettings();
        // Clearing drops openers that refer to objects from an earlier build of Main.
        MenuButtons.Clear();
        Add<LoadSceneNormal>("Loader", null).SceneName = Intro;
    }

    static void BuildIntro()
    {
        GameObject gmObj = Obj("GameManager");
        gmObj.AddComponent<EventManager>();
        gmObj.AddComponent<LocalizeManager>();
        gmObj.AddComponent<ThirdPartyManager>();
        gmObj.AddComponent<Review>();
        // The other managers go on the same object as GameManager.
        GameManager gm = gmObj.AddComponent<GameManager>();
        gm.audios = gmObj.AddComponent<AudioSource>();
        gm.BGMaudios = Add<AudioSource>("BGM", gmObj.transform);
        // Index 0 is "none"; every grade 0-4 occurs among the fifteen helmets and the fifteen tails.
        gm.Grade_helmet = new[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 3, 3, 4, 4 };
        gm.Grade_Tail = new[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 3, 3, 4, 4 };
        // audios, BGMaudios and the grade tables are set above, so Fill keeps them and only adds
        // four BGM placeholders and the other empty fields.
        Fill(gm, ("BGMs", 4));

        GameObject loading = Obj("Loading");
        LoadScene load = loading.AddComponent<LoadScene>();
        load.SceneName = Main;
        load.gage = Add<Image>("gage", loading.transform);
        // The gage starts empty.
        load.gage.fillAmount = 0;
        RandomImage picture = loading.AddComponent<RandomImage>();
        picture.target = Add<Image>("picture", loading.transform);
        Fill(picture, ("Images", 3));
        Label(loading.transform, "label", "ui_loading");
    }

    static void BuildMain()
    {
        // ---- world ----
        for (int i = 0; i < 4; i++)
            Obj("MobGenPos" + i, null, true, "MobGenPos").transform.position = new Vector3(i % 2 == 0 ? -6 : 6, i < 2 ? -4 : 4, 0);
        // The four walls are 2 units thick and centred at ±46, so they enclose the area between
        // -45 and 45 on each axis.
        foreach (var (x, y, w, h) in new[] { (0, 46, 100, 2), (0, -46, 100, 2), (46, 0, 2, 100), (-46, 0, 2, 100) })
        {
            GameObject wall = Obj("Wall", null, true, null, Wall);
            wall.transform.position = new Vector3(x, y, 0);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        }

        // the hero
        GameObject hero = Obj("Player", null, true, "Player", Character);
        hero.AddComponent<Rigidbody2D>();
        hero.AddComponent<CircleCollider2D>().radius = 0.4f;
        hero.AddComponent<AudioSource>();
        MoveToTarget mtt = hero.AddComponent<MoveToTarget>();
        MyCharacter mc = hero.AddComponent<MyCharacter>();
        mc.MTT = mtt;
        mc.Chabody = Obj("Chabody", hero.transform).transform;
        mc.Body = Obj("Body", mc.Chabody).transform;
        mc.Anim = mc.Body.gameObject.AddComponent<Animator>();
        // These SpriteRenderer fields are set by name through reflection.
        foreach (string part in new[] { "Eq_Body", "Eq_Hood", "Eq_Head" })
            typeof(MyCharacter).GetField(part).SetValue(mc, Add<SpriteRenderer>(part, mc.Body));
        mc.Eq_Tail = Add<SpriteRenderer>("Eq_Tail", mc.Body);
        mc.tail_Anim = mc.Eq_Tail.gameObject.AddComponent<Animator>();
        mc.wpBody = Obj("wpBody", mc.Body).transform;
        // The hero's blade has reach 1 and animator speed 1.
        GameObject heroWeapon = Blade("Weapon", mc.wpBody, "Weapon", Weapon, 1f, 1);
        mc.Anim_Weapon = heroWeapon.GetComponent<Animator>();
        mc.Eq_Weapon = heroWeapon.AddComponent<SpriteRenderer>();
        mc.wp = Obj("wp", heroWeapon.transform).transform;
        mc.wp.localPosition = new Vector3(-0.8f, 0, 0);
        mc.Direction = Obj("Direction", hero.transform).transform;
        // The sight circle has radius 3 on the Detect layer, which meets only the Monster layer.
        GameObject detect = Obj("Detect", hero.transform, true, null, Detect);
        CircleCollider2D sight = detect.AddComponent<CircleCollider2D>();
        sight.radius = 3;
        sight.isTrigger = true;
        DetectOther detectOther = detect.AddComponent<DetectOther>();
        detectOther.TargetTag = "Enemy";
        detectOther.MC = mc;

        // the pets
        var pets = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            // The ten pets start inactive.
            pets[i] = Obj("Pet" + i, null, false);
            pets[i].AddComponent<Rigidbody2D>();
            Pets pet = pets[i].AddComponent<Pets>();
            pet.Anim = pets[i].AddComponent<Animator>();
            pet.body = Obj("body", pets[i].transform).transform;
        }
        mc.PetObj = pets;

        // the camera
        Follow rig = Add<Follow>("CameraRig", null);
        rig.Target = hero.transform;
        rig.Speed = 5;
        Transform camMom = Obj("CamMom", rig.transform).transform;
        GameObject camObj = Obj("Main Camera", camMom);
        Camera cam = camObj.AddComponent<Camera>();
        camObj.AddComponent<CamMove>();

        // the lift, with the pots it lays out on each floor
        Lift lift = Add<Lift>("Lift", null);
        lift.body = Obj("body", lift.transform).transform;
        lift.liftPos = Obj("liftPos", lift.body).transform;
        foreach (string door in new[] { "doorL", "doorR" })
            typeof(Lift).GetField(door).SetValue(lift, Obj(door, lift.body).transform);
        lift.dL = lift.doorL.gameObject.AddComponent<SpriteRenderer>();
        lift.dR = lift.doorR.gameObject.AddComponent<SpriteRenderer>();
        lift.Chabody = mc.Chabody;
        // The pot template is inactive on the Item layer, which meets the hero's blade and Skill
        // objects.
        GameObject pot = Obj("Pot", null, false, "Item", Item);
        pot.AddComponent<SpriteRenderer>();
        pot.AddComponent<CircleCollider2D>().radius = 0.4f;
        pot.GetComponent<CircleCollider2D>().isTrigger = true;
        Fill(pot.AddComponent<Object_Item>());
        lift.potPool = Pool("PotGenerator", null, pot);
        // body, the doors and potPool are already set, so Fill only adds three pot images and the
        // remaining placeholders.
        Fill(lift, ("potimgs", 3));

        // the pools the scripts look up by name
        Pool("BoneGenerator", null, Obj("Bone", null, false));
        // Bullets use the Arrow layer, which meets the hero and walls.
        GameObject bullet = Obj("Bullet", null, false, "Bullet", Arrow);
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>().radius = 0.15f;
        bullet.GetComponent<CircleCollider2D>().isTrigger = true;
        Fill(bullet.AddComponent<Bullet>());
        Pool("BulletGenerator", null, bullet);
        // Clones use the Skill layer, which meets only items.
        GameObject clone = Obj("Clone", null, false, "Skill", Skill);
        Add<SpriteRenderer>("sprite", clone.transform);
        clone.AddComponent<CircleCollider2D>().radius = 0.4f;
        clone.GetComponent<CircleCollider2D>().isTrigger = true;
        Pool("CloneGenerator", null, clone);

        // monsters and bosses
        GameObject mob = Obj("Monster", null, false, "Enemy", Monster);
        mob.AddComponent<Rigidbody2D>();
        mob.AddComponent<CircleCollider2D>().radius = 0.4f;
        Monster monster = mob.AddComponent<Monster>();
        monster.Body = Obj("Body", mob.transform).transform;
        monster.Weapon = Blade("Weapon", monster.Body, "Weapon", EnemyWeapon, 0.9f, 0.3f);
        monster.wpAnim = monster.Weapon.GetComponent<Animator>();
        monster.img_Weapon = monster.Weapon.AddComponent<SpriteRenderer>();
        monster.Arrow = Obj("Arrow", monster.Body).transform;
        monster.img_Arrow = monster.Arrow.gameObject.AddComponent<SpriteRenderer>();
        monster.LegAnim = Add<Animator>("Legs", monster.Body);
        foreach (string part in new[] { "img_Head", "img_Body", "img_Bow" })
            typeof(Monster).GetField(part).SetValue(monster, Add<SpriteRenderer>(part, monster.Body));
        monster.HPObj = Obj("HPObj", mob.transform);
        monster.HpGage = Obj("HpGage", monster.HPObj.transform).transform;
        // Fill runs after the hand-set parts, so it only fills what is left.
        Fill(monster);
        // The bow is added after Fill(monster), and its own fields are set before Fill(bow).
        Shoot bow = monster.Arrow.gameObject.AddComponent<Shoot>();
        bow.MS = monster;
        bow.shootpos = Obj("shootpos", monster.Arrow).transform;
        bow.shootpos.localPosition = new Vector3(0.6f, 0, 0);
        Fill(bow);

        GameObject bossObj = Obj("Boss", null, false, "Enemy", Monster);
        bossObj.AddComponent<Rigidbody2D>();
        bossObj.AddComponent<CircleCollider2D>().radius = 0.6f;
        Boss boss = bossObj.AddComponent<Boss>();
        boss.Body = Obj("Body", bossObj.transform).transform;
        boss.body = boss.Body.gameObject.AddComponent<SpriteRenderer>();
        // The boss blade is tagged "WeaponBoss", unlike the "Weapon" tag on the others.
        boss.Weapon = Blade("Weapon", boss.Body, "WeaponBoss", EnemyWeapon, 0.9f, 0.3f);
        boss.wpAnim = boss.Weapon.GetComponent<Animator>();
        boss.img_Weapon = boss.Weapon.AddComponent<SpriteRenderer>();
        boss.LegAnim = Add<Animator>("Legs", boss.Body);
        boss.Arrow = Obj("Arrow", boss.Body).transform;
        foreach (string part in new[] { "img_Head", "img_Body" })
            typeof(Boss).GetField(part).SetValue(boss, Add<SpriteRenderer>(part, boss.Body));
        boss.HPObj = Obj("HPObj", bossObj.transform);
        boss.HpGage = Obj("HpGage", boss.HPObj.transform).transform;
        // skillFx1 and skillFx2 each get four placeholders.
        Fill(boss, ("skillFx1", 4), ("skillFx2", 4));

        Generator gen = Add<Generator>("Generator", null);
        gen.pool = Pool("MobPool", null, mob);
        gen.BossPool = Pool("BossPool", null, bossObj);
        gen.Enemys = new List<GameObject>();
        gen.Number = 5;
        gen.Range = 3;

        SkillManager skills = Add<SkillManager>("SkillManager", null);
        Add<Cheat>("Cheat", null);

        // floating numbers
        HUDGen hudGen = Add<HUDGen>("HUDGen", null);
        hudGen.cam = cam;
        var hudTypes = new[] { HudType.DMG, HudType.COIN, HudType.Cri, HudType.DMG2, HudType.SKL, HudType.Heal };
        for (int i = 0; i < 6; i++)
        {
            GameObject label = Obj("HUD_" + hudTypes[i], null, false);
            HUD hud = label.AddComponent<HUD>();
            hud.Type = hudTypes[i];
            hud.Label = label.AddComponent<TMPro.TextMeshPro>();
            // Pools go into fields pool1 to pool6 by reflection in the order of hudTypes, so Heal
            // at i = 5 goes into pool6.
            typeof(HUDGen).GetField("pool" + (i + 1)).SetValue(hudGen, Pool("HUDPool" + (i + 1), null, label));
        }

        // ---- the UI ----
        Transform canvas = Obj("Canvas").transform;
        UIManager ui = Add<UIManager>("UI", canvas);
        ui.canvasScale = canvas.gameObject.AddComponent<CanvasScaler>();
        ui.CamMom = camMom;

        ui.BossHP = Obj("BossHP", ui.transform);
        ui.bossType = Add<Text>("bossType", ui.BossHP.transform);
        ui.BossGage = Add<Image>("BossGage", ui.BossHP.transform);
        ui.BossButton = Obj("BossButton", ui.transform);
        // The button calls ui.GenBoss with no argument.
        Button(ui.BossButton, ui, "GenBoss");
        ui.sideBuffs = new GameObject[3];
        ui.sidebuffT = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            ui.sideBuffs[i] = Obj("sideBuff" + i, ui.transform);
            ui.sidebuffT[i] = Add<Text>("time", ui.sideBuffs[i].transform);
        }
        ui.tuto = Obj("tuto", ui.transform);
        ui.tuto.AddComponent<Button>();
        ui.tutocat = (RectTransform)Obj("tutocat", ui.tuto.transform).transform;
        ui.talkbubble = Obj("talkbubble", ui.tutocat).transform;
        ui.tutoTalk = Add<Text>("tutoTalk", ui.talkbubble);
        // The tutorial panel carries four markers, with arguments 1, 3, 7 and 11; "tap
        // UIManager.AddTutoNum 7" matches only the marker for 7.
        foreach (int step in new[] { 1, 3, 7, 11 }) Button(ui.tuto, ui, "AddTutoNum", step.ToString());
        ui.gift1 = Obj("gift1", ui.transform);
        // Both gifts call ShowRewardPanel, one with "True" and one with "False".
        Button(ui.gift1, ui, "ShowRewardPanel", "True");
        ui.gift2 = Obj("gift2", ui.transform);
        Button(ui.gift2, ui, "ShowRewardPanel", "False");
        for (int i = 0; i < 2; i++) Button(Obj("SkillButton" + i, ui.transform), skills, "UseSkill", i.ToString());
        ui.CPShowObj = Obj("CPShowObj", ui.transform);
        Button(ui.CPShowObj, ui, "ShowCP");
        GameObject coinIcon = Obj("CoinIcon", ui.transform);
        coinIcon.transform.localPosition = new Vector3(-3, 8, 0);
        GameObject expIcon = Obj("ExpIcon", ui.transform);
        expIcon.transform.localPosition = new Vector3(3, 8, 0);

        UpgradeMenu upgrade = Add<UpgradeMenu>("UpgradeMenu", ui.transform);
        ui.upgradeMenu = (RectTransform)upgrade.transform;
        GameObject openUpgrade = Obj("UpgradeButton", ui.transform);
        openUpgrade.AddComponent<ButtonTransition>();
        Button(openUpgrade, ui, "OpenUpgrade");
        // This opener calls OpenUpgrade only while the menu is closed, so the command does nothing
        // when it is already open.
        MenuButtons[typeof(UpgradeMenu)] = () => { if (!ui.isUpgradeOpen) ui.OpenUpgrade(); };

        Popup_Store store = Menu(Panel<Popup_Store>(canvas, "ui_store", ("Taps", 3), ("GemToCoinLabel", 3), ("upfx1", 3), ("upfx2", 3), ("buffLock", 3), ("buffTime", 3), ("buffLock2", 3), ("buffTime2", 3)));
        ui.StorePanel = store.gameObject;
        string[] buffs = { "BuyBuffSpeed", "BuyBuffAtk", "BuyBuffCoin" };   // as Buff_type
        for (int i = 0; i < 3; i++)
        {
            // Each buff has two buttons: a plain one with "False", covered by buffLock[i], and a
            // video one with "True", covered by buffLock2[i]. Host.Tap refuses a button while its
            // lock is shown.
            Button(Obj(buffs[i], store.Taps[0].transform), store, buffs[i], "False", store.buffLock[i]);
            Button(Obj(buffs[i] + "Video", store.Taps[0].transform), store, buffs[i], "True", store.buffLock2[i]);
            // Locks move into the first tab, and each timer moves into its lock, so hiding the tab
            // or the lock hides what is inside.
            Put(store.Taps[0], store.buffLock[i].transform, store.buffLock2[i].transform);
            Put(store.buffLock[i], store.buffTime[i]);
            Put(store.buffLock2[i], store.buffTime2[i]);
        }
        Put(store.Taps[1], store.GemToCoinLabel);
        // CanLabel has no size entry; it is a single field that Fill created.
        Put(store.Taps[1], store.CanLabel);

        // This panel skips Panel because Taps and the cell pools must be set before Fill; Make
        // never makes pools.
        Popup_Costume costume = Menu(Add<Popup_Costume>("Popup_Costume", canvas, false));
        Label(costume.transform, "title", "ui_costume");
        costume.Taps = new[] { Obj("Tap0", costume.transform), Obj("Tap1", costume.transform) };
        for (int i = 0; i < 2; i++)
        {
            GameObject cell = Obj("CostumeCell", null, false);
            // Each cell template gets five stars, and its Eq and UnEq buttons come from Fill, so
            // Button runs after it.
            CostumeCell costumeCell = Fill(cell.AddComponent<CostumeCell>(), ("Stars", 5));
            Button(costumeCell.EqButton, costumeCell, "Eq");
            Button(costumeCell.unButton, costumeCell, "UnEq");
            // cellpool1 and cellpool2 are set by name, each under its tab.
            typeof(Popup_Costume).GetField("cellpool" + (i + 1)).SetValue(costume, Pool("cellpool" + (i + 1), costume.Taps[i].transform, cell));
        }
        costume.cellpool3 = Pool("cellpool3", costume.transform, Obj("CostumeCell", null, false));
        Fill(costume, ("p_Stars", 5));
        // btn_helmet and btn_tail exist only after Fill(costume).
        Button(costume.btn_helmet, costume, "GotchaHelmet");
        Button(costume.btn_tail, costume, "GotchaTail");

        Popup_Mastery mastery = Menu(Add<Popup_Mastery>("Popup_Mastery", canvas, false));
        Label(mastery.transform, "title", "ui_mastery");
        mastery.MV = new Mastery_Value[3];
        for (int i = 0; i < 3; i++)
        {
            mastery.MV[i] = Add<Mastery_Value>("Tap" + i, mastery.transform);
            // The tab index becomes the m_type value: tab 0 gets (m_type)0.
            mastery.MV[i].Type = (m_type)i;
            Fill(mastery.MV[i], ("lv", 8), ("lvLock", 5), ("sel", 8), ("sel0", 8), ("icon", 8));
        }
        mastery.Taps = mastery.MV.Select(m => m.gameObject).ToArray();
        for (int i = 0; i < 3; i++)
            for (int n = 0; n < 8; n++) Button(Obj("Select" + n, mastery.Taps[i].transform), mastery, "Select" + i, n.ToString());
        Fill(mastery);
        // The upgrade button is refused while Lock0 or LockNoPoint is shown.
        Button(mastery.UpgradeBtn, mastery, "Upgrade", null, mastery.Lock0, mastery.LockNoPoint);
        Button(mastery.resetObj, mastery, "ResetMastery");
        Put(mastery.Lock0, mastery.locklv);
        Put(mastery.resetObj, mastery.resetLabel);

        Popup_Ascend ascend = Menu(Panel<Popup_Ascend>(canvas, "ui_ascend", ("upFx", 4), ("currentUp", 4), ("currentCost", 4), ("catupLabel", 4)));
        Popup_Achieve achieve = Menu(Panel<Popup_Achieve>(canvas, "ui_achieve", ("Desces", 7), ("gages", 7), ("locks", 7), ("rewardLabel", 7), ("cells", 7)));
        for (int i = 0; i < 7; i++)
        {
            // Each achievement cell gets a reward button that passes its index and is covered by
            // that cell's lock.
            Button(Obj("reward", achieve.cells[i].transform), achieve, "GetReward", i.ToString(), achieve.locks[i]);
            Put(achieve.cells[i], achieve.Desces[i], achieve.gages[i], achieve.locks[i].transform, achieve.rewardLabel[i]);
        }
        Popup_Pet petPanel = Menu(Panel<Popup_Pet>(canvas, "ui_pet"));
        for (int i = 0; i < 10; i++)
        {
            // popup was created by Fill inside Panel; the cells get PetNum 0 to 9.
            PetCell cell = Add<PetCell>("PetCell" + i, petPanel.popup);
            cell.PetNum = i;
            Fill(cell);
            Button(cell.buybtn, cell, "Buy");
            // Equip is marked twice, with "True" on eqbtn and "False" on uneqbtn.
            Button(cell.eqbtn, cell, "Equip", "True");
            Button(cell.uneqbtn, cell, "Equip", "False");
        }
        Popup_Reward reward = Panel<Popup_Reward>(canvas, "ui_reward", ("rewardtype", 3));
        ui.Panel_Reward = reward.gameObject;
        ui.PR = reward;
        // The coin label moves into the first reward type and the gem label into the third.
        Put(reward.rewardtype[0], reward.coinLabel);
        Put(reward.rewardtype[2], reward.gemLabel);
        Popup_daily daily = Panel<Popup_daily>(canvas, "ui_daily", ("donelist", 10));
        ui.DailyReward = daily.gameObject;
        Button(daily.btn, daily, "GetReward");
        Popup_Reconnect reconnect = Panel<Popup_Reconnect>(canvas, "ui_reconnect");
        ui.rereObj = reconnect.gameObject;
        Button(reconnect.btn, reconnect, "GetReward");
        Popup_Setting setting = Menu(Panel<Popup_Setting>(canvas, "ui_setting"));
        Button(setting.cloudsavebtn, setting, "AskSave");
        Button(setting.cloudloadbtn, setting, "Load");
        Add<Review>("Review", setting.transform);
        Add<OpenURL>("OpenURL", setting.transform).url = "https://example.com/";
        // The dead panel and the warning are not registered as menus; they go to the hero below.
        PanelDead dead = Panel<PanelDead>(canvas, "ui_dead");
        BossWarnEffect warn = Add<BossWarnEffect>("BossWarnEffect", canvas, false);
        Label(warn.transform, "title", "ui_boss");
        Fill(warn);
        Fade fade = Add<Fade>("Fade", canvas);
        // loadLabel2 is set before Fill, so it keeps its localized label.
        fade.loadLabel2 = Label(fade.transform, "loadLabel2", "ui_loading");
        Fill(fade);

        // the hero's own labels and effects, and what it is handed
        mc.DeadPanel = dead.gameObject;
        mc.BossWarn = warn.gameObject;
        mc.ascendPanel = ascend.gameObject;
        mc.Combo = Obj("Combo", canvas);
        mc.ComboLabel = Add<TMPro.TextMeshProUGUI>("ComboLabel", mc.Combo.transform);
        mc.ComboKillLabel = Add<TMPro.TextMeshProUGUI>("ComboKillLabel", mc.Combo.transform);
        mc.MsgTalk = Add<Text>("MsgTalk", hero.transform);
        mc.TileData = Add<CreativeSpore.SuperTilemapEditor.STETilemap>("Tilemap", null);
        // The 16 helmet and 16 tail placeholders match the 16 entries of Grade_helmet and
        // Grade_Tail set in BuildIntro.
        Fill(mc, ("gradients", 4), ("Eq_Weapons", 20), ("Eq_Armors", 20), ("Eq_Hoods", 20), ("Eq_Helmet", 16), ("Eq_Tails", 16),
            ("maps", 10), ("monHeads", 10), ("monBodys", 10), ("monBows", 10), ("monArrows", 10), ("monWeapons", 10),
            ("monHeadsBoss", 10), ("monBodysBoss", 10), ("monWeaponsBoss", 10));
        // This runs after Fill, so NearEnemys ends up null whatever Fill gave it.
        mc.NearEnemys = null;
        foreach (bool doubled in new[] { false, true })
            Button(Obj("AscendButton" + doubled, ascend.Ascendpop.transform), mc, "AscendStart", doubled.ToString(), ascend.lockpanel);

        GetCoin getCoin = Add<GetCoin>("GetCoin", null);
        getCoin.Target = (RectTransform)coinIcon.transform;
        GetExp getExp = Add<GetExp>("GetExp", null);
        getExp.Target = (RectTransform)expIcon.transform;
        foreach (var (icon, name) in new[] { (coinIcon, "Coin"), (expIcon, "Exp") })
        {
            GameObject piece = Obj(name, null, false);
            CoinMove move = piece.AddComponent<CoinMove>();
            move.arrow = Obj("arrow", piece.transform).transform;
            // The coin and exp pools hang under their icons, whose positions (-3,8) and (3,8) were
            // set above.
            EZObjectPool pool = Pool(name + "Pool", icon.transform, piece);
            // Each of the two pools goes to its own collector.
            if (name == "Coin") getCoin.pool = pool; else getExp.pool = pool;
        }

        // The three buy buttons are created by this Fill, so the loop below runs after it.
        Fill(upgrade, ("subLv", 3), ("nexts", 3));
        for (int i = 0; i < 3; i++)
        {
            GameObject buy = new[] { upgrade.Button_WpUp, upgrade.Button_ArUp, upgrade.Button_HoodUp }[i].gameObject;
            buy.AddComponent<ButtonTransition2>();
            // Each buy button carries three markers: UpgradeWeapon(i), PressUpgrade(i) and Up().
            Button(buy, upgrade, "UpgradeWeapon", i.ToString());
            Button(buy, upgrade, "PressUpgrade", i.ToString());
            Button(buy, upgrade, "Up");
        }
        GameObject menu = Obj("MenuButton", ui.transform);
        // The order here fixes which object each tutorial target index refers to.
        ui.tutotarget = new[] { ui.tuto.transform, openUpgrade.transform, upgrade.Button_WpUp.transform, menu.transform };
        // These add steps 5, 9 and 13 to the tutorial's 1, 3, 7 and 11.
        Button(openUpgrade, ui, "AddTutoNum", "5");
        Button(upgrade.Button_WpUp.gameObject, ui, "AddTutoNum", "9");
        Button(menu, ui, "AddTutoNum", "13");
        // Fill runs last on ui, so every field set above is kept.
        Fill(ui);
    }
}

/// <summary>What a click on the button calls, as its On Click list holds it; a copy of the button calls the copy of its target.</summary>
public class OnClick : MonoBehaviour
{
    /// <summary>
    /// The component whose method Host.Tap may call through this button.
    /// </summary>
    public Component target;
    /// <summary>
    /// A null arg matches any argument in Host.Tap.
    /// </summary>
    public string method, arg;
    /// <summary>
    /// While any of these objects is active in the hierarchy, Host.Tap treats the button as
    /// covered.
    /// </summary>
    public GameObject[] covers;
}

/// <summary>
/// The one behaviour of the host's assets: the attack animation. While the weapon's animator has
/// isNearEnemy set, its collider swings - is switched off and on - once a swing, faster with the
/// animator's speed.
/// </summary>
public class WeaponSwing : MonoBehaviour
{
    /// <summary>
    /// This is measured in animator-scaled seconds, so real time per swing is SwingTime divided by
    /// Animator.speed.
    /// </summary>
    public float SwingTime = 0.5f;
    Animator anim;
    Collider2D blade;
    float t;

    void Awake()
    {
        anim = GetComponent<Animator>();
        blade = GetComponent<Collider2D>();
    }

    void Update()
    {
        // The collider is off for exactly one frame; switching it back on lets it register targets
        // it overlaps again.
        if (!blade.enabled)
        {
            blade.enabled = true;
            return;
        }
        // A disabled animator or a false isNearEnemy resets the timer, so the next approach starts
        // a full swing.
        if (!anim.enabled || !anim.GetBool("isNearEnemy"))
        {
            t = 0;
            return;
        }
        t += Time.deltaTime * anim.speed;
        if (t >= SwingTime)
        {
            // Subtracting keeps the overshoot, so the swing rate stays steady even when frame
            // times vary.
            t -= SwingTime;
            blade.enabled = false;
        }
    }
}
