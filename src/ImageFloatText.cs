/*
 * Draws an integer as a row of digit sprites, with an optional sign, a percent sign and a leading
 * element icon, on top of the ImageText base. init builds an index map from the sprite sheet: 0 to
 * 9 are digits, 10 and 11 are plus and minus, and 12 is percent. setTextInt rebuilds the sprites
 * only when the value changes, then calls rearrangement to lay them out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ImageFloatText : ImageText 
{
	private int showText = 0;
	private bool addSymbols = false;
	private bool addPercent = false;
	private Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
	private Transform elementIcon;
	private Bounds elementIconBounds;
	private Bounds numberBounds;
	private SpriteSheet elementIconSpriteSheet;
	private bool firstTimeSet;

	public override void init(int group, string res)
	{
		spriteSheet = new SpriteSheet(res);
		
		List<Sprite> tempSprites = new List<Sprite>();
		
		// Index 0 takes the group's tenth frame and index i takes frame i-1: for group 2, digit 0
		// is number_29 and digit 3 is number_22.
		tempSprites.Add(spriteSheet.get("number_"+ (10*group+9).ToString()));
		for( int i = 1; i < 10; i++)
		{
			tempSprites.Add(spriteSheet.get("number_"+ (10*group+i-1).ToString()));
		}

		// Only these groups get sprites at indexes 10 to 12, so sign or percent output must not be
		// requested for other groups.
		if (group == 0 || group == 3 || group == 5 || group == 6) {
			tempSprites.Add (spriteSheet.get ("Type_" + group.ToString () + "_+"));
			tempSprites.Add (spriteSheet.get ("Type_" + group.ToString () + "_-"));
			tempSprites.Add (spriteSheet.get ("Type_" + group.ToString () + "_Percent"));
				}

		elementIconSpriteSheet = new SpriteSheet("UI/PVPItem/HealthBar/Textures/hp_bar_element");

		setSpriteList(tempSprites);
	}

	private void setSpriteList(List<Sprite> spritesList)
	{
		int i = 0 ;
		this.sprites.Clear();		

		foreach(Sprite s in spritesList)
		{
			this.sprites.Add(i, s);
			i++;
		}
	}

	public virtual void setTextInt(int intNumber, bool addPlus, bool addPercentSign = false)
	{
		addSymbols = addPlus;
		addPercent = addPercentSign;
		setTextInt(intNumber);
	}

	public virtual void setTextInt(int intNumber, Element element = Element.none, enumElementRelation elementRelation = enumElementRelation.None)
	{
		// Without symbols the value is shown unsigned, so -5 and 5 draw the same.
		if( !this.addSymbols)
			intNumber = Math.Abs(intNumber);
		// The first call always draws, even for 0; after that, an unchanged value returns early.
		if (!firstTimeSet) {
			firstTimeSet = true;
				} else if( this.showText == intNumber)
						return;
		removeAllText();

		// The icon is created before the digits, so it comes first in textImages.
		if(elementRelation == enumElementRelation.Strong || elementRelation == enumElementRelation.StrongNone)
			creatElementIcom(element);

		// add symbol 
		if( this.addSymbols)
		{
			// Zero counts as positive and gets a plus sign.
			if( intNumber >= 0)
			{
				this.createText(10);
			}
			else if( intNumber < 0)
			{
				this.createText(11);
			}
		}

		this.showText = intNumber;

		intNumber = System.Math.Abs(intNumber);

		// n counts the digits. Each step takes the leading i digits and subtracts ten times the
		// leading i-1 digits: for 472 at i = 2, this gives 47 - 40 = 7.
		int n = 0;
		int nn = intNumber;
		while( nn != 0)
		{
			nn /= 10;
			n++;
		}
		if( intNumber == 0)
		{
			this.createText(0);
		}
		else
		{
			for(int i = 1; i <= n; i++)
			{
				int nnn = intNumber / (int)System.Math.Pow(10, n-i);
				int bn = i==1? 0: intNumber / (int)System.Math.Pow(10, n-i+1)*10;
				
				this.createText(nnn-bn);
			}
		}


		if(addPercent)
		{
			this.createText(12);
		}
		// Sized after the digits because the scale is taken from the last digit's bounds.
		if(elementIcon!=null)
			setELementIconSize();
		this.rearrangement();
	}

	protected override void createText(int number)
	{
		GameObject go = new GameObject();
		
		go.name = "ImageText";
		go.transform.localScale = this.transform.localScale;
		go.transform.parent = this.textContain!=null? this.textContain : this.transform;
		go.transform.localPosition = Vector3.zero;
		
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		
		// numberBounds keeps the bounds of the last sprite created, which setELementIconSize
		// reads.
		sr.sprite = this.sprites[number];
		sr.color = this.imageColor;
		if(this.imageMaterial != null)
			sr.material = this.imageMaterial;
		this.textImages.Add(go.transform);
		numberBounds = sr.bounds;
	}

	private void creatElementIcom(Element element)
	{
		Sprite ts = null;
		switch(element)
		{
		case Element.fire: ts= elementIconSpriteSheet.get("ElementIcon_fire") ; break;
		case Element.water: ts= elementIconSpriteSheet.get("ElementIcon_water") ; break;
		case Element.wood: ts= elementIconSpriteSheet.get("ElementIcon_wood") ; break;
		}

		// Any element other than fire, water or wood draws no icon and leaves the elementIcon
		// field unchanged.
		if(ts == null)
			return ;

		
		GameObject go = new GameObject();
		
		go.name = "ElementIcon";
		go.transform.parent = this.textContain!=null? this.textContain : this.transform;
		go.transform.localPosition = Vector3.zero;
		
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();

		sr.sprite = ts;
		
		this.textImages.Add(go.transform);
		this.elementIcon = go.transform;
		elementIconBounds = sr.bounds;
	}

	private void setELementIconSize()
	{
		// Scales the icon so its height matches the number's: a 0.4-tall number and a 0.8-tall
		// icon give 0.5.
		float scale =(  numberBounds.max.y - numberBounds.min.y) / (  elementIconBounds.max.y - elementIconBounds.min.y);

		elementIcon.localScale = new Vector3(scale , scale );
	}

	public override void setTextLocalScale(Vector3 scaleSize)
	{
		for( int i = 0; i < this.textImages.Count; i++)
		{
			Transform tmp = this.textImages[i];
			if(tmp == elementIcon)
			{
				// The icon's height-matching scale is multiplied, while each digit's scale is
				// replaced outright.
				tmp.localScale = new Vector3(tmp.localScale.x  * scaleSize.x, tmp.localScale.y  * scaleSize.y, 1f);
				continue;
			}
			tmp.localScale = new Vector3(scaleSize.x, scaleSize.y, 1f);
		}
		
		this.rearrangement();
	}

	public override void setTextColor(Color _color)
	{
		this.imageColor = new Color( _color.r, _color.g, _color.b, _color.a);
		for( int i = 0; i < this.textImages.Count; i++)
		{
			// Digits take the full color; the icon keeps its own RGB and takes only the alpha, so
			// it fades with the text.
			if(this.textImages[i] != elementIcon)
			{
				SpriteRenderer sr = this.textImages[i].GetComponent<SpriteRenderer>();
				sr.color = _color;
				continue;
			}
			SpriteRenderer sr2 = this.textImages[i].GetComponent<SpriteRenderer>();
			sr2.color = new Color(sr2.color.r, sr2.color.g, sr2.color.b, _color.a);
		}
	}
}
