/*
 * Builds a row of sprite text. init loads a sprite sheet and passes an id to setImageText.
 * createText spawns one child SpriteRenderer for that id under textContain or this object, and
 * rearrangement spaces the children side by side around the local origin according to anchor.
 * Colour and material are kept in fields so later sprites receive them, and the setters also apply
 * them to existing children. textImages holds the spawned children, and removeAllText destroys and
 * clears them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageText : MonoBehaviour
{
	public enum AnchorType
	{
		Left,
		Center,
		Right
	}

	// 이미지텍스트가 생성될 부모 오브젝트
	public Transform textContain;

	// 로드 할 스프라이트시트
	protected SpriteSheet	spriteSheet;

	// 로드 할 파일의 이름
	protected string		imageName;

	// 사용할 머터리얼
	protected Material		imageMaterial;

	// 이미지에 구성된 스프라이트들
	protected List<Transform>	textImages = new List<Transform>();

	// 컬러
	public float r { get { return textImages.Count != 0 ? textImages[0].GetComponent<SpriteRenderer>().color.r : 0;} }
	/// <summary>
	/// Like r, this reads the first spawned sprite's colour and gives 0 when none exist; b and a do
	/// the same.
	/// </summary>
	public float g { get { return textImages.Count != 0 ? textImages[0].GetComponent<SpriteRenderer>().color.g : 0;} }
	public float b { get { return textImages.Count != 0 ? textImages[0].GetComponent<SpriteRenderer>().color.b : 0;} }
	public float a { get { return textImages.Count != 0 ? textImages[0].GetComponent<SpriteRenderer>().color.a : 0;} }
	/// <summary>
	/// Returns the stored imageColor, not any sprite's current colour.
	/// </summary>
	public Color color { get { return imageColor; } }

	protected Color						imageColor = new Color(1,1,1);

	// 정렬
	public AnchorType anchor = AnchorType.Center;

	/// <summary>
	/// The sheet path includes the runtime database's locale.
	/// </summary>
	public virtual void init(int id, string name)
	{
		DatabaseManager database = DatabaseManager.getRuntime();

		imageName = name;
		spriteSheet = new SpriteSheet("PVP/Textures/Language/" + database.locale + "/" + imageName);
		setImageText(id);
	}

	public virtual void init(enumCastEffect castEffect, string name)
	{
		imageName = name;
		spriteSheet = new SpriteSheet("PVP/Textures/" + imageName);
		setImageText((int)castEffect);
	}

	/// <summary>
	/// Id 0 shows nothing. Each call appends a sprite, so earlier ones stay and are spaced together
	/// with the new one.
	/// </summary>
	public void setImageText(int id)
	{
		if (id == 0)
			return;

		createText(id);
		rearrangement();

	}

	public virtual void setTextColor(Color _color)
	{
		imageColor = new Color(_color.r, _color.g, _color.b, _color.a);

		for (int i = 0; i < textImages.Count; i++)
		{
			SpriteRenderer renderer = textImages[i].GetComponent<SpriteRenderer>();
			renderer.color = _color;
		}
	}

	public void setImageMaterial(Material material)
	{
		if (material == null)
			return;

		imageMaterial = material;

		for (int i = 0; i < textImages.Count; i++)
		{
			SpriteRenderer renderer = textImages[i].GetComponent<SpriteRenderer>();
			renderer.material = material;
		}
	}

	public void setTextColor(float r, float g, float b, float a)
	{
		setTextColor(new Color(r , g , b , a));
	}

	protected virtual void createText(int number)
	{
		// 해당 숫자에 따른 스프라이트 파일을 불러 온다.
		string numberString = number.ToString("000");
		// The sprite name is imageName, an underscore and the id padded to three digits: Defense
		// with 7 gives Defense_007. A missing sprite adds nothing.
		Sprite imageSprite = spriteSheet.get(imageName + "_" + numberString);
		if (imageSprite == null)
			return;

		// 오브젝트를 생성 한다.
		GameObject imageTextObject = new GameObject();
		imageTextObject.name = "ImageText";

		// 상위로 설정한다.
		imageTextObject.transform.localScale = new Vector3(1.0f, 1.0f, 0.0f);
		imageTextObject.transform.parent = textContain != null ? textContain : transform;
		imageTextObject.transform.localPosition = new Vector3();

		// 스프라이트 클래스와 스프라이트 파일을 추가 해줌
		SpriteRenderer spriteRenderer = imageTextObject.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = imageSprite;

		spriteRenderer.color = imageColor;

		if (imageMaterial != null)
		{
			spriteRenderer.material = imageMaterial;
		}

		// 텍스트 리스트에 추가
		textImages.Add(imageTextObject.transform);
	}

	protected void removeAllText()
	{
		foreach (Transform image in textImages)
		{
			Destroy(image.gameObject);
		}

		textImages.Clear();
	}

	protected virtual void rearrangement()
	{
		float width = 0.0f;

		// 전체 길이를 계산 한다.
		for (int imageIdx = 0; imageIdx < textImages.Count; ++imageIdx)
		{
			Transform image = textImages[imageIdx];
			Bounds imageBounds = image.GetComponent<SpriteRenderer>().bounds;

			// Bounds are in world space, so dividing by this object's lossy x scale gives widths
			// in its local units.
			width += (imageBounds.max.x - imageBounds.min.x) / transform.lossyScale.x;
		}

		float posX = 0.0f;
		
		// Center starts the left edge at minus half the total width, Left at 0, and Right at minus
		// the total so the text ends at the origin.
		switch (anchor)
		{
		case AnchorType.Center:
		{
			posX = -(width / 2);
		}
		break;
		case AnchorType.Left:
		{
			posX = 0;
		}
		break;
		case AnchorType.Right:
		{
			posX = -width;
		}
		break;

		}

		// 하나씩 이동시킴
		for (int imageIdx = 0; imageIdx < textImages.Count; ++imageIdx)
		{
			Transform image = textImages[imageIdx];
			Bounds imageBounds = image.GetComponent<SpriteRenderer>().bounds;

			// Each sprite is centred half its width past the running edge: widths 1 and 2 with
			// Center give total 3, edge -1.5, centres -1.0 and 0.5.
			image.localPosition = new Vector3(posX + ((imageBounds.max.x - imageBounds.min.x) / transform.lossyScale.x) / 2, image.localPosition.y, image.localPosition.z);
			// The step uses lossyScale, the same as the width and centre.
			posX += (imageBounds.max.x - imageBounds.min.x) / transform.lossyScale.x;
		}
	}

	public virtual void setTextLocalScale(Vector3 scaleSize)
	{
		for (int imageIdx = 0; imageIdx < textImages.Count; ++imageIdx)
		{
			Transform image = textImages[imageIdx];

			image.localScale = new Vector3(image.localScale.x * scaleSize.x, image.localScale.y * scaleSize.y, 1);
		}

		// Bounds change with scale, so positions are recomputed.
		rearrangement();
	}
}
