/*
 * Options for choosing the owner or a given object, and where proxied events are sent.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Ecosystem.Utils
{
    public enum OwnerSelectionOptions
    {
        Owner,
        SpecifyGameObject,
    }

    public enum ProxyEventTarget
    {
        Owner,
        GameObject,
        BroadCastAll,
        FsmComponent
    }
}
