using System;
using UnityEngine;

/// <summary>
/// The start: builds the level and runs it for the given simulated seconds (60 by default). Like a
/// player, it drives the car into the zombies and parks it, clicks the reset button once and holds
/// the jump button for a while; all the rest is the scripts' work. One line a second shows the
/// time, Health, the car, the button flags, and each enemy's clip and position.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int seconds = args.Length > 0 ? int.Parse(args[0]) : 60;
        UnityEngine.Random.seed = 7;

        GameObject car = Level.Car(new Vector3(0, 1, 0));
        for (int i = 0; i < 6; i++)
        {
            Vector3 toCar = new Vector3(-(float)Math.Sin(i * Math.PI / 3), 0, -(float)Math.Cos(i * Math.PI / 3));
            Level.Point("Spawnpoint", toCar * -24 + new Vector3(0, 1, 0), Quaternion.LookRotation(toCar), new Vector3(8, 1, 8));
        }
        Level.Point("ResetPoint", new Vector3(0, 1, -40), Quaternion.LookRotation(new Vector3(0, 0, 1)), new Vector3(1, 1, 1));
        Level.Point("ResetPoint", new Vector3(30, 1, 0), Quaternion.LookRotation(new Vector3(-1, 0, 0)), new Vector3(1, 1, 1));
        Level.Spawn(car.transform);
        Level.Buttons();
        Level.Missile(new Vector3(-40, 1, -40), new Vector3(1, 0, 0));

        for (int t = 0; t < seconds; t++)
        {
            // Parked, then to and fro through the zombies, then parked again.
            float speed = t >= 24 && t < 32 ? (t % 2 == 0 ? 12 : -12) : 0;
            car.rigidbody.velocity = car.transform.forward * speed;
            GUI.pointerX = 540;
            GUI.pointerY = t < 50 ? 190 : 290;
            GUI.clicked = t == 45;
            GUI.pointerHeld = t >= 50 && t < 53;

            Scene.Run(1);

            string line = string.Format("t={0,2}s Health={1:F3} car={2} knjmpvj={3} knvervj={4} knnazvj={5} |",
                t + 1, CarSS.Health, car.transform.position, CarSS.knjmpvj, CarSS.knvervj, CarSS.knnazvj);
            foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
                line += " " + enemy.transform.GetComponentInChildren<Animation>().playing + enemy.transform.position;
            Console.WriteLine(line);
        }
    }
}
