/*
 * Draws a sprite health bar from a Health body child and optional HealthLeft and HealthRight caps,
 * scaled to a fraction between 0 and 1. The HP property sets the target hp, and Update eases
 * current toward it at speed units per second. updateHealthbar then applies current to the scale,
 * the cap visibility and the optional threshold colour. initialize must run first, because it
 * caches the children and the caps' share of the width. With autoHide, each HP change shows the
 * bar and starts a timer that hides it again.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour {
    private float hp;
    private float current;
    public bool isHiding;

    private Transform health;
    private Transform healthLeft;
    private Transform healthRight;
    private float sideSize;

    public bool autoColoring = false;
    public float speed = 2f;

    public bool autoHide = true;
    float displayTime = 0.5f;
    /// <summary>
    /// A negative value means no display period is running; with autoHide, Update does nothing
    /// until the HP setter arms it.
    /// </summary>
    float displayTimer = -1f;

    private float initScale = 1;
    public float threshold1 = 0.7f;
    public Color thresholdColor1 = new Color(255.0f / 255.0f, 0.0f, 25.0f / 255.0f);
    public float threshold2 = 0.99f;
    public Color thresholdColor2 = new Color(255.0f / 255.0f, 198.0f / 255.0f, 0.0f);
    public float threshold3 = 1f;
    public Color thresholdColor3 = new Color(37.0f / 255.0f, 240.0f / 255.0f, 37.0f / 255.0f);

    public void initializeHPBarViaMessage() {
        initialize();
    }
    
    /// <summary>
    /// Requires a child named Health, and its x scale at this moment is taken as the full-width
    /// scale.
    /// </summary>
    public void initialize(float hp = 1f) 
    {
        health = transform.Find("Health");
        initScale = health.localScale.x;

        healthLeft = transform.Find("HealthLeft");
        healthRight = transform.Find("HealthRight");
        if (healthRight != null)
        {
            sideSize = healthRight.GetComponent<SpriteRenderer>().bounds.size.x;
            // Converts the cap width into a fraction of the whole bar of two caps plus body: a cap
            // 0.1 wide with a body scale of 0.8 gives 0.1 / (0.2 + 0.8) = 0.1.
            sideSize = sideSize / (2 * sideSize + initScale);
        }
        else
        {
            sideSize = 0;
        }
        
        if (autoHide) 
        {
            hide();
        }
        this.hp = hp;
        current = hp;
        updateHealthbar();
        
    }

    

    private void updateHealthbar() 
    {
        if (!isHiding)
        {
            if (healthRight != null)
            {
                // The right cap shows only in the last sideSize of the range, and the left cap and
                // body only above the first sideSize.
                healthRight.GetComponent<Renderer>().enabled = current > 1 - sideSize;
            }
            if (healthLeft != null)
            {
                healthLeft.GetComponent<Renderer>().enabled = current > sideSize;
            }
        
            health.GetComponent<Renderer>().enabled = current > sideSize;
        }


        // Maps current onto the body between the two caps: with sideSize 0.1 and current 0.5, x =
        // 0.1 + 0.8 × 0.5 = 0.5, so the body scale is half of initScale.
        float x = sideSize + (1 - 2 * sideSize) * current;

        health.localScale = new Vector3(x * initScale, health.localScale.y);

        if (autoColoring) 
        {
            // Checked in order, so with the defaults current 0.5 takes colour 1, 0.8 takes colour
            // 2 and 1.0 takes colour 3; threshold3 is not read.
            if (current <= threshold1) 
            {
                applyColor(thresholdColor1);
            } 
            else if (current <= threshold2) 
            {
                applyColor(thresholdColor2);
            } 
            else 
            {
                applyColor(thresholdColor3);
            }
        }
    }

    void Update()
    {
        // With autoHide, easing only runs while the display timer is active, so a bar that hides
        // before reaching hp keeps its partial value.
        if (autoHide && displayTimer <= 0) 
        {
            return;
        }

        if (health == null)
            return;

        if (autoHide) 
        {
            displayTimer -= Time.deltaTime;
            if (displayTimer < 0) 
            {
                hide();
            }
        }

        if (hp == current) 
        {
            return;
        }
        float distance = hp - current;
        
        // Moves at most speed × deltaTime toward hp per frame: speed 2 at 0.02 s steps 0.04, so
        // going from 1 to 0.5 takes 13 frames, and the last one snaps to hp.
        if (Mathf.Abs(distance) > speed * Time.deltaTime) 
        {
            current += distance / Mathf.Abs(distance) * speed * Time.deltaTime;
        } 
        else 
        {
            current = hp;
        }

        if (current > 1) 
        {
            current = 1;
        } 
        else if (current < 0) 
        {
            current = 0;
        }

        updateHealthbar();
    }

    public float HP 
    {
        set 
        {
            // Equality is tested before clamping, so setting 1.5 again stores 1, differs, and
            // rearms the display timer each time.
            if (hp == value) 
            {
                return;
            }
            hp = value;
            if (hp < 0) 
            {
                hp = 0;
            } 
            else if (hp > 1) 
            {
                hp = 1;
            }
            if (autoHide) 
            {
                show();
                displayTimer = displayTime;
            }
        }
        get 
        {
            return hp;
        }
    }
    public void setHP(float hp)
    {
        HP = hp;
    }

    /// <summary>
    /// Sets current first so the setter's target matches it and Update has nothing to ease; the bar
    /// jumps straight to the new value.
    /// </summary>
    public void setHPimmed(float hp)
    {
        current = hp;
        HP = hp;
        updateHealthbar();
    }

    /// <summary>
    /// Looks the children up again if initialize has not cached them, then enables each part by the
    /// same thresholds updateHealthbar uses.
    /// </summary>
    public void show() 
    {
        if (health == null) 
        {
            health = transform.Find("Health");
            healthLeft = transform.Find("HealthLeft");
            healthRight = transform.Find("HealthRight");
        }

        isHiding = false;
        if (GetComponent<Renderer>() != null) 
        {
            GetComponent<Renderer>().enabled = true;
        }
        health.GetComponent<Renderer>().enabled = current > sideSize;
        if (healthRight != null) 
        {
            healthRight.GetComponent<Renderer>().enabled = current > 1 - sideSize;
        }
        if (healthLeft != null) 
        {
            healthLeft.GetComponent<Renderer>().enabled = current > sideSize;
        }
    }

    public void hide() 
    {
        if (health == null) 
        {
            health = transform.Find("Health");
            healthLeft = transform.Find("HealthLeft");
            healthRight = transform.Find("HealthRight");
        }
        isHiding = true;
        if (GetComponent<Renderer>() != null) 
        {
            GetComponent<Renderer>().enabled = false;
        }
        health.GetComponent<Renderer>().enabled = false;
        if (healthLeft != null) 
        {
            healthLeft.GetComponent<Renderer>().enabled = false;
        }
        if (healthRight != null) 
        {
            healthRight.GetComponent<Renderer>().enabled = false;
        }

    }

    /// <summary>
    /// Forwards the cutoff flag and area to the UIIcon on this object and on each bar part that has
    /// one.
    /// </summary>
    public void setCutoff( bool _cutoff, Vector4 _cutoffArea = default(Vector4) )
    {
        if (health == null) 
        {
            health = transform.Find("Health");
            healthLeft = transform.Find("HealthLeft");
            healthRight = transform.Find("HealthRight");
        }

        UIIcon cutoffObj = GetComponent<UIIcon>();
        if ( cutoffObj != null)
            cutoffObj.setCutoff( _cutoff, _cutoffArea );

        cutoffObj = health.GetComponent<UIIcon>();
        if ( cutoffObj != null)
            cutoffObj.setCutoff( _cutoff, _cutoffArea );

        if (healthLeft != null)
        {
            cutoffObj = healthLeft.GetComponent<UIIcon>();
            if ( cutoffObj != null)
                cutoffObj.setCutoff( _cutoff, _cutoffArea );
        }

        if (healthRight != null)
        {
            cutoffObj = healthRight.GetComponent<UIIcon>();
            if ( cutoffObj != null)
                cutoffObj.setCutoff( _cutoff, _cutoffArea );
        }

    }

    public void setHpBarPositionZ( float hpBarPositionZ )
    {
        transform.position = new Vector3( transform.position.x, transform.position.y, hpBarPositionZ );
    }

    public void setHpBarLocalPositionY( float hpBarPositionY )
    {
        transform.localPosition = new Vector3( transform.localPosition.x, hpBarPositionY, transform.localPosition.z );
    }

    public void applyColor(Color c) 
    {
        if (health == null) 
        {
            health = transform.Find("Health");
            healthLeft = transform.Find("HealthLeft");
            healthRight = transform.Find("HealthRight");
        }
        health.GetComponent<SpriteRenderer>().color = c;
        if (healthLeft != null) 
        {
            healthLeft.GetComponent<SpriteRenderer>().color = c;
        }
        if (healthRight != null) 
        {
            healthRight.GetComponent<SpriteRenderer>().color = c;
        }
    }

    public bool isAniming()
    {
        return current != hp;
    }

}
