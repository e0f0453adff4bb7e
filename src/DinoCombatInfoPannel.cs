/*
 * Shows a creature's combat card: gender, element, name, level, stars, abilities, feed panel,
 * stamina bars, battle items, and which rune and soul slots are filled. setDino waits for the feed
 * panel to load the creature, then updateInfo fills every part. After that, Update keeps the
 * stamina label and both bars tracking each frame while the card is shown, and hide clears the
 * child parts along with the panel.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

//灵兽对战数据展示台
public class DinoCombatInfoPannel : UIIcon {
	
	//管理者
	private DatabaseManager dbManager;

	//组件引用
	public SpriteRenderer genderRenderer;								//性别图标
	public SpriteRenderer elementRenderer;								//元素图标
    public TextMeshEx nameLabel;										//名字
	public UILabel lvLabel;												//等级
	public DinoAbilityDescForCombat dinoAbilityDesc;					//灵兽能力介绍
	public StarDisplay starDisplay;										//星级显示
	public DinoFeedPanel dinoFeedPanel;									//灵兽饲料面板
	public UILabel staminaLabel;										//体力标签
	public HealthBar staminaBar;										//体力条
	public HealthBar animatedStaminaBar;								//体力动画
	public BattleItemDisplay battleItemDisplay;							//战斗道具展示
	public SpriteRenderer[] runeSlots = new SpriteRenderer[5]; 			//锻刻槽
	public SpriteRenderer[] soulSlots = new SpriteRenderer[3]; 			//神魂槽

	//游戏资源
	public UnityEngine.Sprite[] elementSprites;							//元素图标
	public UnityEngine.Sprite maleSprite;								//雄性图标
	public UnityEngine.Sprite femaleSprite;								//雌性图标
	
	//数据来源
	private DinoDynamicInfoObject dinoInfo;								//灵兽实例
		
	//开启
	public void initialize () {
		//单例
		dbManager = DatabaseManager.getRuntime();
		//子组件初始化
		dinoAbilityDesc.initialize();
		dinoFeedPanel.initialize(null);
		staminaBar.initialize(1f);
		animatedStaminaBar.initialize(1f);
		battleItemDisplay.initialize();
		hide();
	}

	//刷新体力显示
	private void Update() {
		//如果隐藏，则跳过，不再需要操作
		if (isHiding() || dinoInfo == null)
			return;
		//体力动画
		float stamina = Dino.getStamina(dinoInfo, dbManager);
		float animatedStamina = dinoFeedPanel.getAnimatedStamina();
		// staminaBar shows real stamina and animatedStaminaBar the feed panel's animated value,
		// both as a fraction of dinoMaxStamina; the label floors the animated value, e.g. 42.7
		// with a max of 100 shows "42/100".
		staminaLabel.text = Mathf.FloorToInt(animatedStamina).ToString() + "/" + dbManager.dinoMaxStamina.ToString();
		staminaBar.setHP(stamina / dbManager.dinoMaxStamina);
		animatedStaminaBar.setHP(animatedStamina / dbManager.dinoMaxStamina);
	}

	//设置灵兽
	public IEnumerator setDino(DinoDynamicInfoObject dio) {
		//如果灵兽已经有效，就不需要重新刷动态信息了
		if ((object)dinoInfo != (object)dio) { //如果不这样做, 灵兽选择界面, 滑动列表, 灵兽静态信息每帧会刷新
			dinoInfo = dio;
			yield return StartCoroutine(dinoFeedPanel.setDino(dio));
			updateInfo();
		}
	}

	//更新信息
    private void updateInfo() {
		//如果灵兽已经无效
		if (dinoInfo == null) {
			hide();
			return;
		}
		//获取静态数据读取
		DinoStaticInfoObject staticInfo = dbManager.dinoSettings[dinoInfo.staticDataID];
		//更新各标签
		//性别
		genderRenderer.sprite = dinoInfo.gender == 1 ? maleSprite : femaleSprite;
		//元素
		elementRenderer.sprite = elementSprites[(int)dinoInfo.element];
		//名字
		if (dinoInfo.nickname != "default")
            nameLabel.setText(dinoInfo.nickname + " (" + dbManager.localeString("dinos", dinoInfo.staticDataID, "name") + ")");
		else
            nameLabel.setText(dbManager.localeString("dinos", dinoInfo.staticDataID, "name"));
		//等级
		lvLabel.text = "LV:" + dinoInfo.level;
		//星级
		starDisplay.show(staticInfo.starLevel, Dino.getMaxStarLevel(staticInfo.id, dbManager) - staticInfo.starLevel);
		//灵兽能力介绍
		dinoAbilityDesc.setDino(dinoInfo);
		//饲料显示
		dinoFeedPanel.show();
		//体力状态 (需要注意饲料改变了体力)
		float stamina = Dino.getStamina(dinoInfo, dbManager);
		float animatedStamina = dinoFeedPanel.getAnimatedStamina();
		staminaLabel.text = Mathf.FloorToInt(animatedStamina).ToString() + "/" + dbManager.dinoMaxStamina.ToString();
		// Unlike Update, which calls setHP, the bars here are set with setHPimmed before being
		// shown.
		staminaBar.setHPimmed(stamina / dbManager.dinoMaxStamina);
		staminaBar.show();
		animatedStaminaBar.setHPimmed(animatedStamina / dbManager.dinoMaxStamina);
		animatedStaminaBar.show();
		//战斗道具
		battleItemDisplay.show(dinoInfo.battleItems);
		//符文锻刻槽
		for (int i = 0; i < runeSlots.Length; ++i) {
			// A rune slot lights when its runeID is positive; the loop runs over runeSlots.Length,
			// so runeID needs at least that many entries.
			runeSlots[i].enabled = dinoInfo.runeID[i] > 0;
		}
		//神魂槽放置
		for (int i = 0; i < soulSlots.Length; ++i) {
			// Soul slots likewise light for positive equipDinoIds entries.
			soulSlots[i].enabled = dinoInfo.equipDinoIds[i] > 0;
		}
    }

	//隐藏所有锻刻槽
	private void hideRuneSlots() {
		for (int i = 0; i < runeSlots.Length; ++i)
			runeSlots[i].enabled = false;
	}

	//隐藏神魂槽
	private void hideSoulSlots() {
		for (int i = 0; i < soulSlots.Length; ++i)
			soulSlots[i].enabled = false;
	}

	//重写显示
	public override void show() {
		updateInfo();
		base.show();
	}

	//重写隐藏
    public override void hide() {
		// Every child display, including the rune and soul slot sprites, is cleared before the
		// panel itself hides.
		starDisplay.hide();
		dinoFeedPanel.hide();
		staminaBar.hide();
		animatedStaminaBar.hide();
		battleItemDisplay.hide();
		hideRuneSlots();
		hideSoulSlots();
		base.hide();
    }
}
