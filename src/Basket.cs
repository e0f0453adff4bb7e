/*
 * Wires switchState as the base-class callback, so triggering the house reports the found basket
 * to its issuer, if one is set.
 */
using UnityEngine;

public class Basket : UIGeneralHouse {
    [ReadOnly]
    public AIlostBasket eventIssuer;

    public void initialize(AIlostBasket eventIssuer) {
        this.eventIssuer = eventIssuer;
        base.initialize(switchState);
    }

    public void switchState() {
        if (eventIssuer != null) {
            eventIssuer.foundBasket();
        }
    }
}
