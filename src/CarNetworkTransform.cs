/*
 * Bundles a NavInfo with a sequence number and an originating user id.
 */
using UnityEngine;

public class CarNetworkTransform
{
    NavInfo carinfo;
    int seq;
    int fromUser;

    public CarNetworkTransform(NavInfo info, int inpseq, int inpuser)
    {
        carinfo = info;
        seq = inpseq;
        fromUser = inpuser;
    }
}
