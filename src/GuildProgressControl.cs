/*
 * Draws a horizontal progress bar by scaling the middle sprite's x axis to the current value, with
 * separate left and right end caps. Update() shows the left cap once the value is non-zero and the
 * right cap once it reaches 1. A rallied flag swaps all three sprites between the normal and
 * "_Rallied" sets from the sprite sheet given to initialize(), which must be called before
 * rallied() or unRallied().
 */
using UnityEngine;

public class GuildProgressControl : UIIcon{
    private float curValue;
    public  float time = 0.5f;
    public  UIIcon progress;
    public  UIIcon progressLeft;
    public  UIIcon progressRight;
    
    private SpriteRenderer progressSprite;
    private SpriteRenderer progressLeftSprite;
    private SpriteRenderer progressRightSprite;
    
    private string srcPath = "InvestPoint";
    private bool isRallied = false;
    private float sideSize;
    
    private SpriteSheet icons = null;

    void Update() {
        if(isHiding()){
            return;
        }
        
        // An exact 0 hides only the left cap; any non-zero value shows both the middle and the
        // left cap.
        if(curValue == 0){
            progressLeft.hide();
        }else{
            progress.show();
            progressLeft.show();
        }
        
        if(curValue < 1f){
            progressRight.hide();
        }else{
            progressRight.show();
        }
    }

    public void initialize(SpriteSheet icons){
        progressSprite = progress.transform.Find("progress").GetComponent<SpriteRenderer>();
        progressLeftSprite = progressLeft.GetComponent<SpriteRenderer>();
        progressRightSprite = progressRight.GetComponent<SpriteRenderer>();
        this.icons = icons;
    }

    /// <summary>
    /// The value becomes the middle bar's x scale directly, so 0.5 draws it at half its full width.
    /// </summary>
    public void updateProgressBar(float value){
        this.curValue = value;
        Vector3 vector = progress.transform.localScale;
        progress.transform.localScale = new Vector3(value, vector.y, vector.z);
    }

    /// <summary>
    /// The flag makes repeated calls free; the sprites are reloaded only when the state actually
    /// changes.
    /// </summary>
    public void rallied(){
        if(!isRallied) {
            progressSprite.sprite = icons.get(srcPath + "_Rallied");
            progressLeftSprite.sprite = icons.get(srcPath + "_side_Rallied");
            progressRightSprite.sprite = icons.get(srcPath + "_side_Rallied");
            isRallied = true;
        }
    }

    public void unRallied(){
        if(isRallied) {
            progressSprite.sprite = icons.get(srcPath);
            progressLeftSprite.sprite = icons.get(srcPath + "_side");
            progressRightSprite.sprite = icons.get(srcPath + "_side");
            isRallied = false;
        }
    }
    
    /// <summary>
    /// Forwards the clipping area to the three child icons only.
    /// </summary>
    public override void setCutoff(bool _cutoff, Vector4 _cutoffArea) {
        progressLeft.setCutoff(_cutoff, _cutoffArea);
        progressRight.setCutoff(_cutoff, _cutoffArea);
        progress.setCutoff(_cutoff, _cutoffArea);
    }
}
