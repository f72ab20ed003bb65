/*
 * Runs one spawned enemy as two linked state machines. Brain turns sensed facts (player or food
 * seen or near, food free, crawling, dead, colliding) into a goal, and SpinalCord combines that
 * goal with body events (rotate, hit, fall, crawl, death, eat started) into the animation state to
 * play. Unity callbacks, CheckChange and Hit only set inputs; each InputChange recomputes the
 * output at once, and Brain passes its new output down to SpinalCord. Init chooses a clip for each
 * state and starts a coroutine that switches clips at each clip end, while Locomotion steers the
 * rigidbody toward the goal's target.
 */
using UnityEngine;
using System.Collections;

public class Enemy : MonoBehaviour
{
    public GameObject firePrefab;
    public GameObject BloodPrefab;
    public AnimationClip[] arisesAnimation;
    public AnimationClip[] idlesAnimation;
    public AnimationClip[] walksAnimation;
    public AnimationClip[] hitReactionsAnimation;
    public AnimationClip[] attacksAnimation;
    public AnimationClip[] deathsAnimation;
    public AnimationClip[] rotatesAnimation;
    /// <summary>
    /// Init reads indices 0, 1 and 2 as eat start, loop and end, so at least three clips are
    /// needed.
    /// </summary>
    public AnimationClip[] eatAnimations;
    /// <summary>
    /// Index 0 is crawl idle, 1 serves both crawl rotate and crawl move, 2 is crawl attack and 3 is
    /// crawl death.
    /// </summary>
    public AnimationClip[] crawlAnimations;
    public AnimationClip fallAnimation;

    public float reloadTime = 1f;
    public float minHealth=50;
    public float maxHealth=100;
    public float maxRenderingDistance=60;
    public float destroyDistance=100;
    public float distanceVisible=60;
    public float distanceMoving=1;
    public float turnSpeed = 90;
    /// <summary>
    /// Each landed attack subtracts a random amount between these two bounds from CarSS.Health.
    /// </summary>
    public float minHitHealthPlayer=0.005f;
    public float maxHitHealthPlayer=0.01f;
    /// <summary>
    /// Divisor for the crawl threshold: with a starting health of 90 and a divisor of 3, the enemy
    /// falls at 30 or less.
    /// </summary>
    public float crawlPartHealth=3;
    public float deflate = 3;
    public float deviationSpeed = 0.5f;
    /// <summary>
    /// Parallel to walksAnimation: the distance covered in one cycle of that walk clip. The last
    /// entry is used for crawling.
    /// </summary>
    public float[] widthSteps;
    /// <summary>
    /// Parallel to attacksAnimation: seconds from an attack clip's start to the moment damage
    /// lands. The last entry is used for the crawl attack.
    /// </summary>
    public float[] attackPoints;

    public AudioClip aHit;
    public AudioClip aDeath;
    public AudioClip aAttack;
    
    /// <summary>
    /// Wander target inside a square around the spawn point, at the spawn point's height.
    /// </summary>
    private Vector3 virtualPurpose=new Vector3(0,0,0);
    /// <summary>
    /// Forward speed, set from step width divided by clip length so the feet match the ground.
    /// </summary>
    private float velocity;
    private Transform thisTransform;
        
    private Transform playerTransform;
    private Transform eatTransform;
    private Transform spawnTransform;

    private CountObjectsScript eatScript;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private Animation thisAnimation;

    private float health;
    private float currentMaxHealth;
    private float crawlModeHealth;
    /// <summary>
    /// Divides collision energy to turn it into health damage.
    /// </summary>
    private float hitConstant=10000;
    private GameObject player;
    /// <summary>
    /// Kinetic energy of the last collision, computed with the player's mass.
    /// </summary>
    private float energy=0;
    private float wanderRadius;
    private float attackPoint;

