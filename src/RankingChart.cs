/*
 * Draws a point-history line chart with canvas primitives. update clears the canvas, fits a y
 * range around the data, plots one segment and dot per point, and connects each tier threshold to
 * its marker; it then labels the last point plus selected peaks and troughs. initialize must run
 * before update, because the tier thresholds come from the runtime database. hide clears the
 * drawing and the tier markers.
 */
using UnityEngine;

public class RankingChart : UICanvas {

    private DatabaseManager dbManager;

    [Header("---- Scope Settings -------------------------------")]
    public int stepY;
    public float slopeThres;
    public int textPeriod;

    [Header("---- Color Settings -------------------------------")]
    public Color lineColor;
    public Color textColor;
    public float lastDotSizeFactor;
    public Color lastDotColor;
    public Color lastTextColor;

    [Header("---- Tier Line Settings ---------------------------")]
    public UIIcon[] tierLines;
    public Transform[] startPoints;
    public Transform[] upperPoints;
    public Transform[] lowerPoints;
    public Color[] tierLineColors;

    public void initialize() {
        dbManager = DatabaseManager.getRuntime();
    }

    public void update(RankingHistoryInfoObject.HistoryData[] data) {

        clear();

        if (data.Length < 1)
            return;

        int max = data[0].point;
        int min = data[0].point;

        for (int i = 1; i < data.Length; ++i) {

            if (data[i].point > max)
                max = data[i].point;
            if (data[i].point < min)
                min = data[i].point;
        }

        // Widens the range to stepY multiples strictly outside the data. With stepY 100, a max of
        // 1250 or 1300 becomes 1300 or 1400, and a min of 1250 or 1200 becomes 1200 or 1100.
        max = (max / stepY + 1) * stepY;
        min = ((min - 1) / stepY) * stepY;

        Vector3[] pos = new Vector3[data.Length];
        float deltaX = width / (data.Length - 1);
        float deltaY = max - min;
        // Points are spread evenly across the width. The y axis maps min to -height and max to 0,
        // so the chart hangs below its origin.
        for (int i = 0; i < data.Length; ++i) {
            pos[i] = new Vector3(i * deltaX, (data[i].point - min) / deltaY * height - height, -0.1f);
        }

        for (int i = 0; i < pos.Length - 1; ++i) {
            addLine(pos[i], pos[i + 1], 1f, lineColor);
        }

        // A threshold i + 1 inside (min, max] gets a visible marker at its height. Otherwise the
        // marker is hidden, and the connector runs to the upper or lower end point instead.
        for (int i = 0; i < dbManager.rankTierData.Count - 1; ++i) {

            int yVal = dbManager.rankTierData[i + 1].point;

            if (min < yVal && yVal <= max) {

                tierLines[i].transform.localPosition = new Vector3(4.2f, (yVal - min) / deltaY * height - height, 0f);
                tierLines[i].show();

                addLine(startPoints[i].localPosition, tierLines[i].transform.localPosition, 1f, tierLineColors[i]);

            } else {

                tierLines[i].hide();

                if (max < yVal) {
                    addLine(startPoints[i].localPosition, upperPoints[i].localPosition, 1f, tierLineColors[i]);
                } else {
                    addLine(startPoints[i].localPosition, lowerPoints[i].localPosition, 1f, tierLineColors[i]);
                }
            }
        }

        // The last point is drawn larger and nearer the camera so it sits over the line dots.
        addDot(pos[pos.Length - 1] + Vector3.back * 0.1f, lastDotSizeFactor, lastDotColor);
        for (int i = 0; i < pos.Length - 1; ++i) {
            addDot(pos[i], 1f, lineColor);
        }

        // The last label goes above the dot when the final step rises and below it otherwise.
        Vector3 offset = pos[pos.Length - 1].y > pos[pos.Length - 2].y ? new Vector3(0f, 0.15f, -0.2f) : new Vector3(0f, -0.15f, -0.2f);
        addText(pos[pos.Length - 1] + offset, data[pos.Length - 1].point.ToString(), Mathf.FloorToInt(30f * lastDotSizeFactor), lastTextColor);

        // Walks backward starting textPeriod + 1 points before the last. A point is labelled only
        // when it lies above or below both neighbours and differs from their mean by more than
        // slopeThres. After each label, textPeriod points are skipped, so labels stay at least
        // textPeriod + 1 apart.
        for (int i = pos.Length - textPeriod - 2; i > 0; --i) {

            float arvg = (pos[i - 1].y + pos[i + 1].y) / 2f;

            if ((int)Mathf.Sign(pos[i].y - pos[i - 1].y) == (int)Mathf.Sign(pos[i].y - pos[i + 1].y) && Mathf.Abs(pos[i].y - arvg) > slopeThres) {

                offset = pos[i].y > arvg ? new Vector3(0f, 0.1f, -0.2f) : new Vector3(0f, -0.1f, -0.2f);
                addText(pos[i] + offset, data[i].point.ToString(), 30, textColor);

                i -= textPeriod;
            }
        }
    }

    public override void hide() {

        clear();
        for (int i = 0; i < tierLines.Length; ++i) {
            tierLines[i].hide();
        }

        base.hide();
    }
}
