/*
 * Exposes a value as an int that callers can read and write.
 */
using UnityEngine;

namespace FENVIBEX.PlayMakerExtensions
{
    public interface IEnumWrapper
    {
        int Value { get; set; }
    }
}
