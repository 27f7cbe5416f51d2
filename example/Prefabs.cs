/*
 * Holds the character table and builds every runtime prefab. Spec carries one character's data,
 * and Prefabs.Specs lists them, so a character's id is its index. Make first creates the
 * materials, icons, clips and shared prefabs (cell, bullets, effects, shop button, upgrade row).
 * It then makes two unit prefabs per Spec through Unit, which delegates to Weapon, DeadParts and,
 * for cars, Wheels. MetaData converts the same table into GameMetaData with three levels from
 * Level. It reads the icons and prefabs, so it is only complete after Make.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Build;

/// <summary>
/// One character of the game's list: what its prefab is made of and its level-0 stats
/// (AttackRange is a squared distance that NPCBehaviour halves; AttackDelay counts 0.1 ticks).
/// </summary>
class Spec
{
    public string Name;
    public CharacterTypes Shop;
    public NPCTypes Type;
    public NPCWeapons Weapon;
    public DeadType Dead;
    /// <summary>
    /// Normal unless a table entry sets it; Kamikaze, Giant and Titan do.
    /// </summary>
    public NPCEra Era = NPCEra.Normal;
    /// <summary>
    /// Set only through object initializers in the table: Bomb for the Grenadier, Ray for the Laser
    /// Truck.
    /// </summary>
    public bool Bomb, Ray;
    public float Health, Damage, Range, Delay, Speed;
    public int Price;
    /// <summary>
    /// Null until Prefabs.Make fills them, together with the icons.
    /// </summary>
    public GameObject PrefabA, PrefabB;
    public Sprite IconA, IconB;

    /// <summary>
    /// Arguments follow the table's column order: health, damage, range, delay, speed, price.
    /// </summary>
    public Spec(string name, CharacterTypes shop, NPCTypes type, NPCWeapons weapon, DeadType dead,
        float health, float damage, float range, float delay, float speed, int price)
    {
        Name = name; Shop = shop; Type = type; Weapon = weapon; Dead = dead;
        Health = health; Damage = damage; Range = range; Delay = delay; Speed = speed; Price = price;
    }

    /// <summary>
    /// The two air types; the Dragon is the one with static fire.
    /// </summary>
    public bool Air => Type == NPCTypes.AirWithContinueFire || Type == NPCTypes.AirWithStaticFire;
    /// <summary>
    /// Kamikaze is Ranged and Giant and Titan are Melee, so all three count as infantry here.
    /// </summary>
    public bool Infantry => Type == NPCTypes.Melee || Type == NPCTypes.Ranged || Type == NPCTypes.Cavalry;
}

/// <summary>
/// Every prefab of the game, made once per Scenes.Register (EngineHost.Reset destroys them).
/// </summary>
static class Prefabs
{
    /// <summary>
    /// Short aliases that keep the table rows readable.
    /// </summary>
    const CharacterTypes Squad = CharacterTypes.Squad, Special = CharacterTypes.Special, Air = CharacterTypes.Air,
        Vehicle = CharacterTypes.Vehicle, Epic = CharacterTypes.Epic;
    const NPCWeapons MELEE = NPCWeapons.MELEE, PROJECTILE = NPCWeapons.PROJECTILE, SEQUENCIAL = NPCWeapons.SEQUENCIAL;

    /// <summary>Ids 0-15 are regular characters (ShowImageOnButtons treats ids below 16 so), 16 and 17 epic.</summary>
    public static readonly Spec[] Specs =
    {
        new Spec("Rifleman", Squad, NPCTypes.Ranged, PROJECTILE, DeadType.ByAnimation, 100, 12, 160, 3, 4.5f, 100),
        new Spec("Brawler", Squad, NPCTypes.Melee, MELEE, DeadType.ByRagdoll, 140, 15, 10, 2.5f, 5, 80),
        new Spec("Grenadier", Squad, NPCTypes.Ranged, PROJECTILE, DeadType.ByAnimation, 110, 20, 180, 5, 4, 150) { Bomb = true },
        new Spec("Machine Gunner", Squad, NPCTypes.Ranged, SEQUENCIAL, DeadType.ByRagdoll, 120, 6, 150, 4, 3.5f, 180),
        new Spec("Kamikaze", Special, NPCTypes.Ranged, PROJECTILE, DeadType.ByReplacingObject, 80, 60, 40, 2, 6, 120) { Era = NPCEra.Kamikaze },
        new Spec("Lancer", Special, NPCTypes.Cavalry, PROJECTILE, DeadType.ByAnimationAndReplacingChild, 180, 18, 30, 3, 6, 220),
        new Spec("Sniper", Special, NPCTypes.Ranged, PROJECTILE, DeadType.ByRagdoll, 80, 35, 300, 8, 3.5f, 200),
        new Spec("Giant", Special, NPCTypes.Melee, MELEE, DeadType.ByAnimation, 400, 30, 16, 5, 3, 350) { Era = NPCEra.Giant },
        new Spec("Fighter", Air, NPCTypes.AirWithContinueFire, PROJECTILE, DeadType.ByThrowingChild, 150, 14, 260, 3, 6, 300),
        new Spec("Patrol Plane", Air, NPCTypes.AirWithContinueFire, SEQUENCIAL, DeadType.ByThrowingChild, 140, 8, 260, 4, 6, 280),
        new Spec("Dragon", Air, NPCTypes.AirWithStaticFire, PROJECTILE, DeadType.ByThrowingChild, 260, 20, 260, 4, 4, 400),
        new Spec("Helicopter", Air, NPCTypes.AirWithContinueFire, SEQUENCIAL, DeadType.ByThrowingChild, 170, 7, 240, 3, 5, 320),
        new Spec("Police Car", Vehicle, NPCTypes.Cars, PROJECTILE, DeadType.ByReplacingObject, 250, 12, 140, 3, 6, 250),
        new Spec("Tank", Vehicle, NPCTypes.Cars, PROJECTILE, DeadType.ByThrowingChild, 400, 30, 200, 6, 3, 450),
        new Spec("Laser Truck", Vehicle, NPCTypes.Cars, PROJECTILE, DeadType.ByReplacingObject, 220, 16, 160, 4, 4.5f, 350) { Ray = true },
        new Spec("Gunboat", Vehicle, NPCTypes.Ships, PROJECTILE, DeadType.ByAnimationAndReplacingChild, 300, 18, 220, 4, 3, 380),
        new Spec("Titan", Epic, NPCTypes.Melee, MELEE, DeadType.ByRagdoll, 600, 40, 18, 5, 3, 600) { Era = NPCEra.Giant },
        new Spec("Battleship", Epic, NPCTypes.Ships, SEQUENCIAL, DeadType.ByReplacingObject, 500, 10, 260, 4, 3, 700),
    };

    /// <summary>
    /// All null until Make runs.
    /// </summary>
    public static GameObject Cell, ShopButton, UpgradeRow, OffsetPoint, DamageNumber, Qabar;
    public static GameObject Bullet, SequencialBullet, Bomb, RayBullet, Spark, Blood, Smoke, DragonHit, Explosion;
    public static GameObject[] BloodSplat;
    /// <summary>
    /// Blue and red colour the team materials and the HUD backgrounds; white is the HUD text
    /// colour.
    /// </summary>
    static readonly Color Blue = new Color(0.2f, 0.3f, 1, 1), Red = new Color(1, 0.2f, 0.2f, 1), White = new Color(1, 1, 1, 1);
    public static Material TeamAM1, TeamAM2, TeamA, TeamB;
    public static Sprite HudA, HudB, Place, Remove;
    public static AudioClip Shot, Hit;

    public static void Make()
    {
        // Light and dark cell materials, which the battle scene hands to LevelManager as TeamAM1
        // and TeamAM2.
        TeamAM1 = Mat("CellLight", new Color(0.6f, 0.8f, 0.6f, 1));
        TeamAM2 = Mat("CellDark", new Color(0.4f, 0.6f, 0.4f, 1));
        TeamA = Mat("TeamA", Blue);
        TeamB = Mat("TeamB", Red);
        HudA = Icon("HudBadgeA"); HudB = Icon("HudBadgeB");
        Place = Icon("Place"); Remove = Icon("Remove");
        Shot = Clip("Shot"); Hit = Clip("Hit");

        Cell = EngineHost.Prefab("Cell", typeof(BoxCollider), typeof(MeshRenderer), typeof(CellInfo));
        // The box is 0.2 thick and centred 0.1 down, so its top face is at the cell's origin. Its
        // 2 by 2 footprint matches the 2 m cell offsets, so neighbouring cells touch.
        Box(Cell, new Vector3(0, -0.1f, 0), new Vector3(2, 0.2f, 2));

        OffsetPoint = EngineHost.Prefab("offsetPoint", typeof(DestroyObject));
        Qabar = EngineHost.Prefab("Qabar", typeof(MeshRenderer));

        DamageNumber = EngineHost.Prefab("DamageNumber", typeof(TextMesh), typeof(MeshRenderer), typeof(DamageIndicator));
        DamageNumber.transform.position = new Vector3(0, 4, 0);

        // Two splat prefabs, "BloodSplat1" and "BloodSplat2", each with a sprite child.
        BloodSplat = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            BloodSplat[i] = EngineHost.Prefab("BloodSplat" + (i + 1), typeof(Despawn));
            Part("Sprite", BloodSplat[i], Vector3.zero, typeof(SpriteRenderer));
        }

        Bullet = Projectile("Bullet", false);
        SequencialBullet = Projectile("SequencialBullet", false);
        // Only the bomb falls under gravity; the other projectiles fly straight.
        Bomb = Projectile("Bomb", true);
        RayBullet = Projectile("RayBullet", false);
        // The ray bullet is an ordinary projectile plus a LineRenderer, which rayshoot gets as its
        // Trail.
        RayBullet.AddComponent<LineRenderer>();
        RayBullet.AddComponent<rayshoot>().Trail = RayBullet.Get<LineRenderer>();

        Spark = EngineHost.Prefab("Spark", typeof(MeshRenderer));
        Blood = EngineHost.Prefab("BloodEffect", typeof(MeshRenderer));
        Smoke = EngineHost.Prefab("SmokeEffect", typeof(MeshRenderer));
        DragonHit = EngineHost.Prefab("DragonHitEffect", typeof(MeshRenderer));
        Explosion = EngineHost.Prefab("Explosion", typeof(AudioSource), typeof(ExploisonSound), typeof(DespawnItself));
        // The explosion has its own clip, separate from Shot and Hit.
        Explosion.Get<AudioSource>().clip = Clip("Explosion");

        ShopButton = MakeShopButton();
        UpgradeRow = MakeUpgradeRow();

        // Runs after the shared prefabs, materials and clips exist, because Unit references them.
        // The loop index becomes the unit's CharacterId.
        for (int id = 0; id < Specs.Length; id++)
        {
            Spec s = Specs[id];
            s.IconA = Icon(s.Name + "_IconA");
            s.IconB = Icon(s.Name + "_IconB");
            s.PrefabA = Unit(s, id, NPCTeams.TeamA);
            s.PrefabB = Unit(s, id, NPCTeams.TeamB);
        }
    }

    /// <summary>GameMeta's list, as the inspector holds it: each character with its three levels.</summary>
    public static List<GameMetaData> MetaData()
    {
        // Entries follow Specs' order, so a list index equals the character id.
        var list = new List<GameMetaData>();
        foreach (Spec s in Specs)
        {
            list.Add(new GameMetaData
            {
                CharacterName = s.Name, CharacterType = s.Shop,
                IconTeamA = s.IconA, IconTeamB = s.IconB, PrefabTeamA = s.PrefabA, PrefabTeamB = s.PrefabB,
                Upgrades = new List<CharacterAttributes> { Level(s, 0), Level(s, 1), Level(s, 2) },
            });
        }
        return list;
    }

    /// <summary>
    /// Level 0 gives the base stats. For the Rifleman at up 2: health 100×1.5 = 150, damage
    /// Round(12×1.4) = 17, delay Round(3×8)/10 = 2.4, speed min(6, 5.5) = 5.5, coins 100 + 100/5×2
    /// = 140, gems 20. Range never changes. Price/5 is integer division, so 80 gives 16 per level.
    /// Speed is capped, so the Fighter stays at 6.
    /// </summary>
    static CharacterAttributes Level(Spec s, int up) => new CharacterAttributes
    {
        Health = System.MathF.Round(s.Health * (1 + 0.25f * up)),
        Damage = System.MathF.Round(s.Damage * (1 + 0.2f * up)),
        AttackRange = s.Range,
        AttackDelay = System.MathF.Round(s.Delay * (10 - up)) / 10f,
        Speed = Mathf.Min(6, s.Speed + 0.5f * up),
        CoinsPrice = s.Price + s.Price / 5 * up,
        GemsPrice = up * 10,
    };

    /// <summary>A pooled bullet: pushed by NPCWeapon with an impulse (mass 1, so speed = ProjectileSpeed); one that misses goes back after 2.5 s.</summary>
    static GameObject Projectile(string name, bool gravity)
    {
        var go = EngineHost.Prefab(name, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(NPCProjectileBullet), typeof(DespawnItself));
        var body = go.Get<Rigidbody>();
        body.mass = 1;
        body.useGravity = gravity;
        // A 0.2 m cube collider centred on the bullet.
        Box(go, Vector3.zero, Vector3.one * 0.2f);
        return go;
    }

    static GameObject MakeShopButton()
    {
        var go = EngineHost.Prefab("ShopButton", typeof(RectTransform), typeof(Image), typeof(Button), typeof(ShowImageOnButtons));
        var show = go.Get<ShowImageOnButtons>();
        show.img = Part("Icon", go, Vector3.zero, typeof(RectTransform), typeof(Image)).Get<Image>();
        // The price text sits 40 units below the icon.
        show.PriceTextBox = Part("Price", go, new Vector3(0, -40, 0), typeof(RectTransform), typeof(Text)).Get<Text>();
        // Every shop button forwards its click to its own ShowImageOnButtons.Onclick.
        go.Get<Button>().onClick.AddListener(show.Onclick);
        return go;
    }

    static GameObject MakeUpgradeRow()
    {
        // Texts and icon are laid out along x from -400 to 250. The upgrade button gets a Text
        // child but no listener here.
        var go = EngineHost.Prefab("UpgradeRow", typeof(RectTransform), typeof(Image), typeof(UpgradeInfo));
        var info = go.Get<UpgradeInfo>();
        info.TroopName = Part("TroopName", go, new Vector3(-300, 0, 0), typeof(RectTransform), typeof(Text)).Get<Text>();
        info.Health = Part("Health", go, new Vector3(-150, 0, 0), typeof(RectTransform), typeof(Text)).Get<Text>();
        info.Damage = Part("Damage", go, new Vector3(-50, 0, 0), typeof(RectTransform), typeof(Text)).Get<Text>();
        info.Speed = Part("Speed", go, new Vector3(50, 0, 0), typeof(RectTransform), typeof(Text)).Get<Text>();
        info.Icon = Part("Icon", go, new Vector3(-400, 0, 0), typeof(RectTransform), typeof(Image)).Get<Image>();
        var button = Part("UpgradeButton", go, new Vector3(250, 0, 0), typeof(RectTransform), typeof(Image), typeof(Button));
        Part("Text", button, Vector3.zero, typeof(RectTransform), typeof(Text));
        return go;
    }

    /// <summary>
    /// A unit prefab of one character for one team. The root's AttributesSetter comes first so its
    /// Start runs before NPCStateManager's; NPCBehaviour's RequireComponents bring the rest.
    /// </summary>
    static GameObject Unit(Spec s, int id, NPCTeams team)
    {
        bool a = team == NPCTeams.TeamA;
        // Cars and ships both count as vehicles, which decides the middle collider size below.
        bool vehicle = s.Type == NPCTypes.Cars || s.Type == NPCTypes.Ships;
        var root = EngineHost.Prefab(s.Name + (a ? "_A" : "_B"));
        // Team layers are the ones the battle scene adds to the placing mask for OnePlane, so a
        // press can hit a unit.
        root.layer = a ? Scenes.TeamALayer : Scenes.TeamBLayer;

        root.AddComponent<AttributesSetter>();   // first, so its Start runs before NPCStateManager's
        var npc = root.AddComponent<NPCBehaviour>();
        root.AddComponent<NavMeshAgent>();
        root.AddComponent<NavMeshObstacle>();
        if (s.Air)
        {
            var body = root.AddComponent<Rigidbody>();
            body.isKinematic = true;   // gravity stays on: the spawner turns it off
        }
        // Ships get 2.5×2×4, cars 2×2×3, and every other unit 1×2×1. This size also sets the
        // render bounds, the HUD height, the muzzle and the wheel positions.
        Vector3 size = s.Type == NPCTypes.Ships ? new Vector3(2.5f, 2, 4) : vehicle ? new Vector3(2, 2, 3) : new Vector3(1, 2, 1);
        Box(root, Vector3.zero, size);
        if (s.Air)
        {
            // An aircraft is hit on its capsule, which its death removes (the box stays off), so a
            // wreck hanging in the air does not catch bullets.
            root.GetComponent<BoxCollider>().enabled = false;
            var capsule = root.AddComponent<CapsuleCollider>();
            capsule.radius = 0.6f;
            capsule.height = 2.5f;
            // Direction 2 is the z axis, so the 2.5 m capsule lies along the aircraft's forward
            // axis.
            capsule.direction = 2;
        }
        root.Get<AudioSource>().clip = Shot;

        var level = Level(s, 0);
        npc.Team = team;
        npc.CharacterId = id;
        npc.Health = level.Health;
        npc.Damage = level.Damage;
        npc.AttackRange = level.AttackRange;
        npc.AttackDelay = level.AttackDelay;
        // Aircraft get a strafe range of 300, all other units 50.
        npc.StrafeRange = s.Air ? 300 : 50;
        // Units turn to their target at once, so the facing test only has to allow for height (an
        // aircraft over its target) and for a target reached (distance 0 gives a facing of 0).
        npc.AttackerAngle = -0.5f;
        npc.DamagePrefab = DamageNumber;
        npc.Clip = Shot;
        npc.HUDBG = a ? HudA : HudB;
        npc.HUDBGColor = a ? Blue : Red;
        npc.HUDTextColor = White;
        npc.ShowBloodOnGround = s.Infantry;
        npc.canthrowBomb = s.Bomb;
        // True for MELEE and PROJECTILE, false only for SEQUENCIAL weapons.
        npc.DontShoot = s.Weapon != SEQUENCIAL;
        npc.MinDelay = 0.5f;
        npc.MaxDelay = 2f;
        npc.NPCAttackers = new List<NPCs>();
        npc.PlaneStoppingPoint = new List<NPCBehaviour>();
        root.Get<NPCMovement>().MoveSpeed = level.Speed;
        // 0.1, the tick the Spec summary says AttackDelay is counted in.
        root.Get<NPCStateManager>().UpdateDelay = 0.1f;

        // The model: its Animator, the skinned body, and one mesh per upgrade level, named "0", "1",
        // "2" (NPCBehaviour int.Parses the names).
        var model = Part("Model", root, Vector3.zero, typeof(Animator));
        // The body takes its team's material, and its bounds match the collider size.
        var rend = Part("Body", model, Vector3.zero, typeof(SkinnedMeshRenderer), typeof(NPCMaterial)).Get<SkinnedMeshRenderer>();
        rend.material = a ? TeamA : TeamB;
        rend.bounds = new Bounds(Vector3.zero, size);
        npc.Rend = rend;
        npc.Levels = new GameObject[3];
        for (int i = 0; i < 3; i++)
            npc.Levels[i] = Part(i.ToString(), model, Vector3.zero, typeof(MeshRenderer));
        if (s.Weapon == MELEE) Part("Weapon", model, new Vector3(0.4f, 0, 0.5f), typeof(NPCMeleeWeaponAttack));

        // The badge over the unit, and the damage indicator that its init hides.
        var hud = Part("HUD", root, new Vector3(0, size.y / 2 + 0.8f, 0), typeof(HUDCanvas), typeof(Billboard));
        var canvas = hud.Get<HUDCanvas>();
        canvas.BG = Part("BG", hud, Vector3.zero, typeof(RectTransform), typeof(Image)).Get<Image>();
        canvas.UpgradeNumber = Part("UpgradeNumber", hud, Vector3.zero, typeof(RectTransform), typeof(Text)).Get<Text>();
        Part("DamageIndicator", root, new Vector3(0, size.y / 2 + 1.5f, 0), typeof(MeshRenderer), typeof(DamageIndicator));

        var type = root.Get<NPCBehaviourType>();
        type.Type = s.Type;
        type.Era = s.Era;
        type.Tier = AirForceTier.StayInAir;   // PatrolingAttack lands on a ship: only the menu's parked plane has one
        type.DeadEffect = s.Dead;
        // Cavalry retreats by an offset of 10, every other unit by 20.
        type.RetreatPointOffset = s.Type == NPCTypes.Cavalry ? 10 : 20;
        type.retreatCoolDown = 5;
        type.rotatespeed = 120;
        type.AttackRotateSpeed = 180;
        type.EffectPoint = Part("EffectPoint", root, new Vector3(0, 0.3f, 0.3f));
        // Infantry bleed; every other unit gives smoke.
        type.BloodEffect = s.Infantry ? Blood : Smoke;
        type.GiantAnimationSpeed = 0.6f;
        type.ApplyTorqueOnDead = s.Air;
        if (s.Type == NPCTypes.AirWithStaticFire) type.DragonHitEffectParticle = DragonHit;
        // Every non-infantry unit, and the Kamikaze, get the explosion particle.
        if (!s.Infantry || s.Era == NPCEra.Kamikaze) type.Particle = Explosion;
        if (s.Air)
        {
            type.Fly = true;
            type.HitPoint = Part("HitPoint", root, Vector3.zero).transform;
        }

        // Weapon and dead parts are added for every unit, wheels only for cars.
        Weapon(s, root, root.Get<NPCWeapon>(), size);
        DeadParts(s, root, type, model, a);
        if (s.Type == NPCTypes.Cars) Wheels(root, size);
        return root;
    }

    static void Weapon(Spec s, GameObject root, NPCWeapon weapon, Vector3 size)
    {
        weapon.Weapon = s.Weapon;
        weapon.AttackSound = Shot;
        weapon.ProjectileSpeed = 18;
        weapon.OriginOffset = 0;
        weapon.SequencialOriginOffset = 0;
        weapon.SequencialShootingDelay = 0.15f;
        // All four origin arrays start empty, so a weapon kind that is not used keeps empty arrays
        // instead of null.
        weapon.ProjectileOrigin = new Transform[0];
        weapon.SparkOrigin = new Transform[0];
        weapon.SequencialProjectileOrigin = new Transform[0];
        weapon.SequencialSparkOrigin = new Transform[0];
        // The muzzle sits 0.3 in front of the collider: 0.8 forward for infantry, 1.8 for cars,
        // 2.3 for ships.
        var muzzle = new Vector3(0, 0.3f, size.z / 2 + 0.3f);
        if (s.Weapon == PROJECTILE)
        {
            // Only the Laser Truck has Ray, so only it fires RayBullet.
            weapon.BulletPrefab = s.Ray ? RayBullet : Bullet;
            weapon.spark = Spark;
            weapon.ProjectileOrigin = new[] { Part("ProjectileOrigin", root, muzzle).transform };
            weapon.SparkOrigin = new[] { Part("SparkOrigin", root, muzzle).transform };
        }
        if (s.Weapon == SEQUENCIAL)
        {
            weapon.SequencialBulletPrefab = SequencialBullet;
            weapon.Sequencialspark = Spark;
            weapon.SequencialProjectileOrigin = new Transform[3];
            weapon.SequencialSparkOrigin = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Three origins 0.3 apart across the muzzle: i = 0, 1, 2 give x = -0.3, 0, 0.3.
                var at = muzzle + new Vector3((i - 1) * 0.3f, 0, 0);
                weapon.SequencialProjectileOrigin[i] = Part("SequencialProjectileOrigin" + i, root, at).transform;
                weapon.SequencialSparkOrigin[i] = Part("SequencialSparkOrigin" + i, root, at).transform;
            }
        }
        // Checked apart from the weapon kind, so the Grenadier gets both a projectile weapon and a
        // bomb.
        if (s.Bomb)
        {
            weapon.bomb = Bomb;
            weapon.bombForce = 12;
            weapon.bombOriginOffset = 4;
            weapon.BombOrigin = Part("BombOrigin", root, new Vector3(0.3f, 0.8f, 0.3f)).transform;
        }
    }

    /// <summary>The parts each way of dying uses; aircraft always throw their body (ChildThrowing).</summary>
    static void DeadParts(Spec s, GameObject root, NPCBehaviourType type, GameObject model, bool a)
    {
        // These checks are not exclusive, and a later one overwrites ChildThrowing. The Laser
        // Truck gets the Emitter as ChildThrowing and also the Current and wreck parts of
        // ByReplacingObject.
        if (s.Air)
        {
            // The falling body loses its collider on the terrain layer (AirModelDown).
            Box(model, Vector3.zero, new Vector3(1, 0.5f, 1));
            model.AddComponent<AirModelDown>();
            type.ChildThrowing = model;
        }
        if (s.Dead == DeadType.ByThrowingChild && !s.Air)
            type.ChildThrowing = Part("Turret", root, new Vector3(0, 1.2f, 0), typeof(MeshRenderer), typeof(TurretBurry));
        if (s.Ray)
            type.ChildThrowing = Part("Emitter", root, new Vector3(0, 1.2f, 0.5f), typeof(MeshRenderer));
        if (s.Dead == DeadType.ByReplacingObject || s.Dead == DeadType.ByAnimationAndReplacingChild)
        {
            type.Current = Part("Current", root, Vector3.zero, typeof(MeshRenderer));
            // A 1 m box wreck, inactive until it replaces the unit.
            var wreck = Part("DeadReplacement", root, Vector3.zero, typeof(MeshRenderer), typeof(BoxCollider), typeof(TurretBurry));
            Box(wreck, Vector3.zero, Vector3.one);
            type.DeadReplacement = wreck.Inactive();
        }
        if (s.Dead == DeadType.ByRagdoll)
        {
            var rag = Part("RagDoll", root, Vector3.zero, typeof(Rigidbody), typeof(BoxCollider), typeof(ConstantForce), typeof(DestroyRagdoll));
            Box(rag, Vector3.zero, new Vector3(0.5f, 0.6f, 0.3f));
            var push = rag.Get<ConstantForce>();
            // Team A, at negative z, is pushed towards -z and team B towards +z, so each ragdoll
            // is pushed away from the other grid. The force and the ragdoll script both start
            // disabled.
            push.force = new Vector3(0, 0, a ? -3 : 3);
            push.enabled = false;
            var ragdoll = rag.Get<DestroyRagdoll>();
            ragdoll.force = push;
            ragdoll.enabled = false;
            foreach (var (limb, at) in new[] { ("Head", new Vector3(0, 0.7f, 0)), ("LegL", new Vector3(-0.2f, -0.6f, 0)), ("LegR", new Vector3(0.2f, -0.6f, 0)) })
            {
                // Head and two legs, each with its own body, capsule and joint under the ragdoll.
                Part(limb, rag, at, typeof(Rigidbody), typeof(CapsuleCollider), typeof(CharacterJoint));
            }
            type.RagDoll = ragdoll;
        }
    }

    /// <summary>Wheels that turn while the car drives: NPCEvents switch them, wired as in the inspector.</summary>
    static void Wheels(GameObject root, Vector3 size)
    {
        var rotater = Part("WheelRotater", root, Vector3.zero, typeof(WheelRotater)).Get<WheelRotater>();
        rotater.Wheel = new ObjectRotator[4];
        for (int i = 0; i < 4; i++)
        {
            // Even i is the left side and i < 2 the front. Only cars get wheels, so for their
            // 2×2×3 box the wheels sit at x ±1, y -0.6, z ±1.
            var at = new Vector3(i % 2 == 0 ? -size.x / 2 : size.x / 2, -size.y / 2 + 0.4f, i < 2 ? size.z / 3 : -size.z / 3);
            var wheel = Part("Wheel" + i, rotater.gameObject, at, typeof(MeshRenderer), typeof(ObjectRotator)).Get<ObjectRotator>();
            // Rotators start off and only turn once movement starts.
            wheel.enabled = false;
            rotater.Wheel[i] = wheel;
        }
        var events = root.Get<NPCEvents>();
        // Starting to search turns the wheels on; starting to attack stops them.
        events.OnStartSearching.AddListener(rotater.StartMovement);
        events.OnStartAttacking.AddListener(rotater.EndMovement);
    }
}
