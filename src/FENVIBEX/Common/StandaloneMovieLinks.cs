/*
 * Abstract MonoBehaviour with no members; only subclasses can construct it.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    public abstract class StandaloneMovieLinks : MonoBehaviour
    {
        protected StandaloneMovieLinks()
        {
        }
    }
}