    /// <summary>
    /// Indexed by SpinalCord.EOutput. The RAG_DOLL slot is never filled, and the coroutine uses the
    /// DEATH clip for it.
    /// </summary>
    private AnimationClip[] currentAnimations = new AnimationClip[(int)SpinalCord.EOutput.LENGTH_ENUM];
    /// <summary>
    /// Only the coroutine changes this; FixedUpdate cross-fades to it every step.
    /// </summary>
    private string currentAnimationName; 
    
    /// <summary>
    /// True while inside a "Bumper Trigger"; there each hit takes a flat 50 and the hit reaction
    /// repeats.
    /// </summary>
    private bool onBumper=false;

    private Brain brain;
    private SpinalCord spinalCord;

    /// <summary>
    /// Chooses the animation state. Priority runs death, then the forced eat end, then fall, then
    /// hit, then the brain's goal.
    /// </summary>
    private class SpinalCord
    {
        public enum EInput
        { ROTATE
        , HIT
        , FALL
        , CRAWL
        , DEATH
        , EAT_STARTED
        , LENGTH_ENUM
        };

        public enum EOutput
        {EAT_START
        , EAT_LOOP
        , EAT_END
        , CRAWL_ATTACK
        , CRAWL_MOVE
        , CRAWL_IDLE
        , CRAWL_DEATH
        , CRAWL_ROTATE
        , ATTACK
        , MOVE
        , IDLE
        , DEATH
        , ROTATE
        , HIT_REACTION
        , FALL
        , RAG_DOLL
        , LENGTH_ENUM
        };

        private EOutput output;
        private Brain.EOutput brainOutput;
        /// <summary>
        /// Indexed by EInput; LENGTH_ENUM sizes it.
        /// </summary>
        private bool[] inputs = new bool[(int)EInput.LENGTH_ENUM];
        
        public SpinalCord()
        {
            for (int i = 0; i < inputs.Length; i++)
                inputs[i] = false;
            output = EOutput.IDLE;
            brainOutput = Brain.EOutput.IDLER;
            // With every input false and the brain at IDLER this yields IDLE.
            Reaction();
        }

        /// <summary>
        /// Recomputes even when the value does not change.
        /// </summary>
        public void InputChange(EInput input, bool state)
        {
            inputs[(int)input] = state;
            Reaction();
        }

        public bool GetInput(EInput input)
        {
            return inputs[(int)input];
        }

        public void BrainOutputChange(Brain.EOutput output_)
        {
            brainOutput = output_;
            Reaction();
        }

        public EOutput Output()
        {
            return output;
        }

