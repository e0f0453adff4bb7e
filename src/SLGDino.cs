/*
 * Runs a Dino in the village view. initialize hides its HP bar, subscribes to Spine events and
 * starts the idle loop. Update swaps between the idle and fail loops around 40% stamina, advances
 * the skeleton itself each frame, and shows stamina as the HP fraction. dinoZooType 3 uses the
 * _village variants of both loops. Spine events named roar play a sound, and events containing
 * shake shake the camera.
 */
using UnityEngine;
using Spine;


public class SLGDino : MonoBehaviour{
    public Dino dino;
    SkeletonFixedAnimation sAnim;

    public void initialize() {
        dino = GetComponent<Dino>();
        dino.hpBar.hide();

        sAnim = dino.GetComponent<SkeletonFixedAnimation>();
        sAnim.state.Event += onSpineEvent;
        if(dino.dinoZooType == 3){
            sAnim.state.SetAnimation(0, "idle_village", true);
        }
        else{
            sAnim.state.SetAnimation(0, "idle", true);
        }
    }

    void Update() {
        // Update does nothing until initialize has assigned dino.
        if(dino == null){
            return;
        }

        // With maxStamina 100, stamina below 40 switches idle to fail, and 40 or more switches
        // fail back. Swaps happen only from the matching loop, so any other animation on track 0
        // is left alone.
        if(dino.stamina < dino.maxStamina * 0.4f){
            if(dino.dinoZooType == 3){
                if(sAnim.state.GetCurrent(0).ToString() == "idle_village"){
                    sAnim.state.SetAnimation(0, "fail_village", true);
                }
            }
            else{
                if(sAnim.state.GetCurrent(0).ToString() == "idle"){
                    sAnim.state.SetAnimation(0, "fail", true);
                }
            }
        }
        else{
            if(dino.dinoZooType == 3){
                if(sAnim.state.GetCurrent(0).ToString() == "fail_village"){
                    sAnim.state.SetAnimation(0, "idle_village", true);
                }
            }
            else{
                if(sAnim.state.GetCurrent(0).ToString() == "fail"){
                    sAnim.state.SetAnimation(0, "idle", true);
                }
            }
        }

        // The skeleton is advanced here explicitly using the frame time.
        sAnim.Update(Time.deltaTime);

        dino.hpCtrl.setCurrentHP(dino.stamina / dino.maxStamina);
    }

    public void onSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e){
        if(e.ToString() == "roar"){
            // The event's integer value goes to playSFX on this object's components; a missing
            // receiver is not an error.
            base.SendMessage("playSFX", e.Int, SendMessageOptions.DontRequireReceiver);
        }

        if(e.ToString().Contains("shake")){
            // The text after the underscore sets the power. For example, shake_3 gives power 3, so
            // the first shake argument is 0.3 and the last is 0.9. Without a suffix, power is 1.
            string[] split = e.ToString().Split(new string[]{"_"}, System.StringSplitOptions.RemoveEmptyEntries);
            int power = split.Length >= 2 ? System.Convert.ToInt32(split[1]) : 1;
            CameraControl.getRuntime().gameObject.AddComponent<ShakeEffect>().begin(power * 0.1f, null, 0.01f, 0.01f, 0f, power * power * 0.1f);
        }
    }
}
