using UnityEngine;

/// <summary>
/// Hit listeners get the object that was hit and the signed amount: positive for damage, negative
/// for healing.
/// </summary>
#if false // a second copy: Define.cs holds IntDelegate
public delegate void IntDelegate(GameObject targetObject, int value);
#endif

/// <summary>
/// A <see cref="HPController"/> is used to manage the HP for any GameObject.
/// </summary>
public class HPController : MonoBehaviour
{
	/// <summary>
	/// Stores max HP minus 1000. checkHPHaveCheat adds the 1000 back and compares the result with
	/// MaxHP, e.g. setMaxHP(5000) stores 4000.
	/// </summary>
	private float referenceMaxHp;// 用來驗證最大血量用的

	private decimal _maxHpD;
	/// <summary>
	/// Current health as a fraction of max HP. hitCalculate keeps it between 0 and 1, and getHP
	/// turns it back into points.
	/// </summary>
	private decimal _hpD;

	public float MaxHP
	{
		get
		{
			return (float)this._maxHpD;
		}

		private set
		{
			this._maxHpD = (decimal)value;
		}
	}

	public float HP
	{
		get
		{
			return (float)this._hpD;
		}

		private set
		{
			this._hpD = (decimal)value;
		}
	}

	private int totalHitHp;//受擊總扣血
	private int totalAddHp;//受擊總吸血
	public PVPActor targetActor;

	public HealthBar healthBar;

	public CreatHitFloatTextController floatTextController;

	public HPElementIcon hpElementIcon;

	public bool useHpBarLayer = true;

	private bool seandSoldierHitFloat = true;

	public DelegateList<IntDelegate> hitDelegate = new DelegateList<IntDelegate>();

    // Use this for initialization
    void Start()
    {
        GameObject hpBarLayer = GameObject.Find("HPBarLayer");
        if (hpBarLayer != null && useHpBarLayer)
            BroadcastMessage("setHpBarPositionZ", hpBarLayer.transform.position.z,
                             SendMessageOptions.DontRequireReceiver);

        if (healthBar == null)
        {
            Transform bar = transform.Find("HPBar");
            if (bar != null)
            {
                healthBar = bar.GetComponent<HealthBar>();
            }
        }

    }
    void Update()
    {
        if (healthBar != null)
            healthBar.setHP(this.HP);

		// Re-arms the soldier float text, so at most one soldier hit number is shown per frame.
		seandSoldierHitFloat = true;

        //這邊沒有去判定HP是否大於MaxHP
        //main target的HP必須要剛好，不能大於MaxHP
    }

    void OnDestroy()
    {
        if (healthBar != null)
            Destroy(healthBar.gameObject);
    }

    public void setMaxHP(int _hp)
    {
        this.MaxHP = _hp;

        referenceMaxHp = _hp-1000;
    }

    public float getMaxHP()
    {
        return this.MaxHP;
    }

    public float getHP()
    {
        // Fraction times max gives points, e.g. max 5000 at fraction 0.25 gives 1250.
        return (float)(_maxHpD * _hpD);
    }

    public void setCurrentHP(float _hp)
    {
        this.HP = _hp;
    }

	public void onHit(int damge, CreatHitFloatTextController.FloatTextType type, Element element = Element.none,enumElementRelation elementRelation = enumElementRelation.None)
	{
		//如果被強勢屬性攻擊
		if (elementRelation == enumElementRelation.Strong || elementRelation == enumElementRelation.StrongNone) {
			if (healthBar != null) {
				ShakeEffect sfx = healthBar.gameObject.AddComponent<ShakeEffect>();
				sfx.begin (0.3f,null,0.01f,0.01f,0.5f,1f);
			}
		}
		// Damage becomes a fraction of max HP, and negative damage heals. Decimal division throws
		// if max HP is still zero.
		decimal percentDamge = (decimal)damge / _maxHpD;
		hitCalculate(percentDamge, type, element, elementRelation);
	}

	private void hitCalculate(decimal percentDamge, CreatHitFloatTextController.FloatTextType type, Element element, enumElementRelation elementRelation = enumElementRelation.None)
    {
		// Adds ±0.5 before the int cast so the amount rounds half away from zero, e.g. 12.5 gives
		// 13 and -12.5 gives -13.
		decimal decimalRandom = 0m;
		if (percentDamge < 0)
		{
			decimalRandom = -0.5m;
		}
		else if(percentDamge > 0)
		{
			decimalRandom = 0.5m;
		}
		int decimalDamage = (int)(_maxHpD * percentDamge + decimalRandom);

		// Damage counted into the totals is capped at the HP left, and healing at the HP missing,
		// so overkill and overheal are not added.
		if (percentDamge > 0)
			totalHitHp += _hpD - percentDamge >= 0 ? decimalDamage : (int)this.getHP();
		else
			totalAddHp += _hpD - percentDamge <= 1m ? -decimalDamage : (int)(MaxHP - getHP());

        if (floatTextController != null)
		{
			if (type == CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_NORMAL || type == CreatHitFloatTextController.FloatTextType.SOLDIER_HIT_ABILITY) {
				if (seandSoldierHitFloat) {
					floatTextController.showFloatText (new FloatTextInfo (decimalDamage, Mathf.FloorToInt (MaxHP), type), element, elementRelation);
					seandSoldierHitFloat = false;
				}
			} else {
				floatTextController.showFloatText (new FloatTextInfo (decimalDamage, Mathf.FloorToInt (MaxHP), type), element, elementRelation);
			}
		}
			
		// Applied after the float text, so the text and the totals above use the health from
		// before this hit.
		int damageValue = _hpD - percentDamge >= 0 ? decimalDamage : Mathf.FloorToInt(this.getHP());
		_hpD -= percentDamge;

		// Reaching zero notifies the actor on every lethal hit, not only the first one.
		if (_hpD <= 0m)
		{
			_hpD = 0m;
			targetActor.onHPClearn();
		}

		if (_hpD >= 1m)
		{
			_hpD = 1m;
		}

        //抛出受击事件
        if (hitDelegate.Count > 0)
		{
			foreach (IntDelegate iterDelegate in hitDelegate)
                iterDelegate(base.gameObject, damageValue);
        }
    }

	public void onGamePlayUpDate(int frame)
	{
		if (HP <= 0)
		{
			HP = 0;
			targetActor.onHPClearn();
		}
	}

	public bool checkHPHaveCheat()
	{
		//驗證MaxHP
		if (Mathf.FloorToInt (referenceMaxHp + 1000) != Mathf.FloorToInt (this.MaxHP))
			return true;

		//驗證MaxHP+總吸血 >= 總扣血
		if (Mathf.FloorToInt(this.MaxHP) + totalAddHp >= this.totalHitHp)
			return false;

		return true;
	}

	public void clearnHP()
	{
		this._hpD = new decimal(0);
	}
}