        private void Reaction()
        {

            EOutput priorOutput = output;
            // The first reaction with DEATH set gives DEATH; any later reaction gives RAG_DOLL,
            // and nothing leaves either state.
            if (true == inputs[(int)EInput.DEATH])
            {
                if (priorOutput == EOutput.DEATH || priorOutput == EOutput.RAG_DOLL)
                    output = EOutput.RAG_DOLL;
                else
                    output = EOutput.DEATH;
                return;
            }

            // Eating must pass through EAT_END before anything else, even a hit or fall, whenever
            // the brain stops choosing EATER. EAT_END holds until its clip is picked, which clears
            // EAT_STARTED.
            if (priorOutput == EOutput.EAT_LOOP || priorOutput == EOutput.EAT_START
                || (priorOutput == EOutput.EAT_END && true == inputs[(int)EInput.EAT_STARTED]))
            {
                if (brainOutput != Brain.EOutput.EATER)
                {
                    output = EOutput.EAT_END;
                    return;
                }
            }

            // FALL is ignored once CRAWL is set, and the coroutine sets CRAWL after one FALL
            // cycle, so the fall plays only once.
            if (true == inputs[(int)EInput.FALL]
                && false == inputs[(int)EInput.CRAWL])
            {
                output = EOutput.FALL;
                return;
            }

            // No hit reaction while crawling or falling.
            if (true == inputs[(int)EInput.HIT]
                && false == inputs[(int)EInput.CRAWL]
                && false == inputs[(int)EInput.FALL])
            {
                output = EOutput.HIT_REACTION;
                return;
            }

            // DEADER has no case, so the output keeps its previous value until the DEATH input
            // arrives.
            switch (brainOutput)
            {
                case Brain.EOutput.ATTAKER:
                    if (true == inputs[(int)EInput.CRAWL])
                        output = EOutput.CRAWL_ATTACK;
                    else
                        output = EOutput.ATTACK;
                    break;

                case Brain.EOutput.EATER:
                    // While crawling an EATER goal leaves the output unchanged.
                    if (false == inputs[(int)EInput.CRAWL])
                    {
                        if (false == inputs[(int)EInput.EAT_STARTED])
                            output = EOutput.EAT_START;
                        else
                            output = EOutput.EAT_LOOP;
                    }
                    break;

                case Brain.EOutput.IDLER:

                    if (false == inputs[(int)EInput.CRAWL])
                        output = EOutput.IDLE;
                    else
                        output = EOutput.CRAWL_IDLE;
                    break;

                case Brain.EOutput.WANDER:
                case Brain.EOutput.RELOCATION_TO_EAT:
                case Brain.EOutput.RELOCATION_TO_PLAYER:
                case Brain.EOutput.RELOCATION_FROM_COLLISION:

                    // ROTATE is set by Locomotion when the target is 45 degrees or more off the
                    // forward direction.
                    if (true == inputs[(int)EInput.ROTATE])
                    {
                        if (false == inputs[(int)EInput.CRAWL])
                            output = EOutput.ROTATE;
                        else
                            output = EOutput.CRAWL_ROTATE;
                    }
                    else
                    {
                        if (false == inputs[(int)EInput.CRAWL])
                            output = EOutput.MOVE;
                        else
                            output = EOutput.CRAWL_MOVE;
                    }
                    break;
            }


        }
    };

    /// <summary>
    /// Chooses a goal. Priority runs death, attack (player both near and visible), eating,
    /// collision escape, heading to food, heading to the player, then a coin toss between wandering
    /// and idling.
    /// </summary>
    private class Brain
    {
        public enum EInput
        { VISIBLE_PLAYER
        , VISIBLE_EAT
        , NEAR_PLAYER
        , NEAR_EAT
        , FREE_EAT
        , CRAWL
        , DEATH
        , COLLISION
        , LENGTH_ENUM
        };

        public enum EOutput
        {IDLER
        , WANDER
        , RELOCATION_TO_EAT
        , RELOCATION_TO_PLAYER
        , RELOCATION_FROM_COLLISION
        , EATER
        , ATTAKER
        , DEADER
        };

        private SpinalCord spinalCord;
        private EOutput output;
        private bool[] inputs = new bool[(int)EInput.LENGTH_ENUM];

        public Brain(SpinalCord spinalCord_)
        {
            spinalCord = spinalCord_;
            for (int i = 0; i < inputs.Length; i++)
                inputs[i] = false;
            output = EOutput.IDLER;

            // Pushes the first goal down so SpinalCord starts in step with it.
            Reaction();
            spinalCord.BrainOutputChange(output);
        }

        /// <summary>
        /// Every call reruns Reaction. A call that reaches the random fallback rerolls WANDER
        /// against IDLER, which is why callers check GetInput before changing a value.
        /// </summary>
        public void InputChange(EInput input, bool state)
        {
            inputs[(int)input] = state;
            Reaction();
            spinalCord.BrainOutputChange(output);
        }

        public bool GetInput(EInput input)
        {
            return inputs[(int)input];
        }

        public EOutput Output()
        {
            return output;
        }

