/*
 * Shows a short translucent red flash over a Spine skeleton that stays fully transparent at other
 * times; the flash runs while the game-update call finds the timer running.
 */
using UnityEngine;

public class AnimationC_HitAnimationer : MonoBehaviour
{

    public bool testHit;

    private SkeletonAnimation sAnim;

    private float timer = 0;

    private float hitMaxTime = 0.3f;
    // Use this for initialization
    void Awake()
    {
        sAnim = GetComponent<SkeletonAnimation>();
        sAnim.skeleton.A = 0;
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (testHit)
        {
            hitAnimation();
            testHit = false;
        }
    }

    public void hitAnimation()
    {
		// Starts a 0.3 second countdown that onGamePlayUpDate drains.
		timer = hitMaxTime;
    }

	public void onGamePlayUpDate(int frame)
	{
		if (timer != 0) {
			sAnim.skeleton.A = 0.5f;
			sAnim.skeleton.R = 1;
			sAnim.skeleton.B = 0;
			sAnim.skeleton.G = 0;
			timer -= Time.deltaTime;
		}
		// When the timer reaches zero or below, the skeleton is hidden again and its colour reset.
		if (timer <= 0) {
			sAnim.skeleton.A = 0;
			sAnim.skeleton.R = 1;
			sAnim.skeleton.B = 1;
			sAnim.skeleton.G = 1;
			timer = 0;
		}
	}
}
