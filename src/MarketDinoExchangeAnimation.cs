/*
 * Counter overlay for a dino exchange, driven by an Animator. start moves it to a position, stores
 * the piece totals and fires the "go" trigger. While isPlaying, Update prints startPieces −
 * changeRate + round(changeRate × progress) against changeRate: with 300 and 20 that reads 280/20
 * at progress 0 and 300/20 at 1. halt jumps back to the idle state but leaves isPlaying set.
 * setCutoff also passes the cutoff to the health bar.
 */
using UnityEngine;


public class MarketDinoExchangeAnimation : UIIcon 
{
	private Animator anim;
	
	private int goHash;
	
	[Header("---- Components -----------------------------------")]
	public UILabel label;
	public HealthBar bar;
	
	[Header("---- Data -----------------------------------------")]
	public float progress;
	public bool isPlaying;
	private int startPieces = 300;
	private int changeRate = 20;

	protected override void Awake(){
		anim = GetComponent<Animator>();
		
		// Hashed once so start can fire the trigger without a string lookup.
		goHash = Animator.StringToHash("go");
		base.Awake();
	}
	
	public void start(Vector3 pos, int totalPieces, int dinoPiecesToDinoRate){
		transform.position = pos;
		
		startPieces = totalPieces;
		changeRate = dinoPiecesToDinoRate;
		
		anim.SetTrigger(goHash);
		
		isPlaying = true;
	}
	
	void Update () {
		if(!isPlaying){
			return;
		}
		
		int value = startPieces - changeRate + Mathf.RoundToInt(changeRate * progress);
		label.text = value.ToString() + "/" + changeRate.ToString();
	}
	
	public void halt(){
		anim.Play("DinoExchangeAnim_Idle", 0, 0);
	}
	
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea)
    {
		bar.setCutoff(_cutoff, _cutoffArea);
        base.setCutoff(_cutoff, _cutoffArea);
    }
}
