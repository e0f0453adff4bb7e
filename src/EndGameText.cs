/*
 * Hides the victory and defeat texts in Start, and shows one of them when victoryShow or loseShow
 * is called. Both texts are found as child objects named VictoryText and LoseText, and each is
 * toggled through its Renderer.
 */
using UnityEngine;

public class EndGameText : MonoBehaviour {

  private Transform victoryText;
  private Transform loseText;
	// Use this for initialization
	void Start () {
    victoryText = transform.FindChild( "VictoryText" );
    loseText = transform.FindChild( "LoseText" );
    victoryText.GetComponent<Renderer>().enabled = false;
    loseText.GetComponent<Renderer>().enabled = false;
  }
	
	// Update is called once per frame
	void Update () {
	
	}

  public void victoryShow() {
    victoryText.GetComponent<Renderer>().enabled = true;
  }

  public void loseShow() {
    loseText.GetComponent<Renderer>().enabled = true;
  }
}
