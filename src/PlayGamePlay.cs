/*
 * Replays a recorded match. init loads the random seed and the button actions from the database
 * replay info, and onStartGamePlay enables playback. After that, each gameplay frame fires,
 * through the PVP game manager, the actions whose press time equals that frame. Seeding Random
 * before playback lets random outcomes repeat the recording. A JSON loader builds the same action
 * list from a string.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class PlayGamePlay : MonoBehaviour
{


    bool  startPlay;

    List<ButtonSaveInfo> actionList = new List<ButtonSaveInfo>();

    List<ButtonSaveInfo> removeList = new List<ButtonSaveInfo>();

    int randomSeed = 0;



    string gameplayString;


    PVPGameManager pvpGameManager;


    public void onGamePlayUpDate(int frame)
    {

        if (startPlay==false)
        {
            return;
        }


        // An action stamped on a frame that never reaches this method is never fired. Matches are
        // collected here and removed after the loop, because removing inside this loop would shift
        // the indices and skip the next entry.
        for (int i = 0; i < actionList.Count; i++) {


            if (actionList[i].bPT == frame)
            {


                pvpGameManager.skillItemUseInt((ButtonSaveInfo.ButtonSaveType)actionList[i].bType, actionList[i].bV);


                removeList.Add(actionList[i]);

            }




        }



        for (int i = 0; i < removeList.Count; i++)
        {
            actionList.Remove(removeList[i]);
        }

        removeList.Clear();
    }

    public void init()
    {

        pvpGameManager = PVPGameManager.getRuntime();

        setGameplayWithDB();

    }


    void setGameplayWithDB() {
        DatabaseManager dbManager = DatabaseManager.getRuntime();


        Random.seed = dbManager.replayInfo.randomSeed;

        actionList.AddRange(dbManager.replayInfo.buttonActionList);

    }


    public void resetInfoAtDBTribe() {
        DatabaseManager dbManager = DatabaseManager.getRuntime();


        dbManager.tribeInfoBackup = null;

        dbManager.enemyTribeInfo = null;
    }

    public void onStartGamePlay()
    {

        startPlay = true;


    }

 

    void setGamepalyWithString(string listString)
    {

        actionList.Clear();

        JsonData gameRecordInfo = JsonMapper.ToObject(listString);

        // The seed and the gameplay array are both stored as JSON strings, so each is parsed a
        // second time, and int.Parse throws on a value that is not numeric.
        string seedInt = (string)gameRecordInfo["seed"];
        int seed = int.Parse(seedInt);
        Random.seed = seed;
        

        string gameplayStr = (string)gameRecordInfo["gameplay"];
        JsonData gameplayArr = JsonMapper.ToObject(gameplayStr);

        for (int i = 0; i < gameplayArr.Count; i++)
        {

            JsonData gameplaydata = gameplayArr[i];


            string tempBType = gameplaydata["buttonType"].ToString();

            string tempBPT = gameplaydata["buttonPressTime"].ToString();

            string tempBV = gameplaydata["buttonValueCount"].ToString();

            ButtonSaveInfo tempButtonActionInfo = new ButtonSaveInfo( (ButtonSaveInfo.ButtonSaveType)int.Parse(tempBType), int.Parse(tempBPT), int.Parse(tempBV));

            actionList.Add(tempButtonActionInfo);

        }



    }




    string loadReplayData()
    {

        TextAsset resource = Resources.Load("PVP/Replay") as TextAsset;

        return resource.text;

    }






}
