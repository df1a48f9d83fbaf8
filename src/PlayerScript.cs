/*
 * Drives the player ship. Each frame it reads touch or axis and button input, fires all weapons
 * that are ready, handles pause and next-song requests, and clamps the ship inside the camera
 * view. FixedUpdate turns the stored movement into a capped velocity. Awake wires the health,
 * weapon and score components, picks a random player skin and applies the difficulty settings.
 * Weapon power rises on bonus pickups and changes by a configured amount on each hit, and both
 * paths go through UpdateWeaponWithPower so the level stays clamped. When the object is destroyed
 * with no hp left, it starts the game over with the final score.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Fenrirex.Shmupfest
{
    public class PlayerScript : MonoBehaviour
    {
        /// <summary>
        /// Units per second for each axis at full input; with inputX 1 the horizontal velocity
        /// becomes 25.
        /// </summary>
        public Vector2 speed = new Vector2(25, 25);
        /// <summary>
        /// Upper bound applied in FixedUpdate; with the defaults equal to speed, it only matters if
        /// speed is raised above it.
        /// </summary>
        public Vector2 maxSpeed = new Vector2(25, 25);

        public int maxPowerLevel = 6;
        public GameObject pauseObject;

        // 2 - Store the movement and the component
        private Vector2 movement;

        [HideInInspector]
        public HealthScript health;
        [HideInInspector]
        public WeaponScript[] weapons;
        [HideInInspector]
        public Animator animator;
        [HideInInspector]
        public ScoreScript score;

        private bool isPaused;

        /// <summary>
        /// Power starts at 1 and UpdateWeaponWithPower keeps it between 1 and maxPowerLevel.
        /// </summary>
        private int powerLevel = 1;

        /// <summary>
        /// Static, so the first PlayerScript to wake sets it and later instances keep that
        /// reference.
        /// </summary>
        public static LogicalScrollingScript Scrolling { get; private set; }

        void Awake()
        {
            // 2 - Store the reference to the healthScript
            health = GetComponent<HealthScript>();
            if (health == null)
            {
                Debug.LogError("Missing HealthScript");
            }
            // Hits from HealthScript route to PlayerDamaged for sound, lives display and power
            // loss.
            health.Damaged += PlayerDamaged;

            // Retrieve the weapon only once
            weapons = GetComponentsInChildren<WeaponScript>();

            score = GetComponent<ScoreScript>();

            // Retrieve scrolling logic script
            if (Scrolling == null)
            {
                // OnDestroy calls Stop on this reference when the player dies.
                Scrolling = GetComponent<LogicalScrollingScript>();
            }

            animator = GetComponent<Animator>();

            //Sets the sprite to a random skin
            SpriteRenderer render = GetComponentInChildren<SpriteRenderer>();
            Dictionary<SpriteType, List<SpriteDefinition>> spriteDatabase = SpriteDefinition.LoadSpritesFromResources();
            List<SpriteDefinition> candidates = spriteDatabase[SpriteType.Player];
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to Count
            // - 1 can be picked.
            SpriteDefinition skin = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            render.sprite = skin.sprite;

            powerLevel = 1;
            UpdateWeaponWithPower();

            //Pause first
            if (pauseObject != null)
                pauseObject.SetActive(false);

            Debug.Log("CURRENT DIFFICULTY: " + Configuration.Parameters.name);
            // Starting lives come from the active difficulty, and Start shows this value in the
            // lives display.
            health.hp = (Configuration.Parameters.playerHp);


            var manager = GameObject.FindObjectOfType<global::Fenrirex.BulletML.BulletManagerScript>();
            // Passes the same difficulty to the bullet pattern manager when one is in the scene.
            if (manager != null)
                manager.gameDifficulty = Configuration.Parameters.gameDifficulty;
        }
        void Start()
        {
            GUIScript.SetLives(health.hp);
            GUIScript.SetScore(0);
            // The highscore display starts at the best stored score; ScoreScript raises it once
            // the run beats it.
            GUIScript.SetHighscore(Highscores.Best);
        }
        void Update()
        {

            // 3 - Retrieve axis information
            float inputX = 0;
            float inputY = 0;

            bool useMouse = false;
            bool pause = false;
            bool next = false;

            Vector2 movementDir = Vector2.zero;
            // An axis only counts when the direction's component exceeds 0.1, which stops jitter
            // near the ship's own position.
            float leniency = 0.1f;

            if (Input.touchCount > 0)
            {
                // Any touch also means firing, because useMouse later becomes the shoot flag.
                useMouse = true;

                Touch touch = Input.GetTouch(0);
                // Unit vector from the ship to the first touch point in world space.
                var v3 = Vector3.Normalize(Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0)) - this.transform.position);
                movementDir = v3;

                if (Mathf.Abs(movementDir.x) > leniency)
                    inputX = Mathf.Sign(movementDir.x);

                if (Mathf.Abs(movementDir.y) > leniency)
                    inputY = Mathf.Sign(movementDir.y);

            }
            else
            {
                // Keyboard and gamepad axes give values between -1 and 1, so analog sticks allow
                // partial speed.
                inputX = Input.GetAxis("Horizontal");
                inputY = Input.GetAxis("Vertical");


                useMouse = false;
                movementDir = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
                // Either fire button sets the shoot flag.
                useMouse = Input.GetButton("Fire1");
                useMouse |= Input.GetButton("Fire2");
                pause = Input.GetButtonDown("Pause");

                next |= Input.GetKeyDown(KeyCode.Backspace);

                // The same two button numbers are checked on joysticks one to four so any pad can
                // skip to the next song.
                next |= (Input.GetKeyDown(KeyCode.Joystick1Button6) || Input.GetKeyDown(KeyCode.Joystick1Button10));
                next |= (Input.GetKeyDown(KeyCode.Joystick2Button6) || Input.GetKeyDown(KeyCode.Joystick2Button10));
                next |= (Input.GetKeyDown(KeyCode.Joystick3Button6) || Input.GetKeyDown(KeyCode.Joystick3Button10));
                next |= (Input.GetKeyDown(KeyCode.Joystick4Button6) || Input.GetKeyDown(KeyCode.Joystick4Button10));
            }

            if (next)
            {
                var m = FindObjectOfType<Musics>();
                if (m != null)
                {
                    m.NextSong();
                }
            }

            // Only stored here; FixedUpdate applies it to the rigidbody.
            movement = new Vector2(speed.x * inputX, speed.y * inputY);

            bool shoot = useMouse;

            // 5 - Shooting
            //Fire every available weapon
            if (shoot)
            {
                bool soundPlayed= false;

                foreach (var weapon in weapons)
                {
                    if (weapon != null && weapon.CanAttack == true)
                    {
                        weapon.Attack();

                        // The shot sound plays once per frame however many weapons fire, while the
                        // shoot trigger is set for each weapon that fires.
                        if (!soundPlayed) {
                            soundPlayed = true;
                            SoundsBank.PlaySound("player_shot");
                        }

                        animator.SetTrigger("shoot");
                    }
                }
            }


            if (pause)
            {
                Pause();
            }

            //Clamp playter position on screen

            var distance = ((this.transform.position - Camera.main.transform.position).z);
            // The distance along z from camera to ship lets the viewport corners map to world
            // points at the ship's depth.
            var leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, distance)).x;
            var rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, distance)).x;
            // Viewport y 0 is the bottom edge and y 1 the top, so topBorder holds the lower limit
            // and bottomBorder the upper, matching the Clamp argument order.
            var topBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, distance)).y;
            var bottomBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, distance)).y;

            this.transform.position = new Vector3(
                Mathf.Clamp(this.transform.position.x, leftBorder, rightBorder),
                Mathf.Clamp(this.transform.position.y, topBorder, bottomBorder),
                this.transform.position.z
            );

            // Keeps the animation in step with the invincibility window of HealthScript.
            animator.SetBool("invincible", health.IsInvincible);
        }

        void FixedUpdate()
        {
            // 7 - Move the game object
            rigidbody2D.velocity = movement;

            // Clamps each axis separately, so diagonal movement can reach the maximum on both axes
            // at once.
            rigidbody2D.velocity = new Vector2(
                Mathf.Clamp(rigidbody2D.velocity.x, -maxSpeed.x, maxSpeed.x),
                Mathf.Clamp(rigidbody2D.velocity.y, -maxSpeed.y, maxSpeed.y)
            );
        }

        void Pause()
        {
            // The same input toggles pause on and off; Update keeps running while time is stopped,
            // so the pause input is still read.
            isPaused = !isPaused;

            if (pauseObject != null)
            {
                    pauseObject.SetActive(isPaused);

                Vector2 v;
                v = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0));

                pauseObject.transform.position = v;
            }

            if (isPaused)
            {
                // A time scale of zero stops physics steps and scaled time until the next toggle
                // sets it back to 1.
                Time.timeScale = 0;

                var player = FindObjectOfType<Musics>();
                if (player != null)
                    player.Pause();
            }
            else
            {
                Time.timeScale = 1;

                var player = FindObjectOfType<Musics>();
                if (player != null)
                    player.Resume();
            }
        }

        void PlayerDamaged(int obj)
        {
            SoundsBank.PlaySound("player_hurt");

            GUIScript.SetLives(health.hp);
            CameraShaker.ShakeCamera(0.5f, .6f);
            FlashPlayer();

            //Power Loss ?
            powerLevel += Configuration.Parameters.powerLossOnHit;
            // The configured amount is added to the power level, so a negative value lowers it;
            // the clamp then keeps it at least 1.
            UpdateWeaponWithPower();
        }

        // Game over when player is dead
        void OnDestroy()
        {
            // Only a death ends the game; a destroy with hp left, for example on scene unload,
            // does nothing here.
            if (health.hp <= 0)
            {
                GUIScript.SetLives(health.hp);

                // Game Over.
                Scrolling.Stop();

                var sc = score.Value;

                GameObject g = new GameObject("Game Over");
                g.AddComponent<GameOverScript>();

                GameOverScript go = g.GetComponent<GameOverScript>();
                // The score is read before effects are spawned and handed to a new game over
                // object.
                go.Score = sc;

                CameraShaker.ShakeCamera(1, .6f);
                FlashPlayer();
                SpecialEffectsBank.MakeEffect("explosion2", transform.position);
                SoundsBank.PlaySound("player_explosion");
            }
        }

        void OnTriggerEnter2D(Collider2D otherCollider)
        {
            var bonus = otherCollider.GetComponent<BonusScript>();
            if (bonus != null)
            {
                bonus.Picked(this);

                //Play special fx 
                var boni = SpecialEffectsBank.MakeEffect("bonus", transform.position);
                // Parenting keeps the pickup effect on the ship as it moves.
                boni.transform.parent = this.transform;

                // PowerUp !
                powerLevel += 1;
                // One level per bonus, capped at maxPowerLevel by the clamp.
                UpdateWeaponWithPower();
            }
        }

        void UpdateWeaponWithPower()
        {
            // Every change of power passes through here, so weapons always receive a level from 1
            // to maxPowerLevel.
            powerLevel = Mathf.Clamp(powerLevel, 1, maxPowerLevel);

            foreach (var w in weapons)
            {
                //Will be 1 based
                w.SetPowerLevel(powerLevel);
            }
        }

        void FlashPlayer() {

            // A white flash followed by two random colors.
            ScreenFlashs.Flash(0.4f, 0.02f, new Color[] { Color.white, RandomEx.GetColor(), RandomEx.GetColor() });
        }

        public int WeaponPowerLevel
        {
            get
            {
                return powerLevel;
            }
        }

        public bool HasMaxPower
        {
            get
            {
                // Equality is enough because the clamp never lets powerLevel exceed maxPowerLevel.
                return powerLevel == maxPowerLevel;
            }
        }
    }
}
