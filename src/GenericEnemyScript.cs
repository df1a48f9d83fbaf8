using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Shmupfest {
  /// <summary>
  /// Enemy and boss generic class.
  /// </summary>
  /// 
  /// This class defines common behaviour for enemies. Intended to be abstract,
  /// it's build on the Template pattern.
  [RequireComponent(typeof(BulletSourceScript))]
  [RequireComponent(typeof(HealthScript))]
  public abstract class GenericEnemyScript : MonoBehaviour {
    /// <summary>
    /// Sprite definition of the enemy.
    /// </summary>
    public SpriteDefinition definition = null;
    /// <summary>
    /// If true, shooting is enabled when the enemy spawns.
    /// </summary>
    public bool enableShootingOnSpawn;
    
    /// <summary>
    /// Health component.
    /// </summary>
    protected HealthScript health;
    /// <summary>
    /// Component in charge of shooting.
    /// </summary>
    protected BulletSourceScript bulletMl;
    /// <summary>
    /// Sprite components
    /// </summary>
    protected SpriteRenderer[] sprites;
    protected bool hasSpawn;
    protected bool wasOnScreen;
    protected bool isOnScreen;

    protected Vector3 cameraSize;

    protected abstract void AwakeMe();
    protected abstract void UpdateSpawned();

    private void Awake() {
      health = GetComponent<HealthScript>();
      health.Damaged += Damaged;
      health.Destroyed += Destroyed;

      sprites = GetComponentsInChildren<SpriteRenderer>();
      bulletMl = GetComponent<BulletSourceScript>();
      // Shooting stays off from Awake until spawn, and Start also disables the collider.
      bulletMl.enabled = false;
      
      AwakeMe();
    }

    private void Start() {
      hasSpawn = false;
      isOnScreen = false; wasOnScreen = false;

      // A placeholder definition keeps code that reads definition.type from meeting null.
      if (definition == null) {
        Debug.LogWarning(this+" missing Sprite Definition");
        definition = new SpriteDefinition() {
          name = "noname"
        };
      }
      DisableMe();

      // This is the view's width and height in world units, from the bottom-left to the top-right
      // viewport corner.
      cameraSize = Camera.main.ViewportToWorldPoint(new Vector3(1,1))-Camera.main.ViewportToWorldPoint(new Vector3(0,0));
    }

    protected virtual void Damaged(int dmgCount) {
      if (health.hp > 0) {
        SoundsBank.PlaySound("enemy_hurt");
      }
    }

    protected virtual void Destroyed(HealthScript health) {
      // destroy with a small delay
      Destroy(gameObject, 0.05f);
    }

    private void Update() {
      if (!hasSpawn) {
        // This local shadows the field. Without a Scrolling instance, the enemy spawns on its
        // first Update.
        var isOnScreen = true;
        if (PlayerScript.Scrolling != null) {
          isOnScreen = PlayerScript.Scrolling.Trigger.Contains(transform.position);
        }
        if (isOnScreen) {
          Spawn(true);
        }
      } else {
        // The enemy counts as on screen only while every sprite is visible. wasOnScreen latches
        // true and is never reset.
        isOnScreen = true;

        foreach(var sprite in sprites) {
          isOnScreen &= sprite.IsVisibleFrom(Camera.main);
        }

        if (isOnScreen && !wasOnScreen) {
          wasOnScreen = true;
        }

        UpdateSpawned();
      }
    }

    /// <summary>
    /// Overrides must call this, so hasSpawn is set and Update switches to UpdateSpawned.
    /// </summary>
    public virtual void Spawn(bool spread) {
      hasSpawn = true;
      EnableMe();
    }

    protected virtual void DisableMe() {
      collider2D.enabled = false;
      bulletMl.enabled = false;
    }

    protected virtual void EnableMe() {
      collider2D.enabled = true;
      // The collider is always re-enabled, but shooting only if enableShootingOnSpawn is set.
      bulletMl.enabled = enableShootingOnSpawn;
    }

    /// <summary>
    /// Returns the Has Spawned property
    /// </summary>
    public bool HasSpawned {
      get {
        return hasSpawn;
      }
    }

    /// <summary>
    /// Gets the Health Component
    /// </summary>
    public HealthScript Health {
      get {
        return health;
      }
    }
  }
}
