/*
 * Shows the PVP match's closing countdown from the remaining play time kept by PVPGameManager,
 * drawing digits through an ImageFloatText. initialize hides everything and sets countDownTime to
 * the maximum play time, and gameStepUse shows the display once the GamePlay step begins. Each
 * frame Update enters countdown mode once remaining time is at or below countDownTime. It then
 * redraws the number once per whole second, and in the last 10 seconds recolors it and pops it to
 * double size, shrinking it back over later frames. When time runs out it swaps the number for the
 * time-out text.
 */
using UnityEngine;

public class CountDownText : MonoBehaviour {
  public Transform floatText;
  public Transform timeOutText;
  public Transform timeBackGround;

  private PVPGameManager pvpGameManager;
  private ImageFloatText imageFloatText;

  private bool inCountDown = false;
  private bool timeOut = false;
  /// <summary>
  /// Remaining-second thresholds at which the number turns orange (10) and then red-orange (5).
  /// </summary>
  private int startAnimationTime = 10;
  private int startAnimationTimeLevel2 = 5;
  /// <summary>
  /// Overwritten with maxPlayGameTime in initialize, then holds the second currently displayed.
  /// </summary>
  private int countDownTime = 120;
  /// <summary>
  /// Last whole second seen; starts at -1 so the first countdown frame always redraws.
  /// </summary>
  private int timer = -1;
	// Use this for initialization
	void Start () {
    initialize();
	}
	
	// Update is called once per frame
	void Update () {
    if( countDownTime >= pvpGameManager.playGameTime && inCountDown == false ) {
      startCountDown();
    }

    // Runs every frame after time is up, keeping the time-out text shown and skipping the
    // countdown logic.
    if( pvpGameManager.playGameTime <= 0 ) {
      timeOut = true;
      countDownTime = 0;
      show();
      return;
    }

    if( inCountDown == false || countDownTime <= 0 ) {
      return;
    }

    // The truncated remaining time changes once per second, so the redraw and the size pop happen
    // once per second.
    if( timer != ( int )pvpGameManager.playGameTime ) {
      timer = ( int )pvpGameManager.playGameTime;
      // Truncates to tenths and then to whole seconds before adding one, e.g. 9.37 gives 93 / 10 =
      // 9, then 10.
      countDownTime = ( int )( pvpGameManager.playGameTime * 10 ) / 10 + 1;
      imageFloatText.setTextInt( countDownTime, Element.none, enumElementRelation.None );
      if( countDownTime <= startAnimationTime ) {
        Color color = ( countDownTime <= startAnimationTimeLevel2 ? new Color( 1, 0.28235295f, 0 ) : new Color( 1, 0.65882355f, 0 ) );
        setTextColor( color );
        restCountDownText();
      }
    } else {
      // Between redraws, shrinks the pop from scale 2 by 0.05 per frame, reaching 1 after 20
      // frames.
      if( floatText.localScale.x > 1 ) {
        floatText.localScale -= new Vector3( 0.05f, 0.05f, 0 );
      }
    }
	}

  public void initialize() {
    imageFloatText = floatText.GetComponent<ImageFloatText>();
    imageFloatText.init( 0, "PVP/Textures/CountDownTimeNumber" );
    pvpGameManager = PVPGameManager.getRuntime();
    countDownTime = ( int )pvpGameManager.maxPlayGameTime;
    hide();
  }

  private void setTextColor( Color _color ) {
    imageFloatText.setTextColor( _color );
  }

  private void startCountDown() {
    inCountDown = true;
  }

  private void restCountDownText() {
    floatText.localScale = new Vector3( 2, 2, 1 );
  }

  public void show() {
    imageFloatText.setTextInt( Mathf.FloorToInt( pvpGameManager.playGameTime ), Element.none, enumElementRelation.None );

    // With timeOut set only the time-out text stays active; otherwise the number and its
    // background show.
    imageFloatText.gameObject.SetActive( !timeOut );
    timeOutText.gameObject.SetActive( timeOut );
    timeBackGround.gameObject.SetActive( !timeOut );
  }

  public void hide() {
    imageFloatText.gameObject.SetActive( false );
    timeOutText.gameObject.SetActive( false );
    timeBackGround.gameObject.SetActive( false );
  }


  /// <summary>
  /// Only the GamePlay step reveals the countdown; every other step is ignored.
  /// </summary>
  public void gameStepUse( PVPGameManager.PVPGameStep targetGameStep ) {
    if( targetGameStep == PVPGameManager.PVPGameStep.GamePlay ) {
      show();
    } else {
      return;
    }
  }
}
