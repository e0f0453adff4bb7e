/*
 * A base accessory with no-op virtual hooks that Villager calls to initialize, fade, clip and
 * destroy it. It exposes a serialized target bone name and requires a BoneFollower.
 */
using UnityEngine;

[RequireComponent(typeof(BoneFollower))]
public class VillagerAccessory : MonoBehaviour {
    [SerializeField]
    private string _targetBone;
    public string targetBone { get { return _targetBone; } }

    public virtual void initialize(Villager v) { }
    public virtual void setAlpha(float f) { }
    public virtual void setCutoff(bool _cutoff, Vector4 _cutoffArea) { }
    public virtual void destroy() { }
}
