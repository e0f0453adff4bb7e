using UnityEngine;
using System.Collections.Generic;

//每隻兵的頭上會有一個HP 的Icon:   圖片有 4階段（hp = 1~0.75 ），（hp = 0.75~0.5）( hp = 0.5~0.25 )，( hp = 0.25~0) =>總共有 4大階段=> 總共有 16張圖

public class SoldierHPIcon : MonoBehaviour {

	public int soldierID = -1; //= 士兵 ID

	public float soldierHp = 1.0f; // 表示 士兵本身的 HP 比例
	public float threshold1 = 1.0f; // 間距1 HP :1~0.75  =>左邊界 ~右邊界
	public float threshold2 = 0.75f; //間距1 HP:0.75~0.5  =>左邊界 ~右邊界
	public float threshold3 = 0.5f; // 間距1 HP:0.5~0.25  =>左邊界 ~右邊界
	public float threshold4 = 0.25f; //間距1 HP:0.25~0 =>左邊界 ~右邊界

	public int iconSize = 2; // 0 - xs , 1 - s , 2 - m , 3 - l

	public float width;
	public float height;

	public VoidDelegate destroyDelegate;

	public bool setHide = false;

	List<Sprite> iconSprites = new List<Sprite>();

	private SpriteRenderer spriteRenderer;

	void Start () {
	}
	
	void Update () {
		setSoldierIcon ();
	}

	public void endEffect(GameObject go){
		Destroy(gameObject);
	}

	void OnDestroy(){
		// Target.Equals(null) also catches a destroyed Unity object behind the delegate, so a
		// torn-down creator is not called back.
		if(destroyDelegate != null && (!destroyDelegate.Target.Equals(null))){
			destroyDelegate(gameObject);
		}
	}

	/// <summary>
	/// The list must hold 16 sprites ordered HP band first, then size, as built by
	/// SoldierHPIconCreater.
	/// </summary>
	public void setSoldierHPIcons(List<Sprite> icons){
		this.iconSprites = icons;
	}

	public void setHP(float hp){

		this.soldierHp = hp;
		setSoldierIcon ();
	}


	// HP = 100 - 75 , index = 0 塊
	// HP = 75  - 50 , index = 1 塊
	// HP = 50  - 25 , index = 2 塊
	// HP = 25  - 0  , index = 3 塊
	public void setSoldierIcon(){
		if (spriteRenderer == null) {
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		// Each threshold is a band's upper edge, so a band holds HP down to the next threshold.
		if (this.soldierHp >= threshold2) {
			this.spriteRenderer.sprite = iconSprites[iconSize];
		} else if (this.soldierHp < threshold2 && this.soldierHp >= threshold3) {
			this.spriteRenderer.sprite = iconSprites[iconSize + 4];
		} else if (this.soldierHp < threshold3 && this.soldierHp >= threshold4) {
			this.spriteRenderer.sprite = iconSprites[iconSize + 8];
		} else{
			this.spriteRenderer.sprite = iconSprites[iconSize + 12];
		}

		Bounds bounds = this.spriteRenderer.bounds;
		width = bounds.max.x - bounds.min.x;
		height = bounds.max.y - bounds.min.y;
	}

	public void hide(){
		gameObject.SetActive (false);
	}

	public void show(){
		gameObject.SetActive (true);
	}
}
