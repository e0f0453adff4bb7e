/*
 * Builds the new-collection caption. initialize fetches the localized label, writes collected over
 * total into number and shifts pivot so the label and number sit centered as one line. Once
 * initialize has run, Update copies the plusAlpha and numberAlpha fields into the text colors
 * every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaponCollection : MonoBehaviour
{
    private DatabaseManager dbManager;

    public TextMeshEx label;
    public TextMesh plus;
    public TextMesh number;
    public Transform pivot;

    [Range(0, 1)]
    public float plusAlpha;
    [Range(0, 1)]
    public float numberAlpha;

    public void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        label.setText(dbManager.localeString("dialogs", "dinoBook", "newCollection"));

        // collected counts dinoBookList entries whose value is true, so the text reads collected
        // over total, for example 12/40.
        int total = dbManager.dinoSettings.Count;
        int collected = 0;
        foreach (KeyValuePair<int, bool> dinoInfo in dbManager.dinoBookList)
        {
            if (dinoInfo.Value)
            {
                ++collected;
            }
        }
        number.text = collected.ToString() + "/" + total.ToString();

        float labelWidth = label.renderer.bounds.size.x;
        // Example: label 2 wide and number 1 wide give 3.12, so pivot moves by left times (1.56 -
        // 2), which is 0.44 to the right.
        float allWidth = labelWidth + number.GetComponent<Renderer>().bounds.size.x + 0.12f;

        pivot.localPosition = Vector3.left * (allWidth / 2.0f - labelWidth);
    }

    // Update is called once per frame
    void Update()
    {
        // dbManager doubles as the initialized flag; the alphas are not applied before initialize.
        if (dbManager == null)
        {
            return;
        }

        Color textColor;

        textColor = plus.color;
        textColor.a = plusAlpha;
        plus.color = textColor;

        textColor = number.color;
        textColor.a = numberAlpha;
        number.color = textColor;
    }
}
