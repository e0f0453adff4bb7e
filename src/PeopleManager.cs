/*
 * Indexes the tribe's people by id and caches the ground height and the PeopleLayer's z for other
 * managers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeopleManager : MonoBehaviour {

    public Dictionary<int, People> people = new Dictionary<int, People>();

    public float ground { get; private set; }
    public float layer { get; private set; }
    
    public void initialize(TribalManager tribalManager) {

        ground = tribalManager.ground;
        layer = GameObject.Find("PeopleLayer").transform.position.z;

        foreach (People p in tribalManager.tribe.people) {
            // Add throws on a duplicate id, and the dictionary is never cleared, so a second
            // initialize with the same tribe throws.
            people.Add(p.id, p);
        }

    }

    public void destroy() {
        Destroy(this);
    }

}