        private void Reaction()
        {

            EOutput priorOutput = output;
            if (true == inputs[(int)EInput.DEATH])
            {
                output = EOutput.DEADER;
                return;
            }

            if (true == inputs[(int)EInput.NEAR_PLAYER]
                && true == inputs[(int)EInput.VISIBLE_PLAYER])
            {
                output = EOutput.ATTAKER;
                return;
            }

            // Once EATER is chosen it holds while FREE_EAT is false, because this enemy's own
            // arrival makes the food look taken. Other enemies that arrive later see FREE_EAT
            // false and no prior EATER, so they do not eat.
            if (true == inputs[(int)EInput.NEAR_EAT]
                && true == inputs[(int)EInput.VISIBLE_EAT]
                && (true == inputs[(int)EInput.FREE_EAT] || EOutput.EATER == priorOutput)
                && false == inputs[(int)EInput.CRAWL])
            {
                output = EOutput.EATER;
                return;
            }

            if (true == inputs[(int)EInput.COLLISION])
            {

                output = EOutput.RELOCATION_FROM_COLLISION;
                return;
            }

            if (true == inputs[(int)EInput.VISIBLE_EAT]
                && true == inputs[(int)EInput.FREE_EAT]
                && false == inputs[(int)EInput.CRAWL])
            {
                output = EOutput.RELOCATION_TO_EAT;
                return;
            }

            if (true == inputs[(int)EInput.VISIBLE_PLAYER])
            {
                output = EOutput.RELOCATION_TO_PLAYER;
                return;
            }

            // Random.Range on ints excludes the upper bound, so this yields 0 or 1 with equal
            // odds.
            if (UnityEngine.Random.Range(0, 2) == 0)
                output = EOutput.WANDER;
            else
                output = EOutput.IDLER;


        }
    };

    /// <summary>
    /// Builds both state machines, rolls health, caches the player and links the enemy to the
    /// nearest Eat-tagged object. The mesh stays hidden until FixedUpdate finds the player within
    /// range.
    /// </summary>
    void Start()
    {
        spinalCord = new SpinalCord();
        brain = new Brain(spinalCord);

        // With minHealth 50 and maxHealth 100 a roll of 75 gives a crawl threshold of 25.
        currentMaxHealth = health = UnityEngine.Random.Range(minHealth, maxHealth);
        crawlModeHealth = health/crawlPartHealth;
        thisTransform = transform;
        player = GameObject.FindWithTag("Player");
        playerTransform = player.transform;

        
        GameObject[] eats = GameObject.FindGameObjectsWithTag("Eat");        

        // With no Eat objects eatTransform stays null, and CheckChange and Locomotion skip every
        // food step.
        float minDistance = 1000000;
        GameObject nearestEat=null;
        foreach (GameObject eat in eats)
        {
            float curDistance = Vector3.Distance(eat.transform.position, thisTransform.position);
            if(minDistance>curDistance){
                minDistance=curDistance;
                nearestEat=eat;
            }
        }

        if(null!=nearestEat)
        {
            eatTransform=nearestEat.transform;
            // The counter on that child is shared by every enemy linked to this food and counts
            // the enemies inside its trigger.
            eatScript = eatTransform.FindChild("Eat Trigger").GetComponent<CountObjectsScript>();
        }

        thisAnimation=GetComponentInChildren<Animation>();
        
        if (!thisAnimation)
            Debug.Log(
                "The character you would like to control doesn't have animations. Moving her might look weird.");

    
        skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        skinnedMeshRenderer.enabled=false;        
    }

