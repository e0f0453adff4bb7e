/*
 * Builds a physics-driven copy of this bone hierarchy and copies the copy's simulated local poses
 * back onto the source bones every physics step. Start clones the object, strips joints,
 * rigidbodies and colliders from the source so only the clone simulates, and pairs clone bones
 * with source bones by bone name in shadowTable. FixedUpdate then moves the clone's root rigidbody
 * to the source transform and writes each paired clone bone's local position and rotation onto its
 * source transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkeletonUtilityKinematicShadow : MonoBehaviour{
    public Transform parent;

    Dictionary<Transform, Transform> shadowTable;
    GameObject shadowRoot;
    public bool hideShadow = true;

    void Start () {
        shadowRoot = Instantiate(gameObject) as GameObject;
        if (hideShadow)
            shadowRoot.hideFlags = HideFlags.HideInHierarchy;

        if (parent == null) {
            shadowRoot.transform.parent = transform.root;
        }else{
            shadowRoot.transform.parent = parent;
        }

        shadowTable = new Dictionary<Transform, Transform>();

        // Remove the copied script from the clone so the clone does not build a shadow of its own.
        Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
        shadowRoot.transform.position = transform.position;
        shadowRoot.transform.rotation = transform.rotation;
        
        // World length of the local unit X axis, e.g. 2 for a uniform world scale of 2; the clone
        // is reset to scale one, so its joint anchors are multiplied by this to keep their world
        // spacing.
        Vector3 worldPointA = transform.TransformPoint(Vector3.right);
        float boneWorldLength = Vector3.Distance(transform.position, worldPointA);

        shadowRoot.transform.localScale = Vector3.one;

        Joint[] shadowJoints = shadowRoot.GetComponentsInChildren<Joint>();
        foreach (Joint j in shadowJoints)
            j.connectedAnchor *= boneWorldLength;

        Joint[] sourceJoints = GetComponentsInChildren<Joint>();
        foreach (Joint j in sourceJoints)
            Destroy(j);

        Rigidbody[] sourceRigidbodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody r in sourceRigidbodies)
            Destroy(r);

        Collider[] sourceColliders = GetComponentsInChildren<Collider>();
        foreach (Collider c in sourceColliders)
            Destroy(c);

        SkeletonUtilityBone[] shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
        SkeletonUtilityBone[] sourceBones = GetComponentsInChildren<SkeletonUtilityBone>();


        foreach (SkeletonUtilityBone b in sourceBones) {
            // The root maps to shadowRoot itself, so it is left out of the pairing.
            if (b.gameObject == gameObject)
                continue;
            
            foreach (SkeletonUtilityBone sb in shadowBones) {
                // Only clone bones with a Rigidbody are paired, and the first name match ends the
                // inner search.
                if (sb.GetComponent<Rigidbody>() == null)
                    continue;
                
                if (sb.boneName == b.boneName) {
                    shadowTable.Add(sb.transform, b.transform);
                    break;
                }

            }
        }

        foreach (SkeletonUtilityBone b in shadowBones)
            Destroy(b);
    }

    void FixedUpdate () {
        // Assumes the clone root has a Rigidbody; without one this throws on every step.
        shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
        shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);

        foreach (KeyValuePair<Transform, Transform> s in shadowTable) {
            s.Value.localPosition = s.Key.localPosition;
            s.Value.localRotation = s.Key.localRotation;
        }
    }
}
