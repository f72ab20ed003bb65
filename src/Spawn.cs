/*
 * Once a second, counts Enemy-tagged objects. While there are fewer than botsNumber, it picks
 * spawn points whose distance from the player lies strictly between minDistance and maxDistance.
 * It creates createPerSecond enemies at random points, each with a random model and initialized
 * with its spawn point, plus one food object. Each point's scale sets its area.
 */
using UnityEngine;
using System.Collections;

public class Spawn : MonoBehaviour {

	public int botsNumber;
	public float minDistance;
	public float maxDistance;
	public int createPerSecond;
	
	public Transform enemyPrefab;
    public Transform eatPrefab;
	public Transform[] animationPrefabs;

	public GameObject[] spawnPoints;
	private GameObject[] spawnPointsDistance;
	private GameObject[] bots;

	public Transform playerTransform;

    private void Awake()
    {
        //поменял здесь из-за бага с полом
        spawnPoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
    }

    // Use this for initialization
	void Start () {
	 
        StartCoroutine(Do());
    }

    IEnumerator Do()
    {
        while (true)
        {
            bots = GameObject.FindGameObjectsWithTag("Enemy");

            if (bots.Length < botsNumber)
            {
                // Sized for every point, but only the first e entries are filled.
                spawnPointsDistance = new GameObject[spawnPoints.Length];

                int e = 0;
                for(int i = 0; i < spawnPoints.Length; i++){
                    float d = Vector3.Distance(
                        playerTransform.position,
                        spawnPoints[i].transform.position);
                    if (d > minDistance && d < maxDistance)
                    {
                        spawnPointsDistance[e] = spawnPoints[i];
                        e++;
                    }
                }

                if (bots.Length < botsNumber && e > 0)
                {
                    // The count is fixed per batch: with botsNumber 10, 9 alive and
                    // createPerSecond 3, twelve enemies exist afterwards.
                    for (int q = 0; q < createPerSecond; q++)
                    {
                        Transform enemySpawnPoint = spawnPointsDistance[Random.Range(0, e)].transform;

                        Transform newEnemy = (Transform)Instantiate(enemyPrefab,
                            NewPosition(enemySpawnPoint),
                            enemySpawnPoint.rotation);

                        Transform newAnimation = (Transform)Instantiate(animationPrefabs[Random.Range(0, animationPrefabs.Length)]);
                        newAnimation.parent = newEnemy;
                        // The model sits one unit below the enemy's origin with identity rotation.
                        newAnimation.localPosition = new Vector3(0, -1, 0);
                        newAnimation.localRotation = new Quaternion(0, 0, 0, 1);

                        // The point's z scale doubles as the wander radius.
                        newEnemy.gameObject.GetComponent<Enemy>().Init(enemySpawnPoint, enemySpawnPoint.localScale.z);
                    }

                    Transform spawnPoint = spawnPointsDistance[Random.Range(0, e)].transform;
                    Instantiate(
                        eatPrefab,
                        NewPosition(spawnPoint),
                        spawnPoint.rotation);
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    private Vector3 NewPosition(Transform spawnPoint)
    {
        // A random point in the rectangle of the point's x by z scale centered on it: x of 10 and
        // scale 4 give 8 to 12.
        return new Vector3(
                                Random.Range(
                                    spawnPoint.position.x - spawnPoint.localScale.x / 2,
                                    spawnPoint.position.x + spawnPoint.localScale.x / 2),
                                spawnPoint.position.y,
                                Random.Range(
                                    spawnPoint.position.z - spawnPoint.localScale.z / 2,
                                    spawnPoint.position.z + spawnPoint.localScale.z / 2));
    }
}