    /// <summary>
    /// Called by the spawner with the spawn point and wander radius. Each state gets a random clip
    /// from its array. The attack index also picks attackPoints, and the walk index also picks
    /// widthSteps.
    /// </summary>
    public void Init(Transform spawnTransform_, float radius)
    {
        spawnTransform=spawnTransform_;
        wanderRadius=radius;

        NewVirtualPurpose();

        thisAnimation=GetComponentInChildren<Animation>();


        currentAnimations[(int)SpinalCord.EOutput.IDLE] = idlesAnimation[Random.Range(0,idlesAnimation.Length)];
        int newAnimationIndex = Random.Range(0,attacksAnimation.Length);
        currentAnimations[(int)SpinalCord.EOutput.ATTACK] = attacksAnimation[newAnimationIndex];
        attackPoint = attackPoints[newAnimationIndex];
        currentAnimations[(int)SpinalCord.EOutput.HIT_REACTION] = hitReactionsAnimation[Random.Range(0,hitReactionsAnimation.Length)];
        currentAnimations[(int)SpinalCord.EOutput.DEATH] = deathsAnimation[Random.Range(0,deathsAnimation.Length)];
        currentAnimations[(int)SpinalCord.EOutput.ROTATE] = rotatesAnimation[Random.Range(0,rotatesAnimation.Length)];
        currentAnimations[(int)SpinalCord.EOutput.EAT_START] = eatAnimations[0];
        currentAnimations[(int)SpinalCord.EOutput.EAT_LOOP] = eatAnimations[1];
        currentAnimations[(int)SpinalCord.EOutput.EAT_END] = eatAnimations[2];
        currentAnimations[(int)SpinalCord.EOutput.FALL] = fallAnimation;
        currentAnimations[(int)SpinalCord.EOutput.CRAWL_IDLE] = crawlAnimations[0];
        currentAnimations[(int)SpinalCord.EOutput.CRAWL_ROTATE] = crawlAnimations[1];
        currentAnimations[(int)SpinalCord.EOutput.CRAWL_ATTACK] = crawlAnimations[2];
        currentAnimations[(int)SpinalCord.EOutput.CRAWL_DEATH] = crawlAnimations[3];
        currentAnimations[(int)SpinalCord.EOutput.CRAWL_MOVE] = crawlAnimations[1];

        newAnimationIndex = Random.Range(0,walksAnimation.Length);
        currentAnimations[(int)SpinalCord.EOutput.MOVE] = walksAnimation[newAnimationIndex];        
        // A step width of 1.2 and a clip length of 0.8 s give a speed of 1.5 units per second.
        velocity=widthSteps[newAnimationIndex]/walksAnimation[newAnimationIndex].length;

        currentAnimationName=currentAnimations[(int)SpinalCord.EOutput.IDLE].name;


        // The coroutine touches spinalCord only after its first wait.
        StartCoroutine(SpinalCordCoroutine());
    }

    private void NewVirtualPurpose()
    {
        // Spawn x of 10 and a radius of 4 give a target x between 6 and 14.
        virtualPurpose = new Vector3(Random.Range(spawnTransform.position.x - wanderRadius, spawnTransform.position.x + wanderRadius)
            , spawnTransform.position.y
            , Random.Range(spawnTransform.position.z - wanderRadius, spawnTransform.position.z + wanderRadius));
    }

    /// <summary>
    /// Beyond maxRenderingDistance no inputs change and no steering happens. The body sleeps, and
    /// past destroyDistance the enemy is removed.
    /// </summary>
    void FixedUpdate()
    {
        float distance = Vector3.Distance(playerTransform.position, thisTransform.position);

        if (distance < maxRenderingDistance)
        {         
            skinnedMeshRenderer.enabled=true;        
            
            CheckChange(distance);

            Locomotion();            

            thisAnimation.CrossFade(currentAnimationName);

        }
        else
        {
            skinnedMeshRenderer.enabled=false;
            rigidbody.Sleep();
            if (distance > destroyDistance)
            {
                EnemyDestroy();
                return;
            }
        }
    }
    
