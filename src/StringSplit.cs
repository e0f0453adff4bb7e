/*
 * Static helpers that split a string on delimiters, by default a single space, to read its first
 * token or to test whether any token matches exactly.
 */
using UnityEngine;

public class StringSplit {

    public static string StringSplitFirstWored(string targetString, char[] delimit = null)
    {


        if (delimit == null)
        {

            delimit = new char[1] { ' ' };

        }

        // Split returns at least one element, so index 0 exists even for an empty string, which
        // yields an empty result.
        string[] splitString = targetString.Split(delimit);

        return splitString[0];


    }

    public static bool StringSplitHaveCheckString(string targetString, string checkString, char[] delimit = null)
    {


        if (delimit == null)
        {

            delimit = new char[1] { ' ' };

        }

        bool returnBool = false;

        string[] splitString = targetString.Split(delimit);

        foreach (string tempString in splitString)
        {

            if (checkString == tempString) {
                returnBool = true;

                break;
            }
        
        
        }
        return returnBool;


    }


}
