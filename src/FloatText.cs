/*
 * Fades and shrinks a floating TextMesh label once init has set its text, color, size and
 * lifetime, then destroys its GameObject when the countdown runs out. The TextMeshes in stexts get
 * the same text and size and fade along with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatText : MonoBehaviour
{
	private const float defaultTime = 0.8f;
	private TextMesh texts;

	public List<TextMesh> stexts = new List<TextMesh>();
	private float timer = -1f;
	private float maxTime = -1f;

	// ============================================================
	// unity

	void Start ()
	{
		this.GetComponent<Renderer>().sortingLayerName = "UI";
		this.GetComponent<Renderer>().sortingOrder = 2;
	}

	void Update ()
	{
		// timer starts at -1, so nothing animates until init supplies a lifetime and the main
		// TextMesh.
		if( timer < 0f) return;

		Color c = texts.color;
		// Alpha falls linearly from 1 to 0: with the 0.8 default, 0.4 seconds left gives 0.5.
		c.a = timer / maxTime;
		texts.color = c;

		for( int i = 0; i < stexts.Count; i++) {
			Color sc = stexts[i].color;
			// These labels multiply their current alpha each frame instead of setting it, so they
			// fade faster than the main text.
			sc.a *= timer / maxTime;
			stexts[i].color = sc;
		}


		transform.localScale -= new Vector3( 0.002f, 0.002f, 0);
		transform.localPosition -= new Vector3( 0f, 0f, 0.1f);
		timer -= Time.deltaTime;
		
		if( timer < 0f) {
			Destroy(gameObject);
		}
	}

	// ---------------------------------------------------
	// set
	// ---------------------------------------------------

	public void init( string _text, Color _color, int _fontSize, float _timer = defaultTime)
	{
		texts = GetComponent<TextMesh>();
		texts.text = _text;
		texts.color = _color;
		texts.fontSize = _fontSize;
		maxTime = _timer;
		timer = _timer;

		setStexts( _text, _fontSize);
	}

	public void setFontSize( int fontSize)
	{
		texts.fontSize = fontSize;
	}

	private void setStexts( string _text, int _fontSize)
	{
		for( int i = 0; i < stexts.Count; i++) {
			stexts[i].text = _text;
			stexts[i].fontSize = _fontSize;
		}
	}
}
