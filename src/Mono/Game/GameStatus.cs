/*
 * Four named states for game status values: standing, sitting, ready and playing.
 */
using UnityEngine;

namespace Game.Client.Mono.Game
{
    public enum GameStatus
    {
        Stand,
        Sit,
        Ready,
        Playing
    }
}
