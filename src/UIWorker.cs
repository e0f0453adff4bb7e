/*
 * Turns a Villager avatar into a UI component. create asks the PeopleAtlasManager for a worker
 * avatar and attaches this component, Awake caches the Villager, Update advances its animation
 * only while the component is not hiding, and setCutoff passes a clipping rectangle to the
 * children, to its own renderer's "_ClippingArea" and to every accessory.
 */
using UnityEngine;

[RequireComponent(typeof(Villager))]
public class UIWorker : UIComponent
{
	public Villager villager;

	public UIWorker(){}

	protected override void Awake(){
		villager = GetComponent<Villager>();
		base.Awake();
	}

	private void Update(){
		if(!isHiding()){
			villager.sAnim.Update(Time.deltaTime);
		}
	}

	public override void setCutoff(bool _cutoff, Vector4 _cutoffArea){
		foreach (UIComponent uc in children){
			uc.setCutoff(_cutoff, _cutoffArea);
		}
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.SetVector("_ClippingArea", _cutoffArea);
		renderer.SetPropertyBlock(mpb);
		foreach (VillagerAccessory v in villager.accessories.Values){
			v.setCutoff(_cutoff, _cutoffArea);
		}
	}

	public static UIWorker create(People p, int country){
		Villager pobj = DatabaseManager.getRuntime().GetComponent<PeopleAtlasManager>().createWorkerAvatar(p, country, true);
		if(pobj != null){
			return pobj.gameObject.AddComponent<UIWorker>();
		}
		return null;
	}
}
