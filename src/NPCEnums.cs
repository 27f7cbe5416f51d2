public enum NPCStates
{
    Idle,
    Search,
    Chase,
    Strafe,
    Attack,
    Retreat,
    FlyUp,
    FlyDown,
    Dead
}

public enum NPCTypes
{
    Melee,
    Ranged,
    AirWithContinueFire,
    AirWithStaticFire,
    Cars,
    Ships,
    Cavalry
}

public enum NPCEra
{
    Normal,
    Giant,
    Kamikaze
}

public enum AirForceTier
{
    PatrolingAttack,
    StayInAir
}

public enum DeadType
{
    ByAnimation,
    ByRagdoll,
    ByReplacingObject,
    ByThrowingChild,
    ByAnimationAndReplacingChild
}

public enum NPCWeapons
{
    MELEE,
    PROJECTILE,
    SEQUENCIAL
}

/// <summary>
/// The team names double as layer names, and Projectiles is the pool's name.
/// </summary>
public enum CollisionTypes
{
    TeamA,
    TeamB,
    Projectiles
}
