/*
 * Records one button press for replay: which button, the gameplay frame it was pressed on, and a
 * count, all stored as plain ints.
 */
using UnityEngine;

public class ButtonSaveInfo {

    public enum ButtonSaveType { 
        Soldier01Btn = 1,
        Soldier02Btn = 2,
        SkillUseBtn = 3,
        SoldierRetreatBtn = 4,
        BattleIteam01Btn = 5,
        BattleIteam02Btn = 6,
        BattleIteam03Btn = 7,
        AddDinoAP = 8,
        AddDinoCP = 9,
        Exit = 10
    }

    public int bType;
    public int bPT;
    public int bV;

    public ButtonSaveInfo(ButtonSaveType type, int pressTime,int count= 1 ){
        bType = (int)type;
        bPT= pressTime;
        bV  =count;

    }

}
