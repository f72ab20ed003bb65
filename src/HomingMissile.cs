/*
 * Flies a projectile forward at a constant speed, turning toward the Player-tagged transform by at
 * most turnSpeed degrees per second. It explodes when its timer runs out or when the target is
 * closer than one step of travel. Either way the explosion spawns its effect, removes the missile,
 * takes 0.03 from CarSS.Health and plays a sound.
 */
using UnityEngine;

public class HomingMissile : MonoBehaviour
{
    public Transform target;

    public AudioClip aExplode;

    public GameObject explosionPrefab;

    public float speed = 10;
    public float turnSpeed = 100;
    public float explosionTime = 5;

    Transform _thisTransform;

    public void Awake()
    {
        _thisTransform = transform;
        target = GameObject.FindWithTag("Player").transform;
    }

    public void Update()
    {
        explosionTime -= Time.deltaTime;
        if (explosionTime <= 0)
        {
            Explode();
            return;
        }

        Vector3 frameMove = _thisTransform.forward * speed * Time.deltaTime;

        if (target != null)
        {
            Vector3 vectorToTarget = target.position - _thisTransform.position;

            //повернуться туда, куда надо.

            float frameTurnSpeed = turnSpeed * Time.deltaTime;
            float angle = Vector3.Angle(_thisTransform.forward, vectorToTarget);

            // At 100 deg/s and a 0.02 s step it can turn 2 degrees; a 40 degree gap gives a slerp
            // fraction of 0.05.
            if (angle <= frameTurnSpeed)
            {
                _thisTransform.forward = vectorToTarget.normalized;
            }
            else
            {
                _thisTransform.forward = Vector3.Slerp(_thisTransform.forward, vectorToTarget.normalized, frameTurnSpeed / angle);
            }

            //взорваться, если у цели.
            float distance = vectorToTarget.magnitude;           
            
            // Checked before moving, so the hit is caught before a step that would carry it past
            // the target.
            if (distance < frameMove.magnitude)
            {
                Explode();                
                return;
            }
        }

        _thisTransform.position += frameMove;
    }

    AudioSource PlayAudioClip(AudioClip clip,Vector3 position,float volume){
        GameObject go = new GameObject("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.rolloffMode=AudioRolloffMode.Linear;
		source.Play();
		Destroy(go, clip.length);
		return source;
    }

    public void Explode()
    {
        if (explosionPrefab != null)
            Instantiate(explosionPrefab, _thisTransform.position, _thisTransform.rotation);                    
         // Destroy takes effect at the end of the frame, so the lines below can still use the
         // transform.
         Destroy(gameObject);

         CarSS.Health -= 0.03f;

         PlayAudioClip(
                aExplode,
                _thisTransform.position,
                1);
    }
}
