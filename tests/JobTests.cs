/*
 * Builds scenes with Level and SceneTest's Spawner helper, runs them through simulated 0.02 s
 * frames with Scene.Run or RunUntil, and checks what the scripts change: enemy counts and poses,
 * clips, food counters, blood and sound objects, CarSS health and the button flags. Each test
 * starts from the state SceneTest's constructor sets through Reset. Settings on spawn and
 * enemySettings are changed before the first Scene.Run, so the enemies built in later frames
 * already use them.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of JOBS.md, through the scripts as the level joins them.
/// </summary>
public class JobTests : SceneTest
{
    [Fact]
    public void J1_SpawnTopsUpEachSecondAtPointsInsideTheBand()
    {
        // The asserts below expect every enemy near this first point: x within 20 ± 2 and z within
        // ± 3, half of its 4 by 6 area, with 0.1 of slack; none come from the other two points.
        Level.Point("Spawnpoint", new Vector3(20, 1, 0), ahead, new Vector3(4, 1, 6));
        Level.Point("Spawnpoint", new Vector3(5, 1, 0), ahead, new Vector3(4, 1, 6));
        Level.Point("Spawnpoint", new Vector3(0, 1, 60), ahead, new Vector3(4, 1, 6));
        Level.Spawn(car.transform);

        // Run(0.02) rounds to exactly one frame, whose Start pass is enough for the first two
        // enemies.
        Scene.Run(Scene.step);
        Assert.Equal(2, Enemies().Length);
        foreach (Enemy enemy in Enemies())
        {
            Vector3 p = enemy.transform.position;
            Assert.InRange(p.x, 17.9f, 22.1f);
            Assert.InRange(p.z, -3.1f, 3.1f);
            Animation body = enemy.GetComponentInChildren<Animation>();
            Assert.Same(enemy.transform, body.transform.parent);
            // The animated body sits 1 below the enemy's origin, checked to 3 decimals.
            Assert.Equal(0, Vector3.Distance(new Vector3(0, -1, 0), body.transform.localPosition), 3);
            Assert.NotNull(body.playing);
        }
        Assert.Single(GameObject.FindGameObjectsWithTag("Eat"));
        Assert.InRange(GameObject.FindWithTag("Eat").transform.position.x, 18, 22);

        // The count goes 2, 4, 6, then stays at 6: two more each second until six.
        Scene.Run(1);
        Assert.Equal(4, Enemies().Length);
        Scene.Run(1);
        Assert.Equal(6, Enemies().Length);
        Scene.Run(2);
        Assert.Equal(6, Enemies().Length);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Eat").Length);
    }

    [Fact]
    public void J2_EnemyTurnsToThePlayerWalksAndIsHiddenAndRemovedFarAway()
    {
        Spawner(new Vector3(0, 1, 20));
        Scene.Run(Scene.step);
        Enemy enemy = Enemies()[0];
        Assert.True(enemy.GetComponentInChildren<SkinnedMeshRenderer>().enabled);

        // RunUntil polls each frame, so the rotate clip must start within 1.1 s.
        Assert.True(RunUntil(() => Clip(enemy) == "rotate", 1.1f));
        Assert.Equal(0, enemy.rigidbody.velocity.magnitude);
        // 135 degrees at 90 a second, from the first frame.
        Assert.True(RunUntil(() => enemy.rigidbody.velocity.magnitude > 0, 3));
        Assert.InRange(Time.time, 1.4f, 1.6f);
        Assert.Equal(1.5f, enemy.rigidbody.velocity.magnitude, 3);
        Assert.InRange(Vector3.Angle(enemy.rigidbody.velocity, car.transform.position - enemy.transform.position), 0, 45);
        Assert.True(RunUntil(() => Clip(enemy) == "walk", 1.1f));

        // The enemy started at z 20, so the car is now about 70 away: it is hidden and stops.
        car.transform.position = new Vector3(0, 1, 90);
        Scene.Run(Scene.step);
        Assert.False(enemy.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.Equal(0, enemy.rigidbody.velocity.magnitude);

        // About 110 away it is removed from the scene.
        car.transform.position = new Vector3(0, 1, 130);
        Scene.Run(Scene.step);
        Assert.Empty(Enemies());
    }

    [Fact]
    public void J3_CarHitsFellTheEnemyThatCrawlsThenDies()
    {
        // The car starts 20 behind, and the enemy stands 2.2 to its side, so the car passes it
        // rather than hitting it head-on.
        car.transform.position = new Vector3(0, 1, -20);
        Spawner(new Vector3(2.2f, 1, 0));
        enemySettings.minHealth = enemySettings.maxHealth = 60;
        enemySettings.widthSteps = new[] { 0, 0, 0.6f };

        // 30 m/s past its side: 30^2 x 1000 / 2 / 10000 = 45 health, leaving 15, under 60 / 3.
        car.rigidbody.velocity = new Vector3(0, 0, 30);
        // One second at this speed is long enough to pass the enemy once, giving the single blood
        // object checked below.
        Scene.Run(1);
        car.rigidbody.velocity = new Vector3();
        Enemy enemy = Enemies()[0];
        Assert.Single(Named("Blood"));
        Assert.True(RunUntil(() => Clip(enemy) == "fall", 1.1f));
        Assert.True(RunUntil(() => Clip(enemy) == "crawl", 1.1f));
        float crawlStart = Time.time;
        Assert.True(RunUntil(() => enemy.rigidbody.velocity.magnitude > 0, 1));
        Assert.Equal(0.3f, enemy.rigidbody.velocity.magnitude, 3);
        Assert.Empty(Named("One shot audio"));

        // Driving back past it gives the second hit and the second blood object.
        car.rigidbody.velocity = new Vector3(0, 0, -30);
        Assert.True(RunUntil(() => Named("Blood").Length == 2, 1));
        AudioSource sound = Named("One shot audio")[0].GetComponent<AudioSource>();
        Assert.Same(enemySettings.aDeath, sound.clip);
        Assert.True(sound.isPlaying);
        // Death waits for the end of the 2 s crawl clip.
        Assert.True(RunUntil(() => Clip(enemy) == "death", 2.1f));
        Assert.InRange(Time.time, crawlStart + 1.9f, crawlStart + 2.1f);
        // Later passes over the dead enemy leave it on the death clip.
        car.rigidbody.velocity = new Vector3(0, 0, 10);
        Scene.Run(3);
        Assert.Equal("death", Clip(enemy));
    }

    [Theory]
    [InlineData(3, "attack", 0.5f, 1)]
    [InlineData(1, "crawl attack", 0.7f, 2)]
    public void J4_EnemyInTheMainTriggerAttacksAtItsAttackPoint(float crawlPartHealth, string clip, float attackPoint, float cycle)
    {
        // At 1.5 to the side the enemy is within reach of the car from the start.
        Spawner(new Vector3(1.5f, 1, 0));
        enemySettings.widthSteps = new[] { 0f, 0, 0 };
        enemySettings.crawlPartHealth = crawlPartHealth;

        Scene.Run(Scene.step);
        Enemy enemy = Enemies()[0];
        Assert.True(RunUntil(() => Clip(enemy) == clip, 2.1f));
        // Time is measured from the first frame of the attack clip. With the first row, health is
        // still 1 at 0.4 s and has dropped by 0.6 s.
        Scene.Run(attackPoint - 0.1f);
        Assert.Equal(1, CarSS.Health);
        Scene.Run(0.2f);
        Assert.InRange(1 - CarSS.Health, enemySettings.minHitHealthPlayer, enemySettings.maxHitHealthPlayer);

        // The next attack cycle starts at the end of the attack clip.
        float health = CarSS.Health;
        // With the first row, health stays the same at 1.4 s and is lower at 1.6 s: the next hit
        // comes one cycle after the first one.
        Scene.Run(cycle - 0.2f);
        Assert.Equal(health, CarSS.Health);
        Scene.Run(0.2f);
        Assert.True(CarSS.Health < health);
    }

    [Fact]
    public void J5_EnemyEatsFreeFoodAndOthersLeaveItWhileTaken()
    {
        // The food is 6 ahead of the enemy.
        Spawner(new Vector3(0, 1, 29));
        Vector3 foodPlace = new Vector3(0, 1, 35);
        UnityEngine.Object.Instantiate(food, foodPlace, ahead);

        Assert.True(RunUntil(() => AtFood() == 1, 3));
        Enemy eater = Enemies()[0];
        // A second enemy is allowed, and it appears at z 41, on the far side of the food.
        spawn.spawnPoints = new[] { Level.Point("Spawnpoint", new Vector3(0, 1, 41), ahead, new Vector3(0, 1, 0)) };
        spawn.botsNumber = 2;
        Assert.True(RunUntil(() => Clip(eater) == "eat start", 1.1f));
        Assert.True(RunUntil(() => Clip(eater) == "eat loop", 1.1f));
        Enemy other = Array.Find(Enemies(), e => e != eater);
        // For 50 frames (one second), only the eater is counted at the food, and the other waits
        // 4.5 to 7 away.
        for (int frame = 0; frame < 50; frame++)
        {
            Assert.Equal(1, AtFood());
            Assert.InRange(Vector3.Distance(other.transform.position, foodPlace), 4.5f, 7);
            Scene.Run(Scene.step);
        }

        // It walks on out of the trigger, and the player's coming ends its meal.
        Assert.True(RunUntil(() => AtFood() == 0, 1));
        // Putting the car 1.5 beside the eater ends its meal.
        car.transform.position = eater.transform.position + new Vector3(1.5f, 0, 0);
        Assert.True(RunUntil(() => Clip(eater) == "eat end", 1.1f));
    }

    [Fact]
    public void J6_MissileHomesOnThePlayerAndExplodes()
    {
        HomingMissile missile = Level.Missile(new Vector3(-30, 1, 0), new Vector3(0, 0, 1));

        // A destroyed Object converts to false, so this waits up to 5 s for the missile to be
        // gone.
        Assert.True(RunUntil(() => !missile, 5));
        Assert.Equal(0.97f, CarSS.Health, 4);
        Assert.InRange(Vector3.Distance(Named("Explosion")[0].transform.position, car.transform.position), 0, 0.3f);
        AudioSource sound = Named("One shot audio")[0].GetComponent<AudioSource>();
        Assert.Same(missile.aExplode, sound.clip);
        Assert.True(sound.isPlaying);
        // Two seconds later the one-shot audio object has been removed.
        Scene.Run(2);
        Assert.Empty(Named("One shot audio"));
    }

    [Fact]
    public void J7_ResetButtonPutsTheCarOnTheNearestResetPoint()
    {
        // From the car at (20,1,5), the point at (30,1,0) is about 11.2 away and the one at
        // (0,1,-40) about 49.2, so the nearer one is chosen, along with its -x facing.
        Level.Point("ResetPoint", new Vector3(0, 1, -40), ahead, new Vector3(1, 1, 1));
        Level.Point("ResetPoint", new Vector3(30, 1, 0), Quaternion.LookRotation(new Vector3(-1, 0, 0)), new Vector3(1, 1, 1));
        Level.Buttons();
        car.transform.position = new Vector3(20, 1, 5);

        GUI.pointerX = 540;
        GUI.pointerY = 190;
        // The frame loop resets clicked after OnGUI, so the press lasts one frame.
        GUI.clicked = true;
        Scene.Run(Scene.step);
        Assert.Equal(0, Vector3.Distance(new Vector3(30, 1, 0), car.transform.position), 3);
        Assert.Equal(0, Vector3.Angle(new Vector3(-1, 0, 0), car.transform.forward), 1);
    }

    [Fact]
    public void J8_HoldButtonsSetTheirFlagWhileHeld()
    {
        Level.Buttons();
        Func<bool>[] flags = { () => CarSS.knjmpvj, () => CarSS.knvervj, () => CarSS.knnazvj };
        float[,] places = { { 540, 290 }, { 540, 390 }, { 440, 390 } };
        for (int i = 0; i < flags.Length; i++)
        {
            GUI.pointerX = places[i, 0];
            GUI.pointerY = places[i, 1];
            // Unlike clicked, pointerHeld is not reset by the frame loop, so the button stays held
            // for all 25 frames of the half second.
            GUI.pointerHeld = true;
            Scene.Run(0.5f);
            // Only the held button's flag may be set.
            for (int j = 0; j < flags.Length; j++)
                Assert.Equal(i == j, flags[j]());
            GUI.pointerHeld = false;
            // One frame after release, its flag is cleared.
            Scene.Run(Scene.step);
            Assert.False(flags[i]());
        }
    }
}
