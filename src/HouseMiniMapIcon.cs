/*
 * Represents one minimap icon that eases toward targetX, or shakes and drops away once deleteSelf
 * is set. On deletion, Update adds a single ShakeEffect, and its callback destroyIcon tells the
 * parent to drop the icon from its list. From then on the icon rises one unit per frame, its alpha
 * is multiplied by 0.8 each frame, and it destroys itself after 0.5 seconds.
 */
using UnityEngine;

public class HouseMiniMapIcon : MonoBehaviour 
{

	public int houseID = 0;
	public bool deleteSelf = false;
	public HouseType hoseType;
	public float targetX;

	private bool drop;
	private float maxTime = 0.5f;
	private float timer = 0.0f;

	SpriteRenderer spriteRenderer;

	public float width
	{
		// Both sizes read 0 until setHouseIcon stores the renderer, so any layout done before then
		// treats this icon as zero-width.
		get{ return spriteRenderer == null? 0.0f:spriteRenderer.bounds.max.x - spriteRenderer.bounds.min.x; }
	}

	public float height
	{
		get{ return spriteRenderer == null? 0.0f:spriteRenderer.bounds.max.y - spriteRenderer.bounds.min.y; }
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(drop)
		{
			timer+=Time.deltaTime;
			SpriteRenderer spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
			Color c = spriteRenderer.color;
			spriteRenderer.color = new Color(c.r,c.g,c.b,c.a*0.8f);
			this.transform.localPosition += new Vector3(0 , 1 ,0);
			if(timer>maxTime)
				Destroy(this.gameObject);
		}

		if (deleteSelf)
			collapseHouse ();
		else
		{
			if( this.transform.position.x != targetX)
			{
				if(Mathf.Abs( this.transform.localPosition.x - targetX) <0.001f)
				{
					this.transform.localPosition= new Vector3(targetX, this.transform.localPosition.y, this.transform.localPosition.z);

				}
				else 
				{
					// Moves 10% of the remaining distance each frame: from 0 toward 1 the steps
					// are 0.1, then 0.09. Within 0.001 it snaps exactly to targetX.
					float v = (targetX - this.transform.localPosition.x)*0.1f;
					this.transform.localPosition += new Vector3(v, 0 , 0);
				}
			}
		}
	}

	public void setHouseIcon(Sprite houseIcon, Color color)
	{
		spriteRenderer = this.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = houseIcon;
		spriteRenderer.color = color;
	}


	public void collapseHouse ()
	{
		if (this.gameObject.GetComponent<ShakeEffect> () == null) {
						this.gameObject.AddComponent<ShakeEffect> ().begin (0.5f, destroyIcon, 0.012f, 0.011f, 0.05f, 0.04f);
				}
	}

	public void destroyIcon(GameObject go)
	{
		transform.parent.SendMessage ("houseIconDeleteDeleget", this.gameObject, SendMessageOptions.DontRequireReceiver);
		drop = true;
	}

	void OnDestroy()
	{

	}
}
