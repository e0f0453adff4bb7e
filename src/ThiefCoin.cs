using UnityEngine;

/// <summary>
/// A coin dropped by a fleeing thief: flies off at initialSpeed, falls, bounces on the ground
/// until it rests, then fades away.
/// </summary>
public class ThiefCoin : MonoBehaviour
{
    const float gravity = 9.8f;
    const float bounce = 0.4f;
    const float restTime = 2f;
    const float fadeTime = 0.5f;

    public float ground;
    public Vector3 initialSpeed;

    Vector3 speed;
    bool started;
    float restTimer;
    SpriteRenderer sprite;

    void Start()
    {
        speed = initialSpeed;
        started = true;
        sprite = GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        if (!started)
            return;

        if (speed != Vector3.zero)
        {
            speed.y -= gravity * Time.deltaTime;
            Vector3 p = transform.position + speed * Time.deltaTime;
            if (p.y <= ground)
            {
                p.y = ground;
                // Each bounce keeps 40% of the speed; a slow one stops it.
                speed = new Vector3(speed.x * bounce, -speed.y * bounce, 0f);
                if (speed.y < 0.5f)
                    speed = Vector3.zero;
            }
            transform.position = p;
            return;
        }

        restTimer += Time.deltaTime;
        if (restTimer > restTime)
        {
            float alpha = 1f - (restTimer - restTime) / fadeTime;
            if (sprite != null)
            {
                Color c = sprite.color;
                c.a = Mathf.Max(0f, alpha);
                sprite.color = c;
            }
            if (alpha <= 0f)
                Destroy(gameObject);
        }
    }
}