    /// <summary>
    /// Turns distances and the food counter into brain inputs, changing an input only when its
    /// value differs. A distance exactly equal to distanceVisible leaves the previous value.
    /// </summary>
    private void CheckChange(float distance)
    {
        if (eatTransform != null)
        {
            float distanceEat = Vector3.Distance(eatTransform.position, thisTransform.position);

            // The food counts as free only while no enemy is inside its trigger.
            if (0 == eatScript.Get() && false == brain.GetInput(Brain.EInput.FREE_EAT))
                brain.InputChange(Brain.EInput.FREE_EAT, true);

            if (0 != eatScript.Get() && true == brain.GetInput(Brain.EInput.FREE_EAT))
                brain.InputChange(Brain.EInput.FREE_EAT, false);

            if (distanceEat < distanceVisible && false == brain.GetInput(Brain.EInput.VISIBLE_EAT))
                brain.InputChange(Brain.EInput.VISIBLE_EAT, true);

            if (distanceEat > distanceVisible && true == brain.GetInput(Brain.EInput.VISIBLE_EAT))
                brain.InputChange(Brain.EInput.VISIBLE_EAT, false);
        }

        if (distance < distanceVisible && false == brain.GetInput(Brain.EInput.VISIBLE_PLAYER))
            brain.InputChange(Brain.EInput.VISIBLE_PLAYER, true);

        if (distance > distanceVisible && true == brain.GetInput(Brain.EInput.VISIBLE_PLAYER))
            brain.InputChange(Brain.EInput.VISIBLE_PLAYER, false);       
    }


    /// <summary>
    /// Waits for the current clip to finish, then switches to the clip of the current SpinalCord
    /// state and applies timed effects.
    /// </summary>
    IEnumerator SpinalCordCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(thisAnimation[currentAnimationName].length);

            // In RAG_DOLL the clip stays the death clip, even where an input change moved DEATH on
            // to RAG_DOLL before this clip end.
            if(SpinalCord.EOutput.RAG_DOLL!=spinalCord.Output())
            {
                currentAnimationName=currentAnimations[(int)spinalCord.Output()].name;

                // Starts one damage timer per attack cycle.
                if(SpinalCord.EOutput.ATTACK==spinalCord.Output()
                    ||SpinalCord.EOutput.CRAWL_ATTACK == spinalCord.Output())
                    StartCoroutine(PlayerHit());

                // Setting EAT_STARTED moves the next reaction from EAT_START to EAT_LOOP. Clearing
                // it after EAT_END lets SpinalCord return to the goal's state.
                if (SpinalCord.EOutput.EAT_START == spinalCord.Output())
                    spinalCord.InputChange(SpinalCord.EInput.EAT_STARTED, true);
                else
                    if (Brain.EOutput.EATER != brain.Output() 
                        && true == spinalCord.GetInput(SpinalCord.EInput.EAT_STARTED))
                        spinalCord.InputChange(SpinalCord.EInput.EAT_STARTED, false);
            }
            else
                currentAnimationName=currentAnimations[(int)SpinalCord.EOutput.DEATH].name;

