/*
 * Holds an id, a display name and a photo URL as public strings, set directly by the
 * three-argument constructor with no JSON parsing.
 */
using System;

[Serializable]
public class FBInfoObject
{
    public string id;
    public string name;
    public string photoURL;
    public FBInfoObject()
    {

    }
    public FBInfoObject(string id, string name, string photoURL)
    {
        this.id = id;
        this.name = name;
        this.photoURL = photoURL;
    }
}
