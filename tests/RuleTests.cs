using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, one test a rule group.
/// </summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void BrainPriorities()
    {
        // Attack (player visible and near) over eating free food.
        Spawner(new Vector3(1.5f, 1, 0));
        enemySettings.widthSteps = new[] { 0f, 0, 0 };
        Object.Instantiate(food, new Vector3(1.5f, 1, 0), ahead);
        Scene.Run(1.1f);
        Assert.Equal("attack", Clip(Enemies()[0]));

        // A collision sends it off before it goes for the player.
        Reset();
        Spawner(new Vector3(0, 1, -20));
        GameObject rock = new GameObject("Rock");
        rock.transform.position = new Vector3(0, 1, -15);
        rock.AddComponent<Collider>().radius = 1;
        Scene.Run(Scene.step);
        Enemy walker = Enemies()[0];
        Assert.True(RunUntil(() => Vector3.Angle(walker.transform.forward, car.transform.position - walker.transform.position) > 90, 5));

        // No eating while crawling: a crawler that comes into free food goes on for the player.
        Reset();
        Spawner(new Vector3(1.5f, 1, 0));
        enemySettings.crawlPartHealth = 1;
        enemySettings.widthSteps = new[] { 0f, 0, 0.6f };
        Transform meal = (Transform)Object.Instantiate(food, new Vector3(1.5f, 1, -20), ahead);
        Scene.Run(1.1f);
        Enemy crawler = Enemies()[0];
        Assert.Equal("fall", Clip(crawler));
        car.transform.position = new Vector3(11.5f, 1, 0);
        meal.position = new Vector3(1.5f, 1, 2);
        Scene.Run(2);
        Assert.Equal(1, AtFood());
        Assert.InRange(Vector3.Angle(crawler.transform.forward, new Vector3(1, 0, 0)), 0, 10);
    }

    [Fact]
    public void SpinalCordPriorities()
    {
        // Leaving eating passes through eat end before the hit and the fall it brings; fall over
        // hit, which stays set; a crawler neither falls again nor plays the hit reaction.
        Enemy eater = Bump(150, true, true);
        Assert.Equal(new List<string> { "eat loop", "eat end", "fall", "crawl attack" }, ClipsOver(eater, 5));

        // Death over all, and then it freezes on the death clip.
        Reset();
        Enemy dead = Bump(40, false, true);
        Assert.True(RunUntil(() => Clip(dead) == "death", 1.1f));
        Vector3 facing = dead.transform.forward;
        car.transform.position = new Vector3(5, 1, 30);
        Assert.Equal(new List<string> { "death" }, ClipsOver(dead, 3));
        Assert.Equal(0, Vector3.Angle(facing, dead.transform.forward));
    }

    [Fact]
    public void BumperHitsEachCycleWhileItLastsUntilTheFall()
    {
        // 150 health crawls at 50: the hit on entering and the one at the first cycle fell it.
        Enemy enemy = Bump(150, false, true);
        Assert.Single(Named("Blood"));
        Assert.Contains("fall", ClipsOver(enemy, 5));
        Assert.Equal(2, Named("Blood").Length);

        Reset();
        enemy = Bump(150, false, false);
        Assert.DoesNotContain("fall", ClipsOver(enemy, 5));
        Assert.Single(Named("Blood"));
    }

    [Fact]
    public void ErrorPaths()
    {
        // The job tests' levels have no food, so there the eat checks are skipped.
        Spawner(new Vector3(50, 1, 0));
        Scene.Run(2);
        Assert.Empty(Enemies());

        // With no explosion prefab, and its time run out far from the player, it still costs 0.03.
        HomingMissile missile = Level.Missile(new Vector3(0, 1, 100), new Vector3(0, 0, 1));
        missile.explosionPrefab = null;
        missile.explosionTime = 1;
        Scene.Run(1.1f);
        Assert.False(missile);
        Assert.Empty(Named("Explosion"));
        Assert.Equal(0.97f, CarSS.Health, 4);
    }

    /// <summary>
    /// A standing enemy of that health at (0,1,30), eating or not, that the car, coming slowly
    /// bumper first, touches with its Main Trigger; the car then stays or backs off.
    /// </summary>
    private Enemy Bump(float health, bool eating, bool stay)
    {
        Spawner(new Vector3(0, 1, 30));
        enemySettings.minHealth = enemySettings.maxHealth = health;
        enemySettings.widthSteps = new[] { 0f, 0, 0 };
        if (eating)
            Object.Instantiate(food, new Vector3(0, 1, 30), ahead);
        Scene.Run(2.1f);
        car.transform.position = new Vector3(0, 1, 26);
        car.rigidbody.velocity = new Vector3(0, 0, 2);
        Scene.Run(0.8f);
        car.rigidbody.velocity = new Vector3();
        if (!stay)
            car.transform.position = new Vector3(0, 1, 20);
        return Enemies()[0];
    }

    /// <summary>
    /// The clips the enemy plays over that many seconds, each change once.
    /// </summary>
    private static List<string> ClipsOver(Enemy enemy, float seconds)
    {
        List<string> seen = new List<string> { Clip(enemy) };
        for (float t = 0; t < seconds; t += Scene.step)
        {
            Scene.Run(Scene.step);
            if (seen[seen.Count - 1] != Clip(enemy))
                seen.Add(Clip(enemy));
        }
        return seen;
    }
}
