/// <summary>
/// Names who launched an attack: its actor and what kind of actor it is, so projectiles and
/// effects can credit their hits to it.
/// </summary>
public class AttackerMark
{
    public ActorType attackerType;
    public PVPActor attackerActor;

    public AttackerMark(ActorType attackerType, PVPActor attackerActor)
    {
        this.attackerType = attackerType;
        this.attackerActor = attackerActor;
    }
}
