/*
 * Gathers a guild's detail view: inner and outer bulletin texts, its skill entries and its member
 * list, with each member parsed by GuildMemberInfoObject. idType looks up the current user's own
 * member entry. It therefore works only after members has been filled with a list that includes
 * that user.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public class GuildDetailInfoObject
{
    public string bulletin;
    public string outerBulletin;
    public List<GuildDetailSkillInfoObject> skillInfo = new List<GuildDetailSkillInfoObject>();
    public List<GuildMemberInfoObject> members = new List<GuildMemberInfoObject>();
    public int idType
    {
        // Matches on the runtime user's memberId. If no member matches, Find returns null and
        // reading type throws a NullReferenceException.
        get { return members.Find(x => x.memberId == DatabaseManager.getRuntime().userInfo.memberId).type; }
    }

    public GuildDetailInfoObject()
    {
    }
    
    public GuildDetailInfoObject(string bulletin, string outerBulletin, GuildMemberInfoObject[] members, GuildDetailSkillInfoObject[] skillInfo)
    {
        init(bulletin, outerBulletin, members, skillInfo);
    }
    
    public GuildDetailInfoObject(JsonData json)
    {
        GuildMemberInfoObject[] members;
        // Members come from the clansMans array and skills from bandSkillList. A missing key
        // yields an empty array, so both lists end up empty rather than null.
        if (json.Contains("clansMans"))
        {
            members = new GuildMemberInfoObject[json["clansMans"].Count];
            for (int i = 0; i < json["clansMans"].Count; i++)
            {
                members[i] = new GuildMemberInfoObject(json["clansMans"][i]);
            }
        }
        else
        {
            members = new GuildMemberInfoObject[0];
        }
        GuildDetailSkillInfoObject[] skills;
        if (json.Contains("bandSkillList"))
        {
            skills = new GuildDetailSkillInfoObject[json["bandSkillList"].Count];
            for (int i = 0; i < json["bandSkillList"].Count; i++)
            {
                skills[i] = new GuildDetailSkillInfoObject(json["bandSkillList"][i]);
            }
        }
        else
        {
            skills = new GuildDetailSkillInfoObject[0];
        }
        init(JsonToValue.String(json, "bulletin"), JsonToValue.String(json, "outerBulletin"), members, skills);
    }

    void init(string bulletin, string outerBulletin, GuildMemberInfoObject[] members, GuildDetailSkillInfoObject[] skillInfo)
    {
        this.bulletin = bulletin;
        this.outerBulletin = outerBulletin;
        // AddRange appends to the lists created by the field initializers.
        this.members.AddRange(members);
        this.skillInfo.AddRange(skillInfo);
    }
}
