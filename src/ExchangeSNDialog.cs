/*
 * Collects a serial number from the player for an exchange. initialize localises the labels and
 * wires the buttons. open clears the input box, applies a 16-length cap, and can play a bounce and
 * sound. Update keeps the length counter current while the dialog is visible. Confirming stores
 * the trimmed text in content and switches menuDialogs to exchangeCode; cancelling restores
 * defaultText and switches to back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

/// <summary>
/// A dialog for entering an exchange serial number.
/// </summary>
public class ExchangeSNDialog : UIDialog
{
	private DatabaseManager dbManager;
	private MenuDialogs menuDialogs;
	
	public TextMeshEx exchangeTitleLabel;
	public UILabel lengthLabel;

	public UIInputBox inputBox;
	public UIButton yesBtn, noBtn;
	
	private string defaultText = string.Empty;
	/// <summary>
	/// Used both as the input box cap in open and as the minimum length that yes accepts.
	/// </summary>
	private int maxLength = 16;
	
	public string content = string.Empty;
	
	//---------------------------------------------------
	public override void initialize()
	{
		dbManager = DatabaseManager.getRuntime();
		
		menuDialogs = transform.parent.GetComponent<MenuDialogs>();
		
		exchangeTitleLabel.setText(dbManager.localeString("dialogs", "exchange", "inputSN"));
		yesBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "confirm"));
		noBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "cancel"));
		
		UIEventListener eventListener;
		eventListener = yesBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.yes);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.yes);
		
		eventListener = noBtn.GetComponent<UIEventListener>();
		eventListener.OnTapDelegateList += new VoidDelegate(this.no);
		eventListener.OnPressEndDelegateList += new VoidDelegate(this.no);
		
		hide();
	}
	
	//-------------------------------------------------------------
	private void Update()
	{
		if (false == isHiding())
		{
			if (inputBox.maxLength > 0)
				lengthLabel.text = UIInputBox.getByteLength(inputBox.content).ToString() + "/" + inputBox.maxLength.ToString();
			else
				lengthLabel.hide();
		}
	}

	//-------------------------------------------------------------
	public void open(bool animated)
	{
		inputBox.content = string.Empty;
		inputBox.maxLength = maxLength;
		inputBox.keyBoardType = TouchScreenKeyboardType.Default;
		defaultText = string.Empty;
		
		if (maxLength > 0)
		{
			lengthLabel.text = UIInputBox.getByteLength(inputBox.content).ToString() + "/" + inputBox.maxLength.ToString();
			lengthLabel.show();
		}
		else
			lengthLabel.hide();
		
		show();
		
		if (animated)
		{
			BouncyEffect bouncyEffect = gameObject.AddComponent<BouncyEffect>();
			bouncyEffect.begin(0.4f, 1.5f, 1.5f, 0.05f, -0.10f);
			SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
		}
	}
	public override void show()
	{
		base.show();
	}
	public void close()
	{
		hide();
	}
	public override void hide()
	{
		base.hide();
	}

	//-------------------------------------------------------------
	public void yes(GameObject go)
	{
		content = inputBox.content;
		content = content.Trim();
		
		// Blank or whitespace-only input shows a message and resets the box to defaultText without
		// leaving the dialog.
		if (string.IsNullOrEmpty(content))
		{
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "exchange", "nullOrEmpty"), string.Empty));

			content = defaultText;
			inputBox.content = defaultText;
			
			return;
		}
		
		// Trimmed text shorter than maxLength is rejected with a message but stays in the box for
		// editing. Only input that reaches the cap switches to exchangeCode, and that switch
		// happens after content has been set.
		if (content.Length < maxLength)
		{
			StartCoroutine(SystemDialog.confirmDialog(dbManager.localeString("dialogs", "exchange", "invaild"), string.Empty));
			return;
		}
		
		menuDialogs.exchangeCode.turnOn();
	}
	public void no(GameObject go)
	{
		content = defaultText;
		menuDialogs.back.turnOn();
	}
}
