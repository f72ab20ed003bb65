using System;
using UnityEngine;

/// <summary>
/// Builds, in code, the parts of the game's level that the engine would load from its scene, with
/// the settings and prefabs that the scripts expect. Missing art stays blank.
/// </summary>
public static class Level
{
    /// <summary>
    /// The player's car: a Rigidbody with a car's mass, CarSS, a body collider, the "Main Trigger"
    /// of the body's size, and the "Bumper Trigger" that sticks out in front.
    /// </summary>
    public static GameObject Car(Vector3 position)
    {
        GameObject car = new GameObject("Car");
        car.tag = "Player";
        car.transform.position = position;
        car.AddComponent<Rigidbody>().mass = 1000;
        car.AddComponent<CarSS>();
        car.AddComponent<Collider>().radius = 2;
        Trigger(car, "Main Trigger", new Vector3(0, 0, 0), 2);
        Trigger(car, "Bumper Trigger", new Vector3(0, 0, 2), 1);
        return car;
    }

    /// <summary>
    /// A tagged point such as "Spawnpoint" or "ResetPoint".
    /// </summary>
    public static GameObject Point(string tag, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        GameObject point = new GameObject(tag);
        point.tag = tag;
        point.transform.position = position;
        point.transform.rotation = rotation;
        point.transform.localScale = scale;
        return point;
    }

    /// <summary>
    /// The Spawn object with its settings and prefabs; the spawn points must be in place first.
    /// </summary>
    public static Spawn Spawn(Transform player)
    {
        Spawn spawn = new GameObject("Spawn").AddComponent<Spawn>();
        spawn.botsNumber = 6;
        spawn.minDistance = 15;
        spawn.maxDistance = 45;
        spawn.createPerSecond = 2;
        spawn.playerTransform = player;
        Enemy enemy = EnemyPrefab();
        spawn.enemyPrefab = enemy.transform;
        spawn.animationPrefabs = new[] { BodyPrefab("Zombie A", enemy), BodyPrefab("Zombie B", enemy) };

        GameObject food = Scene.Prefab("Eat");
        food.tag = "Eat";
        Trigger(food, "Eat Trigger", new Vector3(0, 0, 0), 2).AddComponent<CountObjectsScript>();
        spawn.eatPrefab = food.transform;
        return spawn;
    }

    /// <summary>
    /// The enemy: tag "Enemy", a Rigidbody, a collider, and Enemy with every clip array filled.
    /// widthSteps and attackPoints run parallel to the walk and attack clips, plus a last crawl entry.
    /// </summary>
    private static Enemy EnemyPrefab()
    {
        GameObject prefab = Scene.Prefab("Enemy");
        prefab.tag = "Enemy";
        prefab.AddComponent<Rigidbody>().mass = 70;
        prefab.AddComponent<Collider>();
        Enemy enemy = prefab.AddComponent<Enemy>();
        enemy.arisesAnimation = Clips(2, "arise");
        enemy.idlesAnimation = Clips(1, "idle", "sway");
        enemy.walksAnimation = Clips(1, "walk", "shamble");
        enemy.hitReactionsAnimation = Clips(1, "hit");
        enemy.attacksAnimation = Clips(1, "attack", "bite");
        enemy.deathsAnimation = Clips(1.5f, "death");
        enemy.rotatesAnimation = Clips(1, "rotate");
        enemy.eatAnimations = Clips(1, "eat start", "eat loop", "eat end");
        enemy.crawlAnimations = Clips(2, "crawl idle", "crawl", "crawl attack", "crawl death");
        enemy.fallAnimation = Clips(1, "fall")[0];
        enemy.widthSteps = new[] { 1.5f, 1.2f, 0.6f };
        enemy.attackPoints = new[] { 0.5f, 0.4f, 0.7f };
        enemy.distanceVisible = 25;
        enemy.BloodPrefab = Scene.Prefab("Blood");
        enemy.aHit = Sound("hit", 0.5f);
        enemy.aDeath = Sound("death", 1.5f);
        enemy.aAttack = Sound("attack", 0.5f);
        return enemy;
    }

    /// <summary>
    /// The model that Spawn puts under each enemy: an Animation that holds the enemy's clips, and a
    /// SkinnedMeshRenderer.
    /// </summary>
    private static Transform BodyPrefab(string name, Enemy enemy)
    {
        GameObject body = Scene.Prefab(name);
        Animation animation = body.AddComponent<Animation>();
        foreach (AnimationClip[] clips in new[] { enemy.idlesAnimation, enemy.walksAnimation, enemy.hitReactionsAnimation,
            enemy.attacksAnimation, enemy.deathsAnimation, enemy.rotatesAnimation, enemy.eatAnimations, enemy.crawlAnimations,
            new[] { enemy.fallAnimation } })
            foreach (AnimationClip clip in clips)
                animation.AddClip(clip, clip.name);
        body.AddComponent<SkinnedMeshRenderer>();
        return body.transform;
    }

    /// <summary>
    /// The reset and hold buttons.
    /// </summary>
    public static KnopkaResetPoint Buttons()
    {
        return new GameObject("Buttons").AddComponent<KnopkaResetPoint>();
    }

    /// <summary>
    /// A homing missile facing the given way, with an explosion prefab and sound.
    /// </summary>
    public static HomingMissile Missile(Vector3 position, Vector3 forward)
    {
        GameObject missile = new GameObject("Missile");
        missile.transform.position = position;
        missile.transform.forward = forward;
        HomingMissile homing = missile.AddComponent<HomingMissile>();
        homing.explosionPrefab = Scene.Prefab("Explosion");
        homing.aExplode = Sound("explosion", 2);
        return homing;
    }

    private static GameObject Trigger(GameObject parent, string name, Vector3 localPosition, float radius)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        Collider trigger = child.AddComponent<Collider>();
        trigger.radius = radius;
        trigger.isTrigger = true;
        return child;
    }

    private static AnimationClip[] Clips(float length, params string[] names)
    {
        return Array.ConvertAll(names, n => new AnimationClip { name = n, length = length });
    }

    private static AudioClip Sound(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }
}
