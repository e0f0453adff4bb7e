using UnityEngine;
using System.Collections.Generic;

public class RandomPicSelect : MonoBehaviour {
	public List<Sprite> spriteList = new List<Sprite>();
	// Use this for initialization
	void Start () {
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		// With no sprites, the renderer keeps whatever sprite it already had.
		if(spriteList.Count == 0){
			return;
		}
		// Random.Range with int arguments excludes the upper bound, so every index from 0 to
		// Count-1 can be picked.
		spriteRenderer.sprite = spriteList[Random.Range(0,spriteList.Count)];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
