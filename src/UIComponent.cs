/*
 * Base for UI elements: it caches its Renderer and Collider2D on first use, measures sprite size
 * in Awake and keeps a list of child components. show, hide and setCutoff visit the children
 * first, then switch this object's renderer and collider on or off, or swap its material between
 * the original one and the clipping one. addChild reparents a child and gives it the parent's
 * current hidden and cutoff state. checkInsideCutoff tests a screen point against the stored clip
 * rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

//UI基础组件类型
public abstract class UIComponent : MonoBehaviour {

	/// <summary>
	/// Records that a lookup found nothing, so a missing component is searched for only once.
	/// </summary>
	private enum ComponentStatus{
		notInitialized,
		notAttached
	}

	public int id;

	/// <summary>
	/// Clip rectangle as (minX, minY, maxX, maxY) in world units, going by checkInsideCutoff; zero
	/// means no clipping.
	/// </summary>
	protected Vector4 cutoffArea = Vector4.zero;
	protected Material originalMaterial = null;
	public Material cutoffMaterial = null;
	private Renderer _renderer;
	public new Renderer renderer{
		get{
			if(_renderer == null && _rendererStatus == ComponentStatus.notInitialized){
				_renderer = GetComponent<Renderer>();
				if(_renderer == null){
					_rendererStatus = ComponentStatus.notAttached;
				}
			}
			return _renderer;
		}
	}
	private ComponentStatus _rendererStatus = ComponentStatus.notInitialized;
	private Collider2D _collider2D;
	public new Collider2D collider2D{
		get{
			if(_collider2D == null && _colliderStatus == ComponentStatus.notInitialized){
				_collider2D = GetComponent<Collider2D>();
				if(_collider2D == null){
					_colliderStatus = ComponentStatus.notAttached;
				}
			}
			return _collider2D;
		}
	}
	private ComponentStatus _colliderStatus = ComponentStatus.notInitialized;
	public List<UIComponent> children = new List<UIComponent>();
	public bool debugDraw;
	public float width;
	public float height;
	/// <summary>
	/// Starts true, so a component counts as hidden until show is called.
	/// </summary>
	private bool _hide = true;

	public virtual Color color{ get; set;}

	public bool isHiding(){
		return _hide;
	}

	/// <summary>
	/// Keeps the starting material, which setCutoff later restores and whose texture it copies into
	/// the clipping material.
	/// </summary>
	protected virtual void Awake(){
		cutoffArea = Vector4.zero;
		if(renderer != null){
			originalMaterial = renderer.material;
			renderer.sortingLayerID = 0;
			renderer.sortingOrder = 0;
		}
		// Size comes from world-space bounds; for example, min x 1 and max x 3 give width 2.
		if(GetComponent<SpriteRenderer>() != null){
			var bounds = (renderer as SpriteRenderer).bounds;
			width = bounds.max.x-bounds.min.x;
			height = bounds.max.y-bounds.min.y;
		}
	}
	
	/// <summary>
	/// Outlines a width by height box with the transform position as its top-left corner.
	/// </summary>
	void OnDrawGizmosSelected(){
		if(debugDraw){
			float w = width;
			float h = height;
			Gizmos.color = Color.green;
			Gizmos.DrawLine(this.transform.position, this.transform.position+new Vector3(w, 0, 0));
			Gizmos.DrawLine(this.transform.position+new Vector3(w, 0, 0), this.transform.position+new Vector3(w, -h, 0));
			Gizmos.DrawLine(this.transform.position+new Vector3(w, -h, 0), this.transform.position+new Vector3(0, -h, 0));
			Gizmos.DrawLine(this.transform.position+new Vector3(0, -h, 0), this.transform.position);
		}
	}

	public virtual void show(){
		foreach(UIComponent child in children){
			child.show();
		}
		if(renderer != null){
			renderer.enabled = true;
		}
		if(collider2D != null){
			collider2D.enabled = true;
		}
		_hide = false;
	}

	public virtual void hide(){
		foreach(UIComponent child in children){
			child.hide();
		}
		if(renderer != null){
			renderer.enabled = false;
		}
		if(collider2D != null){
			collider2D.enabled = false;
		}
		_hide = true;
	}

	public virtual void setCutoff(bool _cutoff, Vector4 _cutoffArea = default(Vector4)){
		foreach(UIComponent child in children){
			child.setCutoff(_cutoff, _cutoffArea);
		}
		if(_cutoff){
			cutoffArea = _cutoffArea;
			if(renderer != null){
				renderer.material = cutoffMaterial;
				// The clipping material takes the original texture, and _ClippingArea receives the
				// rectangle.
				renderer.material.mainTexture = originalMaterial.mainTexture;
				renderer.material.SetVector("_ClippingArea", _cutoffArea);
			}
		}else{
			cutoffArea = Vector4.zero;
			if(renderer != null){
				renderer.material = originalMaterial;
			}
		}
	}

	/// <summary>
	/// 用cutoff区域来检测触摸点是否有效
	/// </summary>
	/// <returns><c>true</c>, if cutoff area was checked, <c>false</c> otherwise.</returns>
	/// <param name="mousePosition">Mouse position.</param>
	public bool checkInsideCutoff(Vector3 mousePosition){
		// A zero area means no clipping, so every point counts as inside.
		if(cutoffArea == Vector4.zero){
			return true;
		}
		// Lower bounds are inclusive and upper bounds exclusive; with the area (0,0,2,1), a point
		// at x=2 is outside.
		Vector2 worldMousePos = CameraControl.convertMousePositionToWorld(mousePosition, 0f);
		if(worldMousePos.x < cutoffArea.x || worldMousePos.x >= cutoffArea.z
		   || worldMousePos.y < cutoffArea.y || worldMousePos.y >= cutoffArea.w){
			return false;
		}
		return true;
	}

	//Parent methods
	public void addChild(UIComponent c){
		children.Add(c);
		c.gameObject.transform.parent = this.transform;
		if(isHiding()){
			c.hide();
		}else{
			c.show();
		}
		// The child clips only when the parent has a nonzero area; otherwise its original material
		// is put back.
		c.setCutoff(cutoffArea != Vector4.zero, cutoffArea);
	}

	public void removeChild(UIComponent c){
		// Destroys only objects that were really in the list.
		if(children.Remove(c)){
			Destroy(c.gameObject);
		}
	}

	public void removeAllChildern(){
		// Walks backwards because each removeChild call shrinks the list.
		for(int i = children.Count-1; i >= 0; i--){
			removeChild(children[i]);
		}
		children.Clear();
	}
}
