using System;
using UnityEngine;
using Xunit;

// The scene, CarSS and the pointer are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A scene with the player's car at the origin, and helpers to spawn enemies and read what the
/// scripts change.
/// </summary>
public abstract class SceneTest
{
    protected static readonly Quaternion ahead = Quaternion.LookRotation(new Vector3(0, 0, 1));
    protected GameObject car;
    protected Spawn spawn;
    protected Enemy enemySettings;
    protected Transform food;

    protected SceneTest()
    {
        Reset();
    }

    protected void Reset()
    {
        Scene.Clear();
        UnityEngine.Random.seed = 1;
        CarSS.Health = 1;
        CarSS.knjmpvj = CarSS.knvervj = CarSS.knnazvj = false;
        car = Level.Car(new Vector3(0, 1, 0));
    }

    /// <summary>
    /// The level's Spawn, with a spawn point of no area, facing +z, at each position, one enemy a
    /// second up to one, and no food unless a test places the level's food prefab. Enemies walk
    /// with the first walk clip and attack with the first attack clip.
    /// </summary>
    protected void Spawner(params Vector3[] points)
    {
        foreach (Vector3 p in points)
            Level.Point("Spawnpoint", p, ahead, new Vector3(0, 1, 0));
        spawn = Level.Spawn(car.transform);
        spawn.botsNumber = spawn.createPerSecond = 1;
        spawn.minDistance = 1;
        food = spawn.eatPrefab;
        spawn.eatPrefab = Scene.Prefab("No food").transform;
        enemySettings = spawn.enemyPrefab.GetComponent<Enemy>();
        enemySettings.walksAnimation = new[] { enemySettings.walksAnimation[0] };
        enemySettings.attacksAnimation = new[] { enemySettings.attacksAnimation[0] };
    }

    protected static Enemy[] Enemies()
    {
        return Array.ConvertAll(GameObject.FindGameObjectsWithTag("Enemy"), e => e.GetComponent<Enemy>());
    }

    protected static string Clip(Enemy enemy)
    {
        return enemy.GetComponentInChildren<Animation>().playing;
    }

    protected static GameObject[] Named(string name)
    {
        return Array.FindAll(GameObject.FindGameObjectsWithTag("Untagged"), o => o.name == name);
    }

    protected static int AtFood()
    {
        return GameObject.FindWithTag("Eat").transform.FindChild("Eat Trigger").GetComponent<CountObjectsScript>().Get();
    }

    /// <summary>
    /// Runs frame by frame until done, for at most that many seconds.
    /// </summary>
    protected static bool RunUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Scene.step)
            Scene.Run(Scene.step);
        return done();
    }
}
