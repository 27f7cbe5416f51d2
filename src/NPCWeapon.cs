/*
 * Drives one NPC's attack. Init binds it to an NPCBehaviour and derives the opposing team's
 * collision name and layer mask. FireWeapon then dispatches on Weapon to a melee hit, to a volley
 * or bomb of pooled projectiles, or to coroutines that fire sequential origins one delay apart,
 * and plays AttackSound. Projectiles come from the pool named after CollisionTypes.Projectiles,
 * receive the target, mask, layer and damage, and are pushed by an impulse toward the target,
 * aiming at a flying target's HitPoint. Init must run before firing, since NPC_Main, Audio,
 * TargetMask and the cached delay are set there.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class NPCWeapon : MonoBehaviour
{
    [Header("Weapon Properties")]
    public NPCWeapons Weapon;
    /// <summary>
    /// Overwritten in Init with the opposing team's CollisionTypes name, which also serves as the
    /// layer name for the mask.
    /// </summary>
    public string TargetMask;
    public float DamageAmount;
    public AudioClip AttackSound;

    [Header("Projectile Properties")]
    public GameObject BulletPrefab;
    public Transform[] ProjectileOrigin;
    public float AttackDelay = 1f;
    public float ProjectileSpeed = 10f;
    public GameObject spark;
    public Transform[] SparkOrigin;
    /// <summary>
    /// Height added to the aim point, and scaled by distanceToTarget / 15 when tilting an origin.
    /// </summary>
    public float OriginOffset;

    [Header("Sequencial Shooting")]
    public GameObject SequencialBulletPrefab;
    public Transform[] SequencialProjectileOrigin;
    
    
    public GameObject Sequencialspark;
    public Transform[] SequencialSparkOrigin;
    public float SequencialOriginOffset;

    private NPCBehaviour NPC_Main;
    private NPCProjectileBullet TempBullet;
    private int LayerIndex;
    private AudioSource Audio;
    private Transform Bullet;
    private NPCMeleeWeaponAttack MeleeAttack;
    public float SequencialShootingDelay = 1f;
    /// <summary>
    /// Built once in Init, so changing SequencialShootingDelay afterwards has no effect until Init
    /// runs again.
    /// </summary>
    private WaitForSeconds SequencialShootingDelayRoutine;
    [Space(10)]
    public Transform Target;

    [Header("Bomb")]
    public bool throwingbomb;
    public GameObject bomb;
    public float bombForce = 10f;
    public float bombOriginOffset = 10f;
    public Transform BombOrigin;


    public void Init(NPCBehaviour Behaviour)
    {
        NPC_Main = Behaviour;
        Audio = GetComponent<AudioSource>();
        // A player NPC targets TeamB; any other NPC targets TeamA.
        if (NPCManager.Instance.IsPlayerNPC(NPC_Main.Team))
        {
            TargetMask = CollisionTypes.TeamB.ToString();
        }
        else
        {
            TargetMask = CollisionTypes.TeamA.ToString();
        }

        DamageAmount = NPC_Main.Damage;
        switch (Weapon)
        {
            case NPCWeapons.PROJECTILE:
                DamageAmount = NPC_Main.Damage;
                // Turns the layer index into a single-bit mask, e.g. layer 11 gives 1 << 11 =
                // 2048.
                LayerIndex = 1 << LayerMask.NameToLayer(TargetMask);
                break;
            case NPCWeapons.SEQUENCIAL:
                DamageAmount = NPC_Main.Damage;
                LayerIndex = 1 << LayerMask.NameToLayer(TargetMask);
                break;
        }
        MeleeAttack = GetComponentInChildren<NPCMeleeWeaponAttack>();
        SequencialShootingDelayRoutine = new WaitForSeconds(SequencialShootingDelay);
    }

    public enum GetLayers   
    {
        MyTeam = 0,
        EnemyTeam =1,
    }

    GetLayers Layer;

    /// <summary>
    /// Maps teams to fixed layer numbers: TeamA 10, TeamB 11, any other 12. EnemyTeam swaps A and
    /// B, so EnemyTeam with TeamA gives 11.
    /// </summary>
    private int GetTeamLayer(GetLayers layervalue,NPCTeams Team)
    {
       

        switch (layervalue)
        {
            case GetLayers.MyTeam:
                if (Team == NPCTeams.TeamA)return 10;
                else if (Team == NPCTeams.TeamB)return 11;
                else return 12;

            case GetLayers.EnemyTeam:
                if (Team == NPCTeams.TeamA)return 11;
                else if (Team == NPCTeams.TeamB)return 10;
                else return 12;
            
            default:
                return 12;
        }
        
    }
    
    public void FireWeapon()
    {
        switch (Weapon)
        {
            case NPCWeapons.MELEE:
                FireMeleeWeapon();
                break;
            case NPCWeapons.PROJECTILE:
                FireProjectileWeapon();
                break;
            case NPCWeapons.SEQUENCIAL:
                FireProjectileWeaponSequencial();
                break;
        }
        
        // Played after every dispatch, including a Weapon value that matches no case.
        Audio.PlayOneShot(AttackSound);
    }

    public void FireMeleeWeapon()
    {
        // Only an object named exactly "Giant" shakes the camera, half a second after the damage
        // below is applied.
        if(name == "Giant")
            Invoke("ShakeCamera", 0.5f);
        // Applies NPC_Main.Damage directly; Target must be set and carry an NPCBehaviour.
        Target.GetComponent<NPCBehaviour>().ReceiveDamage(NPC_Main.Damage);
    }

    private void ShakeCamera()
    {
        CameraMovement.Instance.CameraShake();
    }

    public void FireProjectileWeapon()
    {
        if (!throwingbomb)
        {
            InstantiateBullet();
            InstantiateSpark();
        }
        else
        {
            ThrowBomb();

        }
    }

    private void ThrowBomb()
    {
        // BombOrigin is turned first, so the bomb spawns with the new rotation.
        TargetOffset(BombOrigin);
        Bullet = PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Spawn(bomb, BombOrigin.position, BombOrigin.rotation);
        TempBullet = Bullet.gameObject.GetComponent<NPCProjectileBullet>();
        TempBullet.CollisionMask = TargetMask;
        TempBullet.LayerMaskVal = LayerIndex;
        // 3 remains when the mask is neither team name. Otherwise LayerIndex becomes the target's
        // layer and the bomb's own layer becomes the other one; a TeamA target gives LayerIndex 10
        // and object layer 11.
        TempBullet.LayerIndex = 3;

        if (TempBullet.CollisionMask == CollisionTypes.TeamA.ToString())
        {
            TempBullet.LayerIndex = 10;
            TempBullet.gameObject.layer = 11;
            
        }
        else if (TempBullet.CollisionMask == CollisionTypes.TeamB.ToString())
        {
            TempBullet.LayerIndex = 11;
            TempBullet.gameObject.layer = 10;
            
        }
        Bullet.GetComponent<NPCProjectileBullet>().targetObject = NPC_Main.TargetAI_T.gameObject;
        Bullet.GetComponent<NPCProjectileBullet>().targetCollider = Bullet.GetComponent<NPCProjectileBullet>().targetObject.GetComponent<Collider>();
        // The direction is normalized, so the impulse is always bombForce whatever the distance,
        // aimed bombOriginOffset units above the target.
        Bullet.GetComponent<Rigidbody>().AddForce((new Vector3(NPC_Main.TargetAI_T.position.x, NPC_Main.TargetAI_T.position.y+ bombOriginOffset, NPC_Main.TargetAI_T.position.z) - BombOrigin.position).normalized * bombForce, ForceMode.Impulse);
        TempBullet.BulletDamage = DamageAmount;
        // The shared fields are cleared and throwingbomb is reset, so the next fire uses bullets
        // again.
        TempBullet = null;
        Bullet = null;
        throwingbomb = false;
    }

    private void InstantiateBullet()
    {
        // One bullet per origin, each aimed and pushed on its own.
        for (int i = 0; i < ProjectileOrigin.Length; i++)
        {
            TargetOffset(ProjectileOrigin[i]);
            Bullet = PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Spawn(BulletPrefab, ProjectileOrigin[i].position, ProjectileOrigin[i].rotation);
            if (NPC_Main.TargetAI_B.GetBehaviouType().Fly)
            {
                if(debug)
                    print("lokking");
                // LookAt only sets the bullet's facing; its motion comes from the impulse below.
                Bullet.LookAt(NPC_Main.TargetAI_B.GetBehaviouType().HitPoint.position);
            }
            else
            {
                Bullet.LookAt(NPC_Main.TargetAI_T.position);
            }
            
            TempBullet = Bullet.gameObject.GetComponent<NPCProjectileBullet>();
            TempBullet.CollisionMask = TargetMask;

           
            TempBullet.LayerMaskVal = LayerIndex;
            TempBullet.LayerIndex = 3;

            // Same layer choice as ThrowBomb, but the bullet's own layer is left as spawned.
            if (TempBullet.CollisionMask == CollisionTypes.TeamA.ToString()) {
                
                TempBullet.LayerIndex =  10;}
                else
                 if(TempBullet.CollisionMask == CollisionTypes.TeamB.ToString())
                
                    TempBullet.LayerIndex =  11;

            Bullet.GetComponent<NPCProjectileBullet>().targetObject = NPC_Main.TargetAI_T.gameObject;
            Bullet.GetComponent<NPCProjectileBullet>().targetCollider = Bullet.GetComponent<NPCProjectileBullet>().targetObject.GetComponent<Collider>();

            

                // Origin-to-aim-point direction, normalized, so each bullet gets an impulse of
                // ProjectileSpeed; a target 10 units straight ahead with OriginOffset 0 gives
                // (0,0,1) * ProjectileSpeed.
                if (NPC_Main.TargetAI_B.GetBehaviouType().Fly)
                    Bullet.GetComponent<Rigidbody>().AddForce((new Vector3(NPC_Main.TargetAI_B.GetBehaviouType().HitPoint.position.x,NPC_Main.TargetAI_B.GetBehaviouType().HitPoint.position.y + OriginOffset, NPC_Main.TargetAI_B.GetBehaviouType().HitPoint.position.z) - ProjectileOrigin[i].position).normalized * ProjectileSpeed, ForceMode.Impulse);
                else
                    Bullet.GetComponent<Rigidbody>().AddForce((new Vector3(NPC_Main.TargetAI_T.position.x, NPC_Main.TargetAI_T.position.y + OriginOffset, NPC_Main.TargetAI_T.position.z) - ProjectileOrigin[i].position).normalized * ProjectileSpeed, ForceMode.Impulse);

            // A bullet with rayshoot acts as a hit-scan shot. The ray is drawn from the shooter's
            // ChildThrowing point, TargetAI_B takes damage at once, and the bullet returns to the
            // pool after 0.5 s.
            if (Bullet.GetComponent<rayshoot>() != null)
            {
                Bullet.GetComponent<rayshoot>().AimPoint = NPC_Main.TargetAI_T.position;
                Bullet.GetComponent<rayshoot>().StartPoint = NPC_Main.GetBehaviouType().ChildThrowing.transform.position;
                 Bullet.GetComponent<rayshoot>().DrawRay();
                NPC_Main.TargetAI_B.ReceiveDamage(NPC_Main.Damage);
                PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Despawn(Bullet, 0.5f);
            }
            TempBullet.BulletDamage = DamageAmount;
            TempBullet = null;
            Bullet = null;
        }
    }

    private void InstantiateSpark()
    {
        for (int i = 0; i < SparkOrigin.Length; i++)
        {
            // Each spark is spawned at its origin and despawned 0.05 s later.
            Transform bulletspark = PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Spawn(spark, SparkOrigin[i].position, SparkOrigin[i].rotation);
            PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Despawn(bulletspark, 0.05f);
        }
    }

    /// <summary>
    /// Turns the origin toward the target, raised by OriginOffset * distanceToTarget / 15;
    /// OriginOffset 2 at distance 30 raises it by 4. At 60 fps, deltaTime * 250 is about 4.2, which
    /// Slerp clamps to 1, so the origin snaps to the new rotation.
    /// </summary>
    private void TargetOffset(Transform ProjectileStartingPoint)
    {
        if (NPC_Main.TargetAI_B.GetBehaviouType().Fly)
        {
            if(debug)
                print("here");
            var lookPos = NPC_Main.TargetAI_B.GetBehaviouType().HitPoint.position - ProjectileStartingPoint.position;
             rotation = Quaternion.LookRotation(lookPos + new Vector3(0, OriginOffset * (NPC_Main.distanceToTarget / 15), 0));
            ProjectileStartingPoint.rotation = Quaternion.Slerp(ProjectileStartingPoint.rotation, rotation, Time.deltaTime * 250);
        }
        else
        {
            var lookPos = NPC_Main.TargetAI_T.position - ProjectileStartingPoint.position;
             rotation = Quaternion.LookRotation(lookPos + new Vector3(0, OriginOffset * (NPC_Main.distanceToTarget / 15), 0));
            ProjectileStartingPoint.rotation = Quaternion.Slerp(ProjectileStartingPoint.rotation, rotation, Time.deltaTime * 250);
        }
      

    }
    /// <summary>
    /// Both coroutines run side by side, so bullet i and spark i come out on the same step.
    /// </summary>
    public void FireProjectileWeaponSequencial()
    {
        StartCoroutine(InstantiateSequencialBullet());
        StartCoroutine(InstantiateSequencialSpark());
    }

    IEnumerator InstantiateSequencialBullet()
    {
        for (int i = 0; i < SequencialProjectileOrigin.Length; i++)
        {
            SequecnialTargetOffset(SequencialProjectileOrigin[i]);
            Bullet = PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Spawn(SequencialBulletPrefab, SequencialProjectileOrigin[i].position, SequencialProjectileOrigin[i].rotation);
            TempBullet = Bullet.gameObject.GetComponent<NPCProjectileBullet>();
            TempBullet.CollisionMask = TargetMask;
            TempBullet.LayerMaskVal = LayerIndex;
            TempBullet.LayerIndex = 3;

            if (TempBullet.CollisionMask == CollisionTypes.TeamA.ToString()) {
                
                TempBullet.LayerIndex =  10;}
                else
                    if (TempBullet.CollisionMask == CollisionTypes.TeamB.ToString())
                
                    TempBullet.LayerIndex =  11;

            // Ends the volley once the target is gone, after this step's bullet has been spawned.
            if (NPC_Main.TargetAI_T == null)
                yield break;
            Bullet.GetComponent<NPCProjectileBullet>().targetObject = NPC_Main.TargetAI_T.gameObject;
            Bullet.GetComponent<NPCProjectileBullet>().targetCollider = Bullet.GetComponent<NPCProjectileBullet>().targetObject.GetComponent<Collider>();
            Bullet.GetComponent<Rigidbody>().AddForce((new Vector3(NPC_Main.TargetAI_T.position.x, NPC_Main.TargetAI_T.position.y + OriginOffset, NPC_Main.TargetAI_T.position.z) - SequencialProjectileOrigin[i].position).normalized * ProjectileSpeed, ForceMode.Impulse);
            TempBullet.BulletDamage = DamageAmount;
            TempBullet = null;
            // With 3 origins and a 1 s delay, the last bullet leaves 2 s after the first.
            yield return SequencialShootingDelayRoutine;
        }
    }

    IEnumerator InstantiateSequencialSpark()
    {
        for (int i = 0; i < SequencialSparkOrigin.Length; i++)
        {
            // Takes this object's rotation rather than the spark origin's.
            Transform bulletspark = PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Spawn(Sequencialspark, SequencialSparkOrigin[i].position, transform.rotation);
            PoolManager.Pools[CollisionTypes.Projectiles.ToString()].Despawn(bulletspark, 0.05f);
            yield return SequencialShootingDelayRoutine;
        }
    }

    /// <summary>
    /// Same turn as TargetOffset but with SequencialOriginOffset, and does nothing without a
    /// target.
    /// </summary>
    private void SequecnialTargetOffset(Transform ProjectileStartingPoint)
    {
        if (NPC_Main.TargetAI_T == null)
            return;
        var lookPos = NPC_Main.TargetAI_T.position - ProjectileStartingPoint.position;
         rotation = Quaternion.LookRotation(lookPos + new Vector3(0, SequencialOriginOffset * (NPC_Main.distanceToTarget / 15), 0));
        ProjectileStartingPoint.rotation = Quaternion.Slerp(ProjectileStartingPoint.rotation, rotation, Time.deltaTime * 250);
    }

    public bool debug;
    /// <summary>
    /// Scratch value written by the aiming methods just before the Slerp.
    /// </summary>
    private Quaternion rotation;
    private Quaternion sequencialrotation;
}
