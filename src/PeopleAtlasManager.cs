/*
 * Builds Spine atlas pages and regions from JSON sheet descriptions under Resources, then uses
 * them to re-skin villager skeletons. initialize must run first: it fills the pages and regions
 * dictionaries, and every later lookup by region name reads them. Each sheet yields a normal page
 * and a " (Cutoff)" twin whose regions carry the suffixed name, and the isForUI flag picks between
 * the two sets. prepareAvatarSkin builds a new skin whose hair, head, body, leg and arm
 * attachments point at regions chosen from the villager's avatar data. createWorkerAvatar
 * instantiates a cached profession prefab and initializes it as a villager.
 */
using LitJson;
using Spine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PeopleAtlasManager : MonoBehaviour

    {

        /// <summary>
        /// Folder for both the atlas JSON text assets and the materials named by their "image"
        /// field; both are loaded from here.
        /// </summary>
        private const string defaultTextureResourcePath = "People/Textures/";

        private const string defaultAnimationResourcePath = "People/Animations/";



        /// <summary>
        /// Appended to page and region names to form the UI variant, so a cutoff material and
        /// cutoff regions must exist under the suffixed names.
        /// </summary>
        private const string cutoffPostfix = " (Cutoff)";



        /// <summary>
        /// Keyed by page name, including the suffixed cutoff names, and filled only by
        /// createAtlasPage.
        /// </summary>
        private Dictionary<string, AtlasPage> pages                 = new Dictionary<string, AtlasPage>();

        /// <summary>
        /// Keyed by region name across all sheets, so a name repeated in two sheets keeps the
        /// region created first.
        /// </summary>
        private Dictionary<string, AtlasRegion> regions              = new Dictionary<string, AtlasRegion>();



        /// <summary>
        /// Cache of loaded worker prefabs by resource path; initialize does not clear it, so
        /// entries survive a reload.
        /// </summary>
        private Dictionary<string, Transform> workerPrefabs         = new Dictionary<string, Transform>();



        /// <summary>
        /// Clears pages and regions before loading, so repeated calls rebuild from scratch instead
        /// of keeping stale entries.
        /// </summary>
        public void initialize() {

            TextAsset[] atlases = Resources.LoadAll<TextAsset>(defaultTextureResourcePath);



            pages.Clear();

            regions.Clear();



            foreach(TextAsset atlasJson in atlases) {

                addPage(atlasJson);

            }

        }

        private void addPage(TextAsset atlasJson) {

            // The JSON needs an "image" string and an "atlas" array of frame entries; a missing
            // "image" gives an empty page name.
            var json = JsonMapper.ToObject(atlasJson.text);

            string name = JsonToValue.String(json, "image", string.Empty);



            var page = createAtlasPage(name);

            // The cutoff page loads the material named image + " (Cutoff)", and the loop creates
            // every region once for each of the two pages.
            var cutoffPage = createAtlasPage(name + cutoffPostfix);

            for (int i = 0; i < json["atlas"].Count; i++) {

                createAtlasRegion(page, json["atlas"][i], false);

                createAtlasRegion(cutoffPage, json["atlas"][i], true);

            }

        }

        /// <summary>
        /// A repeated name returns the existing page, so sheets that share an image share one page.
        /// The material must exist and have a main texture, because the texture size becomes the
        /// page size that all UVs are divided by.
        /// </summary>
        private AtlasPage createAtlasPage(string name) {

            if(pages.ContainsKey(name)) {

                return pages[name];

            }



            AtlasPage page = new AtlasPage();

            page.name = name;

            page.format = Format.RGBA8888;

            page.minFilter = TextureFilter.Nearest;

            page.magFilter = TextureFilter.Nearest;

            page.uWrap = TextureWrap.ClampToEdge;

            page.vWrap = TextureWrap.ClampToEdge;

            page.rendererObject = Resources.Load<Material>(defaultTextureResourcePath + name);

            page.width = (page.rendererObject as Material).mainTexture.width;

            page.height = (page.rendererObject as Material).mainTexture.height;



            pages.Add(name, page);



            return page;

        }

        /// <summary>
        /// Reads "frame", "offset", "originalSize" and "rotate", and absent numeric fields become
        /// -1. The cutoff copy is checked and stored under the suffixed name, so both variants
        /// exist side by side.
        /// </summary>
        private AtlasRegion createAtlasRegion(AtlasPage page, JsonData json, bool isCreatingCutoff) {

            string name = JsonToValue.String(json, "name", string.Empty);

            if(isCreatingCutoff) {

                name += cutoffPostfix;

            }



            if(regions.ContainsKey(name)) {

                return regions[name];

            }



            AtlasRegion region = new AtlasRegion();

            region.page = page;

            region.name = name;

            region.x = JsonToValue.Int(json["frame"], "x", -1);

            region.y = JsonToValue.Int(json["frame"], "y", -1);

            region.width = JsonToValue.Int(json["frame"], "w", -1);

            region.height = JsonToValue.Int(json["frame"], "h", -1);

            region.offsetX = JsonToValue.Float(json["offset"], "x", -1);

            region.offsetY = JsonToValue.Float(json["offset"], "y", -1);

            region.originalWidth = JsonToValue.Int(json["originalSize"], "w", -1);

            region.originalHeight = JsonToValue.Int(json["originalSize"], "h", -1);

            region.index = -1;

            region.rotate = JsonToValue.Bool(json, "rotate", false);



            // JSON y counts down from the top of the sheet while v counts up, hence 1 minus the
            // ratio. Example on a 512x512 page with frame x=64, y=128, w=32, h=64, unrotated:
            // u=0.125, v=0.75, u2=0.1875, v2=0.625.
            region.u = (float)region.x / (float)region.page.width;

            region.v = 1f - (float)region.y / (float)region.page.height;

            // A rotated frame spans height pixels across and width pixels down the sheet, so the
            // two sizes swap when computing the far corner.
            if(region.rotate) {

                region.u2 = (float)(region.x + region.height) / (float)region.page.width;

                region.v2 = 1f - (float)(region.y + region.width) / (float)region.page.height;

            } else {

                region.u2 = (float)(region.x + region.width) / (float)region.page.width;

                region.v2 = 1f - (float)(region.y + region.height) / (float)region.page.height;

            }



            regions.Add(name, region);

            return region;









        }



        /// <summary>
        /// Accessories are looked up by gender and avatar ID and are attached only after
        /// addAvatarSkin has set the new skin on the skeleton.
        /// </summary>
        public void prepareAvatarSkin(Villager villager, int country, bool isForUI) {

            addAvatarSkin(villager, country, isForUI);



            string[] accessories = PeopleAtlasDatabase.getAccessoriesByID(villager.data.gender, villager.data.avatar.getAvatarID());

            foreach(string accessory in accessories) {

                villager.attachAccessory(accessory);

            }



        }



        /// <summary>
        /// Builds a fresh skin named "cutoff" or "avatar" and makes it the skeleton's skin. Only
        /// slots found in the skeleton data receive entries.
        /// </summary>
        private void addAvatarSkin(Villager villager, int country, bool isForUI) {

            string skinName = isForUI ? "cutoff" : "avatar";

            SkeletonAnimation sAnim = villager.sAnim;

            Skin defaultSkin = sAnim.skeleton.Data.DefaultSkin;



            Skin newSkin = new Skin(skinName);



            string[] replacedSlots = new string[] { "male_body", "male_hair", "male_head", "male_leg_left", "male_leg_right" };

            int index;

            AtlasRegion newRegion;

            RegionAttachment oldAttachment, newAttachment;

            // A slot that is missing from the skeleton, or that has no matching region, gets no
            // entry in the new skin.
            foreach (string name in replacedSlots) {

                index = sAnim.skeleton.Data.FindSlotIndex(name);

                newRegion = getAlternateRegion(name, villager.data.gender, villager.data.avatar, isForUI);

                if(index != -1 && newRegion != null) {

                    oldAttachment = defaultSkin.GetAttachment(index, name) as RegionAttachment;

                    newAttachment = replaceAttachmentWithRegion(oldAttachment, newRegion);

                    newSkin.AddAttachment(index, name, newAttachment);

                }

            }



            // Skeletons without a "male_arm_left" slot put the left arm in "battle_arm_left"
            // instead and use a different left-arm region name.
            bool noLeftArm = sAnim.skeleton.Data.FindSlotIndex("male_arm_left") == -1;



            string rightArm, leftArm;

            // Example for an ordinary avatar whose gender casts to 1, in country 3: the right arm
            // is "arm_113_right" and the left arm is "arm_113_left", or "arm_123_left" when there
            // is no male_arm_left slot. A country of 0 or less selects "none" for both arms.
            if (country <= 0) {

                rightArm = "none";

                leftArm = "none";

            } else if (villager.data.avatar.isSpecialAvatar == true) {

                rightArm = "arm_" + villager.data.avatar.head.ToString() + "_right";

                leftArm = (noLeftArm ? "battle_" : "") + "arm_" + villager.data.avatar.head.ToString() + "_left";

            } else {

                rightArm = "arm_" + ((int)villager.data.gender).ToString() + "1" + country.ToString() + "_right";

                leftArm = "arm_" + ((int)villager.data.gender).ToString() + (noLeftArm ? "2" : "1") + country.ToString() + "_left";

            }



            string slotName = "male_arm_right";

            index = sAnim.skeleton.Data.FindSlotIndex(slotName);

            if(index != -1) {

                // This is an indexer lookup: the composed name ("none" included), plus the suffix
                // for UI, must be a loaded region or a KeyNotFoundException is thrown.
                newRegion = regions[rightArm + (isForUI ? cutoffPostfix : "")];

                oldAttachment = defaultSkin.GetAttachment(index, slotName) as RegionAttachment;

                newAttachment = replaceAttachmentWithRegion(oldAttachment, newRegion);

                newSkin.AddAttachment(index, slotName, newAttachment);

            }



            slotName = noLeftArm ? "battle_arm_left" : "male_arm_left";

            index = sAnim.skeleton.Data.FindSlotIndex(slotName);

            if(index != -1) {

                newRegion = regions[leftArm + (isForUI ? cutoffPostfix : "")];

                oldAttachment = defaultSkin.GetAttachment(index, slotName) as RegionAttachment;

                newAttachment = replaceAttachmentWithRegion(oldAttachment, newRegion);

                newSkin.AddAttachment(index, slotName, newAttachment);

            }



            villager.sAnim.skeleton.SetSkin(newSkin);

        }

        /// <summary>
        /// The old attachment must be a non-null RegionAttachment from the default skin. Its
        /// placement (position, scale, rotation, size) is kept while the texture data comes from
        /// the region. UpdateOffset runs last because it derives the vertex offsets from every
        /// value set before it.
        /// </summary>
        private RegionAttachment replaceAttachmentWithRegion(RegionAttachment oldAttachment, AtlasRegion region) {

            RegionAttachment newAttachment = new RegionAttachment(oldAttachment.Name);



            newAttachment.RendererObject = region;

            newAttachment.SetUVs(region.u, region.v, region.u2, region.v2, region.rotate);

            newAttachment.RegionOffsetX = region.offsetX;

            newAttachment.RegionOffsetY = region.offsetY;

            newAttachment.RegionWidth = region.width;

            newAttachment.RegionHeight = region.height;

            newAttachment.RegionOriginalWidth = region.originalWidth;

            newAttachment.RegionOriginalHeight = region.originalHeight;



            newAttachment.X = oldAttachment.X;

            newAttachment.Y = oldAttachment.Y;

            newAttachment.ScaleX = oldAttachment.ScaleX;

            newAttachment.ScaleY = oldAttachment.ScaleY;

            newAttachment.Rotation = oldAttachment.Rotation;

            newAttachment.Width = oldAttachment.Width;

            newAttachment.Height = oldAttachment.Height;

            newAttachment.UpdateOffset();



            return newAttachment;

        }



        /// <summary>
        /// Maps one of five slot names to a region name; any other slot name leaves the name empty.
        /// Returns null when no region has that name, and addAvatarSkin then skips the slot.
        /// </summary>
        private AtlasRegion getAlternateRegion(string name, People.Gender gender, People.Data.Avatar avatar, bool isForUI) {

            string alternateName = string.Empty;



            // Example: hair 4 for a male avatar gives "male_hair_004", or "male_hair_004 (Cutoff)"
            // for UI.
            if(name == "male_hair") {

                alternateName = regionNameWithGender(gender, "hair", avatar.hair);



            } else if(name == "male_head") {

                alternateName = regionNameWithGender(gender, "head", avatar.head);



            } else if(name == "male_body") {

                alternateName = regionNameWithGender(gender, "body", avatar.body);



            } else if(name == "male_leg_left") {

                // Legs are keyed by the head ID for special avatars and by the gender number
                // otherwise; for example, gender 1 gives "leg_001_left".
                alternateName = regionName("leg", avatar.isSpecialAvatar ? avatar.head : (int)gender) + "_left";



            } else if(name == "male_leg_right") {

                alternateName = regionName("leg", avatar.isSpecialAvatar ? avatar.head : (int)gender) + "_right";



            }



            if(isForUI) {

                alternateName += cutoffPostfix;

            }



            if(regions.ContainsKey(alternateName)) {

                return regions[alternateName];

            }



            return null;

        }

        private string regionName(string prefix, int id) {
            // IDs of zero or below mean no part and map to the shared "none" region name.
            if(id <= 0) {
                return "none";
            }
            // The "000" format pads to three digits: 7 gives "007", while 1234 stays "1234".
            return prefix + "_" + id.ToString("000");
        }

        private string regionNameWithGender(People.Gender gender, string prefix, int id) {
            if(id <= 0) {
                return "none";
            }
            // Gender prints as its enum name, so male with prefix "head" and id 12 gives
            // "male_head_012".
            return gender + "_" + prefix + "_" + id.ToString("000");
        }



        /// <summary>
        /// Returns null for any non-worker. The prefab path is "Profession/" followed by the
        /// three-digit profession number, the profession name and the gender name, joined by
        /// underscores.
        /// </summary>
        public Villager createWorkerAvatar(People p, int country, bool isForUI) {

            if(p.type != People.Type.worker) {

                return null;

            }

            string workerPrefabName = ((int)p.profession).ToString("000") + "_" + p.profession.ToString();

            string path = "Profession/" + workerPrefabName + "_" + p.gender.ToString();

            // Each path is loaded only once, and the result is cached even when Resources.Load
            // returns null.
            if(workerPrefabs.ContainsKey(path) == false) {

                workerPrefabs.Add(path, Resources.Load<Transform>(path));

            }

            Transform obj = GameObject.Instantiate(workerPrefabs[path]);

            Villager villager = obj.GetComponent<Villager>();

            SkeletonAnimation skeAnim = villager.GetComponent<SkeletonAnimation>();



            if (isForUI) {

                NPCatlasManager npcAtlasManager = GetComponent<NPCatlasManager>();

                // For UI, the cutoff skin is chosen by the profession's animation folder plus the
                // renderer's shared material name. Update(0) applies it to the skeleton
                // immediately instead of on the next frame.
                npcAtlasManager.applyCutoffSkin("Profession/Animations/" + workerPrefabName + "/" + villager.GetComponent<Renderer>().sharedMaterial.name, skeAnim);

                skeAnim.Update(0);

            }



            People p2 = new People(p);

            // Keeps only the hundreds digit of the hair value and sets the final digit by gender:
            // hair 1234 becomes 204 for a male and 203 otherwise. The value is written to p2
            // before initialize reads it.
            p2.avatar.hair = p.avatar.hair % 1000 / 100 * 100 + (p.gender == People.Gender.male ? 4 : 3);

            villager.initialize(p2, country, isForUI);



            return villager;

        }

    }
