/*
 * Slides a menu panel between open at local x 0 and closed at x -0.68 with iTween, swapping
 * between a show button and a close button. Both flags are set as soon as a slide starts.
 * _isMenuOpen therefore already names the target, while _isMenuMoving blocks further clicks until
 * the completion callback clears it.
 */
using UnityEngine;
using System.Collections;

public class SliderPanel : MonoBehaviour {
	public UIButton showBtn;
	public UIButton closeBtn;
	public UIIcon bg;

	private bool _isMenuOpen;
	private bool _isMenuMoving;
	public bool isMenuOpen{
		get {return this._isMenuOpen;}
	}
	
	public bool isMenuMoving{
		get {return this._isMenuMoving;}
	}
	
	public void initialize(){

		// The panel starts open, with only the close button available.
		_isMenuOpen = true;
		_isMenuMoving = false;
		
		showBtn.hide();

        var listener = showBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += clickShowBtn;
        listener.OnPressEndDelegateList += clickShowBtn;
        listener = closeBtn.GetComponent<UIEventListener>();
        listener.OnTapDelegateList += clickCloseBtn;
        listener.OnPressEndDelegateList += clickCloseBtn;
    }
	
	/// <summary>
	/// Snaps straight to the open or closed position without animation, for example after hide cut
	/// a slide short.
	/// </summary>
	public void show(){
		if (_isMenuOpen)	{
			transform.localPosition = new Vector3(0,0,-0.1f);
			closeBtn.show();
			showBtn.hide();
		}
		else	{
			transform.localPosition = new Vector3(-0.68f,0,-0.1f);
			closeBtn.hide();
			showBtn.show();
		}
		bg.show();
	}
	
	public void hide(){
		// Stopping the tween leaves the panel wherever it was. Since _isMenuOpen already holds the
		// target, the next show snaps to it.
		if (_isMenuMoving) {
			iTween.Stop();
			_isMenuMoving = false;
		}

		showBtn.hide ();
		closeBtn.hide ();
		bg.hide();
	}
	
    public void clickShowBtn(GameObject go) {
        if (!_isMenuOpen && !_isMenuMoving)
        {
            Hashtable showMenuParam = new Hashtable ();
            showMenuParam.Add("x", 0f);
            showMenuParam.Add("easeType", "easeOutBack");
            showMenuParam.Add("loopType", "none");
            showMenuParam.Add("delay", .05f);
            showMenuParam.Add("time", .3f);
            showMenuParam.Add("islocal", true);
            // When the slide ends, iTween calls showMenuEnd by name on this object, which restores
            // the close button.
            showMenuParam.Add("oncomplete", "showMenuEnd");
            showMenuParam.Add("oncompletetarget", gameObject);
            iTween.MoveTo(gameObject, showMenuParam);
			
            _isMenuMoving = true;
            _isMenuOpen = true;
            showBtn.hide();
        }
    }
	
   
    public void clickCloseBtn(GameObject go) {

       
        if (_isMenuOpen && !_isMenuMoving)
        {
            Hashtable closeMenuParam = new Hashtable ();
            closeMenuParam.Add("x", -.68f);
            closeMenuParam.Add("easeType", "easeOutBack");
            closeMenuParam.Add("loopType", "none");
            closeMenuParam.Add("delay", .05f);
            closeMenuParam.Add("time", .3f);
            closeMenuParam.Add("islocal", true);
            // closeMenuEnd likewise brings back the show button when the slide ends.
            closeMenuParam.Add("oncomplete", "closeMenuEnd");
            closeMenuParam.Add("oncompletetarget", gameObject);
            iTween.MoveTo(gameObject, closeMenuParam);
        	
            _isMenuMoving = true;
            _isMenuOpen = false;
            closeBtn.hide();
        }
    }
 
    private void showMenuEnd() {
		
        _isMenuMoving = false;
        showBtn.hide();
        closeBtn.show();
    }

    private void closeMenuEnd() {

        _isMenuMoving = false;
        showBtn.show();
        closeBtn.hide();
    }
}
