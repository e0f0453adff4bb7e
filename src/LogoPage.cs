/*
 * Shows a publisher logo for two seconds, then an art logo for one second, then loads the "Title"
 * scene. A single countdown timer drives both stages. Whether the publisher logo is still enabled
 * tells Update which stage is current.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class LogoPage : MonoBehaviour
{
	/////////////////////////////////////////////////////////
	// Const variable of Logo Page
	/////////////////////////////////////////////////////////

	private const float perfectenCheckPeriod = 2f;
	private const float artChcekPeriod = 1f;


	/// //////////////////////////////////////////////////////////////////////////
	/// Ui component
	/// //////////////////////////////////////////////////////////////////////////
	
	// Logo sprite
	public SpriteRenderer publisherLogo;
	public SpriteRenderer artLogo;

	/////////////////////////////////////////////////////////
	// local variable for seeing logo page time
	/////////////////////////////////////////////////////////

	// running time 
	float timer;
	

	/// //////////////////////////////////////////////////////////////////////////
	/// Fucntion
	/// //////////////////////////////////////////////////////////////////////////
	
	void Start()
	{
		timer = perfectenCheckPeriod;
		publisherLogo.enabled = true;
		artLogo.enabled = false;
	}
	
	void Update()
	{
		timer -= Time.deltaTime;
		// When the countdown drops below zero with the publisher logo showing, the logos swap and
		// the timer restarts at one second. When the art logo's second runs out, Title loads.
		if (timer < 0f)
		{
			if (publisherLogo.enabled)
			{
				publisherLogo.enabled = false;
				artLogo.enabled = true;

				timer = artChcekPeriod;
			}
			else
			{
				SceneManager.LoadScene("Title");
			}
		}
	}
	
}
