/*
 * Builds a hanging chain of flag sprites whose length and look follow a country, a house level and
 * an address. updateFlags resizes the piece list to the level and hinges each piece under the one
 * before it. It then hangs the tail from the last piece and assigns sprites from a sheet shared by
 * all flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flag : MonoBehaviour
{
    private static SpriteSheet flags = null;

    public Transform emblem;
    public Transform hanger;
    public Transform tail;
    public TextMesh addressPlate;
    public float flagHeight = 0.18f;

    public List<Transform> pieces = new List<Transform>();
    private int prvCountry = -1;
    private int prvLevel = -1;
    private int prvAddress = -1;

    public void updateFlags(int country, int houseLevel, int address)
    {
        // Calls with unchanged inputs return early, so sprites and joints are rebuilt only on
        // change.
        if ((country == prvCountry) && (houseLevel == prvLevel) && (address == prvAddress))
        {
            return;
        }
        else
        {
            prvCountry = country;
            prvLevel = houseLevel;
            prvAddress = address;
        }

        addressPlate.text = address.ToString("0");

        // Levels 1 to 5 give 2 pieces, 6 to 10 give 3 and 12 gives 4: one country piece plus one
        // mid piece for each started block of five levels.
        int flagNum = (houseLevel - 1) / 5 + 2;
        int i;
        if (pieces.Count < flagNum)
        {
            // copy
            Transform prototype = pieces[pieces.Count - 1];
            // The tail hangs under the last piece, so it is detached first to keep Instantiate
            // from copying it along with the prototype; the list must already hold at least one
            // piece.
            tail.parent = null;
            for (i = pieces.Count; i < flagNum; i++)
            {
                Transform newOne = GameObject.Instantiate(prototype) as Transform;
                pieces.Add(newOne);
            }
        }
        else if (pieces.Count > flagNum)
        {
            // delete
            for (i = pieces.Count - 1; i >= flagNum; i--)
            {
                Transform toRemoved = pieces[i];
                pieces.Remove(toRemoved);
                Destroy(toRemoved.gameObject);
            }
        }

        for (i = 1; i < pieces.Count; i++)
        {
            lineUp(pieces[i - 1], pieces[i]);
        }
        lineUp(pieces[i - 1], tail);

        emblem.GetComponent<SpriteRenderer>().sprite = getFlag("flag_emblem_" + country);
        pieces[0].GetComponent<SpriteRenderer>().sprite = getFlag("flag_country_" + country);
        for (i = 1; i < pieces.Count; i++)
        {
            // Each mid piece shows at most five of the remaining levels: level 12 gives mid
            // sprites 5, 5 and 2.
            int nextLvl = houseLevel > 5 ? 5 : houseLevel;
            houseLevel -= 5;
            pieces[i].GetComponent<SpriteRenderer>().sprite = getFlag("flag_mid_" + nextLvl + "_" + country);
        }
        tail.GetComponent<SpriteRenderer>().sprite = getFlag("flag_tail_" + country);
    }

    private void lineUp(Transform parent, Transform child)
    {
        child.parent = parent;
        child.localPosition = Vector3.down * flagHeight;
        child.GetComponent<HingeJoint>().connectedBody = parent.GetComponent<Rigidbody>();
        child.GetComponent<HingeJoint>().anchor = Vector3.up * flagHeight;
    }

    private static Sprite getFlag(string name)
    {
        if (flags == null)
        {
            flags = new SpriteSheet("Houses/Flags/Textures/Flags");
        }
        return flags.get(name);
    }
}
