using UnityEngine;




/// <summary>
/// Frame-rate counter that averages per-frame rates over updateInterval seconds and shows the
/// result either on a TextMesh or through OnGUI.
/// </summary>
public class HUDFPS : MonoBehaviour
{
    public bool useTimeScale = true;
    public float updateInterval = 0.5f;
    public Color color = Color.red;

    public TextMesh textDisplay;        // テキストが設定されていたらこちらが使用されます

    // private
    float	accum;  // FPS accumulated over the interval
    int		frames; // Frames drawn over the interval
    float	timeleft;   // Left time for current interval
    
    float	timeStamp;
    string	fpsStr;

    // Use this for initialization
    void Start()
    {
        timeleft = updateInterval;
        timeStamp = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        // カウンタを進める
        float deltaTime, timeScale;
        if( useTimeScale ) {
            // 再生環境依存のdeltaTime
            deltaTime = Time.deltaTime;
            // Dividing timeScale by deltaTime gives rate in unscaled time. At a scale of 0.5 and
            // 0.008 s scaled delta the frame counts as 62.5 fps.
            timeScale = Time.timeScale;
        } else {
            // 再生環境非依存のdeltaTime
            deltaTime = Time.realtimeSinceStartup - timeStamp;
            timeStamp = Time.realtimeSinceStartup;
            // Real elapsed time is already unscaled, so no correction is applied.
            timeScale = 1;
        }
        timeleft -= deltaTime;
        // A mean of instantaneous rates, not frames divided by time. A zero deltaTime would make
        // this infinite.
        accum += timeScale / deltaTime;
        ++frames;
        
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;

            // format
            string format = string.Format("{0:F2} FPS",fps);
            if( textDisplay != null ) {
                textDisplay.color = color;
                textDisplay.text = format;
            }
            fpsStr = format;

            // Any overshoot past the interval is dropped, not carried into the next window.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    /// TextMeshがアタッチされていない場合のみ動作する。
    void OnGUI()
    {
        if( textDisplay == null ) {
            GUI.color = color;
            GUI.Label(new Rect(00, 10, 200, 100), fpsStr );
        }
    }
}
