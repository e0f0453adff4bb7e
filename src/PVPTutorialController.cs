/*
 * Drives the scripted PVP tutorial. initiailze caches UI objects, builds a full-screen input
 * blocker and two talk bubbles, sets the house charm rules, then starts one of two coroutine
 * sequences. Each sequence waits for the GamePlay step, pauses the game, darkens the screen with
 * the camera filter, and shifts the highlighted UI object's z against the blocker. It then shows
 * localized lines that advance on a mouse click. Steps needing player action hook
 * waiteStepCallBack onto button or house delegates and wait for callBackFlge, and moved objects
 * then return to positions recorded in startPostion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PVPTutorialController : MonoBehaviour {
  public PVPGameManager pvpGameManager;
  public PVPHouseCreateManger pvpHouseCreateManger;
  public PVPDino pvpDino;

  private DatabaseManager dbManager;
  private CameraControl cameraCtrl;

  private Transform soldier01ButonTransform;
  private Transform soldier02ButonTransform;
  private Transform soldier01CharmFloatTransform;
  private Transform soldier02CharmFloatTransform;
  private Transform regroupButtonTransform;
  private GameObject exitButtonGO;

  private UIEventListener soldier01ButtonListener;
  private UIEventListener soldier02ButtonListener;
  private UIEventListener regroupButtonListener;

  private Transform pointClick;
  private Transform charmPointTouch;
  private Transform uiBlocker;
  private CreatCharmPointController creatCharmPointController;

  /// <summary>
  /// Set by waiteStepCallBack and consumed and cleared by waiteCallBackFlgeUse, so one callback
  /// completes one wait.
  /// </summary>
  private bool callBackFlge = false;

  private CutsceneTalkBubble talkBubble1;
  private CutsceneTalkBubble talkBubble2;

  /// <summary>
  /// Local positions saved the first time an object is moved; later moves never overwrite them, so
  /// restoring always returns to the pre-tutorial spot.
  /// </summary>
  private Dictionary<GameObject, Vector3> startPostion = new Dictionary<GameObject, Vector3>();

  /// <summary>
  /// gameManager must already carry its house manager, touch pointer and dino; isExitTutorial picks
  /// the exit-button sequence instead of the soldier, special-attack and regroup sequence.
  /// </summary>
  public void initiailze( PVPGameManager gameManager, bool isExitTutorial = false ) {
    pvpGameManager = gameManager;
    pvpHouseCreateManger = gameManager.pvpHouseCreateManger;
    dbManager = DatabaseManager.getRuntime();
    pvpGameManager.closeButtonUse = false;

    cameraCtrl = GameObject.Find( "CameraPivot" ).GetComponent<CameraControl>();
    soldier01ButonTransform = GameObject.Find( "CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/Soldier_01" ).transform;
    soldier02ButonTransform = GameObject.Find( "CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/Soldier_02" ).transform;
    soldier01CharmFloatTransform = GameObject.Find( "CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/Soldier01CharmPVPFloat" ).transform;
    soldier02CharmFloatTransform = GameObject.Find( "CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/Soldier02CharmPVPFloat" ).transform;
    regroupButtonTransform = GameObject.Find( "CameraPivot/UIAnchors/BottomLeft/SoldierUIContent/Soldier_Retreat" ).transform;
    exitButtonGO = GameObject.Find( "CameraPivot/UIAnchors/TopLeft/CloseButton" );
    // The regroup button stays hidden until regroupButtonUseCheck reveals it.
    regroupButtonTransform.gameObject.SetActive( false );

    if( soldier01ButonTransform != null ) {
      soldier01ButtonListener = soldier01ButonTransform.gameObject.GetComponent<UIEventListener>();
    }
    if( soldier02ButonTransform != null ) {
      soldier02ButtonListener = soldier02ButonTransform.gameObject.GetComponent<UIEventListener>();
    }
    regroupButtonListener = regroupButtonTransform.gameObject.GetComponent<UIEventListener>();

    pointClick = Resources.Load<Transform>( "PVP/PVPPointerClick" );
    uiBlocker = Instantiate( Resources.Load<Transform>( "PVP/PVPUIBlocker" ), Vector3.zero, Quaternion.identity ) as Transform;
    Transform center = cameraCtrl.transform.FindChild( "UIAnchors/Center" );
    uiBlocker.position = center.position + new Vector3( 0, 0, -2.5f );
    uiBlocker.parent = center;
    // World units per screen pixel for an orthographic camera, e.g. size 5 on a 720-pixel-high
    // screen gives 5 / 360 ≈ 0.0139, so a 1280×720 screen gets a 17.8 × 10 collider covering the
    // whole view.
    float unitPerPixel = Camera.main.orthographicSize / ( Screen.height / 2f );
    uiBlocker.GetComponent<BoxCollider2D>().size = new Vector2( unitPerPixel * Screen.width, unitPerPixel * Screen.height );
    uiBlocker.gameObject.SetActive( false );

    charmPointTouch = gameManager.touchPointer.transform;
    // Placed at z offset -2.6, just past the blocker's -2.5, and moved back here again before the
    // regroup step.
    charmPointTouch.position = center.position + new Vector3( 0, 0, -2.6f );

    // CP limits are zero for all three entries, and AP limits are fixed at 0, 1, 1; setCharmRule
    // runs after all four arrays are assigned.
    int[] houseCPMax = new int[ 3 ];
    int[] houseCPMin = new int[ 3 ];
    int[] houseAPMax = new int[] { 0, 1, 1 };
    int[] houseAPMin = new int[] { 0, 1, 1 };
    pvpHouseCreateManger.houseCPMaxNumber = houseCPMax;
    pvpHouseCreateManger.houseCPMinNumber = houseCPMin;
    pvpHouseCreateManger.houseAPMaxNumber = houseAPMax;
    pvpHouseCreateManger.houseAPMinNumber = houseAPMin;
    pvpHouseCreateManger.setCharmRule();

    // The first house's charm point creator supplies the items that createPointClick traces a path
    // over.
    PVPHouse firstHouse = pvpHouseCreateManger.getFirstHouse();
    Transform charmPointCreater = firstHouse.transform.FindChild( "DinoCharmPointCreater" );
    creatCharmPointController = charmPointCreater.GetComponent<CreatCharmPointController>();

    pvpDino = pvpGameManager.dino;

    // Both bubbles are parented to the camera pivot, so their local positions given later are
    // relative to it; each starts hidden.
    Transform bubble = Instantiate<Transform>( Resources.Load<Transform>( "PvE/Tutorial/TalkBubble" ) );
    bubble.parent = cameraCtrl.transform;
    talkBubble1 = bubble.GetComponent<CutsceneTalkBubble>();
    talkBubble1.initialize( null );
    talkBubble1.hide();

    bubble = Instantiate<Transform>( Resources.Load<Transform>( "PvE/Tutorial/TalkBubble_Small" ) );
    bubble.parent = cameraCtrl.transform;
    talkBubble2 = bubble.GetComponent<CutsceneTalkBubble>();
    talkBubble2.initialize( null );
    talkBubble2.hide();

    if( isExitTutorial ) {
      StartCoroutine( exitTutorialSetpCheck() );
    } else {
      StartCoroutine( setpCheck() );
    }
  }

  void Update() {

  }

  /// <summary>
  /// Exit-tutorial order: wait for GamePlay, wait for the dino to lose enough health, then teach
  /// the close button.
  /// </summary>
  private IEnumerator exitTutorialSetpCheck() {
    yield return StartCoroutine( waitTillGameState( PVPGameManager.PVPGameStep.GamePlay ) );
    yield return StartCoroutine( dinoHPCheck() );
    yield return StartCoroutine( exitButtonUseCheck() );
  }

  private IEnumerator dinoHPCheck() {
    // Ends on the first frame the dino's HP ratio is 0.7 or lower.
    while( pvpDino.getHPRatio() > 0.7f ) {
      yield return null;
    }
  }

  private IEnumerator exitButtonUseCheck() {
    // The game stays paused and the close button enabled for both lines of this lesson, and both
    // are restored at the end.
    pvpGameManager.pause = true;
    CutsceneLine exitBtnCutsceneLine = new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve2-1" ), "StoneHead" );
    uiBlockerShow();
    pvpGameManager.closeButtonUse = true;
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( -0.15f, 1.64f, -99.5f ), exitBtnCutsceneLine ) );

    exitButtonGO.SetActive( true );
    // The close button is raised against the filter with an extra 0.1 z shift, and a click pointer
    // is attached as its child so it moves with it.
    objectMoveBeforeFilter( exitButtonGO.transform, true, 0.1f );
    Transform exitBtnPointClick = null;
    exitBtnPointClick = Instantiate( pointClick, exitButtonGO.transform.position + new Vector3( 0.2f, -0.5f, -0.1f ), new Quaternion( 0, 0, 0, 0 ) ) as Transform;
    exitBtnPointClick.parent = exitButtonGO.transform;

    exitBtnCutsceneLine = new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve2-2" ), "StoneHead" );
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( -0.15f, 1.64f, -99.5f ), exitBtnCutsceneLine ) );

    uiBlockHide();
    objectMoveStartPostion( exitButtonGO.transform );
    // The pointer is removed only after the second line is dismissed.
    Destroy( exitBtnPointClick.gameObject );
    pvpGameManager.closeButtonUse = false;
    pvpGameManager.pause = false;
  }

  /// <summary>
  /// Main tutorial order: wait for GamePlay, teach the soldier buttons, wait for two house special
  /// attacks, then teach regroup.
  /// </summary>
  private IEnumerator setpCheck() {
    yield return StartCoroutine( waitTillGameState( PVPGameManager.PVPGameStep.GamePlay ) );
    yield return StartCoroutine( soldierButtonUseCheck() );
    yield return StartCoroutine( waiteHouseSpecialAttack() );
    yield return StartCoroutine( regroupButtonUseCheck() );
  }

  private IEnumerator soldierButtonUseCheck() {
    pvpGameManager.pause = true;
    Transform soldier01PointClick = null;
    Transform soldier02PointClick = null;
    CutsceneLine shielderCutsceneLine = new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-1" ), "StoneHead" );
    CutsceneLine guardianCutsceneLine = new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-2" ), "StoneHead" );

    uiBlockerShow();
    pvpGameManager.closeButtonUse = true;

    objectMoveBeforeFilter( soldier01CharmFloatTransform, true, 0.3f );
    objectMoveBeforeFilter( soldier01ButonTransform, true, 0 );
    // Line choice depends on profession: a cubShielder in slot one gets line pve1-1, anything else
    // pve1-2; slot two gets pve1-2 only for guardian.
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( -2.08f, -1.41f, -99.5f ), pvpGameManager.soldier_01.profession == People.Profession.cubShielder ? shielderCutsceneLine : guardianCutsceneLine ) );
    // Slot one is restored before slot two is highlighted, so only one button stands out per line.
    objectMoveStartPostion( soldier01ButonTransform );
    objectMoveStartPostion( soldier01CharmFloatTransform );

    objectMoveBeforeFilter( soldier02CharmFloatTransform, true, 0.3f );
    objectMoveBeforeFilter( soldier02ButonTransform, true, 0 );
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( -2.08f, -1.41f, -99.5f ), pvpGameManager.soldier_02.profession == People.Profession.guardian ? guardianCutsceneLine : shielderCutsceneLine ) );
    objectMoveStartPostion( soldier02ButonTransform );

    objectMoveBeforeFilter( soldier01CharmFloatTransform, true, 0.3f );
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( -2.08f, -1.41f, -99.5f ), new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-3" ), "StoneHead" ) ) );

    // Switching isBlock to false moves all four objects to the far side of the blocker before the
    // player is asked to tap.
    objectMoveBeforeFilter( soldier01CharmFloatTransform, false, 0.3f );
    objectMoveBeforeFilter( soldier02CharmFloatTransform, false, 0.3f );
    objectMoveBeforeFilter( soldier01ButonTransform, false, 0 );
    objectMoveBeforeFilter( soldier02ButonTransform, false, 0 );
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( -2.08f, -1.41f, -99.5f ), new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-4" ), "StoneHead" ) ) );

    // The close button is disabled again while the player must act.
    pvpGameManager.closeButtonUse = false;
    soldier01PointClick = Instantiate( pointClick, soldier01ButonTransform.position + new Vector3( 0, 1, -1 ), new Quaternion( 0, 0, 180, 0 ) ) as Transform;
    soldier01PointClick.parent = soldier01ButonTransform;
    soldier02PointClick = Instantiate( pointClick, soldier02ButonTransform.position + new Vector3( 0, 1, -1 ), new Quaternion( 0, 0, 180, 0 ) ) as Transform;
    soldier02PointClick.parent = soldier02ButonTransform;
    // The instruction bubble stays up without waiting for a click, so the text remains while the
    // player taps a button.
    creatInstructionPanel( talkBubble2, new Vector3( 1.62f, -1.41f, -99.5f ), new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-5" ), "StoneHead" ) );

    // Tap and press-end on either soldier button raise the callback, so any one of these four
    // events finishes the step.
    soldier01ButtonListener.OnTapDelegateList += new VoidDelegate( waiteStepCallBack );
    soldier01ButtonListener.OnPressEndDelegateList += new VoidDelegate( waiteStepCallBack );
    soldier02ButtonListener.OnTapDelegateList += new VoidDelegate( waiteStepCallBack );
    soldier02ButtonListener.OnPressEndDelegateList += new VoidDelegate( waiteStepCallBack );
    yield return StartCoroutine( waiteCallBackFlgeUse() );

    talkBubble2.hide();
    uiBlockHide();
    pvpGameManager.pause = false;
    objectMoveStartPostion( soldier01ButonTransform );
    objectMoveStartPostion( soldier02ButonTransform );
    objectMoveStartPostion( soldier01CharmFloatTransform );
    objectMoveStartPostion( soldier02CharmFloatTransform );

    // Removing a newly built delegate works because delegates with the same target and method
    // compare equal.
    soldier01ButtonListener.OnTapDelegateList -= new VoidDelegate( waiteStepCallBack );
    soldier01ButtonListener.OnPressEndDelegateList -= new VoidDelegate( waiteStepCallBack );
    soldier02ButtonListener.OnTapDelegateList -= new VoidDelegate( waiteStepCallBack );
    soldier02ButtonListener.OnPressEndDelegateList -= new VoidDelegate( waiteStepCallBack );

    if( soldier01PointClick != null ) {
      Destroy( soldier01PointClick.gameObject );
    }
    if( soldier02PointClick != null ) {
      Destroy( soldier02PointClick.gameObject );
    }
    // The touch pointer returns to local (0, 0, 0.1) under its parent once the step is over.
    charmPointTouch.localPosition = new Vector3( 0, 0, 0.1f );
  }

  /// <summary>
  /// Clearing first discards callbacks that arrived before the wait began; clearing again leaves
  /// the flag ready for the next wait.
  /// </summary>
  private IEnumerator waiteCallBackFlgeUse() {
    callBackFlge = false;
    while( callBackFlge == false ) {
      yield return null;
    }
    callBackFlge = false;
  }

  private IEnumerator waiteHouseSpecialAttack() {
    PVPHouse house = pvpGameManager.pvpHouseCreateManger.getFirstHouse();
    // Assignment replaces whatever delegate the house held; the step ends only after two special
    // attacks start, and then the delegate is cleared.
    house.startUseSpecialAttack = new VoidDelegate( waiteStepCallBack );
    yield return StartCoroutine( waiteCallBackFlgeUse() );
    yield return StartCoroutine( waiteCallBackFlgeUse() );
    house.startUseSpecialAttack = null;
  }

  private IEnumerator regroupButtonUseCheck() {
    Transform center = cameraCtrl.transform.FindChild( "UIAnchors/Center" );
    // Repositions the touch pointer over the screen center, as initiailze did, since the soldier
    // step moved it away.
    charmPointTouch.position = center.position + new Vector3( 0, 0, -2.6f );
    pvpGameManager.closeButtonUse = true;
    pvpGameManager.pause = true;
    regroupButtonTransform.gameObject.SetActive( true );
    objectMoveBeforeFilter( regroupButtonTransform, true, 0 );
    uiBlockerShow();
    yield return StartCoroutine( showTalkBubble( talkBubble2, new Vector3( 1.62f, -0.6f, -99.5f ), new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-6" ), "StoneHead" ) ) );

    pvpGameManager.closeButtonUse = false;
    // This pointer is not parented, so it is destroyed explicitly once the regroup button has been
    // used.
    Transform regroupPointClick = Instantiate( pointClick, regroupButtonTransform.position + new Vector3( 0, 1, -1 ), new Quaternion( 0, 0, 180, 0 ) ) as Transform;
    regroupButtonListener.OnTapDelegateList += new VoidDelegate( waiteStepCallBack );
    regroupButtonListener.OnPressEndDelegateList += new VoidDelegate( waiteStepCallBack );
    objectMoveBeforeFilter( regroupButtonTransform, false, 0 );
    creatInstructionPanel( talkBubble2, new Vector3( 1.62f, -0.6f, -99.5f ), new CutsceneLine( "Stone", dbManager.localeString( "tutorial", "pve1-7" ), "StoneHead" ) );
    yield return StartCoroutine( waiteCallBackFlgeUse() );

    talkBubble2.hide();
    uiBlockHide();
    pvpGameManager.pause = false;
    regroupButtonListener.OnTapDelegateList -= new VoidDelegate( waiteStepCallBack );
    regroupButtonListener.OnPressEndDelegateList -= new VoidDelegate( waiteStepCallBack );
    objectMoveStartPostion( regroupButtonTransform );
    Destroy( regroupPointClick.gameObject );
    talkBubble2.hide();
    charmPointTouch.localPosition = new Vector3( 0, 0, 0.1f );
  }

  /// <summary>
  /// Builds a looping guide over the charm items and returns the pointer. Each item is frozen (no
  /// gravity, no velocity) and moved past the blocker, and a path point is set 0.3 below it. A
  /// single item gets extra points 0.45 to each side, sorted right to left. Several items get the
  /// midpoint of the leftmost and rightmost items plus points beyond each end. The pointer's
  /// animation is stopped and iTween ping-pongs it along the path once per second.
  /// </summary>
  private Transform createPointClick() {
    List<Vector3> pathPoints = new List<Vector3>();
    for( int i = 0; i < creatCharmPointController.items.Count; i++ ) {
      Rigidbody2D itemRigidbody = creatCharmPointController.items[ i ].gameObject.GetComponent<Rigidbody2D>();
      itemRigidbody.gravityScale = 0;
      itemRigidbody.velocity = Vector2.zero;
      objectMoveBeforeFilter( creatCharmPointController.items[ i ], false, 0 );
      Vector3 itemPosition = creatCharmPointController.items[ i ].position;
      pathPoints.Add( new Vector3( itemPosition.x, itemPosition.y - 0.3f, itemPosition.z - 0.1f ) );
    }
    pathPoints.Sort( ( x, y ) => x.x.CompareTo( y.x ) );

    if( pathPoints.Count == 1 ) {
      Vector3 leftPoint = new Vector3( pathPoints[ 0 ].x - 0.45f, pathPoints[ 0 ].y - 0.1f, pathPoints[ 0 ].z - 0.1f );
      Vector3 rightPoint = new Vector3( pathPoints[ 0 ].x + 0.45f, pathPoints[ 0 ].y - 0.1f, pathPoints[ 0 ].z - 0.1f );
      pathPoints.Add( leftPoint );
      pathPoints.Add( rightPoint );
      pathPoints.Sort( ( x, y ) => y.x.CompareTo( x.x ) );
    } else {
      Vector2 firstPoint = new Vector2( pathPoints[ 0 ].x, pathPoints[ 0 ].y );
      Vector2 lastPoint = new Vector2( pathPoints[ pathPoints.Count - 1 ].x, pathPoints[ pathPoints.Count - 1 ].y );
      // With first at x 0 and last at x 2, half is (-1, 0), giving middle 1 and outer points at -1
      // and 3.
      Vector2 halfDistance = ( firstPoint - lastPoint ) / 2f;
      Vector2 middlePoint = firstPoint - halfDistance;
      // Short spans are widened by 1.3 after the middle is taken, e.g. first 0 and last 1 give
      // half -0.5, squared 0.25, scaled to -0.65, so the outer points land at -0.65 and 1.65 with
      // the middle still at 0.5.
      if( Vector2.SqrMagnitude( halfDistance ) < 0.4f ) {
        halfDistance *= 1.3f;
      }
      Vector2 outerFirstPoint = firstPoint + halfDistance;
      Vector2 outerLastPoint = lastPoint - halfDistance;
      pathPoints.Add( new Vector3( middlePoint.x, middlePoint.y, pathPoints[ 0 ].z - 0.1f ) );
      pathPoints.Add( new Vector3( outerFirstPoint.x, outerFirstPoint.y, pathPoints[ 0 ].z - 0.1f ) );
      pathPoints.Add( new Vector3( outerLastPoint.x, outerLastPoint.y, pathPoints[ 0 ].z - 0.1f ) );
      pathPoints.Sort( ( x, y ) => x.x.CompareTo( y.x ) );
    }

    Transform pointer = Instantiate( pointClick, pathPoints[ 0 ], new Quaternion( 0, 0, 0, 0 ) ) as Transform;
    pointer.GetComponent<Animator>().speed = 0;
    iTween.MoveTo( pointer.gameObject, iTween.Hash( "path", pathPoints.ToArray(), "time", 1f, "movetopath", true, "looptype", "pingPong", "easetype", "linear" ) );
    return pointer;
  }

  /// <summary>
  /// The GameObject argument is ignored; the parameter exists so the method fits VoidDelegate.
  /// </summary>
  public void waiteStepCallBack( GameObject go ) {
    callBackFlge = true;
  }

  private void uiBlockerShow() {
    // The filter goes 0.5 past the blocker's z, leaving room between them for highlighted objects.
    cameraCtrl.showFilter( uiBlocker.position.z + 0.5f );
    uiBlocker.gameObject.SetActive( true );
  }

  private void uiBlockHide() {
    cameraCtrl.hideFilter();
    uiBlocker.gameObject.SetActive( false );
  }

  /// <summary>
  /// With blocker z B, isBlock true puts the object at B + 0.48 - shift, between blocker and
  /// filter. false puts it at B - 0.02 - shift, on the other side of the blocker. E.g. B = -2.5 and
  /// shift 0.3 gives -2.32; B = -2.5 and shift 0 gives -2.52.
  /// </summary>
  private void objectMoveBeforeFilter( Transform target, bool isBlock, float shiftPointZ = 0 ) {
    if( target == null ) {
      return;
    }
    if( !startPostion.ContainsKey( target.gameObject ) ) {
      startPostion.Add( target.gameObject, target.localPosition );
    }
    float targetZ = uiBlocker.position.z - 0.01f;
    targetZ += isBlock ? 0.5f : 0;
    target.position = new Vector3( target.position.x, target.position.y, targetZ - shiftPointZ - 0.01f );
  }

  /// <summary>
  /// Places the object at the blocker's z plus shift plus 0.01, recording its start position the
  /// same way.
  /// </summary>
  private void objectMoveAfterFilter( Transform target, float shiftPointZ = 0 ) {
    if( target == null ) {
      return;
    }
    if( !startPostion.ContainsKey( target.gameObject ) ) {
      startPostion.Add( target.gameObject, target.localPosition );
    }
    target.position = new Vector3( target.position.x, target.position.y, uiBlocker.position.z + shiftPointZ + 0.01f );
  }

  /// <summary>
  /// Objects never recorded are left where they are; restoring the local position still works if
  /// the parent has moved.
  /// </summary>
  private void objectMoveStartPostion( Transform target ) {
    if( target == null ) {
      return;
    }
    if( startPostion.ContainsKey( target.gameObject ) ) {
      target.localPosition = startPostion[ target.gameObject ];
    }
  }

  /// <summary>
  /// Like showTalkBubble but returns at once, leaving the bubble visible until hidden by the
  /// caller.
  /// </summary>
  private CutsceneTalkBubble creatInstructionPanel( CutsceneTalkBubble target, Vector3 position, CutsceneLine line ) {
    target.transform.localPosition = position;
    target.setLine( line );
    target.show();
    return target;
  }

  private IEnumerator showTalkBubble( CutsceneTalkBubble target, Vector3 pos, CutsceneLine line ) {
    target.transform.localPosition = pos;
    target.setLine( line );
    target.show();
    // Clicks during the first half second are ignored, because waiting for a click only starts
    // after the next button appears.
    yield return new WaitForSeconds( 0.5f );
    target.nxtBtn.show();
    yield return StartCoroutine( waitForClick() );
    target.hide();
  }

  /// <summary>
  /// Needs a fresh press followed by a release; a button already held when waiting starts doesn't
  /// count, since GetMouseButtonDown fires only on the frame of the press.
  /// </summary>
  private IEnumerator waitForClick() {
    while( !Input.GetMouseButtonDown( 0 ) ) {
      yield return null;
    }
    while( !Input.GetMouseButtonUp( 0 ) ) {
      yield return null;
    }
    yield return new WaitForEndOfFrame();
  }

  private IEnumerator waitTillGameState( PVPGameManager.PVPGameStep state ) {
    while( pvpGameManager.gameStep != state ) {
      yield return null;
    }
    // Polls once per frame until the step matches, then adds a fixed one-second delay before the
    // sequence continues.
    yield return new WaitForSeconds( 1f );
  }
}