            // Обработка временной реакции.
            // It comes after the clip is picked, so a hit reaction or fall plays its clip a cycle.
            switch (spinalCord.Output())
            {
                case SpinalCord.EOutput.HIT_REACTION:
                    // On a bumper each cycle applies another 50 damage and keeps the hit reaction
                    // going. Otherwise HIT clears and the next cycle resumes normal states.
                    if (onBumper)
                        Hit();
                    else
                        spinalCord.InputChange(SpinalCord.EInput.HIT, false);
                    break;
                case SpinalCord.EOutput.FALL:
                    // Setting CRAWL on both layers blocks eating in Brain and switches SpinalCord
                    // to crawl states.
                    brain.InputChange(Brain.EInput.CRAWL, true);
                    spinalCord.InputChange(SpinalCord.EInput.CRAWL, true);
                    // Crawl speed uses the last step width and the crawl move clip.
                    velocity = widthSteps[widthSteps.Length-1] / crawlAnimations[1].length;
                    attackPoint=attackPoints[attackPoints.Length-1];
                    break;

            }



        }
    }

    /// <summary>
    /// Waits until the strike moment in the attack clip before taking health from the player.
    /// </summary>
    IEnumerator PlayerHit()
    {        
        yield return new WaitForSeconds(attackPoint);
        CarSS.Health -= Random.Range(minHitHealthPlayer, maxHitHealthPlayer);
    }

    void EnemyDestroy()
    {
        Destroy(this.gameObject);
    }


    /// <summary>
    /// Plays the clip from a temporary object that is destroyed after the clip's length.
    /// </summary>
    AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume)
    {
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


    void OnTriggerEnter(Collider other)
    {       
        // Touching the player's main trigger marks the player near, starts a hit reaction and
        // applies damage at once.
        if ("Main Trigger" == other.gameObject.name)
        {
            brain.InputChange(Brain.EInput.NEAR_PLAYER, true);
            spinalCord.InputChange(SpinalCord.EInput.HIT, true);
            Hit();
        }

        if ("Bumper Trigger" == other.gameObject.name)
        {
            onBumper = true;
        }

        if ("Eat Trigger" == other.gameObject.name)
        {           
            // The counter goes up before NEAR_EAT is set. FREE_EAT still holds its value from the
            // last CheckChange, so the first enemy at a free food becomes EATER.
            eatScript.Inc();
            brain.InputChange(Brain.EInput.NEAR_EAT, true);
        }
    }

     void OnTriggerExit(Collider other)
    {
        if ("Main Trigger" == other.gameObject.name)
        {
            brain.InputChange(Brain.EInput.NEAR_PLAYER, false);
        }

        if ("Bumper Trigger" == other.gameObject.name)
        {
            onBumper = false;
        }

        if ("Eat Trigger" == other.gameObject.name)
        {
           eatScript.Dec();
           brain.InputChange(Brain.EInput.NEAR_EAT, false);
        }
    }

    /// <summary>
    /// Away from a bumper the damage is energy over hitConstant: a relative speed of 20 with a mass
    /// of 1000 gives 200000 / 10000 = 20.
    /// </summary>
    void Hit()
    {
        if (!onBumper)
        {
            health -= energy / hitConstant;
            spinalCord.InputChange(SpinalCord.EInput.HIT, false);
        }
        else      
            health -= 50;
        

        // At zero health this also sets FALL, but DEATH takes priority in SpinalCord.
        if (health <= crawlModeHealth)
        {        
                spinalCord.InputChange(SpinalCord.EInput.FALL, true);
        }

        if (health <= 0)
        {
            brain.InputChange(Brain.EInput.DEATH, true);
            spinalCord.InputChange(SpinalCord.EInput.DEATH, true);           
            PlayAudioClip(
                aDeath,
                thisTransform.position,
                1);           
        }
        
        // Blood spawns on every hit, fatal or not.
        Instantiate(BloodPrefab, thisTransform.position, thisTransform.rotation);        
    }

     void OnCollisionEnter(Collision collision)
     {
         // Half of mass times speed squared, always using the player's mass, for any collision
         // including terrain.
         energy = collision.relativeVelocity.magnitude * collision.relativeVelocity.magnitude * player.rigidbody.mass/2;

         // Any non-terrain contact makes Brain choose RELOCATION_FROM_COLLISION unless a higher
         // priority holds.
         if (collision.gameObject.name != "terrain")
         {
             brain.InputChange(Brain.EInput.COLLISION, true);
         }
     }

    void OnCollisionExit(Collision collision)
    {       
        if (collision.gameObject.name != "terrain")
        {
            
            brain.InputChange(Brain.EInput.COLLISION, false);
        }
     }

     /// <summary>
     /// Unsigned angle from 0 to 180 degrees, with no left or right.
     /// </summary>
     private float AngleTo(Vector3 position)
     {
         Vector3 newDirection = (position - thisTransform.position).normalized;

         return Vector3.Angle(thisTransform.forward, newDirection);
     }    

     /// <summary>
     /// Turns about turnSpeed degrees per second: at 90 deg/s and a 0.02 s step the fraction is 1.8
     /// / 30 = 0.06 for a 30 degree gap. Within one step's turn it does not rotate.
     /// </summary>
     private void RotateTo(Vector3 position, float angle)
     {
         float frameTurnSpeed = turnSpeed * Time.deltaTime;         
         Quaternion targetRotation = Quaternion.LookRotation(position - thisTransform.position);
         // Zeroing x and z keeps only the yaw of the look rotation, so the body turns only about
         // the vertical axis.
         targetRotation.x = 0;
         targetRotation.z = 0;
         if (frameTurnSpeed < angle)
             thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, frameTurnSpeed / angle);
     }

    void Locomotion()
    {
        //Угол до цели. Обязательно проинициализировать для краша "энки" бежит от цели, которой не существует.
        float angleVal=0;

        switch (brain.Output())
        { 
            case Brain.EOutput.RELOCATION_FROM_COLLISION:
                //После удара об точку спавна, постоянно смотрит на него. Столкновение продолжается 
                //и энка не двигается. Выбранные координаты для точки вращения благоприятны.
                //Но разграничить столкновения на разные игровые объекты отказались из-за:
                //свойства рейкаста - не видит нужные объекты.
                //доп. движения объекта коллайдера для рейкаста.
                    //текущая модель гуано-ки возможно затормозит.
                if (spinalCord.Output() == SpinalCord.EOutput.ROTATE || spinalCord.Output() == SpinalCord.EOutput.CRAWL_ROTATE)
                    NewVirtualPurpose();
                angleVal = AngleTo(virtualPurpose);
                RotateTo(virtualPurpose, angleVal);
                break;

            case Brain.EOutput.WANDER:
                // Within half a unit of the wander target a new one is picked.
                if (Vector3.Distance(virtualPurpose, thisTransform.position) < 0.5)
                {
                    NewVirtualPurpose();
                }
                angleVal = AngleTo(virtualPurpose);
                RotateTo(virtualPurpose, angleVal);
                break;

            case Brain.EOutput.RELOCATION_TO_EAT:
            case Brain.EOutput.EATER:
                if (eatTransform != null)
                {
                    // EATER keeps facing the food but does not move, since its SpinalCord state is
                    // an eat state.
                    angleVal = AngleTo(eatTransform.position);
                    RotateTo(eatTransform.position, angleVal);
                }
                break;

            case Brain.EOutput.RELOCATION_TO_PLAYER:
            case Brain.EOutput.ATTAKER:
                angleVal = AngleTo(playerTransform.position);
                RotateTo(playerTransform.position, angleVal);
                break;
        }



        // Only moving and rotating states drive the body. Under 45 degrees it walks forward and
        // clears ROTATE; otherwise it stops and sets ROTATE. At 60 degrees it stops and turns, and
        // once the gap is 40 degrees it walks again.
        if (spinalCord.Output() == SpinalCord.EOutput.MOVE || spinalCord.Output() == SpinalCord.EOutput.ROTATE
            || spinalCord.Output() == SpinalCord.EOutput.CRAWL_MOVE || spinalCord.Output() == SpinalCord.EOutput.CRAWL_ROTATE)
        {
            if (angleVal < 45)
            {              
                rigidbody.velocity = thisTransform.forward * velocity;
                if(true==spinalCord.GetInput(SpinalCord.EInput.ROTATE))
                    spinalCord.InputChange(SpinalCord.EInput.ROTATE, false);
            }
            else
            {
                rigidbody.velocity = new Vector3(0, 0, 0);
                if (false == spinalCord.GetInput(SpinalCord.EInput.ROTATE))
                    spinalCord.InputChange(SpinalCord.EInput.ROTATE, true);
            }
        }
    }

}
