using UnityEngine;

namespace Fenrirex.Shmupfest {
  /// <summary>
  /// Bonus logic.
  /// </summary>
  public class BonusScript : MonoBehaviour {
    /// <summary>
    /// When colliding with a wall, will it bounce back?
    /// </summary>
    public bool bounceOnScreenBounds;
    /// <summary>
    /// Time a bonus lasts on the screen before it self destructs.
    /// </summary>
    public float timeToLive = 5.0f;
    /// <summary>
    /// Speed when bouncing on a wall.
    /// </summary>
    public Vector2 randomMoveSpeed = Vector2.zero;
    private SpriteRenderer sprite;

    private void Start() {
      sprite = GetComponent<SpriteRenderer>();
      // Whether or not it is picked, the bonus explodes and is destroyed after timeToLive seconds.
      // Picked destroys it sooner.
      StartCoroutine(Timer.Start(timeToLive, () => {
        SpecialEffectsBank.MakeEffect("explosion1", transform.position);
        Destroy(gameObject);
      }));
    }

    // Update is called once per frame
    private void Update () {
      // A bonus that does not bounce is removed as soon as its sprite is no longer seen by the
      // main camera.
      if(!bounceOnScreenBounds) {
        if(!sprite.IsVisibleFrom(Camera.main)) {
          Destroy(gameObject);
        }
      } else {
        // The move is randomMoveSpeed once per frame, so the speed is in world units per frame,
        // not per second.
        transform.Translate(randomMoveSpeed);
        // The view corners are projected at the bonus's own depth, so the borders are measured on
        // its plane.
        float distance = (transform.position- Camera.main.transform.position).z;
        
        float leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0.0f,0.0f,distance)).x;
        float rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1,0,distance)).x;
        float bottomBorder = Camera.main.ViewportToWorldPoint(new Vector3(0.0f,0.0f,distance)).y;
        float topBorder = Camera.main.ViewportToWorldPoint(new Vector3(0,1,distance)).y;
		
        // screen border collision detection and response
        if(transform.position.x < leftBorder) {
          // The speed component flips and the bonus is clamped onto the border, so it cannot stay
          // outside on the next frame.
          randomMoveSpeed.x = -randomMoveSpeed.x;
          transform.position = new Vector3(leftBorder, transform.position.y, transform.position.z); // penetration walk back
        } else if(transform.position.x > rightBorder) {
          randomMoveSpeed.x = -randomMoveSpeed.x;
          transform.position = new Vector3(rightBorder, transform.position.y, transform.position.z); // penetration walk back
        }
        if(bottomBorder > transform.position.y) {
          randomMoveSpeed.y = -randomMoveSpeed.y;
          transform.position = new Vector3(transform.position.x, bottomBorder, transform.position.z); // penetration walk back
        } else if (topBorder < transform.position.y) {
          randomMoveSpeed.y = -randomMoveSpeed.y;
          transform.position = new Vector3(transform.position.x, topBorder, transform.position.z); // penetration walk back
        }
      }
    }

    /// <summary>
    /// Called when player touched the bonus.
    /// </summary>
    /// <param name="player">Player.</param>
    public void Picked(PlayerScript player) {
      var onDeath = GetComponent<ScoreOnDeathScript>();
      if (onDeath != null) {
        // The player earns ten points instead of one when already at maximum power.
        onDeath.ConsumePoints(player.HasMaxPower ? 10 : 1, Color.yellow);
      }
      SoundsBank.PlaySound("bonus");
      Destroy(gameObject);
    }
  }
}
