/*
 * A demo that starts several actions in Start: two tweens spawned on this object, a spawned move
 * and rotate on actionTarget1, and a long eased sequence on actionTarget2. Callbacks chain further
 * work: that sequence ends by sending callback1, whose own sequence ends by sending callback2,
 * which starts a repeated sequence and a repeat-forever rotation.
 */
using UnityEngine; 

public class CocosActionExampleScript : MonoBehaviour {
    public GameObject actionTarget1; 
    public GameObject actionTarget2;

	// Use this for initialization
	void Start () {
		//CCActionTween
		CocosAction.RunAction(gameObject, CCSpawn.Create(
			CCActionTween.Create(5, gameObject, "callbackTest", gameObject, 1, 5),
			CCActionTween.Create(5, gameObject, "callbackTest", gameObject, 10, 50)
			));

		//CCMoveBy 
		//CCRotateBy
		//CCEaseIn, CCEaseOut
		CocosAction.RunAction(actionTarget1, CCSpawn.Create(
			CCEaseIn.Create(CCMoveBy.Create(3, new Vector3(-10,0,0), CCCoordinate.Local), 5),
			CCEaseOut.Create(CCRotateBy.Create(3, 360, 720, 1080, CCCoordinate.Local) as CCActionInterval, 5)
			)); 

		// The final CCCallFunc sends callback1 to this object with its string argument.
		CocosAction.RunAction(actionTarget2, CCSequence.Create( 
			CCEaseInOut.Create(CCMoveBy.Create(1, new Vector3(5,0,0), CCCoordinate.Local), 5),
			//CCEaseRateAction 
			CCEaseExponentialIn.Create(CCRotateBy.Create(1, 45, 72, 108, CCCoordinate.Local)),
			//CCDelayTime
			CCDelayTime.Create(1),
			CCEaseExponentialOut.Create(CCMoveTo.Create(1, new Vector3(0,0,0), CCCoordinate.Local)),
			CCEaseExponentialInOut.Create(CCRotateTo.Create(1, 180, 180, 180, CCCoordinate.Local)),
		    CCEaseSineIn.Create(CCMoveTo.Create(1, new Vector3(0,0,0), CCCoordinate.World)),  
		    CCEaseSineOut.Create(CCJumpBy.Create(3, new Vector3(5,5,1), 6, 2, CCCoordinate.Local)),
		    CCEaseSineInOut.Create(CCJumpTo.Create(3, new Vector3(5,0,0), 2, 3, CCCoordinate.World)),
            //CCCallFunc
            CCCallFunc.Create(gameObject,"callback1","this is callback 1")
			)); 
	}

	/// <summary>
	/// parameter[0] is the tweened value, passed as a double, and parameter[1] is the GameObject
	/// given as the tween parameter.
	/// </summary>
	void callbackTest(object[] parameter)
	{
		string message = parameter[0].ToString();
		string gameobjName = parameter[1].ToString();
		Debug.Log(message + " " + gameobjName);
	}
     
    void callback1(string message)
    {
        Debug.Log(message);
		
		ccBezierConfig bezierCfg;
		bezierCfg.endPoint = new Vector3(15,0,5);
		bezierCfg.controlPoint_1 = new Vector3(8,10,0);
		bezierCfg.controlPoint_2 = new Vector3(12,10,0);

		// This tween has double endpoints and no parameter, so updateTweenAction receives a single
		// double going from 0 to 1.
		CocosAction.RunAction(actionTarget2, CCSequence.Create(
			CCActionTween.Create(1, gameObject, "updateTweenAction", 0.0, 1.0),
			CCEaseBounceIn.Create(CCBezierTo.Create(3, bezierCfg, CCCoordinate.Local)),
	    	CCCallFunc.Create(gameObject,"callback2","this is callback 2")
            )); 
    }

    void callback2(string message)
    {
        Debug.Log(message); 

		// Each repetition of the inner sequence moves by -5, +10 and -5 on X, so it nets to 0 and
		// all three repetitions start from the same X. The back-eased moves that follow net +10 on
		// Y.
		CocosAction.RunAction(actionTarget1, CCSequence.Create(
			CCRepeat.Create(CCSequence.Create(
			CCEaseElasticIn.Create(CCMoveBy.Create(1, new Vector3(-5,0,0), CCCoordinate.Local)),
			CCEaseElasticOut.Create(CCMoveBy.Create(1, new Vector3(10,0,0), CCCoordinate.Local)),
			CCEaseElasticInOut.Create(CCRotateBy.Create(2, 360, 720, 1080, CCCoordinate.Local)),
			CCEaseBounceOut.Create(CCMoveBy.Create(1, new Vector3(-5,0,0), CCCoordinate.Local))
			), 3),
			CCEaseBackIn.Create(CCMoveBy.Create(1, new Vector3(0,10,0), CCCoordinate.Local)),
			CCEaseBackOut.Create(CCMoveBy.Create(1, new Vector3(0,-10,0), CCCoordinate.Local)),
			CCEaseBackInOut.Create(CCMoveBy.Create(1, new Vector3(0,10,0), CCCoordinate.Local))
			));

		// A repeat-forever action never finishes by itself, and it runs until it is stopped or
		// actionTarget2 is destroyed.
		CocosAction.RunAction(actionTarget2, CCRepeatForever.Create(
			CCEaseBounceInOut.Create(CCRotateBy.Create(0.5f, 0,0,50, CCCoordinate.Local) as CCActionInterval)
			));
    }
	void updateTweenAction(double value)
	{
		Debug.Log("updateTweenAction value = " + value);
	}
	void callFuncWithObject(Collider value)
	{
		
	}
}
