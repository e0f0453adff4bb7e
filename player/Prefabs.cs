// Prefabs as their files would hold them: a part's components, the children its code looks up and
// its editor-set fields, each filled with a placeholder part of the field's name and type. Builders
// are registered with Resources.registerPrefab under the path (or, for an asset bundle's prefab, the
// asset name) that the game loads; none of them runs the game's logic.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Prefabs
    {
        const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // A prefab holding T with its serialized parts filled in (unless "-": its fields are its code's
        // to set), plus what its code looks up: "path" a child, "path:Component" a child holding that
        // component, ".:Component" the component on the prefab itself.
        public static void part<T>(string path, params string[] children) where T : Component
        {
            Resources.registerPrefab(path, () => prefab(typeof(T), path.Substring(path.LastIndexOf('/') + 1), children));
        }

        // The same, with the fields set first that the editor gives other values than placeholders.
        public static void part<T>(string path, Action<T> set, params string[] children) where T : Component
        {
            Resources.registerPrefab(path, () =>
            {
                GameObject go = Engine.createPrefab(path.Substring(path.LastIndexOf('/') + 1));
                set(go.AddComponent<T>());
                return fillPrefab(go, typeof(T), children);
            });
        }

        static GameObject prefab(Type type, string name, params string[] children)
        {
            return fillPrefab(Engine.createPrefab(name), type, children);
        }

        // A scene's object holding T, filled in as a prefab is.
        public static T sceneObject<T>(string name, Transform parent, params string[] children) where T : Component
        {
            return fillPrefab(Build.obj(name, parent), typeof(T), children).GetComponent<T>();
        }

        public static T sceneObject<T>(string name, Transform parent, Action<T> set, params string[] children) where T : Component
        {
            GameObject go = Build.obj(name, parent);
            set(go.AddComponent<T>());
            return fillPrefab(go, typeof(T), children).GetComponent<T>();
        }

        static GameObject fillPrefab(GameObject go, Type type, string[] children)
        {
            body(go, type);
            parts(go, children);
            complete(go.GetComponent(type) ?? go.AddComponent(type), 0, Array.IndexOf(children, "-") < 0);
            return go;
        }

        // The children named (see part).
        static void parts(GameObject go, params string[] children)
        {
            foreach (string c in children)
            {
                if (c == "-") continue;
                string[] pc = c.Split(':');
                GameObject ch = pc[0] == "." ? go : child(go, pc[0]);
                if (pc.Length > 1) complete(add(ch, Type.GetType(pc[1] + ", Game") ?? Type.GetType(pc[1] + ", Plugins") ?? Type.GetType("UnityEngine." + pc[1] + ", UnityEngine")), 1, ch != go);
            }
        }

        // The child at path (names separated by '/'), made where missing.
        static GameObject child(GameObject go, string path)
        {
            Transform t = go.transform;
            foreach (string name in path.Split('/'))
            {
                Transform next = t.Find(name);
                if (next == null)
                {
                    next = new GameObject(name).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t.gameObject;
        }

        // What a part of that type stands on: art or text to draw, a collider and a listener to touch.
        static void body(GameObject go, Type type)
        {
            bool text = typeof(TextMesh).IsAssignableFrom(type) || typeof(TextMeshEx).IsAssignableFrom(type) || typeof(UILabel).IsAssignableFrom(type);
            bool skeleton = typeof(Spine.Unity.SkeletonRenderer).IsAssignableFrom(type);
            if (!typeof(Renderer).IsAssignableFrom(type) && go.GetComponent<Renderer>() == null)
            {
                if (text || skeleton) go.AddComponent<MeshRenderer>();
                else go.AddComponent<SpriteRenderer>();
            }
            if (text && type != typeof(TextMesh) && go.GetComponent<TextMesh>() == null) go.AddComponent<TextMesh>();
            // Art and text are touched as the UI's icons and labels too.
            if ((type == typeof(TextMesh) || type == typeof(TextMeshEx)) && go.GetComponent<UILabel>() == null) go.AddComponent<UILabel>();
            if (!text && !skeleton && !typeof(UIComponent).IsAssignableFrom(type) && go.GetComponent<SpriteRenderer>() != null && go.GetComponent<UIIcon>() == null) go.AddComponent<UIIcon>();
            if (typeof(MonoBehaviour).IsAssignableFrom(type) && !skeleton)
            {
                if (go.GetComponent<Collider2D>() == null) go.AddComponent<BoxCollider2D>();
                if (type != typeof(UIEventListener) && go.GetComponent<UIEventListener>() == null) go.AddComponent<UIEventListener>();
                if (typeof(UIGeneralHouse).IsAssignableFrom(type) && go.GetComponent<HouseBumper>() == null) go.AddComponent<HouseBumper>();
            }
        }

        // The component of that type on go, added with what it stands on when missing.
        static Component add(GameObject go, Type type)
        {
            if (type == typeof(Renderer)) type = typeof(SpriteRenderer);
            if (type == typeof(Collider2D)) type = typeof(BoxCollider2D);
            Component c = go.GetComponent(type);
            if (c != null) return c;
            body(go, type);
            if (type == typeof(HealthBar))
            {
                foreach (string side in new[] { "Health", "HealthLeft", "HealthRight" }) child(go, side).AddComponent<SpriteRenderer>();
            }
            c = go.GetComponent(type) ?? go.AddComponent(type);
            if (c is TextMeshEx) ((TextMeshEx)c).textMesh = go.GetComponent<TextMesh>();
            // Labels are written through their TextMeshEx too (setText); it stays disabled, so its
            // Update never writes its own text over what the label was given.
            if (c is UILabel && go.GetComponent<TextMeshEx>() == null)
            {
                TextMeshEx ex = go.AddComponent<TextMeshEx>();
                ex.textMesh = go.GetComponent<TextMesh>();
                ex.enabled = false;
            }
            return c;
        }

        // Each unset serialized field that names a part gets a child of the field's name holding it.
        public static T fill<T>(T component, int depth) where T : Component
        {
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(fieldFlags))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    object value = f.GetValue(component);
                    // An array the editor sized gets a part in each empty slot.
                    Array sized = value as Array;
                    if (sized != null && !f.FieldType.GetElementType().IsPrimitive)
                    {
                        for (int i = 0; i < sized.Length; i++)
                            if ((UnityEngine.Object)sized.GetValue(i) == null) sized.SetValue(make(f.FieldType.GetElementType(), f.Name + i, component.gameObject, depth), i);
                        continue;
                    }
                    if (value is UnityEngine.Object ? (UnityEngine.Object)value != null : value != null) continue;
                    object made = make(f.FieldType, f.Name, component.gameObject, depth);
                    if (made != null) f.SetValue(component, made);
                }
            }
            return component;
        }

        static object make(Type type, string name, GameObject parent, int depth)
        {
            if (type == typeof(Sprite)) return Resources.Load<Sprite>("placeholder/" + name);
            if (type.IsArray && type.GetElementType().IsPrimitive) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsArray && (typeof(Component).IsAssignableFrom(type.GetElementType()) || type.GetElementType() == typeof(Sprite) || type.GetElementType() == typeof(GameObject)))
            {
                // Art sets are indexed by enums (house types, elements, ranks): one picture for each.
                int n = type.GetElementType() == typeof(Sprite) ? 32 : 3;
                Array array = Array.CreateInstance(type.GetElementType(), n);
                for (int i = 0; i < n; i++) array.SetValue(make(type.GetElementType(), name + i, parent, depth), i);
                return array;
            }
            if (depth > 5) return null;
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                GameObject go = child(parent, name);
                if (go.GetComponent<Renderer>() == null) go.AddComponent<SpriteRenderer>();
                if (go.GetComponent<Animator>() == null) go.AddComponent<Animator>();
                return type == typeof(GameObject) ? (object)go : go.transform;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract && type != typeof(Renderer) && type != typeof(Collider2D)) return null;
            // Managers, houses, villagers and dinos are the scene's, found or handed over at run time.
            if (type.Name.EndsWith("Manager") || type == typeof(CameraControl) || typeof(House).IsAssignableFrom(type)
                || type == typeof(SLGpeople) || type == typeof(Villager) || type == typeof(Dino)) return null;
            return complete(add(child(parent, name), type), depth + 1, true);
        }

        static Component complete(Component c, int depth, bool filled)
        {
            if (filled && c is MonoBehaviour) fill(c, depth);
            Action<Component> finish;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                if (finishing.TryGetValue(t, out finish)) finish(c);
            return c;
        }

        // The pieces some parts copy from a template child, by the names their code looks up.
        static readonly Dictionary<Type, Action<Component>> finishing = new Dictionary<Type, Action<Component>>
        {
            { typeof(SLGtalker), c =>
                {
                    SLGtalker t = (SLGtalker)c;
                    t.speechBubblePrefab = prefab(typeof(Transform), "SpeechBubble", "SpeechBubble/Info:TextMeshEx", ".:SpeechBubble").transform;
                    t.statusBubblePrefab = prefab(typeof(Transform), "StatusBubble", "StatusBubble:StatusBubble", "StatusBubble/compareBtn/Label:TextMeshEx").transform;
                    t.goHomeBubblePrefab = prefab(typeof(GoHomeBubble), "GoHomeBubble").transform;
                    foreach (string n in new[] { "eventDoneBubblePrefab", "dialogBubblePrefab", "eventIssuerPrefab", "eventIssuerExPrefab", "merchandisePrefab" })
                        typeof(SLGtalker).GetField(n).SetValue(t, prefab(typeof(Transform), n).transform);
                } },
            { typeof(PeopleNumberBar), c => child(((PeopleNumberBar)c).pnbarMidPrefab.gameObject, "PeopleNumberDot").AddComponent<SpriteRenderer>() },
            { typeof(SoulNumberBar), c => child(((SoulNumberBar)c).dnbarMidPrefab.gameObject, "DinoNumberDot").AddComponent<SpriteRenderer>() },
            { typeof(ItemDisplay), c => parts(c.gameObject, "ItemBG:UIIcon", "ItemBG/Item:SpriteRenderer", "RuneBG:UIIcon", "RuneBG/Rune:SpriteRenderer",
                "DinoFG:UIIcon", "DinoFG/Dino:SpriteRenderer", "BattleItemBG:UIIcon", "BattleItemBG/BattleItem:SpriteRenderer",
                "EquipmentBG:UIIcon", "EquipmentBG/Equipment:SpriteRenderer", "AmountBG:UIIcon", "AmountBG/Amount:UILabel",
                "DinoAmountBG:UIIcon", "DinoAmountBG/Amount:UILabel", "BattleItemAmountBG:UIIcon", "BattleItemAmountBG/Amount:UILabel",
                "ItemInfo:UIIcon", "ItemInfo/Label:TextMeshEx") },
            // A counter stands on its number's label, as the scene's counters do (Scenes.counter).
            { typeof(NumberAddAnimation), c => ((NumberAddAnimation)c).targetLable = (UILabel)add(c.gameObject, typeof(UILabel)) },
            // A star row has its six stars and six potential ones (StarDisplay.Start counts them).
            { typeof(StarDisplay), c =>
                {
                    StarDisplay d = (StarDisplay)c;
                    for (int i = 0; i < StarDisplay.maxStars; i++)
                    {
                        d.stars.Add(Build.icon<UIIcon>("Star" + i, d.transform, i * StarDisplay.starWidth, 0f, StarDisplay.starWidth, StarDisplay.starWidth));
                        d.potentialStars.Add(Build.icon<UIIcon>("PotentialStar" + i, d.transform, i * StarDisplay.starWidth, 0f, StarDisplay.starWidth, StarDisplay.starWidth));
                    }
                } },
            // A dino's soldier in the dino select dialog: its switch button's label and its info bubble's texts.
            { typeof(SoldierCombatDisplay), c => parts(c.gameObject, "switchBtn/Label:TextMeshEx") },
            { typeof(SoldierInfoBubble), c => parts(c.gameObject, "Name:TextMeshEx", "Desc:TextMeshEx") },
            { typeof(HarvestItemBubble), c =>
                {
                    foreach (string n in new[] { "Treasure", "ItemWorking", "NewSpace", "Bonus" }) child(((HarvestItemBubble)c).itembarMidPrefab.gameObject, n).AddComponent<SpriteRenderer>();
                } },
        };

        // The system dialogs every scene can show (SystemDialog): the camera filter behind them,
        // the connecting splash and each dialog with the parts its code looks up.
        public static void systemDialogs()
        {
            Resources.registerPrefab("Camera/CameraFilter", () =>
            {
                GameObject go = Engine.createPrefab("CameraFilter");
                go.AddComponent<BoxCollider2D>();
                go.AddComponent<UIEventListener>();
                go.AddComponent<CameraFilter>();
                Build.art(Build.obj("Sprite", go.transform), CameraControl.screenWidth, CameraControl.screenWidth);
                return go;
            });
            Resources.registerPrefab("UI/SystemDialog/ConnectingSplash", () =>
            {
                GameObject go = Engine.createPrefab("ConnectingSplash");
                go.AddComponent<ConnectingSplash>();
                GameObject splash = Build.obj("ConnectingSplash", go.transform);
                splash.AddComponent<MeshRenderer>();
                splash.AddComponent<SkeletonFixedAnimation>();
                GameObject blocker = Build.obj("UIBlocker", go.transform);
                blocker.AddComponent<BoxCollider2D>();
                blocker.AddComponent<UIEventListener>();
                return go;
            });
            Resources.registerPrefab("UI/SystemDialog/ConfirmDialog", () =>
            {
                GameObject go = Engine.createPrefab("ConfirmDialog");
                ConfirmDialog d = go.AddComponent<ConfirmDialog>();
                d.label = Build.textEx("Label", go.transform);
                d.okBtn = button("OkButton", go.transform);
                return go;
            });
            // The text and the yes and no buttons (the input dialog adds its input box and count).
            foreach (string name in new[] { "YesNoDialog", "StoreLevelUpDialog", "InputDialog" })
            {
                Resources.registerPrefab("UI/SystemDialog/" + name, () =>
                {
                    GameObject go = Engine.createPrefab(name);
                    Build.textEx("Label", go.transform);
                    button("YesButton", go.transform);
                    button("NoButton", go.transform);
                    if (name == "InputDialog")
                    {
                        Build.label("Length", go.transform, 2f, -0.5f);
                        GameObject box = Build.touchable<UIIcon>("InputBox", go.transform, 0f, 0f, 4f, 0.6f).gameObject;
                        Build.textEx("Content", box.transform);
                        Build.art(Build.obj("Cursor", box.transform), 0.05f, 0.5f);
                        box.AddComponent<UIInputBox>();
                    }
                    go.AddComponent(Type.GetType(name + ", Game"));
                    return go;
                });
            }
            Resources.registerPrefab("UI/SystemDialog/ConfirmSpendSoulgemDialog", () =>
            {
                GameObject go = Engine.createPrefab("ConfirmSpendSoulgemDialog");
                ConfirmSpendSoulgemDialog d = go.AddComponent<ConfirmSpendSoulgemDialog>();
                d.label = Build.textEx("Label", go.transform);
                d.cost = Build.label("Cost", go.transform);
                d.yesBtn = button("YesButton", go.transform);
                d.noBtn = button("NoButton", go.transform);
                d.hintBoard = Build.icon<UIIcon>("HintBoard", go.transform);
                d.hintLabel = Build.textEx("Label", d.hintBoard.transform);
                return go;
            });
            // A new one for each announcement: its glow spins and confetti falls from its anchors.
            Resources.registerPrefab("UI/SystemDialog/AnnounceDialog", () =>
            {
                GameObject go = Engine.createPrefab("AnnounceDialog");
                AnnounceDialog d = go.AddComponent<AnnounceDialog>();
                d.label = Build.textEx("Label", go.transform);
                d.okBtn = button("OkButton", go.transform);
                d.glow = Build.art(Build.obj("Glow", go.transform), 4f, 4f).transform;
                d.confettiAnchors = new[] { Build.obj("ConfettiLeft", go.transform, -3f, 3f).transform, Build.obj("ConfettiRight", go.transform, 3f, 3f).transform };
                d.confettiPrefab = Engine.createPrefab("Confetti").transform;
                return go;
            });
            Resources.registerPrefab("UI/SystemDialog/TextInfoDialog", () =>
            {
                GameObject go = Engine.createPrefab("TextInfoDialog");
                TextInfoDialog d = go.AddComponent<TextInfoDialog>();
                d.scrollField = scrollField("ScrollField", go.transform, 8f, 4f);
                d.textField = Build.textEx("Text", d.scrollField.scrollContent.transform);
                d.closeBtn = Build.touchable<UIIcon>("CloseButton", go.transform, 4f, 2f, 0.6f, 0.6f).GetComponent<UIEventListener>();
                return go;
            });
            // The tribe's new level: its number, glow and arrow, the list of what it unlocks, the
            // confirm button and the filter that keeps touches from the village behind.
            Resources.registerPrefab("UI/SystemDialog/TribeLevelUpDialog", () =>
            {
                GameObject go = Engine.createPrefab("TribeLevelUpDialog");
                TribeLevelUpDialog d = go.AddComponent<TribeLevelUpDialog>();
                d.scrollAdder = scrollField("UnlockList", go.transform, 6f, 3f).gameObject.AddComponent<LevelUpDialogScrollAdder>();
                d.scrollAdder.levelUnlockPrefab = unlockRow().transform;
                Build.obj("LevelLabel", go.transform).AddComponent<ImageFloatText>();
                Build.art(Build.obj("LVupGlow", go.transform), 4f, 4f);
                Build.obj("LevelUpArrow", go.transform).AddComponent<Animator>();
                button("Confirm", go.transform);
                d.filter = Build.obj("Filter", go.transform).AddComponent<BoxCollider2D>();
                d.filter.gameObject.AddComponent<UIEventListener>();
                return go;
            });
            // The weekly rank notice: a background, arrow and bar for each of its kinds (up, down,
            // the week's result), the old and the new tier (plain and dissolving), the claw that
            // slashes a lost tier, fireworks, the tier's name and the confirm button.
            Resources.registerPrefab("UI/SystemDialog/RankLevelDialog", () =>
            {
                GameObject go = Engine.createPrefab("RankLevelDialog");
                RankLevelDialog d = go.AddComponent<RankLevelDialog>();
                d.anchor = Build.obj("Anchor", go.transform);
                Func<string, GameObject> piece = n => Build.obj(n, d.anchor.transform);
                Func<string, Transform, SpriteRenderer> art = (n, parent) => Build.art(Build.obj(n, parent), 2f, 2f);
                d.bgObjs = new[] { piece("LevelUpBG"), piece("LevelDownBG"), piece("LevelUpdateBG") };
                d.LevelUpAnchor = piece("LevelUpAnchor");
                d.LevelUpArrowAnchor = piece("LevelUpArrowAnchor");
                d.LVupBar = piece("LVupBar");
                d.LVupGlowAnchor = piece("LVupGlowAnchor");
                d.LevelDownAnchor = piece("LevelDownAnchor");
                d.LevelDownArrowAnchor = piece("LevelDownArrowAnchor");
                d.LVdownBar = piece("LVdownBar");
                d.LevelUpdateAnchor = piece("LevelUpdateAnchor");
                d.LVupdateBar = piece("LVupdateBar");
                d.ClawAnchor = piece("ClawAnchor");
                d.ClawDissolve = art("ClawDissolve", d.ClawAnchor.transform);
                d.RankTierFromAnchor = piece("RankTierFromAnchor");
                d.RankTierFroms = new[] { art("RankTierFrom", d.RankTierFromAnchor.transform), art("RankTierFromDissolve", d.RankTierFromAnchor.transform) };
                d.RankTierToAnchor = piece("RankTierToAnchor");
                d.RankTierTos = new[] { art("RankTierTo", d.RankTierToAnchor.transform), art("RankTierToDissolve", d.RankTierToAnchor.transform) };
                d.UnrankTierTextAnchor = piece("UnrankTierTextAnchor");
                d.UnrankTierText = Build.textEx("UnrankTierText", d.UnrankTierTextAnchor.transform);
                d.UnrankTierBG = art("UnrankTierBG", d.UnrankTierTextAnchor.transform);
                d.FireWorksParticle = piece("FireWorks").AddComponent<ParticleSystem>();
                d.SlashParticle = piece("Slash").AddComponent<ParticleSystem>();
                d.confirmBtn = button("ConfirmButton", d.anchor.transform);
                d.comfirmLabel = d.confirmBtn.transform.Find("Label").GetComponent<TextMeshEx>();
                // What dissolves (RankLevelDialog.setSpriteDissolve) has the dissolving material.
                d.ClawDissolve.sharedMaterial = d.RankTierFroms[1].sharedMaterial = new Material(Shader.Find("Dissolve"));
                d.tierNameLabelAnchor = piece("TierNameAnchor");
                d.tierNameLabel = Build.textEx("TierName", d.tierNameLabelAnchor.transform);
                d.tierSprites = (Sprite[])make(typeof(Sprite[]), "tier", go, 0);
                return go;
            });
            // The dino placed in the House of Chiefs, shown again when the membership ends: its
            // head, soul level and experience bar, the remove, put and confirm buttons with their
            // labels, and the "+N" that rises when experience comes in.
            part<HocDinoInfoDialog>("UI/MenuDialog/HocDinoInfoDialog");
        }

        // A scroll field of w by h with its content.
        public static UIScrollField scrollField(string name, Transform parent, float w, float h)
        {
            UIScrollField f = Build.touchable<UIScrollField>(name, parent, 0f, 0f, w, h);
            f.width = w;
            f.height = h;
            f.scrollContent = Build.obj("Content", f.transform).AddComponent<UIContent>();
            return f;
        }

        // A row of the level-up dialog's list: the unlock's picture and text, and its sparkles.
        static GameObject unlockRow()
        {
            GameObject row = Engine.createPrefab("LevelUpUnlockDisplay");
            Build.art(row, 6f, 1f);
            LevelUpUnlockDisplay d = row.AddComponent<LevelUpUnlockDisplay>();
            d.icon = Build.icon<UIIcon>("Icon", row.transform, -2.5f, 0f, 0.8f, 0.8f);
            d.unlockDes = Build.label("Description", row.transform);
            d.spfx = Build.obj("Spfx", row.transform).transform;
            Build.obj("Sparkle", d.spfx).AddComponent<ParticleSystem>();
            return row;
        }

        // A dialog's button with its label.
        public static UIButton button(string name, Transform parent)
        {
            UIButton b = Build.touchable<UIButton>(name, parent, 0f, 0f, 2f, 0.6f);
            Build.textEx("Label", b.transform);
            return b;
        }

        // The village's prefabs: the tribe's background (an asset bundle's), the houses and towers
        // with their SLG overlays, the totem, the zoos, the villagers and animals, the guide bars
        // and the dialogs the village opens.
        public static void village()
        {
            // The server's background bundle "background/background_01" holds it.
            Resources.registerPrefab("Background_01", () => background("Background_01"));
            Resources.registerPrefab("Houses/BuildingAvatar", () =>
            {
                GameObject go = Engine.createPrefab("BuildingAvatar");
                go.AddComponent<MeshRenderer>();
                go.AddComponent<SkeletonAnimation>();
                child(go, "building/pivot").AddComponent<SpriteRenderer>();
                return go;
            });
            // Towers get their avatar from BuildingAvatar (HouseManager.appendAvatar).
            foreach (string tower in new[] { "voodooTower_001", "arrowTower_001", "arrowTower_002" }) part<Tower>("Houses/" + tower, "-");
            part<SLGTower>("Houses/SLGHouseItem/SLGTower", ".:HouseBumper", "constructionSign/soulgemIcon:UIIcon");
            Resources.registerPrefab("Houses/SLGHouseItem/TowerGlow", () =>
            {
                GameObject go = Engine.createPrefab("TowerGlow");
                go.AddComponent<SpriteRenderer>();
                return go;
            });
            part<GuildSign>("Guild/GuildSign", ".:HouseBumper");
            part<StopSign>("Houses/Enter/StopSign", "stopsign", "hint:TextMeshEx");
            part<Frontgate>("Houses/Enter/Frontgate", "Door", "door_smoke", "BreakPiece", "Foreground", "DoorExplosion:SkeletonAnimation", "BackgroundPiece", "ForegroundPiece");
            part<PostOffice>("Houses/PostOffice");
            part<ExpandSign>("Houses/Enter/ExpandSign", ".:HouseBumper", "Label:TextMeshEx", "LevelRequire:TextMeshEx", "Gold_Small:SpriteRenderer", "Cost:TextMesh");
            part<Totem>("Totem/Totem", "Avatar:SkeletonAnimation", "Avatar/TotemBottom/Pivot", "Avatar/TotemMiddle/Pivot", "Avatar/TotemTop/Pivot");
            // The totem's bottom for tribe levels 1 to 9, and 10 to 19.
            foreach (string bottom in new[] { "TotemBottom_01", "TotemBottom_02" })
            {
                Resources.registerPrefab("Totem/" + bottom, () =>
                {
                    GameObject go = Engine.createPrefab(bottom);
                    child(go, "CountryMarker").AddComponent<SpriteRenderer>();
                    return go;
                });
            }
            Resources.registerPrefab("Totem/TotemTop", () =>
            {
                GameObject go = Engine.createPrefab("TotemTop");
                go.AddComponent<SpriteRenderer>();
                return go;
            });
            part<SLGTotem>("Totem/SLGTotem", ".:HouseBumper");
            // The animation of an active blessing over the totem (staticBlessing's componentId).
            part<BlessingAnim>("Totem/Blessings/BlessingAnim_01");
            part<FortuneSculpture>("Houses/FortuneSculpture", ".:Animator");
            part<EvoWorkshop>("Houses/EvoWorkshop_001", ".:HouseBumper");
            // The House of Chiefs' building site while its construction missions run: what
            // materials it asks for (300 wood and 300 stone, three times a new member's stock and
            // within the first level's storage), its animator, and its building panel, where each
            // material is dragged from the panel's start area into the area over the site. Keen,
            // the builder who runs its steps, is a villager of his own as the stone is, his data
            // the empty one the editor keeps. Then the finished house.
            part<HOCconstruction>("Houses/HOCconstruction", h =>
            {
                h.materialPanel = sceneObject<HOCmaterial>("materialPanel", h.transform, m => m.required = new int[] { 300, 300 });
                h.buildingPanel = sceneObject<HOCbuildingPanel>("buildingPanel", h.transform, p =>
                {
                    p.hocConstruction = h;
                    p.dragStartArea = Build.touchable<UIIcon>("dragStartArea", p.transform, -3f, 0f, 1.5f, 1.5f, -1f).GetComponent<BoxCollider2D>();
                    p.dragEndArea = Build.obj("dragEndArea", p.transform, 0f, 0f, -1f).AddComponent<BoxCollider2D>();
                    p.dragEndArea.size = new Vector2(2f, 2f);
                });
            });
            part<Villager>("Tribe/Keen", v =>
            {
                v.gameObject.AddComponent<MeshRenderer>();
                v.sAnim = v.gameObject.AddComponent<SkeletonAnimation>();
                v.data = new People();
            }, "-", "SLGPeople:SLGwalker", "SLGPeople:SLGdrager", "SLGPeople:AIcontroller", "SLGPeople/Head", "SLGPeople:SLGtalker", "SLGPeople:SLGpeople");
            part<HOCavatar>("Houses/HouseOfChiefs");
            part<GatheringCamp>("Houses/GatheringCamp");
            part<Farmhouse>("Houses/Farmhouse");
            part<Apiary>("Houses/Apiary");
            part<Barrack>("Houses/Barrack");
            part<HealingShrine>("Houses/HealingShrine", ".:HouseBumper");
            Resources.registerPrefab("UI/HouseDialog/ChooseBuildingDialog", () =>
            {
                GameObject go = Engine.createPrefab("ChooseBuildingDialog");
                foreach (string c in new[] { "Title", "ButtonCancel", "ButtonBack" }) add(child(go, c), c == "Title" ? typeof(TextMeshEx) : typeof(UIEventListener));
                foreach (HouseType type in new[] { HouseType.voodooTower, HouseType.arrowTower, HouseType.eggTower, HouseType.wall })
                {
                    ChooseBuildingDisplay card = (ChooseBuildingDisplay)add(child(go, type.ToString()), typeof(ChooseBuildingDisplay));
                    card.type = type;
                    fill(card, 1);
                    add(card.button.gameObject, typeof(UIEventListener));
                }
                add(go, typeof(ChooseBuildingDialog));
                return go;
            });
            part<Maiasaura>("Dino/Maiasaura", "-", ".:SkeletonAnimation", "Mouth");
            part<Villager>("People/People", "-", ".:SkeletonAnimation");
            part<SLGpeople>("People/SLGPeople", ".:SLGwalker", ".:SLGdrager", ".:AIcontroller", "Head", ".:SLGtalker");
            // The backpacks of visitors (Villager.attachRandomBackpack), following a bone of their skeleton.
            foreach (string pack in new[] { "Backpack_01", "Backpack_02" }) part<Backpack>("People/" + pack, ".:BoneFollower");

            // The zoos' side: an enclosure (a feed icon for each of the four zoo types), the lab,
            // the build sign, the back door and the nation war tower.
            part<Zoo>("DinoZoos/DinoZoo", z => z.feeds = new SpriteRenderer[4], ".:HouseBumper", "NewBuildingHint:Animator", "NewBuildingHint/NewBuildingHint:SpriteRenderer");
            part<DinoLab>("DinoZoos/DinoLab", "Watchtower/Maya");
            part<BuildZooSign>("Houses/Enter/BuildZooSign", ".:HouseBumper", "resourcePanel/HaveRes/HaveResText:TextMeshEx", "resourcePanel/NeedRes/NeedResText:TextMeshEx");
            part<Backdoor>("DinoZoos/Backdoor");
            part<NationWarTower>("NationWar/NationWarTower", ".:HouseBumper");
            // A dino in its skin (the server's bundle "dino/dinoskin_<id>" for each skin of staticDinoSkin):
            // its skeleton on a mesh, its HP and HP bar.
            foreach (LitJson.JsonData skin in LitJson.JsonMapper.ToObject(Resources.Load<TextAsset>("StaticData/staticDinoSkin").text))
                part<Dino>("DinoSkin_" + skin["id"], d => d.gameObject.AddComponent<MeshRenderer>(), "-", ".:MeshFilter", ".:SkeletonFixedAnimation", ".:HPController", "HPBar:HealthBar");
            // What a raid leaves (SLGtribalManager.createGhostFire): the big ghost fire with the
            // raider's picture, the small ones, and the scorched ground and burning houses.
            part<SLGBigGhostFire>("Tribe/BigGhostfire", "-", "Ghostfire:SkeletonAnimation", "AttackerNameBG:SpriteRenderer", "AttackerNameBG/FBImage:SpriteRenderer");
            part<SLGghostfire>("Tribe/Ghostfire", "Ghostfire:SkeletonAnimation");
            foreach (string scorch in new[] { "Dirt01", "Dirt02", "Dirt03", "Dirt04", "Shit", "VillageFire01", "VillageFire02", "VillageFire03" }) part<SLGfireAndDirt>("Tribe/" + scorch);
            // The village's animals and walkers.
            part<Sandwichman>("Tribe/Sandwichman", "Sandwichman:SkeletonAnimation");
            part<Dog>("Tribe/Dog", ".:PetWalker", "Dog:SkeletonAnimation");
            part<Cat>("Tribe/Cat_01", ".:PetWalker", "Cat:SkeletonAnimation");
            part<Cat>("Tribe/Cat_02", ".:PetWalker", "Cat:SkeletonAnimation");
            // What the village events bring: the pests a tap drives off (bee, flies, hog, wolf, the
            // latter two caught in a cage), the lost basket, the rocks, the thief's coins, the spy's
            // cage, and what a villager holds up (cup, basket) on a bone of its skeleton.
            part<Bee>("Tribe/Bee", "Bee:SkeletonAnimation");
            part<Flys>("Tribe/Flys");
            foreach (string pest in new[] { "Hog", "Wolf" })
                Resources.registerPrefab("Tribe/" + pest, () => prefab(pest == "Hog" ? typeof(Hog) : typeof(Wolf), pest, ".:PetWalker", pest + ":SkeletonAnimation", "CageFront:SkeletonAnimation", "CageRear:SkeletonAnimation"));
            part<Basket>("Tribe/Basket");
            part<Rocks>("Tribe/Rocks", "Rock:SpriteRenderer");
            part<ThiefCoin>("Tribe/ThiefCoin", "Coin:SpriteRenderer");
            part<SpyCage>("Tribe/SpyCage", "Cage:SkeletonAnimation");
            foreach (string held in new[] { "Cup", "Basket_Hand" })
            {
                Resources.registerPrefab("Tribe/" + held, () =>
                {
                    GameObject go = Engine.createPrefab(held);
                    go.AddComponent<SpriteRenderer>();
                    go.AddComponent<BoneFollower>();
                    return go;
                });
            }
            // The stone is a villager of its own, its SLG side a child as People/SLGPeople holds it.
            part<Villager>("Tribe/NPC_Stone", v =>
            {
                v.gameObject.AddComponent<MeshRenderer>();
                v.sAnim = v.gameObject.AddComponent<SkeletonAnimation>();
            }, "-", "SLGPeople:SLGwalker", "SLGPeople:SLGdrager", "SLGPeople:AIcontroller", "SLGPeople/Head", "SLGPeople:SLGtalker", "SLGPeople:SLGpeople");
            // The guide bar with the art it stretches to its text: its background's three pieces and
            // the flash lights.
            part<MissionGuideBar>("UI/SLG/MissionGuideBar", b =>
            {
                foreach (string piece in new[] { "bgLeft", "bgCenter", "bgRight", "FlashLightRight", "FlashLightLeft" })
                    typeof(MissionGuideBar).GetField(piece).SetValue(b, Build.art(Build.obj(piece, b.transform), 0.3f, 0.6f).gameObject);
            });
            // The numbers that float up off the counters: gains in green, losses in red (number
            // groups with a sign).
            part<PVPFloatTextController>("UI/PVPItem/FloatText/NumberAddAnimation", t => floatText(t, PVPFloatTextController.ImageType.TYPE_3_G), ".:Rigidbody2D", ".:ImageFloatText");
            part<PVPFloatTextController>("UI/PVPItem/FloatText/NumberReduceAnimation", t => floatText(t, PVPFloatTextController.ImageType.TYPE_3_R), ".:Rigidbody2D", ".:ImageFloatText");
            part<MissionTutorialTutor>("PvE/Tutorial/MissionTutorialTutor", "blocker:UIEventListener");
            pvpDialogs();
            dinoDialogs();
            cutscenes();
        }

        // The cutscene player that the teaching missions' tutors play their cutscenes on
        // (MissionTutorialTutor.getCutscenePlayer): the cameraman on itself, the stage's title bar,
        // the talk bubble (its speaker, line, icon and blinking next button), the blocker over the
        // screen and its stage positions. And the actors it loads (CutscenePlayer.loadCutsceneActor),
        // each on its skeleton with the speech bubble over its head.
        static void cutscenes()
        {
            part<CutscenePlayer>("PvE/CutscenePlayer", ".:CutsceneCameraman", "TitleBar_BG:SpriteRenderer", "TitleBar_BG/Title:TextMeshEx",
                "TalkBubble:CutsceneTalkBubble", "ScreenBlocker:UIEventListener");
            foreach (string actor in new[] { "Keen", "Maya", "Stone" })
                part<CutsceneNPC>("PvE/CutsceneActors/" + actor, ".:SkeletonAnimation", "Head/CutsceneSpeechBubble:CutsceneSpeechBubble", "Head/CutsceneSpeechBubble/Icon");
        }

        // The dino dialogs (WindowManager.dinoDialogs) with their leveling dialog: the teaching
        // missions' tutors (MissionFSM) look whether it is open while a window is shown.
        static void dinoDialogs()
        {
            part<DinoDialogs>("UI/DinoDialog/DinoDialogs", ".:BoxCollider2D", ".:UIEventListener", "blocker:UIEventListener");
            List<string> leveling = new List<string> { "ConfirmButton:UIButton", "ConfirmButton/Coin:UIIcon", "ConfirmButton/Label:UILabel", "Title:TextMeshEx",
                "TributeDinoArea:UIEventListener", "TributeDinoArea/ChooseDinoHint/Hint1:TextMeshEx", "TributeDinoArea/ChooseDinoHint/Hint2:TextMeshEx",
                "ButtonCancel:UIEventListener", "ButtonBack:UIEventListener" };
            foreach (string side in new[] { "MergeDinoInfo(Before)", "MergeDinoInfo(After)" })
            {
                leveling.Add(side + "/Name:TextMeshEx");
                foreach (string label in new[] { "Level", "XP", "HP", "DPS", "SoulLevel", "SoulXP" }) leveling.Add(side + "/" + label + ":UILabel");
                foreach (string bar in new[] { "XPBar", "SoulXPBar" }) leveling.Add(side + "/" + bar + ":HealthBar");
            }
            part<DinoLevelingDialog>("UI/DinoDialog/DinoLevelingDialog",
                d => d.tributeDinoHint = Build.icon<UIIcon>("TributeHint", Build.obj("TributeDinoArea", d.transform).transform), leveling.ToArray());
        }

        // The PvP dialogs (WindowManager.pvpDialogs), which the village opens for a raided member:
        // the defence report with a row and revenge button for each report, the scouting panels of
        // the opponent that revenge finds (with the minimap of its houses), the friend list, and
        // the mode, record and dino select dialogs that its code makes from their prefabs.
        static void pvpDialogs()
        {
            part<PvPDialogs>("UI/PvPDialog/PvPDialogs", d =>
            {
                d.pvpNotificationDialog = sceneObject<PvPNotificationDialog>("PvPNotificationDialog", d.transform,
                    n => scrollField("ScrollField", n.transform, 7f, 4f).gameObject.AddComponent<PvPNotificationScrollAdder>().pvpNotificationPrefab = reportRow(),
                    "Title:TextMeshEx", "Lose:TextMeshEx", "OKButton:UIButton", "OKButton/Label:TextMeshEx");
                d.pvpOpponentSelectDialog = sceneObject<PvPOpponentSelectDialog>("PvPOpponentSelectDialog", d.transform,
                    "Left/LootLabel:TextMeshEx", "Right/EnemyInfoLabel:TextMeshEx", "Right/GuildInfo:PvPGuildInfoDisplay", "Right/RankInfo/Rank:TextMesh",
                    "Top/Countdown:TextMeshEx", "BottomLeft/InfoBtn:UIButton", "BottomRight/Attack:UIButton", "BottomRight/Attack/Label:TextMeshEx",
                    "BottomRight/Refresh:UIButton", "BottomRight/Refresh/Gold_Small:UIIcon", "BottomRight/Refresh/SoulStone_Small:UIIcon",
                    "BottomRight/Refresh/RefreshLabel:TextMeshEx", "BottomRight/Refresh/Coin:UILabel",
                    "InfoBubble:UIIcon", "InfoBubble/CancelBtn:UIButton", "InfoBubble/Title:TextMeshEx",
                    "infoCoin/Coin:UILabel", "infoRank/Rank:UILabel", "infoStone/Stone:UILabel", "infoWood/Wood:UILabel", "infoExp/Exp:UILabel",
                    "enemyInfo/Head/FBHead:UIIcon", "enemyInfo/Head/TotemHead:UIIcon", "enemyInfo/TribeFlag:SpriteRenderer",
                    "enemyInfo/CountryFlag:SpriteRenderer", "enemyInfo/PlayerName:TextMeshEx", "enemyInfo/Level:TextMeshEx");
                d.pvpSelectFriendDialog = sceneObject<PvPSelectFriendDialog>("PvPSelectFriendDialog", d.transform,
                    f => scrollField("ScrollField", f.transform, 8f, 4f).gameObject.AddComponent<FriendListScrollAdder>(),
                    "ScrollField/Content/FBFriends:TextMeshEx", "ScrollField/Content/GameFriends:TextMeshEx", "ScrollField/Content/FriendNumber:TextMeshEx",
                    "ScrollField/Content/Hint:TextMeshEx", "Title:TextMeshEx", "ButtonCancel:UIEventListener", "ButtonBack:UIEventListener");
            });
            part<CombatModeSelectDialog>("UI/PvPDialog/CombatModeSelectDialog", "Title:TextMeshEx", "pveBtn/Label:TextMeshEx", "raidBtn/Label:TextMeshEx",
                "rankBtn/Label:TextMeshEx", "TimesHint:UILabel", "ButtonCancel:UIEventListener", "ButtonBack:UIEventListener");
            part<CombatRecordDialog>("UI/PvPDialog/CombatRecordDialog", "recordPage/combatRecordScrollAdder:UIScrollField", "RefreshButton:UIButton",
                "RefreshButton/Label:TextMeshEx", "Title:TextMeshEx", "attackerBtn/Label:TextMeshEx", "defenderBtn/Label:TextMeshEx",
                "raidBtn/Label:TextMeshEx", "rankBtn/Label:TextMeshEx", "ButtonBack:UIEventListener");
            part<DinoSelectDialog>("UI/PvPDialog/DinoSelectDialog", "dinoSelectScrollAdder:UIScrollField", "Title:TextMeshEx", "ButtonBack:UIEventListener",
                "ButtonCancel:UIEventListener", "warriorEdit1:UIEventListener", "warriorEdit2:UIEventListener", "runeEdit:UIEventListener",
                "itemEdit:UIEventListener", "soulEdit:UIEventListener", "combatInfo/dinoAbilityDesc/PassiveInfo:UIIcon", "combatInfo/dinoAbilityDesc/PassiveInfo/Name:TextMeshEx",
                "combatInfo/dinoAbilityDesc/PassiveInfo/Desc:TextMeshEx", "combatInfo/dinoAbilityDesc/AbilityInfo:UIIcon", "combatInfo/dinoAbilityDesc/AbilityInfo/Name:TextMeshEx",
                "combatInfo/dinoAbilityDesc/AbilityInfo/Desc:TextMeshEx", "combatInfo/dinoAbilityDesc/passiveIcon:UIEventListener", "combatInfo/dinoAbilityDesc/abilityIcon:UIEventListener");
            // The minimap makes an icon for each house from its icon prefab; its strip stretches
            // between its ends by its own width.
            part<HouseMiniMapIcon>("PVP/HouseMiniMapIcon");
            part<HouseMiniMapIconCreater>("PVP/HouseMiniMapIconCreater", m =>
            {
                m.houseMinoMapIconPrefab = Resources.Load<GameObject>("PVP/HouseMiniMapIcon");
                m.backGroundPrefab = Build.art(Build.obj("BackGround", m.transform), 0.2f, 0.3f).transform;
            });
            // What a scouted tribe's towers show (HouseManager.createComponentsForScouting): their
            // defenders' abilities, a health bar and its element.
            part<HouseAbilityHint>("Houses/SLGHouseItem/HouseAbilityHint");
            part<HealthBar>("PVP/HPBarLong2", "Health:SpriteRenderer", "HealthLeft:SpriteRenderer", "HealthRight:SpriteRenderer");
            part<HPElementIcon>("PVP/ElementHPIocn");
        }

        // A defence report's row: the attacker, when, what it took, and the revenge button.
        static Transform reportRow()
        {
            return prefab(typeof(PvPNotificationDisplay), "PvPNotificationDisplay", "AttackerLevel:UILabel", "AttackerName:TextMeshEx",
                "CountryMark:SpriteRenderer", "RealCountryMark:SpriteRenderer", "Time:UILabel", "resultAmount:UILabel", "Revenge:UIButton",
                "Revenge/Label:TextMeshEx", "AttackerFBIcon:UIIcon", "FriendIcon:UIIcon").transform;
        }

        // A float text's number art, its drift up and its size.
        static void floatText(PVPFloatTextController t, PVPFloatTextController.ImageType type)
        {
            t.imageType = type;
            t.force = new Vector3(0f, 1f, 0f);
            t.scaleSize = Vector3.one;
        }

        // A tribe's scenery: the sky's colour bands that DayNight moves, and the two foregrounds
        // (normal, and the PvP one by the water), each a segment the Background tiles along the tribe.
        static GameObject background(string name)
        {
            GameObject go = Engine.createPrefab(name);
            Background bg = go.AddComponent<Background>();
            DayNight dayNight = go.AddComponent<DayNight>();
            dayNight.dayTimeMinutes = 40;
            dayNight.nightTimeMinutes = 20;
            dayNight.transitionTimeSecound = 60;
            dayNight.dayColor = Color.white;
            dayNight.nightColor = new Color(0.45f, 0.5f, 0.75f, 1f);
            Transform sky = Build.obj("BackgroundColor", go.transform, 0f, 0f, 20f).transform;
            Build.art(Build.obj("Day", sky), 60f, 47f);
            Build.art(Build.obj("Night", sky), 60f, 47f);
            bg.normalForeground = foreground("NormalForeground", go.transform);
            bg.pvpForeground = foreground("PvPForeground", go.transform);
            return go;
        }

        // One layer in front of the tribe (z -1, as deep as the background's maxZ: it stays put).
        static BackgroundComponent foreground(string name, Transform parent)
        {
            BackgroundComponent layer = Build.obj(name, parent, 0f, -3.5f, -1f).AddComponent<BackgroundComponent>();
            layer.width = 17.8f;
            GameObject segment = Build.obj("Segment", layer.transform);
            Build.art(segment, layer.width, 2f);
            layer.segment = segment.transform;
            return layer;
        }
    }
}
