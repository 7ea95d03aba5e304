/*
 * Names the directional and zoom inputs; internal, so visible only inside this assembly.
 */
using UnityEngine;
using FENVIBEX.MoM;

namespace FENVIBEX.Common
{
    internal enum CommonKeyCode
    {
        Up,
        Down,
        Left,
        Right,
        ZoomIn,
        ZoomOut,
    }
}
