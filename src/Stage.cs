/// <summary>
/// Identifies a stage by a chapter, a stage number from 1 to stagesInChapter and a cutscene flag,
/// kept in sync with a raw string of the form ch-st-flag. A stage can be parsed from that string,
/// rebuilt from a progress list, compared and ordered by chapter and stage, and stepped forward or
/// back. update and toStageName map between stages and 1-based positions in a progress list.
/// </summary>
[System.Serializable]
public class Stage {
    public const int stagesInChapter = 5;

    public string raw { get; private set; }
    public int ch { get; private set; }
    public int st { get; private set; }
    private int _cutsceneFlag;
    public int cutsceneFlag {
        get { return _cutsceneFlag; }
        set {
            _cutsceneFlag = value;
            updateRaw();
        }
    }

    /// <summary>
    /// 1-based position across chapters, so 2-3 gives 8.
    /// </summary>
    public int stageID { get { return (ch - 1) * stagesInChapter + st; } }

    /// <summary>
    /// Splits at the first and last dash, so "2-3-1" gives ch 2, st 3 and flag 1.
    /// </summary>
    public Stage(string stage) {
        int div1 = stage.IndexOf("-");
        int div2 = stage.LastIndexOf("-");

        if (div1 < 0 || div1 == div2)
            UnityEngine.Debug.LogError(stage + " is not a proper stageID.");

        raw = stage;
        ch = System.Convert.ToInt32(raw.Substring(0, div1));
        st = System.Convert.ToInt32(raw.Substring(div1 + 1, div2 - div1 - 1));
        _cutsceneFlag = System.Convert.ToInt32(raw.Substring(div2 + 1, raw.Length - div2 - 1));
    }

    public Stage(int ch, int st, int cutsceneFlag) {
        this.ch = ch;
        this.st = st;
        _cutsceneFlag = cutsceneFlag;
        updateRaw();
    }

    /// <summary>
    /// The first 0 in the list yields that stage with flag 2, the first −1 yields that stage with
    /// flag 1, and no match yields the stage after the last entry. Example: [1, 1, 0] gives 1-3-2,
    /// and an empty list gives 1-1-1.
    /// </summary>
    public Stage(System.Collections.Generic.List<int> progressList) {
        int diff = 1, i;
        for (i = 0; i < progressList.Count; i++) {
            if (progressList[i] == 0) {
                diff = 2;
                break;
            } else if (progressList[i] == -1)
                break;
        }
        i++;
        ch = UnityEngine.Mathf.CeilToInt(i / 5.0f);
        st = (i - 1) % 5 + 1;
        _cutsceneFlag = diff;
        updateRaw();
    }

    public Stage(Stage stage) {
        ch = stage.ch;
        st = stage.st;
        _cutsceneFlag = stage.cutsceneFlag;
        updateRaw();
    }

    private void updateRaw() {
        raw = ch.ToString() + "-" + st.ToString() + "-" + cutsceneFlag.ToString();
    }

    /// <summary>
    /// Pads the list with 1 up to the stage's position, then stores result there. For example,
    /// stage 2-1 on a list of 3 adds three entries and sets index 5.
    /// </summary>
    public static void update(Stage stage, int result, System.Collections.Generic.List<int> progressList) {
        while (progressList.Count < stage.stageID)
            progressList.Add(1);
        progressList[stage.stageID - 1] = result;
    }

    public static string toStageName(int stageID) {
        int ch = UnityEngine.Mathf.CeilToInt(stageID / 5.0f);
        int st = (stageID - 1) % 5 + 1;
        return ch.ToString() + "-" + st.ToString() + "-1";
    }

    /// <summary>
    /// Orders by chapter, then by stage; the flag is ignored.
    /// </summary>
    public int CompareTo(Stage op) {
        return (ch * stagesInChapter + st - 1).CompareTo(op.ch * stagesInChapter + op.st - 1);
    }

    /// <summary>
    /// Equality and the hash code both ignore the cutscene flag.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;

        Stage objAsStage = (Stage)obj;
        return ch == objAsStage.ch && st == objAsStage.st;
    }

    public override int GetHashCode() { return ch * stagesInChapter + st - 1; }

    /// <summary>
    /// Changes the operand in place and returns it, so 1-5 becomes 2-1. Setting cutsceneFlag last
    /// also refreshes raw for the new ch and st.
    /// </summary>
    public static Stage operator ++(Stage op) {
        op.st++;
        if (op.st > stagesInChapter) {
            op.st %= stagesInChapter;
            op.ch++;
        }
        op.cutsceneFlag = 1;
        return op;
    }

    public static Stage operator --(Stage op) {
        op.st--;
        if (op.st < 1) {
            op.st = stagesInChapter;
            op.ch--;
        }
        op.cutsceneFlag = 2;
        return op;
    }

    public static bool operator <(Stage op1, Stage op2) { return op1.CompareTo(op2) < 0; }
    public static bool operator >(Stage op1, Stage op2) { return op1.CompareTo(op2) > 0; }
    public static bool operator <=(Stage op1, Stage op2) { return op1.CompareTo(op2) <= 0; }
    public static bool operator >=(Stage op1, Stage op2) { return op1.CompareTo(op2) >= 0; }
    public static bool operator ==(Stage op1, Stage op2) { return object.Equals(op1, op2); }
    public static bool operator !=(Stage op1, Stage op2) { return !object.Equals(op1, op2); }
}
