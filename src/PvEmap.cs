/*
 * Data for one chapter's map: the chapter number and its stage buttons.
 */
using UnityEngine;


public class PvEmap : MonoBehaviour
{
    public int chapter;
    public PvEstageButtons[] buttons;
}
