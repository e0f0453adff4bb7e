/*
 * Plays a construction sprite sequence timed by the shared DatabaseManager clock. begin splits the
 * build time into equal steps, one per sprite, and returns when the animation will end. Update
 * shows the sprite of the latest step that has started, and clears itself once the last step has
 * passed.
 */
using UnityEngine;

public class ConstructionAnimation : MonoBehaviour {
	public SpriteRenderer spriteRenderer;
	public Sprite[] sprites;
	public float minimumAnimationTime = 2.4f;

	long[] timeSteps;


	public long begin(long startTime, long finishTime){
		reset();

		//set time
		timeSteps = new long[sprites.Length + 1];  
		timeSteps[0] = startTime;
		long period;
		// Times are in milliseconds. Short builds are stretched to minimumAnimationTime: for
		// example, 2.4 s over 4 sprites gives steps of Ceil(600) = 600 ms.
		if(finishTime - startTime < minimumAnimationTime * 1000){
			period = (long)Mathf.Ceil(minimumAnimationTime / sprites.Length * 1000);
		}
		else{
			period = (long)Mathf.Ceil((float)(finishTime - startTime) / sprites.Length);
		}

		for(int i = 1; i < timeSteps.Length; i ++){
			timeSteps[i] = timeSteps[i - 1] + period;
		}

		SFXspeaker.play(gameObject, "building_lvup_1", 1f);

		// This can be later than finishTime when the minimum time applied.
		return timeSteps[timeSteps.Length - 1];
	}
	
	// Update is called once per frame
	void Update() {
		if(timeSteps == null){
			return;
		}

		long now = DatabaseManager.now;
		if(now > timeSteps[timeSteps.Length - 1]){
			reset();
			return;
		}

		for(int i = timeSteps.Length - 2; i >= 0; i --){
			if(now > timeSteps[i]){
				spriteRenderer.sprite = sprites[i];
				break;
			}
		}
	}

	public void reset(){
		timeSteps = null;
		spriteRenderer.sprite = null;
	}
}
