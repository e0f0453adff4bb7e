/*
 * Idle behaviour inherited from AIidle, reported under the "AIsocial" gossip group.
 */
using UnityEngine;


using System.Net.Sockets;

public class AIwaitSocial : AIidle
{
	public override string getGossipGroupName()
	{
		return "AIsocial";
	}
}
