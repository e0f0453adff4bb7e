/*
 * Text field driven by the on-screen keyboard. startInput sets inputing and saves the text; OnGUI
 * opens the keyboard and copies its text into content, and closes on done, cancel or loss of
 * focus, restoring the saved text in the last two cases. Update redraws the text and blinks the
 * cursor after it.
 */
using UnityEngine;
using System.Text;

public class UIInputBox : UIComponent {
	/// <summary>
	/// The cursor shows for the first half of each period: visible from 0 to 0.7 s, hidden from 0.7
	/// to 1.4 s.
	/// </summary>
	private const float cursorBlinkPeriod = 1.4f;
	public bool inputing{get; private set;}
	/// <summary>
	/// Zero or negative leaves the length unlimited in OnGUI.
	/// </summary>
	public int maxLength = -1;
	public string content = string.Empty;
	protected TextMeshEx display;
	private TouchScreenKeyboard touchKeyboard;
	public TouchScreenKeyboardType keyBoardType{get; set;}
	protected Transform cursor;
	private float cursorTimer = 0f;
	private string defaultText = string.Empty;

	protected override void Awake() {
		inputing = false;
		// Needs child objects named Content and Cursor.
		display = transform.Find("Content").GetComponent<TextMeshEx>();
		cursor = transform.Find("Cursor").transform;
		var listener = GetComponent<UIEventListener>();
		listener.OnTapDelegateList += new VoidDelegate(startInput);
		listener.OnPressEndDelegateList += new VoidDelegate(startInput);
		base.Awake();
	}

	void Update(){
		if(isHiding()){
			return;
		}

		updateInfo();
		if(inputing){
			cursorTimer += Time.deltaTime;
			if(cursorTimer > cursorBlinkPeriod){
				cursorTimer -= cursorBlinkPeriod;
			}
			if(cursorTimer < cursorBlinkPeriod/2){
				cursor.GetComponent<Renderer>().enabled = true;
			}else{
				cursor.GetComponent<Renderer>().enabled = false;
			}
		}else{
			cursor.GetComponent<Renderer>().enabled = false;
		}
	}

	protected virtual void updateInfo(){
		display.setText(content);
		// Puts the cursor just right of the rendered text's edge, at the box's height.
		cursor.position = new Vector3(display.renderer.bounds.max.x+0.05f, transform.position.y, transform.position.z-0.1f);
	}

	void OnGUI(){
		if(inputing){
			if(touchKeyboard == null){
				TouchScreenKeyboard.hideInput = false;
				touchKeyboard = TouchScreenKeyboard.Open(content, keyBoardType);
			}else{
				if(maxLength > 0){
					content = trimToByte(touchKeyboard.text, maxLength);
				}else{
					content = touchKeyboard.text;
				}
				if(touchKeyboard.done){
					inputing = false;
					touchKeyboard = null;
				}else if(touchKeyboard.wasCanceled){
					content = defaultText;
					inputing = false;
					touchKeyboard = null;
				}else if(!touchKeyboard.active){
					content = defaultText;
					inputing = false;
					touchKeyboard = null;
				}
			}
		}
	}

	public static int getByteLength(string input){
		if(string.IsNullOrEmpty(input)){
			return 0;
		}
		int length = 0;
		for(int i = 0; i < input.Length; i++){
			// Any character that is not one byte in UTF-8 counts as 2; "a中" gives 3.
			if(Encoding.UTF8.GetBytes(input[i].ToString()).Length != 1){
				length += 2;
			}else{
				length++;
			}
		}
		return length;
	}

	public static string trimToByte(string input, int length){
		if(string.IsNullOrEmpty(input) || length == 0){
			return string.Empty;
		}
		if(length < 0){
			return input;
		}
		string trimed = string.Empty;
		for(int i = 0; i < input.Length; i++){
			// Grows the prefix one character at a time and stops at the first overflow; "a中b" with
			// length 2 gives "a".
			if(getByteLength(trimed + input[i]) <= length){
				trimed += input[i];
			}else{
				break;
			}
		}
		return trimed;
	}

	public void startInput(GameObject go){
		inputing = true;
		cursorTimer = 0f;
		// Kept so that a cancel or a lost keyboard can restore it.
		defaultText = content;
	}

	public override void show ()
	{
		display.setText(content);
		base.show ();
	}

	public override void hide ()
	{
		cursor.GetComponent<Renderer>().enabled = false;
		base.hide ();
	}
}
