/*
 * Builds and caches, per name, a copy of a Spine skeleton's default skin whose attachments point
 * into a cloned atlas drawn with a cutoff material, and applies that skin to a given
 * SkeletonAnimation. The first request for a name clones the atlas, swaps in the material, and
 * rebuilds every default-skin attachment against the cloned regions. Later requests reuse the
 * cached skin and atlas, reloading the material only on pages whose renderer object can no longer
 * be read as a Material. initialize clears both caches.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class NPCatlasManager : MonoBehaviour {
	/// <summary>
	/// Both dictionaries share keys; a skin is only built after its atlas has been added.
	/// </summary>
	Dictionary<string, Skin> cutoffSkins = new Dictionary<string, Skin>();
	Dictionary<string, Atlas> cutoffAtlases = new Dictionary<string, Atlas>();

	public void initialize () {
		cutoffSkins.Clear();
		cutoffAtlases.Clear();
	}

	/// <summary>
	/// name selects both the cache entry and the material source, so skeletons applied under the
	/// same name share the skin built from whichever came first.
	/// </summary>
	public void applyCutoffSkin(string name, SkeletonAnimation anim){
		if(!cutoffSkins.ContainsKey(name)){
			addCutoffSkins(name, anim);
		}
		else{
			updateCutoffAtlasMaterial(name);
		}

		Skin skin = cutoffSkins[name];
		// Registers the skin with the skeleton data, makes it current, and resets slots so the new
		// skin's attachments show at once.
		anim.skeleton.data.skins.Add(skin);
		anim.skeleton.SetSkin(skin);
		anim.skeleton.SetSlotsToSetupPose();
	}

	void addCutoffSkins(string name, SkeletonAnimation anim){
		addCutoffAtlas(name, anim);
		Atlas targetAtlas = cutoffAtlases[name];

		Skin originalSkin = anim.skeleton.data.defaultSkin;
		Skin tempCutoffSkin = new Skin("cutoff");
		foreach(Slot slot in anim.skeleton.slots){
			// The skin's attachment lookups are indexed by slot, so the index is found from the
			// slot's name.
			int index = anim.skeleton.FindSlotIndex(slot.data.name);

			//normal
			List<Attachment> attachments = new List<Attachment>();
			List<string> attachmentNames = new List<string>();
			originalSkin.FindAttachmentsForSlot(index, attachments);
			originalSkin.FindNamesForSlot(index, attachmentNames);
			// index i pairs each clone with the name at the same position in the two lists filled
			// from this slot.
			for(int i = 0; i < attachments.Count; i ++){
				Attachment tempAttachment = AttachmentCloner.clone(attachments[i]);
				AtlasRegion region;
				// Region, mesh and skinned mesh attachments are repointed to the cloned region
				// with the same name. Other attachment types are added as cloned, without a region
				// lookup.
				if(attachments[i] is RegionAttachment){
					// If no cloned region has the name, Find returns null and the attachment's
					// renderer object becomes null.
					region = targetAtlas.regions.Find(delegate(AtlasRegion x) { return x.name == ((AtlasRegion)((RegionAttachment)attachments[i]).RendererObject).name; });
					((RegionAttachment)tempAttachment).RendererObject = region;
				}
				else if(attachments[i] is MeshAttachment){
					region = targetAtlas.regions.Find(delegate(AtlasRegion x) { return x.name == ((AtlasRegion)((MeshAttachment)attachments[i]).RendererObject).name; });
					((MeshAttachment)tempAttachment).RendererObject = region;
				}
				else if(attachments[i] is SkinnedMeshAttachment){
					region = targetAtlas.regions.Find(delegate(AtlasRegion x) { return x.name == ((AtlasRegion)((SkinnedMeshAttachment)attachments[i]).RendererObject).name; });
					((SkinnedMeshAttachment)tempAttachment).RendererObject = region;
				}
					
				tempCutoffSkin.AddAttachment(index, attachmentNames[i], tempAttachment);
			}
		}

		cutoffSkins.Add(name, tempCutoffSkin);
	}

	void updateCutoffAtlasMaterial(string name){
		if(!cutoffAtlases.ContainsKey(name)){
			return;
		}

		foreach(AtlasPage page in cutoffAtlases[name].pages){
			try{
				// The comparison's result is unused. If the rendererObject is null, a destroyed
				// Material, or not a Material at all, the cast or the name read throws, and the
				// catch reloads the cutoff material for that page.
				if(((Material)page.rendererObject).name == "doesnt matter"){

				}
			}
			catch(System.Exception){
				page.rendererObject = getCutoffMaterial(name);
			}
		}
	}

	void addCutoffAtlas(string name, SkeletonAnimation anim){
		// Only the first atlas asset is cloned. Cloned pages take the cutoff material, while
		// cloned regions keep their coordinates.
		Atlas targetAtlas = anim.skeletonDataAsset.atlasAssets[0].GetAtlas();
		List<AtlasPage> pages = new List<AtlasPage>();
		List<AtlasRegion> regions = new List<AtlasRegion>();
		Material material = getCutoffMaterial(name);

		foreach(AtlasPage originalPage in targetAtlas.pages){
			AtlasPage tempPage = cloneAtlasPage(originalPage);
			tempPage.rendererObject = material;
			pages.Add(tempPage);
		}
		foreach(AtlasRegion originalRegion in targetAtlas.regions){
			// The delegate below captures this local.
			AtlasRegion originalRegion2 = originalRegion;

			AtlasRegion tempRegion = cloneAtlasRegion(originalRegion);
			// Each region is repointed to the cloned page with the same name, so it renders with
			// the cutoff material.
			tempRegion.page = pages.Find(delegate(AtlasPage x) { return x.name == originalRegion2.page.name; });

			regions.Add(tempRegion);
		}

		Atlas targetTempAtlas = new Atlas(pages, regions);
		cutoffAtlases.Add(name, targetTempAtlas);
	}

	/// <summary>
	/// Picks the material source by name prefix. For example, a name like Dino_Big_Rex loads the
	/// dino material for Rex, the text after the last underscore. Names starting with Profession
	/// load name plus " (Cutoff)" from Resources, Soldier names go to the soldier bundle loader,
	/// and any other name loads from its cutscene actor folder.
	/// </summary>
	Material getCutoffMaterial(string name){
		if(name.StartsWith("Dino")){
			string dinoType = name.Substring(name.LastIndexOf("_") + 1);
			return AssetBundleResources.loadDinoCutoffMaterial(dinoType);
		}
		else if(name.StartsWith("Profession")){
			string path = name + " (Cutoff)";
			return Resources.Load<Material>(path);
		}
		else if(name.StartsWith("Soldier")){
			return AssetBundleResources.loadSoldierCutoffMaterial(name);
		}
		else{
			string path = "PvE/CutsceneActors/" + name + "/" + name + "_Material (Cutoff)";
			return Resources.Load<Material>(path);
		}
	}

	AtlasPage cloneAtlasPage(AtlasPage other){
		AtlasPage result = new AtlasPage();
		result.name = other.name;
		result.format = other.format;
		result.minFilter = other.minFilter;
		result.magFilter = other.magFilter;
		result.uWrap = other.uWrap;
		result.vWrap = other.vWrap;
		// Keeps the original renderer object; addCutoffAtlas overwrites it afterwards.
		result.rendererObject = other.rendererObject;
		result.width = other.width;
		result.height = other.height;

		return result;
	}

	AtlasRegion cloneAtlasRegion(AtlasRegion other){
		AtlasRegion result = new AtlasRegion();
		// Still points at the original page until addCutoffAtlas repoints it.
		result.page = other.page;
		result.name = other.name;
		result.x = other.x;
		result.y = other.y;
		result.width = other.width;
		result.height = other.height;
		result.u = other.u;
		result.v = other.v;
		result.u2 = other.u2;
		result.v2 = other.v2;
		result.offsetX = other.offsetX;
		result.offsetY = other.offsetY;
		result.originalWidth = other.originalWidth;
		result.originalHeight = other.originalHeight;
		result.index = other.index;
		result.rotate = other.rotate;

		// splits and pads are copied into new arrays so the clone does not share them with the
		// original; null stays null.
		if(other.splits != null){
			result.splits = new int[other.splits.Length];
			for(int i = 0; i < other.splits.Length; i ++){
				result.splits[i] = other.splits[i];
			}
		}

		if(other.pads != null){
			result.pads = new int[other.pads.Length];
			for(int i = 0; i < other.pads.Length; i ++){
				result.pads[i] = other.pads[i];
			}
		}

		return result;
	}
}
