/*
 * Makes a falling Rigidbody2D bounce off a fixed ground height, read from the BounceGround object,
 * and damps its velocity on each bounce until it rests. Update runs the ground test only while the
 * object is within 15 units horizontally of CameraPivot. The test first lifts an object that has
 * sunk below ground back onto it. checkVelocity then either reverses and scales the velocity or,
 * once the damped vertical speed drops under 1, turns off gravity and stops the object on the
 * ground.
 */
using UnityEngine;

public class BounceWithGroundEffect : MonoBehaviour {
  public bool setSoundOnGround;

  /// <summary>
  /// Factor applied to both velocity components on each bounce, e.g. a fall at -10 leaves the
  /// ground at +3 with 0.3.
  /// </summary>
  public float decayVelocity = 0.3f;     // 衰退度

  private Transform bounceGround;
  private Rigidbody2D objectRigidby2D;

  private Transform cmera;
  // Use this for initialization
  void Start () {
    bounceGround = GameObject.Find( "BounceGround" ).transform;
    objectRigidby2D = GetComponent<Rigidbody2D>();
    cmera = GameObject.Find( "CameraPivot" ).transform;
  }
  
  // Update is called once per frame
  void Update () {
    if( Mathf.Abs( this.transform.position.x - cmera.position.x ) <= 15 ) {
      raycasDistanceTest();
    }
  }

  public void raycasDistanceTest() {
    if( objectRigidby2D == null ) {
      return;
    }

    // Rising objects are skipped, so a bounce that has just sent the object upward is not
    // processed again on the next frames.
    if( objectRigidby2D.velocity.y > 0 ) {
      return;
    }

    if( this.transform.position.y < bounceGround.position.y ) {
      this.transform.position = new Vector3( this.transform.position.x, bounceGround.position.y, this.transform.position.z );
      checkVelocity();
    }
    Vector2 objectMoveDirection = objectRigidby2D.velocity * Time.deltaTime;              // 該物件的平常移動方向與距離
    // 該物件的平常移動方向與距離是否會撞地
    Vector2 between = new Vector2( this.transform.position.x, this.transform.position.y ) - new Vector2( this.transform.position.x, objectMoveDirection.y ) - new Vector2( this.transform.position.x, bounceGround.position.y );
    if( Mathf.Abs( between.y ) < 0.05 ) {
      checkVelocity(); // 撞到回彈
    }
  }

  private void checkVelocity() {
    float velocityX = objectRigidby2D.velocity.x * decayVelocity;
    float velocityY = objectRigidby2D.velocity.y * decayVelocity;

    // With decay 0.3, any impact slower than about 3.33 is damped below 1; the object is then
    // pinned to the ground height with gravity off, ending all bouncing.
    if( Mathf.Abs( velocityY ) < 1 ) {
      objectRigidby2D.gravityScale = 0;
      objectRigidby2D.velocity = new Vector2( 0, 0 );
      this.transform.position = new Vector3( this.transform.position.x, bounceGround.position.y, this.transform.position.z );

    } else {
      if( setSoundOnGround == true ) {
        SendMessage( "playSFX", ( int )PlayerSFX.bounceLand, SendMessageOptions.DontRequireReceiver );
      }
      // Vertical velocity is sign-flipped after scaling, so a downward -5 becomes an upward 1.5.
      objectRigidby2D.velocity = new Vector2( velocityX, -velocityY );
    }
  }
}
